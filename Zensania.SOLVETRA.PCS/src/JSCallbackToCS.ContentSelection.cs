using CefSharp;
using Newtonsoft.Json;
using System;
using System.Windows.Forms;

namespace Zensania.SOLVETRA.PCS
{
    /// <summary>
    /// A CallBack class for PCS
    /// <para>
    /// This class handles call backs which is triggered from <em>WebBrowser</em>'s JavaScript function.
    /// </para>
    /// <para>Firstly, it creates an instance of <see cref="Product"/> which represents the PCS API context data that triggered this call back.</para>
    /// <para>Secondly, it alters the latent state of the <see cref="PCSController"/> to indicate the update.</para>
    /// <para>Finally, it calls to it's respective function within <see cref="PCSController"/> to ensure the change.</para>
    /// </summary>
    internal partial class JSCallbackToCS
    {
        /// <summary>
        /// A function that will be called upon client code triggered the <c>notifyContentSelection</c> function.
        /// </summary>
        /// <param name="callbackData"></param>
        /// <param name="jsonObj"></param>
        private void NotifyContentSelection(string callbackData, string jsonObj)
        {
            // Starts as Failed so that any exception before the code is read still reports failure
            // to the content manager.
            ApiCallResult result = ApiCallResult.Failed;
            Product prod = null;

            try
            {
                dynamic jsonProd = JsonConvert.DeserializeObject(callbackData);
                if (jsonProd != null)
                {
                    // A missing "result" falls back to the string "1", so the code reads as 1
                    // whenever the page sends no result. A non-numeric value throws in
                    // Convert.ToInt32 and lands in the catch block as Failed.
                    dynamic resultValue = jsonProd.result ?? "1";
                    result = (ApiCallResult)Convert.ToInt32(resultValue.ToString());
                }

                // The product is built even when callbackData is null or has no result, so a valid
                // product can travel with a default code.
                prod = ProductMgr.CreateProduct(jsonObj, false);
                if (prod == null)
                {
                    // A null product is logged but not treated as an exception; the manager is
                    // still notified with a null product and the parsed code.
                    _mPCSCtrl.Logger.WriteLine(LogStatus.Error, "Cannot create PCS product from JSCallbackToCS.notifyContentSelection!", true);
                }
            }
            catch (Exception ex)
            {
                result = ApiCallResult.Failed;
                _mPCSCtrl.Logger.WriteLine(LogStatus.InternalError, "notifyContentSelection execution failed : " + ex.Message, true);
            }
            finally
            {
                // The manager call sits in finally so the page's selection is always reported,
                // including after a parse or product failure. Its own exception is caught so that
                // it cannot escape back into the browser callback.
                try
                {
                    _mPCSCtrl.BrowseContentManager.OnJSContentSelection(prod, result);
                }
                catch (Exception ex)
                {
                    _mPCSCtrl.Logger.WriteLine(LogStatus.InternalError, "Error notifying browse content manager - " + ex.Message, true);
                }
            }
        }

        /// <summary>
        /// A function that will be called upon client code triggered the <c>notifyForAddProduct</c> function.
        /// </summary>
        /// <param name="callbackData"></param>
        /// <param name="jsonObj"></param>
        private void NotifyForAddProduct(string callbackData, string jsonObj)
        {
            // The same pattern as notifyContentSelection: the result defaults to Failed and is
            // always handed to the manager from finally.
            ApiCallResult result = ApiCallResult.Failed;
            string transactionIdMetrics = null;
            Product prod = null;
            try
            {
                dynamic jsonProd = JsonConvert.DeserializeObject(callbackData);
                if (jsonProd != null)
                {
                    result = (ApiCallResult)Convert.ToInt32((jsonProd.result ?? "1").ToString());
                    // transactionIdMetrics stays null when it is absent, and when callbackData
                    // itself is null. A value that cannot convert to string throws and turns the
                    // result into Failed.
                    transactionIdMetrics = jsonProd.transactionIdMetrics;
                }

                prod = ProductMgr.CreateProduct(jsonObj, false);
                if (prod == null)
                    _mPCSCtrl.Logger.WriteLine(LogStatus.Error, "Cannot create PCS product from JSCallbackToCS.notifyForAddProduct!", true);
            }
            catch (Exception ex)
            {
                // The metrics already read are kept, so the manager can receive a Failed result
                // together with a non-null transactionIdMetrics.
                result = ApiCallResult.Failed;
                _mPCSCtrl.Logger.WriteLine(LogStatus.InternalError, "notifyForAddProduct execution failed : " + ex.Message, true);
            }
            finally
            {
                try
                {
                    _mPCSCtrl.BrowseContentManager.OnJSAddProduct(prod, result, transactionIdMetrics);
                }
                catch (Exception ex)
                {
                    _mPCSCtrl.Logger.WriteLine(LogStatus.InternalError, "Error notifying browse content manager (notifyForAddProduct) - " + ex.Message, true);
                }
            }
        }

        /// <summary>
        /// A function that will be called upon client code triggered the <c>notifyForReplaceProduct</c> function.
        /// </summary>
        /// <param name="callbackData"></param>
        /// <param name="jsonObj"></param>
        private void NotifyForReplaceProduct(string callbackData, string jsonObj)
        {
            // This mirrors notifyForAddProduct step for step. It differs only in which manager
            // method is notified and in the log text.
            ApiCallResult result = ApiCallResult.Failed;
            string transactionIdMetrics = null;
            Product prod = null;
            try
            {
                dynamic jsonProd = JsonConvert.DeserializeObject(callbackData);
                if (jsonProd != null)
                {
                    result = (ApiCallResult)Convert.ToInt32((jsonProd.result ?? "1").ToString());
                    transactionIdMetrics = jsonProd.transactionIdMetrics;
                }

                prod = ProductMgr.CreateProduct(jsonObj, false);
                if (prod == null)
                    _mPCSCtrl.Logger.WriteLine(LogStatus.Error, "Cannot create PCS product from JSCallbackToCS.notifyForReplaceProduct!", true);
            }
            catch (Exception ex)
            {
                result = ApiCallResult.Failed;
                _mPCSCtrl.Logger.WriteLine(LogStatus.InternalError, "notifyForReplaceProduct execution failed : " + ex.Message, true);
            }
            finally
            {
                try
                {
                    // The product may be null here, either because creation returned null or
                    // because an exception occurred before it was assigned.
                    _mPCSCtrl.BrowseContentManager.OnJSReplaceProduct(prod, result, transactionIdMetrics);
                }
                catch (Exception ex)
                {
                    _mPCSCtrl.Logger.WriteLine(LogStatus.InternalError, "Error notifying browse content manager (notifyForReplaceProduct) - " + ex.Message, true);
                }
            }
        }

        /// <summary>
        /// A function that will be called upon client code triggered the <c>notifyGetAssetGallery</c> function.
        /// </summary>
        /// <param name="callbackData"></param>
        /// <param name="jsonObj"></param>
        public void notifyGetAssetGallery(string callbackData, string jsonObj)
        {

        }
    }
}
