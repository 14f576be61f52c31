/*
 * Hosts an embedded CefSharp Chromium browser in a WinForms control and connects it to the shared
 * controller. The constructor initialises the Cef runtime at most once per process from app
 * settings, optionally clearing the on-disk browser cache first. It then builds the browser,
 * attaches handlers and registers a C# callback object for page scripts. A navigation requested
 * before the browser is ready is held as a single pending URL and replayed when initialization
 * completes, while a wait panel can cover the page until a frame finishes loading. Script calls go
 * through CallJavascript or CallSyncJavascript, both of which require an initialized browser.
 */
namespace Zensania.SOLVETRA.PCS
{
    using System;
    using System.Windows.Forms;
    using CefSharp;
    using CefSharp.WinForms;
    using System.Configuration;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Web;

    public class PCSUserControl : UserControl
    {

        #region Members

        /// <summary>
        /// Controller supplied by the caller; used for logging, error and console callbacks, and to
        /// hold the hook library handle.
        /// </summary>
        private readonly PCSController _mCtrl;
        /// <summary>
        /// The single browser for this view, created in the constructor and disposed from the
        /// Disposed handler.
        /// </summary>
        private readonly ChromiumWebBrowser _webView;
        /// <summary>
        /// Object exposed to page scripts under the name in the JSCallbackObj setting; it is
        /// registered once the browser's window handle exists.
        /// </summary>
        internal JSCallbackToCS JSObj { get; private set; }

        private bool _loaded;
        /// <summary>
        /// Becomes true only when the browser reports initialization; until then navigation is
        /// deferred and script calls are refused.
        /// </summary>
        private bool _browserInitialized;
        /// <summary>
        /// Pending navigation stored as url + delimiter + True/False for the wait-panel flag; empty
        /// means nothing is pending. Each early BrowseURL overwrites it, so only the latest request
        /// survives.
        /// </summary>
        private string _delayUrlToLoad;

        /// <summary>
        /// Two-character separator between the URL and the flag in the pending-navigation string.
        /// </summary>
        private const string _delayDelimiter = "|~";

        private System.ComponentModel.IContainer components;
        private Panel panelWait;
        private PictureBox imgWait;
        #endregion

        #region Properties
        /// <summary>
        /// First page every new browser opens; real content arrives later through BrowseURL.
        /// </summary>
        internal static string INITURL = "about:blank";

        internal Panel PanelWait
        {
            get { return panelWait; }
        }

        internal PCSController Controller
        {
            get {  return _mCtrl; }
        }

        internal bool BrowserInitialized
        {
            get { return _browserInitialized; }
        }

        internal string Address
        {
            get { return _webView.Address; }
        }

        /// <summary>
        /// Setting true raises ViewLoaded; setting false is silent, so BrowseURL and the
        /// constructor can reset it without notifying listeners.
        /// </summary>
        public bool Loaded
        {
            get { return _loaded; }
            internal set
            {
                _loaded = value;
                if (_loaded)
                {
                    ViewLoaded?.Invoke(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// Starts false in the constructor; this class never sets it true itself.
        /// </summary>
        public bool Ready { get; internal set; }

        #endregion

        #region Delegates & Events

        internal event EventHandler ViewLoaded;
        #endregion

        #region Constructors

        /// <summary>
        /// Runs before the first instance is built, so these Cef global settings are in place
        /// before any constructor calls Cef.Initialize. Shutdown on exit stays on unless the key
        /// exists and parses as false.
        /// </summary>
        static PCSUserControl()
        {
            // Set Cef module to shutDown when application closes unless appsettings has false
            CefSharpSettings.ShutdownOnExit = true;
            if(PCS.ConfigAppSettings["CallCefShutdownOnApplicationExit"] != null && Convert.ToBoolean(PCS.ConfigAppSettings["CallCefShutdownOnApplicationExit"].Value) == false)
            {
                CefSharpSettings.ShutdownOnExit = false;
            }

            // Always true for y2023.3 (see https://github.com/cefsharp/CefSharp/issues/4852 https://github.com/cefsharp/CefSharp/issues/4918)
            // Update : Following cefsharp breaking change (see https://github.com/cefsharp/CefSharp/releases/tag/114.0.0 ) the following is MANDATORY to be true (exception otherwise @ cef Initialize)
            // "Enable legacy binding by default. For techical reason this is now forced to be true  from v114"
            CefSharpSettings.LegacyJavascriptBindingEnabled = true; // Was false for y2022.2.3
        }

        // Used only for management classes(Browse, Configuration, ...)
        internal PCSUserControl(PCSController pcsCtrl, string browserCachePath)
        {
            // A failure anywhere in setup, such as a false Cef.Initialize or a missing
            // JSCallbackObj key, is logged through the controller and rethrown, so construction
            // fails.
            try
            {
                _mCtrl = pcsCtrl;
                _browserInitialized = false;
                _delayUrlToLoad = string.Empty;
                Ready = false;
                Loaded = false;

                // Cef can be initialized only once per process, so only the first view constructed
                // applies the cache path and settings below; later views ignore browserCachePath.
                if (Cef.IsInitialized == false)
                {
                    string appCache = null;
                    // The supplied path is used only if the folder already exists; for an empty or
                    // missing path the cache goes under LocalApplicationData combined with
                    // PCSController.RelAppPath.
                    if(string.IsNullOrEmpty(browserCachePath) == false && new DirectoryInfo(browserCachePath).Exists)
                    {
                        appCache = browserCachePath;
                    }

                    if (string.IsNullOrEmpty(appCache))
                    {
                        appCache = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), PCSController.RelAppPath);
                    }

                    // beware, log only available after PCSController classes have been created
                    pcsCtrl.Logger.WriteLine(LogStatus.Information, "Browser cache files reside in " + appCache, false);

                    // Test on forcing deletion of browser cache particularly on Browse and Configuration Scenarios (so we can navigate with a cleared cache on startup)
                    // BEWARE : when running mutiple PCS instances(Browse, Configuration) once tool settings has been modified the loading time is slooow (seems confirmed for only on a machine that has no Cef browser installed) until convergence in all instances of new saved settings
                    if (PCS.ConfigAppSettings["ForceDeleteCache"] != null && Convert.ToBoolean(PCS.ConfigAppSettings["ForceDeleteCache"].Value))
                    {
                        // Might not work if QProducer clients are launched before this and keep hold on browser cache files
                        DirectoryInfo di = new DirectoryInfo(appCache);
                        if (di.Exists)
                        {
                            // With ForceDeleteLocalStorage true the whole cache folder is removed,
                            // UserPrefs.json included; otherwise only top-level files other than
                            // UserPrefs.json, plus the cache subfolder, are removed.
                            if(PCS.ConfigAppSettings["ForceDeleteLocalStorage"] != null && Convert.ToBoolean(PCS.ConfigAppSettings["ForceDeleteLocalStorage"].Value))
                            {
                                // Full cleanup for browser cache files (QAppSettings, UserPrefs, ...)
                                di.Delete(true);
                            }
                            else
                            {
                                // Cleanup for browser cache files (not QAppSettings because unsaved internet parameters in PCS settings form will be lost)
                                // BEWARE : no effect if some QProducer instances are still running (they hold file access and are the source of truth anyway)
                                foreach (System.IO.FileInfo file in di.GetFiles("*.*"))
                                {
                                    // Each file is deleted on its own, so a locked or protected
                                    // file is skipped without stopping the rest.
                                    try
                                    {
                                        if (file.Name != "UserPrefs.json")
                                        {
                                            file.Delete();
                                        }
                                    }
                                    catch (System.IO.IOException) { }
                                    catch (System.UnauthorizedAccessException) { }
                                }

                                // Builds appCache + separator + "cache", e.g. <appCache>\cache on
                                // Windows. An error deleting it is not caught here and reaches the
                                // constructor's outer catch.
                                di = new DirectoryInfo(String.Format("{0}{1}cache", appCache, Path.DirectorySeparatorChar));

                                if (di.Exists)
                                {
                                    di.Delete(true);
                                }
                            }
                        }

                        // QB2, cleanup QProducer caching input data files
                        BehaviorTaxonomyMgr.ClearCachesOnDisk();

                        // Apps settings update
                        PCS.ConfigAppSettings["ForceDeleteCache"].Value = "false";
                        // ForceDeleteCache is reset, and ForceDeleteLocalStorage only if it was
                        // true, then the configuration is saved so the cleanup runs once instead
                        // of on every start.
                        if (PCS.ConfigAppSettings["ForceDeleteLocalStorage"] != null && Convert.ToBoolean(PCS.ConfigAppSettings["ForceDeleteLocalStorage"].Value))
                        {
                            PCS.ConfigAppSettings["ForceDeleteLocalStorage"].Value = "false";
                        }
                        PCS.Config.Save();
                    }

                    //Disable logging on the renderer process used for javascript debugging
                    LogSeverity cefSeverity = LogSeverity.Disable;
                    // Chromium logging stays disabled unless EnableChromiumLogging parses as true,
                    // which raises it to Info.
                    if(PCS.ConfigAppSettings["EnableChromiumLogging"] != null && Convert.ToBoolean(PCS.ConfigAppSettings["EnableChromiumLogging"].Value))
                    {
                        cefSeverity = LogSeverity.Info;
                    }

                    CefSettings settings = new CefSettings
                    {
                        PackLoadingDisabled = false, // Was true until y2019.3 because CEF global alloc on program thread and PCSHelper (WPF whatever) is not.
                        LogSeverity = cefSeverity,
                        CachePath = appCache,
                        PersistUserPreferences = true,
                    };

                    // Remote debugging on port 4040 opens only with DeveloperTools true; the same
                    // key also gates ShowDevTools once the browser initializes.
                    if (PCS.ConfigAppSettings["DeveloperTools"] != null && Convert.ToBoolean(PCS.ConfigAppSettings["DeveloperTools"].Value))
                    {
                        settings.RemoteDebuggingPort = 4040;
                    }

                    // A 4-byte pointer means a 32-bit process and an 8-byte one a 64-bit process;
                    // the V8 heap cap is set to 2000 or 4000 megabytes accordingly.
                    if(IntPtr.Size == 4) /* IntPtr.Size is safer than Environment.Is64BitOperatingSystem but do not see a difference */
                    {
                        settings.JavascriptFlags = "--max-old-space-size=2000"; // go ahead to 2000
                    }
                    else if(IntPtr.Size == 8)
                    {
                        settings.JavascriptFlags = "--max-old-space-size=4000"; // go ahead to 4000
                    }

                    // The leading space keeps the wasm flag separate, giving e.g.
                    // "--max-old-space-size=4000 --expose-wasm".
                    settings.JavascriptFlags += " --expose-wasm";

                    settings.CefCommandLineArgs.Add("persist-user-preferences", "1");

                    // Locating the subprocess never stops startup: a missing file logs a warning
                    // and leaves CefSharp's default lookup, and an exception is logged as an
                    // error.
                    try
                    {
                        // Fix location/path of the process which executes Cef browser as sandboxed (OSR or not)
                        FileInfo fileInfo = new FileInfo(Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), "CefSharp.BrowserSubprocess.exe"));
                        if (fileInfo.Exists)
                        {
                            settings.BrowserSubprocessPath = fileInfo.FullName;
                        }
                        else
                        {
                            // Main resourcefile(PCS.dll) must be installed in the same folder as this resource (listed on https://github.com/CefSharp/CefSharp/wiki/Troubleshooting-Guide)
                            pcsCtrl.Logger.WriteLine(LogStatus.Warning, "CefSharp.BrowserSubprocess.exe cannot be found in PCS.dll folder. Using system to find the exe dependency path.", false); // Most likely which case ?
                        }
                    }
                    catch (Exception ex)
                    {
                        pcsCtrl.Logger.WriteLine(LogStatus.Error, "CefSharp.BrowserSubprocess.exe evaluation of path failing! - " + ex.Message, true);
                    }

                    // Use TcCehook in ConfigShell to test extended/ignore certificate error (see TcCEFHook DLL to make it work)
                    // must be called before Cef.Initialize (PCSHelper.exe fallback mode)
                    if (PCS.ConfigAppSettings["EnableTcCEFHook"] != null && Convert.ToBoolean(PCS.ConfigAppSettings["EnableTcCEFHook"].Value)
                        && PCS.ConfigAppSettings["TcCEFHookLib"] != null && !string.IsNullOrEmpty(PCS.ConfigAppSettings["TcCEFHookLib"].Value))
                    {
                        // The library loads only when EnableTcCEFHook is true and TcCEFHookLib is
                        // non-empty; the returned module handle is stored on the shared
                        // controller.
                        _mCtrl.TcModulePtr = LoadLibrary(PCS.ConfigAppSettings["TcCEFHookLib"].Value);
                    }

                    // Make Cef UI scaling aware (DPI chromium arguments won't be needed out of this)
                    Cef.EnableHighDPISupport();

                    // A false result becomes an ApplicationException, which the outer catch logs
                    // and rethrows.
                    if (!Cef.Initialize(settings))
                    {
                        throw new ApplicationException("Cef.Initialize - Cannot load web components!");
                    }
                }

                InitializeComponent();

                // Create the browser
                _webView = new ChromiumWebBrowser(INITURL)
                {
                    Dock = DockStyle.Fill,
                    BrowserSettings = new BrowserSettings
                    {
                        Javascript = CefState.Enabled,
                        LocalStorage = CefState.Enabled,
                        DefaultEncoding = "UTF-8",    
                    },
                };

                // Added after the wait panel, so the browser sits behind it in the z-order; both
                // fill the control, so showing the panel hides the page.
                this.Controls.Add(_webView);

                // Context menu
                _webView.MenuHandler = new MenuHandler(this);
                // Request to other app domains
                _webView.RequestHandler = new RequestHandler(this);

                _webView.DragHandler = new DragHandler();

                // Needed to keep in Player main context
                // => Mandatory on Login view (login form doesn't posts if not in the Player context), otherwise exit Player application!
                if (this is LoginView)
                {                    
                    _webView.KeyboardHandler = new LoginKeyboardHandler(this as LoginView);
                }

                // Checked here so a missing key fails construction instead of failing later when
                // the handle-created handler reads the name.
                if (PCS.ConfigAppSettings["JSCallbackObj"] == null)
                {
                    throw new ConfigurationErrorsException("Mandatory 'JSCallbackObj' key/value is missing in PCS configuration file.");
                }

                JSObj = new JSCallbackToCS(this, _mCtrl);
                _webView.HandleCreated += _webView_OnBrowserHandleCreated;

                if (PCS.ConfigAppSettings["LogJSConsole"] != null && Convert.ToBoolean(PCS.ConfigAppSettings["LogJSConsole"].Value))
                {
                    _webView.ConsoleMessage += _webView_ConsoleMessage;
                }

                _webView.IsBrowserInitializedChanged += _webView_IsBrowserInitializedChanged;

                _webView.LoadError += _webView_LoadError;

                _webView.FrameLoadEnd += _webView_FrameLoadEnd;

                this.Disposed += _webView_TabUserControlDisposed;
            }
            catch (Exception ex)
            {
                _mCtrl.Logger.WriteLine(LogStatus.InternalError, ex.Message, true);
                throw;
            }
        }

        /// <summary>
        /// Binds JSObj under the configured name through CefSharp's legacy binding, which the
        /// static constructor turns on; page scripts call back into C# through this object.
        /// </summary>
        void _webView_OnBrowserHandleCreated(object sender, EventArgs e)
        {
            _webView.RegisterJsObject(PCS.ConfigAppSettings["JSCallbackObj"].Value, JSObj);
        }

        void _webView_ConsoleMessage(object sender, ConsoleMessageEventArgs e)
        {
            string cMsg = string.Format("({3}) : [message: {0}] [source: {2} (line:{1})]", e.Message.Replace("\n", string.Empty), e.Line, e.Source, this.GetType().Name);
            _mCtrl.OnJSConsoleMessage(this, cMsg);
        }

        void _webView_LoadError(object sender, LoadErrorEventArgs e)
        {
            // The failed URL fills both Name and Url, and the Cef error code enum is passed as its
            // integer value.
            ErrorInfo ei = new ErrorInfo { Code = (int)e.ErrorCode, Name = e.FailedUrl, Message = e.ErrorText, Url = e.FailedUrl };
            _mCtrl.OnConnectionError(this, ei);
        }

        /// <summary>
        /// Marks the browser ready, then opens developer tools and replays any deferred navigation;
        /// any exception is only logged.
        /// </summary>
        void _webView_IsBrowserInitializedChanged(object sender, IsBrowserInitializedChangedEventArgs e)
        {
            try
            {
                if (e.IsBrowserInitialized)
                {
                    _browserInitialized = true;

                    // Both the global DeveloperTools setting and the subclass's
                    // IsDeveloperToolsActivated must be true.
                    if (PCS.ConfigAppSettings["DeveloperTools"] != null &&
                        Convert.ToBoolean(PCS.ConfigAppSettings["DeveloperTools"].Value)
                        && IsDeveloperToolsActivated())
                    {
                        _webView.ShowDevTools();
                    }

                    // Example: BrowseURL("index.html", true) before initialization stored
                    // "index.html|~True"; splitting gives ["index.html", "True"], the navigation
                    // is replayed with the wait panel shown, and the slot is cleared.
                    if (string.IsNullOrEmpty(_delayUrlToLoad) == false)
                    {
                        string[] info = _delayUrlToLoad.Split(new string[] { _delayDelimiter }, StringSplitOptions.None);

                        BrowseURL(info[0], Convert.ToBoolean(info[1]));

                        _delayUrlToLoad = string.Empty;
                    }
                }
            }
            catch (Exception ex)
            {
                Controller.Logger.WriteLine(LogStatus.InternalError, "_webView_IsBrowserInitializedChanged: " + ex.Message, true);
            }
        }

        /// <summary>
        /// Shows the wait panel when the control first loads; it stays until FrameLoadEnd hides it.
        /// Invoke moves the change onto the UI thread when called from another thread.
        /// </summary>
        void OnControlLoaded(object sender, EventArgs e)
        {
            try
            {
                if (InvokeRequired)
                {
                    Invoke(new MethodInvoker(() =>
                    {
                        panelWait.Visible = true;
                    }));
                }
                else
                {
                    panelWait.Visible = true;
                }
            }
            catch (Exception ex)
            {
                _mCtrl.Logger.WriteLine(LogStatus.InternalError, "OnControlLoaded: " + ex.Message, true);
            }
        }

        /// <summary>
        /// CefSharp raises FrameLoadEnd off the UI thread and once per frame, so the panel is
        /// hidden through Invoke as soon as any frame, sub-frames included, finishes.
        /// </summary>
        void _webView_FrameLoadEnd(object sender, FrameLoadEndEventArgs e)
        {
            try
            {
                _mCtrl.Logger.WriteLine(LogStatus.Debug, string.Format("({1}) Browsing URL completed: {0}", e.Url, this.GetType().Name), true);
                
                if (InvokeRequired)
                {
                    Invoke(new MethodInvoker(() =>
                    {
                        panelWait.Visible = false;
                    }));
                }
                else
                {
                    panelWait.Visible = false;
                }
            }
            catch (Exception ex)
            {
                Controller.Logger.WriteLine(LogStatus.InternalError, "_webView_FrameLoadEnd: " + ex.Message, true);
            }
		}

        /// <summary>
        /// Unhooks the browser events and disposes the browser when this control is disposed.
        /// </summary>
        void _webView_TabUserControlDisposed(object sender, EventArgs e)
        {
            // Removing itself first stops a repeated Disposed from running this again;
            // ConsoleMessage is removed even if LogJSConsole never added it, which is a no-op for
            // events.
            this.Disposed -= _webView_TabUserControlDisposed;

            _webView.HandleCreated -= _webView_OnBrowserHandleCreated;
            _webView.ConsoleMessage -= _webView_ConsoleMessage;
            _webView.IsBrowserInitializedChanged -= _webView_IsBrowserInitializedChanged;
            _webView.LoadError -= _webView_LoadError;
            _webView.FrameLoadEnd -= _webView_FrameLoadEnd;
            _webView.Dispose();
		}
        #endregion

        #region Method

        /// <summary>
        /// Resets Loaded, then on the UI thread shows or hides the wait panel and either navigates
        /// now or, before initialization, stores the request for the init handler to replay. Invoke
        /// blocks the caller until the UI thread has run the lambda.
        /// </summary>
        internal void BrowseURL(string url, bool useWaitPanel = false)
        {
            Loaded = false;
            if(InvokeRequired)
            {
                // Mandatory because browser launching API triggered from states events (javascript request from SWF) 
                // has CurrentThread.ManagedThreadId == 6...
                Invoke(new MethodInvoker(() =>
                {
                    panelWait.Visible = useWaitPanel;

                    if (_browserInitialized)
                    {
                        _webView.Load(url);
                    }
                    else
                    {
                        // Convert.ToString writes "True" or "False", which Convert.ToBoolean
                        // parses back when the request is replayed.
                        _delayUrlToLoad = url + _delayDelimiter + Convert.ToString(useWaitPanel);
                    }
                }));
            }
            else
            {
                panelWait.Visible = useWaitPanel;

                if (_browserInitialized)
                {
                    _webView.Load(url);
                }
                else
                {
                    _delayUrlToLoad = url + _delayDelimiter + Convert.ToString(useWaitPanel);
                }
            }
        }

        /// <summary>
        /// Fire-and-forget, since ExecuteScriptAsync returns no result. Unlike BrowseURL, a call
        /// before initialization is not queued; it is logged and dropped.
        /// </summary>
        internal void CallJavascript(string scriptCode)
        {
            try
            {
                if (_browserInitialized)
                {
                    _webView.ExecuteScriptAsync(scriptCode);
                }
                else
                {
                    string errorMgs = "Check that an initial URL has been loaded for the current PCSUserControl(" + GetType().Name + ") before querying API";
                    _mCtrl.Logger.WriteLine(LogStatus.Error, errorMgs, true);
                }
            }
            catch (Exception ex)
            {
                _mCtrl.Logger.WriteLine(LogStatus.Error, ex.Message, true);
            }
        }

        /// <summary>
        /// Returns the script's value, or null when the browser is not initialized, the script
        /// fails, throws or evaluates to null; each of these cases is logged.
        /// </summary>
        internal object CallSyncJavascript(string scriptCode)
        {
            object res = null;
            try
            {
                if (_browserInitialized)
                {
                    // Blocks the calling thread for up to 20 seconds while the page evaluates the
                    // script.
                    var javascriptResponse = _webView.EvaluateScriptAsync(scriptCode, new TimeSpan(0, 0, 20)).GetAwaiter().GetResult();
                    if (javascriptResponse.Result != null && javascriptResponse.Success == true)
                    {
                        res = javascriptResponse.Result;
                    }
                    else
                    {
                        string msgInfo = javascriptResponse.Result != null ? javascriptResponse.Message : "No value gotten!";
                        string errorMgs = "Error doing a sync evaluate script : " + msgInfo;
                        _mCtrl.Logger.WriteLine(LogStatus.Error, errorMgs, true);
                    }
                }
                else
                {
                    string errorMgs = "Check that an initial URL has been loaded for the current PCSUserControl(" + GetType().Name + ") before querying API";
                    _mCtrl.Logger.WriteLine(LogStatus.Error, errorMgs, true);
                }
            }
            catch (Exception ex)
            {
                _mCtrl.Logger.WriteLine(LogStatus.InternalError, "CallSyncJavascript for " + Name + " - " + ex.Message, true);
            }


            return res;
        }

        /// <summary>
        /// The target is the page object named by the JsPCS setting, e.g. a value of app gives
        /// app.updateLoginState(false,'tok');. The token is encoded so quotes and backslashes
        /// cannot end the single-quoted literal. PCSPlayerView overrides this to call a global
        /// function.
        /// </summary>
        internal virtual void UpdateLoginState(bool isLoggedIn, string authToken)
        {
            Controller.Logger.WriteLine(LogStatus.Information, "UpdateLoginState for view : " + GetType().Name, false);

            string jsRequest = PCS.ConfigAppSettings["JsPCS"].Value + ".updateLoginState(" + isLoggedIn.ToString().ToLower() + ",'" + HttpUtility.JavaScriptStringEncode(authToken) + "');";

            CallJavascript(jsRequest);
        }

        /// <summary>
        /// Same pattern as UpdateLoginState, passing only the refreshed token.
        /// </summary>
        internal virtual void UpdateLoginToken(string authToken)
        {
            Controller.Logger.WriteLine(LogStatus.Information, "UpdateLoginToken for view : " + GetType().Name, false);

            string jsRequest = PCS.ConfigAppSettings["JsPCS"].Value + ".updateLoginToken('" + HttpUtility.JavaScriptStringEncode(authToken) + "');";

            CallJavascript(jsRequest);
        }

        /// <summary>
        /// Takes no arguments, so nothing needs encoding.
        /// </summary>
        internal void DynamicProfileCompleted()
        {
            Controller.Logger.WriteLine(LogStatus.Information, "dynamicProfileCompleted for view : " + GetType().Name, false);

            string jsRequest = PCS.ConfigAppSettings["JsPCS"].Value + ".dynamicProfileCompleted();";

            CallJavascript(jsRequest);
        }

        /// <summary>
        /// The id goes into the log as given but is encoded before it is placed in the script.
        /// </summary>
        internal void SetLicenseId(string id)
        {
            Controller.Logger.WriteLine(LogStatus.Information, "SetLicenseId '" + id + "' for view : " + GetType().Name, false);

            string jsRequest = PCS.ConfigAppSettings["JsPCS"].Value + ".setLicenseId('" + HttpUtility.JavaScriptStringEncode(id) + "');";

            CallJavascript(jsRequest);
        }


        /// <summary>
        /// Each of the three strings is encoded separately and passed as its own single-quoted
        /// argument to notifyComponents.
        /// </summary>
        internal void notifyComponentsJS(string message, string value, string targetComponents)
        {
            string jsRequest = PCS.ConfigAppSettings["JsPCS"].Value + ".notifyComponents('" + HttpUtility.JavaScriptStringEncode(message) + "', '" + HttpUtility.JavaScriptStringEncode(value) + "', '" + HttpUtility.JavaScriptStringEncode(targetComponents) + "');";

            CallJavascript(jsRequest);
        }
        #endregion

        /// <summary>
        /// The default keeps developer tools closed; subclasses return their own app-setting flag,
        /// which counts only when DeveloperTools is also true.
        /// </summary>
        protected virtual bool IsDeveloperToolsActivated() { return false; }

        // Used to hook Cef with QT after Cef browser creation (preventing crash because of Cef.Initialize while Cef not launched)
        [DllImport("kernel32.dll", CallingConvention = CallingConvention.StdCall)]
        static extern IntPtr LoadLibrary(string lpFileName);

        #region Component Designer generated code

        /// <summary>
        /// Disposes only the designer components; the browser is disposed from the Disposed event
        /// handler.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the hidden wait panel with a spinner anchored in the centre and hooks Load to
        /// OnControlLoaded, which shows the panel.
        /// </summary>
        private void InitializeComponent()
        {
            this.panelWait = new Panel();
            this.imgWait = new PictureBox();
            this.panelWait.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imgWait)).BeginInit();
            this.SuspendLayout();
            // 
            // panelWait
            // 
            this.panelWait.Controls.Add(this.imgWait);
            this.panelWait.Dock = DockStyle.Fill;
            this.panelWait.Location = new System.Drawing.Point(0, 0);
            this.panelWait.Name = "panelWait";
            this.panelWait.Size = new System.Drawing.Size(257, 207);
            this.panelWait.TabIndex = 0;
            this.panelWait.UseWaitCursor = true;
            this.panelWait.Visible = false;
            // 
            // imgWait
            // 
            this.imgWait.Anchor = AnchorStyles.None;
            this.imgWait.Image = Properties.Resources.spinner;
            this.imgWait.Location = new System.Drawing.Point(112, 89);
            this.imgWait.Name = "imgWait";
            this.imgWait.Size = new System.Drawing.Size(32, 32);
            this.imgWait.SizeMode = PictureBoxSizeMode.AutoSize;
            this.imgWait.TabIndex = 0;
            this.imgWait.TabStop = false;
            this.imgWait.UseWaitCursor = true;
            // 
            // PCSUserControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.panelWait);
            this.Name = "PCSUserControl";
            this.Size = new System.Drawing.Size(257, 207);
            this.Load += new EventHandler(this.OnControlLoaded);
            this.panelWait.ResumeLayout(false);
            this.panelWait.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imgWait)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
