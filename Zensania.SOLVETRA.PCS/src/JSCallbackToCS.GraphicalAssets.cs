/*
 * Handles a browser callback about graphical assets. It builds a product from one JSON string,
 * reads the transaction and metrics fields from a second, and turns each geometry list in a third
 * into GraphicalAsset objects tagged with their view type. The finally block always passes the
 * collected shapes, product, result code and optional metrics to OnJSGetGraphicalAssets, whether
 * parsing succeeded or not.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Web.UI;
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.Extensibility;
using System.Security.Cryptography.X509Certificates;
using CefSharp.WinForms;
using CefSharp;

namespace Zensania.SOLVETRA.PCS
{
    internal partial class JSCallbackToCS
    {
        internal void NotifyGetGraphicalAssets(string jsonProd, string callbackData, string jsonGA)
        {
            // Starts as Failed, so if callbackData deserializes to null the controller is told
            // Failed even when shapes were read.
            ApiCallResult returnCode = ApiCallResult.Failed;
            // Stays 0 when callbackData is null or parsing throws before the transaction id is
            // read.
            uint transactionId = 0;
            string transactionIdMetrics = null;
            string groupId = null;
            string mainAction = null;
            string action = null;
            MetricsInformation metrics = null;                
            Product product = null;
            List<GraphicalAsset> shapes = new List<GraphicalAsset>();

            try
            {
                product = ProductMgr.CreateProduct(jsonProd, false);
                // A null product is only logged; processing continues and null is passed on to the
                // controller.
                if (product == null)
                {
                    _mPCSCtrl.Logger.WriteLine(LogStatus.Error, "Cannot create PCS product from JSCallbackToCS.notifyGetGraphicalAssets!", true);
                }

                dynamic data = Newtonsoft.Json.JsonConvert.DeserializeObject(callbackData);
                if (data != null)
                {
                    // Convert.ToUInt32 throws on a non-numeric or negative value, which jumps to
                    // the catch and skips all asset parsing.
                    transactionId = Convert.ToUInt32(data.transactionId.ToString());
                    transactionIdMetrics = data.transactionIdMetrics != null ? data.transactionIdMetrics.ToString() : null;
                    groupId = data.groupId != null ? data.groupId.ToString() : null;
                    mainAction = data.mainAction != null ? data.mainAction.ToString() : null;
                    action = data.action != null ? data.action.ToString() : null;
                    // A missing result falls back to the string "1", so the code becomes
                    // (ApiCallResult)1 rather than staying Failed; any present value is cast
                    // without range checking.
                    returnCode = (ApiCallResult)Convert.ToInt32((data.result ?? "1").ToString());
                }

                dynamic assetsData = Newtonsoft.Json.JsonConvert.DeserializeObject(jsonGA);
                if (assetsData != null)
                {
                    // Each of the five geometry keys is optional and a null list is skipped;
                    // shapes end up ordered 3D, top, front, left side, right side. A missing
                    // geometries object makes this indexing throw into the catch.
                    if (assetsData.geometries[ShapeSettings.Shape3D] != null)
                    {
                        foreach(var el in assetsData.geometries[ShapeSettings.Shape3D])
                        {
                            GraphicalAsset ga = new GraphicalAsset(el, ShapeType._3D);
                            shapes.Add(ga);
                        }
                    }

                    if (assetsData.geometries[ShapeSettings.Shape2DTop] != null)
                    {
                        foreach (var el in assetsData.geometries[ShapeSettings.Shape2DTop])
                        {
                            GraphicalAsset ga = new GraphicalAsset(el, ShapeType._2DTop);
                            shapes.Add(ga);
                        }
                    }

                    if (assetsData.geometries[ShapeSettings.Shape2DFront] != null)
                    {
                        foreach (var el in assetsData.geometries[ShapeSettings.Shape2DFront])
                        {
                            GraphicalAsset ga = new GraphicalAsset(el, ShapeType._2DFront);
                            shapes.Add(ga);
                        }
                    }

                    if (assetsData.geometries[ShapeSettings.Shape2DSideLeft] != null)
                    {
                        foreach (var el in assetsData.geometries[ShapeSettings.Shape2DSideLeft])
                        {
                            GraphicalAsset ga = new GraphicalAsset(el, ShapeType._2DSideLeft);
                            shapes.Add
                                (ga);
                        }
                    }

                    if (assetsData.geometries[ShapeSettings.Shape2DSideRight] != null)
                    {
                        foreach (var el in assetsData.geometries[ShapeSettings.Shape2DSideRight])
                        {
                            GraphicalAsset ga = new GraphicalAsset(el, ShapeType._2DSideRight);
                            shapes.Add(ga);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Overrides any result already parsed from callbackData, but shapes added before
                // the failure are still passed on.
                returnCode = ApiCallResult.Failed;
                _mPCSCtrl.Logger.WriteLine(LogStatus.InternalError, "notifyGetGraphicalAssets execution failed : " + ex.Message, true);
            }
            finally
            {
                try
                {
                    // Metrics need all three of mainAction, action and transactionIdMetrics. A missing
                    // groupId alone does not block them.
                    if (mainAction != null && action != null && transactionIdMetrics != null)
                    {
                        // With metrics disabled, metrics stays null even when all three fields are
                        // present.
                        metrics = (_mPCSCtrl.MetricsEnabled) ? new MetricsInformation(mainAction, action, transactionIdMetrics, groupId) : null;
                    }

                    // Reached on both the success and the failure path, so the controller is
                    // notified after every call.
                    _mPCSCtrl.OnJSGetGraphicalAssets(transactionId, shapes, product, returnCode, metrics);
                }
                catch (Exception e)
                {
                    // A failure inside the controller handler is only logged and never reaches the
                    // caller.
                    _mPCSCtrl.Logger.WriteLine(LogStatus.InternalError, "Error notifying browse content manager (notifyGetGraphicalAssets) - " + e.Message, true);
                }
            }
        }
    }
}
