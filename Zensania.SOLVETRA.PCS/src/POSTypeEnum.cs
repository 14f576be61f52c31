namespace Zensania.SOLVETRA.PCS
{
    /// <summary>
    /// Represents the different known POS types.
    /// </summary>
    public enum POSTypeEnum
    {
        /// <summary>
        /// The default POS type.
        /// </summary>
        Default = 0,

        /// <summary>
        /// The CAP POS type.
        /// </summary>
        CAP = 1,

        /// <summary>
        /// The PCS Design POS type.
        /// </summary>
        Design = 2,

        /// <summary>
        /// The Fusion POS type.
        /// </summary>
        Fusion = 3,

        /// <summary>
        /// The Ideal Space POS type.
        /// </summary>
        IdealSpace = 4
    }
}
