namespace Zensania.SOLVETRA.PCS
{
    /// <summary>
    /// Encapsulates a webbrowser error.
    /// </summary>
    public class ErrorInfo
    {
        /// <summary>
        /// Gets and sets error code.
        /// </summary>
        internal int Code { get; set; }

        /// <summary>
        /// Gets and sets error name.
        /// </summary>
        internal string Name { get; set; }

        /// <summary>
        /// Gets and sets error message.
        /// </summary>
        internal string Message { get; set; }

        /// <summary>
        /// Gets and sets error URL.
        /// </summary>
        internal string Url { get; set; }

        /// <summary>
        /// Initializes a new instance of the Zensania.SOLVETRA.PCS.ErrorInfo class.
        /// </summary>
        internal ErrorInfo()
        {
            // Url starts as an empty string instead of null. Code, Name and Message keep their
            // default values until they are set.
            Url = string.Empty;
        }
    }
}
