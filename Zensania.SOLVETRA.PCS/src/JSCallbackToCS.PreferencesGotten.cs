/*
 * Handles a preferences callback from the JavaScript side on a background task, so the caller
 * returns before any parsing happens. The callback data is read as dynamic JSON into local fields
 * and a numeric result status. Whatever was parsed by then is passed to the preferences manager in
 * the finally block, together with the untouched jsonValue, so the manager is notified even when
 * parsing fails. Errors from parsing and from the notification are logged, not rethrown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Newtonsoft.Json;

namespace Zensania.SOLVETRA.PCS
{
    internal partial class JSCallbackToCS
    {
        public void SOLVETRA_Preferences(string jsonValue, string callbackData)
        {
            // The task is not awaited, so nothing outside this lambda sees its completion or
            // exceptions.
            Task t = Task.Factory.StartNew(new Action(() =>
            {
                ApiCallResult eResult = ApiCallResult.Failed;
                uint transactionId = 0;
                string preferenceId = "";
                string type = "";
                IList<string> tags = null;
                string transactionIdMetrics = null;
                string groupId = null;
                string mainAction = null;
                string action = null;
                MetricsInformation metricsInfo = null;

                try
                {
                    var json = JsonConvert.DeserializeObject<dynamic>(callbackData);

                    if (json != null)
                    {
                        // A missing or non-numeric transactionId throws here, so the result
                        // becomes Failed and transactionId stays 0.
                        transactionId = Convert.ToUInt32(json.transactionId.ToString());
                        // Absent optional fields become null, replacing the empty-string defaults
                        // above.
                        preferenceId = (json.preferenceId != null) ? json.preferenceId.ToString() : null;
                        type = (json.type != null) ? json.type.ToString() : null;
                        // The tags value is serialized back to JSON text and re-parsed into a
                        // string list.
                        tags = (json.tags != null) ? JsonConvert.DeserializeObject<List<string>>(json.tags.ToString()) : null;
                        transactionIdMetrics = (json.transactionIdMetrics != null) ? json.transactionIdMetrics.ToString() : null;
                        groupId = (json.groupId != null) ? json.groupId.ToString() : null;
                        mainAction = (json.mainAction != null) ? json.mainAction.ToString() : null;
                        action = (json.action != null) ? json.action.ToString() : null;

                        // Get result from PCS response - if it doesn't exist, it means it's a success
                        dynamic result = json.result ?? "1";
                        // Any integer is cast straight to the enum, so "1" becomes
                        // (ApiCallResult)1.
                        eResult = (ApiCallResult)Convert.ToInt32(result.ToString());
                    }
                    else
                    {
                        eResult = ApiCallResult.Failed;
                    }
                }
                catch (Exception ex)
                {
                    eResult = ApiCallResult.Failed;

                    _mPCSCtrl.Logger.WriteLine(LogStatus.InternalError,
                        "Error getting user preferences from JSON - " + ex.Message,
                        force: true);
                }
                finally
                {
                    // A separate try keeps a failing manager call from escaping the task unlogged.
                    try
                    {
                        // Check if optional metrics were sent
                        if (mainAction != null && action != null && transactionIdMetrics != null)
                        {
                            // Metrics are built only when all three fields arrived and metrics are
                            // enabled; groupId may still be null.
                            metricsInfo
                                = (_mPCSCtrl.MetricsEnabled
                                ? new MetricsInformation(mainAction, action, transactionIdMetrics, groupId)
                                : null);
                        }

                        _mPCSCtrl.PreferencesMgr.OnJSPreferencesGotten(transactionId, jsonValue, preferenceId, type, tags, eResult, metricsInfo);
                    }
                    catch (Exception ex)
                    {
                        _mPCSCtrl.Logger.WriteLine(LogStatus.InternalError,
                            "Error notifying preferences manager - " + ex.Message,
                            force: true);
                    }
                }

            }));
        }
    }
}
