/*
 * Parses a JSON callback describing a finished switch item report and passes the outcome to the
 * switch item manager. Values are read from a dynamic object into locals that start at failure
 * defaults, so a null or unparsable payload still reaches the manager with result Failed,
 * transaction ID 0 and an undefined mode. Metrics information is built only when metrics are
 * enabled and mainAction, action and transactionIdMetrics are all present.
 */
using System;
using Newtonsoft.Json;

namespace Zensania.SOLVETRA.PCS
{
    /// <summary>
    /// CallBack class from JS code to C# code
    /// </summary>
    internal partial class JSCallbackToCS
    {
        /// <summary>
        /// Handles a switch item report passed from JS code
        /// </summary>
        /// <param name="callbackData">data passed from JS code</param>
        /// <param name="jsonReport">report forwarded to the switch item manager</param>
        private void HandleSwitchItemReport(string callbackData, string jsonReport)
        {
            ApiCallResult result = ApiCallResult.Failed;
            // Kept as the string "0" so that the Convert.ToUInt32 call in the finally block still
            // yields 0 when parsing fails before the ID is read.
            string transactionId = "0";
            string transactionIdMetrics = null;
            string groupId = null;
            string mainAction = null;
            string action = null;
            MetricsInformation mi = null;
            SwitchMode switchMode = SwitchMode.Undefined;

            try
            {
                dynamic reportInfo = JsonConvert.DeserializeObject<dynamic>(callbackData);
                if (reportInfo != null)
                {
                    transactionId = reportInfo.transactionId.ToString();

                    if (reportInfo.transactionIdMetrics != null)
                        transactionIdMetrics = reportInfo.transactionIdMetrics.ToString();

                    if (reportInfo.groupId != null)
                        groupId = reportInfo.groupId.ToString();

                    if (reportInfo.mainAction != null)
                        mainAction = reportInfo.mainAction.ToString();

                    if (reportInfo.action != null)
                        action = reportInfo.action.ToString();

                    // If mode is missing or not numeric, the exception is caught below, but
                    // transactionId and any strings already read are still forwarded.
                    switchMode = (SwitchMode)Convert.ToUInt32(reportInfo.mode.ToString());

                    // A report with no result field is treated as the value 1, for example
                    // {"transactionId":5,"mode":2} gives (ApiCallResult)1.
                    dynamic apiResult = reportInfo.result ?? "1";
                    result = (ApiCallResult)Convert.ToInt32(apiResult.ToString());
                }
                else
                {
                    _mPCSCtrl.Logger.WriteLine(LogStatus.Error, "The switch item report unique ID cannot be retrieved from callback data!", true);
                }
            }
            catch (Exception ex)
            {
                result = ApiCallResult.Failed;
                _mPCSCtrl.Logger.WriteLine(LogStatus.InternalError, "notifySwitchItemReport execution failed : " + ex.Message, true);
            }
            finally
            {
                try
                {
                    if (mainAction != null && action != null && transactionIdMetrics != null)
                    {
                        mi = _mPCSCtrl.MetricsEnabled ? new MetricsInformation(mainAction, action, transactionIdMetrics, groupId) : null;
                    }

                    // Runs in finally so the manager is notified after both success and failure. A
                    // non-numeric transactionId throws here and is only logged, and then no
                    // notification is sent.
                    _mPCSCtrl.SwitchItemManager.OnJSReportCompleted(Convert.ToUInt32(transactionId), switchMode, jsonReport, result, mi);
                }
                catch (Exception exception)
                {
                    _mPCSCtrl.Logger.WriteLine(LogStatus.InternalError, "Error notifying switch manager - " + exception.Message, true);
                }
            }
        }
    }
}
