/*
 * Checks ReadApplicationToLaunch, which reads LauncherServiceConfiguration.json from a given
 * folder. A valid file yields the listed applications in order, while a missing folder, a missing
 * file, a blank file or truncated JSON yields null. Each test uses its own temp folder and reads
 * the registered log for the helper's warnings.
 */
using System;
using System.IO;
using DorteTia.LauncherService.Core.Helpers;
using DorteTia.Toolkit.Logger;
using Xunit;

namespace DorteTia.Tests
{
    public class LauncherServiceConfigurationTests : IDisposable
    {
        private const string LogName = "DorteTia.Tests.LauncherServiceConfiguration";
        private readonly string _folder = TestFolders.NewTempFolder();
        /// <summary>
        /// A field initializer, so the log path is handed over before the constructor registers the
        /// log.
        /// </summary>
        private readonly RestoredOnDispose _log = new RestoredOnDispose(TestFolders.LogFile(LogName));
        private string ConfigFile => Path.Combine(_folder, "LauncherServiceConfiguration.json");

        public LauncherServiceConfigurationTests()
        {
            // The helper logs its warnings under the default key.
            LogHelper.RegisterLog(string.Empty, LogName);
        }

        public void Dispose()
        {
            TestFolders.Delete(_folder);
            _log.Dispose();
        }

        [Fact]
        public void ReadsTheApplicationsListedInTheFolder()
        {
            File.WriteAllText(ConfigFile, "{ \"ApplicationsToLaunch\": [ \"A.exe\", \"B.exe\" ] }");

            Assert.Equal(new[] { "A.exe", "B.exe" }, LauncherServiceConfigurationHelper.ReadApplicationToLaunch(_folder).ApplicationsToLaunch);
        }

        [Fact]
        public void MissingFolderMissingFileEmptyFileAndInvalidJsonGiveNull()
        {
            Assert.Null(LauncherServiceConfigurationHelper.ReadApplicationToLaunch(Path.Combine(_folder, "missing")));
            // The folder exists but holds no config file yet.
            Assert.Null(LauncherServiceConfigurationHelper.ReadApplicationToLaunch(_folder));
            File.WriteAllText(ConfigFile, "  ");
            Assert.Null(LauncherServiceConfigurationHelper.ReadApplicationToLaunch(_folder));
            // An unclosed array is invalid JSON.
            File.WriteAllText(ConfigFile, "{ \"ApplicationsToLaunch\": [ ");
            Assert.Null(LauncherServiceConfigurationHelper.ReadApplicationToLaunch(_folder));

            // At least one of the four null cases logs that the config file does not exist.
            Assert.Contains("Config file does not exist", File.ReadAllText(TestFolders.LogFile(LogName)));
        }
    }
}
