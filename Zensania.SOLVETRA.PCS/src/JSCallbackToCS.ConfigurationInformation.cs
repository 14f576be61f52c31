/*
 * Turns a configuration-information callback from the browser's JavaScript into a typed call on
 * the configuration manager. The optional product JSON is rebuilt into a Product, and the callback
 * JSON is read dynamically for the transaction IDs, group, actions, information type and result
 * code. Whatever was parsed before any failure is forwarded from the finally block, so the manager
 * is still called when parsing throws, with Failed and Undefined as fallbacks.
 */
using CefSharp;
using CefSharp.WinForms;
using Newtonsoft.Json;
using System;
using System.Linq;

namespace Zensania.SOLVETRA.PCS
{
    internal partial class JSCallbackToCS
    {
        /// <summary>
		/// Handles the configuration information sent back by JavaScript in browser and forwards it to the configuration manager.
		/// </summary>
		/// <param name="docUID">the id of the wrapper. If "", means no product in docUID.</param>
		/// <param name="jsonProd">product json string, may be empty.</param>
		/// <param name="callbackData">callback data in JSON format.</param>
		/// <param name="jsonLstInfo">PCS status list passed on to the configuration manager.</param>
        private void ProcessConfigurationInformation(string docUID, string jsonProd, string callbackData, string jsonLstInfo)
        {
            // These defaults are what the manager receives when the callback data is null or
            // parsing throws before the fields are read.
            ApiCallResult callResult = ApiCallResult.Failed;
            ConfigurationInformationType informationType = ConfigurationInformationType.Undefined;
            Product prod = null;
            String transactionId = null;
            String transactionIdMetrics = null;
            String groupId = null;
            String mainAction = null;
            String action = null;
            MetricsInformation metricsInfo = null;

            try
            {
                if (!string.IsNullOrEmpty(jsonProd))
                {
                    // A product that fails to build is only logged, and the null product is still
                    // forwarded.
                    prod = ProductMgr.CreateProduct(jsonProd, false);
                    if (prod == null)
                        _mPCSCtrl.Logger.WriteLine(LogStatus.Error, "Cannot create PCS product from JSCallbackToCS.notifyConfigurationInformation!");
                }

                dynamic cbObject = JsonConvert.DeserializeObject<object>(callbackData);
                if (cbObject != null)
                {
                    // transactionId is read without a null check, so if it is missing the ToString
                    // call throws and the catch sets Failed.
                    transactionId = cbObject.transactionId.ToString();
                    transactionIdMetrics = cbObject.transactionIdMetrics != null ? cbObject.transactionIdMetrics.ToString() : null;
                    groupId = cbObject.groupId != null ? cbObject.groupId.ToString() : null;
                    mainAction = cbObject.mainAction != null ? cbObject.mainAction.ToString() : null;
                    action = cbObject.action != null ? cbObject.action.ToString() : null;
                    informationType = (ConfigurationInformationType)Convert.ToInt32(cbObject.type.ToString());
                    // A missing result counts as "1", so {"transactionId":"7","type":"2"} yields
                    // ApiCallResult 1 for transaction 7.
                    dynamic commandResult = cbObject.result ?? "1";
                    callResult = (ApiCallResult)Convert.ToInt32(commandResult.ToString());
                }
                else { _mPCSCtrl.Logger.WriteLine(LogStatus.Error, $"The synchronization unique ID cannot be retrieved from callback data!"); }
            }
            catch (Exception ex)
            {
                // Fields already read before the exception stay set and are still forwarded.
                callResult = ApiCallResult.Failed;
                _mPCSCtrl.Logger.WriteLine(LogStatus.InternalError, $"notifyConfigurationInformation execution failed : {ex.Message}");
            }
            finally
            {
                try
                {
                    // A MetricsInformation is built only when metrics are enabled and mainAction,
                    // action and transactionIdMetrics are all present.
                    if (mainAction != null && action != null && transactionIdMetrics != null)
                        metricsInfo = _mPCSCtrl.MetricsEnabled ? new MetricsInformation(mainAction, action, transactionIdMetrics, groupId) : null;
                    // A missing transactionId is sent as 0, while a non-numeric one throws here
                    // and is logged below.
                    _mPCSCtrl.ConfigurationManager.OnJSConfigurationInformation(transactionId != null ? Convert.ToUInt32(transactionId) : 0, informationType, docUID, prod, jsonLstInfo, callResult, metricsInfo);
                }
                catch (Exception ex)
                {
                    _mPCSCtrl.Logger.WriteLine(LogStatus.InternalError, $"Error notifying configuration manager - { ex.Message}");
                }

            }
        }
    }
}
