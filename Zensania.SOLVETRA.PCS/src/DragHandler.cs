using CefSharp;
using System.Collections.Generic;

namespace Zensania.SOLVETRA.PCS
{
    /// <summary>
    /// WebBrowser class for handling drag events.
    /// </summary>
    internal class DragHandler : IDragHandler
    {
        /// <summary>
        /// Callback on drag enter, all drags are accepted.
        /// </summary>
        /// <param name="chromiumWebBrowser">Chromium web browser</param>
        /// <param name="browser">Browser</param>
        /// <param name="dragData">Drag data</param>
        /// <param name="mask">Mask</param>
        /// <returns>Always true.</returns>
        public bool OnDragEnter(IWebBrowser chromiumWebBrowser, IBrowser browser, IDragData dragData, CefSharp.Enums.DragOperationsMask mask) => true;

        /// <summary>
        /// Callback on drag regions changed, does nothing.
        /// </summary>
        /// <param name="browserControl">Browser control.</param>
        /// <param name="browser">Browser.</param>
        /// <param name="regions">Regions.</param>
        public void OnDraggableRegionsChanged(IWebBrowser browserControl, IBrowser browser, IList<DraggableRegion> regions)
        {
        }
    }
}
