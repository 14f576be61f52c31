using CefSharp;
using System;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Zensania.SOLVETRA.PCS
{
    internal partial class JSCallbackToCS
    {
        /// <summary>
        /// Called by the embedded page. Reports the parsed profiles and result to the login manager
        /// exactly once, even when parsing fails.
        /// </summary>
        private void NotifyDynamicProfiles(string callbackData, string dynamicProfiles)
        {
            var apiResult = ApiCallResult.Failed;
            Dictionary<string, string> profilesDictionary = null;
            string profileCode = null;
            string groupIdCode = null;
            string mainActionCode = null;
            string actionCode = null;
            MetricsInformation metrics = null;
            try
            {
                dynamic jsonObject = JsonConvert.DeserializeObject(callbackData);

                if (jsonObject != null)
                {
                    // A missing result defaults to 1, and a non-numeric one throws, so the result
                    // falls back to Failed.
                    apiResult = (ApiCallResult)Convert.ToInt32((jsonObject?.result ?? 1.ToString()).ToString());

                    //telemetry Begin
                    var successful = jsonObject?.transactionIdMetrics != null;
                    // Each telemetry field stays null when absent, so a partial callback still
                    // yields a result.
                    profileCode = successful ? jsonObject?.transactionIdMetrics.ToString() : null ;

                    successful = jsonObject?.mainAction != null;
                    mainActionCode = successful ? jsonObject?.mainAction.ToString() : null;

                    successful = jsonObject?.groupId != null;
                    groupIdCode = successful ? jsonObject?.groupId.ToString() : null;

                    successful = jsonObject?.action != null;
                    actionCode = successful ? jsonObject?.action.ToString() : null;
                    //telemetry end
                }

                    // Parsed even when callbackData is null; a JSON null here leaves the
                    // dictionary null.
                    profilesDictionary = JsonConvert.DeserializeObject<Dictionary<string, string>>(dynamicProfiles);
            }
            catch (Exception ex)
            {
                apiResult = ApiCallResult.Failed;
                _mPCSCtrl.Logger.WriteLine(LogStatus.InternalError, "notifyDynamicProfiles execution failed : " + ex.Message, true);
            }
            finally
            {
                // The login manager is still notified with whatever was parsed, and a failure in
                // the handler is only logged.
                try
                {
                    // Metrics are built only when mainAction, action and transactionIdMetrics are
                    // all present; groupId may be null.
                    if (mainActionCode != null && actionCode != null && profileCode != null)
                        metrics = _mPCSCtrl.MetricsEnabled ? new MetricsInformation(mainActionCode, actionCode, profileCode, groupIdCode) : null;

                    _mPCSCtrl.LoginManager.OnDynamicProfilesReceived(profilesDictionary, apiResult, metrics);
                }
                catch (Exception ex)
                {
                    _mPCSCtrl.Logger.WriteLine(LogStatus.InternalError, "Error notifying login manager - " + ex.Message, true);
                }
            }
        }
    }
}
