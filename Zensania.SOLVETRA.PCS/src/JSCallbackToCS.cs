using CefSharp;
using CefSharp.WinForms;
using Microsoft.ApplicationInsights.Extensibility.Implementation;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Dynamic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Web;
using System.Windows.Forms;

namespace Zensania.SOLVETRA.PCS
{
	/// <summary>
	/// Contains all PCS WEB (L1/L2) callbacks that can be called from JS L1/L2 userscript side
	/// </summary>
	partial class JSCallbackToCS
	{
		/// <summary>
		/// The control whose thread receives the marshalled callbacks.
		/// </summary>
		private readonly PCSUserControl _mOwnerPCSUserControl;
		/// <summary>
		/// Every callback forwards its work to this controller.
		/// </summary>
		private readonly PCSController _mPCSCtrl;

		/// <summary>
		/// Default ctor
		/// </summary>
		internal JSCallbackToCS(PCSUserControl ownerCtrl, PCSController pcsCtrl)
		{
			// Only the controller is checked here; every callback also calls InvokeRequired on the
			// owner control, so a null owner fails on the first callback instead.
			if (pcsCtrl == null)
			{
				throw new ArgumentNullException("pcsCtrl");
			}

			// The owner control decides which thread the callbacks are marshalled to; the
			// controller receives all the work.
			_mOwnerPCSUserControl = ownerCtrl;
			_mPCSCtrl = pcsCtrl;
		}

		/// <summary>
		/// Callback to notify of a web error
		/// <param name="errCode">The error code.</param>
		/// <param name="errName">Provides extended error info for specific issues.</param>
		/// <param name="errMsg">Provides extended error info for specific issues.</param>
		/// <param name="mode">Which mode was loaded when the error occurred.</param>
		/// </summary>
		public void notifyError(int errCode, string errName, string errMsg, int mode)
		{
			void FctAction()
			{
				// The int from the page is cast to the enum without a range check, so an unknown
				// mode matches no case below and leaves the target view null.
				ViewRunningContext runningContext = (ViewRunningContext)mode;
				ErrorInfo errInfo;
                // Url is left empty because the script reports no address.
                errInfo = new ErrorInfo { Code = errCode, Name = errName, Message = errMsg, Url = "" };

				// The view stays null when the mode is unrecognized or is a context not listed
				// here, and OnConnectionError then receives null as the view.
				PCSUserControl currentPCSUserControl = null;
                switch (runningContext)
                {
                
                    case ViewRunningContext.POS:
                        currentPCSUserControl = _mPCSCtrl.ContentView;
                        break;

                    case ViewRunningContext.SwitchItem:
                        currentPCSUserControl = _mPCSCtrl.SwitchItemView;
                        break;
                    
                     case ViewRunningContext.ProductConfiguration:
                        currentPCSUserControl = _mPCSCtrl.ConfigurationView;
                        break;
                    
                    case ViewRunningContext.Login:
                        currentPCSUserControl = _mPCSCtrl.LoginView;
                        break;

                    case ViewRunningContext.Viewer:
                        currentPCSUserControl = _mPCSCtrl.ViewerManager.PlayerView;
                        break;
                }

                // The error is reported to the controller before it is logged, so the log line is
                // written only if OnConnectionError returns without throwing.
                _mPCSCtrl.OnConnectionError(currentPCSUserControl, errInfo);
				
				// Only the message text is logged; the code and name go to the controller alone.
				_mPCSCtrl.Logger.WriteLine(LogStatus.Debug, "notifyError-> " + errMsg, false);
			}

			// Script callbacks can arrive on a browser thread rather than the interface thread.
			// BeginInvoke queues the work on the owner control's thread and returns at once, so
			// the page's script is never blocked while the controller runs.
			if (_mOwnerPCSUserControl.InvokeRequired)
			{
				_mOwnerPCSUserControl.BeginInvoke(new Action(FctAction));
			}
			else
			{
				FctAction();
			}
		}

		/// <summary>
		/// Callback to notify the app that a valid LAN was detected.
		/// </summary>
		/// <example>window.external.PCSAPI.notifyLanConnected();</example>
		public void notifyLanConnected()
		{
			void FctAction()
			{
				// The controller is notified before the log line, so the log records only
				// callbacks whose handler did not throw.
				_mPCSCtrl.OnLanConnected();

				_mPCSCtrl.Logger.WriteLine(LogStatus.Debug, "notifyLanConnected", false);
			}

			if (_mOwnerPCSUserControl.InvokeRequired)
			{
				_mOwnerPCSUserControl.BeginInvoke(new Action(FctAction));
			}
			else
			{
				FctAction();
			}
		}

		/// <summary>
		/// Callback to notify that JS/HTML content has loaded, indicating which application version is currently in use (JS/HTML content...)
		/// </summary>
		public void notifyJSPCSLoaded(string appVersion, string metricsConfig = null)
		{
			void FctAction()
			{
				_mPCSCtrl.OnJSPCSLoaded(appVersion);

				// Initialize dynamic metrics JSON configuration once
				if (metricsConfig != null && _mPCSCtrl.MetricsJSONRemoteConfig == null)
				{
					try
					{
						// With no target type, the JSON becomes a generic token tree. If parsing
						// fails, the property stays null, so a later load that supplies valid JSON
						// can still set it.
						_mPCSCtrl.MetricsJSONRemoteConfig = JsonConvert.DeserializeObject(metricsConfig);
					}
					catch (Exception)
					{
						_mPCSCtrl.Logger.WriteLine(LogStatus.Error, "Issue deserializing performance metrics remote JSON configuration!", true);
					}
				}
				else if (metricsConfig == null)
				{
					_mPCSCtrl.Logger.WriteLine(LogStatus.Warning, "PCS web version " + appVersion + " doesn't provide performance metrics remote configuration at load time.", false);
				}

				// Start direct browsing
				_mPCSCtrl.BrowseContentManager.OnJSStartBrowsing();
			}

			// OnJSPCSLoaded runs first in FctAction, so the controller sees the version before
			// browsing starts.
			if (_mOwnerPCSUserControl.InvokeRequired)
			{
				_mOwnerPCSUserControl.BeginInvoke(new Action(FctAction));
			}
			else
			{
				FctAction();
			}
		}

		/// <summary>
		/// Callback when JS/HTML view is loaded (call dynamically in HTML window.onload event handler)
		/// </summary>
		public void notifyJSViewLoaded(string viewName)
		{
			void FctAction()
			{
				NotifyJsViewLoaded(viewName);
			}

			if (_mOwnerPCSUserControl.InvokeRequired)
			{
				_mOwnerPCSUserControl.BeginInvoke(new Action(FctAction));
			}
			else
			{
				FctAction();
			}
		}

		/// <summary>
		/// Callback to notify the app that user clicked on an external link.
		/// Note that affiliated URL will be opened directly with the browser.
		/// </summary>
		public void notifyExternalLink(string url)
		{
			void FctAction()
			{
				_mPCSCtrl.OnJSNotifyExternalLink(url);
			}

			if (_mOwnerPCSUserControl.InvokeRequired)
			{
				_mOwnerPCSUserControl.BeginInvoke(new Action(FctAction));
			}
			else
			{
				FctAction();
			}
		}

		/// <summary>
		/// Callbacks for JS service call that returns a JSON string object
		/// </summary>
		public void notifyForJSJSONStringCall(string jsonStringObj, string callbackData)
		{
			//// UI thread invokation not used here to avoid cyclic deadlock (service calling mechanism based on CountdownEvent and UI thread invokation)...
			_mPCSCtrl.OnJSJSONStringReceived(jsonStringObj, callbackData);
		}

		/// <summary>
		/// Callback that gets called when there are errors with the require(...) calls
		/// in the JS app.
		/// </summary>
		public void notifyForRequireError(string errType, string errMsg, string errStack, int mode)
		{
			void FctAction()
			{
                // The error is logged first, so it is recorded even when no view matches the mode
                // and nothing is displayed.
                _mPCSCtrl.Logger.WriteLine(LogStatus.Error, "Require.js Error [" + errType + " | " + errMsg + " | " + errStack + "]", true);

				// The same unchecked mode-to-view mapping as in notifyError, but here an unmatched
				// mode stops before the error page is shown.
				ViewRunningContext runningContext = (ViewRunningContext)mode;

				PCSUserControl currentPCSUserControl = null;
                switch (runningContext)
                {
					case ViewRunningContext.POS:
						currentPCSUserControl = _mPCSCtrl.ContentView;
                        break;

                    case ViewRunningContext.SwitchItem:
                        currentPCSUserControl = _mPCSCtrl.SwitchItemView;
                        break;

                    case ViewRunningContext.ProductConfiguration:
                        currentPCSUserControl = _mPCSCtrl.ConfigurationView;
                        break;

                    case ViewRunningContext.Login:
                        currentPCSUserControl = _mPCSCtrl.LoginView;
                        break;

                    case ViewRunningContext.Viewer:
                        currentPCSUserControl = _mPCSCtrl.ViewerManager.PlayerView;
                        break;
                }

				// No error page can be shown without a target view.
				if (currentPCSUserControl == null)
					return;

				_mPCSCtrl.ShowErrorWebPage(currentPCSUserControl);
			}

			if (_mOwnerPCSUserControl.InvokeRequired)
			{
				_mOwnerPCSUserControl.BeginInvoke(new Action(FctAction));
			}
			else
			{
				FctAction();
			}
		}

		/// <summary>
		/// Callback to notify that HTML view is fully loaded (e.g.: at the end of window.onload event handler)
		/// </summary>
		public void notifyViewReady(string viewName, bool isReady)
		{
			void FctAction()
			{
				// Ready and not-ready notifications both pass through, so the controller must
				// handle isReady false.
				NotifyViewReady(viewName, isReady);
			}

			if (_mOwnerPCSUserControl.InvokeRequired)
			{
				_mOwnerPCSUserControl.BeginInvoke(new Action(FctAction));
			}
			else
			{
				FctAction();
			}
		}

		/// <summary>
		/// Set metrics information
		/// </summary>
		/// <param name="metricsAction"> Performance measurement action</param>
		/// <param name="jsonInfo">JSON parameters</param>
		/// <param name="jsonData">JSON data</param>
		/// <param name="timer">Timer value in milliseconds</param>
		public void setMetrics(int metricsAction, string jsonInfo, string jsonData, double timer)
		{
			// Any failure, from invalid info JSON to an out-of-range timer, is caught and logged
			// here, so it never reaches the calling script.
			try
			{
				// Integrity check
				MetricsInformation info = MetricsInformation.Create(jsonInfo);

				// This runs on the calling thread, not the interface thread. Convert.ToUInt64
				// rounds to the nearest whole number with ties going to even, so 12.5 gives 12 and
				// 13.5 gives 14. A negative timer throws OverflowException, which is caught below.
				// The int is cast to MetricsAction without a range check.
				_mPCSCtrl.SetMetrics((MetricsAction) metricsAction, info, jsonData, Convert.ToUInt64(timer));
			}
            catch (Exception e)
            {
				_mPCSCtrl.Logger.WriteLine(LogStatus.InternalError, "setMetrics call from PCS web failed! - Error: " + e.Message, true);
            }
		}

		/// <summary>
		/// Callback to show the Login window
		/// </summary>
		public void browseLogin()
		{
			void FctAction()
			{
				_mPCSCtrl.BrowseLogin();
			}

			if (_mOwnerPCSUserControl.InvokeRequired)
			{
				_mOwnerPCSUserControl.BeginInvoke(new Action(FctAction));
			}
			else
			{
				FctAction();
			}
		}

		/// <summary>
		/// Callback to show the account information window
		/// </summary>
		public void browseAccountInformation()
		{
			void FctAction()
			{
				_mPCSCtrl.BrowseAccountInformation();
			}

			if (_mOwnerPCSUserControl.InvokeRequired)
			{
				_mOwnerPCSUserControl.BeginInvoke(new Action(FctAction));
			}
			else
			{
				FctAction();
			}
		}

		/// <summary>
		/// Notify CropNPasteJavaScript  to start it's login browsing	
		/// </summary>
		/// <remarks>Used to notify Manager to start browsing</remarks>
		public void notifyShowLogin()
		{
			void FctAction()
			{
                _mPCSCtrl.LoginManager.OnJSStartLoginBrowsing();
            }

			if (_mOwnerPCSUserControl.InvokeRequired)
			{
				_mOwnerPCSUserControl.BeginInvoke(new Action(FctAction));
			}
			else
			{
				FctAction();
			}
		}

		/// <summary>
		/// Used to notify that JS Login app has a user logged.
		/// </summary>  
		public void notifyForUserLogged(string jsonUser)
		{
			void FctAction()
			{
				// Manual and automatic logins each have their own handler.
				UserLoggedIn(jsonUser);
			}

			if (_mOwnerPCSUserControl.InvokeRequired)
			{
				_mOwnerPCSUserControl.BeginInvoke(new Action(FctAction));
			}
			else
			{
				FctAction();
			}
		}

		/// <summary>
		/// Used to notify that JS Login app has an user logged from an automatic login
		/// </summary>  
		public void notifyAutomaticUserLogged(string jsonUser)
		{
			void FctAction()
			{
				// The automatic mode lets the login manager tell this login apart from one made by
				// the user.
				AutomaticUserLoggedIn(jsonUser);
			}

			if (_mOwnerPCSUserControl.InvokeRequired)
			{
				_mOwnerPCSUserControl.BeginInvoke(new Action(FctAction));
			}
			else
			{
				FctAction();
			}
		}

		/// <summary>
		/// Used to notify that JS Login app has a logged user unlogged on Sign out service.
		/// </summary>  
		public void notifyUserUnlogged(string jsonUser)
		{
			void FctAction()
			{
				// Manual and automatic sign-outs each have their own handler.
				UserLoggedOut(jsonUser);
			}

			if (_mOwnerPCSUserControl.InvokeRequired)
			{
				_mOwnerPCSUserControl.BeginInvoke(new Action(FctAction));
			}
			else
			{
				FctAction();
			}
		}

		/// <summary>
		/// Used to notify that JS Login app has a automatically logged user unlogged on Sign out service.
		/// </summary>  
		public void notifyAutomaticUserUnlogged(string jsonUser)
		{

			void FctAction()
			{
				AutomaticUserLoggedOut(jsonUser);
			}

			if (_mOwnerPCSUserControl.InvokeRequired)
			{
				_mOwnerPCSUserControl.BeginInvoke(new Action(FctAction));
			}
			else
			{
				FctAction();
			}
		}

		/// <summary>
		/// Returns the discovered dynamic customer side profiles in an array of JSON strings.
		/// </summary>
		public void notifyDynamicProfiles(string dynamicProfiles, string callbackData)
		{

			void FctAction()
			{
				NotifyDynamicProfiles(callbackData, dynamicProfiles);
			}

			if (_mOwnerPCSUserControl.InvokeRequired)
			{
				_mOwnerPCSUserControl.BeginInvoke(new Action(FctAction));
			}
			else
			{
				FctAction();
			}
		}

		/// <summary>
		/// Notify from CropNPasteJavascript native bridge on manual session renewal progress
		/// </summary>
		public void notifyManualSessionRenewalRequest() 
		{
			void FctAction()
			{
				// The exception is caught and logged inside the queued action, so a failing
				// renewal handler does not surface as an unhandled exception on the interface
				// thread.
				try
				{
					_mPCSCtrl.LoginManager.OnNotifySessionRenewalRequest(LoginMode.Manual);
				}
				catch (Exception e)
				{
					_mPCSCtrl.Logger.WriteLine(LogStatus.InternalError, "Error notifying manual session renewal request - " + e.Message, true);
				}
			}

			if (_mOwnerPCSUserControl.InvokeRequired)
			{
				_mOwnerPCSUserControl.BeginInvoke(new Action(FctAction));
			}
			else
			{
				FctAction();
			}
		}

		/// <summary>
		/// Notify from CropNPasteJavascript native bridge on manual session renewal completed
		/// </summary>
		public void notifyManualSessionRenewalCompleted() 
		{
			void FctAction()
			{
				// As with the renewal request, failures are logged instead of propagating through
				// the message loop.
				try
				{
					_mPCSCtrl.LoginManager.OnNotifySessionRenewalCompleted(LoginMode.Manual);
				}
				catch (Exception e)
				{
					_mPCSCtrl.Logger.WriteLine(LogStatus.InternalError, "Error notifying manual session renewal request completed - " + e.Message, true);
				}
			}

			if (_mOwnerPCSUserControl.InvokeRequired)
			{
				_mOwnerPCSUserControl.BeginInvoke(new Action(FctAction));
			}
			else
			{
				FctAction();
			}
		}

		/// <summary>
		/// Callback to show the Content screen
		/// </summary>
		public void browseContent()
		{
			void FctAction()
			{
				_mPCSCtrl.BrowseContentManager.OnJSStartBrowsing();
			}

            if (_mOwnerPCSUserControl.InvokeRequired)
            {
                _mOwnerPCSUserControl.BeginInvoke(new Action(FctAction));
            }
            else
            {
                FctAction();
            }
		}

		/// <summary>
		/// Notify CropNPasteJavaScript to start loading
		/// </summary>
		public void notifyShowContent()
		{
			void FctAction()
			{
				_mPCSCtrl.BrowseContentManager.OnJSStartBrowsing();
			}

			if (_mOwnerPCSUserControl.InvokeRequired)
			{
				_mOwnerPCSUserControl.BeginInvoke(new Action(FctAction));
			}
			else
			{
				FctAction();
			}
		}

		/// <summary>
		/// Notifies CropNPasteJavascript bridge that a content customer side has been selected
		/// </summary>
		/// <param name="jsonObj">The content selected.</param>
		/// <param name="callbackData">The callback id.</param>
		public void notifyContentSelection(string jsonObj, string callbackData)
		{
			void FctAction()
			{
				NotifyContentSelection(callbackData, jsonObj);
			}

			if (_mOwnerPCSUserControl.InvokeRequired)
			{
				_mOwnerPCSUserControl.BeginInvoke(new Action(FctAction));
			}
			else
			{
				FctAction();
			}
		}

		/// <summary>
		/// Notify the app if an add product has been selected
		/// When from content components
		/// PCS Service reference : Content List
		/// </summary>
		/// <param name="jsonObj">Contains the product which is already converted into a Product C# object type (JObject).</param>
		/// <param name="callbackData">The callback data will contain a call back ID, this id will be used to identify the JS component which has made the request.</param>
		public void notifyForAddProduct(string jsonObj, string callbackData)
		{
			void FctAction()
			{
				// The browse content manager receives it, so this entry point always reports
				// additions from the content list.
				NotifyForAddProduct(callbackData, jsonObj);
			}

			if (_mOwnerPCSUserControl.InvokeRequired)
			{
				_mOwnerPCSUserControl.BeginInvoke(new Action(FctAction));
			}
			else
			{
				FctAction();
			}
		}

		/// <summary>
		/// Notify the app if a product has be chosen to replace this one.
		/// When from content components
		/// PCS Service reference : Content List
		/// </summary>
		/// <param name="jsonObj">Contains the product which is already converted into a Product C# object type (JObject).</param>
		/// <param name="callbackData">The callback data will contain a call back ID, this id will be used to identify the JS component which has made the request.</param>
		public void notifyForReplaceProduct(string jsonObj, string callbackData)
		{

			void FctAction()
			{
				// Reported from the content list, like notifyForAddProduct.
				NotifyForReplaceProduct(callbackData, jsonObj);
			}

			if (_mOwnerPCSUserControl.InvokeRequired)
			{
				_mOwnerPCSUserControl.BeginInvoke(new Action(FctAction));
			}
			else
			{
				FctAction();
			}
		}

		/// <summary>
		/// Notify the app if a graphical asset has been selected
		/// PCS Service Reference : product configuration view / product configuration events
		/// </summary>
		/// <param name="jsonGA"></param>
		/// <param name="jsonProd">Contains the product which is already converted into a Product C# object type (JObject).</param>
		/// <param name="callbackData">The callback data will contain a call back ID, this id will be used to identify the JS component which has made the request.</param>
		public void notifyGetGraphicalAssets(string jsonGA, string jsonProd, string callbackData)
		{
			void FctAction()
			{
				NotifyGetGraphicalAssets(jsonProd, callbackData, jsonGA);
			}

			if (_mOwnerPCSUserControl.InvokeRequired)
			{
				_mOwnerPCSUserControl.BeginInvoke(new Action(FctAction));
			}
			else
			{
				FctAction();
			}
		}

		#region Search catalogs and search products

		/// <summary>
		/// Notify the app to search catalogs
		/// PCS Service reference : Advanced search > Search catalogs
		/// </summary>
		public void notifySearchCatalogs(string jsonArrCatalog, string callbackData)
		{
			void FctAction()
			{
				NotifySearchCatalogs(callbackData, jsonArrCatalog);
			}

			if (_mOwnerPCSUserControl.InvokeRequired)
			{
				_mOwnerPCSUserControl.BeginInvoke(new Action(FctAction));
			}
			else
			{
				FctAction();
			}
		}

		/// <summary>
		/// Notify the app to search products
		/// PCS Service reference : Advanced search > Search products
		/// </summary>
		public void notifySearchProducts(string jsonArrProd, string callbackData)
		{
			void FctAction()
			{
				notifyGetProducts(null, null, null, callbackData, jsonArrProd);
			}

			if (_mOwnerPCSUserControl.InvokeRequired)
			{
				_mOwnerPCSUserControl.BeginInvoke(new Action(FctAction));
			}
			else
			{
				FctAction();
			}
		}

		#endregion

		#region Switch item entry points

		/// <summary>
		/// Callback to show the SwitchItem window.
		/// </summary>
		public void browseSwitchItem()
		{
			void FctAction()
			{
				_mPCSCtrl.BrowseSwitchItem();
			}

			if (_mOwnerPCSUserControl.InvokeRequired)
			{
				_mOwnerPCSUserControl.BeginInvoke(new Action(FctAction));
			}
			else
			{
				FctAction();
			}
		}

		/// <summary>
		/// Notify CropNPasteJavaScript to start loading
		/// </summary>
		public void notifyShowSwitchItem()
		{
			void FctAction()
			{
				_mPCSCtrl.SwitchItemManager.OnJSStartSwitchItemBrowsing();
			}

			if (_mOwnerPCSUserControl.InvokeRequired)
			{
				_mOwnerPCSUserControl.BeginInvoke(new Action(FctAction));
			}
			else
			{
				FctAction();
			}
		}

		/// <summary>
		/// Notifies CropNPasteJavascript bridge that a switch item report has been received
		/// </summary>
		/// <param name="jsonReport">The report passed by the switch item service.</param>
		/// <param name="callbackData">The callback id.</param>
		public void notifySwitchItemReport(string jsonReport, string callbackData)
		{
			void FctAction()
			{
				HandleSwitchItemReport(callbackData, jsonReport);
			}

			if (_mOwnerPCSUserControl.InvokeRequired)
			{
				_mOwnerPCSUserControl.BeginInvoke(new Action(FctAction));
			}
			else
			{
				FctAction();
			}
		}

		/// <summary>
		/// Notifies CropNPasteJavascript bridge that switch item process is completed
		/// </summary>
		/// <param name="jsonResultReport">The report passed by the switch item service.</param>
		/// <param name="callbackData">The callback id.</param>
		public void notifySwitchItemCompleted(string jsonResultReport, string callbackData)
		{
			void FctAction()
			{
				NotifySwitchItemCompleted(callbackData, jsonResultReport);
			}

			if (_mOwnerPCSUserControl.InvokeRequired)
			{
				_mOwnerPCSUserControl.BeginInvoke(new Action(FctAction));
			}
			else
			{
				FctAction();
			}
		}

		#endregion

		#region Product configuration entry points
		/// <summary>
		/// Callback to show the product configuration window.
		/// </summary>
		public void browseProductConfiguration()
		{
			void FctAction()
			{
				_mPCSCtrl.BrowseProductConfiguration();
			}

			if (_mOwnerPCSUserControl.InvokeRequired)
			{
				_mOwnerPCSUserControl.BeginInvoke(new Action(FctAction));
			}
			else
			{
				FctAction();
			}
		}

		/// <summary>
		/// Notify PCS Managed code to show the webpage if it isn't shown already
		/// </summary>
		public void notifyShowProductConfiguration()
		{
			void FctAction()
			{
				_mPCSCtrl.ConfigurationManager.OnJSStartProductConfigurationBrowsing();
			}

			if (_mOwnerPCSUserControl.InvokeRequired)
			{
				_mOwnerPCSUserControl.BeginInvoke(new Action(FctAction));
			}
			else
			{
				FctAction();
			}
		}

		/// <summary>
		/// Notifies CropNPasteJavascript bridge that synchronization with JSONDocument is completed or nothing was done
		/// </summary>
		/// <param name="jsonData">The document passed by the configuration service.</param>
		/// <param name="callbackData">The callback id.</param>
		/// <param name="undoTransactionId">Optional undo transaction id copied from any complete <see cref="DocumentChangeStateEvent"/></param>
		public void notifySynchronizationCompleted(string jsonData, string callbackData, string undoTransactionId)
		{
			void FctAction()
			{
				NotifySynchronizationCompleted(callbackData, undoTransactionId, jsonData);
			}

			if (_mOwnerPCSUserControl.InvokeRequired)
			{
				_mOwnerPCSUserControl.BeginInvoke(new Action(FctAction));
			}
			else
			{
				FctAction();
			}
		}

        /// <summary>
        /// Notifies CropNPasteJavascript bridge that a product have been modified in the ProductConfiguration.
        /// </summary>
        /// <param name="jsonArrProd">	Array of JSON string representing a list of modified product of type Product (CropNPasteJS\external\global\helpers\Product.js)</param>
        /// <param name="documentState"> "Unstable" or "Stable"</param>
        /// <param name="changeType"> Undo = 2, new operation = ChangeType.New = 0</param>
        /// <param name="undoTransactionId"> if changeType is Undo, give the id of the transaction who was canceled</param>
        /// <param name="documentId"> Id of document associated to approximative configuration</param>
        /// <param name="callbackData">The callback id.</param>
        public void notifyProductConfigured(string jsonArrProd, string documentState, int changeType, string undoTransactionId, string documentId, string callbackData)
		{
			void FctAction()
			{
				notifyProductConfigured(callbackData, jsonArrProd, documentState, changeType, undoTransactionId, documentId);
			}

			if (_mOwnerPCSUserControl.InvokeRequired)
			{
				_mOwnerPCSUserControl.BeginInvoke(new Action(FctAction));
			}
			else
			{
				FctAction();
			}
		}

        /// <summary>
        /// Notifies CropNPasteJavascript bridge that determinant attributes have been changed in configuration.
        /// </summary>
        /// <param name="docUID">	document UID </param>
        /// <param name="jsonProd">	JSON string representing a product of type Product (CropNPasteJS\external\global\helpers\Product.js)</param>
        /// <param name="jsonLstInfo">	Array of JSON string representing a list of configuration information of type ConfigurationInformation (CropNPasteJS\external\global\helpers\ConfigurationInformation.js)</param>
        /// <param name="callbackData">The callback id.</param>
        public void notifyConfigurationInformation(string docUID, string jsonProd, string jsonLstInfo, string callbackData)
		{
			void FctAction()
			{
				ProcessConfigurationInformation(docUID, jsonProd, callbackData, jsonLstInfo);
			}

			if (_mOwnerPCSUserControl.InvokeRequired)
			{
				_mOwnerPCSUserControl.BeginInvoke(new Action(FctAction));
			}
			else
			{
				FctAction();
			}
		}

		/// <summary>
		/// Notifies CropNPasteJavascript bridge that a document have been modified.
		/// </summary>
		/// <param name="docUID"> Document UID </param>
		/// <param name="documentState"> "Unstable" or "Stable"</param>
		/// <param name="changeSource"> Triggered by Transition, Validation or SwichItem</param>
		/// <param name="undoTransactionId"> if changeType is Undo, give the id of the transaction who was canceled</param>
		/// <param name="callbackData">The callback id.</param>
		public void notifyDocumentStateChanged(string docUID, string documentState, int changeSource, string undoTransactionId, string callbackData)
		{
			void FctAction()
			{
				notifyDocumentStateChanged(callbackData, docUID, documentState, changeSource, undoTransactionId);
			}

			if (_mOwnerPCSUserControl.InvokeRequired)
			{
				_mOwnerPCSUserControl.BeginInvoke(new Action(FctAction));
			}
			else
			{
				FctAction();
			}
		}


		/// <summary>
		/// Notifies CropNPasteJavascript bridge that products need to be highlighted in the configuration.
		/// </summary>
		/// <param name="products"> An array of JSON object with attribute id and area chain. {"products"}[{"id": "1", "area": "W/H[0]/H[0]"}, {"id": "2", "area": "W/H[1]/H[0]"}] </param>
		public void notifyHighlightProducts(string products)
		{
			void FctAction()
			{
				highlightProducts(products);
			}

			if (_mOwnerPCSUserControl.InvokeRequired)
			{
				_mOwnerPCSUserControl.BeginInvoke(new Action(FctAction));
			}
			else
			{
				FctAction();
			}
		}
		
		/// <summary>
		/// Notifies CropNPasteJavascript bridge that a undo redo operation has been completed.
		/// </summary>
		/// <param name="documentState">State of document after operation.</param>
		/// <param name="callbackData">CallbackData param pass from Undo() or Redo() when operation is completed.</param>
		public void notifyUndoRedoCompleted(string documentState, string callbackData)
		{
			void FctAction()
			{
				new UndoRedoCompletedCallback { callbackData = callbackData, documentState = documentState, owner = this }.Run();
			}

			if (_mOwnerPCSUserControl.InvokeRequired)
			{
				_mOwnerPCSUserControl.BeginInvoke(new Action(FctAction));
			}
			else
			{
				FctAction();
			}
		}
		#endregion
		
		#region Viewer entry points

		/// <summary>
		/// Callback to show the Viewer.
		/// </summary>
		public void browseViewer()
		{
			void FctAction()
			{
				// Unlike the error callbacks, which read PlayerView without a null check, this
				// call does nothing when no viewer manager exists.
				_mPCSCtrl.ViewerManager?.BrowseViewer();
			}

			if (_mOwnerPCSUserControl.InvokeRequired)
			{
				_mOwnerPCSUserControl.BeginInvoke(new Action(FctAction));
			}
			else
			{
				FctAction();
			}
		}

		/// <summary>
		/// Notifies CropNPasteJavascript bridge that a report have been received from C&amp;PJ native bridge.
		/// </summary>
		/// <param name="docUID"> Document UID </param>
		/// <param name="jsonReport">document state report passed as a JSON object</param>
		/// <param name="callbackData">The callback id.</param>
		/// <remarks>Used when a new view has been displayed. Asked by PCS controller in OnJSSessionLocked.</remarks>
		public void notifyGetReport(string docUID, string jsonReport, string callbackData)
		{
			void FctAction()
			{
				ProcessReport(docUID, jsonReport, callbackData);
			}

			if (_mOwnerPCSUserControl.InvokeRequired)
			{
				_mOwnerPCSUserControl.BeginInvoke(new Action(FctAction));
			}
			else
			{
				FctAction();
			}
		}
		#endregion
		
		#region Preferences

		/// <summary>
		/// Callback from createPreference service from CropNPasteJavascript Preferences class.
		/// </summary>
		/// <param name="preferenceId">preferenceId is id of created preference (note: should be the same preferenceId passed to createPreference).
		/// </param>
		/// <param name="callbackData">The callback id.</param>
		public void notifyCreatePreference(string preferenceId, string callbackData)
		{
			void FctAction()
			{
				CreatePreferenceJSCallback(preferenceId, callbackData);
			}
			
			if (_mOwnerPCSUserControl.InvokeRequired)
			{
				_mOwnerPCSUserControl.BeginInvoke(new Action(FctAction));
			}
			else
			{
				FctAction();
			}
		}

		/// <summary>
		/// Callback from deletePreference service from CropNPasteJavascript Preferences class.
		/// </summary>
		/// <param name="callbackData">The callback id.</param>
		public void notifyDeletePreference(string callbackData)
		{
			void FctAction()
			{
				DeletePreferences(callbackData);
			}

			if (_mOwnerPCSUserControl.InvokeRequired)
			{
				_mOwnerPCSUserControl.BeginInvoke(new Action(FctAction));
			}
			else
			{
				FctAction();
			}
		}

        /// <summary>
        /// Callback from getPreferences service from CropNPasteJavascript Preferences class.
        /// </summary>
        /// <param name="jsonValue"></param>
        /// <param name="callbackData">The callback id.</param>
        public void notifyPreferencesGotten(string jsonValue, string callbackData)
		{
			void FctAction()
			{
				SOLVETRA_Preferences(jsonValue, callbackData);
			}

			if (_mOwnerPCSUserControl.InvokeRequired)
			{
				_mOwnerPCSUserControl.BeginInvoke(new Action(FctAction));
			}
			else
			{
				FctAction();
			}
		}

		/// <summary>
		/// Callback from updatePreferences service from CropNPasteJavascript Preferences class.
		/// </summary>
		/// <param name="callbackData">The callback id.</param>
		public void notifyUpdatePreference(string callbackData)
		{
			void FctAction()
			{
				new PreferenceUpdateCallback { callbackData = callbackData, owner = this }.Run();
			}

			if (_mOwnerPCSUserControl.InvokeRequired)
			{
				_mOwnerPCSUserControl.BeginInvoke(new Action(FctAction));
			}
			else
			{
				FctAction();
			}
		}
		#endregion
		
		#region Common UX entry points

		/// <summary>
		/// Notify PCS Controller to receive a Common UX message and call all components with their attached JS tag call back.
		/// </summary>
		public void notifyComponentsJS(string message, string value, string targetComponents)
		{
			void FctAction()
			{ 
				// Message, value and target list are passed unparsed; the controller decides which
				// components receive the call.
				_mPCSCtrl.notifyComponentsJS(message, value, targetComponents); 
			}

			if (_mOwnerPCSUserControl.InvokeRequired)
			{
				_mOwnerPCSUserControl.BeginInvoke(new Action(FctAction));
			}
			else
			{
				FctAction();
			}
		}
		#endregion

		#region Common encryption

		/// <summary>
		/// Encrypts parameter received from JS API and sends it back to JS for use
		/// </summary>
		public string encrypt(string param)
		{
			// A null or empty input is not encrypted; it reaches the final return and yields null.
			// The script therefore gets null both for empty input and for failure, never an empty
			// string.
			try
			{
				if (!string.IsNullOrEmpty(param))
				{
					return Encryption.Encrypt(param);
				}
			}
			catch (Exception)
			{
				// The result must be returned on the calling thread, so only the failure log is
				// marshalled.
				if (_mOwnerPCSUserControl.InvokeRequired)
				{
					// Invoke is synchronous, so the calling thread waits for the interface thread
					// to write the log before null is returned.
					_mOwnerPCSUserControl.Invoke(new Action(() =>
					{
						_mPCSCtrl.Logger.WriteLine(LogStatus.Error, "Cannot encrypt provided string!", true);
					}));
				}
				else
				{
					_mPCSCtrl.Logger.WriteLine(LogStatus.Error, "Cannot encrypt provided string!", true);
				}
			}

			return null;
		}

		/// <summary>
		/// Decrypts parameter received from JS API and sends it back to JS for use
		/// </summary>
		public string decrypt(string param)
		{
			// Null or empty input returns null, the same value as a failed decryption, so the
			// caller cannot tell the two cases apart.
			try
			{
				if (!string.IsNullOrEmpty(param))
				{
					return Encryption.Decrypt(param);
				}
			}
			catch (Exception)
			{
				if (_mOwnerPCSUserControl.InvokeRequired)
				{
					// As in encrypt, the failure log is written synchronously on the interface
					// thread before null is returned to the script.
					_mOwnerPCSUserControl.Invoke(new Action(() =>
					{
						_mPCSCtrl.Logger.WriteLine(LogStatus.Error, "Cannot decrypt provided string!", true);
					}));
				}
				else
				{
					_mPCSCtrl.Logger.WriteLine(LogStatus.Error, "Cannot decrypt provided string!", true);
				}
			}

			return null;
		}
		#endregion

		/// <summary>
		/// Callback passed from Common UX to notify the owning PCSController 
		/// that an editable element such as an input box when on focus in
		/// pages like Login or Product Configuration.
		/// </summary>
		/// <param name="targetView">
		/// The view hosting the target editable element.
		/// </param>
		/// <param name="editableElemHasFocus">
		/// Indicates whether there is focus (True) or not (False)
		/// on the target editable element.
		/// </param>
		public void setEditableElementHasFocus(string targetView, bool editableElemHasFocus)
		{
			void FctAction()
			{
				// The view name is passed as the string from the page and is not matched against
				// the known views here.
				_mPCSCtrl.EditableElementHasFocus(targetView, editableElemHasFocus);
			}

			if (_mOwnerPCSUserControl.InvokeRequired)
			{
				_mOwnerPCSUserControl.BeginInvoke(new Action(FctAction));
			}
			else
			{
				FctAction();
			}
		}
	}
}
