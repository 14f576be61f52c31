/*
 * Connects the host application to a hosted web page that shows browsable content. It builds the
 * page URL from configuration and controller settings and loads it into the view. It then sends
 * search requests and drag analytics to the page as JavaScript calls, and turns the page's
 * JavaScript callbacks into .NET events, with logging and metrics. Catalog and product searches
 * share one counter, `_mSearchTransId`, which stamps each request and is returned to the caller.
 * The callbacks receive a transaction id that they pass on in the event arguments. `BrowseContent`
 * must succeed before either search does anything, because it sets the loaded flag both searches
 * check.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using Zensania.SOLVETRA.PCS.Properties;
using Newtonsoft.Json.Linq;
using System.Configuration;

namespace Zensania.SOLVETRA.PCS
{
    /// <summary>
    /// Browse content manager representing the public interface between PCS component and Content system.
    /// </summary>
    internal partial class BrowseContentManager : PCSManager, IContentBrowsable
    {
        #region Class members

        /// <summary>
        /// Drag & Drop product identifier.
        /// </summary>
        private readonly string _mDragDropIdentifier = null;

        /// <summary>
        /// Content browsing URL loaded.
        /// </summary>
        private bool _mContentBrowserURLLoaded = false;

        /// <summary>
        /// Search transaction identifier.
        /// </summary>
        private uint _mSearchTransId = 0;
        #endregion


        #region Events

        /// <summary>
        /// Notifies that a product has been added in the solution.
        /// </summary>
        public event PCSEvents.ProductHandler AddProduct;

        /// <summary>
        /// Notifies that a content has been selected.
        /// </summary>
        public event PCSEvents.ContentSelectionHandler ContentSelection;

        /// <summary>
        /// Notifies that the content view is fully operational.
        /// </summary>
        public event PCSEvents.ViewReadyHandler ContentViewReady;

        /// <summary>
        /// Notifies that catalog search result is available.
        /// </summary>
        public event PCSEvents.SearchCatalogHandler SearchCatalogsCompleted;

        /// <summary>
        /// Notifies that product search result is available.
        /// </summary>
        public event PCSEvents.SearchProductHandler SearchProductsCompleted;

        /// <summary>
        /// Notifies that a product has been replaced in the solution.
        /// </summary>
        public event PCSEvents.ProductHandler ReplaceProduct;

        #endregion


        #region Properties

        /// <summary>
        /// Gets the content view.
        /// </summary>
        /// <remarks>
        /// The hosting application is not intended to use this property. Its goal is to place the web browser hosted
        /// in its panel.
        /// </remarks>
        public PCSUserControl ContentView => View;

        /// <summary>
        /// Gets the drag & drop identifier (as given by the configuration file).
        /// </summary>
        public string DragDropIdentifier => _mDragDropIdentifier;

        #endregion


        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="BrowseContentManager"/> class.
        /// </summary>
        /// <param name="controller">PCS controller.</param>
        /// <param name="view">Associated user control view.</param>
        internal BrowseContentManager(PCSController controller, PCSContentView view) : base(controller, view)
        {
            // The identifier is read once, at construction, so later changes to the configuration
            // are not picked up by this property. The `DragDropId` key must be present because
            // `.Value` is read directly.
            _mDragDropIdentifier = PCS.ConfigAppSettings["DragDropId"].Value;
            // These two subscriptions route controller notifications to this manager. The
            // finalizer removes both, so any handler added here needs a matching removal there.
            Controller.DynamicProfilesReceived += Controller_DynamicProfilesReceived;
            Controller.LicenseChanged += Controller_LicenseIdChanged;
        }


        /// <summary>
        /// Destructor.
        /// </summary>
        ~BrowseContentManager()
        {
            // This mirrors the constructor. It detaches both handlers from the controller when the
            // runtime finalizes this instance.
            Controller.DynamicProfilesReceived -= Controller_DynamicProfilesReceived;
            Controller.LicenseChanged -= Controller_LicenseIdChanged;
        }

        #endregion

        #region Editor links

        /// <summary>
        /// The add and remove accessors attach the caller's handler straight to the configuration
        /// manager's event. The handlers are therefore raised by that manager, with whatever sender
        /// it supplies, and never by this class.
        /// </summary>
        public event PCSEvents.GraphicalAssetsHandler GraphicalAssetsReceived
        {
            add { Controller.ConfigurationManager.GraphicalAssetsCompleted += value; }
            remove { Controller.ConfigurationManager.GraphicalAssetsCompleted -= value; }
        }

        /// <summary>
        /// The graphical-assets request of the configuration manager, sent through this view.
        /// </summary>
        public uint GetGraphicalAssets(Product product)
        {
            // The request uses default `ShapeSettings`, passes null as the third argument, and
            // targets this manager's `View`. The returned number is the configuration manager's
            // own request id, not one from `_mSearchTransId`.
            return Controller.ConfigurationManager.GetGraphicalAssets(product, new ShapeSettings(), null, View);
        }

        /// <summary>
        /// Get Product from Drag.
        /// </summary>
        /// <param name="dragInfo">Drag information.</param>
        /// <returns>Product on success otherwise null.</returns>
        public Product GetDraggedProduct(string dragInfo)
        {
            // Check leading prefix if any
            if (!string.IsNullOrEmpty(dragInfo) && dragInfo.StartsWith(Controller.DragDropIdentifier))
                dragInfo = dragInfo.Remove(0, Controller.DragDropIdentifier.Length);

            // Create PCS product
            var product = ProductMgr.CreateProduct(dragInfo, true);
            // The prefix check above uses `Controller.DragDropIdentifier`, not this class's field.
            // A null product is logged as an error but not thrown, so callers such as
            // `DragProduct` must handle the null themselves.
            if (product == null)
                Controller.Logger.WriteLine(LogStatus.Error, "Cannot create PCS product from dragged information!", true);

            // The method returns the product built from the text left after the optional prefix is
            // removed. For example, with an identifier of "ID:" and drag text "ID:xyz",
            // `CreateProduct` receives "xyz". Text without the prefix is passed through unchanged.
            return product;
        }

        #endregion


        #region Events callbacks

        /// <summary>
        /// Callback on dynamic profiles received.
        /// </summary>
        /// <param name="sender">Event emitter</param>
        /// <param name="profileInformation">Dynamic profiles as Key/Value pair.</param>
        /// <param name="result">Request result</param>
        private void Controller_DynamicProfilesReceived(IPCS sender, IDictionary<string, string> profileInformation, ApiCallResult result)
        {
            // The profile data and the request result are both ignored. The view is notified on
            // every receipt, including failed ones.
            View.DynamicProfileCompleted();
        }
        #endregion

        #region Javascript callbacks

        /// <summary>
        /// Callback on JS start.
        /// </summary>
        internal void OnJSStartBrowsing()
        {
            // Until the browser reports that it is initialized, this callback does nothing and the
            // wait panel stays visible.
            if (!View.BrowserInitialized)
            {
                return;
            }

            // The wait panel is hidden only once the page signals that browsing has started and
            // the browser is initialized.
            View.PanelWait.Visible = false;
        }

        /// <summary>
        /// Callback on view ready..
        /// </summary>
        /// <param name="ready">View ready.</param>
        internal void OnJSViewReady(bool ready)
        {
            // The taxonomy sync timer is registered each time this callback runs, whatever the
            // value of `ready`.
            Controller.Logger.WriteLine(LogStatus.Information, "BrowseContentManager registers to load taxonomy", false);
            Controller.TimerManager.AddTimer(PCSController.BehaviorTaxonomyVersionCheckTimerName, Controller.OnBehaviorTaxonomySync, PCSController._BTSyncNormalDelay, PCSController._BTSyncFirstTimeDelay, null);

            // `View.Ready` is stored before the event is raised, so handlers that read the view
            // state see the value just reported. The event arguments carry that same value.
            View.Ready = ready;
            ContentViewReady?.Invoke(Controller, new ViewReadyEventArgs(View, View.Ready));
        }

        /// <summary>
        /// Callback on add product.
        /// </summary>
        /// <param name="product">Product to be added.</param>
        /// <param name="result">Request result</param>
        /// <param name="transactionId">Metrics transaction identifier</param>
        internal void OnJSAddProduct(Product product, ApiCallResult result, string transactionId = null)
        {
            // A metrics lookup happens only when metrics are enabled. Otherwise `mi` stays null,
            // and it also stays null if `MetricsMgr` is null or has nothing for this transaction
            // id.
            MetricsInformation mi = null;
            if (Controller.MetricsEnabled) 
                mi = Controller.MetricsMgr?.GetLastMetricsInformation(transactionId);

            // Subscribers are notified before anything is logged, so a handler that throws stops
            // both log lines below. The second argument is false here, whereas `DragProduct`
            // passes true.
            AddProduct?.Invoke(Controller, new ProductEventArgs(product, false, result, mi));
            // `p` becomes empty when the product is null or its `ToString` returns null. This
            // keeps the formatted debug line free of null placeholders.
            var p = product != null ? product.ToString() : null;
            if (p == null)
                p = string.Empty;
            Controller.Logger.WriteLine(LogStatus.Debug, string.Format("[API EVENT] AddProduct: {0} Result: {1} TransactionId: {2}", p, result, transactionId ?? ""), true);

            // On failure, the code, session id and UUID are logged, using empty strings for a null
            // product. A null `transactionId` is concatenated as nothing.
            if (result == ApiCallResult.Failed)
            {
                var productCode = product != null ? product.Code : string.Empty;
                var sessionId = product != null ? product.SessionId : string.Empty;
                var uuid = product != null ? product.UUID : string.Empty;
                // The prefixes C:, S:, U: and T: label code, session, UUID and transaction in the
                // error line. These are the same labels the replace and selection callbacks use.
                Controller.Logger.WriteLine(LogStatus.Error, "[API EVENT] AddProduct failed! Product=C:" + productCode + " S:" + sessionId + " U:" + uuid + " T:" + transactionId, true);
            }
        }

        /// <summary>
        /// Callback on replace product.
        /// </summary>
        /// <param name="product">Product to be replaced.</param>
        /// <param name="result">Request result</param>
        /// <param name="transactionId">Metrics transaction identifier</param>
        internal void OnJSReplaceProduct(Product product, ApiCallResult result, string transactionId = null)
        {
            // This follows the same metrics rule as `OnJSAddProduct`. Metrics information is
            // looked up only when metrics are enabled, and `MetricsMgr` may be null.
            MetricsInformation mi = null;
            if (Controller.MetricsEnabled)
                mi = Controller.MetricsMgr?.GetLastMetricsInformation(transactionId);

            // The event is raised before logging, with false as the second argument, as in the add
            // callback.
            ReplaceProduct?.Invoke(Controller, new ProductEventArgs(product, false, result, mi));
            var p = product != null ? product.ToString() : null;
            if (p == null)
                p = string.Empty;
            // Unlike the add callback, this debug line leaves out the transaction id. Only the
            // failure line below includes it.
            Controller.Logger.WriteLine(LogStatus.Debug, string.Format("[API EVENT] ReplaceProduct: {0} Result: {1}", p, result), true);

            if (result == ApiCallResult.Failed)
            {
                var productCode = product != null ? product.Code : string.Empty;
                var sessionId = product != null ? product.SessionId : string.Empty;
                var uuid = product != null ? product.UUID : string.Empty;
                // A null product yields empty code, session and UUID fields in this error line.
                Controller.Logger.WriteLine(LogStatus.Error, "[API EVENT] ReplaceProduct failed! Product=C:" + productCode + " S:" + sessionId + " U:" + uuid + " T:" + transactionId, true);
            }
        }

        /// <summary>
        /// Callback on content selection.
        /// </summary>
        /// <param name="product">Selected content.</param>
        /// <param name="result">Request result</param>
        internal void OnJSContentSelection(Product product, ApiCallResult result)
        {
            // Content selection carries no metrics information, so nothing is looked up before the
            // event is raised.
            ContentSelection?.Invoke(Controller, new ContentEventArgs(product, result));
            
            var p = product != null ? product.ToString() : null;
            if (p == null)
                p = string.Empty;
            // A null product is logged as an empty string rather than omitted.
            Controller.Logger.WriteLine(LogStatus.Debug, string.Format("[API EVENT] ContentSelection: {0} Result: {1}", p, result), true);

            if (result == ApiCallResult.Failed)
            {
                var productCode = product != null ? product.Code : string.Empty;
                var sessionId = product != null ? product.SessionId : string.Empty;
                var uuid = product != null ? product.UUID : string.Empty;
                // This error line has no transaction field, because this callback receives no
                // transaction id.
                Controller.Logger.WriteLine(LogStatus.Error, "[API EVENT] ContentSelection failed! Product=C:" + productCode + " S:" + sessionId + " U:" + uuid, true);
            }
        }

        /// <summary>
        /// Callback on SearchCatalog received.
        /// </summary>
        /// <param name="benchmarkId">Benchmark transaction</param>
        /// <param name="type">Search type</param>
        /// <param name="subType">Search subtype</param>
        /// <param name="catalogs">Catalog search result</param>
        /// <param name="result">Request result</param>
        /// <param name="mi">Metrics information</param>
        internal void OnJSSearchCatalogs(uint benchmarkId, SearchProductType type, string subType, IList<CatalogVersion> catalogs, ApiCallResult result, MetricsInformation mi = null)
        {
            // Timing, end
            if (PCS.ConfigAppSettings["EnableBenchmarks"] != null && Convert.ToBoolean(PCS.ConfigAppSettings["EnableBenchmarks"].Value))
            {
                // The elapsed-milliseconds count is turned into a string, and its first seven
                // digits are dropped below. For example, a 14-digit value such as "63850000123456"
                // prints "0123456", so the logged time repeats about every 10,000,000 ms.
                // `EnableBenchmarks` must parse as a boolean, or `Convert.ToBoolean` throws.
                var times = (DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond).ToString();
                Controller.Logger.WriteLine(LogStatus.Benchmark,
                    $"SearchCatalogs|Response|{benchmarkId}|{type}|{subType}|{times.Substring(7, times.Length - 7)}", false);
            }

            // Metrics are closed whether or not the search succeeded. `mi` may be null when the
            // page sent no metrics information.
            Controller.SetMetrics(MetricsAction.End, mi);

            // The catalogs are passed as received, so subscribers may get a null list. The count
            // logged below treats null as zero.
            SearchCatalogsCompleted?.Invoke(Controller, new SearchCatalogEventArgs(benchmarkId, type, subType, catalogs, result));

            var nbCatalogs = catalogs != null ? catalogs.Count : 0;
            Controller.Logger.WriteLine(LogStatus.Debug, $"[API EVENT] SearchCatalogs: {type} {subType} - Number of catalogs: {nbCatalogs} - Result: {result}", true);
            // A failed search gets an extra error line, besides the debug line above, that
            // includes the transaction id.
            if (result == ApiCallResult.Failed)
                Controller.Logger.WriteLine(LogStatus.Error, $"[API EVENT] SearchCatalogs failed! TransactionId={benchmarkId} Type={type} SubType={subType}", true);
        }

        /// <summary>
        /// Callback on SearchProduct received.
        /// </summary>
        /// <param name="transactionId">Benchmark transaction</param>
        /// <param name="type">Search type</param>
        /// <param name="subType">Search subtype</param>
        /// <param name="products">Product search result</param>
        /// <param name="result">Request result</param>
        /// <param name="mi">Metrics information</param>
        internal void OnJSSearchProducts(uint transactionId, SearchProductType type, string subType, IList<Product> products, ApiCallResult result, MetricsInformation mi = null)
        {
            // Timing, end
            if (PCS.ConfigAppSettings["EnableBenchmarks"] != null && Convert.ToBoolean(PCS.ConfigAppSettings["EnableBenchmarks"].Value))
            {
                // This uses the same trimmed-millisecond timestamp as the catalog response, so
                // request and response times can be subtracted within one 10,000,000 ms window.
                var times = (DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond).ToString();
                Controller.Logger.WriteLine(LogStatus.Benchmark,
                    $"SearchProducts|Response|{transactionId}|{type}|{subType}|{times.Substring(7, times.Length - 7)}", false);
            }

            // Metrics end before subscribers are notified, so timing does not include handler
            // work.
            Controller.SetMetrics(MetricsAction.End, mi);

            // The transaction id here is the one the page returns, which lets callers match it to
            // the value `SearchProducts` returned.
            SearchProductsCompleted?.Invoke(Controller, new SearchProductEventArgs(transactionId, type, subType, products, result));

            var nbProducts = products != null ? products.Count : 0;
            // A null products list is logged as zero products.
            Controller.Logger.WriteLine(LogStatus.Debug, $"[API EVENT] SearchProducts: {type} {subType} - Number of products: {nbProducts} - Result: {result}", true);
            if (result == ApiCallResult.Failed)
                Controller.Logger.WriteLine(LogStatus.Error, $"[API EVENT] SearchProducts failed! TransactionId={transactionId} Type={type} SubType={subType}", true);
        }

        #endregion


        #region Public API methods

        /// <summary>
        /// Browse content.
        /// </summary>
        public void BrowseContent()
        {
            // Any exception, including the configuration errors thrown below, is logged as an
            // internal error and rethrown to the caller.
            try
            {
                // Entry point URL of the content browsing UI
                if (PCS.ConfigAppSettings["BaseURL"] == null)
                    throw new ConfigurationErrorsException("Mandatory 'BaseURL' key/value is missing in PCS configuration file.");

                // Both `BaseURL` and `ContentURLParams` are required, because the URL below is
                // built by simple string concatenation of these values.
                if (PCS.ConfigAppSettings["ContentURLParams"] == null)
                    throw new ConfigurationErrorsException("Mandatory 'ContentURLParams' key/value is missing in PCS configuration file.");

                // The debug parameter is appended only when verbose mode is switched on and
                // `DevConsoleDebugURLParam` exists; otherwise an empty string is appended.
                var devConsoleDebugVerbose = "";
                if (PCS.ConfigAppSettings["ActivateDevConsoleDebugVerbose"] != null &&
                    Convert.ToBoolean(PCS.ConfigAppSettings["ActivateDevConsoleDebugVerbose"].Value) &&
                    PCS.ConfigAppSettings["DevConsoleDebugURLParam"] != null)
                    devConsoleDebugVerbose = PCS.ConfigAppSettings["DevConsoleDebugURLParam"].Value;

                // The three configured fragments are joined as raw text. `ContentURLParams` and
                // the debug parameter must therefore carry their own "?" or "&" separators for the
                // result to parse as a URI.
                var browseURL = new UriBuilder(PCS.ConfigAppSettings["BaseURL"].Value + PCS.ConfigAppSettings["ContentURLParams"].Value + devConsoleDebugVerbose);

                // The query already present in the configured URL is parsed first, so the keys set
                // below are added to it or replace any value with the same name.
                var query = HttpUtility.ParseQueryString(browseURL.Query);
                // The culture code is lower-cased, so for example "fr-FR" is sent as "fr-fr".
                query["locale"] = Controller.CultureCode.ToLower();
                query["pcsdesktopversion"] = Controller.DesktopVersion;
                query["posversion"] = Controller.POSVersion.ToString();
                query["postype"] = Controller.POSType.ToString();

                // `companycode` is sent only when the controller has a non-empty company code.
                if (!string.IsNullOrEmpty(Controller.CompanyCode))
                    query["companycode"] = Controller.CompanyCode;

                // When `HideNews` is true, `newsurl` is never added, even if a news feed URL is
                // configured.
                var hideNews = false;
                if (PCS.ConfigAppSettings["HideNews"] != null &&
                    Convert.ToBoolean(PCS.ConfigAppSettings["HideNews"].Value))
                {
                    query["hidenews"] = "true";
                    hideNews = true;
                }

                // The feed URL is path-encoded here, and the query collection encodes the value
                // again when it is serialized below.
                if (!hideNews && PCS.ConfigAppSettings["NewsFeedURL"] != null &&
                    !string.IsNullOrEmpty(PCS.ConfigAppSettings["NewsFeedURL"].Value))
                    query["newsurl"] = HttpUtility.UrlPathEncode(PCS.ConfigAppSettings["NewsFeedURL"].Value);

                // Activate Catalog Tester
                if (PCS.ConfigAppSettings["EnableCatalogTester"] != null &&
                    Convert.ToBoolean(PCS.ConfigAppSettings["EnableCatalogTester"].Value))
                    query["enableCatalogTester"] = "true";

                // Serializing the collection back into the builder produces the final encoded
                // query string.
                browseURL.Query = query.ToString();

                // Load content browser URL
                View.BrowseURL(browseURL.ToString(), true);
                // This flag is set only after the view accepts the URL without throwing.
                // `SearchCatalogs` and `SearchProducts` return 0 until it is true.
                _mContentBrowserURLLoaded = true;

                // The debug line is written only on success. Failures go through the catch block
                // instead.
                Controller.Logger.WriteLine(LogStatus.Debug, "[API] BrowseContent", true);
            }
            catch (Exception ex)
            {
                // Only the message is logged before the exception propagates. The caller still
                // receives the original exception.
                Controller.Logger.WriteLine(LogStatus.InternalError, ex.Message, true);
                throw;
            }
        }

        /// <summary>
        /// Drag product.
        /// </summary>
        /// <param name="dragInfo">Drag information.</param>
        public void DragProduct(string dragInfo)
        {
            // The drag text is parsed by `GetDraggedProduct`, which logs its own error when
            // parsing fails.
            var product = GetDraggedProduct(dragInfo);
            if (product == null)
            {
                // If parsing fails, subscribers still get an `AddProduct` event, with a null
                // product, true as the second argument and a `Failed` result. No metrics are
                // started and no JavaScript is called.
                Controller.Logger.WriteLine(LogStatus.Warning, Resources.DragProductParsingError, false);
                // The inline comment marks this event as the way the solution is forced into a
                // dirty state, even though no product exists.
                AddProduct?.Invoke(Controller, new ProductEventArgs(null, true, ApiCallResult.Failed, null)); // Force to "dirty" solution
                // The early return skips the metrics start and the JavaScript analytics call.
                return;
            }

            // Set TopReferringMetrics
            MetricsInformation mi = null;
            // When metrics are enabled, a new transaction with a fresh GUID and the
            // "AddProduct"/"All" actions is created for each successful drag.
            if (Controller.MetricsEnabled)
                mi = new MetricsInformation("AddProduct", "All", Guid.NewGuid().ToString(), null);

            // `SetMetrics` is called even when metrics are disabled, in which case `mi` is null.
            Controller.SetMetrics(MetricsAction.Start, mi);

            // Subscribers are notified before the `JsPCS` key is checked. A missing key therefore
            // throws after the event has already been raised.
            AddProduct?.Invoke(Controller, new ProductEventArgs(product, true, ApiCallResult.Success, mi));
            // The `JsPCS` value names the JavaScript object whose functions are called below and
            // in the search methods.
            if (PCS.ConfigAppSettings["JsPCS"] == null)
                throw new ConfigurationErrorsException("Mandatory 'JsPCS' key/value is missing in PCS configuration file.");

            // Exceptions from the script call are logged and rethrown. The analytics call follows
            // a successful `AddProduct` event.
            try
            {
                // With no view, only an error is logged and the method returns normally.
                if (View != null)
                {
                    var pcsView = View as PCSContentView;

                    // The product's JSON is URL-encoded before being embedded as a single-quoted
                    // string argument to `publishDragDropAnalytics`.
                    var productEncoded = HttpUtility.UrlEncode(product.ToJSON());
                    var script = PCS.ConfigAppSettings["JsPCS"].Value + ".publishDragDropAnalytics('" + productEncoded + "');";
                    pcsView.CallJavascript(script);

                }
                else
                {
                    // The add event and the metrics start have already happened by this point.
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
        /// Return product item types as text.
        /// </summary>
        /// <returns>JSON structure containing different product item types supported by the component.</returns>
        public string GetProductItemTypes()
        {
            // Unlike the other calls, this method does not check for the `JsPCS` key first. A
            // missing key surfaces as an exception from the lookup, which is logged and rethrown.
            try
            {
                // With no view, the error is logged and execution falls through to return an empty
                // string.
                if (View != null)
                {
                    var script = PCS.ConfigAppSettings["JsPCS"].Value + ".getNativeProductItemTypes();";
                    // The script runs synchronously, so the result is available here rather than
                    // through a callback event.
                    var catalogTypes = View.CallSyncJavascript(script);
                    // A null script result also leads to the empty string returned at the end.
                    if (catalogTypes != null)
                        return catalogTypes.ToString();
                }
                else
                {
                    Controller.Logger.WriteLine(LogStatus.Error, Resources.NoPCSuserCtrl, false);
                }
            }
            catch (Exception ex)
            {
                Controller.Logger.WriteLine(LogStatus.InternalError, ex.Message, true);
                // Exceptions are logged as internal errors and rethrown.
                throw;
            }

            // The empty string is returned when there is no view or when the script returned null.
            return string.Empty;
        }

        /// <summary>
        /// Search catalogs, activating event SearchCatalogsCompleted
        /// </summary>
        /// <param name="request">Search request</param>
        /// <param name="metricsInfo">Metrics information</param>
        /// <returns>Transaction identifier</returns>
        public uint SearchCatalogs(SearchRequest request, MetricsInformation metricsInfo = null)
        {
            // Check arguments
            if (request == null)
                throw new ArgumentNullException(nameof(request));
            // An undefined search type is rejected before any counter or metrics state changes.
            if (request.Type == SearchProductType.Undefined)
                throw new ArgumentException(nameof(request.Type));
            // `SubType` is compared as text with the numeric string of `ProductType.Undefined`,
            // which is the form the public `SearchRequest` constructor produces. A `ByType` search
            // for an undefined product type is therefore rejected.
            if (request.Type == SearchProductType.ByType && request.SubType == Convert.ToUInt32(ProductType.Undefined).ToString())
                throw new ArgumentException(nameof(request.SubType));

            // Check if PCS is ready
            if (PCS.ConfigAppSettings["JsPCS"] == null)
                throw new ConfigurationErrorsException("Mandatory 'JsPCS' key/value is missing in PCS configuration file.");

            // If `BrowseContent` has not loaded the page, only a warning is logged and 0 is
            // returned. Callers can treat 0 as no request sent, since real ids start at 1.
            if (!_mContentBrowserURLLoaded)
            {
                Controller.Logger.WriteLine(LogStatus.Warning, "A SearchCatalogs request has been made on content browsing view without been ready! No call done.", false);
                // No transaction id is used up on this path, because the counter is incremented
                // only below.
                return 0;
            }

            // Timing, start
            var benchmarkId = ++_mSearchTransId;
            // Once the id is taken, any exception is logged and rethrown. The id stays consumed,
            // so the next request gets the following number.
            try
            {
                // With no view, the id is still returned, but no script runs and no completion
                // callback follows from this request.
                if (View != null)
                {
                    // Callback function to be called during asynchronous PCS call
                    Action<string, string> asyncCall = View.JSObj.notifySearchCatalogs;
                    // Only the name of the view's `notifySearchCatalogs` method is used. It is
                    // passed to the page as the callback to invoke on error.
                    var btCallbackOnErrEvt = asyncCall.Method.Name;

                    // Send information with search request
                    var jsonObject = new JObject();
                    // The request type is sent as its integer value. `transactionId` carries the
                    // id returned to the caller.
                    jsonObject["type"] = Convert.ToInt32(request.Type);
                    jsonObject["subType"] = request.SubType;
                    jsonObject["transactionId"] = benchmarkId;
                    // `result` is preset to `Failed` because this object is the information the
                    // page hands back to the callback when the request fails.
                    jsonObject["result"] = (int)ApiCallResult.Failed;

                    if (Controller.MetricsEnabled)
                    {
                        // Metrics start (routed API)
                        var mi = metricsInfo ?? Controller.MetricsMgr?.GetTopReferringMetricsInformation("SearchCatalogs");
                        var tid = mi?.TransactionId;
                        var ma = mi?.MainAction;
                        // Metrics fields are added, and a metrics start recorded, only when both a
                        // transaction id and a main action exist.
                        if (tid != null && ma != null)
                        {
                            var action = "PCSD_SearchCatalogs";
                            jsonObject.Add("transactionIdMetrics", tid);
                            jsonObject.Add("groupId", mi?.GroupId);
                            jsonObject.Add("mainAction", ma);
                            jsonObject.Add("action", action);

                            // The new metrics record keeps the caller's transaction and group ids
                            // but replaces the action with "PCSD_SearchCatalogs".
                            Controller.SetMetrics(MetricsAction.Start, new MetricsInformation(ma, action, tid, mi?.GroupId));
                        }
                    }

                    // Information to be sent to callback function in case of error
                    var btInfo = HttpUtility.UrlEncode(jsonObject.ToString(Newtonsoft.Json.Formatting.None));

                    string script = null;
                    // Only the `ByType` search type is handled. Any other type throws inside the
                    // try block after the id and any metrics start are already taken, so it is
                    // logged and rethrown.
                    if (request.Type == SearchProductType.ByType)
                    {
                        // The catalogs are serialized by hand into a JSON array. For example, two
                        // catalogs A and B give "[A,B]", and a null or empty list gives "[]".
                        var catalogsSerial = new StringBuilder(2000);
                        catalogsSerial.Append("["); // Array brackets
                        if (request.Catalogs != null && request.Catalogs.Count > 0)
                        {
                            for (var i = 0; i < request.Catalogs.Count; i++)
                            {
                                // A comma is added after every element except the last, so the
                                // array has no trailing comma.
                                catalogsSerial.AppendFormat("{0}{1}", request.Catalogs[i].ToJSON(), i < request.Catalogs.Count - 1 ? "," : "");
                            }
                        }
                        catalogsSerial.Append("]"); // Array brackets

                        // The array is URL-encoded so it can be passed as a quoted string
                        // argument.
                        var catalogsEncoded = HttpUtility.UrlEncode(catalogsSerial.ToString());
                        // The call shape is `<JsPCS>.getCatalogsByProductType('callback','info',
                        // type, 'subType', 'catalogs')`. `SubType` is escaped with
                        // `JavaScriptStringEncode` so quotes in it cannot end the string literal
                        // early.
                        script = PCS.ConfigAppSettings["JsPCS"].Value + ".getCatalogsByProductType('" +
                                 btCallbackOnErrEvt + "','" + btInfo + "', " + Convert.ToInt32(request.Type) +
                                 ", '" + HttpUtility.JavaScriptStringEncode(request.SubType) + "', '" + catalogsEncoded + "');";
                    }
                    else
                        throw new ArgumentException($"Catalog searching of {request.Type} is not supported yet!");

                    // Timing, start
                    if (PCS.ConfigAppSettings["EnableBenchmarks"] != null && Convert.ToBoolean(PCS.ConfigAppSettings["EnableBenchmarks"].Value))
                    {
                        // The benchmark header is written only for id 1. Because the counter is
                        // shared, it appears only for whichever search type runs first.
                        if (benchmarkId == 1)
                            Controller.Logger.WriteLine(LogStatus.Benchmark, "SearchCatalogs|TransactionType|TransactionId|Type|SubType|Time(ms)", false);

                        // The same trimmed-millisecond timestamp as in the response callback is
                        // used, so request and response lines can be compared.
                        var times = (DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond).ToString();
                        Controller.Logger.WriteLine(LogStatus.Benchmark,
                            $"SearchCatalogs|Request|{benchmarkId}|{request.Type}|{request.SubType}|{times.Substring(7, times.Length - 7)}", false);
                    }

                    // Search catalogs
                    View.CallJavascript(script);
                }
                else
                {
                    // With no view, the id is still returned after this error line is logged.
                    Controller.Logger.WriteLine(LogStatus.Error, Resources.NoPCSuserCtrl, false);
                }
            }
            catch (Exception ex)
            {
                Controller.Logger.WriteLine(LogStatus.InternalError, ex.Message, true);
                throw;
            }

            // The returned id matches the `transactionId` sent in the request information.
            return benchmarkId;
        }

        /// <summary>
        /// Search product, activating event SearchProductsCompleted. Since v2.0, searching content is implemented here.
        /// </summary>
        /// <param name="request">Search request.</param>
        /// <param name="metricsInfo">Metrics information</param>
        /// <returns>Transaction identifier.</returns>
        /// <exception cref="ArgumentException">Type cannot be none.</exception>
        public uint SearchProducts(SearchRequest request, MetricsInformation metricsInfo = null)
        {
            // Check arguments
            if (request == null)
                throw new ArgumentNullException(nameof(request));
            // `SearchProducts` applies the same validation as `SearchCatalogs`: the type must not
            // be undefined, and `ByType` requires a defined product type.
            if (request.Type == SearchProductType.Undefined)
                throw new ArgumentException(nameof(request.Type));
            if (request.Type == SearchProductType.ByType && request.SubType == Convert.ToUInt32(ProductType.Undefined).ToString())
                throw new ArgumentException(nameof(request.SubType));

            // Check if PCS is ready
            if (PCS.ConfigAppSettings["JsPCS"] == null)
                throw new ConfigurationErrorsException("Mandatory 'JsPCS' key/value is missing in PCS configuration file.");

            // This is the same loaded-page gate as `SearchCatalogs`: a warning is logged and 0 is
            // returned.
            if (!_mContentBrowserURLLoaded)
            {
                Controller.Logger.WriteLine(LogStatus.Warning, "A SearchProducts request has been made on content browsing view without been ready! No call done.", false);
                return 0;
            }

            // Timing, start
            var benchmarkId = ++_mSearchTransId;
            // The id comes from the counter shared with catalog searches. For example, a catalog
            // search followed by a product search returns 1 and then 2.
            try
            {
                if (View != null)
                {
                    // Callback function to be called during asynchronous PCS call
                    Action<string, string> asyncCall = View.JSObj.notifySearchProducts;
                    // The name of the view's `notifySearchProducts` method is sent as the callback
                    // for errors.
                    var btCallbackOnErrEvt = asyncCall.Method.Name;

                    // Send information with search request
                    var jsonObject = new JObject();
                    jsonObject["type"] = Convert.ToInt32(request.Type);
                    jsonObject["subType"] = request.SubType;
                    jsonObject["transactionId"] = benchmarkId;
                    // The `Failed` result is preset for the error callback, as in the catalog
                    // search.
                    jsonObject["result"] = (int)ApiCallResult.Failed;

                    if (Controller.MetricsEnabled)
                    {
                        // Metrics start (routed API)
                        var mi = metricsInfo ?? Controller.MetricsMgr?.GetTopReferringMetricsInformation("SearchProducts");
                        var tid = mi?.TransactionId;
                        var ma = mi?.MainAction;
                        if (tid != null && ma != null)
                        {
                            var action = "PCSD_SearchProducts";
                            jsonObject.Add("transactionIdMetrics", tid);
                            jsonObject.Add("groupId", mi?.GroupId);
                            jsonObject.Add("mainAction", ma);
                            jsonObject.Add("action", action);

                            Controller.SetMetrics(MetricsAction.Start, new MetricsInformation(ma, action, tid, mi?.GroupId));
                        }
                    }

                    // Information to be sent to callback function in case of error
                    var btInfo = HttpUtility.UrlEncode(jsonObject.ToString(Newtonsoft.Json.Formatting.None));

                    string script = null;
                    // As with catalogs, only `ByType` is handled. Other types throw after the id
                    // has been consumed.
                    if (request.Type == SearchProductType.ByType)
                    {
                        var catalogsSerial = new StringBuilder(2000);
                        catalogsSerial.Append("["); // Array brackets
                        if (request.Catalogs != null && request.Catalogs.Count > 0)
                        {
                            for (var i = 0; i < request.Catalogs.Count; i++)
                            {
                                catalogsSerial.AppendFormat("{0}{1}", request.Catalogs[i].ToJSON(), i < request.Catalogs.Count - 1 ? "," : "");
                            }
                        }
                        catalogsSerial.Append("]"); // Array brackets

                        var catalogsEncoded = HttpUtility.UrlEncode(catalogsSerial.ToString());
                        // The script calls `getProductsByType` with the same argument layout as
                        // the catalog search: callback, info, type, escaped subType and encoded
                        // catalogs.
                        script = PCS.ConfigAppSettings["JsPCS"].Value + ".getProductsByType('" +
                                 btCallbackOnErrEvt + "','" + btInfo + "', " + Convert.ToInt32(request.Type) +
                                 ", '" + HttpUtility.JavaScriptStringEncode(request.SubType) + "', '" + catalogsEncoded + "');";
                    }
                    else
                        throw new ArgumentException($"Product searching of {request.Type} is not supported yet!");

                    // Timing, start
                    if (PCS.ConfigAppSettings["EnableBenchmarks"] != null && Convert.ToBoolean(PCS.ConfigAppSettings["EnableBenchmarks"].Value))
                    {
                        // The header line is printed only when this search receives id 1.
                        if (benchmarkId == 1)
                            Controller.Logger.WriteLine(LogStatus.Benchmark, "SearchProducts|TransactionType|TransactionId|Type|SubType|Time(ms)", false);

                        var times = (DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond).ToString();
                        Controller.Logger.WriteLine(LogStatus.Benchmark,
                            $"SearchProducts|Request|{benchmarkId}|{request.Type}|{request.SubType}|{times.Substring(7, times.Length - 7)}", false);
                    }

                    // Search products
                    View.CallJavascript(script);
                }
                else
                {
                    // With no view, only an error is logged, and the id is still returned.
                    Controller.Logger.WriteLine(LogStatus.Error, Resources.NoPCSuserCtrl, false);
                }
            }
            catch (Exception ex)
            {
                Controller.Logger.WriteLine(LogStatus.InternalError, ex.Message, true);
                throw;
            }

            // The id is returned for the caller to match against the id in the
            // `SearchProductsCompleted` event.
            return benchmarkId;
        }

        #endregion
    }
}
