/*
 * Parses a JSON callback that reports a finished synchronization and passes the outcome to the
 * configuration manager. Fields read from the callback fill locals that start with failure
 * defaults, and a parse error is logged and marks the result as failed. The finally block always
 * attempts the notification, so the configuration manager is told even when parsing stopped
 * partway, using whatever values were read before the error.
 */
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.Extensibility;
using System;
using System.Configuration;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Dynamic;
using Newtonsoft.Json;

namespace Zensania.SOLVETRA.PCS
{
    partial class JSCallbackToCS
    {
        private void NotifySynchronizationCompleted(string callbackData, string undoTransactionId, string jsonData)
        {
            // Starting as Failed means a null or unparsable callback is reported as a failure.
            ApiCallResult callResult = ApiCallResult.Failed;
            // The string "0" is converted to transaction id 0 when the callback carries no
            // transactionId or cannot be parsed.
            string transactionId = "0";
            string transactionIdMetrics = null;
            string metricsGroupId = null;
            string mainAction = null;
            string action = null;
            MetricsInformation metricsInformation = null;
            SynchronizationType synchronizationType = SynchronizationType.Undefined;
            uint subtype = 0;

            try
            {
                dynamic callbackObject = JsonConvert.DeserializeObject<dynamic>(callbackData);

                if (callbackObject != null)
                {
                    transactionId = callbackObject.transactionId != null ? callbackObject.transactionId.ToString() : transactionId;
                    transactionIdMetrics = callbackObject.transactionIdMetrics != null ? callbackObject.transactionIdMetrics.ToString() : null;
                    metricsGroupId = callbackObject.groupId != null ? callbackObject.groupId.ToString() : null;
                    mainAction = callbackObject.mainAction != null ? callbackObject.mainAction.ToString() : null;
                    action = callbackObject.action != null ? callbackObject.action.ToString() : null;
                    // Unlike the fields above, type and subtype have no null check, so a missing
                    // one throws; earlier fields such as transactionId keep their parsed values.
                    synchronizationType = (SynchronizationType)Convert.ToInt32(callbackObject.type.ToString());
                    subtype = Convert.ToUInt32(callbackObject.subtype.ToString());
                    // A missing result is treated as "1", so a callback without it converts to
                    // (ApiCallResult)1.
                    var result = callbackObject.result ?? "1";
                    callResult = (ApiCallResult)Convert.ToInt32(result.ToString());
                }
                else
                {
                    // Reached when the JSON is the literal null; the notification still goes out
                    // with transaction id 0 and Failed.
                    _mPCSCtrl.Logger.WriteLine(LogStatus.Error, "The synchronization unique ID cannot be retrieved from callback data!", true);
                }
            }
            catch (Exception ex)
            {
                callResult = ApiCallResult.Failed;
                _mPCSCtrl.Logger.WriteLine(LogStatus.InternalError, "notifySynchronizationCompleted execution failed : " + ex.Message, true);
            }
            finally
            {
                try
                {
                    // Metrics need mainAction, action and transactionIdMetrics, while groupId may
                    // stay null.
                    if (mainAction != null && action != null && transactionIdMetrics != null)
                    {
                        metricsInformation = _mPCSCtrl.MetricsEnabled ? new MetricsInformation(mainAction, action, transactionIdMetrics, metricsGroupId) : null;
                    }
                    // A non-numeric transaction id throws here, is only logged, and then nothing is
                    // reported.
                    _mPCSCtrl.ConfigurationManager.OnJSSynchronizationCompleted(Convert.ToUInt32(transactionId), synchronizationType, subtype, jsonData, undoTransactionId, callResult,metricsInformation);
                }
                catch (Exception ex)
                {
                    // Errors are only logged, so no exception leaves this method.
                    _mPCSCtrl.Logger.WriteLine(LogStatus.InternalError, "Error notifying configuration manager - " + ex.Message, true);
                }
            }
           
        }
    }
}
