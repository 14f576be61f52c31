namespace Zensania.SOLVETRA.PCS
{
    /// <summary>
    /// Represents the state of an object image (shapeType)
    /// </summary>
    public enum GraphicalAssetState
    {
        /// <summary>
        /// Represents the invalid state.
        /// </summary>
        Invalid = 0,

        /// <summary>
        /// Represents the valid state.
        /// </summary>
        Valid = 1,

        /// <summary>
        /// Represents the downloading error state.
        /// </summary>
        DownloadError = 2
    }

    /// <summary>
    /// Graphical asset requests are asynchronous. The returned action identifier matches the later
    /// GraphicalAssetsCompleted event, and the settings say which shape views to produce for the
    /// given product.
    /// </summary>
    public interface IGraphical
    {
        /// <summary>
        /// Occurs when an asynchronous request for getting the product's graphical asset was completed.
        /// </summary>
        event PCSEvents.GraphicalAssetsHandler GraphicalAssetsCompleted;

        /// <summary>
        /// Gets the graphical assets.
        /// </summary>
        /// <param name="product">The product.</param>
        /// <param name="settings">The settings.</param>
        /// <param name="metricsInfo">The metrics information.</param>
        /// <returns>The corresponding action identifier.</returns>
        uint GetGraphicalAssets(Product product, ShapeSettings settings, MetricsInformation metricsInfo = null);
    }
}
