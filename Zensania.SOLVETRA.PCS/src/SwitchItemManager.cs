/*
 * Drives item switching through a browser view: it loads the switch page, sends report and apply
 * requests to that page's JavaScript, and turns the page's JSON answers into events. The report
 * and apply methods each take a new id from one of two counters, URL-encode their JSON arguments
 * into a script call that names a bound callback, and return the id without waiting. When the
 * answer comes back, OnJSReportCompleted or OnJSApplyCompleted records the end of the metrics and
 * raises SwitchItemReportCompleted or SwitchItemCompleted with that id. The product overload of
 * SwitchItems keeps its products in a locked map, so the apply answer can pair each product with
 * its replacement. GetSwitchableCatalogVersions is the synchronous path and waits for the page's
 * answer before returning.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Configuration;
using System.Web;

using System.Linq;
using CefSharp.WinForms;

namespace Zensania.SOLVETRA.PCS
{
    /// <summary>
    /// Implements ISwitchable on top of PCSManager's controller and view; the public methods send
    /// requests, and the internal OnJS handlers turn the page's answers into results and events.
    /// </summary>
    internal class SwitchItemManager : PCSManager, ISwitchable
    {
        /// <summary>
        /// Last id handed out by GetSwitchItemReport; it is pre-incremented, so the first report
        /// request gets 1.
        /// </summary>
        uint _mSwitchReportId = 0;
        /// <summary>
        /// Last apply id, shared by both SwitchItems overloads so apply ids never repeat between
        /// them; the first is 1.
        /// </summary>
        uint _mSwitchApplyId = 0;

        readonly Dictionary<string, List<CatalogVersion>> _mDicCatalogs;
        readonly Dictionary<string, bool> _mDicCatErrors;

        /// <summary>
        /// Products sent by the product overload of SwitchItems, keyed by SessionId until
        /// OnJSApplyCompleted removes them; both methods lock on this map.
        /// </summary>
        readonly Dictionary<string, Product> _mDicProducts;

        public PCSUserControl SwitchItemView => View;


        /// <summary>
        /// Its View is what GetSwitchItemReport and the dictionary overload of SwitchItems check
        /// for null and run their scripts on.
        /// </summary>
        private ConfigurationManager DocumentManager { get; }

        public event PCSEvents.SwitchItemHandler SwitchItemCompleted;
        public event PCSEvents.SwitchItemReportHandler SwitchItemReportCompleted;

        public event PCSEvents.ViewReadyHandler SwitchItemViewReady;

        internal SwitchItemManager(PCSController controller, PCSSwitchItemView view, ConfigurationManager docManager)
            : base(controller, view)
        {
            DocumentManager = docManager;

            _mDicCatErrors = new Dictionary<string, bool>(5);
            _mDicCatalogs = new Dictionary<string, List<CatalogVersion>>(5);
            _mDicProducts = new Dictionary<string, Product>();

            // The handler stays attached for the manager's life; the finalizer detaches it.
            Controller.LicenseChanged += Controller_LicenseIdChanged;
        }

        ~SwitchItemManager()
        {
            Controller.LicenseChanged -= Controller_LicenseIdChanged;
        }

        public void BrowseSwitchItem()
        {
            try
            {
                // Both keys are required; a missing key throws, and the catch below logs the
                // exception and rethrows it.
                if (PCS.ConfigAppSettings["BaseURL"] == null)
                    throw new ConfigurationErrorsException("Mandatory 'BaseURL' key/value is missing in PCS configuration file.");
                if (PCS.ConfigAppSettings["SwitchItemURLParams"] == null)
                    throw new ConfigurationErrorsException("Mandatory 'SwitchItemURLParams' key/value is missing in PCS configuration file.");

                string devConsoleParam = "";
                // The debug parameter is appended only when the flag parses as true and the
                // parameter key exists; a flag value such as "yes" makes Convert.ToBoolean throw a
                // FormatException, which is logged and rethrown.
                if (PCS.ConfigAppSettings["ActivateDevConsoleDebugVerbose"] != null && Convert.ToBoolean(PCS.ConfigAppSettings["ActivateDevConsoleDebugVerbose"].Value)
                    && PCS.ConfigAppSettings["DevConsoleDebugURLParam"] != null)
                    devConsoleParam = string.Format("{0}", PCS.ConfigAppSettings["DevConsoleDebugURLParam"].Value);

                // Base, parameters and debug parameter are joined as plain strings, so any
                // separators between them must already be in the configured values.
                var uriBuilder = new UriBuilder(PCS.ConfigAppSettings["BaseURL"].Value + PCS.ConfigAppSettings["SwitchItemURLParams"].Value + devConsoleParam);
                // Parsing the existing query lets the keys set below overwrite same-named
                // configured ones instead of duplicating them, while other configured parameters
                // are kept.
                var nameValues = HttpUtility.ParseQueryString(uriBuilder.Query);

                nameValues["locale"] = Controller.CultureCode.ToLower();
                nameValues["pcsdesktopversion"] = Controller.DesktopVersion;
                nameValues["posversion"] = Controller.POSVersion.ToString();
                nameValues["postype"] = Controller.POSType.ToString();

                // companycode is left out entirely when the code is null or empty, not sent blank.
                if (!string.IsNullOrEmpty(Controller.CompanyCode))
                {
                    nameValues["companycode"] = Controller.CompanyCode;
                }

                uriBuilder.Query = nameValues.ToString();

                View.BrowseURL(uriBuilder.ToString(), true);

                Controller.Logger.WriteLine(LogStatus.Debug, "[API] BrowseSwitchItem", true);
            }
            catch (Exception e)
            {
                Controller.Logger.WriteLine(LogStatus.InternalError, e.Message, true);
                throw;
            }
        }

        internal void OnJSStartSwitchItemBrowsing()
        {
            // Hides the wait panel once browsing of the switch page has started.
            View.PanelWait.Visible = false;
        }

        public uint GetSwitchItemReport(SwitchMode mode = SwitchMode.LatestVersion, MetricsInformation metricsInfo = null)
        {
            // Undefined is rejected before an id is consumed.
            if (mode == SwitchMode.Undefined)
                throw new ArgumentException("Mode cannot be undefined!", nameof(mode));

            // The id is taken before the try, so it is used up and returned even when no view
            // exists and nothing is sent.
            uint requestId = ++_mSwitchReportId;
            try
            {
                if (DocumentManager.View != null)
                {
                    JObject jsonData = new JObject()
                    {
                        ["transactionId"] = requestId,
                        ["mode"] = (int)mode,
                        ["result"] = 0
                    };

                    if (Controller.MetricsEnabled)
                    {
                        // An explicit metricsInfo wins; otherwise the top referring entry for this
                        // method is used, and a missing MetricsMgr leaves it null.
                        var topMetrics = metricsInfo ?? Controller.MetricsMgr?.GetTopReferringMetricsInformation(nameof(GetSwitchItemReport));

                        string transactionIdMetrics = topMetrics?.TransactionId;
                        string parentMainAction = topMetrics?.MainAction;

                        // Metrics fields are added to the request, and a Start is recorded, only
                        // when both the transaction id and the main action exist;
                        // OnJSReportCompleted records the End.
                        if (transactionIdMetrics != null && parentMainAction != null)
                        {
                            // Evaluates to "PCSD_GetSwitchItemReport".
                            string detailledAction = nameof(PCS) + "D_" + nameof(GetSwitchItemReport);
                            jsonData.Add(nameof(transactionIdMetrics), transactionIdMetrics);
                            jsonData.Add("groupId", topMetrics?.GroupId);
                            jsonData.Add("mainAction", parentMainAction);
                            jsonData.Add("action", detailledAction);

                            Controller.SetMetrics(MetricsAction.Start, new MetricsInformation(parentMainAction, detailledAction, transactionIdMetrics, topMetrics?.GroupId));
                        }
                    }

                    // URL-encoding keeps quotes in the JSON from breaking the single-quoted
                    // JavaScript string literal built below.
                    string jsonStringEscaped = HttpUtility.UrlEncode(jsonData.ToString(formatting: Formatting.None));
                    // The bound callback's method name is passed to the page, so the page knows
                    // which JSObj method to call with its answer.
                    string callbackMethodName = ((Action<string, string>)View.JSObj.notifySwitchItemReport).Method.Name;
                    var switchItemFinalJsScript = PCS.ConfigAppSettings["JsPCS"].Value + ".getSwitchItemReport('" + callbackMethodName + "', '" + jsonStringEscaped + "');";

                    if (PCS.ConfigAppSettings["EnableBenchmarks"] != null && Convert.ToBoolean(PCS.ConfigAppSettings["EnableBenchmarks"].Value))
                    {
                        // The column header is logged only for request id 1, the first request
                        // this manager sends.
                        if (requestId == 1)
                            Controller.Logger.WriteLine(LogStatus.Benchmark, "SwitchReport" + "|" + "TransactionType" + "|" + "TransactionId" + "|" + "Type" + "|" + "Mode" + "|" + "Time(ms)");

                        // Milliseconds since DateTime's epoch; the Substring drops the first seven
                        // digits, so 63850000012345 is logged as 0012345, the same cut the
                        // response lines use.
                        var now = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
                        var nowString = now.ToString();
                        Controller.Logger.WriteLine(LogStatus.Benchmark, string.Format("SwitchReport" + "|" + "Request" + "|{0}|{1}|{2}", requestId, mode, nowString.Substring(7, nowString.Length - 7)));
                    }
                    // The script runs on DocumentManager.View, while the callback name comes from
                    // this manager's View.
                    DocumentManager.View.CallJavascript(switchItemFinalJsScript);
                }
                else
                    Controller.Logger.WriteLine(LogStatus.Error, Properties.Resources.NoPCSuserCtrl, false);
            }
            catch (Exception e)
            {
                Controller.Logger.WriteLine(LogStatus.InternalError, e.Message, true);
                throw;
            }
            return requestId;
        }

        public uint SwitchItems(IDictionary<string, SwitchItemInfo> dic, MetricsInformation metricsInfo = null)
        {
            // A null dictionary is rejected before an id is consumed.
            if (dic == null)
                throw new ArgumentNullException(nameof(dic));

            uint requestId = ++_mSwitchApplyId;
            try
            {
                if (DocumentManager.View != null)
                {
                    JObject jsonData = new JObject()
                    {
                        ["transactionId"] = requestId,
                        ["nbItems"] = dic.Count,
                        ["result"] = 0
                    };

                    if (Controller.MetricsEnabled)
                    {
                        var topMetrics = metricsInfo ?? Controller.MetricsMgr?.GetTopReferringMetricsInformation(nameof(SwitchItems));

                        string transactionIdMetrics = topMetrics?.TransactionId;
                        string parentMainAction = topMetrics?.MainAction;

                        if (transactionIdMetrics != null && parentMainAction != null)
                        {
                            string detailledAction = nameof(PCS) + "D_" + nameof(SwitchItems);
                            jsonData.Add(nameof(transactionIdMetrics), transactionIdMetrics);
                            jsonData.Add("groupId", topMetrics?.GroupId);
                            jsonData.Add("mainAction", parentMainAction);
                            jsonData.Add("action", detailledAction);

                            Controller.SetMetrics(MetricsAction.Start, new MetricsInformation(parentMainAction, detailledAction, transactionIdMetrics, topMetrics?.GroupId));
                        }
                    }

                    string jsonStringEscaped = HttpUtility.UrlEncode(jsonData.ToString(formatting: Formatting.None));
                    string callbackMethodName = ((Action<string, string>)View.JSObj.notifySwitchItemCompleted).Method.Name;
                    // The whole dictionary is serialized with Json.NET and sent as a third
                    // URL-encoded argument; nbItems carries only its count.
                    var payload = JsonConvert.SerializeObject(dic);
                    var switchItemFinalJsScript = PCS.ConfigAppSettings["JsPCS"].Value + ".applySwitchItem('" + callbackMethodName + "', '" + jsonStringEscaped + "', '" + HttpUtility.UrlEncode(payload) + "');";

                    if (PCS.ConfigAppSettings["EnableBenchmarks"] != null && Convert.ToBoolean(PCS.ConfigAppSettings["EnableBenchmarks"].Value))
                    {
                        // The header is logged only for apply id 1, which either overload may
                        // take.
                        if (requestId == 1)
                            Controller.Logger.WriteLine(LogStatus.Benchmark, "SwitchApply" + "|" + "TransactionType" + "|" + "TransactionId" + "|" + "NbItems" + "|" + "Time(ms)");

                        var now = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
                        var nowString = now.ToString();
                        Controller.Logger.WriteLine(LogStatus.Benchmark, string.Format("SwitchApply" + "|" + "Request" + "|{0}|{1}|{2}", requestId, dic.Count, nowString.Substring(7, nowString.Length - 7)));
                    }
                    DocumentManager.View.CallJavascript(switchItemFinalJsScript);
                }
                else
                    Controller.Logger.WriteLine(LogStatus.Error, Properties.Resources.NoPCSuserCtrl, false);
            }
            catch (Exception e)
            {
                Controller.Logger.WriteLine(LogStatus.InternalError, e.Message, true);
                throw;
            }
            return requestId;
        }

        /// <summary>
        /// Sends the products to the switch view's page; its answer through
        /// notifySwitchItemCompleted gives each product's status and replacement products.
        /// </summary>
        internal uint SwitchItems(IList<Product> lstProducts, SwitchMode mode)
        {
            // A null list is rejected before an id is consumed.
            if (lstProducts == null)
                throw new ArgumentNullException(nameof(lstProducts));

            uint requestId = ++_mSwitchApplyId;
            // Products are stored before the script runs so the answer can find them; a repeated
            // SessionId keeps the last product, and a null entry throws here.
            lock (_mDicProducts)
            {
                foreach (Product product in lstProducts)
                    _mDicProducts[product.SessionId] = product;
            }
            JObject jsonData = new JObject()
            {
                ["transactionId"] = requestId,
                ["nbItems"] = lstProducts.Count,
                ["mode"] = (int)mode,
                ["result"] = 0
            };
            string callbackMethodName = ((Action<string, string>)View.JSObj.notifySwitchItemCompleted).Method.Name;
            // The JSON array is built by hand from each product's ToJSON; an empty list sends [].
            string payload = "[" + string.Join(",", lstProducts.Select(p => p.ToJSON())) + "]";
            // Runs on View directly, with no null check, benchmark, metrics or catch, so
            // exceptions reach the caller.
            View.CallJavascript(PCS.ConfigAppSettings["JsPCS"].Value + ".applySwitchItem('" + callbackMethodName + "', '" + HttpUtility.UrlEncode(jsonData.ToString(formatting: Formatting.None)) + "', '" + HttpUtility.UrlEncode(payload) + "');");
            Controller.Logger.WriteLine(LogStatus.Debug, "[API] SwitchItems", true);
            return requestId;
        }

        /// <summary>
        /// Asks the switch view's page, and waits for its answer: for each catalog version in
        /// order, its status and the versions it can be switched to.
        /// </summary>
        internal IDictionary<CatalogVersion, SwitchItemContextInfo<CatalogVersion>> GetSwitchableCatalogVersions(IList<CatalogVersion> sourceList)
        {
            if (sourceList == null)
                throw new ArgumentNullException(nameof(sourceList));

            // Keys are the sourceList instances themselves, compared with RefComparer.
            var res = new Dictionary<CatalogVersion, SwitchItemContextInfo<CatalogVersion>>(new RefComparer<CatalogVersion>());
            string catalogs = "[" + string.Join(",", sourceList.Select(c => c.ToJSON())) + "]";
            // Blocks until the page returns; a null answer is treated as an empty array.
            object answer = View.CallSyncJavascript(PCS.ConfigAppSettings["JsPCS"].Value + ".getSwitchableCatalogVersions('" + HttpUtility.UrlEncode(catalogs) + "');");
            JArray items = (answer != null) ? JArray.Parse(answer.ToString()) : new JArray();
            // Answers are matched by position: with three sources and two answer items, only the
            // first two sources get entries, and extra items are ignored.
            for (int i = 0; i < sourceList.Count && i < items.Count; i++)
            {
                var status = (SwitchStatus)items[i].Value<uint>("status");
                // A missing versions field passes an empty string, and a null list from
                // CreateCatalogsList becomes an empty one.
                IList<CatalogVersion> versions = ProductMgr.CreateCatalogsList(items[i]["versions"]?.ToString(Formatting.None) ?? "") ?? new List<CatalogVersion>();
                res[sourceList[i]] = new SwitchItemContextInfo<CatalogVersion>(status, versions);
            }
            return res;
        }

        internal void OnJSViewReady(bool ready)
        {
            Controller.Logger.WriteLine(LogStatus.Information, "SwitchItemManager registers to load taxonomy");
            // Each call registers the taxonomy check timer, with its normal and first-time delays,
            // before the view is marked ready.
            Controller.TimerManager.AddTimer(PCSController.BehaviorTaxonomyVersionCheckTimerName,
                new System.Threading.TimerCallback(Controller.OnBehaviorTaxonomySync), PCSController._BTSyncNormalDelay, PCSController._BTSyncFirstTimeDelay);

            View.Ready = ready;
            // The sender is the Controller, not this manager.
            SwitchItemViewReady?.Invoke(Controller, new ViewReadyEventArgs(View, View.Ready));
        }

        internal void OnJSReportCompleted(uint transactionId, SwitchMode mode, string jsonReport, ApiCallResult result, MetricsInformation mi = null)
        {
            if (PCS.ConfigAppSettings["EnableBenchmarks"] != null && Convert.ToBoolean(PCS.ConfigAppSettings["EnableBenchmarks"].Value))
            {
                var now = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
                var nowString = now.ToString();
                Controller.Logger.WriteLine(LogStatus.Benchmark, string.Format("SwitchReport" + "|" + "Response" + "|{0}|{1}|{2}", transactionId, mode, nowString.Substring(7, nowString.Length - 7)));
            }

            // Starts with the page's result, which is overwritten only if parsing fails.
            SwitchItemReportEventArgs eventArgs = new SwitchItemReportEventArgs(transactionId, result);

            try
            {
                dynamic jsonResultData = JsonConvert.DeserializeObject(jsonReport);
                // An empty array adds no items, but the event is still raised with the page's
                // result.
                if (jsonResultData != null && jsonResultData.Count > 0)
                {
                    foreach (var data in jsonResultData)
                    {
                        var sessionId = data.sessionId.ToString();
                        SwitchStatus status = (SwitchStatus)Convert.ToUInt32(data.status.ToString());
                        var itemIdentifiers = new List<string>();
                        bool hasChildIssue = false;
                        // hasChildIssue is optional and defaults to false; itemIdentifiers is
                        // required, and a missing one throws into the catch.
                        if (data.hasChildIssue != null)
                            hasChildIssue = Convert.ToBoolean(data.hasChildIssue.ToString());
                        foreach (var itemRevision in data.itemIdentifiers)
                        {
                            itemIdentifiers.Add(itemRevision.ToString());
                        }
                        eventArgs.AddItem(sessionId, new SwitchItemContextInfo(status, itemIdentifiers, hasChildIssue));
                    }
                }
            }
            catch (Exception e)
            {
                // Items added before the error stay in eventArgs; only the result becomes Failed.
                Controller.Logger.WriteLine(LogStatus.Error, string.Format("Error parsing jsonData for SwitchItemReportCompleted! - {0} - {1}", e.Message, e.GetType()), true);
                result = ApiCallResult.Failed;
                eventArgs.Result = result;
            }

            // The End is recorded and the event raised whether parsing succeeded or not.
            Controller.SetMetrics(MetricsAction.End, mi);
            SwitchItemReportCompleted?.Invoke(Controller, eventArgs);

            Controller.Logger.WriteLine(LogStatus.Debug, string.Format("[API EVENT] SwitchReport: {0} {1} {2}", transactionId, mode, result), true);
            if (result == ApiCallResult.Failed)
            {
                Controller.Logger.WriteLine(LogStatus.Error, string.Format("[API EVENT] SwitchReport failed! RequestId={0} Mode={1}", transactionId, mode), true);
            }
        }

        internal void OnJSApplyCompleted(uint transactionId, uint nbItems, string jsonResultReport, ApiCallResult result, MetricsInformation mi = null)
        {
            if (PCS.ConfigAppSettings["EnableBenchmarks"] != null && Convert.ToBoolean(PCS.ConfigAppSettings["EnableBenchmarks"].Value))
            {
                var now = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
                var nowString = now.ToString();
                Controller.Logger.WriteLine(LogStatus.Benchmark, string.Format("SwitchApply" + "|" + "Response" + "|{0}|{1}|{2}", transactionId, nbItems, nowString.Substring(7, nowString.Length - 7)));
            }

            SwitchItemEventArgs eventArgs = new SwitchItemEventArgs(transactionId, result);

            try
            {
                dynamic jsonResultData = JsonConvert.DeserializeObject(jsonResultReport);
                if (jsonResultData != null)
                {
                    foreach (var data in jsonResultData)
                    {
                        var sessionId = data.sessionId.ToString();
                        SwitchResult status = (SwitchResult)Convert.ToUInt32(data.result.ToString());
                        Product p = null;

                        // A replacement product is parsed only for a non-empty session id with a
                        // Success result; otherwise p stays null.
                        if (!string.IsNullOrEmpty(sessionId) && status == SwitchResult.Success)
                        {
                            p = ProductMgr.CreateProduct(data.product.ToString());
                        }
                        // remainingIssues is required; if it is missing, the exception fails the
                        // whole answer.
                        SwitchSubStatus subStatus = (SwitchSubStatus)Convert.ToUInt32(data.remainingIssues.ToString());

                        // Every answer item is added under its session id, whichever overload sent
                        // it.
                        eventArgs.AddItem(sessionId, new SwitchItemResultInfo(p, subStatus, status));

                        // A product sent by SwitchItems is given back with its status and its
                        // replacement.
                        Product source;
                        lock (_mDicProducts)
                        {
                            // Removing the entry means a later answer with the same session id
                            // adds no second source entry.
                            if (_mDicProducts.TryGetValue(sessionId, out source))
                                _mDicProducts.Remove(sessionId);
                        }
                        if (source != null)
                        {
                            // status is optional and defaults to Undefined; the replacement list
                            // holds the new product only when one was built.
                            var info = new SwitchItemContextInfo<Product>((data.status != null) ? (SwitchStatus)Convert.ToUInt32(data.status.ToString()) : SwitchStatus.Undefined);
                            if (p != null)
                                info.Items.Add(p);
                            // An item sent by the product overload is thus reported twice: once by
                            // session id and once by its source product.
                            eventArgs.AddItem(source, info);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Controller.Logger.WriteLine(LogStatus.Error, "Error parsing jsonData for SwitchItemCompleted! - " + e.Message, true);
                result = ApiCallResult.Failed;
                eventArgs.Result = result;
            }

            Controller.SetMetrics(MetricsAction.End, mi);
            // Raised with the Controller as sender, after the End metrics.
            SwitchItemCompleted?.Invoke(Controller, eventArgs);

            Controller.Logger.WriteLine(LogStatus.Debug, string.Format("[API EVENT] SwitchApply: {0} {1}", transactionId, result), true);
            if (result == ApiCallResult.Failed)
            {
                Controller.Logger.WriteLine(LogStatus.Error, string.Format("[API EVENT] SwitchApply failed! RequestId={0}", transactionId), true);
            }
        }
    }
}
