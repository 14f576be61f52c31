/*
 * Parses a JSON callback from the embedded browser about a deleted user preference and passes the
 * outcome to the preferences manager on a background thread. Parsing errors and notification
 * errors are logged separately, and the manager is notified even when parsing fails.
 */
using System;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using CefSharp;
using System.Threading;
using CefSharp.WinForms;

namespace Zensania.SOLVETRA.PCS
{
	internal partial class JSCallbackToCS
	{
		public void DeletePreferences(string callbackData)
		{
			// A new thread per call means the browser callback does not wait on parsing or on the
			// manager's handler.
			new Thread((ThreadStart)delegate
			{
                ApiCallResult result = ApiCallResult.Failed;
                uint transactionId = 0;
                string preferenceId = "";
                string groupIdMetrics = null;
                string transactionIdMetrics = null;
                string mainActionMetrics = null;
                string actionMetrics = null;
                MetricsInformation metricsInfo = null;

                try
                {
					dynamic obj = JsonConvert.DeserializeObject(callbackData);
					if (obj != null)
					{
						// A missing transactionId or preferenceId throws here, so the catch marks
						// the call Failed.
						transactionId = Convert.ToUInt32(obj.transactionId.ToString());
                        preferenceId = obj.preferenceId.ToString();
                        transactionIdMetrics = obj.transactionIdMetrics != null ? obj.transactionIdMetrics.ToString() : null;
                        groupIdMetrics = obj.groupId != null ? obj.groupId.ToString() : null;
                        mainActionMetrics = obj.mainAction != null ? obj.mainAction.ToString() : null;
                        actionMetrics = obj.action != null ? obj.action.ToString() : null;
                        // A missing result field is read as "1" before the enum cast.
                        result = (ApiCallResult)Convert.ToInt32((obj.result ?? "1").ToString());
					}
                }
				catch (Exception ex)
				{
                    result = ApiCallResult.Failed;
					_mPCSCtrl.Logger.WriteLine(LogStatus.InternalError, "Error deleting user preference from JSON - " + ex.Message, true);
                }
                finally
                {
					// This runs after both success and failure, so on a failed parse or a null
					// object the manager gets the values parsed so far, such as transactionId 0
					// and preferenceId "".
					try
					{
                        // Metrics need all three fields plus MetricsEnabled, while groupId may
                        // stay null.
                        if (mainActionMetrics != null && actionMetrics != null && transactionIdMetrics != null)
                        {
                            metricsInfo = _mPCSCtrl.MetricsEnabled ? new MetricsInformation(mainActionMetrics, actionMetrics, transactionIdMetrics, groupIdMetrics) : null;
                        }
                        _mPCSCtrl.PreferencesMgr.OnJSPreferenceDeleted(transactionId, preferenceId, result, metricsInfo);
					}
					catch (Exception ex)
					{
						_mPCSCtrl.Logger.WriteLine(LogStatus.InternalError, "Error notifying preferences manager - " + ex.Message, true);
					}
                }
			}).Start();
		}
    }
}
