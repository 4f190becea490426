using DorteTia.AppConfiguration.Services;
using DorteTia.Toolkit.Logger;
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace DorteTiaLauncher
{
    /// <summary>
    /// Class LocalConfiguration.
    /// </summary>
    public class LocalConfiguration
    {
        #region Fields - Constants

        /// <summary>
        /// Default Compagny Name
        /// </summary>
        const string DEFAULT_COMPAGNY_NAME = "Welnetix";
        /// <summary>
        /// DorteTiaDesktop file name
        /// </summary>
        const string DorteTiaDesktopFileName = "DorteTiaDesktop.exe";

        #endregion

        #region Fields
        /// <summary>
        /// The is initialized
        /// </summary>
        private bool _isInitialized;
        /// <summary>
        /// The task factory
        /// </summary>
        private static readonly TaskFactory _taskFactory = new
            TaskFactory(CancellationToken.None,
                        TaskCreationOptions.None,
                        TaskContinuationOptions.None,
                        TaskScheduler.Default);
        #endregion

        #region Properties
        /// <summary>
        /// Gets the current version.
        /// </summary>
        /// <value>The current version.</value>
        public string CurrentVersion { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this instance is initialized.
        /// </summary>
        /// <value><c>true</c> if this instance is initialized; otherwise, <c>false</c>.</value>
        public bool IsInitialized => _isInitialized;

        #endregion

        /// <summary>
        /// Reading the configuration happens in the constructor, so IsInitialized is final once
        /// construction returns.
        /// </summary>
        public LocalConfiguration()
        {
            Initialize();
        }

        /// <summary>
        /// Gets the current application path.
        /// </summary>
        /// <returns>System.String.</returns>
        public string GetCurrentApplicationPath()
        {
            if (!String.IsNullOrEmpty(CurrentVersion))
            {
                return Path.Combine(GetProgramDataFolder(), "Versions", CurrentVersion, DorteTiaDesktopFileName);
            }
            return null;
        }

        /// <summary>
        /// Gets the version application path.
        /// </summary>
        public string GetVersionApplicationPath()
        {
            string versionsFolder = Path.Combine(GetProgramDataFolder(), "Versions");
            // A missing folder is only logged; the path is still built and returned, and the
            // caller's existence check rejects it.
            if (!Directory.Exists(versionsFolder))
            {
                LogHelper.Log(versionsFolder + " folder does not exist", LogHelper.Level.Critical, "");
            }
            string actualAssemblyVersion = GetActualAssemblyVersionToString();
            if (!String.IsNullOrEmpty(actualAssemblyVersion))
            {
                // The folder name is the launcher's own four-part version, so this works only when
                // the launcher and the installed application share a version number.
                return Path.Combine(versionsFolder, actualAssemblyVersion, DorteTiaDesktopFileName);
            }
            return null;
        }

        /// <summary>
        /// Gets the program data folder.
        /// </summary>
        /// <returns>System.String.</returns>
        public string GetProgramDataFolder()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), DEFAULT_COMPAGNY_NAME);
        }

        /// <summary>
        /// Initialize process
        /// </summary>
        public void Initialize()
        {
            try
            {
                using SettingService settingService = new SettingService(null);
                // The call is blocked on synchronously, so the task runs on the default scheduler
                // rather than the caller's context, letting its continuations finish instead of
                // waiting on the blocked thread.
                var retrieveCurrentVersionMessage = RunSync(settingService.RetrieveCurrentVersion);
                if (!retrieveCurrentVersionMessage.IsSuccess)
                {
                    // On failure CurrentVersion stays null and _isInitialized stays false, which
                    // sends the caller to the assembly-version fallback.
                    return;
                }
                // A successful result can still be empty, in which case GetCurrentApplicationPath
                // returns null.
                CurrentVersion = retrieveCurrentVersionMessage.Result;

                _isInitialized = true;
            }
            catch (Exception ex)
            {
                // Exceptions are swallowed here, so construction never throws, and the instance
                // stays uninitialized.
                LogHelper.LogError(ex, "", true);
            }
        }

        /// <summary>
        /// Runs the synchronize.
        /// </summary>
        /// <typeparam name="TResult">The type of the t result.</typeparam>
        /// <param name="func">The function.</param>
        /// <returns>The result.</returns>
        private static TResult RunSync<TResult>(Func<Task<TResult>> func)
             => _taskFactory.StartNew(func).Unwrap().GetAwaiter().GetResult();

        /// <summary>
        /// Gets the actual assembly version.
        /// </summary>
        /// <returns>Version.</returns>
        public static System.Version GetActualAssemblyVersion()
        {
            try
            {
                return Assembly.GetEntryAssembly().GetName().Version;
            }
            catch (Exception ex)
            {
                LogHelper.LogError(ex, "", true);
                return null;
            }
        }

        /// <summary>
        /// Gets the actual assembly version to string.
        /// </summary>
        /// <returns>Version.</returns>
        public static string GetActualAssemblyVersionToString()
        {
            try
            {
                var version = Assembly.GetEntryAssembly().GetName().Version;
                return string.Format("{0}.{1}.{2}.{3}", version.Major, version.Minor, version.Build, version.Revision);
            }
            catch (Exception ex)
            {
                LogHelper.LogError(ex, "", true);
                return null;
            }
        }
    }
}
