/*
 * Serves as the CefSharp JavaScript dialog handler for the embedded browser, and holds the
 * handlers that page script calls to drive the host. Dialog messages that start with "ePlus." are
 * read as commands rather than shown as plain text. Each is split on '|' and sent, by the first
 * keyword it contains, to telemetry, timers and in-app logging through EventReportManager and
 * LogManager, or to opening and closing the product image gallery. The remaining handlers forward
 * to the PCSControl given to the constructor, to its LoginManager, or to its Owner cast to
 * MainForm; that control is the only state they share.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Windows.Forms;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

using CefSharp;

namespace Zensania.SOLVETRA.PCS
{
    internal partial class JSCallbackToCS : CefSharp.IJsDialogHandler
    {
        /// <summary>
        /// Every handler dereferences _mPCSCtrl without a null check, so PCSCtrl must not be null.
        /// </summary>
        public JSCallbackToCS(PCSControl PCSCtrl)
        {
            _mPCSCtrl = PCSCtrl;
        }

        //IJsDialogHandler interface implementation
        bool IJsDialogHandler.OnJSBeforeUnload(IBrowser browser, string message, bool isReload, IJsDialogCallback callback)
        {
            //return false for normal unload;
            //return true if you want to suppress unload popup, after letting the unload go on.
            callback.Continue(true);
            // Continue(true) lets every unload go ahead without asking the user, whether or not
            // the page is reloading.
            return true;
        }

        void IJsDialogHandler.OnDialogClosed(IBrowser browser)
        {
            // Runs after any dialog closes, whatever its type, and raises an authentication event
            // with an empty value and false.
            _mPCSCtrl.LoginManager.RaiseAuthenticationEvent("", false);
        }

        bool IJsDialogHandler.OnJSDialog(IBrowser browser, string originUrl, string acceptLang, CefJsDialogType dialogType, string message, string defaultPromptText, IJsDialogCallback callback, ref bool suppressMessage)
        {
            // The branches below test with Contains, so the first keyword found anywhere in the
            // message wins. The order and the exclusions in the tests matter for that reason.
            if (!String.IsNullOrEmpty(message) && message.StartsWith("ePlus."))
            {
                string[] tokens;
                if (message.Contains("ePlus.viewStateEvent"))
                {
                    // Needs at least three '|' parts, for example "ePlus.viewStateEvent|a|b",
                    // which passes b before a.
                    tokens = message.Split('|');                    
                    EventReportManager.AddTelemetryEvent(tokens[2], tokens[1]);
                }
                else if (message.Contains("ePlus.customEvent"))
                {
                    tokens = message.Split('|');
                    // With five parts, "ePlus.customEvent|A|B|C|D" sends telemetry (B, A) with a
                    // duration, logs C with "A|B" as Info, and logs D as LatencyInfo. Four parts
                    // stop after the Info log. Two parts send only A.
                    if (tokens.Length >= 3)
                    {
                        var eventProperties = new Dictionary<string, string>();
                        // The duration is measured from the control's UserInteractionTimeStart. A
                        // start at 10:00:00.000 and a message at 10:00:01.500 give "1500".
                        eventProperties.Add("EventDurationMs", (DateTime.Now - _mPCSCtrl.UserInteractionTimeStart).TotalMilliseconds.ToString());
                        EventReportManager.AddTelemetryEvent(tokens[2], tokens[1], eventProperties);
                        if (tokens.Length > 3)
                        {
                            LogManager.addLogInApp("Info", tokens[3], $"{tokens[1]}|{tokens[2]}", System.Environment.MachineName, "0.0.0.0", "", "", 0, "");
                            if (tokens.Length == 5)
                            {
                                LogManager.addLogInApp("LatencyInfo", tokens[4]);
                            }
                        }
                    }
                    else
                    {
                        EventReportManager.AddTelemetryEvent(tokens[1]);
                    }
                }
                else if (message.Contains("ePlus.trackEvent"))
                {
                    tokens = message.Split('|');
                    // Only a message with exactly two parts is reported; any other shape is
                    // silently ignored.
                    if (tokens.Length == 2)
                    {
                        EventReportManager.AddTelemetryEvent(tokens[1]);
                    }
                }
                else if (message.Contains("ePlus.startStopwatch") || message.Contains("ePlus.Timer.start"))
                {
                    tokens = message.Split('|');
                    if (tokens.Length >= 2)
                    {
                        // A timer whose name is already known to EventReportManager is not
                        // restarted, and returning true skips both the log line and the new start;
                        // the dialog is completed first so the page goes on.
                        if (EventReportManager.HasEvent(tokens[1]))
                        {
                            callback.Continue(true);
                            return true;
                        }

                        var eventProperties = new Dictionary<string, string>();
                        for (int i = 3; i <= tokens.Length; i += 2)
                        {
                            eventProperties.Add(tokens[i - 2], tokens[i - 1]);
                        }

                        // Token 2, when present, becomes the log text and token 1 the timer name.
                        // The same name is then used for telemetry and to start the action event.
                        LogManager.addLogInApp("Info", tokens.Length > 2 ? tokens[2] : "", tokens[1], System.Environment.MachineName, "0.0.0.0", "", "", 0, "");
                        EventReportManager.AddTelemetryEvent(tokens[1]);
                        EventReportManager.StartActionEvent(tokens[1], eventProperties);
                    }
                }
                else if (message.Contains("ePlus.stopStopwatch") || message.Contains("ePlus.Timer.stop"))
                {
                    tokens = message.Split('|');
                    if (tokens.Length >= 2)
                    {
                        var eventProperties = new Dictionary<string, string>();
                        for (int i = 3; i <= tokens.Length; i += 2)
                        {
                            eventProperties.Add(tokens[i - 2], tokens[i - 1]);
                        }
                        // Stops the action event started under the same name by a matching start
                        // message, passing the stop-time properties.
                        EventReportManager.StopActionEvent(tokens[1], eventProperties);
                    }
                }
                else if (message.Contains("ePlus.RenderingModeLog"))
                {
                    // Token 1 is the mode, reported under the fixed name "FlexUIRenderingMode";
                    // the message needs at least two parts.
                    EventReportManager.AddTelemetryEvent("FlexUIRenderingMode", message.Split('|')[1]);
                }
                else if (message.Contains("ePlus.onFlexUIVersion") || (message.Contains("ePlus.log") && !message.Contains("ePlus.logException")))
                {
                    // A logException message also contains "ePlus.log", so the condition above
                    // excludes it explicitly to let it reach its own branch. Three or more parts
                    // send tokens 1 and 2, otherwise token 1 alone.
                    tokens = message.Split('|');
                    if (tokens.Length >= 3)
                    {
                        EventReportManager.AddTelemetryEvent(tokens[1], tokens[2]);
                    }
                    else
                    {
                        EventReportManager.AddTelemetryEvent(tokens[1]);
                    }
                }
                else if (message.Contains("ePlus.logException"))
                {
                    tokens = message.Split('|');
                    // Needs four parts. Tokens 1 to 3 go to the in-app log with this machine's
                    // name, and the same three go to telemetry under "ClientLogError".
                    LogManager.addLogInApp(tokens[1], tokens[2], tokens[3], System.Environment.MachineName, "0.0.0.0", "", "", 0, "");
                    EventReportManager.AddTelemetryEvent("ClientLogError", tokens[1], tokens[2], tokens[3]);
                }
                else if (message == "ePlus.imageListPanel.show")
                {
                    ((MainForm)_mPCSCtrl.Owner).OpenProductImageGallery();
                }
                else if (message == "ePlus.imageListPanel.hide")
                {
                    ((MainForm)_mPCSCtrl.Owner).CloseProductImageGallery();
                }
            }
            // False hands every dialog, including processed ePlus messages, to CefSharp's default
            // handling; only the duplicate-timer case completes the dialog itself and returns true.
            return false;
        }

        /// <summary>
        /// Private shortcut that passes the three values unchanged to the control's
        /// notifyComponentsJS.
        /// </summary>
        void notifyComponentsJS(string message, string value, string targetComponents)
        {
            _mPCSCtrl.notifyComponentsJS(message, value, targetComponents);
        }


        #region Methods call from JS

        /**
         * Message event handler.
         */
        void MessageHandler(IFrame frame, string message, string value, string targetComponents)
        {
            // productSelectedFromOverlay is dropped here; every other message is unescaped and
            // forwarded to the page components.
            if (message == "productSelectedFromOverlay")
            {
            }
            else
            {
                // Only the "&amp;" entity is unescaped; other HTML entities are passed on as they
                // are. value must not be null.
                message = message.Replace("&amp;", "&");
                value = value.Replace("&amp;", "&");
                // fire message event from PCS
                _mPCSCtrl.notifyComponentsJS(message, value, targetComponents);
            }
        }

        /**
        *   Product Selector Event handler
        */
        void ProductSelectorOverlayEventHandler(IFrame frame, string message, string value, string targetComponents)
        {
        }

        /**
         * Login event handler.
         */
        void LoginEventHandler(string message, string value, string targetComponents)
        {
            //set login view HasEditableElementFocus property
            if (targetComponents == "loginview")
            {
                // The flag is never set to true, so a "loginview" target always clears
                // HasEditableElementFocus. message and value are not read.
                bool editableElemHasFocus = false;
                // The as-cast yields null when the login view is of another type, and the update
                // is then skipped.
                LoginView loginView = this._mPCSCtrl.LoginManager.LoginView as LoginView;
                if (loginView != null)
                {
                    loginView.HasEditableElementFocus = editableElemHasFocus;
                }
            }
        }

        public void LogOutHandler(string message)
        {
            // The text is handed to LoginManager.LogOut unchanged.
            _mPCSCtrl.LoginManager.LogOut(message);
        }

        public void UserSettingsUpdatedHandler(string message)
        {
            // A null or empty message leaves the user properties untouched. Otherwise the text is
            // stored whole as the UserSettings property.
            if (!string.IsNullOrEmpty(message))
            {
                ((MainForm)_mPCSCtrl.Owner).UserInfo.UpdateUserProperties(new Dictionary<string, string>
                {
                    { Constants.UserProperties.UserSettings, message }
                });
            }
        }

        /// <summary>
        /// These print and reset handlers have no logic of their own; each forwards to one
        /// PCSControl member.
        /// </summary>
        public void PrintCustomerQuoteHandler()
        {
            _mPCSCtrl.PrintCustomerQuote();
        }

        public void PrintCustomerPaymentConfirmationHandler()
        {
            _mPCSCtrl.PrintPaymentConfirmation();
        }

        public void PrintCustomerPaymentConfirmationReceiptHandler()
        {
            _mPCSCtrl.PrintCustomerPaymentConfirmationReceipt();
        }

        public void ResetAppHandler()
        {
            _mPCSCtrl.ResetApp();
        }

        /// <summary>
        /// This and the MainForm handlers below cast Owner directly. An Owner of another type
        /// throws InvalidCastException, and a null Owner throws NullReferenceException.
        /// </summary>
        public void InputFocusHandler(int xCoord, IFrame frame)
        {
            ((MainForm)this._mPCSCtrl.Owner).onInputFocus(xCoord, frame);
        }

        public void InputBlurHandler()
        {
            ((MainForm)this._mPCSCtrl.Owner).onInputBlur();
        }

        public void ScrollChangedHandler()
        {
            ((MainForm)this._mPCSCtrl.Owner).onScroll();
        }

        public void MouseclickHandler()
        {
            ((MainForm)this._mPCSCtrl.Owner).onMouseclick();
        }

        public void RecordHandler(string message, string value = null)
        {
            // The event is recorded every time; only the message box depends on debug mode.
            EventReportManager.AddEvent(message);
            // The && chain short-circuits. A null settings dictionary or a missing DebugMode key
            // gives false without reading the value, and String2Boolean decides the rest.
            bool debugMode = this._mPCSCtrl.ConfigurationSettings != null && this._mPCSCtrl.ConfigurationSettings.ContainsKey(Constants.ConfigurationSettings.DebugMode) && StringHelper.String2Boolean((string)this._mPCSCtrl.ConfigurationSettings[(Constants.ConfigurationSettings.DebugMode)]);
            if (debugMode)
            {
                if (value != null)
                {
                    // MessageBox.Show is modal and blocks the calling thread until the box is
                    // closed. The value appears after three line breaks.
                    MessageBox.Show(message + "\n\n\n" + value);
                }
                else
                {
                    MessageBox.Show(message);
                }
            }
        }

        public void ClickSearchIdentifyCustomerHandler()
        {
            ((MainForm)this._mPCSCtrl.Owner).ClickSearchIdentifyCustomer();
        }

        public void ClickSearchNamedCustomerHandler()
        {
            ((MainForm)this._mPCSCtrl.Owner).ClickSearchNamedCustomer();
        }

        public void ClickSearchProductHandler()
        {
            ((MainForm)this._mPCSCtrl.Owner).ClickSearchProduct();
        }

        public void ClickSearchDistributorHandler()
        {
            ((MainForm)this._mPCSCtrl.Owner).ClickSearchDistributor();
        }

        /// <summary>
        /// message is accepted but not used; the action is the same for every call.
        /// </summary>
        public void ClickNewActionHandler(string message = null)
        {
            ((MainForm)this._mPCSCtrl.Owner).ClickNewAction();
        }

        public void ClickActionUpdateHandler()
        {
            ((MainForm)this._mPCSCtrl.Owner).ClickActionUpdate();
        }

        public void ClickActionDeleteHandler()
        {
            ((MainForm)this._mPCSCtrl.Owner).ClickActionDelete();
        }

        public void ClickExportActionsHandler()
        {
            ((MainForm)this._mPCSCtrl.Owner).ClickExportActions();
        }

        void LoginViewShowIndicatorHandler()
        {
            // Show and hide act on whatever LoginView the LoginManager holds at the time, with no
            // null check.
            this._mPCSCtrl.LoginManager.LoginView.ShowLoading();
        }

        void LoginViewHideIndicatorHandler()
        {
            this._mPCSCtrl.LoginManager.LoginView.HideLoading();
        }

        void LoginViewSubmitHandler()
        {
            // A null Owner skips the submit. A non-null Owner of another type still throws at the
            // cast.
            if ((MainForm)this._mPCSCtrl.Owner != null)
            {
                ((MainForm)this._mPCSCtrl.Owner).LoginViewSubmit();
            }
        }

        /// <summary>
        /// sequential is written only when name is found, so the caller's value is the default. For
        /// example, a caller passing 0 for an unknown name gets 0 back.
        /// </summary>
        public void GetSequentialHandler(ref int sequential, string name)
        {
            if (((MainForm)this._mPCSCtrl.Owner).SessionInfo.Sequentials.ContainsKey(name))
            {
                sequential = ((MainForm)this._mPCSCtrl.Owner).SessionInfo.Sequentials[name];
            }
        }
        #endregion


        public enum NodeType
        {
            None = 0,
            Success = 1,
            Error = 2,
            MessageQueue = 3,
            Request = 4,
            Config = 5,
            ExternalInterfaceCall = 100,
            ExternalInterfaceCallResponse = 101
        };
        public enum JSFunctions
        {
            requestData = 1,
            requestConfigSettings = 4
        }
        #region Static Variables and Lists
        /// <summary>
        /// Set once in the constructor; it is the only route from these handlers to the host
        /// control, login manager and main form.
        /// </summary>
        private PCSControl _mPCSCtrl;
        private static string _HttpResponseContent = null;
        #endregion


        #region JS Functions

        /// <summary>
        /// Accepts three shapes of input: the literal "logout", a JSON object with username and
        /// password, or "user|code".
        /// </summary>
        public void LoginSsoHandler(string data)
        {
            Logging.Log("LoginSsoHandler");
            if (data == "logout")
            {
                this._mPCSCtrl.LoginManager.LogOut("SSO logout");
                return;
            }

            LoginCredentials thisCredentials;
            JObject jsonObj;
            // Only the outer braces are checked. JObject.Parse throws on text that is not valid
            // JSON, and missing keys give null credentials.
            if (data.StartsWith("{") && data.EndsWith("}"))
            {
                jsonObj = JObject.Parse(data);
                thisCredentials = new LoginCredentials((string)jsonObj["username"], (string)jsonObj["password"], false, jsonObj);
            }
            else
            {
                // For "user1|X9" the user is "user1", AuthCode is "X9", and the password is the
                // fixed text "ismatch_code". Input without '|' throws at messageArray[1].
                var messageArray = data.Split('|');
                jsonObj = new JObject();
                jsonObj["CustomerProfile"] = "";
                jsonObj["AuthCode"] = messageArray[1];
                thisCredentials = new LoginCredentials(messageArray[0], "ismatch_code", false, jsonObj);
            }

            // Both parsing paths attach the control's InfoData before logging in.
            thisCredentials.Data = _mPCSCtrl.InfoData;
            // Login is skipped when there is no LoginManager, whereas the logout path above calls
            // it without a check.
            if (this._mPCSCtrl.LoginManager != null)
            {
                this._mPCSCtrl.LoginManager.LogIn(thisCredentials);
            }
        }

        public void requestData()
        {
            var formData = new JObject();
            formData["fName"] = "test";
            formData["lName"] = "test";
            formData["address"] = "test";
            formData["isRenter"] = true;
            formData["useInConsulting"] = false;
            formData["useTransportation"] = false;
            formData["useRetail"] = false;
            formData["useGrocery"] = false;
            formData["availability"] = null;
        }

        public void requestConfigSettings()
        {
            // The result must carry a "JSONString" entry holding a string that begins with the
            // call text notifyComponentsJS(.
            ApiCallResult apiresult = _mPCSCtrl.ConfigSettings();
            string eventString = (string)apiresult.AdditionalInformation["JSONString"];

            // The prefix is cut by length alone without checking that it is there. Whatever
            // follows must parse as one JSON object.
            string jsonString = eventString.Substring(("notifyComponentsJS(").Length);
            JObject eventObj = JObject.Parse(jsonString);
            // The location is appended as plain text to the message field. With message "m" and
            // LocationMethod "L", the field becomes "m,settingsMessage:{location:L}".
            eventObj["message"] = eventObj["message"] + ",settingsMessage:{location:" + _mPCSCtrl.SessionInfo.LocationMethod + "}";


            // The re-serialized object is sent as a "config" message to the "Main" target.
            this._mPCSCtrl.Message("config", JsonConvert.SerializeObject(eventObj), "Main", "");
        }

        #endregion

    }
}
