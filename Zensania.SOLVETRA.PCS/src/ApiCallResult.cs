namespace Zensania.SOLVETRA.PCS
{
    /// <summary>
    /// Represents the result of an API call
    /// </summary>
    public enum ApiCallResult
    {
        /// <summary>
        /// The call failed
        /// </summary>
        [System.ComponentModel.Description("Failed")]
        Failed = 0,

        /// <summary>
        /// The call succeeded
        /// </summary>
        [System.ComponentModel.Description("Success")]
        Success = 1
    }
}
