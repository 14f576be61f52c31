// Stand-in for CefSharp.WinForms.ChromiumWebBrowser: a plain WinForms control with no rendering and
// no networking. The page is played by PageHandler, which receives every script that the host
// executes or evaluates and may call the objects registered with RegisterJsObject, as the page's
// own script would.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace CefSharp.WinForms
{
    public class ChromiumWebBrowser : Control, IWebBrowser
    {
        /// <summary>Plays the page: gets the browser and the script, returns the script's value.</summary>
        public static Func<ChromiumWebBrowser, string, object> PageHandler { get; set; }

        public ChromiumWebBrowser(string address) { Address = address; }

        public string Address { get; private set; }
        public BrowserSettings BrowserSettings { get; set; }
        public IContextMenuHandler MenuHandler { get; set; }
        public IRequestHandler RequestHandler { get; set; }
        public IDragHandler DragHandler { get; set; }
        public IKeyboardHandler KeyboardHandler { get; set; }
        public bool IsBrowserInitialized { get; private set; }

        /// <summary>The objects given to RegisterJsObject, under their names.</summary>
        public IDictionary<string, object> JsObjects { get; } = new Dictionary<string, object>();

        public event EventHandler<ConsoleMessageEventArgs> ConsoleMessage;
        public event EventHandler<IsBrowserInitializedChangedEventArgs> IsBrowserInitializedChanged;
        public event EventHandler<LoadErrorEventArgs> LoadError;
        public event EventHandler<FrameLoadEndEventArgs> FrameLoadEnd;

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            if (!IsBrowserInitialized)
            {
                IsBrowserInitialized = true;
                IsBrowserInitializedChanged?.Invoke(this, new IsBrowserInitializedChangedEventArgs(true));
            }
        }

        public void Load(string url)
        {
            Address = url;
            Uri uri;
            if (Uri.TryCreate(url, UriKind.Absolute, out uri) && uri.IsFile && !File.Exists(uri.LocalPath))
            {
                LoadError?.Invoke(this, new LoadErrorEventArgs(CefErrorCode.FileNotFound, "ERR_FILE_NOT_FOUND", url));
                return;
            }
            FrameLoadEnd?.Invoke(this, new FrameLoadEndEventArgs(url));
        }

        public void RegisterJsObject(string name, object objectToBind)
        {
            JsObjects[name] = objectToBind;
        }

        public void ExecuteScriptAsync(string script)
        {
            PageHandler?.Invoke(this, script);
        }

        public Task<JavascriptResponse> EvaluateScriptAsync(string script, TimeSpan? timeout = null)
        {
            var handler = PageHandler;
            if (handler == null)
            {
                return Task.FromResult(new JavascriptResponse { Success = false, Message = "No page" });
            }
            try
            {
                return Task.FromResult(new JavascriptResponse { Success = true, Result = handler(this, script) });
            }
            catch (Exception ex)
            {
                return Task.FromResult(new JavascriptResponse { Success = false, Message = ex.Message });
            }
        }

        /// <summary>Called by the page to write to its console.</summary>
        public void WriteConsole(string message, string source, int line)
        {
            ConsoleMessage?.Invoke(this, new ConsoleMessageEventArgs(message, source, line));
        }

        public void ShowDevTools() { }
    }
}
