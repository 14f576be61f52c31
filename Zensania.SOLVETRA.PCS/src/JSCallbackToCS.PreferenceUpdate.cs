/*
 * Parses a JSON preference-update payload and always reports the outcome to the preferences
 * manager. It reads the transaction id, preference id, type, tag list, optional metrics fields and
 * a result code. A parse error is logged and sets the result to Failed, but any fields read before
 * the error are still passed on. The finally block makes the manager call run once per Run,
 * whether or not parsing succeeded.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
namespace Zensania.SOLVETRA.PCS
{
    internal partial class JSCallbackToCS
    {
        private sealed partial class PreferenceUpdateCallback
        {
            internal string callbackData; internal JSCallbackToCS owner;
            internal void Run()
            {
                // These defaults are what gets reported if the payload is null or parsing throws
                // early: Failed, id 0, empty strings and null tags.
                ApiCallResult apiCallResult = ApiCallResult.Failed;
                uint transactionId = 0u;
                string preferenceId = "";
                string type = "";
                IList<string> tags = null;
                string transactionIdMetrics = null;
                string groupId = null;
                string mainAction = null;
                string action = null;
                MetricsInformation metricsInformation = null;
                try
                {
                    dynamic json = JsonConvert.DeserializeObject(callbackData);
                    if (json != null)
                    {
                        // A missing required property yields a null dynamic, so ToString throws
                        // and control reaches the catch with the result set to Failed.
                        transactionId = Convert.ToUInt32(json.transactionId.ToString());
                        preferenceId = json.preferenceId.ToString();
                        type = json.type.ToString();
                        // The tags token is turned back into JSON text and parsed as a string
                        // list.
                        tags = JsonConvert.DeserializeObject<List<string>>(json.tags.ToString());
                        if (json.transactionIdMetrics != null)
                        {
                            transactionIdMetrics = json.transactionIdMetrics.ToString();
                        }
                        if (json.groupId != null)
                        {
                            groupId = json.groupId.ToString();
                        }
                        if (json.mainAction != null)
                        {
                            mainAction = json.mainAction.ToString();
                        }
                        if (json.action != null)
                        {
                            action = json.action.ToString();
                        }
                        // A missing result defaults to "1", which is cast to ApiCallResult value
                        // 1.
                        var result = json.result ?? "1";
                        apiCallResult = (ApiCallResult)Convert.ToInt32(result.ToString());
                    }
                }
                catch (Exception ex)
                {
                    apiCallResult = ApiCallResult.Failed;
                    owner._mPCSCtrl.Logger.WriteLine(LogStatus.InternalError, "Error updating user preference from JSON - " + ex.Message, force: true);
                }
                finally
                {
                    // The inner try keeps a failing notification from escaping Run; that failure
                    // is only logged.
                    try
                    {
                        // Metrics information is built only when all three fields are present and
                        // metrics are enabled; groupId may still be null.
                        if (mainAction != null && action != null && transactionIdMetrics != null)
                        {
                            metricsInformation = (owner._mPCSCtrl.MetricsEnabled ? new MetricsInformation(mainAction, action, transactionIdMetrics, groupId) : null);
                        }
                        owner._mPCSCtrl.PreferencesMgr.OnJSPreferenceUpdated(transactionId, preferenceId, type, tags, apiCallResult, metricsInformation);
                    }
                    catch (Exception ex2)
                    {
                        owner._mPCSCtrl.Logger.WriteLine(LogStatus.InternalError, "Error notifying preferences manager - " + ex2.Message, force: true);
                    }
                }
            }
        }
    }
}
