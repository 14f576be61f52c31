/*
 * Drives the product configuration page hosted in the view by building JavaScript calls with
 * compact, URL-encoded JSON arguments, and relays the page's replies, which arrive through the
 * OnJS* callbacks, as events whose sender is always the controller. Each request method
 * pre-increments its own counter (sync, graphical assets, configuration information, undo/redo)
 * and returns the value as a transaction id; the same id goes into the request JSON and comes back
 * to the matching callback. When metrics are enabled and a referring transaction exists, a request
 * starts a metrics span that its callback ends. Document state is decrypted before it is sent to
 * the page and encrypted before it is handed to callers. GetGraphicalAssets only sends once
 * BrowseProductConfiguration has loaded the page URL.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Configuration;
using Zensania.SOLVETRA.PCS.Properties;

namespace Zensania.SOLVETRA.PCS
{
    internal partial class ConfigurationManager : PCSManager, IConfigurable, IGraphical, IUndoable
    {
        #region Properties.

        /// <summary>
        /// Return the configuration view.
        /// </summary>
        public PCSUserControl ConfigurationView
        {
            // Returns the base class's View unchanged, so it is the same control that every
            // request below scripts.
            get
            {
                return View;
            }
        }        

        #endregion

        #region Events

        /// <summary>
        /// Every one of these is raised with the controller as sender, not this manager, so
        /// handlers can subscribe without knowing which manager produced the event.
        /// </summary>
        public event PCSEvents.ConfigurationHandler ConfigurationChanged;
        public event PCSEvents.DocumentStateHandler DocumentStateChanged;
        public event PCSEvents.SynchronizationHandler SynchronizationCompleted;
        public event PCSEvents.ConfigurationInformationHandler ConfigurationInformationCompleted;
        public event PCSEvents.GraphicalAssetsHandler GraphicalAssetsCompleted;
        public event PCSEvents.ViewReadyHandler ConfigurationViewReady;
        public event PCSEvents.UndoRedoHandler UndoRedoCompleted;
        public event PCSEvents.HighlightProductHandler HighlightProductChanged;

        #endregion

        #region Variables

        /// <summary>
        /// Shared by SynchronizeDocument and SynchronizeProducts, so document and product syncs
        /// form one numbering. It starts at 0 and is pre-incremented, so the first id is 1; that
        /// value also triggers the benchmark header.
        /// </summary>
        uint _mSyncId;
        /// <summary>
        /// Sequence for GetGraphicalAssets requests, using the same pre-increment scheme.
        /// </summary>
        uint _mGraphId;
        /// <summary>
        /// Shared by both GetConfigurationInformation overloads, so product and document requests
        /// draw from one sequence.
        /// </summary>
        uint _mConfInfoId;
        /// <summary>
        /// Shared by Undo and Redo, so their ids interleave.
        /// </summary>
        uint _mUndoId;        
        /// <summary>
        /// Set only after BrowseProductConfiguration has handed the URL to the view without
        /// throwing. The public GetGraphicalAssets refuses to send while it is false. Nothing in
        /// this class resets it.
        /// </summary>
        bool _mProductConfigurationURLLoaded;
        #endregion

        #region Constructors

        /// <summary>
        /// Create a new instance of this class on those parameters.
        /// </summary>
        /// <param name="controller">the instance of the Controller to attach to this instance.</param>
        /// <param name="view">the instance of the view to attach to this instance.</param>
        internal ConfigurationManager(PCSController controller, PCSConfigurationView view)
            : base(controller, view)
        {
            // Dynamic profile results are only forwarded to the view, and license changes go to
            // the base class's Controller_LicenseIdChanged; the finalizer removes both handlers.
            controller.DynamicProfilesReceived += Controller_DynamicProfilesReceived;
            controller.LicenseChanged += Controller_LicenseIdChanged;
        }
        /// <summary>
        /// Detaches the two controller handlers added in the constructor.
        /// </summary>
        ~ConfigurationManager()
        {
            Controller.DynamicProfilesReceived -= Controller_DynamicProfilesReceived;
            Controller.LicenseChanged -= Controller_LicenseIdChanged;
        }
        #endregion

        /// <summary>
        /// Asks the page synchronously for the state of document docUID and returns it encrypted,
        /// the form that SynchronizeDocument decrypts again. It returns null when there is no view
        /// or the call yields null. Any exception is logged as an internal error and rethrown.
        /// </summary>
        internal string GetDocumentState(string docUID)
        {
            try
            {                
                if (View != null)
                {
                    // docUID is URL-encoded, like the other string arguments this class places in
                    // script text.
                    string js = $"{PCS.ConfigAppSettings["JsPCS"].Value}.getDocumentState('{HttpUtility.UrlEncode(docUID)}');";
                    var result = View.CallSyncJavascript(js);
                    if (result != null)
                        return Encryption.Encrypt(result.ToString());
                }
                else
                {
                    Controller.Logger.WriteLine(LogStatus.Error, Resources.NoPCSuserCtrl, false);
                }
            }
            catch (Exception ex)
            {
                Controller.Logger.WriteLine(LogStatus.InternalError, ex.Message, true);
                throw;
            }
            return null;
        }

        /// <summary>
        /// Tells the view that the profile round-trip has finished; the profile data and the result
        /// are not used here.
        /// </summary>
        private void Controller_DynamicProfilesReceived(IPCS sender, IDictionary<string, string> profileInformation, ApiCallResult result)
        {
            View.DynamicProfileCompleted();
        }        
        /// <summary>
        /// Builds the configuration page URL and loads it in the view. BaseURL,
        /// ProductConfigurationURLParams and the optional debug parameter are joined as plain
        /// strings, so together they must already form a valid URL. Missing mandatory keys throw
        /// ConfigurationErrorsException, which the catch logs and rethrows.
        /// </summary>
        public void BrowseProductConfiguration()
        {
            try
            {
                if(PCS.ConfigAppSettings["BaseURL"] == null)
                {
                    throw new ConfigurationErrorsException("Mandatory 'BaseURL' key/value is missing in PCS configuration file.");
                }
                if (PCS.ConfigAppSettings["ProductConfigurationURLParams"] == null)
                {
                    throw new ConfigurationErrorsException("Mandatory 'ProductConfigurationURLParams' key/value is missing in PCS configuration file.");
                }
                
                // The debug parameter is appended only when ActivateDevConsoleDebugVerbose
                // converts to true and DevConsoleDebugURLParam exists. Convert.ToBoolean accepts
                // only true/false in any case and throws FormatException for other text.
                string debugmodeParam = "";
                if (PCS.ConfigAppSettings["ActivateDevConsoleDebugVerbose"] != null && 
                    Convert.ToBoolean(PCS.ConfigAppSettings["ActivateDevConsoleDebugVerbose"].Value))
                {
                    if (PCS.ConfigAppSettings["DevConsoleDebugURLParam"] != null)
                        debugmodeParam = PCS.ConfigAppSettings["DevConsoleDebugURLParam"].Value;
                }

                // Example: if the joined settings give a query of ?mode=x and debug verbose is
                // off, the final query keeps mode=x and adds locale, pcsdesktopversion, posversion
                // and postype.
                UriBuilder ub = new UriBuilder(PCS.ConfigAppSettings["BaseURL"].Value + PCS.ConfigAppSettings["ProductConfigurationURLParams"].Value + debugmodeParam);
                // ParseQueryString decodes the existing query into a name/value collection, and
                // its ToString re-encodes it. Values assigned below need no manual escaping, and
                // they overwrite same-named keys already present in the configured parameters.
                var query = HttpUtility.ParseQueryString(ub.Query);
                // The culture code is lower-cased, e.g. en-US is sent as en-us.
                query["locale"] = Controller.CultureCode.ToLower();
                query["pcsdesktopversion"] = Controller.DesktopVersion;
                query["posversion"] = Controller.POSVersion.ToString();
                query["postype"] = Controller.POSType.ToString();

                // companycode is set only when non-empty, so an empty code leaves any value
                // already in the configured parameters in place.
                if (!string.IsNullOrEmpty(Controller.CompanyCode))
                {
                    query["companycode"] = Controller.CompanyCode;
                }

                // PCSD activates the catalog tester if EnableCatalogTester is set to TRUE
                if (PCS.ConfigAppSettings["EnableCatalogTester"] != null && Convert.ToBoolean(PCS.ConfigAppSettings["EnableCatalogTester"].Value))
                {
                    query["enableCatalogTester"] = "true";
                }
                // Replaces the whole query of the builder with the merged collection.
                ub.Query = query.ToString();

                View.BrowseURL(ub.ToString(), true);
                // Set after BrowseURL returns, so a throw there leaves GetGraphicalAssets
                // disabled. It means the URL was handed over, not that the page has finished
                // loading.
                _mProductConfigurationURLLoaded = true;
                Controller.Logger.WriteLine(LogStatus.Debug, "[API] BrowseProductConfiguration", true);
            }
            catch (Exception ex)
            {
                Controller.Logger.WriteLine(LogStatus.InternalError, ex.Message, true);
                throw;
            }
        }
        /// <summary>
        /// Checks the arguments and the JsPCS key, then delegates to the overload that takes a
        /// view, passing this manager's View. When the page URL has not been loaded it logs a
        /// warning and returns 0 without using up an id. Issued ids start at 1, so 0 cannot be
        /// mistaken for a real request until the counter wraps.
        /// </summary>
        public uint GetGraphicalAssets(Product product, ShapeSettings settings, MetricsInformation metricsInfo = null)
        {
            if (product == null) throw new ArgumentNullException("product");
            if (settings == null) throw new ArgumentNullException("settings");
            if (PCS.ConfigAppSettings["JsPCS"] == null) throw new ConfigurationErrorsException("Mandatory 'JsPCS' key/value is missing in PCS configuration file.");

            if (!_mProductConfigurationURLLoaded)
            {
                Controller.Logger.WriteLine(LogStatus.Warning, "A GetGraphicalAssets request has been made on configuration view without been ready! No call done.", false);
                return 0;
            }
            return GetGraphicalAssets(product, settings, metricsInfo, View);
        }

        /// <summary>
        /// Sends the request through the given view's page.
        /// </summary>
        internal uint GetGraphicalAssets(Product product, ShapeSettings settings, MetricsInformation metricsInfo, PCSUserControl view)
        {
            // The id is taken before the view check, so a call with a null view still uses a
            // number. This overload skips the null-argument, JsPCS and page-loaded checks of the
            // public one, so its callers must ensure them.
            uint res = ++_mGraphId;
            try
            {
                if (view != null)
                {
                    // The page object's notifyGetGraphicalAssets member is cast to a three-string
                    // Action, and Method.Name gives the host method's name. That name is sent to
                    // the page as the function to call back with the assets.
                    string fn = ((Action<string, string, string>) view.JSObj.notifyGetGraphicalAssets).Method.Name;
                    // transactionId is the value this method returns, so the later
                    // GraphicalAssetsCompleted event can be paired with this call.
                    var requestCfg = new JObject { { "transactionId", res}, { "result", 0 } };
                    if (Controller.MetricsEnabled)
                    {
                        // An explicit metricsInfo wins; otherwise the metrics manager supplies the
                        // top entry referring to this API name. Metrics fields are added and a
                        // span is started only when both TransactionId and MainAction are present;
                        // otherwise the request carries only the id and the result.
                        MetricsInformation mi = metricsInfo ?? Controller.MetricsMgr?.GetTopReferringMetricsInformation("GetGraphicalAssets");
                        string tid = mi?.TransactionId;
                        string ma = mi?.MainAction;                        
                        if (tid != null && ma != null)
                        {
                            string act = "PCSD_GetGraphicalAssets";
                            requestCfg.Add("transactionIdMetrics", tid);
                            requestCfg.Add("groupId", mi?.GroupId);
                            requestCfg.Add("mainAction", ma);
                            requestCfg.Add("action", act);
                            // Starts the PCSD_GetGraphicalAssets span under the caller's metrics
                            // transaction. OnJSGetGraphicalAssets ends a span with the metrics
                            // info it receives.
                            Controller.SetMetrics(MetricsAction.Start, new MetricsInformation(ma, act, tid, mi?.GroupId));

                        }
                        
                    }                    
                    // Both JSON arguments are compacted with Formatting.None and then URL-encoded
                    // before they go into the script text.
                    string requestJSON = HttpUtility.UrlEncode(requestCfg.ToString(Formatting.None));
                    string cfgJSON = HttpUtility.UrlEncode(new JObject {
                        { "productSessionId", product.SessionId },
                        { "compress", settings.Compress },
                        { "floatPrecision", settings.FloatPrecision },
                        { "ShapeTypes", settings.ShapeTypes },
                        { "includeHost", settings.IncludeHost },
                        { "useWorldCoordinates", settings.UseWorldCoordinates }
                } .ToString(Formatting.None));
                    // Nothing is read back from this call. The assets arrive later through
                    // OnJSGetGraphicalAssets, named by fn.
                    string js = $"{PCS.ConfigAppSettings["JsPCS"].Value}.getGraphicalAssetsAsync('{fn}','{requestJSON}','{cfgJSON}');";

                    if(PCS.ConfigAppSettings["EnableBenchmarks"] != null && Convert.ToBoolean(PCS.ConfigAppSettings["EnableBenchmarks"].Value) )
                    {
                        // The column header is written only for id 1, that is, for the first
                        // request this instance's counter issues, and again if the counter wraps.
                        if(res == 1)
                        {
                            Controller.Logger.WriteLine(LogStatus.Benchmark, "GetGraphicalAssets|TransactionType|TransactionId|ProductUUID|Time(ms)", false);
                        }
                        // This is milliseconds since DateTime's epoch as a decimal string.
                        // Substring(7) keeps only the trailing digits, e.g. 63812345678901 is
                        // logged as 5678901, so the values wrap every 10,000,000 ms and only
                        // differences within that window between matching Request and Response
                        // lines are meaningful.
                        string dateS = (DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond).ToString();   
                        Controller.Logger.WriteLine(LogStatus.Benchmark, string.Format("GetGraphicalAssets|Request|{0}|{1}|{2}", res, product.UUID, dateS.Substring(7, dateS.Length - 7)), false);
                    }

                    view.CallJavascript(js);
                }
                else
                {
                    Controller.Logger.WriteLine(LogStatus.Error, Resources.NoPCSuserCtrl, false);
                }
            }
            catch (Exception ex)
            {
                Controller.Logger.WriteLine(LogStatus.InternalError, ex.Message, true);
                throw;
            }

            return res;
        }        
        /// <summary>
        /// Requests configuration information for one product, which the page identifies by its
        /// SessionId. The answer comes through OnJSConfigurationInformation with type Product.
        /// Unlike GetGraphicalAssets, this does not check whether the page URL has been loaded.
        /// </summary>
        public uint GetConfigurationInformation(Product product, MetricsInformation metricsInfo = null)
        {
            if (PCS.ConfigAppSettings["JsPCS"] == null) throw new ConfigurationErrorsException("Mandatory 'JsPCS' key/value is missing in PCS configuration file.");
            // The id is taken after the JsPCS check, so a missing key throws without using up an
            // id. A null view, however, does use one.
            uint res = ++_mConfInfoId;
            try
            {
                if (View != null)
                {
                    string fn = ((Action<string, string, string, string>)View.JSObj.notifyConfigurationInformation).Method.Name;

                    // type records which overload made the request; the document overload sends
                    // Document instead.
                    JObject cfg = new JObject { { "transactionId", res }, { "type", (int)ConfigurationInformationType.Product }, { "result", 0 } } ;
                    if (Controller.MetricsEnabled)
                    {
                        MetricsInformation mi = metricsInfo ?? Controller.MetricsMgr?.GetTopReferringMetricsInformation("GetConfigurationInformation");
                        string tid = mi?.TransactionId;
                        string ma = mi?.MainAction;
                        if (tid != null && ma != null)
                        {
                            string act = "PCSD_GetConfigurationInformation_Product";
                            cfg.Add("transactionIdMetrics", tid);
                            cfg.Add("groupId", mi?.GroupId);
                            cfg.Add("mainAction", ma);
                            cfg.Add("action", act);
                            Controller.SetMetrics(MetricsAction.Start, new MetricsInformation(ma, act, tid, mi?.GroupId));
                        }                        
                    }
                    string cfgJSON = HttpUtility.UrlEncode(cfg.ToString(Formatting.None));
                    string js = $"{PCS.ConfigAppSettings["JsPCS"].Value}.getProductConfigurationInformation('{fn}','{cfgJSON}','{HttpUtility.UrlEncode(product.SessionId)}');";
                    if (PCS.ConfigAppSettings["EnableBenchmarks"] != null && Convert.ToBoolean(PCS.ConfigAppSettings["EnableBenchmarks"].Value))
                    {
                        if (res == 1)
                        {
                            Controller.Logger.WriteLine(LogStatus.Benchmark, "GetConfigurationInformation|TransactionType|TransactionId|Type|SourceUUID|Time(ms)", false);
                        }
                        string dateS = (DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond).ToString();
                        // The benchmark line records the product UUID, while the page receives the
                        // SessionId.
                        Controller.Logger.WriteLine(LogStatus.Benchmark, string.Format("GetConfigurationInformation|Request|{0}|Product|{1}|{2}", res, product.UUID, dateS.Substring(7, dateS.Length - 7)), false);
                    }

                    View.CallJavascript(js);
                }
                else
                {
                    Controller.Logger.WriteLine(LogStatus.Error, Resources.NoPCSuserCtrl, false);
                }
            }
            catch (Exception ex)
            {
                Controller.Logger.WriteLine(LogStatus.InternalError, ex.Message, true);
                throw;
            }

            return res;
        }
        /// <summary>
        /// Same flow as the product overload, but keyed by document UID. It uses the shared
        /// _mConfInfoId sequence, so ids from the two overloads interleave, e.g. product request 1
        /// and then document request 2.
        /// </summary>
        public uint GetConfigurationInformation(string docUID, MetricsInformation metricsInfo = null)
        {
            if (PCS.ConfigAppSettings["JsPCS"] == null) throw new ConfigurationErrorsException("Mandatory 'JsPCS' key/value is missing in PCS configuration file.");
            uint res = ++_mConfInfoId;
            try
            {
                if (View != null)
                {
                    string fn = ((Action<string, string, string, string>)View.JSObj.notifyConfigurationInformation).Method.Name;
                    JObject cfg = new JObject { { "transactionId", res }, { "type", (int)ConfigurationInformationType.Document }, { "result", 0 } };
                    if (Controller.MetricsEnabled)
                    {
                        MetricsInformation mi = metricsInfo ?? Controller.MetricsMgr?.GetTopReferringMetricsInformation("GetConfigurationInformation");
                        string tid = mi?.TransactionId;
                        string ma = mi?.MainAction;
                        if (tid != null && ma != null)
                        {
                            string act = "PCSD_GetConfigurationInformation_Document";
                            cfg.Add("transactionIdMetrics", tid);
                            cfg.Add("groupId", mi?.GroupId);
                            cfg.Add("mainAction", ma);
                            cfg.Add("action", act);
                            Controller.SetMetrics(MetricsAction.Start, new MetricsInformation(ma, act, tid, mi?.GroupId));
                        }
                    }
                    string cfgJSON = HttpUtility.UrlEncode(cfg.ToString(Formatting.None));
                    string js = $"{PCS.ConfigAppSettings["JsPCS"].Value}.getDocumentConfigurationInformation('{fn}','{cfgJSON}','{HttpUtility.UrlEncode(docUID)}');";
                    if (PCS.ConfigAppSettings["EnableBenchmarks"] != null && Convert.ToBoolean(PCS.ConfigAppSettings["EnableBenchmarks"].Value))
                    {
                        if (res == 1)
                        {
                            Controller.Logger.WriteLine(LogStatus.Benchmark, "GetConfigurationInformation|TransactionType|TransactionId|Type|SourceUUID|Time(ms)", false);
                        }
                        string dateS = (DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond).ToString();
                        // docUID fills the SourceUUID column where the product overload logs the
                        // product UUID.
                        Controller.Logger.WriteLine(LogStatus.Benchmark, string.Format("GetConfigurationInformation|Request|{0}|Document|{1}|{2}", res, docUID, dateS.Substring(7, dateS.Length - 7)), false);
                    }

                    View.CallJavascript(js);
                }
                else
                {
                    Controller.Logger.WriteLine(LogStatus.Error, Resources.NoPCSuserCtrl, false);
                }
            }
            catch (Exception ex)
            {
                Controller.Logger.WriteLine(LogStatus.InternalError, ex.Message, true);
                throw;
            }

            return res;
        }

        /// <summary>
        /// Sends the products' configurations to the page as one JSON array. Unlike the other
        /// requests, it allocates no transaction id and returns nothing, so the caller has no id to
        /// match against later events.
        /// </summary>
        public void ConfigureProducts(IList<Product> products)
        {
            if (products == null) throw new ArgumentNullException("products");
            if (PCS.ConfigAppSettings["JsPCS"] == null) throw new ConfigurationErrorsException("Mandatory 'JsPCS' key/value is missing in PCS configuration file.");
            
            try
            {
                if (View != null)
                {
                    // Create JSON string from list of products configurations.
                    StringBuilder sb = new StringBuilder(2000);
                    sb.Append("[");
                    // Each item is Product.ToJSON() output, joined with commas: two products give
                    // [p1,p2], and an empty list gives [].
                    int c = products.Count;
                    for (int i = 0; i < c; i++)
                    {
                        Product p = products[i];
                        sb.Append(p.ToJSON());
                        if (i < c - 1)
                        {
                            sb.Append(',');
                        }
                    }
                    sb.Append("]");
                    string prods = HttpUtility.UrlEncode(sb.ToString());

                    string js = $"{PCS.ConfigAppSettings["JsPCS"].Value}.configureProducts('{prods}');";
                    View.CallJavascript(js);
                }
                else
                {
                    Controller.Logger.WriteLine(LogStatus.Error, Resources.NoPCSuserCtrl, false);
                }
            }
            catch (Exception ex)
            {
                Controller.Logger.WriteLine(LogStatus.InternalError, ex.Message, true);
                throw;
            }
        }
        /// <summary>
        /// Tells the page that a document was opened, closed or focused. documentState must be in
        /// the encrypted form produced by GetDocumentState or by this class's events, because it is
        /// decrypted before sending. jsonData must not be null; it defaults to an empty string.
        /// </summary>
        public uint SynchronizeDocument(SynchronizeDocumentType type, string docUID, IList<Product> products, string documentState, string jsonData = "", MetricsInformation metricsInfo = null)
        {
            if (PCS.ConfigAppSettings["JsPCS"] == null) throw new ConfigurationErrorsException("Mandatory 'JsPCS' key/value is missing in PCS configuration file.");
            if (jsonData == null) throw new ArgumentNullException("jsonData");
            // The id is drawn after both checks, so an invalid call does not consume one.
            uint res = ++_mSyncId;
            
            try
            {
                if (View != null)
                {
                    var requestCfg = new JObject { { "transactionId", res }, { "type", (int)SynchronizationType.Document}, { "subtype", (int)type }, { "result", 0 } };
                    if (Controller.MetricsEnabled)
                    {
                        // Maps the subtype to the action name used to find the referring metrics.
                        // For a subtype not listed, actOnPC stays null, and null is what the
                        // lookup receives.
                        string actOnPC = null;
                        switch (type)
                        {
                            case SynchronizeDocumentType.Opening:
                                actOnPC = "LoadDocument";
                                break;
                            case SynchronizeDocumentType.Closing:
                                actOnPC = "CloseDocument";
                                break;
                            case SynchronizeDocumentType.Focussing:
                                actOnPC = "FocusDocument";
                                break;
                        }
                        MetricsInformation mi = metricsInfo ?? Controller?.MetricsMgr?.GetTopReferringMetricsInformation(actOnPC);
                        string tid = mi?.TransactionId;
                        string ma = mi?.MainAction;
                        // The span name is built from the enum name, e.g. Opening gives
                        // PCSD_SyncDocument_Opening.
                        string act = "PCSD_SyncDocument_" + Enum.GetName(typeof(SynchronizeDocumentType), type);
                        if (tid != null && ma != null)
                        {
                            Controller.Logger.WriteLine(LogStatus.Debug, string.Format("ConfigurationManager.SynchronizeDocument - MetricsInfo: {0}", mi), false);
                            requestCfg.Add("transactionIdMetrics", tid);
                            requestCfg.Add("groupId", mi?.GroupId);
                            requestCfg.Add("mainAction", ma);
                            requestCfg.Add("action", act);
                            Controller.SetMetrics(MetricsAction.Start, new MetricsInformation(ma, act, tid, mi?.GroupId));
                        }                        
                    }
                    string requestJSON = HttpUtility.UrlEncode(requestCfg.ToString(Formatting.None));
                    string fn = ((Action<string, string, string>)View.JSObj.notifySynchronizationCompleted).Method.Name;
                    // Decrypting here means the page works with plain state, while callers only
                    // ever hold the encrypted form.
                    string docSt = HttpUtility.UrlEncode(Encryption.Decrypt(documentState));

                    string js;
                    // Products are sent only when opening with a non-empty list. Every other case,
                    // including opening with a null or empty list, sends a literal [].
                    if (type == SynchronizeDocumentType.Opening && products != null && products.Count > 0)
                    {
                        StringBuilder sb = new StringBuilder(2000);
                        sb.Append("[");
                        int c = products.Count;
                        for (int i = 0; i < c; i++)
                        {
                            Product p = products[i];
                            sb.Append(p.ToJSON());
                            if (i < c - 1)
                            {
                                sb.Append(',');
                            }
                        }
                        sb.Append("]");
                        string prods = HttpUtility.UrlEncode(sb.ToString());

                        // (int)type is inserted unquoted as a number, while all the other
                        // arguments are quoted strings.
                        js = $"{PCS.ConfigAppSettings["JsPCS"].Value}.synchronizeDocument('{fn}', '{requestJSON}', '{HttpUtility.UrlEncode(docUID)}', {(int)type}, '{prods}', '{docSt}', '{HttpUtility.UrlEncode(jsonData)}');";
                    }
                    else
                    {
                        js = $"{PCS.ConfigAppSettings["JsPCS"].Value}.synchronizeDocument('{fn}', '{requestJSON}', '{HttpUtility.UrlEncode(docUID)}', {(int)type}, '[]', '{docSt}', '{HttpUtility.UrlEncode(jsonData)}');";
                    }
                    if (PCS.ConfigAppSettings["EnableBenchmarks"] != null && Convert.ToBoolean(PCS.ConfigAppSettings["EnableBenchmarks"].Value) )
                    {
                        if (res == 1)
                        {
                            Controller.Logger.WriteLine(LogStatus.Benchmark, "Synchronize|TransactionType|TransactionId|Type|SubType|Time(ms)", false);
                        }
                        string dateS = (DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond).ToString();
                        Controller.Logger.WriteLine(LogStatus.Benchmark, string.Format("Synchronize|Request|{0}|{1}|{2}|{3}", res, SynchronizationType.Document, (int)type, dateS.Substring(7, dateS.Length - 7)), false);
                    }
                    View.CallJavascript(js);                    
                }
                else
                {
                    Controller.Logger.WriteLine(LogStatus.Error, Resources.NoPCSuserCtrl, false);
                }
            }
            catch (Exception ex)
            {
                Controller.Logger.WriteLine(LogStatus.InternalError, ex.Message, true);
                throw;
            }

            return res;
        }
        /// <summary>
        /// Reports a product change to the page. The reply comes through
        /// OnJSSynchronizationCompleted with type Product and this subtype as its number.
        /// </summary>
        public uint SynchronizeProducts(SynchronizeProductType type, IList<Product> products, string jsonData="", MetricsInformation metricsInfo = null)
        {
            // Validations.
            switch (type)
            {
                // Adding and Deleting accept either a product list or jsonData. For example,
                // Adding with null products and non-empty jsonData passes, while Adding with an
                // empty list and an empty string throws. Every other subtype needs at least one
                // product, whatever jsonData holds.
                case SynchronizeProductType.Adding:
                case SynchronizeProductType.Deleting:
                    // UI use products for adding and deleting actions, API use jsonData.
                    if ((products == null || products.Count <= 0) && string.IsNullOrEmpty(jsonData))
                    {
                        throw new ArgumentException("No JSON product(s) provided for action", nameof(jsonData));
                    }
                    break;
                default:
                    if (products == null) throw new ArgumentNullException(nameof(products));
                    if (products.Count <= 0) throw new ArgumentException("No product provided", nameof(products));
                    break;
            }
            // This is checked after the switch, which treated null jsonData as merely empty. So
            // Adding with products but a null jsonData still throws here.
            if (jsonData == null) throw new ArgumentNullException(nameof(jsonData));
            if (PCS.ConfigAppSettings["JsPCS"] == null) throw new ConfigurationErrorsException("Mandatory 'JsPCS' key/value is missing in PCS configuration file.");

            // Shares _mSyncId with SynchronizeDocument, so product and document syncs form one
            // numbering.
            uint res = ++_mSyncId;
            
            try
            {
                if (View != null)
                {
                    var requestCfg = new JObject { { "transactionId", res }, { "type", (int)SynchronizationType.Product }, { "subtype", (int)type }, { "result", 0 } };
                    if (Controller.MetricsEnabled)
                    {
                        string actOnPC = null;
                        switch (type)
                        {
                            case SynchronizeProductType.Adding:
                                actOnPC = "AddProduct";
                                break;
                            case SynchronizeProductType.Copying:
                                actOnPC = "CopyProduct";
                                break;
                            // Both deleting subtypes look up metrics under DeleteProduct; the span
                            // name built below still tells them apart through the enum name.
                            case SynchronizeProductType.Deleting:
                            case SynchronizeProductType.DeletingForReplace:
                                actOnPC = "DeleteProduct";
                                break;
                            case SynchronizeProductType.Pasting:
                                actOnPC = "PasteProduct";
                                break;
                            case SynchronizeProductType.Updating:
                                actOnPC = "UpdateProduct";
                                break;
                        }                        
                        MetricsInformation mi = metricsInfo ?? Controller?.MetricsMgr?.GetTopReferringMetricsInformation(actOnPC);
                        string tid = mi?.TransactionId;
                        string ma = mi?.MainAction;
                        string act = "PCSD_SyncProducts_" + Enum.GetName(typeof(SynchronizeProductType), type);
                        if (tid != null && ma != null)
                        {
                            Controller.Logger.WriteLine(LogStatus.Debug, string.Format("ConfigurationManager.SynchronizeProducts - MetricsInfo: {0}", mi), false);
                            requestCfg.Add("transactionIdMetrics", tid);
                            requestCfg.Add("groupId", mi?.GroupId);
                            requestCfg.Add("mainAction", ma);
                            requestCfg.Add("action", act);
                            Controller.SetMetrics(MetricsAction.Start, new MetricsInformation(ma, act, tid, mi?.GroupId));
                        }                        
                    }
                    string requestJSON = HttpUtility.UrlEncode(requestCfg.ToString(Formatting.None));
                    string fn = ((Action<string, string, string>)View.JSObj.notifySynchronizationCompleted).Method.Name;
                    
                    // Create JSON string from list of products configurations.
                    StringBuilder sb = new StringBuilder(2000);
                    sb.Append("[");
                    // products can be null here only for Adding or Deleting with jsonData; the
                    // page then receives [].
                    if (products != null)
                    {
                        int c = products.Count;
                        for (int i = 0; i < c; i++)
                        {
                            Product p = products[i];
                            sb.Append(p.ToJSON());
                            if (i < c - 1)
                            {
                                sb.Append(',');
                            }
                        }
                    }                    
                    sb.Append("]");
                    string prods = HttpUtility.UrlEncode(sb.ToString());

                    string js = $"{PCS.ConfigAppSettings["JsPCS"].Value}.synchronizeProducts('{fn}', '{requestJSON}', {(int)type}, '{prods}', '{HttpUtility.UrlEncode(jsonData)}');";
                    if (PCS.ConfigAppSettings["EnableBenchmarks"] != null && Convert.ToBoolean(PCS.ConfigAppSettings["EnableBenchmarks"].Value) )
                    {
                        if (res == 1)
                        {
                            Controller.Logger.WriteLine(LogStatus.Benchmark, "Synchronize|TransactionType|TransactionId|Type|SubType|Time(ms)", false);
                        }
                        string dateS = (DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond).ToString();
                        
                        Controller.Logger.WriteLine(LogStatus.Benchmark, string.Format("Synchronize|Request|{0}|{1}|{2}|{3}", res, SynchronizationType.Product, (int)type, dateS.Substring(7, dateS.Length - 7)), false);
                    }
                    View.CallJavascript(js);
                }
                else
                {
                    Controller.Logger.WriteLine(LogStatus.Error, Resources.NoPCSuserCtrl, false);
                }
            }
            catch (Exception ex)
            {
                Controller.Logger.WriteLine(LogStatus.InternalError, ex.Message, true);
                throw;
            }            
            
            return res;
        }


        /// <summary>
        /// Asks the page to undo the step named by undoTransactionId. The outcome arrives through
        /// OnJSUndoRedoCompleted, and the id returned here comes from _mUndoId, which Redo shares.
        /// </summary>
        public uint Undo(string undoTransactionId, MetricsInformation metricsInfo = null)
        {
            uint res = ++_mUndoId;
            try
            {
                if (View != null)
                {
                    var requestCfg = new JObject { { "transactionId", res }, { "type", (int)RollbackActionType.Undo }, { "result", 0 } };
                    if (Controller.MetricsEnabled)
                    {
                        MetricsInformation mi = metricsInfo ?? Controller.MetricsMgr?.GetTopReferringMetricsInformation("Undo");
                        string tid = mi?.TransactionId;
                        string ma = mi?.MainAction;
                        if (tid != null && ma != null)
                        {
                            string act = "PCSD_Undo";
                            requestCfg.Add("transactionIdMetrics", tid);
                            requestCfg.Add("groupId", mi?.GroupId);
                            requestCfg.Add("mainAction", ma);
                            requestCfg.Add("action", act);
                            Controller.SetMetrics(MetricsAction.Start, new MetricsInformation(ma, act, tid, mi?.GroupId));
                        }
                    }
                    string requestJSON = HttpUtility.UrlEncode(requestCfg.ToString(Formatting.None));
                    string fn = ((Action<string, string>)View.JSObj.notifyUndoRedoCompleted).Method.Name;
                    // undoTransactionId is escaped with JavaScriptStringEncode rather than
                    // URL-encoded, so it reaches the page as its literal text, unlike the other
                    // arguments.
                    string js = PCS.ConfigAppSettings["JsPCS"].Value +
                        ".undo('" + fn + "', '" + requestJSON + "', '" + HttpUtility.JavaScriptStringEncode(undoTransactionId) + "');";                    
                    if (PCS.ConfigAppSettings["EnableBenchmarks"] != null && Convert.ToBoolean(PCS.ConfigAppSettings["EnableBenchmarks"].Value))
                    {
                        if (res == 1)
                        {
                            Controller.Logger.WriteLine(LogStatus.Benchmark, "Rollback|TransactionType|TransactionId|Type|Time(ms)", false);
                        }
                        string dateS = (DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond).ToString();
                        Controller.Logger.WriteLine(LogStatus.Benchmark, string.Format("Rollback|Request|{0}|{1}|{2}", res, RollbackActionType.Undo, dateS.Substring(7, dateS.Length - 7)), false);
                    }
                    View.CallJavascript(js);
                }
                else
                {
                    Controller.Logger.WriteLine(LogStatus.Error, Resources.NoPCSuserCtrl, false);
                }
            }
            catch (Exception ex)
            {
                Controller.Logger.WriteLine(LogStatus.InternalError, ex.Message, true);
                throw;
            }

            return res;
        }
        /// <summary>
        /// Same as Undo, but with type Redo and the page's redo function. Ids continue Undo's
        /// sequence, e.g. an Undo returning 4 is followed by a Redo returning 5.
        /// </summary>
        public uint Redo(string undoTransactionId, MetricsInformation metricsInfo = null)
        {
            uint res = ++_mUndoId;
            try
            {
                if (View != null)
                {
                    var requestCfg = new JObject { { "transactionId", res }, { "type", (int)RollbackActionType.Redo }, { "result", 0 } } ; 
                    if (Controller.MetricsEnabled)
                    {
                        MetricsInformation mi = metricsInfo ?? Controller.MetricsMgr?.GetTopReferringMetricsInformation("Redo");
                        string tid = mi?.TransactionId;
                        string ma = mi?.MainAction;
                        if (tid != null && ma != null)
                        {
                            string act = "PCSD_Redo";
                            requestCfg.Add("transactionIdMetrics", tid);
                            requestCfg.Add("groupId", mi?.GroupId);
                            requestCfg.Add("mainAction", ma);
                            requestCfg.Add("action", act);
                            Controller.SetMetrics(MetricsAction.Start, new MetricsInformation(ma, act, tid, mi?.GroupId));
                        }
                    }
                    string requestJSON = HttpUtility.UrlEncode(requestCfg.ToString(Formatting.None));
                    string fn = ((Action<string, string>)View.JSObj.notifyUndoRedoCompleted).Method.Name;
                    string js = PCS.ConfigAppSettings["JsPCS"].Value +
                        ".redo('" + fn + "', '" + requestJSON + "', '" + HttpUtility.JavaScriptStringEncode(undoTransactionId) + "');";
                    if (PCS.ConfigAppSettings["EnableBenchmarks"] != null && Convert.ToBoolean(PCS.ConfigAppSettings["EnableBenchmarks"].Value) )
                    {
                        if (res == 1)
                        {
                            Controller.Logger.WriteLine(LogStatus.Benchmark, "Rollback|TransactionType|TransactionId|Type|Time(ms)", false);
                        }
                        string dateS = (DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond).ToString();
                        Controller.Logger.WriteLine(LogStatus.Benchmark, string.Format("Rollback|Request|{0}|{1}|{2}", res, RollbackActionType.Redo, dateS.Substring(7, dateS.Length - 7)), false);
                    }
                    View.CallJavascript(js);
                }
                else
                {
                    Controller.Logger.WriteLine(LogStatus.Error, Resources.NoPCSuserCtrl, false);
                }
            }
            catch (Exception ex)
            {
                Controller.Logger.WriteLine(LogStatus.InternalError, ex.Message, true);
                throw;
            }

            return res;
        }

        #region JS-Interactions management

        /// <summary>
        /// Completes a GetGraphicalAssets request. It logs the benchmark response, ends the metrics
        /// span, and raises GraphicalAssetsCompleted with the top metrics entry still open for the
        /// same metrics transaction. sourceProd may be null, and the logs use empty strings in that
        /// case. The event is raised on the calling thread, without the View.Invoke marshalling
        /// some other callbacks use.
        /// </summary>
        internal void OnJSGetGraphicalAssets(uint transactionId, List<GraphicalAsset> assets, Product sourceProd, ApiCallResult result, MetricsInformation mi = null)
        {

            if (PCS.ConfigAppSettings["EnableBenchmarks"] != null && Convert.ToBoolean(PCS.ConfigAppSettings["EnableBenchmarks"].Value))
            {
                string dateS = (DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond).ToString();
                string uuid = sourceProd != null ? sourceProd.UUID : string.Empty;
                Controller.Logger.WriteLine(LogStatus.Benchmark, string.Format("GetGraphicalAssets|Response|{0}|{1}|{2}", transactionId, uuid, dateS.Substring(7, dateS.Length - 7)), false);
            }
            // The span is ended before the lookup, so cmi reflects the metrics state after this
            // action has closed.
            Controller.SetMetrics(MetricsAction.End, mi);
            MetricsInformation cmi = Controller.MetricsMgr?.GetTopMetricsInformation(mi?.TransactionId);
            GraphicalAssetsCompleted?.Invoke(Controller, new GraphicalAssetsArgs(transactionId, assets, sourceProd, result, cmi));

            string pCode = sourceProd != null ? sourceProd.Code : string.Empty;
            // With more than one asset the log shows a count. Otherwise the list is concatenated
            // with an empty string, which yields its ToString() text, or an empty string when the
            // list is null.
            string aCodes = assets != null && assets.Count > 1 ? $"{assets.Count} assets" : assets+"" ??string.Empty;
            Controller.Logger.WriteLine(LogStatus.Debug, string.Format("[API EVENT] GetGraphicalAssets: {0} - Source product: {1} - Result: {2}", aCodes, pCode, result), true);
            if (result == ApiCallResult.Failed)
            {
                string pSid = sourceProd != null ? sourceProd.SessionId : string.Empty;
                string pUid = sourceProd != null ? sourceProd.UUID : string.Empty;
                Controller.Logger.WriteLine(LogStatus.Error, $"[API EVENT] GetGraphicalAssets failed! TransactionId={transactionId} Product=C:{pCode} S:{pSid} U:{pUid}", true);
            }
        }
        /// <summary>
        /// Hides the view's wait panel once the page reports it has started browsing.
        /// </summary>
        internal void OnJSStartProductConfigurationBrowsing()
        {

            View.PanelWait.Visible = false;
        }
        /// <summary>
        /// Registers the periodic behaviour-taxonomy sync with the controller's timer manager, then
        /// records readiness on the view and raises ConfigurationViewReady. View.Ready is what the
        /// base class's token-renewal handler checks before pushing a new token directly.
        /// </summary>
        internal void OnJSViewReady(bool ready)
        {
            Controller.Logger.WriteLine(LogStatus.Information, "ConfigurationManager registers to load taxonomy", false);
            // The timer is registered whatever the value of ready.
            Controller.TimerManager.AddTimer(PCSController.BehaviorTaxonomyVersionCheckTimerName,
                                                 Controller.OnBehaviorTaxonomySync,
                                                 PCSController._BTSyncNormalDelay,
                                                 PCSController._BTSyncFirstTimeDelay);
            View.Ready = ready;
            ConfigurationViewReady?.Invoke(Controller, new ViewReadyEventArgs(View, View.Ready));
        }
        /// <summary>
        /// Completes a sync request. Product copies and document openings carry product JSON that
        /// is parsed into Product objects; every other reply passes jsonData on unparsed. Each
        /// branch ends the metrics span and raises SynchronizationCompleted on the calling thread
        /// before the common logging.
        /// </summary>
        internal void OnJSSynchronizationCompleted(uint transactionId, SynchronizationType type, uint subtype, 
            string jsonData, string undoTransactionId, ApiCallResult result, MetricsInformation mi = null)
        {
            if (PCS.ConfigAppSettings["EnableBenchmarks"] != null && Convert.ToBoolean(PCS.ConfigAppSettings["EnableBenchmarks"].Value))
            {
                string dateS = (DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond).ToString();
                Controller.Logger.WriteLine(LogStatus.Benchmark, string.Format("Synchronize|Response|{0}|{1}|{2}|{3}", transactionId, type, subtype, dateS.Substring(7, dateS.Length - 7)), false);
            }
            
            // Copy replies carry the new products under Update.Products, and they are rebuilt as
            // Product objects so the event holds a list instead of raw JSON.
            if (type == SynchronizationType.Product && subtype == (int)SynchronizeProductType.Copying)
            {
                IList<Product> prods = null;
                try
                {
                    // A parse exception marks the result as Failed, but the event is still raised,
                    // with prods set to null.
                    dynamic jProds = JsonConvert.DeserializeObject<dynamic>(jsonData);

                    if (jProds != null && jProds.Update != null && jProds.Update.Products != null)
                    {
                        // Re-serialising the Products token compactly gives CreateProductsList a
                        // JSON string. A null list is logged but, unlike a parse error, does not
                        // change the result.
                        dynamic jsonProds = jProds.Update.Products.ToString(Formatting.None);
                        prods = ProductMgr.CreateProductsList(jsonProds);
                        
                        if (prods == null)
                        {
                            Controller.Logger.WriteLine(LogStatus.Error, "Cannot create PCS products list from ConfigurationManager.OnJSSynchronizationCompleted!", true);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Controller.Logger.WriteLine(LogStatus.Error, "Error parsing jsonData for SynchronizationCompleted! - " + ex.Message, true);
                    result = ApiCallResult.Failed;
                }
                Controller.SetMetrics(MetricsAction.End, mi);
                MetricsInformation cmi = Controller.MetricsMgr?.GetTopMetricsInformation(mi?.TransactionId);
                SynchronizationCompleted?.Invoke(Controller, new SynchronizationEventArgs(transactionId, type, subtype, prods, undoTransactionId, result, cmi));
            }
            else if (type == SynchronizationType.Document && subtype == (int)SynchronizeDocumentType.Opening)
            {
                IList<Product> prods = null;
                try
                {
                    dynamic jProds = JsonConvert.DeserializeObject<dynamic>(jsonData);

                    // Opening replies keep Products at the top level, and they are read only when
                    // an Open member is also present.
                    if (jProds != null && jProds.Open != null && jProds.Products != null)
                    {
                        dynamic jsonProds = jProds.Products.ToString(Formatting.None);
                        prods = ProductMgr.CreateProductsList(jsonProds);

                        if (prods == null)
                        {
                            Controller.Logger.WriteLine(LogStatus.Error, "Cannot create PCS products list from ConfigurationManager.OnJSSynchronizationCompleted!", true);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Controller.Logger.WriteLine(LogStatus.Error, "Error parsing jsonData for SynchronizationCompleted! - " + ex.Message, true);
                    result = ApiCallResult.Failed;
                }

                Controller.SetMetrics(MetricsAction.End, mi);
                MetricsInformation cmi = Controller.MetricsMgr?.GetTopMetricsInformation(mi?.TransactionId);
                SynchronizationCompleted?.Invoke(Controller, new SynchronizationEventArgs(transactionId, type, subtype, prods, undoTransactionId, result, cmi));
            }
            else
            {                
                // Here jsonData goes into the event unparsed, through the SynchronizationEventArgs
                // constructor that takes a string.
                Controller.SetMetrics(MetricsAction.End, mi);
                MetricsInformation cmi = Controller.MetricsMgr?.GetTopMetricsInformation(mi?.TransactionId);
                SynchronizationCompleted?.Invoke(Controller, new SynchronizationEventArgs(transactionId, type, subtype, jsonData, undoTransactionId, result, cmi));
            }

            Controller.Logger.WriteLine(LogStatus.Debug, $"[API EVENT] Synchronization: {transactionId} {type} {subtype} {undoTransactionId} {result}", true);
            if (result == ApiCallResult.Failed)
            {
                // subtype is cast to the document or product enum according to type, so the log
                // shows its name, e.g. a Document type with (int)Opening logs Subtype=Opening.
                Controller.Logger.WriteLine(LogStatus.Error, (type == SynchronizationType.Document ?
                    $"[API EVENT] Synchronization failed! RequestId={transactionId} Type={type} Subtype={(SynchronizeDocumentType)subtype}" :
                    $"[API EVENT] Synchronization failed! RequestId={transactionId} Type={type} Subtype={(SynchronizeProductType)subtype}"), true);
            }
        }
        /// <summary>
        /// Relays a configuration change from the page as ConfigurationChanged, with documentState
        /// encrypted in the same way as GetDocumentState's result.
        /// </summary>
        internal void OnJSProductConfigured(IList<Product> products, string documentState, ConfigurationChangeType changeType,
            string undoTransactionId, string documentId, ApiCallResult result, string transactionId = null)
        {
            // Manual changes look up the open metrics entry by transactionId. Other change types
            // with a non-empty transactionId get a new AddProduct/All entry. Otherwise no metrics
            // info is attached.
            MetricsInformation mi = changeType == ConfigurationChangeType.Manual ?
                Controller.MetricsMgr?.GetTopMetricsInformation(transactionId) :
                !string.IsNullOrEmpty(transactionId) ? new MetricsInformation("AddProduct", "All", transactionId) :
                null;

            var args = new ConfigurationEventArgs(products, Encryption.Encrypt(documentState), changeType, undoTransactionId, documentId, result, mi);
            // When called off the UI thread and there is a subscriber, View.Invoke runs the
            // handlers synchronously on the UI thread. Testing for a subscriber first avoids
            // passing a null delegate to Invoke.
            if (View.InvokeRequired && ConfigurationChanged != null)
                View.Invoke(ConfigurationChanged, Controller, args);
            else
                ConfigurationChanged?.Invoke(Controller, args);

            int nbProds = products != null ? products.Count : 0;
            // The debug line records documentState in its unencrypted form.
            Controller.Logger.WriteLine(LogStatus.Debug, $"[API EVENT] ConfigurationChanged: NbProducts={nbProds} {documentState} {changeType} {undoTransactionId} {result} {transactionId ?? ""}", true);
            if (result == ApiCallResult.Failed)
            {                
                Controller.Logger.WriteLine(LogStatus.Error, $"[API EVENT] ConfigurationChanged failed! NbProducts={nbProds} TransactionId={transactionId ?? ""}", true);
            }
        }
        /// <summary>
        /// Wraps the page's JSON list, the document UID and the product into
        /// ConfigurationInformation, and raises ConfigurationInformationCompleted, marshalled to
        /// the UI thread when needed. Unlike the other completion callbacks, these event args carry
        /// no metrics info. Any exception, including one thrown by a handler, is logged and
        /// rethrown.
        /// </summary>
        internal void OnJSConfigurationInformation(uint transactionId, ConfigurationInformationType type,
            string docUID, Product product, string jsonLstInfo, ApiCallResult result, MetricsInformation mi = null)
        {
            try
            {
                ConfigurationInformation ci = new ConfigurationInformation(docUID, product, jsonLstInfo);
                ConfigurationInformationEventArgs args = new ConfigurationInformationEventArgs(transactionId, ci, result);

                if (PCS.ConfigAppSettings["EnableBenchmarks"] != null && Convert.ToBoolean(PCS.ConfigAppSettings["EnableBenchmarks"].Value))
                {
                    // Both cases write the same line format; type only changes the Type column.
                    switch (type)
                    {
                        case ConfigurationInformationType.Product:
                            {
                                string dateS = (DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond).ToString();
                                Controller.Logger.WriteLine(LogStatus.Benchmark, string.Format("GetConfigurationInformation|Response|{0}|{1}|{2}", transactionId, type, dateS.Substring(7, dateS.Length - 7)), false);
                            }
                            break;
                        case ConfigurationInformationType.Document:
                            {
                                string dateS = (DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond).ToString();
                                Controller.Logger.WriteLine(LogStatus.Benchmark, string.Format("GetConfigurationInformation|Response|{0}|{1}|{2}", transactionId, type, dateS.Substring(7, dateS.Length - 7)), false);
                            }
                            break;
                    }
                }
                Controller.SetMetrics(MetricsAction.End, mi);
                // The same marshalling rule as ConfigurationChanged applies: Invoke is used only
                // off the UI thread and only when someone is subscribed.
                if (View.InvokeRequired && ConfigurationInformationCompleted != null)
                    View.Invoke(ConfigurationInformationCompleted, Controller, args);
                else
                    ConfigurationInformationCompleted?.Invoke(Controller, args);

                Controller.Logger.WriteLine(LogStatus.Debug, $"[API EVENT] ConfigurationInformationCompleted: {transactionId} {type} {docUID} {result}", true);
                if (result == ApiCallResult.Failed)
                {
                    string pCode = product != null ? product.Code : string.Empty;
                    string pSid = product != null ? product.SessionId : string.Empty;
                    string pUid = product != null ? product.UUID : string.Empty;
                    Controller.Logger.WriteLine(LogStatus.Error, (type == ConfigurationInformationType.Product ?
                        $"[API EVENT] ConfigurationInformation failed! RequestId={transactionId} Type={type} Doc={docUID} Product=C:{pCode} S:{pSid} U:{pUid}" :
                        $"[API EVENT] ConfigurationInformation failed! RequestId={transactionId} Type={type} Doc={docUID}"), true);
                }
            }
            catch (Exception ex)
            {
                Controller.Logger.WriteLine(LogStatus.InternalError, ex.Message, true);
                throw;
            }
        }
        /// <summary>
        /// Forwards a document state change made in the page. It encrypts the state before raising
        /// DocumentStateChanged, on the UI thread when required. No metrics are involved.
        /// </summary>
        internal void OnJSDocumentStateChange(string docUID, string documentState, 
            int changeSource, string undoTransactionId, ApiCallResult result)
        {
            DocumentStateArgs args = new DocumentStateArgs(docUID, Encryption.Encrypt(documentState), changeSource, undoTransactionId, result);
            if (View.InvokeRequired && DocumentStateChanged != null)
                View.Invoke(DocumentStateChanged, Controller, args);
            else
                DocumentStateChanged?.Invoke(Controller, args);
            
            Controller.Logger.WriteLine(LogStatus.Debug, $"[API EVENT] DocumentStateChanged: docUID={docUID} {documentState} {changeSource} {undoTransactionId} {result}", true);
            if (result == ApiCallResult.Failed)
            {
                Controller.Logger.WriteLine(LogStatus.Error, $"[API EVENT] DocumentStateChanged failed! docUID={docUID}", true);
            }
        }

        /// <summary>
        /// Raises HighlightProductChanged on the calling thread, without marshalling. The log
        /// interpolates the list object itself, so its text depends on the collection's ToString().
        /// </summary>
        internal void OnJSHighlightProductChanged(IList<string> productUIDs, ApiCallResult result)
        {
            Controller.Logger.WriteLine(LogStatus.Debug, $"[API EVENT] OnJSHighlightProduct: productUUIDs={productUIDs}", true);
            HighlightProductChanged?.Invoke(Controller, new HighlightProductEventArgs(productUIDs, result));
            if (result == ApiCallResult.Failed)
            {
                Controller.Logger.WriteLine(LogStatus.Error, $"[API EVENT] HighlightProductChanged failed! products={productUIDs}", true);
            }
        }        

        /// <summary>
        /// result defaults to Failed when the caller omits it. This ends the undo/redo span and
        /// raises UndoRedoCompleted, on the calling thread, with the new document state encrypted.
        /// </summary>
        internal void OnJSUndoRedoCompleted(uint transactionId, RollbackActionType type, 
            string documentState, ApiCallResult result = ApiCallResult.Failed, MetricsInformation mi = null)
        {
            if (PCS.ConfigAppSettings["EnableBenchmarks"] != null && Convert.ToBoolean(PCS.ConfigAppSettings["EnableBenchmarks"].Value))
            {
                string dateS = (DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond).ToString();
                Controller.Logger.WriteLine(LogStatus.Benchmark, string.Format("Rollback|Response|{0}|{1}|{2}", transactionId, type, dateS.Substring(7, dateS.Length - 7)), false);
            }
            Controller.SetMetrics(MetricsAction.End, mi);
            MetricsInformation cmi = Controller.MetricsMgr?.GetTopMetricsInformation(mi?.TransactionId);
            UndoRedoCompleted?.Invoke(Controller, new UndoRedoEventArgs(transactionId, Encryption.Encrypt(documentState), type, result, cmi));

            Controller.Logger.WriteLine(LogStatus.Debug, $"[API EVENT] UndoRedo: {transactionId} {type} {documentState} {result}", true);
            if (result == ApiCallResult.Failed)
            {                
                Controller.Logger.WriteLine(LogStatus.Error, $"[API EVENT] UndoRedo failed! RequestId={transactionId} Type={type}", true);
            }
        }
        #endregion
    }
}
