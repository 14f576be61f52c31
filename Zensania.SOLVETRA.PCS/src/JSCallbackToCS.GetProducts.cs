/*
 * Handles a product-search callback from the page's JavaScript: callbackData carries transaction,
 * metrics, result and type fields, while jsonArrProd carries the products themselves. Both are
 * parsed in a guarded block, and the finally block then forwards whatever was obtained to the
 * browse content manager, so a parse failure still reaches it as a failed result with default
 * values. Metrics information is attached only when metrics are enabled and the main action,
 * action and metrics transaction id are all present.
 */
using CefSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using System.Windows.Forms;

namespace Zensania.SOLVETRA.PCS
{
    internal partial class JSCallbackToCS
    {
        #region Interface with JS
        #region notifyGetProducts

        public void notifyGetProducts(string callbackName, string metricGroupId, string metricLocation, string callbackData, string jsonArrProd)
        {

            // Info to be returned : Metrics Info
            String transactionId = "0";
            String metricsTransactionId = null;
            String metricsGroupId = null;
            String metricsMainAction = null;
            String metricsAction = null;
            MetricsInformation metricsInfo = null;

            // Info to be returned : Search Products result
            ApiCallResult apiResult = ApiCallResult.Failed;
            SearchProductType actionType = SearchProductType.Undefined;
            String subType = "";
            IList<Product> apiProdResults = null;

            // ---------------------
            // Deserialize JSON input
            // ---------------------
            try
            {
                dynamic json = JsonConvert.DeserializeObject<object>(callbackData);

                if (json != null)
                {
                    // A missing transactionId keeps the "0" default, which later converts to
                    // transaction 0.
                    transactionId = (json.transactionId != null) ? json.transactionId.ToString() : transactionId;
                    metricsTransactionId = (json.transactionIdMetrics != null) ? json.transactionIdMetrics.ToString() : null;
                    metricsGroupId = (json.groupId != null) ? json.groupId.ToString() : null;
                    metricsMainAction = (json.mainAction != null) ? json.mainAction.ToString() : null;
                    metricsAction = (json.action != null) ? json.action.ToString() : null;

                    // Result and Action Type
                    apiResult = (ApiCallResult)Convert.ToInt32((json.result ?? "1").ToString());
                    // type and subType have no fallback, so a missing field throws here: the catch
                    // marks the call failed, actionType stays Undefined and apiProdResults stays
                    // null because the product list is never built.
                    actionType = (SearchProductType)Convert.ToUInt32(json.type.ToString());
                    subType = json.subType.ToString();
                }

                // Products search results
                apiProdResults = ProductMgr.CreateProductsList(jsonArrProd);

                // A null list is only logged; it is still forwarded with whatever result the JSON
                // reported.
                if (apiProdResults == null)
                {
                    _mPCSCtrl.Logger.WriteLine(LogStatus.Error, "Cannot create PCS products list from JSCallbackToCS.notifySearchProducts!", true);
                }
            }
            catch (Exception ex)
            {
                // Overrides any result already read from the JSON, so the manager sees Failed even
                // if the page reported otherwise.
                apiResult = ApiCallResult.Failed;
                _mPCSCtrl.Logger.WriteLine(LogStatus.InternalError, "notifyGetProductsByType execution failed : " + ex.Message, true);
            }
            finally
            {
                // ---------------------
                // Call Browse Content Mgr
                // ---------------------
                try
                {
                    // Create Metrics info
                    if (metricsMainAction != null && metricsAction != null && metricsTransactionId != null)
                    {
                        metricsInfo = (_mPCSCtrl.MetricsEnabled) ? new MetricsInformation(metricsMainAction, metricsAction, metricsTransactionId, metricsGroupId) : null;
                    }

                    // transactionId is converted only here; a non-numeric value throws before the
                    // manager is called and ends up in the catch below.
                    _mPCSCtrl.BrowseContentManager.OnJSSearchProducts(Convert.ToUInt32(transactionId), actionType, subType,
                                                                      apiProdResults,
                                                                      apiResult, metricsInfo);
                }
                catch (Exception ex)
                {
                    _mPCSCtrl.Logger.WriteLine(LogStatus.InternalError, "Error notifying browse content manager (notifySearchProducts) - " + ex.Message, true);
                }
            }
        }

        #endregion
        #endregion
    }
}
