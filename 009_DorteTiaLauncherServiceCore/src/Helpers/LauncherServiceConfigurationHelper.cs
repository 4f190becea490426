/*
 * Loads the launcher configuration from a fixed JSON file name inside a given folder, using
 * Newtonsoft.Json. A missing folder, a missing file, blank content or a deserialization exception
 * is logged and yields null. Callers therefore need only one null check.
 */
using DorteTia.LauncherService.Core.Data;
using DorteTia.Toolkit.Logger;
using Newtonsoft.Json;
using System;
using System.IO;

namespace DorteTia.LauncherService.Core.Helpers
{
    public static class LauncherServiceConfigurationHelper
    {
        #region CONSTANTS

        private const string LauncherServiceConfigurationFileName = "LauncherServiceConfiguration.json";

        #endregion CONSTANTS

        #region PUBLIC METHODS

        public static LauncherServiceConfiguration ReadApplicationToLaunch(string folderPath)
        {
            if (!Directory.Exists(folderPath))
            {
                LogHelper.Log($"App to launch error : Directory does not exist ({folderPath})", LogHelper.Level.Warning);
                return null;
            }

            var filePath = Path.Combine(folderPath, LauncherServiceConfigurationFileName);
            if (!File.Exists(filePath))
            {
                LogHelper.Log($"App to launch error : Config file does not exist ({filePath})", LogHelper.Level.Warning);
                return null;
            }

            var fileContent = File.ReadAllText(filePath);
            // Whitespace-only content is treated as empty and never reaches the parser.
            if (string.IsNullOrWhiteSpace(fileContent))
            {
                LogHelper.Log($"App to launch error : Config json is empty", LogHelper.Level.Warning);
                return null;
            }

            LauncherServiceConfiguration config = null;
            try
            {
                // The expected shape is {"ApplicationsToLaunch":["A.exe","B.exe"]}. If the
                // property is absent, the result has a null list, and the JSON literal null gives
                // a null configuration.
                config = JsonConvert.DeserializeObject<LauncherServiceConfiguration>(fileContent);
            }
            catch (Exception ex)
            {
                LogHelper.LogError(ex);
            }

            return config;
        }

        #endregion PUBLIC METHODS
    }

}
