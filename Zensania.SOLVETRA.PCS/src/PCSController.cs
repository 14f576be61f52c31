using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using CefSharp;
using CefSharp.WinForms;
using Newtonsoft.Json;
using Zensania.SOLVETRA.PCS.Properties;

namespace Zensania.SOLVETRA.PCS
{
    internal class PCSController : IPCS, IContentBrowsable, ISwitchable, IConfigurable, IGraphical, ILogin, IReport, IUndoable, IDisposable, IMetrics, IPreferences, IItemSwitchable
    {
        #region Constructors

        internal PCSController(POSTypeEnum posType, Version posVersion, string cultureCode, string logDirPath = "", string browserCachePath = "")
        {
            //Object/properties members initialization
            if (posType == POSTypeEnum.IdealSpace) { throw new NotSupportedException("POS type IdealSpace is not supported for now!"); }
            if (posVersion == null) { throw new ArgumentNullException("posVersion"); }
            if (string.IsNullOrEmpty(cultureCode)) { throw new ArgumentNullException("cultureCode", "Culture code should be provided. Default culture \"\" isn't supported!"); }

            _mRunningPath = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);

            ushort logEntryBufferSize = 10;
            double logMaxFileSize = 25; //In MB
            bool logAppend = (PCS.ConfigAppSettings["LogAppend"] != null) ? Convert.ToBoolean(PCS.ConfigAppSettings["LogAppend"].Value) : true;
            bool logTimestamp = (PCS.ConfigAppSettings["LogTimestamp"] != null) ? Convert.ToBoolean(PCS.ConfigAppSettings["LogTimestamp"].Value) : true;

            try
            {
                logEntryBufferSize = (PCS.ConfigAppSettings["LogEntryBufferSize"] != null) ? Convert.ToUInt16(PCS.ConfigAppSettings["LogEntryBufferSize"].Value) : (ushort)10;
                logMaxFileSize = (PCS.ConfigAppSettings["LogMaxFileSize"] != null) ? Convert.ToInt32(PCS.ConfigAppSettings["LogMaxFileSize"].Value) : 25;
            }
            catch (Exception) { } //Ignored
            
            _mLog = new Log(logEntryBufferSize, logAppend, logTimestamp, logMaxFileSize);

            string logFilename = (PCS.ConfigAppSettings["LogFileName"] != null) ? PCS.ConfigAppSettings["LogFileName"].Value : "_pcs.log";

            if (!string.IsNullOrEmpty(logDirPath))
            { //Forced log dir path

                try
                {
                    var logDirPathInfo = new DirectoryInfo(logDirPath);
                    if (!logDirPathInfo.Exists) { Directory.CreateDirectory(logDirPath); }
                    _mLog.Open(Path.Combine(logDirPath, logFilename));
                }
                catch (UnauthorizedAccessException) { throw new UnauthorizedAccessException(Resources.LogDirSecurityException); }
                catch (Exception) { throw new DirectoryNotFoundException(Resources.BadLogDir); }
            }
            else
            { //Automatic log dir path

                try
                {
                    if (_mRunningPath != null)
                    {
                        _mLog.Open(Path.Combine(_mRunningPath, logFilename));
                        logDirPath = _mRunningPath;
                    }
                }
                catch (Exception)
                { //We can't write on PCS running path... let's use the common application data path
                    try { var commonAppDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), PCSController.RelAppPath); _mLog.Open(Path.Combine(commonAppDataPath, logFilename)); logDirPath = commonAppDataPath; } catch (Exception) { } //Ignored; No file log 
                }
            }

            _mMetricsLogPath = logDirPath;

            Logger.WriteLine(LogStatus.Information, Resources.PCSLoading, true);

            //Let's do some initializations
            SetContext(posType, posVersion, cultureCode, true);

            var deskVersion = FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location);
            DesktopVersion = deskVersion.FileVersion;
            CompanyCode = (PCS.ConfigAppSettings["CompanyCode"] != null) ? PCS.ConfigAppSettings["CompanyCode"].Value : null;

            _mLoginViewUserControl = new LoginView(this, browserCachePath);
            _mLoginManager = new LoginManager(this, _mLoginViewUserControl);

            if (PCS.ConfigAppSettings["DragDropId"] == null) { throw new ConfigurationErrorsException("Mandatory 'DragDropId' key/value is missing in PCS configuration file."); }

            _mBrowseContentUserControl = new PCSContentView(this, browserCachePath);
            _mSwitchItemUserControl = new PCSSwitchItemView(this, browserCachePath);
            _mProductConfigurationUserControl = new PCSConfigurationView(this, browserCachePath);
            _mPlayerViewUserControl = new PCSPlayerView(this, browserCachePath);

            _mTimerMgr = new TimerMgr();
            _mBrowseContentManager = new BrowseContentManager(this, _mBrowseContentUserControl);
            _mConfigurationManager = new ConfigurationManager(this, _mProductConfigurationUserControl);
            _mSwitchItemManager = new SwitchItemManager(this, _mSwitchItemUserControl, _mConfigurationManager);
            _mPlayerManager = new ViewerManager(this, _mPlayerViewUserControl);
            _mReportMgr = new ReportMgr(this, _mProductConfigurationUserControl);
            _mPreferencesMgr = new PreferencesMgr(this, _mLoginViewUserControl);

            //Metrics init
            ContentViewReady += OnViewReadyForMetrics;
            ConfigurationViewReady += OnViewReadyForMetrics;


            //Behavior taxonomy sync timer - first loading
            _BTSyncFirstTimeDelay = (PCS.ConfigAppSettings["BTSyncFirstTimeDelay"] != null) ? Convert.ToInt32(PCS.ConfigAppSettings["BTSyncFirstTimeDelay"].Value) : 750;
            //Behavior taxonomy sync timer - retry when failed
            _BTSyncRetryDelay = (PCS.ConfigAppSettings["BTSyncRetryDelay"] != null) ? Convert.ToInt32(PCS.ConfigAppSettings["BTSyncRetryDelay"].Value) : 3000;
            //Behavior taxonomy sync timer - lifespan
            _BTSyncNormalDelay = (PCS.ConfigAppSettings["BTSyncNormalDelay"] != null) ? Convert.ToInt32(PCS.ConfigAppSettings["BTSyncNormalDelay"].Value) : 86400000;

            LanConnected += OnLanConnected;

            Logger.WriteLine(LogStatus.Information, Resources.PCSLoaded, false);

            Logger.WriteLine(LogStatus.Information, string.Format(Resources.POSType, posType), false);
            Logger.WriteLine(LogStatus.Information, string.Format(Resources.POSVersion, posVersion), false);
            Logger.WriteLine(LogStatus.Information, string.Format(Resources.Locale, CultureCode.ToLower()), false);
            Logger.WriteLine(LogStatus.Information, string.Format(Resources.CompanyCode, CompanyCode ?? ""), false);
        }

        #endregion Constructors

        #region Destructors

        ~PCSController()
        {
            if (!_mIsDisposed) { Logger?.WriteLine(LogStatus.Warning, Resources.PCSNotDisposed, true); }
            Logger?.WriteLine(LogStatus.Information, Resources.PCSUnloaded, true);
        }

        #endregion Destructors

        #region IDisposable implementation

        public void Dispose()
        {
            LanConnected -= OnLanConnected;

            ContentViewReady -= OnViewReadyForMetrics;
            ConfigurationViewReady -= OnViewReadyForMetrics;

            TimerManager.RemoveAllTimers();

            _mBrowseContentUserControl?.Dispose();
            _mSwitchItemUserControl?.Dispose();
            _mProductConfigurationUserControl?.Dispose();
            _mLoginViewUserControl?.Dispose();
            _mPlayerViewUserControl?.Dispose();

            _mIsDisposed = true;
            PCS.Dispose();
            Logger?.WriteLine(LogStatus.Information, Resources.PCSDisposed, true);
        }

        #endregion IDisposable implementation

        #region Internal methods

        internal void SetContext(POSTypeEnum posType, Version posVersion, string cultureCode, bool inInit = false)
        {
            //Object/properties members initialization
            if (posType == POSTypeEnum.IdealSpace) { throw new NotSupportedException(); }
            if (posVersion == null) { throw new ArgumentNullException("posVersion"); }
            if (string.IsNullOrEmpty(cultureCode)) { throw new ArgumentNullException("cultureCode", "Culture code should be provided. Default culture \"\" isn't supported!"); }

            POSType = posType;
            POSVersion = posVersion;
            CultureInfo.GetCultureInfo(cultureCode); //Let's management eventual thrown exception
            CultureCode = cultureCode;

            if (inInit)
            {
                return;
            }

            Logger.WriteLine(LogStatus.Information, Resources.SetContext, false);

            Logger.WriteLine(LogStatus.Information, string.Format(Resources.POSType, posType), false);
            Logger.WriteLine(LogStatus.Information, string.Format(Resources.POSVersion, posVersion), false);
            Logger.WriteLine(LogStatus.Information, string.Format(Resources.Locale, CultureCode.ToLower()), false);
            Logger.WriteLine(LogStatus.Information, string.Format(Resources.CompanyCode, CompanyCode ?? ""), false);
        }

        internal void ShowErrorWebPage(PCSUserControl pcsCtrl)
        {
            if (pcsCtrl == null) { return; }

            string srcView = String.Empty;

            if (pcsCtrl is PCSContentView) { srcView = "browse"; }
            else if (pcsCtrl is PCSSwitchItemView) { srcView = "switchitem"; }
            else if (pcsCtrl is PCSConfigurationView) { srcView = "configure"; }
            else if (pcsCtrl is LoginView) { srcView = (((LoginView)pcsCtrl).Mode == LoginViewMode.AccountInformation) ?  "account" : "login"; }
            else if (pcsCtrl is PCSPlayerView) { srcView = "viewer"; }

            string errorPage = (PCS.ConfigAppSettings["ErrorHtmlFile"] != null) ? PCS.ConfigAppSettings["ErrorHtmlFile"].Value : "pcsError.html";

            var url = $"file://{Path.Combine(_mRunningPath, errorPage)}?srcview={srcView}&locale={CultureCode.ToLower()}&postype={POSType}&posversion={POSVersion}&companycode={CompanyCode ?? ""}";

            pcsCtrl.BrowseURL(url, false);
        }

        internal void notifyComponentsJS(string message, string value, string targetComponents = null)
        {
            if (String.IsNullOrEmpty(targetComponents))
            {
                ConfigurationView?.notifyComponentsJS(message, value, targetComponents);
                ContentView?.notifyComponentsJS(message, value, targetComponents);
                SwitchItemView?.notifyComponentsJS(message, value, targetComponents);
                LoginView?.notifyComponentsJS(message, value, targetComponents);
            }
            else
            {
                if (targetComponents.IndexOf("ContentBrowsing", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {
                    ContentView?.notifyComponentsJS(message, value, targetComponents);
                }
                if (targetComponents.IndexOf("ProductConfiguration", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {
                    ConfigurationView?.notifyComponentsJS(message, value, targetComponents);
                }
                if (targetComponents.IndexOf("SwitchItem", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {
                    SwitchItemView?.notifyComponentsJS(message, value, targetComponents);
                }
                if (targetComponents.IndexOf("Login", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {
                    LoginView?.notifyComponentsJS(message, value, targetComponents);
                }
            }
        }

        internal void EditableElementHasFocus(string targetView, bool editableElemHasFocus)
        {
            switch (targetView.ToLower())
            {
                case "login":
                case "account":
                    _mLoginViewUserControl.HasEditableElementFocus = editableElemHasFocus;
                    break;
                default:
                    break;
            }
        }

        private void OnLanConnected(IPCS sender, LanConnectionEventArgs e)
        {
            notifyComponentsJS("InternetIsOffline", e.Connected ? "false" : "true");
        }

        private void LoadMetricsManager(PCSUserControl view)
        {
            if (_mMetricsMgrLoaded) { return; }

            try
            {
                if(MetricsJSONRemoteConfig != null)
                {
                    var telemetryIdDev = MetricsJSONRemoteConfig.telemetryIdDev?.ToString();
                    var telemetryIdProd = MetricsJSONRemoteConfig.telemetryIdProd?.ToString();

                    if (telemetryIdDev == null || telemetryIdProd == null)
                    {
                        Logger.WriteLine(LogStatus.Error, "Missing mandatory telemetry key provided by PCS web for performance metrics!", true);
                    }

                    if (Telemetry.TelemetryKey == null && telemetryIdProd != null && telemetryIdDev != null)
                    {
                        var serverUrl = (PCS.ConfigAppSettings["BaseURL"] != null) ? PCS.ConfigAppSettings["BaseURL"].Value : String.Empty;
                        var regEx = new Regex(@"\/.+(prod\.).+\/", RegexOptions.None);
                        var matches = regEx.Match(serverUrl);
                        Telemetry.TelemetryKey = (matches.Length > 0) ? telemetryIdProd : telemetryIdDev;
                    }
                }
                

                if (Telemetry.TelemetryKey == null)
                {
                    MetricsEnabled = false;
                    Logger.WriteLine(LogStatus.Error, "Deactivating performance metrics since no telemetry key is available.", true);
                    return;
                }

                string sessionIdentifier = null;

                bool? remoteDisableRestCache = null;
                HashSet<string> mainActionFilters = null;
                bool metricsAlreadyEnabled = MetricsEnabled;
                bool remoteMetricsEnabled = false;

                if (!metricsAlreadyEnabled)
                {
                    if (MetricsJSONRemoteConfig != null)
                    {
                        //Refreshing metrics activation
                        remoteMetricsEnabled = Convert.ToBoolean(MetricsJSONRemoteConfig.enabled?.ToString()?.ToLower());

                        if (remoteMetricsEnabled)
                        {
                            //Filtering by POS type and version
                            List<string> posTypes = JsonConvert.DeserializeObject<List<string>>((string)MetricsJSONRemoteConfig.posTypes?.ToString(Formatting.None) ?? "[]");
                            bool posTypeIncluded = (posTypes.Count == 0) || posTypes.Contains(POSType.ToString());
                            bool posVersionIncluded = true;

                            if (posTypeIncluded)
                            {
                                List<string> posVersions = JsonConvert.DeserializeObject<List<string>>((string)MetricsJSONRemoteConfig.posVersions?.ToString(Formatting.None) ?? "[]");
                                posVersionIncluded = VersionExtensions.IsIncludedIn(POSVersion, posVersions);
                            }

                            MetricsEnabled = posTypeIncluded & posVersionIncluded;
                        }

                        if (MetricsEnabled)
                        {
                            MetricsManager.LogToAI = true; MetricsManager.LogToFile = false;

                            //Refreshing session ID
                            var remoteSessionIdentifier = MetricsJSONRemoteConfig.sessionIdentifier?.ToString();
                            sessionIdentifier = string.IsNullOrEmpty(remoteSessionIdentifier) ? Guid.NewGuid().ToString() : remoteSessionIdentifier;

                            //Refreshing Metrics level (for action filtering)
                            //JSON => ["User", ...]
                            string metricsLevelStr = (string)MetricsJSONRemoteConfig.filterByMainAction?.ToString(Formatting.None) ?? "[]";
                            mainActionFilters = new HashSet<string>(JsonConvert.DeserializeObject<List<string>>(metricsLevelStr));

                            //Refreshing Sub action counters
                            MetricsManager.ExcludeSubActionCounters = (MetricsJSONRemoteConfig.excludeSubActionCounters != null) ? Convert.ToBoolean(MetricsJSONRemoteConfig.excludeSubActionCounters.ToString().ToLower()) : false;

                            //Refreshing Rest cache policy
                            remoteDisableRestCache = (MetricsJSONRemoteConfig.disableRestCache != null) ? Convert.ToBoolean(MetricsJSONRemoteConfig.disableRestCache.ToString().ToLower()) : false;
                        }
                    }
                    else
                    {
                        Logger.WriteLine(LogStatus.Error, "Cannot get/parse performance metrics JSON from PCS web!", true);
                    }
                }

                //Offline JSON policy override - only for Rest cache policy
                var disableRestCache = remoteDisableRestCache.HasValue ? remoteDisableRestCache.Value : (PCS.MetricsAppSettings["DisableRestCache"] != null && ((PCS.MetricsAppSettings["DisableRestCache"].Value.ToString().ToLower() == "true")));
                

                MetricsMgr = MetricsEnabled ? new MetricsManager(this, _mMetricsLogPath, sessionIdentifier, mainActionFilters, disableRestCache) : null;

                Logger.WriteLine(LogStatus.Information, String.Format(Resources.MetricsEnabled, MetricsEnabled ? "Yes" : "No"), false);
                if (MetricsEnabled)
                {
                    Logger.WriteLine(LogStatus.Information, String.Format(Resources.MetricsRemote, (!metricsAlreadyEnabled & remoteMetricsEnabled) ? "Yes" : "No"), false);
                    Logger.WriteLine(LogStatus.Information, String.Format(Resources.MetricsLoggingPath, _mMetricsLogPath), false);
                    Logger.WriteLine(LogStatus.Information, String.Format(Resources.MetricsSessionIdentifier, MetricsMgr.SessionId ?? ""), false);
                    Logger.WriteLine(LogStatus.Information, String.Format(Resources.MetricsTelemetryKey, Telemetry.TelemetryKey), false);
                    Logger.WriteLine(LogStatus.Information, String.Format(Resources.MetricsMainActionFilters, MetricsMgr.MainActionFilterStr ?? "No filtering"), false);
                    Logger.WriteLine(LogStatus.Information, String.Format(Resources.MetricsDisableRestCache, disableRestCache ? "Yes" : "No"), false);
                    Logger.WriteLine(LogStatus.Information, String.Format(Resources.MetricsExcludeSubActionCounters, MetricsManager.ExcludeSubActionCounters ? "Yes" : "No"), false);
                }

                _mMetricsMgrLoaded = true;
            }
            catch (Exception e)
            {
                Logger.WriteLine(LogStatus.InternalError, "Cannot load Metrics manager - " + e.Message, true);
            }
        }

        //Metrics init - waits for a view to be ready before loading Metrics mgr
        private void OnViewReadyForMetrics(IPCS sender, ViewReadyEventArgs e)
        {
            ContentViewReady -= OnViewReadyForMetrics; 
            ConfigurationViewReady -= OnViewReadyForMetrics;

            var view = e.View;

            if (view.InvokeRequired)
            {
                view.BeginInvoke((MethodInvoker)(() =>
                {
                    TimerManager.AddTimer("Metrics", OnMetricsSync, -1, 10, view); //Execute only once
                }));

                return;
            }

            TimerManager.AddTimer("Metrics", OnMetricsSync, -1, 10, view); //Execute only once
        }

        private void OnMetricsSync(object o)
        {
            var view = (o as PCSUserControl);
            if (view.InvokeRequired)
            {
                view.BeginInvoke((MethodInvoker)(() =>
                {
                    LoadMetricsManager(view);
                }));

                return;
            }

            LoadMetricsManager(view);
        }

        internal static event PCSEvents.JavascriptJSONStringHandler JavascriptJSONStringCallback;

        internal void OnJSJSONStringReceived(string jsonInfo, string callbackData)
        {
            JavascriptJSONStringCallback?.Invoke(jsonInfo, callbackData);
        }

        internal void OnBehaviorTaxonomySync(object o)
        {
            if (BehaviorTaxonomyMgr.LoadingTaxonomy || !BehaviorTaxonomyMgr.SynchronizeCache(this, POSType.ToString(), POSVersion.ToString()))
            {
                TimerManager.ChangeTimer(BehaviorTaxonomyVersionCheckTimerName, _BTSyncNormalDelay, _BTSyncRetryDelay);
                Logger.WriteLine(LogStatus.Information, $"Taxonomy synchronization rescheduled in {_BTSyncRetryDelay}ms.", false);
            }
            else
            {
                TimerManager.ChangeTimer(BehaviorTaxonomyVersionCheckTimerName, _BTSyncNormalDelay, _BTSyncNormalDelay);
                Logger.WriteLine(LogStatus.Information, $"Taxonomy synchronized normaly. Next validation scheduled in {_BTSyncNormalDelay}ms.", false);
            }
        }

        internal void OnJSNotifyExternalLink(string url)
        {
            if (string.IsNullOrEmpty(url)) { return; }
            if(!Uri.TryCreate(url, UriKind.Absolute, out Uri uri) || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps)) { return; }

            UrlEventArgs epa = null;
            if (UrlLinkClicked != null)
            {
                epa = new UrlEventArgs(uri);
                UrlLinkClicked.Invoke(this, epa);
            }

            if ((UrlLinkClicked == null) || (epa == null) || epa.UrlManagedByPCS)
            {
                Process.Start(url);
            }

            Logger.WriteLine(LogStatus.Debug, "[API EVENT] UrlLinkClicked: " + url, true);
        }

        internal void OnJSPCSLoaded(string appVersion)
        {
            Logger.WriteLine(LogStatus.Information, String.Format(Resources.WebAppVersion, appVersion), false);
            Logger.WriteLine(LogStatus.Information, String.Format(Resources.AppVersion, DesktopVersion), false);
            WebAppVersion = appVersion;
        }

        internal void OnJSGetGraphicalAssets(uint transactionId, List<GraphicalAsset> assets, Product sourceProd, ApiCallResult result, MetricsInformation mi = null)
        {
            _mConfigurationManager.OnJSGetGraphicalAssets(transactionId, assets, sourceProd, result, mi);
        }

        internal void OnJSConsoleMessage(PCSUserControl userCtrl, string msg)
        {
            try
            {
                if (userCtrl.IsDisposed)
                {
                    return;
                }

                userCtrl.Invoke((MethodInvoker)(() =>
                {
                    if (userCtrl.IsDisposed) { return; }
                    ConsoleMessage?.Invoke(this, msg);
                    Logger.WriteLine(LogStatus.Javascript, msg, true);
                }));
            }
            catch (Exception) { } //Ignored
        }

        internal void OnConnectionError(PCSUserControl userCtrl, ErrorInfo error)
        {
            TimerCallbackInfo<PCSUserControl, ErrorInfo> callbackInfo = new TimerCallbackInfo<PCSUserControl, ErrorInfo>(userCtrl, error);

            TimerManager.AddTimer("ConnectionError", OnConnectionErrorCallback, -1, 100, callbackInfo);
        }

        private void OnConnectionErrorCallback(object obj)
        {
            if (!(obj is TimerCallbackInfo<PCSUserControl, ErrorInfo>)) { return; }
            
            try
            {
                ErrorInfo info = ((TimerCallbackInfo<PCSUserControl, ErrorInfo>)obj).Info;

                if (info.Code == (int)CefErrorCode.Aborted) { return; }

                LanConnected?.Invoke(this, new LanConnectionEventArgs(false, info));
                Logger.WriteLine(LogStatus.Error, String.Format(Resources.ConnectionError, info.Url, $"[{info.Code} - {info.Message}]"), true);
            }
            catch (Exception e)
            {
                Logger.WriteLine(LogStatus.InternalError, "PCSController::OnConnectionErrorCallback - " + e.Message, true);
            }
        }

        public void OnLanConnected()
        {
            try
            {
                LanConnected?.Invoke(this, new LanConnectionEventArgs(true, null));
            }
            catch (Exception e)
            {
                Logger.WriteLine(LogStatus.InternalError, "PCSController::OnLanConnected - " + e.Message, true);
            }
        }

        internal void OnResponseError(PCSUserControl userCtrl, ref string url, int status, ref string statusText)
        {
            try
            {
                if ((status == 0) || (status >= 200 && status <= 226) || status == 304 || status == 403) { return; } //Caught statuses: ignored
                Logger.WriteLine(LogStatus.Error, String.Format(Resources.WebRequest, $"[{status} - {statusText} - {url}]"), true);
            }
            catch (Exception) { } //Ignored
        }

        #endregion Internal methods

        #region IPCS implementation
        //IPCS Members

        public event PCSEvents.LanConnectionHandler LanConnected;

        //IContentBrowsable Members

        public event PCSEvents.ConfigurationHandler ConfigurationChanged
        {
            add { _mConfigurationManager.ConfigurationChanged += value; }
            remove { _mConfigurationManager.ConfigurationChanged -= value; }
        }

        public event PCSEvents.ConfigurationInformationHandler ConfigurationInformationCompleted
        {
            add { _mConfigurationManager.ConfigurationInformationCompleted += value; }
            remove { _mConfigurationManager.ConfigurationInformationCompleted -= value; }
        }

        public event PCSEvents.ViewReadyHandler ConfigurationViewReady
        {
            add { _mConfigurationManager.ConfigurationViewReady += value; }
            remove { _mConfigurationManager.ConfigurationViewReady -= value; }
        }

        public event PCSEvents.ContentSelectionHandler ContentSelection
        {
            add { _mBrowseContentManager.ContentSelection += value; }
            remove { _mBrowseContentManager.ContentSelection -= value; }
        }

        public event PCSEvents.HighlightProductHandler HighlightProductChanged
        {
            add { _mConfigurationManager.HighlightProductChanged += value; }
            remove { _mConfigurationManager.HighlightProductChanged -= value; }
        }

        public event PCSEvents.ConsoleMessageHandler ConsoleMessage;

        public event PCSEvents.ViewReadyHandler ContentViewReady
        {
            add { _mBrowseContentManager.ContentViewReady += value; }
            remove { _mBrowseContentManager.ContentViewReady -= value; }
        }

        public event PCSEvents.DocumentStateHandler DocumentStateChanged
        {
            add { _mConfigurationManager.DocumentStateChanged += value; }
            remove { _mConfigurationManager.DocumentStateChanged -= value; }
        }

        public event PCSEvents.DynamicProfilesHandler DynamicProfilesReceived
        {
            add { _mLoginManager.DynamicProfilesReceived += value; }
            remove { _mLoginManager.DynamicProfilesReceived -= value; }
        }

        //IGraphical Members

        public event PCSEvents.GraphicalAssetsHandler GraphicalAssetsCompleted
        {
            add { _mConfigurationManager.GraphicalAssetsCompleted += value; }
            remove { _mConfigurationManager.GraphicalAssetsCompleted -= value; }
        }

        //ILogin Members

        public event PCSEvents.ViewReadyHandler LoginViewReady
        {
            add { _mLoginManager.LoginViewReady += value; }
            remove { _mLoginManager.LoginViewReady -= value; }
        }

        public event PCSEvents.ViewReadyHandler AccountViewReady
        {
            add { _mLoginManager.AccountViewReady += value; }
            remove { _mLoginManager.AccountViewReady -= value; }
        }

        //IContentBrowsable Members

        public event PCSEvents.ProductHandler AddProduct
        {
            add { _mBrowseContentManager.AddProduct += value; }
            remove { _mBrowseContentManager.AddProduct -= value; }
        }

        public event PCSEvents.ProductHandler ReplaceProduct
        {
            add { _mBrowseContentManager.ReplaceProduct += value; }
            remove { _mBrowseContentManager.ReplaceProduct -= value; }
        }

        //IReport Members

        public event PCSEvents.JSONReportHandler ReportCompleted
        {
            add { _mReportMgr.ReportCompleted += value; }
            remove { _mReportMgr.ReportCompleted -= value; }
        }

        //IContentBrowsable Members

        public event PCSEvents.SearchProductHandler SearchProductsCompleted
        {
            add { _mBrowseContentManager.SearchProductsCompleted += value; }
            remove { _mBrowseContentManager.SearchProductsCompleted -= value; }
        }

        public event PCSEvents.SearchCatalogHandler SearchCatalogsCompleted
        {
            add { _mBrowseContentManager.SearchCatalogsCompleted += value; }
            remove { _mBrowseContentManager.SearchCatalogsCompleted -= value; }
        }

        public event PCSEvents.SessionRenewalHandler SessionRenewalRequested
        {
            add { _mLoginManager.SessionRenewalRequested += value; }
            remove { _mLoginManager.SessionRenewalRequested -= value; }
        }

        public event PCSEvents.SessionRenewalHandler SessionRenewalCompleted
        {
            add { _mLoginManager.SessionRenewalCompleted += value; }
            remove { _mLoginManager.SessionRenewalCompleted -= value; }
        }

        //ISwitchable Members

        public event PCSEvents.SwitchItemHandler SwitchItemCompleted
        {
            add { _mSwitchItemManager.SwitchItemCompleted += value; }
            remove { _mSwitchItemManager.SwitchItemCompleted -= value; }
        }

        public event PCSEvents.SwitchItemReportHandler SwitchItemReportCompleted
        {
            add { _mSwitchItemManager.SwitchItemReportCompleted += value; }
            remove { _mSwitchItemManager.SwitchItemReportCompleted -= value; }
        }

        public event PCSEvents.ViewReadyHandler SwitchItemViewReady
        {
            add { _mSwitchItemManager.SwitchItemViewReady += value; }
            remove { _mSwitchItemManager.SwitchItemViewReady -= value; }
        }

        //IConfigurable Members

        public event PCSEvents.SynchronizationHandler SynchronizationCompleted
        {
            add { _mConfigurationManager.SynchronizationCompleted += value; }
            remove { _mConfigurationManager.SynchronizationCompleted -= value; }
        }

        public event PCSEvents.LoginTokenHandler TokenRenewed
        {
            add { _mLoginManager.TokenRenewed += value; }
            remove { _mLoginManager.TokenRenewed -= value; }
        }

        //IUndoable Members

        public event PCSEvents.UndoRedoHandler UndoRedoCompleted
        {
            add { _mConfigurationManager.UndoRedoCompleted += value; }
            remove { _mConfigurationManager.UndoRedoCompleted -= value; }
        }

        public event PCSEvents.UrlLinkHandler UrlLinkClicked;

        //IContentBrowsable Members

        public event PCSEvents.UserHandler UserLogged
        {
            add { _mLoginManager.UserLogged += value; }
            remove { _mLoginManager.UserLogged -= value; }
        }

        public event PCSEvents.UserHandler UserUnlogged
        {
            add { _mLoginManager.UserUnlogged += value; }
            remove { _mLoginManager.UserUnlogged -= value; }
        }

        internal event PCSEvents.UserLicenseHandler LicenseChanged;

        //IPreferencesMgr implementation
        public event PCSEvents.PreferenceHandler PreferenceCreated
        {
            add { _mPreferencesMgr.PreferenceCreated += value; }
            remove { _mPreferencesMgr.PreferenceCreated -= value; }
        }

        public event PCSEvents.PreferenceHandler PreferenceDeleted
        {
            add { _mPreferencesMgr.PreferenceDeleted += value; }
            remove { _mPreferencesMgr.PreferenceDeleted -= value; }
        }

        public event PCSEvents.PreferenceValueHandler PreferenceGotten
        {
            add { _mPreferencesMgr.PreferenceGotten += value; }
            remove { _mPreferencesMgr.PreferenceGotten -= value; }
        }

        public event PCSEvents.PreferenceHandler PreferenceUpdated
        {
            add { _mPreferencesMgr.PreferenceUpdated += value; }
            remove { _mPreferencesMgr.PreferenceUpdated -= value; }
        }

        //IContentBrowsable Members

        public PCSUserControl LoginView { get { return _mLoginViewUserControl; } }
        public PCSUserControl ContentView { get { return _mBrowseContentUserControl; } }
        public PCSUserControl SwitchItemView { get { return _mSwitchItemUserControl; } }
        public PCSUserControl ConfigurationView { get { return _mProductConfigurationUserControl; } }
        public PCSUserControl PlayerView { get { return _mPlayerViewUserControl; } }

        public string DragDropIdentifier { get { return _mBrowseContentManager.DragDropIdentifier; } }

        internal TimerMgr TimerManager { get { return _mTimerMgr; } }


        public void BrowseContent()
        {
            _mBrowseContentManager.BrowseContent();
        }

        public void BrowseSwitchItem()
        {
            _mSwitchItemManager.BrowseSwitchItem();
        }

        public void BrowseProductConfiguration()
        {
            _mConfigurationManager.BrowseProductConfiguration();
        }

        public bool IsUserLogged()
        {
            return UserLoggedIn;
        }

        public void ShutDown()
        {
            try
            {
                MetricsMgr?.Close();
                Cef.Shutdown();
                if (TcModulePtr == IntPtr.Zero) { return; }
                FreeLibrary(TcModulePtr);
                TcModulePtr = IntPtr.Zero;
            }
            catch (Exception e)
            {
                Logger.WriteLine(LogStatus.InternalError, e.Message, true);
                throw e;
            }
        }

        public bool HasNetworkConnectivity()
        {
            try
            {
                bool disableNetCheck = (PCS.ConfigAppSettings["DisableNetworkCheck"] != null) ? Convert.ToBoolean(PCS.ConfigAppSettings["DisableNetworkCheck"].Value) : false;
                if (disableNetCheck == true) { return true; }

                return NetworkInterface.GetIsNetworkAvailable();
            }
            catch { }

            return false;
        }

        //IGraphical Members

        public uint GetGraphicalAssets(Product product, ShapeSettings settings, MetricsInformation metricsInfo = null)
        {
            return _mConfigurationManager.GetGraphicalAssets(product, settings, metricsInfo);
        }

        //IContentBrowsable Members

        public void DragProduct(string dragInfo)
        {
            _mBrowseContentManager.DragProduct(dragInfo);
        }

        public Product GetDraggedProduct(string dragInfo)
        {
            return _mBrowseContentManager.GetDraggedProduct(dragInfo);
        }

        public event PCSEvents.GraphicalAssetsHandler GraphicalAssetsReceived
        {
            add { _mBrowseContentManager.GraphicalAssetsReceived += value; }
            remove { _mBrowseContentManager.GraphicalAssetsReceived -= value; }
        }

        uint IContentBrowsable.GetGraphicalAssets(Product product)
        {
            return _mBrowseContentManager.GetGraphicalAssets(product);
        }

        //IItemSwitchable Members

        UserControl IItemSwitchable.SwitchItemView { get { return _mSwitchItemUserControl; } }

        void IItemSwitchable.SwitchItems(IList<Product> lstProducts, SwitchMode mode)
        {
            _mSwitchItemManager.SwitchItems(lstProducts, mode);
        }

        IDictionary<CatalogVersion, SwitchItemContextInfo<CatalogVersion>> IItemSwitchable.GetSwitchableCatalogVersions(IList<CatalogVersion> sourceList)
        {
            return _mSwitchItemManager.GetSwitchableCatalogVersions(sourceList);
        }

        public string GetProductItemTypes()
        {
            return _mBrowseContentManager.GetProductItemTypes();
        }

        public uint SearchCatalogs(SearchRequest request, MetricsInformation metricsInfo = null)
        {
            return _mBrowseContentManager.SearchCatalogs(request, metricsInfo);
        }

        public uint SearchProducts(SearchRequest request, MetricsInformation metricsInfo = null)
        {
            return _mBrowseContentManager.SearchProducts(request, metricsInfo);
        }


        //ISwitchable Members

        public uint GetSwitchItemReport(SwitchMode mode = SwitchMode.LatestVersion, MetricsInformation metricsInfo = null)
        {
            return _mSwitchItemManager.GetSwitchItemReport(mode, metricsInfo);
        }

        public uint SwitchItems(IDictionary<string, SwitchItemInfo> dic, MetricsInformation metricsInfo = null)
        {
            return _mSwitchItemManager.SwitchItems(dic, metricsInfo);
        }


        //IConfigurable Members

        public uint GetConfigurationInformation(Product product, MetricsInformation metricsInfo = null)
        {
            return _mConfigurationManager.GetConfigurationInformation(product, metricsInfo);
        }

        public uint GetConfigurationInformation(string docUID, MetricsInformation metricsInfo = null)
        {
            return _mConfigurationManager.GetConfigurationInformation(docUID, metricsInfo);
        }

        public void ConfigureProducts(IList<Product> products)
        {
            _mConfigurationManager.ConfigureProducts(products);
        }

        public uint SynchronizeDocument(SynchronizeDocumentType type, string docUID, IList<Product> products, string documentState, string jsonData = "", MetricsInformation metricsInfo = null)
        {
            return _mConfigurationManager.SynchronizeDocument(type, docUID, products, documentState, jsonData, metricsInfo);
        }

        public uint SynchronizeProducts(SynchronizeProductType type, IList<Product> products, string jsonData = "", MetricsInformation metricsInfo = null)
        {
            return _mConfigurationManager.SynchronizeProducts(type, products, jsonData, metricsInfo);
        }

        //ILogin Members

        public void BrowseLogin()
        {
            _mLoginManager.BrowseLogin();
        }

        public void BrowseAccountInformation()
        {
            _mLoginManager.BrowseAccountInformation();
        }

        public void GetDynamicProfiles(IDictionary<string, string> parameters)
        {
            _mLoginManager.GetDynamicProfiles(parameters);
        }

        public void SetLicenseId(string id)
        {
            if (id == null)
            {
                throw new ArgumentNullException("id", "The license identifier cannot be null!");
            }

            try
            {
                Logger.WriteLine(LogStatus.Debug, "[API] SetLicenseId: " + id, true);
                LicenseChanged?.Invoke(this, id);
            }
            catch (Exception e)
            {
                Logger.WriteLine(LogStatus.InternalError, e.Message, true);
                throw;
            }
        }

        public void UnlogUser()
        {
            _mLoginManager.UnlogUser();
        }

        //IReport Members

        public uint GetReport(ReportType reportType, MetricsInformation metricsInfo = null)
        {
            return _mReportMgr.GetReport(reportType, metricsInfo);
        }

        //IUndoable Members

        public uint Undo(string undoTransactionId, MetricsInformation metricsInfo = null)
        {
            return _mConfigurationManager.Undo(undoTransactionId, metricsInfo);
        }

        public uint Redo(string undoTransactionId, MetricsInformation metricsInfo = null)
        {
            return _mConfigurationManager.Redo(undoTransactionId, metricsInfo);
        }

        //IMetrics Members

        public void CloseMetrics()
        {
            MetricsMgr?.CloseMetrics();
        }

        public void SetMetrics(MetricsAction action, MetricsInformation metricsInfo, string jsonData = null, ulong? timer = null)
        {
            if (MetricsMgr != null && metricsInfo != null)
            {
                MetricsMgr.SetMetrics(action, metricsInfo, jsonData, timer);
            }
        }

        //IPreferences Members

        public uint CreateUserPreference(string type, IList<string> tags, string jsonValue, MetricsInformation metricsInfo = null)
        {
            return _mPreferencesMgr.CreateUserPreference(type, tags, jsonValue, metricsInfo);
        }

        public uint DeleteUserPreference(string id, MetricsInformation metricsInfo = null)
        {
            return _mPreferencesMgr.DeleteUserPreference(id, metricsInfo);
        }

        public uint GetUserPreference(string id, MetricsInformation metricsInfo = null)
        {
            return _mPreferencesMgr.GetUserPreference(id, metricsInfo);
        }

        public uint GetUserPreferences(string type = null, IList<string> tags = null, MetricsInformation metricsInfo = null)
        {
            return _mPreferencesMgr.GetUserPreferences(type, tags, metricsInfo);
        }

        public uint UpdateUserPreference(string id, string type, IList<string> tags, string jsonValue, MetricsInformation metricsInfo = null)
        {
            return _mPreferencesMgr.UpdateUserPreference(id, type, tags, jsonValue, metricsInfo);
        }

        #endregion IPCS implementation

        #region Properties

        //IPCS Members
        [DllImport("kernel32.dll")]
        private static extern bool FreeLibrary(IntPtr hModule);

        public IViewer ViewerManager { get { return _mPlayerManager; } }


        internal string DesktopVersion { get; }
        internal string WebAppVersion { get { return _mWebAppVersion; } set { _mWebAppVersion = value; } }

        internal string CompanyCode { get { return _mCompanyCode; } set { _mCompanyCode = value;} }
        internal string CultureCode { get { return _mCultureCode; } set { _mCultureCode = value; } }
        private string _mCultureCode = "en-US";
        internal POSTypeEnum POSType { get { return _mPOSType; } set { _mPOSType = value; } }
        internal Version POSVersion { get { return _mPOSVersion; } set { _mPOSVersion = value; } }

        internal Log Logger { get { return _mLog; } }

        internal bool UserLoggedIn { get { return _mLoginManager.UserLoggedIn; } }

        internal LoginManager LoginManager { get { return _mLoginManager; } }

        internal BrowseContentManager BrowseContentManager { get { return _mBrowseContentManager; } }

        internal SwitchItemManager SwitchItemManager { get { return _mSwitchItemManager; } }

        internal ConfigurationManager ConfigurationManager { get { return _mConfigurationManager; } }

        internal IntPtr TcModulePtr = IntPtr.Zero;

        internal ReportMgr ReportMgr { get { return _mReportMgr; } }

        internal PreferencesMgr PreferencesMgr { get { return _mPreferencesMgr; } }

        //IMetrics Members
        public bool MetricsEnabled
        {
            get
            {
                return MetricsManager.Enabled;
            }

            internal set
            {
                MetricsManager.Enabled = value;
            }
        }

        internal MetricsManager MetricsMgr { get; private set; } = null;
        internal dynamic MetricsJSONRemoteConfig { get; set; } = null;
        #endregion Properties

        #region Members

        //Ctrl Behavior Management
        internal static int _BTSyncFirstTimeDelay;
        internal static int _BTSyncRetryDelay;
        internal static int _BTSyncNormalDelay;
        internal static string RelAppPath = @"Northwind\PCS\";
        internal static string CacheFolderName = "Cache";

        //IPCS Members

        private readonly PCSContentView _mBrowseContentUserControl;
        private readonly LoginView _mLoginViewUserControl;
        private readonly PCSSwitchItemView _mSwitchItemUserControl;
        private readonly PCSConfigurationView _mProductConfigurationUserControl;
        private readonly PCSPlayerView _mPlayerViewUserControl;

        private readonly TimerMgr _mTimerMgr;
        private readonly LoginManager _mLoginManager;
        private readonly BrowseContentManager _mBrowseContentManager;
        private readonly SwitchItemManager _mSwitchItemManager;
        private readonly ConfigurationManager _mConfigurationManager;
        private readonly ViewerManager _mPlayerManager;
        private readonly ReportMgr _mReportMgr;
        private readonly PreferencesMgr _mPreferencesMgr;

        private string _mCompanyCode;
        private POSTypeEnum _mPOSType;
        private Version _mPOSVersion;

        private readonly Log _mLog;
        private readonly string _mRunningPath;

        private string _mWebAppVersion = null;

        internal static string BehaviorTaxonomyVersionCheckTimerName = "BehaviorTaxonomyVersionCheck";

        private bool _mIsDisposed = false;

        private bool _mMetricsMgrLoaded = false;
        private string _mMetricsLogPath = null;

        #endregion Members
    }
}
