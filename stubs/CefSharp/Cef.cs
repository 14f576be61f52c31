// Stand-in for CefSharp (the Chromium browser for .NET), which can't be had here: the process-wide
// runtime, its settings, enums and handler interfaces, with only the members that the PCS library
// calls. It renders nothing and opens no connection.
using System;
using System.Collections.Generic;

namespace CefSharp
{
    public static class CefSharpSettings
    {
        public static bool ShutdownOnExit { get; set; }
        public static bool LegacyJavascriptBindingEnabled { get; set; }
    }

    public static class Cef
    {
        public static bool IsInitialized { get; private set; }
        /// <summary>
        /// This does nothing in this stub, whereas CefSharp makes the process DPI-aware here.
        /// </summary>
        public static void EnableHighDPISupport() { }
        /// <summary>
        /// The stub ignores the settings, always succeeds and can be called again. CefSharp applies
        /// the settings, starts Chromium and throws if Initialize is called a second time in one
        /// process.
        /// </summary>
        public static bool Initialize(CefSettings settings) { IsInitialized = true; return true; }
        public static void Shutdown() { IsInitialized = false; }
    }

    public enum LogSeverity { Default, Verbose, Info, Warning, Error, Disable = 99 }
    public enum CefState { Default, Enabled, Disabled }
    public enum CefErrorCode { None = 0, Failed = -2, Aborted = -3, FileNotFound = -6, InternetDisconnected = -106 }
    public enum CefMenuCommand { NotFound = -1 }
    [Flags] public enum CefEventFlags { None = 0 }
    public enum KeyType { RawKeyDown, KeyDown, KeyUp, Char }

    public class CefSettings
    {
        public bool PackLoadingDisabled { get; set; }
        public LogSeverity LogSeverity { get; set; }
        public string CachePath { get; set; }
        public bool PersistUserPreferences { get; set; }
        public int RemoteDebuggingPort { get; set; }
        public string JavascriptFlags { get; set; }
        public string BrowserSubprocessPath { get; set; }
        public IDictionary<string, string> CefCommandLineArgs { get; } = new Dictionary<string, string>();
    }

    public class BrowserSettings
    {
        public CefState Javascript { get; set; }
        public CefState LocalStorage { get; set; }
        public string DefaultEncoding { get; set; }
    }

    public class JavascriptResponse
    {
        public object Result { get; set; }
        public bool Success { get; set; }
        public string Message { get; set; }
    }

    public class ConsoleMessageEventArgs : EventArgs
    {
        public ConsoleMessageEventArgs(string message, string source, int line) { Message = message; Source = source; Line = line; }
        public string Message { get; }
        public string Source { get; }
        public int Line { get; }
    }

    public class LoadErrorEventArgs : EventArgs
    {
        public LoadErrorEventArgs(CefErrorCode errorCode, string errorText, string failedUrl) { ErrorCode = errorCode; ErrorText = errorText; FailedUrl = failedUrl; }
        public CefErrorCode ErrorCode { get; }
        public string ErrorText { get; }
        public string FailedUrl { get; }
    }

    public class IsBrowserInitializedChangedEventArgs : EventArgs
    {
        public IsBrowserInitializedChangedEventArgs(bool isBrowserInitialized) { IsBrowserInitialized = isBrowserInitialized; }
        public bool IsBrowserInitialized { get; }
    }

    public class FrameLoadEndEventArgs : EventArgs
    {
        public FrameLoadEndEventArgs(string url) { Url = url; }
        public string Url { get; }
    }

    public interface IWebBrowser { string Address { get; } }
    public interface IBrowser { }
    public interface IFrame { }
    public interface IDragData { }
    public interface IContextMenuParams { }
    public interface IRunContextMenuCallback { }
    public interface IRequest { string Url { get; } }
    public interface IResponse { int StatusCode { get; } string StatusText { get; } }
    public class DraggableRegion { }

    public interface IMenuModel
    {
        bool Clear();
        bool AddItem(CefMenuCommand commandId, string label);
    }

    public static class BrowserExtensions
    {
        /// <summary>
        /// These are empty here, whereas CefSharp opens and closes the browser's DevTools window.
        /// </summary>
        public static void ShowDevTools(this IBrowser browser) { }
        public static void CloseDevTools(this IBrowser browser) { }
    }

    public interface IDragHandler
    {
        bool OnDragEnter(IWebBrowser chromiumWebBrowser, IBrowser browser, IDragData dragData, Enums.DragOperationsMask mask);
        void OnDraggableRegionsChanged(IWebBrowser chromiumWebBrowser, IBrowser browser, IList<DraggableRegion> regions);
    }

    public interface IContextMenuHandler
    {
        void OnBeforeContextMenu(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model);
        bool OnContextMenuCommand(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IContextMenuParams parameters, CefMenuCommand commandId, CefEventFlags eventFlags);
        void OnContextMenuDismissed(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame);
        bool RunContextMenu(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model, IRunContextMenuCallback callback);
    }

    public interface IKeyboardHandler
    {
        bool OnPreKeyEvent(IWebBrowser chromiumWebBrowser, IBrowser browser, KeyType type, int windowsKeyCode, int nativeKeyCode, CefEventFlags modifiers, bool isSystemKey, ref bool isKeyboardShortcut);
        bool OnKeyEvent(IWebBrowser chromiumWebBrowser, IBrowser browser, KeyType type, int windowsKeyCode, int nativeKeyCode, CefEventFlags modifiers, bool isSystemKey);
    }

    public interface IRequestHandler
    {
        bool OnResourceResponse(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IResponse response);
    }
}

namespace CefSharp.Enums
{
    [Flags] public enum DragOperationsMask : uint { None = 0, Copy = 1, Move = 16, Every = uint.MaxValue }
}

namespace CefSharp.Handler
{
}
