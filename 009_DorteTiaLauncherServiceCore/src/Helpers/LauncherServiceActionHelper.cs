/*
 * Starts or kills the executables listed in the configuration file of the current version folder,
 * which sits under the common application data directory. Both public entry points first resolve
 * that folder, then read its configuration through LauncherServiceConfigurationHelper. They return
 * early when there is no list or it is empty. Each listed name is joined to the folder path. A
 * program counts as running when any process name equals its file name without the extension,
 * wherever that process was started from. Per-app results are ANDed into a bool that the public
 * methods do not use.
 */
using DorteTia.LauncherService.Core.Data;
using DorteTia.Toolkit.Configuration.Helpers;
using DorteTia.Toolkit.Logger;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;

namespace DorteTia.LauncherService.Core.Helpers
{
    public static class LauncherServiceActionHelper
    {
        #region PUBLIC METHODS

        public static void ManageAppsLaunching()
        {
            var targetFolder = GetVersionFolderPath();
            LogHelper.Log("Target folder is : " + targetFolder);
            var appsToLaunch = LauncherServiceConfigurationHelper.ReadApplicationToLaunch(targetFolder);
            // The null-conditional covers both a null configuration and JSON without the list.
            // ReadApplicationToLaunch returns null for a missing folder, a missing file, blank
            // content or a parse error.
            if (appsToLaunch?.ApplicationsToLaunch == null || !appsToLaunch.ApplicationsToLaunch.Any())
                // Nothing to launch
                return;

            LaunchAllAppsIfOff(targetFolder, appsToLaunch.ApplicationsToLaunch);
        }

        public static void ManageAppsStopping()
        {
            var targetFolder = GetVersionFolderPath();
            var appsToKill = LauncherServiceConfigurationHelper.ReadApplicationToLaunch(targetFolder);
            if (appsToKill?.ApplicationsToLaunch == null || !appsToKill.ApplicationsToLaunch.Any())
                // Nothing to kill
                return;

            KillAllApps(targetFolder, appsToKill.ApplicationsToLaunch);
        }

        #endregion PUBLIC METHODS

        #region PRIVATE METHODS

        private static string GetVersionFolderPath()
        {
            var currentVersion = AsyncHelper.RunSync<string>(DorteTiaConfigurationHelper.GetCurrentVersionSync);
            if (currentVersion == null)
                currentVersion = Assembly.GetEntryAssembly().GetName().Version.ToString();
            var programDataFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            var targetFolder = Path.Combine(programDataFolderPath, "Welnetix", "Versions", currentVersion);
            return targetFolder;
        }

        private static bool LaunchAllAppsIfOff(string folderPath, System.Collections.Generic.List<string> appNames)
        {
            if (!Directory.Exists(folderPath) || appNames == null)
            {
                return false;
            }

            // The result starts true and any failure clears it, but the loop keeps going so every
            // app is still tried. An empty list yields true.
            var result = true;
            foreach (var app in appNames)
            {
                result &= LaunchAppIfOff(Path.Combine(folderPath, app));
            }

            return result;
        }

        /// <summary>
        /// Returns true only when the folder exists and no listed app has a matching process. A
        /// missing folder gives false, not true.
        /// </summary>
        private static bool AreAllAppsOff(string folderPath, System.Collections.Generic.List<string> appNames)
        {
            if (!Directory.Exists(folderPath) || appNames == null)
            {
                return false;
            }

            var result = true;
            foreach (var app in appNames)
            {
                result &= !IsAppUp(Path.Combine(folderPath, app));
            }

            return result;
        }

        private static bool KillAllApps(string folderPath, System.Collections.Generic.List<string> appNames)
        {
            if (!Directory.Exists(folderPath) || appNames == null)
            {
                return false;
            }

            var result = true;
            foreach (var app in appNames)
            {
                // Each app is killed independently, and the combined result is true only if every
                // KillApp call returned true.
                result &= KillApp(Path.Combine(folderPath, app));
            }

            return result;
        }

        private static bool LaunchApp(string appPath)
        {
            try
            {
                var info = new ProcessStartInfo(appPath);
                // With UseShellExecute false, the path is started directly as an executable.
                // CreateNoWindow then suppresses any console window.
                info.UseShellExecute = false;
                info.CreateNoWindow = true;
                LogHelper.Log("Launch app : " + appPath);
                using (var p = Process.Start(info))
                {
                    // Do nothing, but let's not keep a handle on the launched app.
                }
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.LogError(ex);
                return false;
            }
        }

        private static bool IsAppUp(string appPath)
        {
            // A missing file reports "not running". LaunchAppIfOff then attempts the launch, which
            // fails and is logged.
            if (!File.Exists(appPath))
            {
                return false;
            }

            var fileInfo = new FileInfo(appPath);
            // Replace strips the extension so the name matches Process.ProcessName, which omits
            // it, e.g. Agent.exe becomes Agent. Replace removes every occurrence of the extension
            // text.
            var assemblyName = fileInfo.Name.Replace(fileInfo.Extension, "");
            var results = Process.GetProcesses().Any(p => p.ProcessName == assemblyName);
            return results;
        }

        private static bool LaunchAppIfOff(string appPath)
        {
            // An app that is already running counts as success, so it is never started twice.
            if (IsAppUp(appPath))
            {
                return true;
            }

            return LaunchApp(appPath);
        }

        private static bool KillApp(string appPath)
        {
            if (!File.Exists(appPath))
            {
                return false;
            }

            var fileInfo = new FileInfo(appPath);
            string assemblyName = fileInfo.Name.Replace(fileInfo.Extension, "");
            foreach (var pro in Process.GetProcesses().Where(p => p.ProcessName == assemblyName))
            {
                // Kill is not wrapped in a try block. An exception from it, such as for a process
                // that exited meanwhile, leaves this method and ends the stop pass.
                pro.Kill();
            }

            var kills = Process.GetProcesses().Where(p => p.ProcessName == assemblyName).All(p => p.ProcessName != assemblyName);
            return kills;
        }

        #endregion PRIVATE METHODS
    }
}
