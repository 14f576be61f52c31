using System.Collections.Generic;

namespace Zensania.SOLVETRA.PCS
{
    /// <summary>
    /// Represents the configuration change type.
    /// </summary>
    public enum ConfigurationChangeType
    {
        /// <summary>
        /// Supposed automatic when POS asks for it (they're sync).
        /// </summary>
        Automatic = 1,

        /// <summary>
        /// Mainly launch by user action on configuration UI and must be refreshed in POS.
        /// </summary>
        Manual = 2
    }

    /// <summary>
    /// Represents the configuration information type.
    /// </summary>
    public enum ConfigurationInformationType
    {
        /// <summary>
        /// Represents an undefined type. Used when need is internal to PCS.
        /// </summary>
        Undefined = 0,

        /// <summary>
        /// Represents a configuration retrieve for a product.
        /// </summary>
        Product = 1,

        /// <summary>
        /// Represents a configuration retrieve for a document.
        /// </summary>
        Document = 2
    }

    /// <summary>
    /// Contract for configuring products and keeping a project in step between the host and PCS.
    /// Most requests return an action identifier at once and report their result later through one
    /// of the events below, so callers match the completion event to the identifier they got back.
    /// Three of the events carry the same "synchronization has finished" summary, but only
    /// SynchronizationCompleted is the one tied to SynchronizeDocument and SynchronizeProducts.
    /// Manual configuration changes come from the configuration view and have to be pushed back
    /// into the host, while automatic ones answer a host request and need no refresh. After any
    /// synchronization completes, GetConfigurationInformation should be called so both sides hold
    /// the same state. HighlightProductChanged is raised only by the PCS Design host type or
    /// PCS2021.1, so other hosts should not wait on it.
    /// </summary>
    public interface IConfigurable
    {
        /// <summary>
        /// Occurs when a configuration changed.
        /// </summary>
        event PCSEvents.ConfigurationHandler ConfigurationChanged;

        /// <summary>
        /// Occurs when a synchronization has finished.
        /// </summary>
        event PCSEvents.DocumentStateHandler DocumentStateChanged;

        /// <summary>
        /// Occurs when a synchronization has finished.
        /// </summary>
        event PCSEvents.SynchronizationHandler SynchronizationCompleted;

        /// <summary>
        /// Occurs when a configuration retrieve request has finished.
        /// </summary>
        event PCSEvents.ConfigurationInformationHandler ConfigurationInformationCompleted;

        /// <summary>
        /// Occurs when a configuration view is ready.
        /// </summary>
        event PCSEvents.ViewReadyHandler ConfigurationViewReady;

        /// <summary>
        /// Occurs when a product selection object is being highlighted in 3D viewer. Only supported by
        /// PCS Design POS or PCS2021.1
        /// </summary>
        event PCSEvents.HighlightProductHandler HighlightProductChanged;

        /// <summary>
        /// Gets the configuration view user control.
        /// </summary>
        /// <value>The configuration view.</value>
        PCSUserControl ConfigurationView { get; }

        /// <summary>
        /// Browses the configuration view.
        /// </summary>
        void BrowseProductConfiguration();

        /// <summary>
        /// Gets the configuration information. Use a documentUid as value to retrieve whole project content.
        /// </summary>
        /// <param name="product">The product.</param>
        /// <param name="metricsInfo">The metrics information.</param>
        /// <returns>The corresponding action identifier.</returns>
        uint GetConfigurationInformation(Product product, MetricsInformation metricsInfo = null);

        /// <summary>
        /// Gets the configuration information based on a document uid.
        /// </summary>
        /// <param name="docUID">The document uid.</param>
        /// <param name="metricsInfo">The metrics information.</param>
        /// <returns>The corresponding action identifier.</returns>
        uint GetConfigurationInformation(string docUID, MetricsInformation metricsInfo = null);

        /// <summary>
        /// Configures products (in POS not configuration UI).
        /// </summary>
        /// <param name="products">The products.</param>
        void ConfigureProducts(IList<Product> products);

        /// <summary>
        /// Synchronizes the document between the POS and PCS. The operation will be completed when the
        /// event SynchronizationCompleted is received.
        /// </summary>
        /// <param name="type">The synchronization type.</param>
        /// <param name="docUID">The document UID.</param>
        /// <param name="products">The products (if required).</param>
        /// <param name="documentState">The document state (if required).</param>
        /// <param name="jsonData">The JSON data (if required).</param>
        /// <param name="metricsInfo">The metrics information.</param>
        /// <returns>The corresponding action identifier.</returns>
        /// <remarks>Be sure to call GetConfigurationInformation as soon as synchronization is completed, in order to keep both PCS and POS up-to-date.</remarks>
        uint SynchronizeDocument(SynchronizeDocumentType type, string docUID, IList<Product> products, string documentState, string jsonData = "", MetricsInformation metricsInfo = null);

        /// <summary>
        /// Synchronizes the products between the POS and PCS.
        /// </summary>
        /// <param name="type">The synchronization type.</param>
        /// <param name="products">The products (if required).</param>
        /// <param name="jsonData">The JSON data (if required).</param>
        /// <param name="metricsInfo">The metrics information.</param>
        /// <returns>The corresponding action identifier.</returns>
        /// <remarks>Be sure to call GetConfigurationInformation as soon as synchronization is completed, in order to keep both PCS and POS up-to-date.</remarks>
        uint SynchronizeProducts(SynchronizeProductType type, IList<Product> products, string jsonData = "", MetricsInformation metricsInfo = null);
    }
}
