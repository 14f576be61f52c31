using CefSharp;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Zensania.SOLVETRA.PCS
{
    internal partial class JSCallbackToCS
    {
        #region JSCallToCSharpMethods

        public void notifyProductConfigured(string callbackData, string jsonArrProd, string documentState, int changeType, 
            string undoTransactionId, string documentId)
        {
            // These start at their failure defaults so that the finally block always has values to
            // pass on, even if deserialization throws before any is assigned.
            ApiCallResult callResult = ApiCallResult.Failed;
            string productConstraintMetricID = null;
            IList<Product> prodList = null;

            try
            {
                dynamic jsonObj = JsonConvert.DeserializeObject(callbackData);

                // If the JSON conversion was successful, the following values are set (otherwise the defaults are used):

                if (jsonObj != null)
                {
                    // Same default as in notifyProductLoaded: a missing "result" becomes the
                    // string "1" before Convert.ToInt32, so the call result comes from the payload
                    // and not from the Failed initial value.
                    callResult = (ApiCallResult)Convert.ToInt32((jsonObj.result ?? 1.ToString()).ToString());
                    productConstraintMetricID = jsonObj.transactionIdMetrics ?? null;
                }

                // Process the product list

                prodList = ProductMgr.CreateProductsList(jsonArrProd);

                // A null list is logged but still passed on to the configuration manager in the
                // finally block.
                if (prodList == null)
                {
                    _mPCSCtrl.Logger.WriteLine(LogStatus.Error, "Cannot create PCS products list from JSCallbackToCS.notifyProductConfigured!", true);
                }
            }
            catch (System.Exception ex)
            {
                callResult = ApiCallResult.Failed;
                // Only the message is logged, not the stack trace, so the cause of a failure
                // within the try block has to be read from this text alone.
                _mPCSCtrl.Logger.WriteLine(LogStatus.InternalError, "notifyProductConfigured execution failed : " + ex.Message, true);
            }
            finally
            {
                // The ConfigurationManager should be notified always, even if the call failed

                try
                {
                    // Runs on every path, so prodList may be null here and callResult is Failed
                    // whenever an exception was caught; changeType is cast without a range check.
                    _mPCSCtrl.ConfigurationManager.OnJSProductConfigured(prodList, documentState, (ConfigurationChangeType)changeType,
                        undoTransactionId, documentId, callResult, productConstraintMetricID);
                }
                catch (System.Exception ex)
                {
                    _mPCSCtrl.Logger.WriteLine(LogStatus.InternalError, "Error notifying configuration manager - " + ex.Message, true);
                }
            }
        }

        public void notifyProductLoaded(string callbackData, string jsonProd, string docUID, string jsonLstInfo)
        {
            ApiCallResult callResult = ApiCallResult.Failed;
            string productConstraintMetricID = null;
            string loadedUniqueID = null;

            try
            {
                dynamic jsonObj = JsonConvert.DeserializeObject(callbackData);

                // If the JSON conversion was successful, the following values are set (otherwise the defaults are used):
                if (jsonObj != null)
                {
                    // When "result" is missing the string "1" is parsed, so the status defaults to
                    // the value 1 cast to ApiCallResult, not to Failed; a non-numeric value throws
                    // and the catch resets it to Failed.
                    callResult = (ApiCallResult)Convert.ToInt32(jsonObj?["result"] ?? 1.ToString());

                    productConstraintMetricID = jsonObj?["transactionIdMetrics"] ?? null;
                    loadedUniqueID = jsonObj?["loadedUniqueId"] ?? null;
                }

                // Process the loaded product

                bool processResult = _mPCSCtrl.ProductLibraryManager.ProcessJSProdLoaded(jsonProd, docUID, jsonLstInfo);

                // A failed processing step is logged only; callResult keeps the value read from
                // callbackData.
                if (processResult == false)
                {
                    _mPCSCtrl.Logger.WriteLine(LogStatus.Error, "Cannot process JSCallbackToCS.notifyProductLoaded!", true);
                }
            }
            catch (System.Exception ex)
            {
                callResult = ApiCallResult.Failed;

                _mPCSCtrl.Logger.WriteLine(LogStatus.InternalError, "notifyProductLoaded execution failed : " + ex.Message, true);
            }
            finally
            {
                // The ConfigurationManager should be notified always, even if the call failed

                try
                {
                    // Runs on every path with the raw input strings, so it must accept a Failed
                    // result and null metric or unique IDs.
                    _mPCSCtrl.ProductLibraryManager.OnProdLoadedToConfig(callResult, jsonProd, docUID, jsonLstInfo,
                        productConstraintMetricID, loadedUniqueID);
                }
                catch (System.Exception ex)
                {
                    _mPCSCtrl.Logger.WriteLine(LogStatus.InternalError, "Error notifying configuration manager's item loaded method - " + ex.Message, true);
                }
            }
        }
        #endregion

        #region CommonFoundation

        public void error(string trace)
        {
            try
            {
                _mPCSCtrl.Logger.WriteLine(LogStatus.Error, trace);
            }
            catch (Exception exc)
            {
                // Logs through the same logger that just failed, so if that logger keeps throwing,
                // this call's exception reaches the script caller.
                _mPCSCtrl.Logger.WriteLine(LogStatus.InternalError, "JSCallbackToCS.error execution failed : " + exc);
            }
        }

        public void info(string trace)
        {
            try
            {
                _mPCSCtrl.Logger.WriteLine(LogStatus.Info, trace);
            }
            catch (Exception exc)
            {
                _mPCSCtrl.Logger.WriteLine(LogStatus.InternalError, "JSCallbackToCS.info execution failed : " + exc);
            }
        }

        public void warning(string trace)
        {
            try
            {
                _mPCSCtrl.Logger.WriteLine(LogStatus.Warning, trace);
            }
            catch (Exception exc)
            {
                _mPCSCtrl.Logger.WriteLine(LogStatus.InternalError, "JSCallbackToCS.warning execution failed : " + exc);
            }
        }

        public void debug(string trace)
        {
            try
            {
                // Debug messages from the script are dropped unless the control's Debug flag is
                // set; the other levels always log.
                if (_mPCSCtrl.Debug)
                    _mPCSCtrl.Logger.WriteLine(LogStatus.Debug, trace);
            }
            catch (Exception exc)
            {
                _mPCSCtrl.Logger.WriteLine(LogStatus.InternalError, "JSCallbackToCS.debug execution failed : " + exc);
            }
        }
        #endregion
    }
}
