/*
 * Builds the right-click menu for the embedded Chromium browser, replacing the built-in entries
 * with two DevTools commands. Those two entries appear only when the "DeveloperTools" app setting
 * parses as true; otherwise the menu is left empty. The chosen command id is then mapped back to
 * open or close DevTools.
 */
using CefSharp;
using System;

namespace Zensania.SOLVETRA.PCS {
    /// <summary>
    /// Handle Chromium context menu action overriding on run context menu built in methods
    /// </summary>
    internal class MenuHandler : IContextMenuHandler {

        /// <summary>
        /// Custom command ids cast to CefMenuCommand in the menu, then matched again in the command
        /// handler.
        /// </summary>
        private const int ShowDevTools = 26501,
                          CloseDevTools = 26502;

        readonly PCSUserControl _mPCSUserControl;

        internal MenuHandler(PCSUserControl pcsUserCtrl) {
            this._mPCSUserControl = pcsUserCtrl;
        }

        void IContextMenuHandler.OnBeforeContextMenu(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model) {
            // Clearing first removes every default Chromium entry, so with DeveloperTools off the
            // menu has no items.
            model.Clear();
            if ((PCS.ConfigAppSettings["DeveloperTools"] != null) && Convert.ToBoolean(PCS.ConfigAppSettings["DeveloperTools"].Value)) {
                model.AddItem((CefMenuCommand)ShowDevTools, "Show DevTools");
                model.AddItem((CefMenuCommand)CloseDevTools, "Close DevTools");
            }
        }

        bool IContextMenuHandler.OnContextMenuCommand(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, CefMenuCommand commandId, CefEventFlags eventFlags) {
            switch ((int)commandId) {
                case ShowDevTools:
                    browser.ShowDevTools();
                    break;
                case CloseDevTools:
                    browser.CloseDevTools();
                    break;
            }

            // False hands the command on to the default implementation even after a DevTools
            // action has run.
            return false;
        }

        void IContextMenuHandler.OnContextMenuDismissed(IWebBrowser browserControl, IBrowser browser, IFrame frame) { }

        /// <summary>
        /// False lets the default menu runner display the model prepared in OnBeforeContextMenu.
        /// </summary>
        public bool RunContextMenu(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model, IRunContextMenuCallback callback) {
            return false;
        }
    }
}
