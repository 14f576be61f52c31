/*
 * Loads the application configuration and hands out one shared IPCS controller. GetPCS must run
 * before ConfigAppSettings or MetricsAppSettings is read, because it is the only place that
 * assigns Config. Dispose clears the cached controller so that the next GetPCS call builds a new
 * one.
 */
using System;
using System.Configuration;
using System.IO;
using System.Reflection;

namespace Zensania.SOLVETRA.PCS {

    /// <summary>
    /// Factory pattern implementation
    /// </summary>
    public static class PCS {

        /// <summary>
        /// Cached controller, created on the first GetPCS call and cleared by Dispose.
        /// </summary>
        private static IPCS _mPCSInstance;

        internal static Configuration Config;

        /// <summary>
        /// Reads straight through Config, so it throws if GetPCS has not loaded a configuration
        /// yet.
        /// </summary>
        internal static KeyValueConfigurationCollection ConfigAppSettings {
            get {
                return Config.AppSettings.Settings;
            }
        }

        internal static KeyValueConfigurationCollection MetricsAppSettings {
            get {
                var objSection = Config.GetSection("metricsAppSettings") as AppSettingsSection;

                // A missing "metricsAppSettings" section gives an empty collection, so lookups
                // there return null instead of throwing.
                if (objSection == null)
                    return new KeyValueConfigurationCollection();

                return objSection.Settings;
            }
        }

        /// <summary>
        /// gets PCS object by type
        /// </summary>
        /// <param name="posType"></param>
        /// <param name="posVersion"></param>
        /// <param name="cultureCode">The culture code.</param>
        /// <param name="logDirPath"></param>
        /// <param name="configFilePath">Absolute path of the application configuration file.</param>
        /// <returns>PCS object based on the type</returns>
        public static IPCS GetPCS(POSTypeEnum posType, Version posVersion, string cultureCode, string logDirPath = "", string configFilePath = "", string browserCachePath = "") {

            // A file path that is given but does not exist fails at once, with no fallback to the
            // default file.
            var configFileMap = new ExeConfigurationFileMap();
            if (!string.IsNullOrEmpty(configFilePath)) {
                var configFileInfo = new FileInfo(configFilePath);
                if (configFileInfo.Exists) {
                    configFileMap.ExeConfigFilename = configFileInfo.FullName;
                } else {
                    throw new ApplicationException("Provided application configuration file path is invalid. File doesn't exist!");
                }
            } else {
                var executingAssemblyFileInfo = new FileInfo(Assembly.GetExecutingAssembly().Location);
                // The default is the assembly's own path with its extension swapped, e.g.
                // "Pcs.dll" becomes "Pcs.config".
                configFileMap.ExeConfigFilename = executingAssemblyFileInfo.FullName.Replace(executingAssemblyFileInfo.Extension, "") + ".config";
            }

            try {
                // Config is reloaded on every call, even when a controller is already cached.
                Config = System.Configuration.ConfigurationManager.OpenMappedExeConfiguration(configFileMap, ConfigurationUserLevel.None);
            } catch (ConfigurationErrorsException) {
                throw new ApplicationException("Configuration file is broken. In attribute values, did you replace '&' by '&amp;'?");
            }

            // Only the first call's arguments build the controller; later calls return that same
            // instance and ignore them.
            return _mPCSInstance ?? (_mPCSInstance = new PCSController(posType, posVersion, cultureCode, logDirPath, browserCachePath));
        }

        /// <summary>
        /// invokes from PCSController upon finally exit to avoid subsequent error
        /// </summary>
        internal static void Dispose() {
            // Only the cached reference is dropped; Config stays loaded.
            _mPCSInstance = null;
        }
    }
}
