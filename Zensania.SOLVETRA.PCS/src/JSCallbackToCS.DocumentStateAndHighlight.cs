/*
 * Receives JavaScript callbacks about document state and product highlighting, parses their JSON
 * payloads, and forwards the outcome to the configuration manager. Each method starts with a
 * Failed result and updates it only if parsing succeeds. The configuration manager is notified
 * from a finally block, so it hears about every call, including failed ones. Errors from parsing
 * or from the notification are logged and not propagated.
 */
using CefSharp;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Web;

namespace Zensania.SOLVETRA.PCS
{
    partial class JSCallbackToCS
    {
        private void notifyDocumentStateChanged(string callbackData, string docUID, string documentState, int changeSource, string undoTransactionId)
        {
            ApiCallResult result = ApiCallResult.Failed;
            try
            {
                dynamic dynObj = JsonConvert.DeserializeObject(callbackData);
                if (dynObj != null)
                {
                    // A missing or null result field falls back to 1. For example, {"result":0}
                    // yields (ApiCallResult)0. A non-numeric value throws, which the catch below
                    // turns into Failed.
                    result = (ApiCallResult)Convert.ToInt32((dynObj.result ?? 1).ToString());
                }
            }
            catch (Exception e)
            {
                result = ApiCallResult.Failed;
                this._mPCSCtrl.Logger.WriteLine(LogStatus.InternalError, "notifyDocumentStateChanged execution failed : " + e.Message, true);
            }
            finally
            {
                try
                {
                    // Only the result comes from callbackData; the other arguments are passed
                    // through unchanged.
                    this._mPCSCtrl.ConfigurationManager.OnJSDocumentStateChange(docUID, documentState, changeSource, undoTransactionId, result);
                }
                catch (Exception e)
                {
                    this._mPCSCtrl.Logger.WriteLine(LogStatus.InternalError, "Error notifying configuration manager - " + e.Message, true);
                }
            }
        }


        public void highlightProducts(string products)
        {
            ApiCallResult result = ApiCallResult.Failed;
            IList<string> uuids = new List<string>();
            try
            {
                dynamic prodres = JsonConvert.DeserializeObject(products);

                if(prodres != null)
                {
                    // Expects a JSON array of objects with a UUID field. For example,
                    // [{"UUID":"a"},{"UUID":"b"}] collects ["a","b"].
                    for (int i = 0; i < prodres.Count; i++)
                    {
                        string stuuid = (string)prodres[i].UUID;
                        uuids.Add(stuuid);
                    }
                }
                // A payload that deserializes to null still counts as Success, with an empty list.
                result = ApiCallResult.Success;
            }
            catch (Exception e)
            {
                // UUIDs collected before the exception stay in the list and are still passed on
                // below.
                result = ApiCallResult.Failed;
                this._mPCSCtrl.Logger.WriteLine(LogStatus.InternalError, "highlightProducts execution failed : " + e.Message, true);
            }
            finally
            {
                try
                {
                    this._mPCSCtrl.ConfigurationManager.OnJSHighlightProductChanged(uuids, result);
                }
                catch (Exception e)
                {
                    this._mPCSCtrl.Logger.WriteLine(LogStatus.InternalError, "Error notifying configuration manager.OnJSHighlightProductChanged - " + e.Message, true);
                }
            }
        }
    }
}
