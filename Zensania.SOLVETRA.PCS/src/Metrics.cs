namespace Zensania.SOLVETRA.PCS
{
    /// <summary>
    /// Represents the different metrics actions type.
    /// </summary>
    public enum MetricsAction
    {
        /// <summary>
        /// No action.
        /// </summary>
        [System.ComponentModel.Description("None")]
        None = 0,

        /// <summary>
        /// Starts the action.
        /// </summary>
        [System.ComponentModel.Description("Start")]
        Start = 1,

        /// <summary>
        /// Ends the action.
        /// </summary>
        [System.ComponentModel.Description("End")]
        End = 2
    }

    /// <summary>
    /// Metrics recording can be turned off through configuration, so MetricsEnabled should be
    /// checked before relying on recorded data. SetMetrics pairs Start and End actions for the same
    /// metrics information, and the optional timer is given in milliseconds. CloseMetrics stops any
    /// timer still running, so an action left without an End is cut off at that moment before the
    /// data is written to file and sent.
    /// </summary>
    public interface IMetrics
    {
        /// <summary>
        /// Gets a value indicating whether such activity is recorded.
        /// </summary>
        /// <value><c>true</c> if metrics are enabled; otherwise, <c>false</c>.</value>
        /// <remarks>
        /// Metrics activity can be disabled through file configuration.
        /// </remarks>
        bool MetricsEnabled { get; }

        /// <summary>
        /// Closes the active metrics (force stopping any running timer), then writes to file and sends to TVS (if applicable).
        /// </summary>
        void CloseMetrics();

        /// <summary>
        /// Performs an internal metrics operation.
        /// </summary>
        /// <param name="action">The action type.</param>
        /// <param name="metricsInfo">The metrics information.</param>
        /// <param name="jsonData">The JSON data corresponding to the related data.</param>
        /// <param name="timer">The timer value in milliseconds.</param>
        void SetMetrics(MetricsAction action, MetricsInformation metricsInfo, string jsonData = null, ulong? timer = null);
    }
}
