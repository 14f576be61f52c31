namespace Zensania.SOLVETRA.PCS
{
	/// <summary>
	/// Identifies product types. 
	/// </summary>
	public enum RelatedProductType
	{
        /// <summary>
        /// Type of the product is not defined.
        /// </summary>
        Undefined = 0,
        
        /// <summary>
        /// Optional product.
        /// </summary>
        Optional,
        
        /// <summary>
        /// Mandatory product.
        /// </summary>
        Mandatory,
        
        /// <summary>
        /// Optional calculated product
        /// </summary>
        OptionalCalculated,
        
        /// <summary>
        /// Mandatory calculated product.
        /// </summary>
        MandatoryCalculated,
        
        /// <summary>
        /// Default product.
        /// </summary>
        Default,
        
        /// <summary>
        /// Default calculated product.
        /// </summary>
        DefaultCalculated
	}
}
