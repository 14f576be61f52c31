namespace Zensania.SOLVETRA.PCS
{
    /// <summary>
    /// Represents the report types.
    /// </summary>
    public enum ReportType
    {
        /// <summary>
        /// Flat report.
        /// </summary>
        Flat = 1,

        /// <summary>
        /// Group by Host report.
        /// </summary>
        GroupByHost = 2,

        /// <summary>
        /// Compact report.
        /// </summary>
        Compact = 3,

        /// <summary>
        /// Full report.
        /// </summary>
        Full = 4
    }

    /// <summary>
    /// A report request returns an action identifier at once. The report itself comes later as JSON
    /// through ReportCompleted, in the shape chosen by the report type.
    /// </summary>
    public interface IReport
    {
        /// <summary>
        /// Occurs when an asynchronous request for getting the report in JSON data was completed.
        /// </summary>
        event PCSEvents.JSONReportHandler ReportCompleted;

        /// <summary>
        /// Gets the report.
        /// </summary>
        /// <param name="reportType">The report type.</param>
        /// <param name="metricsInfo">The metrics information.</param>
        /// <returns>The corresponding action identifier.</returns>
        uint GetReport(ReportType reportType, MetricsInformation metricsInfo = null);
    }
}
