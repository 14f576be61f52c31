/*
 * Connects the host to the login web page that runs in a browser view. Outgoing requests are built
 * from configuration values and the controller's culture, version and company data, then sent to
 * the view either as a URL to browse or as a JavaScript call. Incoming notifications from the
 * page, the OnJS and OnNotify methods, update UserLoggedIn, raise the public events with
 * Controller as sender, and write to the controller's log. Each public request logs an exception
 * as an InternalError with a forced write and then rethrows it. GetDynamicProfiles can start a
 * metrics measurement, and OnDynamicProfilesReceived ends one.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Web;
using Newtonsoft.Json.Linq;
using Zensania.SOLVETRA.PCS.Properties;

namespace Zensania.SOLVETRA.PCS
{
    internal partial class LoginManager : PCSManager, ILogin
    {
        /// <summary>
        /// Set to true by the logged notifications and to false by the unlogged ones. UnlogUser
        /// itself does not change it.
        /// </summary>
        internal bool UserLoggedIn { get; private set; }

        /// <summary>
        /// Resolved through Controller on every access.
        /// </summary>
        private Log Logger { get { return Controller.Logger; } }     // Shortcut on PCS logger

        internal LoginManager(PCSController controller, LoginView view) 
            : base (controller, view)
        {
            UserLoggedIn = false;
            // Removed again in the finalizer.
            controller.LicenseChanged += Controller_LicenseIdChanged;
        }

        ~LoginManager()
        {
            Controller.LicenseChanged -= Controller_LicenseIdChanged;
        }

        #region ILogin Members

        public bool IsUserLogged()
        {
            return UserLoggedIn;
        }

        /// <summary>
        /// For example, with JsPCS set to "pcs" the page receives "pcs.unlogUser();". Without a
        /// view, it only logs an error and does not throw.
        /// </summary>
        public void UnlogUser()
        {
            // Will unlog an automatically logged or a manually logged user
            try
            {
                if (View != null)
                {
                    if (PCS.ConfigAppSettings["JsPCS"] == null)
                    {
                        throw new ConfigurationErrorsException("Mandatory 'JsPCS' key/value is missing in PCS configuration file.");
                    }
                    string jsCall = PCS.ConfigAppSettings["JsPCS"].Value + ".unlogUser();";
                    View.CallJavascript(jsCall);
                }
                else
                    Logger.WriteLine(LogStatus.Error, Resources.NoPCSuserCtrl, false);
            }
            catch (Exception ex)
            {
                Logger.WriteLine(LogStatus.InternalError, ex.Message, true);
                throw;
            }
        }

        public event PCSEvents.ViewReadyHandler AccountViewReady;
        public event PCSEvents.DynamicProfilesHandler DynamicProfilesReceived;
        public event PCSEvents.ViewReadyHandler LoginViewReady;
        public event PCSEvents.LoginTokenHandler TokenRenewed;
        public event PCSEvents.SessionRenewalHandler SessionRenewalRequested;
        public event PCSEvents.SessionRenewalHandler SessionRenewalCompleted;
        public event PCSEvents.UserHandler UserLogged;
        public event PCSEvents.UserHandler UserUnlogged;
        
        /// <summary>
        /// Exposes the base view through the ILogin interface.
        /// </summary>
        public PCSUserControl LoginView
        {
            get { return this.View; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Open Login browser window.
        /// </summary>
        public void BrowseLogin()
        {
            // The URL is the plain concatenation LoginBaseURL + LoginURLParams + optional debug
            // parameter, so together these values must form a valid URL.
            try
            {
                if (PCS.ConfigAppSettings["LoginBaseURL"] == null)
                {
                    throw new ConfigurationErrorsException("Mandatory 'LoginBaseURL' key/value is missing in PCS configuration file.");
                }
                if (PCS.ConfigAppSettings["LoginURLParams"] == null)
                {
                    throw new ConfigurationErrorsException("Mandatory 'LoginURLParams' key/value is missing in PCS configuration file.");
                }
                var optionalDebugUrlParamVal = string.Empty;
                // Convert.ToBoolean throws a FormatException on text other than true or false.
                // That exception is logged and rethrown like any other.
                if (PCS.ConfigAppSettings["ActivateDevConsoleDebugVerbose"] != null && Convert.ToBoolean(PCS.ConfigAppSettings["ActivateDevConsoleDebugVerbose"].Value))
                {
                    if (PCS.ConfigAppSettings["DevConsoleDebugURLParam"] != null)
                        optionalDebugUrlParamVal = PCS.ConfigAppSettings["DevConsoleDebugURLParam"].Value;
                }

                var defaultUri = new UriBuilder(PCS.ConfigAppSettings["LoginBaseURL"].Value + PCS.ConfigAppSettings["LoginURLParams"].Value + optionalDebugUrlParamVal);
                // Parameters already in the configured query are kept, but same-named keys are
                // overwritten. For example, "?locale=en&x=1" with CultureCode "fr-FR" becomes
                // locale=fr-fr with x=1 kept.
                NameValueCollection parameters = HttpUtility.ParseQueryString(defaultUri.Query);
                parameters["locale"] = Controller.CultureCode.ToLower();
                parameters["pcsdesktopversion"] = Controller.DesktopVersion;
                parameters["posversion"] = Controller.POSVersion.ToString();
                parameters["postype"] = Controller.POSType.ToString();
                // Left out entirely when the company code is null or empty.
                if (!string.IsNullOrEmpty(Controller.CompanyCode))
                    parameters["companycode"] = Controller.CompanyCode;

                // The mode is set only when the view is a LoginView. Other view types are browsed
                // unchanged.
                var loginView = this.View as LoginView;
                if (loginView != null)
                    loginView.Mode = LoginViewMode.Login;

                // The collection returned by ParseQueryString serializes back to a URL-encoded
                // query string.
                defaultUri.Query = parameters.ToString();           // Do not forget to assign Query part while Uri is not updated otherwise...
                View.BrowseURL(defaultUri.ToString(), true);

                // Logged as Debug, so the logger drops this line.
                Logger.WriteLine(LogStatus.Debug, "[API] BrowseLogin", true);
            }
            catch (Exception ex)
            {
                Logger.WriteLine(LogStatus.InternalError, ex.Message, true);
                throw;
            }
        }

        /// <summary>
        /// Open Login browser window to account information.
        /// </summary>
        public void BrowseAccountInformation()
        {
            // Same steps as BrowseLogin, but it uses AccountURLParams and sets the
            // AccountInformation mode.
            try
            {
                if (PCS.ConfigAppSettings["LoginBaseURL"] == null)
                {
                    throw new ConfigurationErrorsException("Mandatory 'LoginBaseURL' key/value is missing in PCS configuration file.");
                }
                if (PCS.ConfigAppSettings["AccountURLParams"] == null)
                {
                    throw new ConfigurationErrorsException("Mandatory 'AccountURLParams' key/value is missing in PCS configuration file.");
                }
                var optionalDebugUrlParamVal = string.Empty;
                if (PCS.ConfigAppSettings["ActivateDevConsoleDebugVerbose"] != null && Convert.ToBoolean(PCS.ConfigAppSettings["ActivateDevConsoleDebugVerbose"].Value))
                {
                    if (PCS.ConfigAppSettings["DevConsoleDebugURLParam"] != null)
                        optionalDebugUrlParamVal = PCS.ConfigAppSettings["DevConsoleDebugURLParam"].Value;
                }

                var defaultUri = new UriBuilder(PCS.ConfigAppSettings["LoginBaseURL"].Value + PCS.ConfigAppSettings["AccountURLParams"].Value + optionalDebugUrlParamVal);
                NameValueCollection parameters = HttpUtility.ParseQueryString(defaultUri.Query);
                parameters["locale"] = Controller.CultureCode.ToLower();
                parameters["pcsdesktopversion"] = Controller.DesktopVersion;
                parameters["posversion"] = Controller.POSVersion.ToString();
                parameters["postype"] = Controller.POSType.ToString();
                if (!string.IsNullOrEmpty(Controller.CompanyCode))
                    parameters["companycode"] = Controller.CompanyCode;

                var loginView = this.View as LoginView;
                if (loginView != null)
                    loginView.Mode = LoginViewMode.AccountInformation;

                defaultUri.Query = parameters.ToString();           // Do not forget to assign Query part while Uri is not updated otherwise...
                View.BrowseURL(defaultUri.ToString(), true);

                Logger.WriteLine(LogStatus.Debug, "[API] BrowseAccountInformation", true);
            }
            catch (Exception ex)
            {
                Logger.WriteLine(LogStatus.InternalError, ex.Message, true);
                throw;
            }
        }

        public void GetDynamicProfiles(IDictionary<string, string> parameters)
        {
            try
            {
                if (View != null)
                {
                    if (PCS.ConfigAppSettings["JsPCS"] == null)
                    {
                        throw new ConfigurationErrorsException("Mandatory 'JsPCS' key/value is missing in PCS configuration file.");
                    }
                    // The page receives the name of the view's notifyDynamicProfiles method as its
                    // first argument.
                    Action<string, string> internalFn = View.JSObj.notifyDynamicProfiles;
                    var fnName = internalFn.Method.Name;
                    
                    var metricsData = new JObject();
                    // The result is always 0. The metrics fields are added only when metrics are
                    // enabled and a referring entry has both a transaction id and a main action.
                    metricsData["result"] = 0;

                    #region Measure metrics - A - Start

                    if (Controller.MetricsEnabled)
                    {
                        var metricsInfo = Controller.MetricsMgr?.GetTopReferringMetricsInformation("GetDynamicProfile");
                        var transactionId = metricsInfo?.TransactionId;
                        var mainAction = metricsInfo?.MainAction;
                        if (transactionId != null && mainAction != null)
                        {
                            var action = "PCSD_GetDynamicProfile";

                            metricsData.Add("transactionIdMetrics", transactionId);
                            metricsData.Add("groupId", metricsInfo?.GroupId);
                            metricsData.Add("mainAction", mainAction);
                            metricsData.Add("action", action);

                            Controller.SetMetrics(MetricsAction.Start, new MetricsInformation(mainAction, action, transactionId, metricsInfo?.GroupId), null, null);
                        }
                    }

                    // URL-encoding turns JSON quotes and braces into escapes. For example,
                    // {"result":0} becomes %7b%22result%22%3a0%7d, which sits inside a
                    // single-quoted JavaScript string.
                    var processed = HttpUtility.UrlEncode(metricsData.ToString(Newtonsoft.Json.Formatting.None));

                    #endregion

                    var inputParams = Newtonsoft.Json.JsonConvert.SerializeObject(parameters, Newtonsoft.Json.Formatting.None);
                    // For example:
                    // pcs.getDynamicProfiles('notifyDynamicProfiles','%7b...','%7b...'); here the
                    // last argument is the URL-encoded JSON of parameters.
                    var jsCall = PCS.ConfigAppSettings["JsPCS"].Value + ".getDynamicProfiles('" + fnName + "','" + processed + "','" + HttpUtility.UrlEncode(inputParams) + "');";
                    View.CallJavascript(jsCall);
                }
                else
                    Logger.WriteLine(LogStatus.Error, Resources.NoPCSuserCtrl, false);
            }
            catch (Exception ex)
            {
                Logger.WriteLine(LogStatus.InternalError, ex.Message, true);
                throw;
            }
        }

        #endregion

        #region Internal Events Handling on JS calls

        /// <summary>
        /// A manual login raises UserLogged every time, even when a user is already logged in.
        /// </summary>
        internal void OnJSUserLogged(User user)
        {
            UserLoggedIn = true;
            UserLogged?.Invoke(Controller, new UserEventArgs(user, LoginMode.Manual));
            Logger.WriteLine(LogStatus.Information, "[API EVENT] UserLogged manual: " + (user?.ToString() ?? string.Empty), true);
        }

        internal void OnJSAutomaticUserLogged(User user)
        {
            // The previous state decides which path runs. The first automatic login raises
            // UserLogged, and later ones count as token renewals.
            bool logStatus = UserLoggedIn;
            UserLoggedIn = true;
            if (!logStatus)
            {
                UserLogged?.Invoke(Controller, new UserEventArgs(user, LoginMode.Automatic));
                Logger.WriteLine(LogStatus.Information, "[API EVENT] UserLogged automatic: " + (user?.ToString() ?? string.Empty), true);
            }
            else
            {
                // TokenRenewed is raised only for a non-null user, but the renewal is logged
                // either way.
                if (user != null)
                    TokenRenewed?.Invoke(Controller, new AuthenticationEventArgs("BearerToken", user.AuthToken));
                Logger.WriteLine(LogStatus.Information, "[API EVENT] UserLogged automatic - Token renewal: " + (user?.ToString() ?? string.Empty), true);
            }
        }

        internal void OnJSUserUnlogged(User user)
        {
            UserLoggedIn = false;
            UserUnlogged?.Invoke(Controller, new UserEventArgs(user, LoginMode.Manual));
            Logger.WriteLine(LogStatus.Information, "[API EVENT] UserUnlogged manual: " + (user?.ToString() ?? string.Empty), true);
        }

        /// <summary>
        /// Like the manual case, it always clears the state and raises UserUnlogged, here with the
        /// Automatic mode.
        /// </summary>
        internal void OnJSAutomaticUserUnlogged(User user)
        {
            UserLoggedIn = false;
            UserUnlogged?.Invoke(Controller, new UserEventArgs(user, LoginMode.Automatic));
            Logger.WriteLine(LogStatus.Information, "[API EVENT] UserUnlogged automatic: " + (user?.ToString() ?? string.Empty), true);
        }

        /// <summary>
        /// Raises TokenRenewed without touching UserLoggedIn.
        /// </summary>
        internal void OnNotifyAutomaticUserSessionRenewal(string authToken)
        {
            TokenRenewed?.Invoke(Controller, new AuthenticationEventArgs("BearerToken", authToken));
            Logger.WriteLine(LogStatus.Information, "[API EVENT] TokenRenewed", true);
        }

        /// <summary>
        /// The log line is Debug, so the logger drops it.
        /// </summary>
        internal void OnNotifySessionRenewalRequest(LoginMode mode)
        {
            SessionRenewalRequested?.Invoke(Controller, new SessionRenewalArgs(mode));
            Logger.WriteLine(LogStatus.Debug, $"[API EVENT] SessionRenewalRequested: {mode}", true);
        }

        internal void OnNotifySessionRenewalCompleted(LoginMode mode)
        {
            SessionRenewalCompleted?.Invoke(Controller, new SessionRenewalArgs(mode));
            Logger.WriteLine(LogStatus.Debug, $"[API EVENT] SessionRenewalCompleted: {mode}", true);
        }

        /// <summary>
        /// Ignored until the browser is initialized. After that, it hides the wait panel.
        /// </summary>
        internal void OnJSStartLoginBrowsing()
        {
            if (!View.BrowserInitialized)
                return;

            View.PanelWait.Visible = false;
        }

        internal void OnJSViewReady(string viewName, bool isReady)
        {
            // The match ignores case, so "Login" and "LOGIN" both match. Other names raise no
            // event.
            switch (viewName.ToLower())
            {
                case "login":
                    LoginViewReady?.Invoke(Controller, new ViewReadyEventArgs(this.LoginView, isReady));
                    break;

                case "account":
                    AccountViewReady?.Invoke(Controller, new ViewReadyEventArgs(this.LoginView, isReady));
                    break;
            }

            Logger.WriteLine(LogStatus.Debug, $"[API EVENT] ViewReady: {(viewName ?? string.Empty)} = {isReady}", true);
        }

        internal void OnDynamicProfilesReceived(IDictionary<string, string> data, ApiCallResult result, MetricsInformation mi = null)
        {
            #region Measure metrics - B - End

            // Ends the measurement even when mi is null. It runs before the event, so handlers see
            // the measurement already closed.
            Controller.SetMetrics(MetricsAction.End, mi, null, null);

            #endregion

            DynamicProfilesReceived?.Invoke(Controller, data, result);
            Logger.WriteLine(LogStatus.Debug, $"[API EVENT] DynamicProfilesReceived: {(data?.ToString() ?? string.Empty)} Result: {result}", true);
        }

        #endregion

    }
}
