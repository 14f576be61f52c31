namespace Zensania.SOLVETRA.PCS
{
    /// <summary>
    /// Represents the product search type.
    /// </summary>
    public enum SearchProductType
    {
        /// <summary>
        /// Undefined search type.
        /// </summary>
        Undefined = 0,

        /// <summary>
        /// Search by type.
        /// </summary>
        ByType = 1,

        /// <summary>
        /// Search by code.
        /// </summary>
        ByCode = 2
    }
}
