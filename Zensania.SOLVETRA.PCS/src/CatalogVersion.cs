using System;
using Newtonsoft.Json;

namespace Zensania.SOLVETRA.PCS
{
    /// <summary>
    /// One version of a catalog, as the search and switch services give it.
    /// </summary>
    [Serializable]
    public class CatalogVersion
    {
        public string Code { get; set; }
        public string Version { get; set; }
        public uint VersionMinor { get; set; }
        public uint BuildNumber { get; set; }
        public string Id { get; set; }
        public string DisplayName { get; set; }
        public CatalogAvailabilityStatuses Status { get; set; }
        public UnityOfMeasure UOM { get; set; }
        public string CurrencyCode { get; set; }
        public CompanyInfo Company { get; set; }

        /// <summary>
        /// Written with the same field names that ProductMgr.CreateCatalog reads back.
        /// </summary>
        internal string ToJSON()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    /// <summary>
    /// The company that publishes a catalog.
    /// </summary>
    [Serializable]
    public class CompanyInfo
    {
        public string Code { get; set; }
        public string DisplayName { get; set; }
        public string Type { get; set; }
        public string AddressLine1 { get; set; }
        public string AddressLine2 { get; set; }
        public string AddressLine3 { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string PostalCode { get; set; }
        public string Country { get; set; }
        public string Phone { get; set; }
        public string Website { get; set; }
        public string Email { get; set; }
    }
}
