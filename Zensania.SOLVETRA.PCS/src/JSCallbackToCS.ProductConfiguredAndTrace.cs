/*
 * Handles callback data passed in as strings: notifyProductConfigured parses a JSON result and a
 * product array, and error, info, warning and debug write a trace text to the controller's logger
 * at a matching level. notifyProductConfigured fills its locals step by step and, in its finally
 * block, hands whatever it has to the configuration manager, so a failed parse still reaches the
 * manager as a null list and a Failed result. Each logging method retries once on the same logger
 * at InternalError if the first write throws.
 */
using CefSharp;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Zensania.SOLVETRA.PCS
{
    internal partial class JSCallbackToCS
    {
        #region JSCallToCSharpMethods

        /// <summary>
        /// changeType is cast to ConfigurationChangeType without a range check, and callbackData
        /// may carry the fields result and transactionIdMetrics.
        /// </summary>
        private void notifyProductConfigured(string callbackData, string jsonArrProd, string documentState, int changeType, 
            string undoTransactionId, string documentId)
        {
            // If callbackData deserializes to null, this Failed value and the null metrics id are
            // what the manager receives.
            ApiCallResult callResult = ApiCallResult.Failed;
            string transactionIdMetrics = null;
            // Stays null when parsing throws or when CreateProductsList returns null, and the
            // manager is still called with it.
            IList<Product> prodList = null;

            try
            {
                dynamic jsonObj = JsonConvert.DeserializeObject(callbackData);

                // If the JSON conversion was successful, the following values are set (otherwise the defaults are used):

                if (jsonObj != null)
                {
                    // A missing "result" becomes the string "1" before Convert.ToInt32, so the call
                    // result comes from the payload and not from the Failed initial value.
                    callResult = (ApiCallResult)Convert.ToInt32((jsonObj.result ?? "1").ToString());
                    transactionIdMetrics = jsonObj.transactionIdMetrics;
                }

                // Process the product list

                prodList = ProductMgr.CreateProductsList(jsonArrProd);

                // A null list is only logged here; callResult keeps the value read from the
                // payload.
                if (prodList == null)
                {
                    _mPCSCtrl.Logger.WriteLine(LogStatus.Error, "Cannot create PCS products list from JSCallbackToCS.notifyProductConfigured!", true);
                }
            }
            catch (System.Exception ex)
            {
                // Overrides a result already read, e.g. result 0 parsed and then
                // CreateProductsList throws, so the manager sees Failed.
                callResult = ApiCallResult.Failed;
                _mPCSCtrl.Logger.WriteLine(LogStatus.InternalError, "notifyProductConfigured execution failed : " + ex.Message, true);
            }
            finally
            {
                // The ConfigurationManager should be notified always, even if the call failed

                try
                {
                    // Reached on both the success and the exception path; its own exceptions are
                    // caught so they end here.
                    _mPCSCtrl.ConfigurationManager.OnJSProductConfigured(prodList, documentState, (ConfigurationChangeType)changeType,
                        undoTransactionId, documentId, callResult, transactionIdMetrics);
                }
                catch (System.Exception ex)
                {
                    _mPCSCtrl.Logger.WriteLine(LogStatus.InternalError, "Error notifying configuration manager - " + ex.Message, true);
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
                // Logs the whole exception text, not only its message; a second failure of the
                // logger here is not caught.
                _mPCSCtrl.Logger.WriteLine(LogStatus.InternalError, "JSCallbackToCS.error execution failed : " + exc);
            }
        }

        public void info(string trace)
        {
            try
            {
                _mPCSCtrl.Logger.WriteLine(LogStatus.Information, trace);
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
                // Debug messages from the script go to the log like the other levels; the log
                // itself drops Debug lines.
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
