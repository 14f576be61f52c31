/*
 * Reads a result code and optional telemetry fields from the callback JSON, turns the profiles
 * JSON into a string dictionary, and then, in the finally block, passes whatever was parsed to the
 * login manager. That call happens even when parsing fails, so the login manager gets null
 * profiles and a Failed result.
 */
using CefSharp;
using System;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Zensania.SOLVETRA.PCS
{
    internal partial class JSCallbackToCS
    {
        private void NotifyDynamicProfiles(string callbackData, string dynamicProfiles)
        {
            // Starting at Failed covers a callback that deserializes to null, which skips the
            // block that sets the result.
            var apiResult = ApiCallResult.Failed;
            Dictionary<string, string> profilesDictionary = null;
            string transactionIdMetrics = null;
            string groupId = null;
            string mainAction = null;
            string action = null;
            MetricsInformation metrics = null;
            try
            {
                dynamic jsonObject = JsonConvert.DeserializeObject(callbackData);

                if (jsonObject != null)
                {
                    // A missing result becomes "1", and "0" becomes (ApiCallResult)0; text that is
                    // not a number throws and ends in Failed.
                    apiResult = (ApiCallResult)Convert.ToInt32((jsonObject?.result ?? "1").ToString());

                    //telemetry Begin
                    // Each telemetry field stays null when absent, so a partial callback still
                    // yields a result.
                    transactionIdMetrics = jsonObject?.transactionIdMetrics != null ? jsonObject?.transactionIdMetrics.ToString() : null;

                    mainAction = jsonObject?.mainAction != null ? jsonObject?.mainAction.ToString() : null;

                    groupId = jsonObject?.groupId != null ? jsonObject?.groupId.ToString() : null;

                    action = jsonObject?.action != null ? jsonObject?.action.ToString() : null;
                    //telemetry end
                }

                    // Runs only if the callback parsed without throwing, so bad callback JSON
                    // leaves the profiles null.
                    profilesDictionary = JsonConvert.DeserializeObject<Dictionary<string, string>>(dynamicProfiles);
            }
            catch (Exception ex)
            {
                apiResult = ApiCallResult.Failed;
                _mPCSCtrl.Logger.WriteLine(LogStatus.InternalError, "notifyDynamicProfiles execution failed : " + ex.Message, true);
            }
            finally
            {
                try
                {
                    // groupId may be null, but metrics need the other three fields and
                    // MetricsEnabled.
                    if (mainAction != null && action != null && transactionIdMetrics != null)
                        metrics = _mPCSCtrl.MetricsEnabled ? new MetricsInformation(mainAction, action, transactionIdMetrics, groupId) : null;

                    _mPCSCtrl.LoginManager.OnDynamicProfilesReceived(profilesDictionary, apiResult, metrics);
                }
                catch (Exception ex)
                {
                    // Errors from the login manager are logged here and not rethrown to the
                    // JavaScript caller.
                    _mPCSCtrl.Logger.WriteLine(LogStatus.InternalError, "Error notifying login manager - " + ex.Message, true);
                }
            }
        }
    }
}
