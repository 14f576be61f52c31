/*
 * Parses the JSON callback sent when a switch item apply finishes, reading its transaction id,
 * item count, result code and optional metrics fields. In the finally block it always tries to
 * pass these to the switch item manager's completion handler, even when parsing failed. The method
 * then returns true.
 */
using System;

using Newtonsoft.Json;

namespace Zensania.SOLVETRA.PCS
{
    partial class JSCallbackToCS
    {
        private bool NotifySwitchItemCompleted(string callbackData, string jsonResultReport)
        {
            // These defaults reach the manager if parsing fails partway: Failed state, id "0",
            // size "0" and no metrics.
            var state = ApiCallResult.Failed;
            string transactionId = "0";
            string transactionIdMetrics = null;
            string groupId = null;
            string mainAction = null;
            string action = null;
            MetricsInformation metrics = null;
            string size = "0"; //size param : if no size found, we set it to "0" to avoid exception

            try
            {
                dynamic sw = JsonConvert.DeserializeObject(callbackData);

                if (sw != null)
                {
                    // A missing transactionId makes ToString run on null and throw, so the catch
                    // keeps the id at "0".
                    transactionId = sw.transactionId.ToString();

                    if (sw.transactionIdMetrics != null)
                    {
                        transactionIdMetrics = sw.transactionIdMetrics.ToString();
                    }

                    if (sw.groupId != null)
                    {
                        groupId = sw.groupId.ToString();
                    }

                    if (sw.mainAction != null)
                    {
                        mainAction = sw.mainAction.ToString();
                    }

                    if (sw.action != null)
                    {
                        action = sw.action.ToString();
                    }

                    size = sw.nbItems.ToString();

                    // A missing result counts as "1", so {"transactionId":5,"nbItems":3} yields
                    // ApiCallResult value 1.
                    dynamic result = sw.result ?? "1";

                    state = (ApiCallResult)Convert.ToInt32(result.ToString());
                }
                else
                {
                    _mPCSCtrl.Logger.WriteLine(LogStatus.Error, "The switch item apply unique ID cannot be retrieved from callback data!", true);
                }
            }
            catch (Exception ex)
            {
                state = ApiCallResult.Failed;
                _mPCSCtrl.Logger.WriteLine(LogStatus.InternalError, "notifySwitchItemCompleted execution failed : " + ex.Message, true);
            }
            finally
            {
                try
                {
                    // Metrics need mainAction, action and transactionIdMetrics all present and
                    // metrics enabled, while groupId may stay null.
                    if (mainAction != null && action != null && transactionIdMetrics != null)
                    {
                        metrics = _mPCSCtrl.MetricsEnabled ? new MetricsInformation(mainAction, action, transactionIdMetrics, groupId) : null;
                    }

                    // Convert.ToUInt32 throws on negative or non-numeric text, and that error is
                    // only logged, so the manager is never told.
                    _mPCSCtrl.SwitchItemManager.OnJSApplyCompleted(Convert.ToUInt32(transactionId), Convert.ToUInt32(size), jsonResultReport, state, metrics);
                }
                catch (Exception e)
                {
                    _mPCSCtrl.Logger.WriteLine(LogStatus.InternalError, "Error notifying switch manager - " + e.Message, true);
                }
            }

            return true;
        }
    }
}
