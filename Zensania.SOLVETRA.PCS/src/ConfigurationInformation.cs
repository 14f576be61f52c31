namespace Zensania.SOLVETRA.PCS
{
    /// <summary>
    /// Encapsulates a product configuration.
    /// </summary>
    public sealed class ConfigurationInformation
    {
        /// <summary>
        /// Gets the product associated to the configuration.
        /// </summary>
        public Product Product { get; internal set; }

        /// <summary>
        /// Gets the document UID associated to the configuration.
        /// </summary>
        public string DocumentUID { get; internal set; }

        /// <summary>
        /// Gets the configuration raw data (application specific).
        /// </summary>
        public string Data { get; internal set; }


        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigurationInformation"/> class.
        /// </summary>
        /// <param name="docUID">Document UID associated to the configuration.</param>
        /// <param name="product">Product associated to the configuration.</param>
        /// <param name="jsonInformation">Configuration raw data.</param>
        internal ConfigurationInformation(string docUID, Product product, string jsonInformation)
        {
            // The values are stored as given, and none of them is checked for null.
            DocumentUID = docUID;
            Product = product;
            Data = jsonInformation;
        }
    }
}
