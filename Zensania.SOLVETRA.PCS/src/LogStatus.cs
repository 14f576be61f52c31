namespace Zensania.SOLVETRA.PCS
{
    /// <summary>
    /// Represents the log entry status.
    /// </summary>
    internal enum LogStatus
    {
        /// <summary>
        /// No status.
        /// </summary>
        None = 0,

        /// <summary>
        /// Information entry.
        /// </summary>
        Information = 1,

        /// <summary>
        /// Warning entry.
        /// </summary>
        Warning = 2,

        /// <summary>
        /// Error entry.
        /// </summary>
        Error = 3,

        /// <summary>
        /// Internal error entry.
        /// </summary>
        InternalError = 4,

        /// <summary>
        /// Debug entry.
        /// </summary>
        Debug = 5,

        /// <summary>
        /// Benchmark entry.
        /// </summary>
        Benchmark = 6,

        /// <summary>
        /// Javascript entry.
        /// </summary>
        Javascript = 7,

        /// <summary>
        /// Metrics entry.
        /// </summary>
        Metrics = 8
    }
}
