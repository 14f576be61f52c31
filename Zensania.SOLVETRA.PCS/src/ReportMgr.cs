/*
 * Sends report requests from the host to JavaScript running in the view and handles their
 * completion. GetReport gives each request a rising transaction id, builds a URL-encoded JSON
 * argument that may carry metrics references, and calls getReport on the configured JavaScript
 * object, naming notifyGetReport as the callback. OnJSReportCompleted takes the JSON report and
 * inserts a behaviorTaxon value after each itemType entry when the report has none. It then ends
 * the metrics request and raises ReportCompleted. When benchmarks are enabled, both ends write
 * pipe-separated log rows that can be matched by transaction id.
 */
using System.Collections.Generic;
using System.Configuration;
using System.Web;
using Newtonsoft.Json.Linq;
using Zensania.SOLVETRA.PCS.Properties;
using System;

namespace Zensania.SOLVETRA.PCS
{
    using static PCSEvents;

    /// <summary>
    /// A class to handle Report logic
    /// </summary>
    class ReportMgr : PCSManager, IReport
    {
        /// <summary>
        /// Raised by OnJSReportCompleted with the controller as sender, whether the call succeeded
        /// or failed.
        /// </summary>
        public event JSONReportHandler ReportCompleted;

        /// <summary>
        /// Last transaction id handed out; GetReport increments it before use, so the first request
        /// gets 1, which is also what writes the benchmark header.
        /// </summary>
        private uint _mReportInfoId;

        private Log Logger => Controller.Logger;

        internal ReportMgr(PCSController controller, PCSUserControl view) : base(controller, view)
        {
        }

        protected override void UpdateLoginState(bool isLoggedIn, string authToken)
        {
        }

        /// <summary>
        /// This method takes in the search string and returns the indexes of the SourceStr where the Search String exits.
        /// </summary>
        /// <param name="sourceStr">the string that needs to be search in</param>
        /// <param name="searchStr">the search string that needs to be searched for</param>
        /// <returns>list of all indexes of a search string. If no occurence of Search string is found then an empty list is returned</returns>
        public static List<int> AllIndexesOf(string sourceStr, string searchStr)
        {
            // Whitespace-only input is rejected just like null or empty input, so callers must
            // check before calling.
            if (string.IsNullOrWhiteSpace(sourceStr) || string.IsNullOrWhiteSpace(searchStr))
            {
                throw new System.ArgumentException("String or substring is not specified.");
            }
            var indexes = new System.Collections.Generic.List<int>();
            int index = 0;

            // Matching ignores case and resumes one past each hit, so overlapping matches are all
            // found: searching "aa" in "aaa" gives 0 and 1.
            while ((index = sourceStr.IndexOf(searchStr, index, System.StringComparison.OrdinalIgnoreCase)) != -1)
            {
                indexes.Add(index++);
            }
            return indexes;
        }

        public uint GetReport(ReportType reportType, MetricsInformation metricsInfo = null)
        {
            // The id is taken before any check, so a request that throws still uses up its number.
            var outTransactionId = ++_mReportInfoId;

            try
            {
                // Retrieve report using the JS APIs within PCS.htm
                if (this.View != null)
                {
                    // The JsPCS value names the JavaScript object whose getReport function the
                    // script below calls.
                    if (PCS.ConfigAppSettings["JsPCS"] == null)
                    {
                        throw new System.Configuration.ConfigurationErrorsException(
                            "Mandatory 'JsPCS' key/value is missing in PCS configuration file.");
                    }

                    // Only the name of the view's notifyGetReport method is used; it is passed to
                    // JavaScript as the callback name and is not invoked here.
                    Action<string, string, string> jsDelegateGetAssetReport = this.View.JSObj.notifyGetReport;
                    string jsonResult = jsDelegateGetAssetReport.Method.Name;

                    // transactionId in the JSON matches the id returned by this method, and result
                    // starts at 0.
                    var jsonObj = new JObject {["transactionId"] = outTransactionId, ["result"] = 0};

                    if (Controller.MetricsEnabled)
                    {
                        // An explicit metricsInfo wins; otherwise the top referring metrics entry
                        // for GetReport is used, and with no metrics manager both are null.
                        MetricsInformation initialMetricsInfo = metricsInfo ?? Controller.MetricsMgr?.GetTopReferringMetricsInformation("GetReport");

                        string refMetricsTransactionId = initialMetricsInfo?.TransactionId;
                        string refMetricsMainAction = initialMetricsInfo?.MainAction;

                        // Skip Metrics calculation in case reference Metrics transaction id or Main Action are missing
                        if ((refMetricsTransactionId != null) & (refMetricsMainAction != null))
                        {
                            // Reached only when both the reference transaction id and main action
                            // are present; the metrics fields are added to the JSON and a Start is
                            // recorded under this action with the same group id.
                            const string action = "PCSD_GetReport";

                            jsonObj.Add("transactionIdMetrics", refMetricsTransactionId);
                            jsonObj.Add("groupId", initialMetricsInfo?.GroupId);
                            jsonObj.Add("mainAction", refMetricsMainAction);
                            jsonObj.Add("action", action);

                            var outMi = new MetricsInformation(refMetricsMainAction, action, refMetricsTransactionId, initialMetricsInfo?.GroupId);
                            Controller.SetMetrics(MetricsAction.Start, outMi);
                        }
                    }

                    // URL-encoding escapes the JSON's double quotes and spaces before it is placed
                    // in a quoted argument of the script call.
                    var jsonString = HttpUtility.UrlEncode(jsonObj.ToString(Newtonsoft.Json.Formatting.None));

                    // For example, with JsPCS set to pcs and report type 2, the script reads
                    // pcs.getReport('notifyGetReport','<encoded json>', 2);
                    string jsStr = string.Format("{0}.getReport('{1}','{2}', {3});", PCS.ConfigAppSettings["JsPCS"].Value, jsonResult, jsonString, (int) reportType);

                    // Log in to file client requests benchmarhks
                    if (PCS.ConfigAppSettings["EnableBenchmarks"] != null && Convert.ToBoolean(PCS.ConfigAppSettings["EnableBenchmarks"].Value))
                    {
                        // Add header to output client requests benchmarks log file in TXT format
                        if (outTransactionId == 1)
                        {
                            // The header is written only for transaction 1, so every later request
                            // appends rows in the same layout.
                            Controller.Logger.WriteLine(LogStatus.Benchmark, "GetReport|TransactionType|TransactionId|DocumentUID|Time(ms)", false);;
                        }

                        // Get current date and time
                        string time = (DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond).ToString();

                        // The first seven digits of the millisecond count are dropped and the rest
                        // form the time column; DocumentUID is '-' because the request has no
                        // document yet.
                        Controller.Logger.WriteLine(LogStatus.Benchmark,
                            $"GetReport|Request|{outTransactionId}|-" +
                            $"|{time.Substring(7, time.Length - 7)}", false);;
                    }

                    // Sent only after the metrics start and benchmark logging are done.
                    this.View.CallJavascript(jsStr);
                }
                else
                {
                    Logger.WriteLine(LogStatus.Error, Resources.NoPCSuserCtrl, false);
                    // Without a view nothing is sent; the error is logged here and then again as
                    // an internal error by the catch below before being rethrown.
                    throw new System.ApplicationException("No view available for handling the request!");
                }
            }
            catch (System.Exception ex)
            {
                Logger.WriteLine(LogStatus.InternalError, ex.Message, true);
                throw;
            }

            return outTransactionId;
        }

        internal void OnJSReportCompleted(
            uint transactionId,
            string docUID,
            string jsonReport,
            ApiCallResult result, MetricsInformation mi = null)
        {
            // Output client requests benchmarks to log file
            if (PCS.ConfigAppSettings["EnableBenchmarks"] != null && Convert.ToBoolean(PCS.ConfigAppSettings["EnableBenchmarks"].Value))
            {
                // Get current date and time
                string time = (DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond).ToString();

                // Response row mirrors the request row, now with the document UID filled in.
                Controller.Logger.WriteLine(LogStatus.Benchmark,
                    $"GetReport|Response|{transactionId}|{docUID}" +
                    $"|{time.Substring(7, time.Length - 7)}", false);
            }

            //Fix the behavior Taxon issue
            try
            {
                // Patching runs only when the report has no behaviorTaxon key anywhere.
                if ((!(string.IsNullOrEmpty(jsonReport))) && (jsonReport.IndexOf("\"behaviorTaxon\":", StringComparison.Ordinal) == -1))
                {
                    List<int> indexes = AllIndexesOf(jsonReport, "\"itemType\":");
                    var fixedJson = new Dictionary<string, string>();
                    const string separator = ",\"behaviorTaxon\":\"";
                    foreach (int index in indexes)
                    {
                        // Each entry runs from "itemType": up to the next comma; for
                        // "itemType":"Car",… entryStr is "itemType":"Car" and itemTypeStr is
                        // :"Car".
                        string subString = jsonReport.Substring(index);
                        int separatorStartIndex = subString.IndexOf(":", StringComparison.Ordinal);
                        int lastSeparatorStartIndex = subString.IndexOf(",", StringComparison.Ordinal);
                        // With no comma after it, the last item's itemType ends at its closing brace.
                        if (lastSeparatorStartIndex == -1)
                        {
                            lastSeparatorStartIndex = subString.IndexOf("}", StringComparison.Ordinal) + 1;
                        }
                        // For scene hierarchical case. There the itemType is the last key value. char at this index will '}'.
                        int itemtypeLen = subString[lastSeparatorStartIndex - 1] == '}' ? 1 : 0;
                        // Only take substring upto itemType
                        string entryStr = subString.Substring(0, lastSeparatorStartIndex - itemtypeLen);
                        // When the value ends at a closing brace, itemtypeLen leaves that brace
                        // out of both substrings: "itemType":"Car"} still gives entryStr
                        // "itemType":"Car".
                        string itemTypeStr = subString.Substring(separatorStartIndex, lastSeparatorStartIndex - separatorStartIndex - itemtypeLen);

                        // The leading colon and the quotes are trimmed to get the bare type name
                        // passed to GetPOSBlob.
                        string tmpString = itemTypeStr.Trim(":".ToCharArray()).Trim("\"".ToCharArray());
                        string taxonObject = BehaviorTaxonomyMgr.GetPOSBlob(tmpString);

                        // "itemType":"Car" becomes "itemType":"Car","behaviorTaxon":"<blob>",
                        // keeping the new key inside the same object.
                        var entryStrValue = entryStr + separator + taxonObject + "\"";
                        
                        // Entries whose patched text is already recorded are skipped, so each
                        // distinct patched text is added once.
                        if (!(fixedJson.ContainsValue(entryStrValue)))
                        {
                            fixedJson.Add(entryStr, entryStrValue);
                        }
                    }
                    foreach (var item in fixedJson)
                    {
                        // Replace changes every occurrence of the entry text, so one dictionary
                        // item patches all repeats of that itemType in the report.
                        jsonReport = jsonReport.Replace(item.Key, item.Value);
                    }
                }
            }
            catch (Exception err)
            {
                // A patching error is only logged, and the report is still delivered below.
                Controller.Logger.WriteLine(LogStatus.Error, $"[API EVENT] GetReport failed! RequestId={transactionId} DocumentUID={docUID} Exception={err.Message}", true);
            }

            //Complete (End) Metrics request, in top frame
            Controller.SetMetrics(MetricsAction.End, mi);
            // The event carries the top metrics entry for this request's metrics transaction, or
            // null when there is no metrics manager.
            MetricsInformation outMi = Controller.MetricsMgr?.GetTopMetricsInformation(mi?.TransactionId);
            ReportCompleted?.Invoke(Controller, new ReportEventArgs(transactionId, docUID, jsonReport, result, outMi));

            Controller.Logger.WriteLine(LogStatus.Debug, $"[API EVENT] GetReport: {jsonReport} Result: {result}", true);

            // Subscribers get a failed result first; the error line is logged after the event.
            if (result == ApiCallResult.Failed)
            {
                Controller.Logger.WriteLine(LogStatus.Error, $"[API EVENT] GetReport failed! RequestId={transactionId} DocumentUID={docUID}", true);
            }
        }
    }
}
