using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Extensibility;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;

namespace Zensania.SOLVETRA.PCS {

    /// <summary>
    /// Telemetry tracker for Microsoft Application Insights.
    /// </summary>
    internal static class Telemetry {

        /// <summary>Telemetry Key.</summary>
        private static string _telemetryKey = PCS.MetricsAppSettings["TelemetryId"] != null && !string.IsNullOrEmpty(PCS.MetricsAppSettings["TelemetryId"].Value.ToString()) ? PCS.MetricsAppSettings["TelemetryId"].Value.ToString() : null;

        /// <summary>Telemetry Client.</summary>
        private static TelemetryClient _telemetry = GetAppInsightsClient();

        /// <summary>
        /// Gets a value whether telemetry is enabled.
        /// </summary>
        /// <remarks>Telemetry is true once its client is made, and it is disabled in the event of any errors.</remarks>
        internal static bool Enabled { get; set; } = _telemetry != null;

        /// <summary>
        /// Set or remove the telemetry key for the client tracking instance.
        /// </summary>
        internal static string TelemetryKey {
            // Static field initializers run in order, so _telemetryKey is set before
            // GetAppInsightsClient reads TelemetryKey.
            get {
                return _telemetryKey;
            }
            set {
                // Reinitialize client when a new key is set.
                _telemetryKey = value;
                // The old client's configuration and channel are disposed once it is replaced.
                TelemetryClient old = _telemetry;
                _telemetry = GetAppInsightsClient();
                old?.TelemetryConfiguration.Dispose();
            }
        }

        /// <summary>
        /// Create Microsoft Application Insights client instance.
        /// </summary>
        /// <returns>Application Insights client.</returns>
        private static TelemetryClient GetAppInsightsClient() {

            try {
                TelemetryConfiguration config = new TelemetryConfiguration();

                // Set PCS instrumentation key.
                config.InstrumentationKey = TelemetryKey ?? "00000000-0000-0000-0000-000000000000";

                // set custom server telemetry channel.
                config.TelemetryChannel = new Microsoft.ApplicationInsights.WindowsServer.TelemetryChannel.ServerTelemetryChannel();

                // Developer mode when a debugger is attached
                config.TelemetryChannel.DeveloperMode = Debugger.IsAttached;

                // Create Application Insights telemetry client.
                return new TelemetryClient(config) {
                    Context = {
                        Component = {
                                Version = Assembly.GetEntryAssembly().GetName().Version.ToString()
                        },
                        Session = {
                                Id = Guid.NewGuid().ToString()
                        },
                        User = {
                                Id = (Environment.UserName + Environment.MachineName).GetHashCode().ToString()
                        },
                        Device = {
                                OperatingSystem = Environment.OSVersion.ToString()
                        }
                    },
                    InstrumentationKey = config.InstrumentationKey
                };

            } catch (Exception) {
                // Any setup failure turns telemetry off for the process; setting TelemetryKey
                // later does not turn Enabled back on.
                Enabled = false;
                return null;
            }
        }

        /// <summary>
        /// Send event logs to Application Insights.
        /// </summary>
        /// <param name="evtName">event name.</param>
        /// <param name="properties">event log properties.</param>
        internal static void TrackEvent(string evtName, IDictionary<string, string> properties = null,
            IDictionary<string, double> metrics = null) {

            try {
                if (Enabled) {
                    // If setup failed, _telemetry is null, and Enabled being false is what keeps
                    // this call from being reached.
                    _telemetry.TrackEvent(evtName, properties, metrics);
                    // Flushing after every event costs a send per call but keeps events from being
                    // lost if the process ends abruptly.
                    Flush();
                }
            } catch (Exception) {
            }
        }

        /// <summary>
        /// Track application exception.
        /// </summary>
        /// <param name="ex">Exception info.</param>
        /// <param name="properties">Event log properties.</param>
        internal static void TrackException(Exception ex, IDictionary<string, string> properties = null,
            IDictionary<string, double> metrics = null) {

            try {
                if (ex != null && Enabled) {
                    // Create exception telemetry instance.
                    ExceptionTelemetry exTelemetry = new ExceptionTelemetry(ex);

                    // The ExceptionTelemetry built above is used only when there are no properties
                    // or metrics.
                    if (properties != null || metrics != null) _telemetry.TrackException(ex, properties, metrics);
                    else _telemetry.TrackException(exTelemetry);

                    // Flush process is required for event behavior checking every single action
                    // in case of the event sent when terminating application or crashing.
                    Flush();
                }
            } catch (Exception) {
            }
        }

        /// <summary>
        /// Flush all buffering event for the channel.
        /// </summary>
        private static void Flush() {
            try {
                _telemetry.Flush();
            } catch (Exception) {
            }
        }
    }
}
