/*
 * Passes every resource response the browser receives, with its URL, status code and status text,
 * to the controller of the owning user control.
 */
using CefSharp;

namespace Zensania.SOLVETRA.PCS
{
    /// <summary>
    /// Reports the browser's failed web responses to the controller.
    /// </summary>
    internal class RequestHandler : IRequestHandler
    {
        private readonly PCSUserControl _mPCSUserControl;

        internal RequestHandler(PCSUserControl pcsUserCtrl)
        {
            _mPCSUserControl = pcsUserCtrl;
        }

        public bool OnResourceResponse(IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request, IResponse response)
        {
            string url = request.Url;
            string statusText = response.StatusText;
            // Local copies go by ref, so the controller's changes never reach the request or
            // response.
            _mPCSUserControl.Controller.OnResponseError(_mPCSUserControl, ref url, response.StatusCode, ref statusText);
            // False lets the request go on unchanged.
            return false;
        }
    }
}
