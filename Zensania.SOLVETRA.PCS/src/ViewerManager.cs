/*
 * Builds the URL of the drag-and-drop page and opens it in the player view, passing the viewer
 * page URL to it as an encoded query parameter. The viewer page URL sits in the same folder as
 * BaseURL and copies the debug, components.AppEngine and components.3DViewer switches from the
 * configured product URL parameters.
 */
using System;
using System.Configuration;
using System.Web;

namespace Zensania.SOLVETRA.PCS
{
    /// <summary>
    /// This class handles the Viewer related commands.
    /// </summary>
    class ViewerManager : PCSManager, IViewer
    {
        /// <summary>
        /// Exposes the player view given to the constructor through the base View.
        /// </summary>
        public PCSUserControl PlayerView => this.View;

        internal ViewerManager(PCSController controller, PCSPlayerView view) : base(controller, view)
        {
        }

        #region IViewer

        public void BrowseViewer()
        {
            try
            {
                if (PCS.ConfigAppSettings["BaseURL"] == null)
                {
                    throw new ConfigurationErrorsException("Mandatory 'BaseURL' key/value is missing in PCS configuration file.");
                }
                if (PCS.ConfigAppSettings["ProductConfigurationURLParams"] == null)
                {
                    throw new ConfigurationErrorsException("Mandatory 'ProductConfigurationURLParams' key/value is missing in PCS configuration file.");
                }

                // The dev console parameter is added only when verbose debugging is switched on
                // and its URL parameter is configured.
                var devConsoleDebugParam = "";
                if (PCS.ConfigAppSettings["ActivateDevConsoleDebugVerbose"] != null
                    && Convert.ToBoolean(PCS.ConfigAppSettings["ActivateDevConsoleDebugVerbose"].Value)
                    && PCS.ConfigAppSettings["DevConsoleDebugURLParam"] != null)
                {
                    devConsoleDebugParam = PCS.ConfigAppSettings["DevConsoleDebugURLParam"].Value;
                }

                string prelimBaseURL = PCS.ConfigAppSettings["BaseURL"].Value;
                string configParams = PCS.ConfigAppSettings["ProductConfigurationURLParams"].Value;

                // The parts are joined as plain text, so the configured parameters must carry the
                // query separator themselves for the switches below to be read.
                string urlToPass = prelimBaseURL + configParams + devConsoleDebugParam;

                var AppEngineSwitchVal = HttpUtility.ParseQueryString(new Uri(urlToPass).Query).Get("components.AppEngine");
                var ThreeDViewerSwitchVal = HttpUtility.ParseQueryString(new Uri(urlToPass).Query).Get("components.3DViewer");
                var debugVal = HttpUtility.ParseQueryString(new Uri(urlToPass).Query).Get("debug");
                // Without a debug switch, the viewer page still gets debug=false.
                string debugValStr = string.IsNullOrEmpty(debugVal) ? "false" : debugVal;

                // Everything after the last slash of BaseURL is dropped; for a BaseURL ending in
                // /app/start.htm, the folder ends in /app/.
                var baseIndex = prelimBaseURL.LastIndexOf("/", StringComparison.Ordinal);
                string viewerBaseURL = prelimBaseURL.Substring(0, baseIndex + 1);
                // ViewerPage is appended directly before debug=, so its value must end with the
                // query separator.
                string viewerPageURL = viewerBaseURL + PCS.ConfigAppSettings["ViewerPage"].Value + "debug=" + debugValStr;
                if (!string.IsNullOrEmpty(AppEngineSwitchVal))
                {
                    viewerPageURL += "&components.AppEngine=" + AppEngineSwitchVal;
                }
                if (!string.IsNullOrEmpty(ThreeDViewerSwitchVal))
                {
                    viewerPageURL += "&components.3DViewer=" + ThreeDViewerSwitchVal;
                }

                // The viewer URL is encoded so its own query stays one parameter; the trailing
                // tick count makes each generated URL different.
                string url = viewerBaseURL + PCS.ConfigAppSettings["DragDropPage"].Value + "?viewer=" + HttpUtility.UrlEncode(viewerPageURL) + "&" + DateTime.Now.Ticks;
                PlayerView.BrowseURL(url, false);
            }
            catch (Exception ex)
            {
                // Errors are logged as internal errors and then rethrown to the caller.
                this.Controller.Logger.WriteLine(LogStatus.InternalError, ex.Message, true);
                throw;
            }
        }

        #endregion
    }
}
