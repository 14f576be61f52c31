/*
 * Handles a browser-side report that a user preference was created. It parses the JSON payload
 * into a transaction ID, a type, tags, optional metrics fields and a result code, then passes them
 * to the preferences manager. A parse failure is logged and reported as a failed result rather
 * than thrown. Metrics information is attached only when metrics are enabled and all three of its
 * required fields were read.
 */
using Microsoft.ApplicationInsights.DataContracts;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Zensania.SOLVETRA.PCS
{
    partial class JSCallbackToCS
    {
        /// <summary>
        /// Callback function to create a user preference from data created in the browser context. This will be
        /// sent to the Preferences Manager to be parsed and created.
        /// </summary>
        /// <param name="preferenceId">ID of the user preference</param>
        /// <param name="callbackData">User preference as JSON string</param>
        private void CreatePreferenceJSCallback(string preferenceId, string callbackData)
        {
            // These defaults stand if parsing fails partway, so the manager still gets Failed plus
            // whatever fields were read before the error.
            ApiCallResult result = ApiCallResult.Failed;
            uint transactionId = 0;
            string propType = "";
            IList<string> tags = null;
            string mainAction = null;
            string action = null;
            string transactionIdMetrics = null; string groupId = null;
            MetricsInformation metricsInfo = null;

            try
            {
                dynamic changeData = JsonConvert.DeserializeObject(callbackData);
                // A JSON literal null deserializes to null, which skips every read and leaves the
                // result as Failed.
                if (changeData != null)
                {
                    // Metrics
                    transactionId = Convert.ToUInt32(changeData.transactionId.ToString());
                    propType = changeData.type.ToString();
                    tags = JsonConvert.DeserializeObject<List<string>>(changeData.tags.ToString());
                    // The transaction ID, type and tags read above are required, because a missing
                    // one throws and lands in the catch. The four fields below are optional and
                    // stay null when absent.
                    if (changeData.transactionIdMetrics != null)
                        transactionIdMetrics = changeData.transactionIdMetrics.ToString();
                    if (changeData.groupId != null)
                        groupId = changeData.groupId.ToString();
                    if (changeData.mainAction != null)
                        mainAction = changeData.mainAction.ToString();
                    if(changeData.action != null)
                        action = changeData.action.ToString();

                    // The result of creating the preference
                    dynamic resultValue = changeData.result ?? "1";
                    // When no result is sent, the fallback string "1" is converted, so the outcome
                    // is the ApiCallResult member whose value is 1.
                    result = (ApiCallResult)Convert.ToInt32(resultValue.ToString());
                }
            }
            catch (Exception e)
            {
                result = ApiCallResult.Failed;
                _mPCSCtrl.Logger.WriteLine(LogStatus.InternalError,
                                                     "Error creating user preference from JSON - " + e.Message,
                                                     true);
            }
            finally
            {
                try
                {
                    // groupId may still be null here, but the other three must all be present.
                    if (mainAction != null && action != null && transactionIdMetrics != null)
                    {
                        metricsInfo = _mPCSCtrl.MetricsEnabled
                            ? new MetricsInformation(mainAction, action, transactionIdMetrics, groupId)
                            : null;
                    }

                    // This runs in the finally block even after a parse error, so failures are
                    // reported too. Any exception thrown by the manager is logged by the inner
                    // catch rather than escaping the callback.
                    _mPCSCtrl.PreferencesMgr.OnJSPreferenceCreated(transactionId,
                                                                    preferenceId,
                                                                    propType, tags, result, metricsInfo);
                }
                catch(Exception e)
                {
                    _mPCSCtrl.Logger.WriteLine(LogStatus.InternalError,
                                                     "Error notifying preferences manager - " + e.Message,
                                                     true);
                }
            }
        }
    }
}
