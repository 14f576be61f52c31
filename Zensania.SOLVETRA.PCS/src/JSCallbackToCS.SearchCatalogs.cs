/*
 * Handles a JS callback that reports catalog search results. It reads transaction, metrics and
 * search details from the callback JSON and builds the catalog list from a second JSON array. It
 * then hands everything to the browse content manager from a finally block, so the manager is
 * still called, with default values, when parsing fails.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using Zensania.SOLVETRA.PCS;

namespace Zensania.SOLVETRA.PCS
{
    /// <summary>
    /// Receives calls from JS code to C# (the PCS host)
    /// </summary>
    internal partial class JSCallbackToCS
    {
        #region notifySearchCatalogs
        internal void NotifySearchCatalogs(string callbackData, string jsonArrCatalog)
        {
            // The default "0" becomes transaction id 0 at the notification below when callbackData
            // lacks the field or fails to parse.
            string transactionId = "0";
            string transactionIdMetrics = null;
            string groupId = null;
            string mainAction = null;
            string action = null;
            MetricsInformation metricsInformation = null;
            // Starts as Failed, and only a successfully parsed result field changes it.
            ApiCallResult searchCatalogsResult = ApiCallResult.Failed;
            SearchProductType searchProductType = SearchProductType.Undefined;
            string subType = "";
            IList<CatalogVersion> catalogs = null;

            try
            {
                dynamic objMetricsData = JsonConvert.DeserializeObject<object>(callbackData);

                if (objMetricsData != null)
                {
                    transactionId = (objMetricsData.transactionId != null) ? objMetricsData.transactionId.ToString() : "0";
                    transactionIdMetrics = (objMetricsData.transactionIdMetrics != null) ? objMetricsData.transactionIdMetrics.ToString() : null;
                    groupId = (objMetricsData.groupId != null) ? objMetricsData.groupId.ToString() : null;
                    mainAction = (objMetricsData.mainAction != null) ? objMetricsData.mainAction.ToString() : null;
                    action = (objMetricsData.action != null) ? objMetricsData.action.ToString() : null;
                    // A missing result is read as "1" before the cast, while a present value such
                    // as 0 is cast directly as (ApiCallResult)0.
                    searchCatalogsResult = (ApiCallResult) Convert.ToInt32((objMetricsData.result ?? "1").ToString());
                    // type and subType have no null guard, so if either is absent the dynamic call
                    // throws. The catch below then handles it, and fields already read keep their
                    // values.
                    searchProductType = (SearchProductType) Convert.ToUInt32(objMetricsData.type.ToString());
                    subType = objMetricsData.subType.ToString();
                }

                // A null list is only logged, and that null is still passed to the manager.
                catalogs = ProductMgr.CreateCatalogsList(jsonArrCatalog);

                if (catalogs == null)
                {
                    _mPCSCtrl.Logger.WriteLine(LogStatus.Error, "Cannot create PCS catalogs list from JSCallbackToCS.notifySearchCatalogs!", true);
                }
            }
            catch (Exception ex)
            {
                // Overrides any result already parsed, so partially read data is reported as
                // failed.
                searchCatalogsResult = ApiCallResult.Failed;
                _mPCSCtrl.Logger.WriteLine(LogStatus.InternalError, "notifySearchCatalogs execution failed : " + ex.Message, true);
            }
            finally
            {
                try
                {
                    // Metrics are attached only when all three fields were read and metrics are
                    // enabled. groupId may stay null.
                    if (mainAction != null && action != null && transactionIdMetrics != null)
                        metricsInformation = (_mPCSCtrl.MetricsEnabled)
                            ? new MetricsInformation(mainAction, action, transactionIdMetrics, groupId)
                            : null;

                    // A non-numeric transactionId makes Convert.ToUInt32 throw, and the manager is
                    // then not notified.
                    _mPCSCtrl.BrowseContentManager.OnJSSearchCatalogs(Convert.ToUInt32(transactionId), searchProductType, subType, catalogs, searchCatalogsResult, metricsInformation);
                }
                catch (Exception ex)
                {
                    _mPCSCtrl.Logger.WriteLine(LogStatus.InternalError, "Error notifying browse content manager (notifySearchCatalogs) - " + ex.Message, true);
                }
            }
        }
        #endregion
    }
}
