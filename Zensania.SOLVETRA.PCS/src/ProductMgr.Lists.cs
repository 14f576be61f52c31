/*
 * Builds lists of products and catalog versions from JSON array text, and copies a single product,
 * by handing each element's JSON to the class's single-item factories CreateProduct and
 * CreateCatalog. Both list builders share one shape: a null argument throws, an empty string
 * yields null, and a failure yields whatever was collected before it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Zensania.SOLVETRA.PCS
{
    internal partial class ProductMgr
    {

        //==================================================================//

        internal static IList<Product> CreateProductsList(string jsonArrProd)
        {
            // Stays null for empty input; a list exists only once parsing gives a non-null value.
            IList<Product> ret = null;
            if (null == jsonArrProd)
            {
                throw new ArgumentNullException("jsonArrProd");
            }
            // After the null check this only catches the empty string, which yields null rather
            // than an empty list.
            if (string.IsNullOrEmpty(jsonArrProd))
            {
                return ret;
            }
            try
            {
                dynamic parsResp = JsonConvert.DeserializeObject<dynamic>(jsonArrProd);
                if (null != parsResp)
                {
                    ret = new List<Product>();
                    // Each array element is turned back into its own JSON text with ToString so
                    // CreateProduct can parse it alone; elements for which it returns null are
                    // skipped, so three elements can yield two products.
                    foreach (dynamic val in parsResp)
                    {
                        Product prodEntry = CreateProduct(val.ToString());
                        if (null != prodEntry)
                        {
                            ret.Add(prodEntry);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Since ret is created before the loop, an exception partway through returns the
                // products gathered so far; a parse failure before that returns null.
                return ret;
            }
            return ret;
        }//CreateProductsList

        //==================================================================//

        internal static IList<CatalogVersion> CreateCatalogsList(string jsonArrCatalogs)
        {
            IList<CatalogVersion> ret = null;
            if (null == jsonArrCatalogs)
            {
                throw new ArgumentNullException("jsonArrCatalogs");
            }
            if (string.IsNullOrEmpty(jsonArrCatalogs))
            {
                return ret;
            }
            try
            {
                dynamic parsResp = JsonConvert.DeserializeObject<dynamic>(jsonArrCatalogs);
                if (null != parsResp)
                {
                    ret = new List<CatalogVersion>();
                    // Same per-element pattern as the product list, with null catalog entries
                    // skipped.
                    foreach (dynamic val in parsResp)
                    {
                        CatalogVersion catalogEntry = CreateCatalog(val.ToString());
                        if (null != catalogEntry)
                        {
                            ret.Add(catalogEntry);
                        }
                    }
                }
            }
            catch (Exception)
            {
                return ret;
            }
            return ret;
        }//CreateCatalogsList

        //==================================================================//

        internal static Product CopyProduct(Product srcProduct)
        {
            if (null == srcProduct)
            {
                return null;
            }
            // The copy is made by serializing to JSON and parsing it back, so only what ToJSON
            // writes carries over.
            return CreateProduct(srcProduct.ToJSON(),false);

        }//CopyProduct

    }
}
