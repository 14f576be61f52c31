/*
 * Reads the transaction id, result code and optional metrics fields from the callback JSON of a
 * finished JS report, then hands them to the report manager in a finally block, so the manager is
 * called even when parsing fails.
 */
using Newtonsoft.Json;
using System;
using System.Linq;

namespace Zensania.SOLVETRA.PCS
{
    internal partial class JSCallbackToCS
    {
        private void ProcessReport(string docUID, string jsonReport, string callbackData)
        {
            // These defaults stay in place if parsing throws or yields null, so the manager then
            // receives Failed with transaction id 0.
            ApiCallResult apiCallResult = ApiCallResult.Failed;
            uint transactionId = 0;
            string transactionIdMetrics = null;
            string groupId = null;
            string mainAction = null;
            string action = null;
            try
            {
                dynamic result = JsonConvert.DeserializeObject(callbackData);
                if (result != null)
                {
                    // A missing or non-numeric transactionId throws here, jumps to the catch, and
                    // leaves the later fields null.
                    transactionId = Convert.ToUInt32(result.transactionId.ToString());
                    transactionIdMetrics = result.transactionIdMetrics != null ? result.transactionIdMetrics.ToString() : null;
                    groupId = result.groupId != null ? result.groupId.ToString() : null;
                    mainAction = result.mainAction != null ? result.mainAction.ToString() : null;
                    action = result.action != null ? result.action.ToString() : null;
                    // A missing result is read as 1 before the cast, with no check that the number
                    // is a defined ApiCallResult value.
                    apiCallResult = (ApiCallResult)System.Convert.ToInt32((result.result ?? "1").ToString());
                }
            }
            catch (Exception ex)
            {
                apiCallResult = ApiCallResult.Failed;
                _mPCSCtrl.Logger.WriteLine(LogStatus.InternalError, "Error getting Report from JSON - " + ex.Message, true);
            }
            finally
            {
                try
                {
                    MetricsInformation metricsInfo = null;

                    // Metrics need all three of these fields plus metrics being enabled; groupId
                    // may stay null.
                    if (mainAction != null &&
                        action != null &&
                        transactionIdMetrics != null)
                    {
                        metricsInfo = _mPCSCtrl.MetricsEnabled ?
                            new MetricsInformation(mainAction, action, transactionIdMetrics, groupId) : null;
                    }
                    _mPCSCtrl.ReportMgr.OnJSReportCompleted(transactionId, docUID, jsonReport, apiCallResult, metricsInfo);
                }
                catch (Exception ex)
                {
                    // Failures in the manager are logged and not rethrown.
                    _mPCSCtrl.Logger.WriteLine(LogStatus.InternalError, "Error notifying report manager - " + ex.Message, true);
                }
            }
        }
    }
}
