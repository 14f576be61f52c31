using System;

namespace Zensania.SOLVETRA.PCS
{
    /// <summary>
    /// Represents the unity of measure used.
    /// </summary>
    public enum UnityOfMeasure
    {
        /// <summary>
        /// Undefined unity.
        /// </summary>
        Undefined = 0,

        /// <summary>
        /// Metric unity.
        /// </summary>
        Metric = 1,

        /// <summary>
        /// Imperial unity.
        /// </summary>
        Imperial = 2
    }

    /// <summary>
    /// Represents the product type.
    /// </summary>
    public enum ProductType
    {
        /// <summary>
        /// Undefined product type.
        /// </summary>
        Undefined = 0,

        /// <summary>
        /// Backsplash product type.
        /// </summary>
        Backsplash = 100,

        /// <summary>
        /// Cornice product type.
        /// </summary>
        Cornice = 101,

        /// <summary>
        /// Edge product type.
        /// </summary>
        Edge = 102,

        /// <summary>
        /// Pelmet product type.
        /// </summary>
        Pelmet = 103,

        /// <summary>
        /// Plinth product type.
        /// </summary>
        Plinth = 104,

        /// <summary>
        /// Side panel product type.
        /// </summary>
        SidePanel = 105,

        /// <summary>
        /// Soffit product type.
        /// </summary>
        Soffit = 106,

        /// <summary>
        /// Worktop product type.
        /// </summary>
        Worktop = 107
    }

    /// <summary>
    /// Contract for browsing catalogs and products and getting products into the host. Searches are
    /// asynchronous: each returns an action identifier, and the matching SearchProductsCompleted or
    /// SearchCatalogsCompleted event carries the result. Products chosen in the content view arrive
    /// through AddProduct or ReplaceProduct instead of a return value. DragProduct throws if
    /// another drag is already under way, so a host must let one drag finish before it starts the
    /// next. DragDropIdentifier is the key that external applications use when dragging toward PCS.
    /// GetProductItemTypes is kept in the contract, but its return value carries no meaning and
    /// should be ignored. ContentViewReady tells the host when the content view user control can be
    /// shown after BrowseContent.
    /// </summary>
    public interface IContentBrowsable
    {
        /// <summary>
        /// Occurs when an asynchronous request for searching products was sent to PCS.
        /// </summary>
        event PCSEvents.SearchProductHandler SearchProductsCompleted;

        /// <summary>
        /// Occurs when an asynchronous request for searching catalogs was sent to PCS.
        /// </summary>
        event PCSEvents.SearchCatalogHandler SearchCatalogsCompleted;

        /// <summary>
        /// Occurs when the content view has added a specific product.
        /// </summary>
        event PCSEvents.ProductHandler AddProduct;

        /// <summary>
        /// Occurs when the content view has replaced a specific product.
        /// </summary>
        event PCSEvents.ProductHandler ReplaceProduct;

        /// <summary>
        /// Occurs when a content view is ready.
        /// </summary>
        event PCSEvents.ViewReadyHandler ContentViewReady;

        /// <summary>
        /// Occurs when content selection changed
        /// </summary>
        event PCSEvents.ContentSelectionHandler ContentSelection;

        /// <summary>
        /// Gets the content view user control.
        /// </summary>
        /// <value>The content view.</value>
        PCSUserControl ContentView { get; }

        /// <summary>
        /// Gets the identifier used for DnD via an external application towards PCS.
        /// </summary>
        /// <value>The identifier.</value>
        string DragDropIdentifier { get; }

        /// <summary>
        /// Browses the content view.
        /// </summary>
        void BrowseContent();

        /// <summary>
        /// Drags and drops the product in host app.
        /// </summary>
        /// <param name="dragInfo">The drag information.</param>
        /// <exception cref="System.Exception">Cannot drag from somewhere else during another ongoing drag.</exception>
        void DragProduct(string dragInfo);

        /// <summary>
        /// Reads a dragged product, with or without the drag-and-drop identifier in front.
        /// </summary>
        Product GetDraggedProduct(string dragInfo);

        /// <summary>
        /// Occurs when the graphical assets asked for through the content view are received.
        /// </summary>
        event PCSEvents.GraphicalAssetsHandler GraphicalAssetsReceived;

        /// <summary>
        /// Asks the content view's page for the graphical assets of a product, with the default
        /// shape settings; the answer raises GraphicalAssetsReceived.
        /// </summary>
        uint GetGraphicalAssets(Product product);

        /// <summary>
        /// Gets the product item types. Not in use. Returned value should not be used.
        /// </summary>
        string GetProductItemTypes();

        /// <summary>
        /// Retrieves the catalogs corresponding to the research request
        /// </summary>
        /// <param name="request">The search request information.</param>
        /// <param name="metricsInfo">The metrics information.</param>
        /// <returns>The corresponding action identifier.</returns>
        uint SearchCatalogs(SearchRequest request, MetricsInformation metricsInfo = null);

        /// <summary>
        /// Retrieves the products corresponding to the research request
        /// </summary>
        /// <param name="request">The search request information.</param>
        /// <param name="metricsInfo">The metrics information.</param>
        /// <returns>The corresponding action identifier.</returns>
        uint SearchProducts(SearchRequest request, MetricsInformation metricsInfo = null);
    }
}
