using System;
using System.Collections.Generic;

namespace Zensania.SOLVETRA.PCS
{
    /// <summary>
    /// Search catalog or product request description
    /// </summary>
    public class SearchRequest
    {
        /// <summary>
        /// Search type
        /// </summary>
        public SearchProductType Type { get; }

        /// <summary>
        /// Search subtype
        /// </summary>
        public string SubType { get; }

        /// <summary>
        /// Catalog versions
        /// </summary>
        public IList<CatalogVersion> Catalogs { get; }

        /// <summary>
        /// Internal constructor that takes the subtype as given, so callers inside the component
        /// can build requests other than ByType. A null catalog list becomes an empty list, so
        /// Catalogs is never null.
        /// </summary>
        internal SearchRequest(SearchProductType type, string subType, IList<CatalogVersion> catalogs = null)
        {
            Type = type;
            SubType = subType;
            Catalogs = catalogs ?? new List<CatalogVersion>(1);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SearchRequest"/> class.
        /// </summary>
        /// <param name="ptype">Type of the content or product to search.</param>
        /// <param name="catalogs">Catalog versions to be filtered.</param>
        public SearchRequest(ProductType ptype, IList<CatalogVersion> catalogs = null)
        {
            // Searching by product type always sets ByType and puts the numeric value of the
            // product type in SubType. For example, a product type whose underlying value is 3
            // gives SubType "3".
            Type = SearchProductType.ByType;
            // Convert.ToUInt32 throws OverflowException when the underlying value of ptype is
            // negative.
            SubType = Convert.ToUInt32(ptype).ToString();
            Catalogs = catalogs ?? new List<CatalogVersion>(1);
        }
    }
}
