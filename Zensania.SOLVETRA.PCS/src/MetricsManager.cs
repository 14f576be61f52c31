/*
 * Collects timed metrics for user actions, groups them by transaction, and writes each finished
 * transaction to telemetry and/or a JSON log file. SetMetrics registers actions under the key
 * "transactionId|lowercased action". The first action registered for a transaction becomes its top
 * action. When that top action ends, ConsolidateMetrics and ConsolidateProperties build the
 * durations and properties, Serialize writes them out, and every entry of the transaction is
 * removed. The log file gets its opening brace in the constructor, metadata plus a "transactions"
 * array on the first write, and a closing "]}" with indenting in Close, which the _closed flag
 * lets run only once. Separately, each loaded web view receives the cache and enabled flags
 * through script calls made from a timer.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Windows.Forms;
using System.Linq;
using Newtonsoft.Json;
using CefSharp;

namespace Zensania.SOLVETRA.PCS
{
	internal class MetricsManager : IMetrics
	{
		#region Private Constants

		/// <summary>
		/// Prepended to the action name to form the Data key under which an End call stores its
		/// JSON payload. GetTransactionJSON writes values under keys with this prefix unquoted, as
		/// raw JSON.
		/// </summary>
		private const string COUNTER_PREFIX = "data_";
		/// <summary>
		/// Suffix of the log file name. The full name is
		/// "&lt;sessionId&gt;_&lt;milliseconds&gt;_metrics.json".
		/// </summary>
		private const string LOGFILENAME = "_metrics.json";

		#endregion

		#region Private Member Variables

		/// <summary>
		/// Key is transaction id, a pipe, then the lowercased action, e.g. "T1|all". It holds at
		/// most one entry per lowercased action of a transaction, so a later call with the same key
		/// reuses the stored instance.
		/// </summary>
		private IDictionary<string, MetricsInformation> _dicTransactions;
		/// <summary>
		/// Lists are in registration order, so index 0 is always the top action of the transaction.
		/// </summary>
		private IDictionary<string, IList<MetricsInformation>> _dicAllTransactions;	// Transaction actions per transaction
		/// <summary>
		/// Holds the lowercased action text. SetMetrics compares an ending action against it to
		/// decide when to serialize.
		/// </summary>
		private IDictionary<string, string> _dicTransactionAction;                  // Top action for each transaction
		/// <summary>
		/// Null means no filtering. Entries are lowercased so they can be compared with
		/// MainAction.ToLower().
		/// </summary>
		private ISet<string> _setMainActionFilters;
		/// <summary>
		/// Action of the most recent SetMetrics call for any transaction. It is set even when the
		/// call is then filtered out, and it stays null until the first call.
		/// </summary>
		private string _lastSubAction;
		private string _logDir;
		/// <summary>
		/// Set on the first write to the file. It decides whether a transaction needs a leading
		/// comma, and whether Close finishes the JSON or deletes the file.
		/// </summary>
		private bool _metaDataLogged;
		private bool _closed;

		#endregion

		#region Public Properties

		public bool MetricsEnabled => Enabled;

		#endregion

		#region Internal Properties

		internal string SessionId { get; private set; }
		internal string TransactionId { get; private set; }
		internal string MainAction { get; private set; }
		/// <summary>
		/// Joins the filters with commas and drops the trailing comma, so {"a","b"} gives "a,b" in
		/// set enumeration order. Returns null when there is no filter.
		/// </summary>
		internal string MainActionFilterStr
		{
			get
			{
				if ((_setMainActionFilters != null) && (_setMainActionFilters.Count > 0))
				{
					StringBuilder sbFilters = new StringBuilder(100);
					foreach (string filter in _setMainActionFilters)
					{
						sbFilters.Append(filter + ",");
					}
					sbFilters.Remove(sbFilters.Length - 1, 1);
					return sbFilters.ToString();
				}
				return null;
			}
		}
		#endregion

		#region Private Properties

		private PCSController Controller { get; set; }
		private Log Logger { get; set; }
		private string LogFilePath { get; set; }
		internal bool DisableRestCache { get; private set; }
		#endregion

		#region Private / Protected Fields

		/// <summary>
		/// Read once when the type is initialized. A missing setting means false, while text that
		/// Convert.ToBoolean cannot parse makes type initialization fail.
		/// </summary>
		private static bool _ENABLED = PCS.MetricsAppSettings["Enabled"] != null && Convert.ToBoolean(PCS.MetricsAppSettings["Enabled"].Value);
		private static bool _EXCLUDESUBACTIONCOUNTERS = PCS.MetricsAppSettings["ExcludeSubActionCounters"] != null && Convert.ToBoolean(PCS.MetricsAppSettings["ExcludeSubActionCounters"].Value);
		private static bool _LOGTOAI = PCS.MetricsAppSettings["LogToAppInsights"] != null && Convert.ToBoolean(PCS.MetricsAppSettings["LogToAppInsights"].Value);
		private static bool _LOGTOFILE = PCS.MetricsAppSettings["LogToFile"] != null && Convert.ToBoolean(PCS.MetricsAppSettings["LogToFile"].Value);

		#endregion

		#region Internal Properties

		/// <summary>
		/// Backed by static fields, so a change through any of these setters affects every
		/// instance.
		/// </summary>
		internal static bool Enabled
		{
			get { return _ENABLED; }
			set { _ENABLED = value; }
		}

		internal static bool LogToAI
		{
			get { return _LOGTOAI; }
			set { _LOGTOAI = value; }
		}

		internal static bool LogToFile
		{
			get { return _LOGTOFILE; }
			set { _LOGTOFILE = value; }
		}

		internal static bool ExcludeSubActionCounters
		{
			get { return _EXCLUDESUBACTIONCOUNTERS; }
			set { _EXCLUDESUBACTIONCOUNTERS = value; }
		}

		#endregion

		#region Constructors / Destructor

		/// <summary>
		/// The filter is chosen in this order. A non-null set argument wins, and if it is empty no
		/// filter is used and the setting is ignored. Otherwise the FilterByMainAction setting is
		/// used. A failure anywhere is logged and leaves the instance partly initialized.
		/// </summary>
		internal MetricsManager(PCSController controller, string logDir, string sessionId = null, HashSet<string> mainActionFilter = null, bool disableRestCache = false)
		{
			try
			{
				// Metrics files go to a "metrics" subfolder of the given log directory.
				_logDir = Path.Combine(logDir, "metrics");
				_dicTransactions = new Dictionary<string, MetricsInformation>();
				_dicAllTransactions = new Dictionary<string, IList<MetricsInformation>>();
				_dicTransactionAction = new Dictionary<string, string>();

				DisableRestCache = disableRestCache;
				Controller = controller;
				Logger = controller.Logger;

				if (mainActionFilter != null)
				{
					if (mainActionFilter.Count > 0)
					{
						// Null or empty names are dropped, and the rest are lowercased to match
						// the comparison in SetMetrics.
						var filterList = mainActionFilter.Where(mainAction => !string.IsNullOrEmpty(mainAction)).Select(m => m.ToLower());
						_setMainActionFilters = new HashSet<string>(filterList);
					}
				}
				else
				{
					var setting = PCS.MetricsAppSettings["FilterByMainAction"];
					if (setting != null)
					{
						var mainActionsStr = setting.Value.ToString();
						if (!string.IsNullOrEmpty(mainActionsStr))
						{
							// Each entry is trimmed, so "a, b" filters on "a" and "b".
							var mainActionListStr = mainActionsStr.ToLower().Split(',').Select(m => m.Trim());
							_setMainActionFilters = new HashSet<string>(mainActionListStr);
						}
					}
				}

				// Precedence is the argument, then the SessionIdentifier setting, then a new GUID.
				SessionId = !string.IsNullOrEmpty(sessionId) 
					? sessionId 
					: (PCS.MetricsAppSettings["SessionIdentifier"] != null && !string.IsNullOrEmpty(PCS.MetricsAppSettings["SessionIdentifier"].Value)) 
					? PCS.MetricsAppSettings["SessionIdentifier"].Value 
					: Guid.NewGuid().ToString();

				RegisterToLoadedViews();

				if (LogToFile)
				{
					try
					{
						DirectoryInfo di = new DirectoryInfo(_logDir);
						if (!di.Exists)
						{
							Directory.CreateDirectory(_logDir);
						}

						DateTime utc = DateTime.Now.ToUniversalTime();
						// Ticks count from year 0001, so this is milliseconds since then, not the
						// Unix-epoch value that SetMetrics computes.
						ulong timestampMilliSecs = System.Convert.ToUInt64(utc.Ticks / TimeSpan.TicksPerMillisecond);

						LogFilePath = Path.Combine(_logDir, string.Format("{0}_{1}{2}", SessionId, timestampMilliSecs, LOGFILENAME));
						// FileMode.Create truncates any existing file of that name, so the file
						// starts as just "{". Disposing the writer already closes fs, so the Close
						// and Dispose calls after it do nothing more.
						FileStream fs = new FileStream(LogFilePath, FileMode.Create, FileAccess.ReadWrite, FileShare.Read);
						using (StreamWriter sw = new StreamWriter(fs))
						{
							sw.AutoFlush = true;

							// Start JSON mandatory information and required by Sumo Logic.
							sw.Write("{");
						}
						fs.Close();
						fs.Dispose();
					}
					catch (Exception e)
					{
						Logger.WriteLine(LogStatus.InternalError, "Cannot create metrics log file. " + e.Message, true);
					}
				}
			}
			catch (Exception e)
			{
				Logger.WriteLine(LogStatus.InternalError, "Cannot create the MetricsManager instance. " + e.Message, true);
			}
		}


		/// <summary>
		/// Close is guarded by _closed, so an explicit Close followed by finalization runs the body
		/// once.
		/// </summary>
		~MetricsManager()
		{
			Close();
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Sets _closed before doing any work, so a failed attempt is not retried. If no
		/// transaction was written, the file holds only "{" and is deleted. Any exception, such as
		/// text that does not parse as JSON, is only logged.
		/// </summary>
		public void Close()
		{
			if (_closed)
			{
				return;
			}
			_closed = true;

			if (LogToFile)
			{
				try
				{
					// If we serialized metrics, let's close the JSON and pretty print it.
					if (_metaDataLogged)
					{
						// Close the JSON file with an array of transaction metrics
						using (FileStream fs = new FileStream(LogFilePath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
						{
							using (StreamWriter sw = new StreamWriter(fs))
							{
								sw.AutoFlush = true;
								// Ends the transactions array and the outer object opened in the
								// constructor.
								sw.Write("]}");
							}
						}

						// JSON pretty print the log file
						string filecontent = string.Empty;
						using (FileStream fs = new FileStream(LogFilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
						{
							using (StreamReader sr = new StreamReader(fs))
							{
								filecontent = sr.ReadToEnd();
							}
						}
						// Round-trips the text through a parsed JSON token to rewrite it indented.
						// This only works if every appended piece forms valid JSON.
						filecontent = JsonConvert.SerializeObject(JsonConvert.DeserializeObject(filecontent), Formatting.Indented);
						using (FileStream fs = new FileStream(LogFilePath, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
						{
							using (StreamWriter sw = new StreamWriter(fs))
							{
								sw.AutoFlush = true;
								sw.Write(filecontent);
							}
						}
					}
					else
					{
						// Delete the metrics log file
						(new FileInfo(LogFilePath)).Delete();
					}
				}
				catch (Exception e)
				{
					Controller.Logger.WriteLine(LogStatus.InternalError, "Error serializing Metrics JSON to file - " + e.Message, true);
				}
			}
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// For each of the four views, it subscribes to ViewLoaded if the view is not loaded yet,
		/// or handles it at once if it is. An exception, for example from a null view, stops the
		/// remaining registrations and is logged.
		/// </summary>
		private void RegisterToLoadedViews()
		{
			try
			{
				PCSUserControl view = null;

				view = Controller.BrowseContentManager.ContentView;
				if (!view.Loaded)
				{
					view.ViewLoaded += OnViewLoaded;
				}
				else
				{
					OnViewLoaded(view, null);
				}

				view = Controller.ConfigurationManager.ConfigurationView;
				if (!view.Loaded)
				{
					view.ViewLoaded += OnViewLoaded;
				}
				else
				{
					OnViewLoaded(view, null);
				}

				view = Controller.SwitchItemManager.SwitchItemView;
				if (!view.Loaded)
				{
					view.ViewLoaded += OnViewLoaded;
				}
				else
				{
					OnViewLoaded(view, null);
				}

				view = Controller.LoginManager.LoginView;
				if (!view.Loaded)
				{
					view.ViewLoaded += OnViewLoaded;
				}
				else
				{
					OnViewLoaded(view, null);
				}
			}
			catch (Exception e)
			{
				Logger.WriteLine(LogStatus.InternalError, "Failed to register on web views : " + e.Message, true);
			}
		}


		/// <summary>
		/// Runs on the view's UI thread through BeginInvoke when called from another thread. It
		/// unsubscribes so that a later load of the same view does not schedule the timer again
		/// through this handler.
		/// </summary>
		private void OnViewLoaded(object view, EventArgs e)
		{
			PCSUserControl webView = view as PCSUserControl;

			void action()
			{
				// We will disconnect from the event.
				webView.ViewLoaded -= OnViewLoaded;
				
				Logger.WriteLine(LogStatus.Debug, "Metrics manager - View '" + webView.Name + "' is loaded.", false);
				// The timer is named per view and passes the view back as state to
				// OnMetricsViewLoadedTimer.
				Controller.TimerManager.AddTimer("Metrics_viewloaded_" + webView.Name, OnMetricsViewLoadedTimer, -1, 10, webView);
			}

			try
			{
				if (webView.InvokeRequired)
				{
					webView.BeginInvoke(new Action(action));
				}
				else
				{
					action();
				}
			}
			catch (Exception exc)
			{
				Logger.WriteLine(LogStatus.InternalError, "Error notifying webview '" + webView.Name + "' : " + exc.Message, true);
			}
		}

		/// <summary>
		/// Sends two calls to the page on the view's thread. Booleans are lowercased, so "True"
		/// becomes the JavaScript literal true, giving "&lt;JsPCS&gt;.disableRestCache(false);" for
		/// example. Enabled is read when the timer runs, not when the view loaded.
		/// </summary>
		private void OnMetricsViewLoadedTimer(object o)
		{
			PCSUserControl webView = o as PCSUserControl;

			void action()
			{
				Logger.WriteLine(LogStatus.Debug, "Metrics manager - View '" + webView.Name + "' loaded timer executed.", false);

				string script = PCS.ConfigAppSettings["JsPCS"].Value + ".disableRestCache(" + DisableRestCache.ToString().ToLower() + ");";
				webView.CallJavascript(script);

				script = PCS.ConfigAppSettings["JsPCS"].Value + ".setMetricsEnabled(" + Enabled.ToString().ToLower() + ");";
				webView.CallJavascript(script);
			}

			if (webView.InvokeRequired)
			{
				webView.BeginInvoke(new Action(action));
			}
			else
			{
				action();
			}
		}

		/// <summary>
		/// Uses the given id, or the current TransactionId, combined with _lastSubAction, which may
		/// belong to another transaction. Returns null once the transaction has been serialized and
		/// removed, or when the action was filtered out. Before any SetMetrics call, ToLower on
		/// null throws, and the exception is logged before returning null.
		/// </summary>
		internal MetricsInformation GetLastMetricsInformation(string transactionId = null)
		{
			string transId = string.IsNullOrEmpty(transactionId) ? TransactionId : transactionId;
			
			try
			{
				Controller.Logger.WriteLine(LogStatus.Debug, "MetricsManager.GetLastMetricsInformation - TransactionId: " + transId);
				string key = transId + "|" + _lastSubAction.ToLower();
				if (_dicTransactions.ContainsKey(key))
				{
					return _dicTransactions[key];
				}
			}
			catch (Exception e)
			{
				Logger.WriteLine(LogStatus.InternalError, "Cannot get the last metrics information " + transId + " : " + e.Message, true);
			}
			return null;
		}

		/// <summary>
		/// Scans the transaction's list for the entry whose lowercased action equals the stored top
		/// action, which is normally index 0. Returns null for unknown or already serialized
		/// transactions.
		/// </summary>
		internal MetricsInformation GetTopMetricsInformation(string transactionId)
		{
			try
			{
				if (!string.IsNullOrEmpty(transactionId) && _dicAllTransactions.ContainsKey(transactionId) && _dicTransactionAction.ContainsKey(transactionId))
				{
					Controller.Logger.WriteLine(LogStatus.Debug, "MetricsManager.GetTopMetricsInformation - TransactionId: " + transactionId);

					var allTransactions = _dicAllTransactions[transactionId];
					for (int i = 0; i < allTransactions.Count; i++)
					{
						if (allTransactions[i].Action.ToLower() == _dicTransactionAction[transactionId])
						{
							return allTransactions[i];
						}
					}
				}
			}
			catch (Exception e)
			{
				Logger.WriteLine(LogStatus.InternalError, "Cannot get top metrics information " + transactionId + " : " + e.Message, true);				
			}
			return null;
		}

		/// <summary>
		/// Searches every pending transaction for entries whose MainAction matches exactly,
		/// case-sensitive, and whose action is "all" in any case. The query is enumerated twice.
		/// With several matches it warns and returns the last in dictionary-then-list order.
		/// </summary>
		internal MetricsInformation GetTopReferringMetricsInformation(string mainAction)
		{
			if (string.IsNullOrEmpty(mainAction))
			{
				return null;
			}

			try
			{
				Controller.Logger.WriteLine(LogStatus.Debug, "MetricsManager.GetTopReferringMetricsInformation - MainAction: " + mainAction);

				var metricsList = _dicAllTransactions
					.SelectMany(keyPair => keyPair.Value, (keyPair, metricsInfo) => new { keyPair, metricsInfo })
					.Where(e => e.metricsInfo.MainAction == mainAction && e.metricsInfo.Action.ToLower() == "all")
					.Select(e => e.metricsInfo);

				var count = metricsList.Count();
				if (count > 1)
				{
					Controller.Logger.WriteLine(LogStatus.Warning, $"Returning more than one top referring metrics information for a main action.");
				}

				return count > 0
					? metricsList.Last()
					: null;
			}
			catch (Exception e)
			{
				Logger.WriteLine(LogStatus.InternalError, "Metrics GetTopReferringMetricsInformation - " + e.Message, true);
				return null;
			}
		}

		/// <summary>
		/// Maps each action to EndTime minus StartTime, e.g. Start 1000 and End 1250 gives 250.
		/// Keys do not collide, because a transaction holds one entry per lowercased action. On an
		/// exception the entries gathered so far are still returned.
		/// </summary>
		private IDictionary<string, double> ConsolidateMetrics(string transactionId)
		{
			var dicMetrics = new Dictionary<string, double>();
			try
			{
				if (_dicAllTransactions.ContainsKey(transactionId))
				{
					foreach (MetricsInformation m in _dicAllTransactions[transactionId])
					{
						dicMetrics.Add(m.Action, m.EndTime - m.StartTime);
					}
				}
			}
			catch (Exception e)
			{
				Logger.WriteLine(LogStatus.InternalError, "Error consolidating the metrics " + transactionId + " : " + e.Message, true);
			}
			return dicMetrics;
		}

		/// <summary>
		/// Builds string properties from controller data, the transaction's identity and each
		/// action's stored Data payloads. An exception, such as a payload that is not JSON or a key
		/// added twice, ends the loop, and the partial dictionary is returned.
		/// </summary>
		private IDictionary<string, string> ConsolidateProperties(string transactionId)
		{
			var dicProps = new Dictionary<string, string>();
			try
			{
				dicProps.Add("culture", Controller.CultureCode);
				dicProps.Add("pcsversion", Controller.WebAppVersion);
				dicProps.Add("pcsdesktopversion", Controller.DesktopVersion);
				dicProps.Add("postype", Controller.POSType.ToString());
				dicProps.Add("posversion", Controller.POSVersion.ToString());
				if (_dicAllTransactions.ContainsKey(transactionId))
				{
					var metricsList = _dicAllTransactions[transactionId];
					// Defaults to the top action. It is replaced only when exactly one entry has
					// the action "all"; with zero or several, the top action is kept.
					var metricsInfo = metricsList[0];

					var newMetricsFilteredList = metricsList.Where(transEntry => transEntry.Action.ToLower() == "all");
					if (newMetricsFilteredList.Count() == 1)
					{
						metricsInfo = newMetricsFilteredList.ElementAt(0);
					}

					dicProps.Add("transactionId", metricsInfo.TransactionId);
					dicProps.Add("groupId", metricsInfo.GroupId ?? "");
					dicProps.Add("action", metricsInfo.MainAction);

					dicProps.Add("sessionid", SessionId);

					foreach (MetricsInformation m in metricsList)
					{
						foreach (var entry in m.Data)
						{
							dynamic parsedJsonContext = JsonConvert.DeserializeObject(entry.Value);
							// With counters present and ExcludeSubActionCounters set, a payload
							// without context matches neither branch below, so it is dropped.
							bool logCounters = parsedJsonContext?.counters != null && !ExcludeSubActionCounters;
							bool hasContext = parsedJsonContext?.context != null;

							if (logCounters || hasContext)
							{
								if (logCounters)
								{
									// Stores only the counters object as compact JSON, e.g.
									// {"counters":{"n":3}} becomes {"n":3} under "data_<action>".
									string jsonCountersString = JsonConvert.SerializeObject(parsedJsonContext.counters, Formatting.None) ?? "";
									dicProps.Add(entry.Key, jsonCountersString);
								}

								if (!hasContext)
								{
									// Counters were already stored and no context follows, so this
									// moves on to the next payload.
									continue;
								}

								dynamic jsonContext = parsedJsonContext.context;

								dynamic jsonCatalog = jsonContext.catalog;
								if (jsonCatalog != null)
								{
									dynamic company = jsonCatalog.company;
									// These keys are set by index, so a later entry carrying a
									// context with a catalog replaces the earlier values.
									dicProps["companyCode"] = company != null ? company.ToString() : "";

									dynamic code = jsonCatalog.code;
									dicProps["catalogCode"] = code != null ? code.ToString() : "";

									dynamic version = jsonCatalog.version;
									dicProps["catalogVersion"] = version != null ? version.ToString() : "";
								}

								dynamic jsonProduct = jsonContext.product;
								if (jsonProduct != null)
								{
									dynamic code = jsonProduct.code;
									dicProps["productCode"] = code != null ? code.ToString() : "";

									dynamic orderCode = jsonProduct.orderCode;
									dicProps["productOrderCode"] = orderCode != null ? orderCode.ToString() : "";

									dynamic itemType = jsonProduct.itemType;
									dicProps["productItemType"] = itemType != null ? itemType.ToString() : "";
								}

								// The count and switch values are copied as their token text.
								// switchState and switchReport are later written unquoted as JSON.
								dynamic productCount = jsonContext.productsCount;
								if (productCount != null)
								{
									dicProps["productsCount"] = productCount.ToString();
								}

								dynamic wallCount = jsonContext.wallsCount;
								if (wallCount != null)
								{
									dicProps["wallsCount"] = wallCount.ToString();
								}

								dynamic switchState = jsonContext.switchState;
								if (switchState != null)
								{
									dicProps["switchState"] = switchState.ToString();
								}

								dynamic switchReport = jsonContext.switchReport;
								if (switchReport != null)
								{
									dicProps["switchReport"] = switchReport.ToString();
								}
							}
							else if (!ExcludeSubActionCounters)
							{
								// The raw payload text is kept under its "data_" key, which
								// GetTransactionJSON writes unquoted.
								dicProps.Add(entry.Key, entry.Value ?? "");
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				Logger.WriteLine(LogStatus.InternalError, "Error consolidating properties " + transactionId + " : " + e.Message, true);
			}
			return dicProps;
		}

		/// <summary>
		/// Consolidation runs even when no destination is active. Errors from the file branch are
		/// wrapped, rethrown, and logged by the outer catch, so they never reach SetMetrics.
		/// </summary>
		private void Serialize(string transactionId)
		{
			try
			{
				if (!LogToAI && !LogToFile)
				{
					Logger.WriteLine(LogStatus.Warning, "Metrics information not serialized since no logging destination activated.");
				}

				// Consolidate all the top level actions that were measured under a given transaction (group)
				var dictMetrics = ConsolidateMetrics(transactionId);
				var dictProps = ConsolidateProperties(transactionId);

				// To app insights 
				if (LogToAI)
				{
					Telemetry.TrackEvent("SOLVETRA Metrics", dictProps, dictMetrics);
				}

				// To file
				if (LogToFile)
				{
					try
					{
						using (FileStream fs = new FileStream(LogFilePath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
						{
							using (StreamWriter sw = new StreamWriter(fs))
							{
								sw.AutoFlush = true;

								bool firstTransaction = false;
								// The flag is set before writing, so it stays true even if the
								// write fails.
								if (!_metaDataLogged)
								{
									firstTransaction = true;

									// It's the first transaction, let's log also the meta-data
									_metaDataLogged = true;
									string json = GetMetaDataJSON(dictProps);
									// Continues the "{" written by the constructor. After Close
									// the file reads
									// {"culture":...,"sessionid":"...","transactions":[{...},{...}]}.
									sw.Write(json + ",\"transactions\":[");
								}

								// Log the transaction and its metrics
								string metricsOut = GetTransactionJSON(transactionId, dictProps, dictMetrics, firstTransaction);
								sw.Write(metricsOut);
							}
						}
					}
					catch (Exception e)
					{
						throw new Exception("Error logging metrics to log file " + transactionId + " : " + e.Message, e);
					}
				}
			}
			catch (Exception e)
			{
				Logger.WriteLine(LogStatus.InternalError, "Error serializing metrics information " + transactionId + " : " + e.Message, true);
			}
		}

		// Returns metrics meta data in JSON format.
		private string GetMetaDataJSON(IDictionary<string, string> props)
		{
			// Copies the five environment properties with their values inserted as is. It ends
			// with sessionid and no trailing comma, so the caller can append
			// ",\"transactions\":[".
			StringBuilder sbJSON = new StringBuilder(200);
			try
			{
				foreach (var p in props)
				{
					if ((p.Key == "culture")
						|| (p.Key == "pcsversion")
						|| (p.Key == "pcsdesktopversion")
						|| (p.Key == "postype")
						|| (p.Key == "posversion"))
					{
						sbJSON.Append("\"" + p.Key + "\":\"" + p.Value + "\",");
					}
				}
				sbJSON.Append("\"sessionid\":\"" + SessionId + "\"");
			}
			catch (Exception e)
			{
				Logger.WriteLine(LogStatus.InternalError, "Error getting metrics meta data : " + e.Message, true);
			}
			return sbJSON.ToString();
		}

		// Returns a transaction's metrics in JSON format.
		private string GetTransactionJSON(string transactionId, IDictionary<string, string> props, IDictionary<string, double> metrics, bool firstTransaction)
		{
			// Every transaction but the first is preceded by a comma, to separate array elements.
			// Keys that Serialize already wrote as metadata are skipped, and other values are
			// quoted and escaped by JsonConvert.ToString.
			StringBuilder sbJSON = new StringBuilder(2000);
			try
			{
				// The log file will contain a JSON array of objects of the form 'transactionId' with a JSON object with metrics
				if (!firstTransaction)
				{
					sbJSON.Append(",");
				}

				sbJSON.Append("{");
				sbJSON.Append("\"transactionId\":\"" + transactionId + "\",");

				foreach (var p in props)
				{
					// Ignore properties that go as metadata fields.
					// Counter entries are written as raw JSON values.
					if (p.Key.StartsWith(COUNTER_PREFIX))
					{
						sbJSON.Append("\"" + p.Key + "\":" + p.Value + ",");
					}
					else
					{
						switch (p.Key)
						{
							case "culture":
							case "pcsversion":
							case "pcsdesktopversion":
							case "postype":
							case "posversion":
							case "sessionid":
							case "transactionId":
								// Already logged previously as meta data
								continue;

							case "switchState":
							case "switchReport":
								// This ones are sent as JSON
								sbJSON.Append("\"" + p.Key + "\":" + p.Value + ",");
								continue;
						}
						sbJSON.Append("\"" + p.Key + "\":" + JsonConvert.ToString(p.Value) + ",");
					}
				}
				sbJSON.Append("\"metrics\":{");
				foreach (var m in metrics)
				{
					// Each duration is written as a number, e.g. {"all":250,"load":120}. The
					// removal after the loop drops the last trailing comma.
					sbJSON.Append(string.Format("\"{0}\":{1},", m.Key, m.Value));
				}
				sbJSON.Remove(sbJSON.Length - 1, 1);
				sbJSON.Append("}");
				sbJSON.Append("}");
			}
			catch (Exception e)
			{
				Logger.WriteLine(LogStatus.InternalError, "Error getting metrics transaction's JSON " + transactionId + " : " + e.Message, true);
			}
			return sbJSON.ToString();
		}

		#endregion

		#region IMetrics Implementation

		/// <summary>
		/// Forwards the interface call to Close, so it shares the same run-once guard.
		/// </summary>
		public void CloseMetrics()
		{
			Close();
		}

		/// <summary>
		/// Records a Start or End timestamp for an action and, when the transaction's top action
		/// ends, serializes and clears the whole transaction. Missing fields are only logged, and
		/// processing continues. Unlike the other methods, exceptions are logged and then rethrown
		/// to the caller.
		/// </summary>
		public void SetMetrics(MetricsAction action, MetricsInformation metricsInfo, string jsonData = null, ulong? timer = null)
		{
			try
			{
				if (metricsInfo == null)
				{
					Logger.WriteLine(LogStatus.Error, "Invalid JSON data provided for metrics!", true);
					return;
				}

				DateTime utc;
				DateTime refTimeDate;
				ulong timestampMilliSecs;

				// Use preset timer if any is provided
				if (timer == null)
				{
					utc = DateTime.Now.ToUniversalTime();
					refTimeDate = new DateTime(1970, 1, 1, 0, 0, 0);
					// Milliseconds since the Unix epoch, unless the caller supplies its own timer
					// value.
					timestampMilliSecs = Convert.ToUInt64((utc - refTimeDate).Ticks / TimeSpan.TicksPerMillisecond);
				}
				else
				{
					timestampMilliSecs = timer.GetValueOrDefault();
				}

				// Validate properties that always need to be set
				if (action == MetricsAction.None)
					Logger.WriteLine(LogStatus.Error, "Missing 'action' for setting metrics!", true);
				if (metricsInfo.MainAction == null)
					Logger.WriteLine(LogStatus.Error, "Missing 'mainAction' for setting metrics!", true);
				if (metricsInfo.Action == null)
					Logger.WriteLine(LogStatus.Error, "Missing 'action' for setting metrics!", true);
				if (String.IsNullOrEmpty(metricsInfo.TransactionId))
					Logger.WriteLine(LogStatus.Error, "No transaction identifier provided in metrics information!", true);

				// These are updated before the filter check, so a filtered call still changes what
				// GetLastMetricsInformation looks up. With a filter active, a null MainAction
				// throws on ToLower.
				TransactionId = metricsInfo.TransactionId;
				MainAction = metricsInfo.MainAction;
				_lastSubAction = metricsInfo.Action;

				if ((_setMainActionFilters != null) && !_setMainActionFilters.Contains(MainAction.ToLower()))
				{
					return;
				}

				string key = TransactionId + "|" + _lastSubAction.ToLower();
				// Only the first info object for a key is stored. Later calls for the same key
				// write their times onto that stored instance and ignore the new object. Once a
				// transaction has been removed, a later call for the same id starts a new
				// transaction with that action as its top.
				if (!_dicTransactions.ContainsKey(key))
				{
					_dicTransactions.Add(key, metricsInfo);
					if (!_dicAllTransactions.ContainsKey(TransactionId))
					{
						_dicTransactionAction.Add(TransactionId, metricsInfo.Action.ToLower());
						_dicAllTransactions.Add(TransactionId, new List<MetricsInformation> { metricsInfo });
					}
					else
					{
						_dicAllTransactions[TransactionId].Add(metricsInfo);
					}
				}

				Logger.WriteLine(LogStatus.Metrics, string.Format("main action: '{0}' action: '{1}' transactionId: '{2}' groupId: '{3}' sessionId: '{4}' timer-{5}: '{6}'", MainAction, _lastSubAction, TransactionId, metricsInfo.GroupId ?? string.Empty, SessionId, action, timestampMilliSecs));

				bool topActionCompleted = false;
				MetricsInformation metrics = _dicTransactions[key];
				if (action == MetricsAction.Start)
				{
					metrics.StartTime = timestampMilliSecs;
				}
				else if (action == MetricsAction.End)
				{
					// Uses the stored action's original casing, e.g. "data_Load". Only the first
					// payload per action is kept, and a second one is logged as duplicated.
					string propKey = COUNTER_PREFIX + metrics.Action;
					if (!string.IsNullOrEmpty(jsonData))
					{
						if (!metrics.Data.ContainsKey(propKey))
						{
							metrics.Data.Add(propKey, jsonData);
						}
						else
						{
							Logger.WriteLine(LogStatus.Error, string.Format("Duplicated counter information captured for this action: {0}", metrics), true);
						}
					}

					metrics.EndTime = timestampMilliSecs;
					var metricsTimeElapsed = metrics.EndTime - metrics.StartTime;

					Logger.WriteLine(LogStatus.Metrics, string.Format("=> main action: '{0}' action: '{1}' transactionId: '{2}' sessionId: '{3}' TOTAL: {4}ms", MainAction, _lastSubAction, TransactionId, SessionId, metricsTimeElapsed));

					// Top level action ends: when the first action registered for a given transaction completes,
					// we will serialize its metrics along with all the ones that belong to the transaction.
					if (_dicTransactionAction.ContainsKey(metrics.TransactionId))
					{
						// Only the end of the top action triggers serialization. Sub-actions just
						// get their EndTime, e.g. Start 1000 and End 1250 logs TOTAL: 250ms.
						topActionCompleted = _dicTransactionAction[metrics.TransactionId] == metrics.Action.ToLower();
					}
				}

				if (topActionCompleted)
				{
					Serialize(TransactionId);

					// Let's remove metrics from the dictionaries
					foreach (MetricsInformation m in _dicAllTransactions[TransactionId])
					{
						// Removes each action's key so that a reused transaction id starts fresh.
						_dicTransactions.Remove(TransactionId + "|" + m.Action.ToLower());
					}
					_dicAllTransactions.Remove(TransactionId);
					_dicTransactionAction.Remove(TransactionId);
				}
			}
			catch (Exception e)
			{
				Logger.WriteLine(LogStatus.InternalError, string.Format("Exception setting a metrics information {0} : {1}", metricsInfo, e.Message), true);
				throw;
			}
		}
		#endregion
	}
}
