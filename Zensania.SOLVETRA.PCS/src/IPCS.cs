using System;

namespace Zensania.SOLVETRA.PCS
{
    /// <summary>
    /// The whole PCS surface a host works with, joining every feature contract with IDisposable.
    /// ShutDown closes the browsers and must be called for a proper cleanup. SetLicenseId starts
    /// PCS and then closes its browser again, so it is a start-up step, not a plain setter.
    /// HasNetworkConnectivity returns true only when the base URL can be reached. It matters
    /// because light-mode authentication relies on an offline token that can fail to refresh when
    /// there is no network.
    /// </summary>
    public interface IPCS : IContentBrowsable, ISwitchable, IConfigurable, IGraphical, ILogin, IReport, IUndoable, IDisposable, IMetrics, IPreferences
    {
        /// <summary>
        /// Occurs when LAN is connected (after Pdf printing).
        /// </summary>
        event PCSEvents.LanConnectionHandler LanConnected;

        /// <summary>
        /// Occurs when an Url link has been clicked.
        /// </summary>
        event PCSEvents.UrlLinkHandler UrlLinkClicked;

        /// <summary>
        /// Occurs when a PCS browser related console message has been triggered.
        /// </summary>
        event PCSEvents.ConsoleMessageHandler ConsoleMessage;

        /// <summary>
        /// Gets the PCS document viewer manager.
        /// </summary>
        /// <value>The PCS document viewer manager.</value>
        IViewer ViewerManager { get; }

        /// <summary>
        /// Starts (and sends the License ID to both Startup Server and TVS), and then closes PCS browser.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <remarks>
        /// Starting from PCS2021, starting method is using Startup Server we need to send the License ID in the host app
        /// and POSVersion and POSType parameter (when instantiating PCS object) in PCS itself, so if we use POS_PCS_Framework
        /// or simply PCS, these parameters are automatically configured, and we don't need to configure them in host
        /// app.
        /// </remarks>
        void SetLicenseId(string id);

        /// <summary>
        /// Shut down PCS by closing all browsers.
        /// </summary>
        /// <remarks>
        /// Call this method to close and clean up properly the browser.
        /// </remarks>
        void ShutDown();

        /// <summary>
        /// Returns if PCS has access to a valid LAN connection. The check is made against <see cref="PCH.BaseURL"/>
        /// and must return true for the value to be returned.
        /// </summary>
        /// <remarks>
        /// Starting from PCS2021.2, authentication in light mode is based on offline token. The token needs to be refreshed
        /// periodically, but it may fail if there's no network access. This method lets you identify the network state,
        /// so you can act accordingly.
        /// </remarks>
        bool HasNetworkConnectivity();
    }
}
