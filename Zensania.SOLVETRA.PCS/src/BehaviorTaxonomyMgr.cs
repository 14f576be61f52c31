using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Web;

namespace Zensania.SOLVETRA.PCS
{
    /// <summary>
    /// Class to manage Behavior Taxonomy:
    ///     - local on-disk cache and get requests.
    ///     - coherence local cache with latest server taxonomy if available; latest Taxonomy expected to lay in PCS-UI browser.
    /// </summary>
    internal static class BehaviorTaxonomyMgr
    {
        internal static bool LoadingTaxonomy { get; set; }

        #region Fields

        /// <summary>
        /// "0" is the version reported to the JS check before any cache has been loaded.
        /// </summary>
        private static string _currentCachedVersion = "0";
        internal static string CurrentCachedVersion { get { return _currentCachedVersion; } }

        // Key/value pairs of the cached taxa
        private static readonly Dictionary<string, string> CurrentCachedTaxaDictionary = new Dictionary<string, string>();
    
        internal static int NumberOfTaxon { get { return CurrentCachedTaxaDictionary.Count; } }
    
        private const string _CacheFileName = "BTCache";
        internal static string CacheFileName { get { return _CacheFileName; } }

        private const string _CacheFileExtension = ".json";
        internal static string CacheFileExtension { get { return _CacheFileExtension; } }

        private static string _mCachePath;
        internal static string CachePath
        {
            get
            {
                // The path is computed once and then kept for the life of the process. It sits
                // under CommonApplicationData, so it is shared by all users on the machine.
                if (_mCachePath == null)
                {
                    string subDir = Path.Combine(PCSController.RelAppPath, PCSController.CacheFolderName);
                    _mCachePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), subDir);
                }
                return _mCachePath;
            }
        }

        private static PCSController Controller { get; set; }
        #endregion Fields

        #region Methods
        /// <summary>
        /// Removes all cache files.
        /// </summary>
        internal static void ClearCachesOnDisk()
        {
            try
            {
                // The wildcard removes the cache for every POS name and version. Exceptions, such
                // as a missing folder or a locked file, are swallowed, so deletion may stop
                // partway.
                foreach (string file in Directory.EnumerateFiles(CachePath, CacheFileName + "*" + CacheFileExtension))
                {
                    File.Delete(file);
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Synchronizes disk cache with latest version of the POS Taxonomy.
        /// </summary>
        internal static bool SynchronizeCache(PCSController pcsController, string posName, string posVersion)
        {
            if (pcsController == null || string.IsNullOrEmpty(posName) || string.IsNullOrEmpty(posVersion)) { return false; }
            try
            {
                Controller = pcsController;
                Controller.Logger.WriteLine(LogStatus.Information, "BehaviorTaxonomyMgr synchronize cache called.", false);
                // This flag is cleared on every return path below, including the exception path.
                LoadingTaxonomy = true;

                // Load latest cache from disk (might be from previous execution or previous call).
                if (CurrentCachedTaxaDictionary.Count == 0)
                {
                    // Loaded from disk only while the dictionary is empty. After the first
                    // success, later calls in the same process reuse the in-memory copy, so
                    // _currentCachedVersion is what gets sent to the version check.
                    LoadCacheFromDisk(posName, posVersion);
                    Controller.Logger.WriteLine(LogStatus.Information, string.Format("BehaviorTaxonomyMgr tries loading cache from disk - nb entries={0}", CurrentCachedTaxaDictionary.Count), false);
                }

                // Determine if a new version is available on the server.
                if (NeedNewVersion())
                {
                    // Retrieve new cache from server and save to disk.
                    string newJsonCache = GetLatestCaching(posName, posVersion) as string;
                    // Both a failed fetch and a non-string result arrive here as null or empty.
                    // The previously loaded dictionary and version stay in use.
                    if (string.IsNullOrEmpty(newJsonCache)) { LoadingTaxonomy = false; return false; }
                    // The new JSON is written first and then parsed back from disk. A file that
                    // fails to parse leaves an empty dictionary, because LoadCacheFromDisk clears
                    // it in its catch, yet the method still returns true.
                    SaveCacheOnDisk(newJsonCache, posName, posVersion);

                    // Reload dictionary from disk.
                    LoadCacheFromDisk(posName, posVersion);
                    Controller.Logger.WriteLine(LogStatus.Information, string.Format("BehaviorTaxonomyMgr saves cache to disk - nb entries={0}.", CurrentCachedTaxaDictionary.Count), false);
                }
                LoadingTaxonomy = false;
            }
            catch (Exception e)
            {
                LoadingTaxonomy = false;
                pcsController.Logger.WriteLine(LogStatus.InternalError, ("SynchronizeCache() error: " + e.Message), true);
                return false;
            }
            return true;
        }

        private static void LoadCacheFromDisk(string posName, string posVersion)
        {
            try
            {
                string fullFilePath = Path.Combine(CachePath, CacheFileName + posName + posVersion + CacheFileExtension);
                // A missing or empty file leaves both the dictionary and the version untouched, so
                // the version stays at "0" on the first run.
                if (!File.Exists(fullFilePath)) { return; }

                string jsonTaxonomy = File.ReadAllText(fullFilePath);
                if (string.IsNullOrEmpty(jsonTaxonomy)) { return; }

                dynamic cacheObjs = Newtonsoft.Json.JsonConvert.DeserializeObject(jsonTaxonomy);
                // The version is assigned before the taxa are parsed. If parsing fails later, the
                // catch puts it back to "0", so the next check fetches the taxonomy again.
                _currentCachedVersion = cacheObjs.TaxonomyVersion;
                CurrentCachedTaxaDictionary.Clear();
                foreach (dynamic item in cacheObjs.Taxa)
                {
                    String key = item.Key?.ToString();
                    String value = item.Value?.ToString();
                    // Add throws on a duplicate or null key. The catch then empties the whole
                    // dictionary rather than keeping a partial load.
                    CurrentCachedTaxaDictionary.Add(key, value);
                }
            }
            catch (Exception e)
            {
                CurrentCachedTaxaDictionary.Clear();
                _currentCachedVersion = "0";
                // Controller is always set by SynchronizeCache before this runs, so the logger is
                // available here.
                Controller.Logger.WriteLine(LogStatus.InternalError, ("LoadCacheFromDisk() error, might have a corrupted cache file: " + e.Message), true);
            }
        }

        private static void SaveCacheOnDisk(string json, string posName, string posVersion)
        {
            if (!String.IsNullOrEmpty(json))
            {
                string fullFilePath = Path.Combine(CachePath, CacheFileName + posName + posVersion + CacheFileExtension);
                // CreateDirectory does nothing if the folder exists. It is needed on the first
                // save, when nothing has created the cache folder yet.
                Directory.CreateDirectory(CachePath);
                File.WriteAllText(fullFilePath, json);
            }
        }

        /// <summary>
        /// Gets latest taxonomy cache from server.
        /// </summary>
        private static object GetLatestCaching(string posName, string posVersion)
        {
            object ret = null;
            JObject request = new JObject { ["request"] = "GetLatestBTCaching" };
            // Metrics fields are sent along and echoed back by the JS side. The End metric is
            // recorded only when all three fields return.
            if (Controller.MetricsEnabled)
            {
                string transId = Guid.NewGuid().ToString();
                string mainAction = "GetBehaviorTaxonomy";
                string action = "PCSD_All";
                request.Add("transactionIdMetrics", transId);
                request.Add("mainAction", mainAction);
                request.Add("action", action);
                Controller.SetMetrics(MetricsAction.Start, new MetricsInformation(mainAction, action, transId), null, null);
            }
            string encTaxParams = HttpUtility.UrlEncode(request.ToString(Formatting.None));

            // Synchronous JS call: the response is handled in place to keep the method's context.
            using (var complete = new ManualResetEventSlim(false))
            {
                // Runs on whatever thread raises the event, while the calling thread blocks in
                // Wait. Every exit but an ignored reply must reach Set in the finally, or the caller
                // waits for the full timeout, which never ends when the timeout is -1.
                PCSEvents.JavascriptJSONStringHandler hCallback = (String jsonTaxon, String _callbackData) =>
                {
                    String callbackAction = null;
                    String transId = null;
                    String mainAction = null;
                    String action = null;
                    bool otherRequest = false;
                    try
                    {
                        dynamic response = Newtonsoft.Json.JsonConvert.DeserializeObject(HttpUtility.UrlDecode(_callbackData));
                        if (response != null)
                        {
                            callbackAction = response.request != null ? response.request.ToString() : null;
                            transId = response.transactionIdMetrics != null ? response.transactionIdMetrics.ToString() : null;
                            mainAction = response.mainAction != null ? response.mainAction.ToString() : null;
                            action = response.action != null ? response.action.ToString() : null;
                        }
                        // The event is shared by every JS string call, so replies carrying another
                        // request name are ignored and the wait goes on for this one.
                        if (callbackAction != "GetLatestBTCaching") { otherRequest = true; return; }
                        ret = jsonTaxon;
                        if (mainAction != null && action != null && transId != null)
                        {
                            Controller.SetMetrics(MetricsAction.End, new MetricsInformation(mainAction, action, transId), null, null);
                        }
                    }
                    catch (Exception e)
                    {
                        Controller.Logger.WriteLine(LogStatus.Error, e.Message, true);
                    }
                    finally
                    {
                        if (!otherRequest)
                        {
                            complete.Set();
                        }
                    }
                };

                PCSController.JavascriptJSONStringCallback += hCallback;
                try
                {
                    // -1 is an infinite wait for ManualResetEventSlim.Wait. Convert.ToInt32 throws
                    // on a non-numeric setting, and that exception reaches SynchronizeCache's
                    // catch.
                    int timeout = -1;
                    if (PCS.ConfigAppSettings["AsyncCallTimeout"] != null)
                    {
                        timeout = Convert.ToInt32(PCS.ConfigAppSettings["AsyncCallTimeout"].Value);
                    }
                    PCSUserControl view = Controller.ContentView;
                    if (view == null || !view.BrowserInitialized)
                    {
                        Debug.WriteLine("ERROR: CONTENT view is not ready(GetLatestCaching())!");
                        view = Controller.SwitchItemView;
                        if (view == null || !view.BrowserInitialized)
                        {
                            Debug.WriteLine("ERROR: SWITCH view is not ready(GetLatestCaching())!");
                            view = Controller.ConfigurationView;
                            if (view == null || !view.BrowserInitialized)
                            {
                                Controller.Logger.WriteLine(LogStatus.Error, "Didn't find an initialized webview prior to JS taxonomy call(2).", true);
                                // The early return still passes through the finally, so the
                                // handler is removed.
                                return null;
                            }
                        }
                    }

                    // Only the method name of the bound delegate is passed, so the JS side must
                    // call back a .NET method with that exact name.
                    Action<String, String> dlgAction = view.JSObj.notifyForJSJSONStringCall;
                    String callback = dlgAction.Method.Name;
                    // posName and posVersion are JS-escaped because they are placed inside
                    // single-quoted literals. The request is URL-encoded, and the handler decodes
                    // it again from _callbackData.
                    String jsCommand = string.Format("{0}.getPOSBehaviorTaxonomyAsync('{1}','{2}','{3}','{4}');", PCS.ConfigAppSettings["JsPCS"].Value, callback, encTaxParams, HttpUtility.JavaScriptStringEncode(posName), HttpUtility.JavaScriptStringEncode(posVersion));

                    // Asynchronously calls JS code to get taxonomy
                    view.CallJavascript(jsCommand);

                    // Let's sync and wait for response
                    if (!complete.Wait(timeout))
                        throw new TimeoutException(string.Format("Failure to get JS behavior taxonomy under specified timeout ({0} msec).", timeout));
                }
                finally
                {
                    // Always unsubscribe, even on timeout or early return. Otherwise the handler
                    // stays on the static event and would call Set on a disposed event.
                    PCSController.JavascriptJSONStringCallback -= hCallback;
                }
            }
            return ret;
        }
        #endregion Methods

        #region JS methods
        /// <summary>
        /// Asks the PCS-UI browser whether the cached taxonomy version is outdated.
        ///     - a failed or unreadable answer is logged and a new version is assumed to be needed.
        /// </summary>
        private static bool NeedNewVersion()
        {
            if (PCS.ConfigAppSettings["JsPCS"] == null)
            {
                throw new ConfigurationErrorsException("Mandatory 'JsPCS' key/value is missing in PCS configuration file.");
            }

            bool isNeeded = true;
            JObject request = new JObject { ["request"] = "NeedBTNewVersion" };
            if (Controller.MetricsEnabled)
            {
                string transId = Guid.NewGuid().ToString();
                string mainAction = "IsBehaviorTaxonomyCurrentVersion";
                string action = "PCSD_All";
                request.Add("transactionIdMetrics", transId);
                request.Add("mainAction", mainAction);
                request.Add("action", action);
                Controller.SetMetrics(MetricsAction.Start, new MetricsInformation(mainAction, action, transId), null, null);
            }
            string encodedRequest = HttpUtility.UrlEncode(request.ToString(Formatting.None));

            // Synchronous JS call: the response is handled in place to keep the method's context.
            using (var complete = new ManualResetEventSlim(false))
            {
                // Unlike the handler in GetLatestCaching, Set follows the try/catch rather than
                // sitting in a finally. A reply that threw while parsing ends the wait, and
                // isNeeded keeps its default of true.
                PCSEvents.JavascriptJSONStringHandler hCallback = (String value, String _callbackData) =>
                {
                    String callbackAction = null;
                    String responseTransId = null;
                    String mainAction = null;
                    String action = null;
                    try
                    {
                        dynamic response = Newtonsoft.Json.JsonConvert.DeserializeObject(HttpUtility.UrlDecode(_callbackData));
                        if (response != null)
                        {
                            callbackAction = response.request != null ? response.request.ToString() : null;
                            responseTransId = response.transactionIdMetrics != null ? response.transactionIdMetrics.ToString() : null;
                            mainAction = response.mainAction != null ? response.mainAction.ToString() : null;
                            action = response.action != null ? response.action.ToString() : null;
                        }

                        // A reply that belongs to another request returns before Set, so the wait
                        // goes on for this one.
                        if (callbackAction != "NeedBTNewVersion") { return; }

                        bool res = false;
                        // Anything other than a parsable "true"/"false" counts as outdated. For
                        // example, "true" means the cache is current, so isNeeded is false, while
                        // "" or "yes" means a new version is needed.
                        if (!Boolean.TryParse(value, out res))
                        {
                            isNeeded = true;
                            string text = string.Format("PCS - BehaviorTaxonomy: call isBehaviorTaxonomyCurrentVersionAsync({0}) returned nothing or failed!", _currentCachedVersion);
                            Controller.Logger.WriteLine(LogStatus.Error, text, true);
                        }
                        else
                        {
                            isNeeded = !res;
                            if (mainAction != null && action != null && responseTransId != null)
                            {
                                Controller.SetMetrics(MetricsAction.End, new MetricsInformation(mainAction, action, responseTransId), null, null);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Controller.Logger.WriteLine(LogStatus.Error, e.Message, true);
                    }
                    complete.Set();
                };
                PCSController.JavascriptJSONStringCallback += hCallback;
                try
                {
                    int timeout = -1;
                    if (PCS.ConfigAppSettings["AsyncCallTimeout"] != null)
                    {
                        timeout = Convert.ToInt32(PCS.ConfigAppSettings["AsyncCallTimeout"].Value);
                    }
                    PCSUserControl view = Controller.ContentView;
                    if (view == null || !view.BrowserInitialized)
                    {
                        Debug.WriteLine("ERROR: CONTENT view is not ready(NeedNewVersion())!");
                        view = Controller.SwitchItemView;
                        if (view == null || !view.BrowserInitialized)
                        {
                            Debug.WriteLine("ERROR: SWITCH view is not ready(NeedNewVersion())!");
                            view = Controller.ConfigurationView;
                            if (view == null || !view.BrowserInitialized)
                            {
                                Controller.Logger.WriteLine(LogStatus.Error, "Didn't find an initialized webview prior to JS taxonomy call(1).", true);
                                // Without a usable browser, true is returned. SynchronizeCache
                                // then calls GetLatestCaching, which also finds no view and
                                // returns null, so the sync fails with the cache left as it was.
                                return isNeeded;
                            }
                        }
                    }

                    Action<String, String> dlgAction = view.JSObj.notifyForJSJSONStringCall;
                    String callback = dlgAction.Method.Name;
                    String jsCommand = PCS.ConfigAppSettings["JsPCS"].Value + ".isBehaviorTaxonomyCurrentVersionAsync('" + callback + "','" + encodedRequest + "','" + HttpUtility.JavaScriptStringEncode(_currentCachedVersion) + "');";

                    // Asynchronously calls JS code to check the taxonomy version
                    view.CallJavascript(jsCommand);

                    // Let's sync and wait for response
                    if (!complete.Wait(timeout))
                        throw new TimeoutException(string.Format("Failure to get JS new behavior taxonomy version under specified timeout ({0} msec).", timeout));
                }
                finally
                {
                    PCSController.JavascriptJSONStringCallback -= hCallback;
                }
            }
            return isNeeded;
        }
        #endregion

        /// <summary>
        /// Gets the value for a taxon code from the cached POS taxonomy.
        /// </summary>
        internal static string GetPOSBlob(string taxonCode)
        {
            // if match is found in our local Taxa cache, return the value
            if (CurrentCachedTaxaDictionary.ContainsKey(taxonCode))
            {
                return CurrentCachedTaxaDictionary[taxonCode];
            }
            else
            {
                //  if Controller was ever initialized
                if (Controller != null)
                {
                    string msg = string.Format("PCS - BehaviorTaxonomy: Can't find requested Taxon Code[{0}] in Taxa cache!", taxonCode);
                    Controller.Logger.WriteLine(LogStatus.Error, msg, true);
                }
            }
            return string.Empty;
        }
    }
}
