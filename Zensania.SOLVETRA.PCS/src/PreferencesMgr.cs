/*
 * Sends user preference create, delete, get and update requests to a hosted JavaScript layer, and
 * turns that layer's replies into .NET events. Each request method checks its arguments and the
 * login state, then increments its own transaction counter starting from zero (both get methods
 * share one). It builds a JSON context object, URL-encodes it and passes a script call on the
 * object named by the "JsPCS" setting to the view, then returns the counter value. The OnJS*
 * handlers close the metrics record that the request opened, raise the matching event with
 * Controller as sender, and log the outcome. When "EnableBenchmarks" is true, both sides write
 * pipe-separated timing lines.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Extensibility;
using Newtonsoft.Json;

namespace Zensania.SOLVETRA.PCS
{
    using Newtonsoft.Json.Linq;
    using System.Web;

    /*
      Preference Management API part. 
      Holds all the requests and relative JS responses received from the underling hosted application
      for the preferences-related requests.
     */
    internal class PreferencesMgr : PCSManager, IPreferences
    {
        #region events
        /// <summary>
        /// Event raised when a new preference content is pushed to the user.
        /// </summary>
        public event PCSEvents.PreferenceHandler PreferenceCreated;

        /// <summary>
        /// Event raised when a preference is deleted due to the user's request.
        /// </summary>
        public event PCSEvents.PreferenceHandler PreferenceDeleted;

        /// <summary>
        /// Event raised when the preferences stored for a specific user in a
        /// specific device on this channel are available.
        /// </summary>
        public event PCSEvents.PreferenceValueHandler PreferenceGotten;

        /// <summary>
        /// Event raised when the preference update succeeded following a user's request for updating his/her preference.
        /// </summary>
        public event PCSEvents.PreferenceHandler PreferenceUpdated;
        #endregion

        #region attributes
        /// <summary>
        /// Store the current request id for createUserPreference() calls.
        /// </summary>
        private uint _mPrefCreateTransId;

        /// <summary>
        /// Store the current request id for deleteUserPreference() calls.
        /// </summary>
        private uint _mPrefDeleteTransId;

        /// <summary>
        /// Store the current request id for updateUserPreference() calls.
        /// </summary>
        private uint _mPrefUpdateTransId;

        /// <summary>
        /// Store the current request id for getUserPreference() calls.
        /// </summary>
        private uint _mPrefGetTransId;
        #endregion

        #region ctor
        internal PreferencesMgr(PCSController controller, PCSUserControl view) : base(controller, view)
        {
        }
        #endregion

        /// <summary>
        /// Read through Controller on every use, so it always follows whatever logger the
        /// controller currently holds.
        /// </summary>
        private Log Logger => Controller.Logger;

        #region IPreferences members
        /// <inheritdoc />
        public uint CreateUserPreference(string type, IList<string> tags, string jsonValue,
            MetricsInformation metricsInfo = null)
        {
            // Arguments are checked before the login check and before a transaction id is taken,
            // so a rejected call leaves the create counter unchanged.
            if (string.IsNullOrEmpty(type))
            {
                throw new ArgumentException("type");
            }
            if (tags == null)
            {
                throw new ArgumentNullException("tags");
            }
            // jsonValue can be empty, not just null.
            // it must represent user preferences in JSON format.
            if (jsonValue == null)
            {
                // Mapping null to an empty string lets the single parse step below reject both
                // cases the same way.
                jsonValue = string.Empty;
            }
            try
            {
                // Json.NET returns null for empty input and for the literal null, so both fall
                // into this throw. Parse errors such as "{a" throw inside the try as well. Every
                // rejection is rewrapped below as one ArgumentException that keeps the cause as
                // its inner exception. For example, "{\"a\":1}" passes, while "", "null" and "{a"
                // are rejected.
                if (JsonConvert.DeserializeObject(jsonValue) == null)
                {
                    throw new ArgumentException();
                }
            }
            catch (Exception e)
            {
                throw new ArgumentException("Received argument jsonValue is not a valid JSON string!", e);
            }

            // Checked after argument validation, so bad arguments are reported even when nobody is
            // logged in.
            if (!Controller.IsUserLogged())
            {
                throw new AccessViolationException("User should be logged in before using preferences API!");
            }
            uint result;
            // Pre-increment makes the first id 1. The id is taken before the try block, so a later
            // failure (missing config, no view, script error) still uses up a number. The
            // benchmark header below keys on the value 1.
            result = ++_mPrefCreateTransId;
            // The catch below logs every failure as InternalError and rethrows with a bare throw,
            // which keeps the original exception type and stack for the caller.
            try
            {
                if (View != null)
                {
                    // The script call is built from this setting's value. A missing key stops the
                    // request before any metrics start or any script runs.
                    if (PCS.ConfigAppSettings["JsPCS"] == null)
                    {
                        throw new ConfigurationErrorsException("Mandatory 'JsPCS' key/value is missing in PCS configuration file.");
                    }
                    // Binding the method group to a delegate and reading Method.Name yields the
                    // callback name as a string, here "notifyCreatePreference". The name then
                    // follows a rename of that method, and the delegate type fixes the expected
                    // two-string signature.
                    Action<string, string> callBackMethod = View.JSObj.notifyCreatePreference;
                    string jsCallback = callBackMethod.Method.Name;
                    // Produces a JSON array as text, for example ["home","dark"]. It goes into the
                    // context as a string value, not as a nested array, and is also sent as its
                    // own argument.
                    string jsTags = JsonConvert.SerializeObject(tags).ToString();
                    // Context echoed to the script. transactionId is the id this method returns,
                    // and result starts as Failed; the code shown here sets no other value.
                    var oJObject = new JObject {
                      { "transactionId", result },
                      { "result", (int)ApiCallResult.Failed },
                      { "type", type },
                      { "tags", jsTags }
                    };

                    if (Controller.MetricsEnabled)
                    {
                        // An explicit metricsInfo argument wins. Otherwise the controller's
                        // metrics manager is asked for the top entry under "CreateUserPreference".
                        // If that manager is absent, mInfo stays null and no metrics fields are
                        // added.
                        var mInfo = metricsInfo ?? Controller.MetricsMgr?.GetTopReferringMetricsInformation("CreateUserPreference");

                        var transactionIdMetrics = mInfo?.TransactionId;
                        var mainAction = mInfo?.MainAction;
                        // Both TransactionId and MainAction must be present. GroupId is optional
                        // and is added even when null.
                        if (transactionIdMetrics != null && mainAction != null)
                        {
                            var action = "PCSD_CreateUserPreference";
                            oJObject.Add("transactionIdMetrics", transactionIdMetrics);
                            oJObject.Add("groupId", mInfo?.GroupId);
                            oJObject.Add("mainAction", mainAction);
                            oJObject.Add("action", action);
                            // Opens a metrics record under "PCSD_CreateUserPreference".
                            // OnJSPreferenceCreated later calls SetMetrics with End for the reply.
                            Controller.SetMetrics(MetricsAction.Start, new MetricsInformation(mainAction, action, transactionIdMetrics, mInfo?.GroupId));
                        }
                    }

                    // The context is serialized without indentation, then URL-encoded. For
                    // example, a space becomes "+", so the script side must URL-decode every such
                    // argument.
                    var encoded = HttpUtility.UrlEncode(oJObject.ToString(Newtonsoft.Json.Formatting.None));
                    // Builds a single-quoted script call of the form
                    // <JsPCS>.createUserPreference('callback','context', 'type', 'json', 'tags').
                    // Every argument except the callback name is URL-encoded.
                    string url = PCS.ConfigAppSettings["JsPCS"].Value +
                                 ".createUserPreference('" + jsCallback + "','" + encoded +
                                 "', '" + HttpUtility.UrlEncode(type) + "', '" + HttpUtility.UrlEncode(jsonValue) + "', '" +
                                 HttpUtility.UrlEncode(jsTags) + "');";
                    // The setting is read on each call. Convert.ToBoolean accepts "true" or
                    // "false" in any case; other text throws FormatException, which the catch logs
                    // and rethrows before the script is called.
                    if (PCS.ConfigAppSettings["EnableBenchmarks"] != null &&
                        Convert.ToBoolean(PCS.ConfigAppSettings["EnableBenchmarks"].Value))
                    {
                        System.Text.StringBuilder strBldTags = new System.Text.StringBuilder(100);
                        foreach (string tag in tags)
                        {
                            strBldTags.AppendFormat("{0},", tag);
                        }
                        // The column header is written only when this counter first reaches 1,
                        // that is, on the first create request of this instance made with
                        // benchmarks on.
                        if (result == 1)
                        {
                            Controller.Logger.WriteLine(LogStatus.Benchmark,
                                "CreateUserPreference|TransactionType|TransactionId|Key|Tags|Time(ms)",
                                false);
                        }
                        // Milliseconds since DateTime.MinValue. Substring(7) drops the first seven
                        // digits, so a 14-digit count keeps its last 7 digits, a value that wraps
                        // every 10,000,000 ms.
                        string timeStampMs = (DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond).ToString();
                        Controller.Logger.WriteLine(LogStatus.Benchmark, $"CreateUserPreference|Request|{result}|{type}|{strBldTags}|{timeStampMs.Substring(7, timeStampMs.Length-7)}", false);
                    }
                    // Runs after the benchmark line, so the logged time is taken just before
                    // dispatch.
                    View.CallJavascript(url);
                }
                else
                {
                    // With no view, nothing can reach the script layer. The error is logged here,
                    // and the thrown exception is logged again by the catch below.
                    Logger.WriteLine(LogStatus.Error, Properties.Resources.NoPCSuserCtrl, false);
                    throw new ApplicationException("No view available for handling the request!");
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLine(LogStatus.InternalError, ex.Message, true);
                throw;
            }
            // Callers can match this id against the transactionId carried by the PreferenceCreated
            // event.
            return result;
        }

        /// <inheritdoc />
        public uint DeleteUserPreference(string id, MetricsInformation metricsInfo = null)
        {
            // Only emptiness is checked; the id's format is left to the script side.
            if (string.IsNullOrEmpty(id))
            {
                throw new ArgumentException("id");
            }
            if (!Controller.IsUserLogged())
            {
                throw new AccessViolationException("User should be logged in before using preferences API!");
            }
            uint result;
            // The delete counter is separate, so create and delete ids can carry the same number.
            result = ++_mPrefDeleteTransId;
            try
            {
                if (View != null)
                {
                    if (PCS.ConfigAppSettings["JsPCS"] == null)
                    {                        
                        throw new ConfigurationErrorsException("Mandatory 'JsPCS' key/value is missing in PCS configuration file.");
                    }
                    // A one-argument delegate type, unlike the two-string callbacks for create and
                    // get, so the callback name comes from notifyDeletePreference.
                    Action<string> callBackMethod = View.JSObj.notifyDeletePreference;
                    string jsCallback = callBackMethod.Method.Name;
                    // Carries the preferenceId so it returns with the reply; there is no type or
                    // tag data for a delete.
                    var oJObject = new JObject {
                      { "transactionId", result },
                      { "result", (int)ApiCallResult.Failed },
                      { "preferenceId", id }
                    };

                    if (Controller.MetricsEnabled)
                    {
                        // The lookup key matches this method's name, and the action started below
                        // is "PCSD_DeleteUserPreference".
                        var mInfo = metricsInfo ?? Controller.MetricsMgr?.GetTopReferringMetricsInformation("DeleteUserPreference");

                        var transactionIdMetrics = mInfo?.TransactionId;
                        var mainAction = mInfo?.MainAction;
                        if (transactionIdMetrics != null && mainAction != null)
                        {
                            var action = "PCSD_DeleteUserPreference";
                            oJObject.Add("transactionIdMetrics", transactionIdMetrics);
                            oJObject.Add("groupId", mInfo?.GroupId);
                            oJObject.Add("mainAction", mainAction);
                            oJObject.Add("action", action);
                            Controller.SetMetrics(MetricsAction.Start, new MetricsInformation(mainAction, action, transactionIdMetrics, mInfo?.GroupId));
                        }
                    }

                    var encoded = HttpUtility.UrlEncode(oJObject.ToString(Newtonsoft.Json.Formatting.None));
                    // The id is escaped with JavaScriptStringEncode rather than URL-encoded, so
                    // quotes and backslashes are backslash-escaped and the value stays inside its
                    // single-quoted literal.
                    string url = PCS.ConfigAppSettings["JsPCS"].Value +
                                 ".deleteUserPreference('" + jsCallback + "','" + encoded + "','" + HttpUtility.JavaScriptStringEncode(id) + "');";

                    if (PCS.ConfigAppSettings["EnableBenchmarks"] != null &&
                        Convert.ToBoolean(PCS.ConfigAppSettings["EnableBenchmarks"].Value))
                    {
                        if (result == 1)
                        {
                            Controller.Logger.WriteLine(LogStatus.Benchmark,
                                "DeleteUserPreference|TransactionType|TransactionId|PreferenceId|Time(ms)",
                                false);
                        }
                        string timeStampMs = (DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond).ToString();
                        // Same column layout as the header above: operation, Request, id,
                        // preference id, trimmed time.
                        Controller.Logger.WriteLine(LogStatus.Benchmark, $"DeleteUserPreference|Request|{result}|{id}|{timeStampMs.Substring(7, timeStampMs.Length-7)}", false);
                    }

                    // Script dispatch is the last step, so a missing config key or bad benchmark
                    // setting stops the request before it is sent.
                    View.CallJavascript(url);
                }
                else
                {
                    Logger.WriteLine(LogStatus.Error, Properties.Resources.NoPCSuserCtrl, false);
                    throw new ApplicationException("No view available for handling the request!");
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLine(LogStatus.InternalError, ex.Message, true);
                throw;
            }
            return result;
        }

        /// <inheritdoc />
        public uint GetUserPreference(string id, MetricsInformation metricsInfo = null)
        {
            // Only emptiness is checked, as for delete.
            if (string.IsNullOrEmpty(id))
            {
                throw new ArgumentException("id");
            }
            if (!Controller.IsUserLogged())
            {
                throw new AccessViolationException("User should be logged in before using preferences API!");
            }
            uint result;
            // Shares _mPrefGetTransId with GetUserPreferences, so ids from single and bulk gets
            // form one sequence and never repeat within an instance until the counter wraps.
            result = ++_mPrefGetTransId;
            try
            {
                if (View != null)
                {
                    if (PCS.ConfigAppSettings["JsPCS"] == null)
                    {                        
                        throw new ConfigurationErrorsException("Mandatory 'JsPCS' key/value is missing in PCS configuration file.");
                    }
                    // Same callback as GetUserPreferences. Both replies arrive through
                    // OnJSPreferencesGotten and differ only by transaction id.
                    Action<string, string> callBackMethod = View.JSObj.notifyPreferencesGotten;
                    string jsCallback = callBackMethod.Method.Name;
                    var oJObject = new JObject {
                      { "transactionId", result },
                      { "result", (int)ApiCallResult.Failed },
                      { "preferenceId", id }
                    };

                    if (Controller.MetricsEnabled)
                    {
                        // Looks up metrics under "GetUserPreferences", the same key and action
                        // name the bulk get uses.
                        var mInfo = metricsInfo ?? Controller.MetricsMgr?.GetTopReferringMetricsInformation("GetUserPreferences");

                        var transactionIdMetrics = mInfo?.TransactionId;
                        var mainAction = mInfo?.MainAction;
                        if (transactionIdMetrics != null && mainAction != null)
                        {
                            var action = "PCSD_GetUserPreferences";
                            oJObject.Add("transactionIdMetrics", transactionIdMetrics);
                            oJObject.Add("groupId", mInfo?.GroupId);
                            oJObject.Add("mainAction", mainAction);
                            oJObject.Add("action", action);
                            Controller.SetMetrics(MetricsAction.Start, new MetricsInformation(mainAction, action, transactionIdMetrics, mInfo?.GroupId));
                        }
                    }

                    var encoded = HttpUtility.UrlEncode(oJObject.ToString(Newtonsoft.Json.Formatting.None));
                    // Calls getUserPreference with the id escaped for a single-quoted script
                    // literal.
                    string url = PCS.ConfigAppSettings["JsPCS"].Value + ".getUserPreference('" + jsCallback + "','" + encoded + "', '" + HttpUtility.JavaScriptStringEncode(id) + "');";

                    if (PCS.ConfigAppSettings["EnableBenchmarks"] != null && Convert.ToBoolean(PCS.ConfigAppSettings["EnableBenchmarks"].Value))
                    {
                        if (result == 1)
                        {
                            Controller.Logger.WriteLine(LogStatus.Benchmark,
                                "GetUserPreferences|TransactionType|TransactionId|PreferenceId|Type|Tags|Time(ms)",
                                false);
                        }
                        string timeStampMs = (DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond).ToString();
                        // Fills the type and tag columns with "-" so the line fits the six-column
                        // header shared with GetUserPreferences.
                        Controller.Logger.WriteLine(LogStatus.Benchmark, $"GetUserPreferences|Request|{result}|{id}|-|-|{timeStampMs.Substring(7, timeStampMs.Length-7)}", false);
                    }

                    View.CallJavascript(url);
                }
                else
                {
                    Logger.WriteLine(LogStatus.Error, Properties.Resources.NoPCSuserCtrl, false);
                    throw new ApplicationException("No view available for handling the request!");
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLine(LogStatus.InternalError, ex.Message, true);
                throw;
            }
            return result;
        }

        /// <inheritdoc />
        public uint GetUserPreferences(string type = null, IList<string> tags = null,
            MetricsInformation metricsInfo = null)
        {
            // Nothing is validated here: type and tags are both optional filters. Only the login
            // check can reject the call before an id is taken.
            if (!Controller.IsUserLogged())
            {
                throw new AccessViolationException("User should be logged in before using preferences API!");
            }
            uint result;
            // Uses the shared get counter. The benchmark header is printed only for id 1, so it
            // appears once across both get methods.
            result = ++_mPrefGetTransId;
            try
            {
                if (View != null)
                {
                    if (PCS.ConfigAppSettings["JsPCS"] == null)
                    {
                        throw new ConfigurationErrorsException("Mandatory 'JsPCS' key/value is missing in PCS configuration file.");
                    }
                    Action<string, string> callBackMethod = View.JSObj.notifyPreferencesGotten;
                    string jsCallback = callBackMethod.Method.Name;
                    // A null filter is replaced with an empty list, so the serialized tags are
                    // "[]" rather than JSON null.
                    if (tags == null)
                    {
                        tags = new List<string>();
                    }
                    string jsTags = JsonConvert.SerializeObject(tags).ToString();
                    // A null type is stored in the context as a JSON null.
                    var oJObject = new JObject {
                      { "transactionId", result },
                      { "result", (int)ApiCallResult.Failed },
                      { "type", type },
                      { "tags", jsTags }
                    };

                    if (Controller.MetricsEnabled)
                    {
                        var mInfo = metricsInfo ?? Controller.MetricsMgr?.GetTopReferringMetricsInformation("GetUserPreferences");

                        var transactionIdMetrics = mInfo?.TransactionId;
                        var mainAction = mInfo?.MainAction;
                        if (transactionIdMetrics != null && mainAction != null)
                        {
                            var action = "PCSD_GetUserPreferences";
                            oJObject.Add("transactionIdMetrics", transactionIdMetrics);
                            oJObject.Add("groupId", mInfo?.GroupId);
                            oJObject.Add("mainAction", mainAction);
                            oJObject.Add("action", action);
                            Controller.SetMetrics(MetricsAction.Start, new MetricsInformation(mainAction, action, transactionIdMetrics, mInfo?.GroupId));
                        }
                    }

                    var encoded = HttpUtility.UrlEncode(oJObject.ToString(Newtonsoft.Json.Formatting.None));
                    // An empty or null type becomes a bare script null literal, not a quoted
                    // string. For example, "theme" gives 'theme', while "" or null gives null.
                    string typeArg = string.IsNullOrEmpty(type) ? "null" : "'" + HttpUtility.UrlEncode(type) + "'";
                    // Calls getAllUserPreferences with the callback, the context, the URL-encoded
                    // tag array, and the typeArg built above.
                    string url = PCS.ConfigAppSettings["JsPCS"].Value + ".getAllUserPreferences('" + jsCallback +
                                 "','" + encoded + "', '" + HttpUtility.UrlEncode(jsTags) + "', " + typeArg + ");";
                    
                    if (PCS.ConfigAppSettings["EnableBenchmarks"] != null &&
                        Convert.ToBoolean(PCS.ConfigAppSettings["EnableBenchmarks"].Value))
                    {
                        System.Text.StringBuilder strBldTags = new System.Text.StringBuilder(100);
                        if (tags != null)
                        {
                            foreach (string tag in tags)
                            {
                                strBldTags.AppendFormat("{0},", tag);
                            }
                        }
                        // An empty filter is logged as "-", so the Tags column is never blank.
                        if (strBldTags.Length == 0)
                        {
                            strBldTags.Append("-");
                        }
                        if (result == 1)
                        {
                            Controller.Logger.WriteLine(LogStatus.Benchmark,
                                "GetUserPreferences|TransactionType|TransactionId|PreferenceId|Type|Tags|Time(ms)",
                                false);
                        }
                        string timeStampMs = (DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond).ToString();
                        // The preference id column is always "-" for a bulk get, and a null type
                        // also shows as "-".
                        Controller.Logger.WriteLine(LogStatus.Benchmark,
                            $"GetUserPreferences|Request|{result}|-|{type ?? "-"}|{ strBldTags }|{timeStampMs.Substring(7, timeStampMs.Length - 7)}", false);
                    }

                    View.CallJavascript(url);
                }
                else
                {
                    Logger.WriteLine(LogStatus.Error, Properties.Resources.NoPCSuserCtrl, false);
                    throw new ApplicationException("No view available for handling the request!");
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLine(LogStatus.InternalError, ex.Message, true);
                throw;
            }
            return result;
        }

        /// <inheritdoc />
        public uint UpdateUserPreference(string id, string type, IList<string> tags, string jsonValue, MetricsInformation metricsInfo = null)
        {
            // All of id, type and tags are required, and they are checked in this order. The first
            // failure decides the exception.
            if (string.IsNullOrEmpty(id))
            {
                throw new ArgumentException("id");
            }
            if (string.IsNullOrEmpty(type))
            {
                throw new ArgumentException("type");
            }
            if (tags == null)
            {
                throw new ArgumentNullException("tags");
            }
            // jsonValue can be empty, not just null.
            // it must represent user preferences in JSON format.
            if (jsonValue == null)
            {
                // As for create: null turns into empty text, and the parse below rejects empty
                // text.
                jsonValue = string.Empty;
            }
            try
            {
                if (JsonConvert.DeserializeObject(jsonValue) == null)
                {
                    throw new ArgumentException();
                }
            }
            catch (Exception e)
            {
                throw new ArgumentException("Received argument jsonValue is not a valid JSON string!", e);
            }
            if (!Controller.IsUserLogged())
            {
                throw new AccessViolationException("User should be logged in before using preferences API!");
            }
            uint result;
            // The update counter is separate from create, delete and get.
            result = ++_mPrefUpdateTransId;
            try
            {
                if (View != null)
                {
                    if (PCS.ConfigAppSettings["JsPCS"] == null)
                    {                        
                        throw new ConfigurationErrorsException("Mandatory 'JsPCS' key/value is missing in PCS configuration file.");
                    }
                    Action<string> callBackMethod = View.JSObj.notifyUpdatePreference;
                    string jsCallback = callBackMethod.Method.Name;
                    string jsTags = JsonConvert.SerializeObject(tags).ToString();
                    // Carries the id, type and tag array so all of them return with the reply.
                    var oJObject = new JObject {
                      { "transactionId", result },
                      { "result", (int)ApiCallResult.Failed },
                      { "preferenceId", id },
                      { "type", type },
                      { "tags", jsTags }
                    };

                    if (Controller.MetricsEnabled)
                    {
                        var mInfo = metricsInfo ?? Controller.MetricsMgr?.GetTopReferringMetricsInformation("UpdateUserPreference");

                        var transactionIdMetrics = mInfo?.TransactionId;
                        var mainAction = mInfo?.MainAction;
                        if (transactionIdMetrics != null && mainAction != null)
                        {
                            var action = "PCSD_UpdateUserPreference";
                            oJObject.Add("transactionIdMetrics", transactionIdMetrics);
                            oJObject.Add("groupId", mInfo?.GroupId);
                            oJObject.Add("mainAction", mainAction);
                            oJObject.Add("action", action);
                            Controller.SetMetrics(MetricsAction.Start, new MetricsInformation(mainAction, action, transactionIdMetrics, mInfo?.GroupId));
                        }
                    }

                    var encoded = HttpUtility.UrlEncode(oJObject.ToString(Newtonsoft.Json.Formatting.None));
                    // Mixes encodings: the id is escaped for a script literal, while type, the
                    // JSON value and the tags are URL-encoded. The script side must decode each
                    // argument to match.
                    string url = PCS.ConfigAppSettings["JsPCS"].Value + ".updateUserPreference('" + jsCallback + "','" +
                                 encoded + "', '" + HttpUtility.JavaScriptStringEncode(id) + "', '" +
                                 HttpUtility.UrlEncode(type) + "', '" + HttpUtility.UrlEncode(jsonValue) + "', '" +
                                 HttpUtility.UrlEncode(jsTags) + "');";
                    if (PCS.ConfigAppSettings["EnableBenchmarks"] != null &&
                        Convert.ToBoolean(PCS.ConfigAppSettings["EnableBenchmarks"].Value))
                    {
                        System.Text.StringBuilder strBldTags = new System.Text.StringBuilder(100);
                        foreach (string tag in tags)
                        {
                            strBldTags.AppendFormat("{0},", tag);
                        }
                        if (result == 1)
                        {
                            Controller.Logger.WriteLine(LogStatus.Benchmark,
                                "UpdateUserPreference|TransactionType|TransactionId|PreferenceId|Key|Tags|Time(ms)",
                                false);
                        }
                        string timeStampMs = (DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond).ToString();
                        // Columns: operation, Request, id, preference id, type (logged under the
                        // Key header), tags, trimmed time.
                        Controller.Logger.WriteLine(LogStatus.Benchmark, $"UpdateUserPreference|Request|{result}|{id}|{type}|{strBldTags}|{timeStampMs.Substring(7, timeStampMs.Length-7)}", false);
                    }
                    View.CallJavascript(url);
                }
                else
                {
                    Logger.WriteLine(LogStatus.Error, Properties.Resources.NoPCSuserCtrl, false);
                    throw new ApplicationException("No view available for handling the request!");
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLine(LogStatus.InternalError, ex.Message, true);
                throw;
            }

            return result;
        }
        #endregion

        #region JS callback handling
        /// <summary>
        /// Handle JS callback to notify preference creation.
        /// </summary>
        internal void OnJSPreferenceCreated(uint transactionId, string preferenceId, string type,
            IList<string> tags, ApiCallResult result, MetricsInformation mi = null)
        {
            // Tags must not be null here. A null list throws before any benchmark line, metrics
            // update or event.
            System.Text.StringBuilder strBldTags = new System.Text.StringBuilder(100);
            foreach (var tag in tags)
            {
                strBldTags.AppendFormat("{0},", tag);
            }
            // Each tag is followed by a comma, so ["a","b"] logs as "a,b,".
            if (PCS.ConfigAppSettings["EnableBenchmarks"] != null &&
                Convert.ToBoolean(PCS.ConfigAppSettings["EnableBenchmarks"].Value))
            {
                string timeStampMs = (DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond).ToString();
                Controller.Logger.WriteLine(LogStatus.Benchmark,
                    $"CreateUserPreference|Response|{transactionId}|{type ?? "-"}|{strBldTags}|{timeStampMs.Substring(7, timeStampMs.Length-7)}",
                    false);
            }

            // Closes the metrics record opened by the request, then fetches the top entry for the
            // same metrics transaction to pass on with the event.
            Controller.SetMetrics(MetricsAction.End, mi);
            var mInfo = Controller.MetricsMgr?.GetTopMetricsInformation(mi?.TransactionId);

            // The null-conditional call skips the event when nobody subscribes. Controller, not
            // this object, is passed as sender.
            PreferenceCreated?.Invoke(Controller,
                new PreferenceEventArgs(transactionId, preferenceId, result, mInfo));

            Controller.Logger.WriteLine(LogStatus.Debug,
                $"[API EVENT] CreateUserPreference: {type ?? ""} {strBldTags} Result: {result}", true);
            // This log runs after the handlers return, so an exception thrown by a subscriber also
            // skips both log lines.
            if (result == ApiCallResult.Failed)
            {
                Controller.Logger.WriteLine(LogStatus.Error,
                    $"[API EVENT] CreateUserPreference failed! RequestId={transactionId} Type={type ?? ""} Tag={strBldTags}", true);
            }
        }

        /// <summary>
        /// Handle JS callback to notify preference deletion.
        /// </summary>
        internal void OnJSPreferenceDeleted(uint transactionId, string preferenceId,
            ApiCallResult result, MetricsInformation mi = null)
        {
            // The reply has no tag data, so only the preference id is logged.
            if (PCS.ConfigAppSettings["EnableBenchmarks"] != null &&
                Convert.ToBoolean(PCS.ConfigAppSettings["EnableBenchmarks"].Value))
            {
                string timeStampMs = (DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond).ToString();
                Controller.Logger.WriteLine(LogStatus.Benchmark,
                    $"DeleteUserPreference|Response|{transactionId}|{preferenceId}|{timeStampMs.Substring(7, timeStampMs.Length-7)}",
                    false);
            }

            // Same order as the other handlers: end metrics, fetch the top entry, then raise the
            // event.
            Controller.SetMetrics(MetricsAction.End, mi);
            var mInfo = Controller.MetricsMgr?.GetTopMetricsInformation(mi?.TransactionId);
            // Uses the same PreferenceEventArgs shape as create and update, built from the
            // transaction id, preference id, result and metrics.
            PreferenceDeleted?.Invoke(Controller,
                new PreferenceEventArgs(transactionId, preferenceId, result, mInfo));

            Controller.Logger.WriteLine(LogStatus.Debug, $"[API EVENT] DeleteUserPreference: {preferenceId} Result: {result}", true);
            if (result == ApiCallResult.Failed)
            {
                Controller.Logger.WriteLine(LogStatus.Error,
                    $"[API EVENT] DeleteUserPreference failed! RequestId={transactionId} Id={preferenceId}", true);
            }
        }

        /// <summary>
        /// Handle JS callback to notify preference update.
        /// </summary>
        internal void OnJSPreferenceUpdated(uint transactionId, string preferenceId, string type,
            IList<string> tags, ApiCallResult result, MetricsInformation mi = null)
        {
            // As for creation, tags must not be null here, or the loop throws before the event is
            // raised.
            System.Text.StringBuilder strBldTags = new System.Text.StringBuilder(100);
            foreach (var tag in tags)
            {
                strBldTags.AppendFormat("{0},", tag);
            }
            if (PCS.ConfigAppSettings["EnableBenchmarks"] != null &&
                Convert.ToBoolean(PCS.ConfigAppSettings["EnableBenchmarks"].Value))
            {
                string timeStampMs = (DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond).ToString();
                Controller.Logger.WriteLine(LogStatus.Benchmark,
                    $"UpdateUserPreference|Response|{transactionId}|{preferenceId}|{type ?? "-"}|{strBldTags}|{timeStampMs.Substring(7, timeStampMs.Length-7)}",
                    false);
            }

            // Ends the record started by UpdateUserPreference under "PCSD_UpdateUserPreference".
            Controller.SetMetrics(MetricsAction.End, mi);
            var mInfo = Controller.MetricsMgr?.GetTopMetricsInformation(mi?.TransactionId);
            PreferenceUpdated?.Invoke(Controller,
                new PreferenceEventArgs(transactionId, preferenceId, result, mInfo));

            Controller.Logger.WriteLine(LogStatus.Debug,
                $"[API EVENT] UpdateUserPreference: {type ?? ""} {strBldTags} Result: {result}", true);
            if (result == ApiCallResult.Failed)
            {
                Controller.Logger.WriteLine(LogStatus.Error,
                    $"[API EVENT] UpdateUserPreference failed! RequestId={transactionId} Id={preferenceId} Type={type ?? ""} Tag={strBldTags}", true);
            }
        }

        /// <summary>
        /// Handle JS callback to notify preference receiving (getting).
        /// </summary>
        internal void OnJSPreferencesGotten(uint transactionId, string jsonValue, string preferenceId,
            string type, IList<string> tags, ApiCallResult result, MetricsInformation mi = null)
        {
            // Unlike the create and update handlers, this one accepts null tags and leaves the
            // text empty.
            System.Text.StringBuilder strBldTags = new System.Text.StringBuilder(100);
            if (tags != null)
            {
                foreach (var tag in tags)
                {
                    strBldTags.AppendFormat("{0},", tag);
                }
            }
            if (PCS.ConfigAppSettings["EnableBenchmarks"] != null &&
                Convert.ToBoolean(PCS.ConfigAppSettings["EnableBenchmarks"].Value))
            {
                // Empty type and tag text become "-", so a bulk get with no filter logs as "-|-".
                string cType = type;
                if (string.IsNullOrEmpty(cType))
                {
                    cType = "-";
                }
                string cTags = strBldTags.ToString();
                if (string.IsNullOrEmpty(cTags))
                {
                    cTags = "-";
                }
                string timeStampMs = (DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond).ToString();
                Controller.Logger.WriteLine(LogStatus.Benchmark,
                    $"GetUserPreferences|Response|{transactionId}|{preferenceId ?? "-"}|{cType}|{cTags}|{timeStampMs.Substring(7, timeStampMs.Length-7)}",
                    false);
            }

            Controller.SetMetrics(MetricsAction.End, mi);
            var mInfo = Controller.MetricsMgr?.GetTopMetricsInformation(mi?.TransactionId);
            // The event carries only the id, the returned JSON and the result. The preference id,
            // type and tags are used only for logging here.
            PreferenceGotten?.Invoke(Controller,
                new PreferenceValueEventArgs(transactionId, jsonValue, result, mInfo));

            Controller.Logger.WriteLine(LogStatus.Debug,
                $"[API EVENT] GetUserPreferences: {type ?? ""} {strBldTags} Result: {result}", true);
            // Single and bulk gets share this handler, so the error line shows an empty Id for
            // bulk requests.
            if (result == ApiCallResult.Failed)
            {
                Controller.Logger.WriteLine(LogStatus.Error,
                    $"[API EVENT] GetUserPreferences failed! RequestId={transactionId} Id={preferenceId ?? ""} Type={type ?? ""} Tag={strBldTags}", true);
            }
        }
        #endregion
    }
}
