/*
 * Tests how LauncherServiceActionHelper starts and stops the applications listed in a version
 * folder's LauncherServiceConfiguration.json. TestApps writes shell scripts into
 * Versions/<version> and lists them in that file. It tracks starts through one marker file per
 * script, and running copies through the process name each script gives itself. Each test saves a
 * unique version as current in a fresh database and points the database-path override at it, so
 * the helper reads that version's folder. Dispose kills the scripts before restoring kept files
 * and clearing the override.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using DorteTia.AppConfiguration.Services;
using DorteTia.LauncherService.Core.Helpers;
using DorteTia.Toolkit.Logger;
using Xunit;

namespace DorteTia.Tests
{
    /// <summary>
    /// Applications for the launcher service to start: scripts in a version folder that name their
    /// process after their file, as the code matches it, and note each start in a marker file.
    /// </summary>
    internal sealed class TestApps : IDisposable
    {
        private readonly List<string> _names = new List<string>();

        public string VersionFolder { get; }

        public TestApps(string version)
        {
            VersionFolder = Path.Combine(TestFolders.Welnetix, "Versions", version);
        }

        public string ConfigFile => Path.Combine(VersionFolder, "LauncherServiceConfiguration.json");

        public void List(params string[] files)
        {
            Directory.CreateDirectory(VersionFolder);
            File.WriteAllText(ConfigFile, "{ \"ApplicationsToLaunch\": [" + string.Join(",", files.Select(f => $"\"{f}\"")) + "] }");
        }

        /// <summary>
        /// Writes an app and returns its file name.
        /// </summary>
        public string Write()
        {
            // "dtt" plus 8 hex digits is 11 characters, within the 15 that Linux keeps of a
            // process name, so the name the script writes to comm is matched in full.
            var name = "dtt" + Guid.NewGuid().ToString("N").Substring(0, 8);
            _names.Add(name);
            Directory.CreateDirectory(VersionFolder);
            var path = Path.Combine(VersionFolder, name + ".sh");
            // Run again through "sh -c" so that the command line does not name the script either:
            // .NET takes a process name from it when it begins with the comm name.
            File.WriteAllText(path, $"#!/bin/sh\nexec /bin/sh -c 'printf %s {name} > /proc/$$/comm; echo $$ >> {Marker(name + ".sh")}; while :; do sleep 1; done'\n");
            // Run starts the script file directly, which needs the execute bit.
            File.SetUnixFileMode(path, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
            return name + ".sh";
        }

        public void Run(string app)
        {
            Process.Start(Path.Combine(VersionFolder, app)).Dispose();
            // Waits up to 10 seconds for exactly one start with the process running.
            Assert.True(Eventually(() => Starts(app) == 1 && IsRunning(app), 10));
        }

        /// <summary>
        /// The script appends one PID line per start, so the line count is the number of starts;
        /// with no marker yet the count is zero.
        /// </summary>
        public int Starts(string app)
            => File.Exists(Marker(app)) ? File.ReadAllLines(Marker(app)).Length : 0;

        public static bool IsRunning(string app)
            => Process.GetProcessesByName(Path.GetFileNameWithoutExtension(app)).Any();

        private string Marker(string app) => Path.Combine(VersionFolder, app + ".started");

        public static bool Eventually(Func<bool> condition, int seconds)
        {
            var until = DateTime.Now.AddSeconds(seconds);
            // The condition is tried before the deadline is checked, so the method returns at once
            // when the condition already holds and otherwise retries every 250 ms. It returns
            // false only after the deadline has passed.
            while (!condition())
            {
                if (DateTime.Now > until) return false;
                Thread.Sleep(250);
            }
            return true;
        }

        public void Dispose()
        {
            foreach (var process in _names.SelectMany(Process.GetProcessesByName))
                process.Kill();
        }
    }

    public class LauncherAppsTests : IDisposable
    {
        private const string LogName = "DorteTia.Tests.LauncherApps";
        private readonly string _db = TestFolders.NewDatabase();
        private readonly string _version = "apps-" + Guid.NewGuid().ToString("N");
        private readonly RestoredOnDispose _restored = new RestoredOnDispose();
        private readonly TestApps _apps;

        public LauncherAppsTests()
        {
            using (var service = new SettingService(_db))
                Assert.True(service.SaveCurrentVersion(_version).Result.Result);
            new TechnicalService().OverrideDatabasePath(_db);
            _apps = new TestApps(_version);
            _restored.Keep(_apps.ConfigFile);
            _restored.Keep(TestFolders.LogFile(LogName));
            LogHelper.RegisterLog(string.Empty, LogName);
        }

        public void Dispose()
        {
            _apps.Dispose();
            _restored.Dispose();
            new TechnicalService().ReinitDatabasePath();
            TestFolders.Delete(Path.GetDirectoryName(_db));
        }

        [Fact]
        public void StoppingKillsTheListedApplicationsThatRun()
        {
            var app = _apps.Write();
            _apps.List(app);
            _apps.Run(app);

            LauncherServiceActionHelper.ManageAppsStopping();

            Assert.True(TestApps.Eventually(() => !TestApps.IsRunning(app), 5));
        }

        [Fact]
        public void AMissingFolderOrListLaunchesNothing()
        {
            // Runs while the version folder does not exist yet, since the version name is new and
            // nothing has been written.
            LauncherServiceActionHelper.ManageAppsLaunching();

            var app = _apps.Write();
            File.WriteAllText(_apps.ConfigFile, "{ }");
            LauncherServiceActionHelper.ManageAppsLaunching();

            // A launch would show up as a marker line within this second.
            Thread.Sleep(1000);
            Assert.Equal(0, _apps.Starts(app));
        }

        [Fact]
        public void AListedFileThatDoesNotExistDoesNotStopTheOthers()
        {
            var app = _apps.Write();
            // The missing file comes first, so the listed script after it must still start, and
            // the log must name the missing one.
            _apps.List("missing.sh", app);

            LauncherServiceActionHelper.ManageAppsLaunching();

            Assert.True(TestApps.Eventually(() => _apps.Starts(app) == 1, 10));
            Assert.Contains("missing.sh", File.ReadAllText(TestFolders.LogFile(LogName)));
        }
    }
}
