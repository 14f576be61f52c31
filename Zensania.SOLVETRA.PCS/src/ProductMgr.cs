using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Zensania.SOLVETRA.PCS
{
    internal partial class ProductMgr
    {
		/// <summary>
		/// Reads a product from the page's JSON, or from the {"Product":{…}} form that
		/// Product.ToJSON writes; null when it can't be read.
		/// </summary>
		internal static Product CreateProduct(string jsonProduct, Boolean encrypted = false)
		{
			try
			{
				if (String.IsNullOrEmpty(jsonProduct))
				{
					return null;
				}
				if (encrypted)
				{
					jsonProduct = Encryption.Decrypt(jsonProduct);
				}
				JObject oJson = JObject.Parse(jsonProduct);
				if (oJson.Count == 1 && oJson[typeof(Product).Name] is JObject wrapped)
				{
					oJson = wrapped;
				}
				return oJson.ToObject<Product>();
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <sumary>
		/// Create Catalog Object from encrypted string
		/// <param name="jsonCatalog" type="string">encrypted string of objects</param>
		/// <param name="encrypted" type="bool">used to decrypt the json object</param>
		private static CatalogVersion CreateCatalog(string jsonCatalog, Boolean encrypted=false)
        {

			// Every failure inside, including a null input and any missing or unconvertible JSON
			// field, ends in the catch and returns null, so callers never see an exception.
			try
			{

				// The null check throws, but the catch below turns it into a null return, so null
				// and empty input behave the same.
				if (jsonCatalog == null)
				{
					throw new ArgumentNullException("jsonCatalog");
				}
				if (String.IsNullOrEmpty(jsonCatalog))
				{
					return null;
				}

				if (encrypted)
				{
					// Decryption runs before parsing, so passing encrypted=false for encrypted
					// text ends in a parse failure and a null result.
					jsonCatalog = Encryption.Decrypt(jsonCatalog);
				}
				// deserialize string into dynamix object
				dynamic oJson = JsonConvert.DeserializeObject(jsonCatalog);

				// hard copy dynamic data into Catalog object
				CatalogVersion cv = new CatalogVersion()
				{
					Code = oJson.Code,
					Version = oJson.Version,
					VersionMinor = Convert.ToUInt32(oJson.VersionMinor),
					BuildNumber = Convert.ToUInt32(oJson.BuildNumber),
					Id = oJson.Id,
					DisplayName = oJson.DisplayName,
					Status = oJson.Status,
					UOM = (UnityOfMeasure)Convert.ToUInt32(oJson.UOM),
					CurrencyCode = oJson.CurrencyCode,
					Company = new CompanyInfo()
					{
						Code = oJson.Company.Code,
						DisplayName = oJson.Company.DisplayName,
						Type = oJson.Company.Type,
						AddressLine1 = oJson.Company.AddressLine1,
						AddressLine2 = oJson.Company.AddressLine2,
						AddressLine3 = oJson.Company.AddressLine3,
						City = oJson.Company.City,
						State = oJson.Company.State,
						PostalCode = oJson.Company.PostalCode,
						Country = oJson.Company.Country,
						Phone = oJson.Company.Phone,
						Website = oJson.Company.Website,
						Email = oJson.Company.Email
					}
				};

				return cv;

			}
			catch (Exception ex)
			{
				// A partly filled catalog is never returned.
				return null;
			}

		}


	}
}
