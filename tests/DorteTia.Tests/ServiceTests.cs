/*
 * Runs the built watcher and launcher services with dotnet as child processes and drives them
 * through a control folder. SERVICE_CONTROL_DIR points the children at that folder, where each
 * file, named after a service, holds that service's status. Tests set statuses, start a service,
 * poll the files for the change it makes and read its log. Terminate sends SIGTERM, checks that
 * the process ends and returns its exit code. Dispose kills any child still running, restores kept
 * files and deletes the control folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DorteTia.AppConfiguration.Services;
using Xunit;

namespace DorteTia.Tests
{
    /// <summary>
    /// Runs the built services as child processes, on the stand-in service manager.
    /// </summary>
    public class ServiceTests : IDisposable
    {
        private readonly string _controlDir = TestFolders.NewTempFolder();
        private readonly RestoredOnDispose _restored = new RestoredOnDispose();
        /// <summary>
        /// Every child started, so Dispose can kill those that a failed assertion left running.
        /// </summary>
        private readonly List<Process> _started = new List<Process>();

        public void Dispose()
        {
            foreach (var process in _started.Where(p => !p.HasExited))
                process.Kill();
            _restored.Dispose();
            TestFolders.Delete(_controlDir);
        }

        private void SetState(string service, string status) => File.WriteAllText(Path.Combine(_controlDir, service), status);

        private string State(string service) => File.ReadAllText(Path.Combine(_controlDir, service));

        private Process Start(string folder, string assembly)
        {
            var info = new ProcessStartInfo("dotnet", TestFolders.BuiltFile(folder, "net10.0", assembly + ".dll"));
            info.Environment["SERVICE_CONTROL_DIR"] = _controlDir;
            var process = Process.Start(info);
            _started.Add(process);
            return process;
        }

        /// <summary>
        /// Sends SIGTERM and returns the exit code.
        /// </summary>
        private static int Terminate(Process service)
        {
            // Waits for kill itself to finish, then up to 10 seconds for the service to exit.
            Process.Start("kill", $"-TERM {service.Id}").WaitForExit();
            Assert.True(service.WaitForExit(10000));
            return service.ExitCode;
        }

        [Fact]
        public void WatcherRestartsAStoppedServiceAndEndsOnSigterm()
        {
            var log = _restored.Keep(TestFolders.LogFile("DorteTia.WatcherService"));
            // ApiService is Running, so only ServiceProvider should be restarted, and the log must
            // not name ApiService.
            SetState("DorteTia.ServiceProvider", "Stopped");
            SetState("DorteTia.ApiService", "Running");

            var watcher = Start("001_DorteTiaServiceWatcher", "DorteTia.ServiceWatcher");

            Assert.True(TestApps.Eventually(() => State("DorteTia.ServiceProvider") == "Running", 20));
            Assert.Contains("[Warning]\t", File.ReadAllText(log));
            Assert.Contains(" : Le service 'DorteTia.ServiceProvider' n'est pas lancé. Ce dernier va être redémarré.", File.ReadAllText(log));
            Assert.DoesNotContain("DorteTia.ApiService", File.ReadAllText(log));
            // Exit code 0 means SIGTERM ends the watcher as a normal stop.
            Assert.Equal(0, Terminate(watcher));
        }

        [Fact]
        public void WatcherLogsAServiceThatIsNotInstalledAndStillChecksTheOther()
        {
            var log = _restored.Keep(TestFolders.LogFile("DorteTia.WatcherService"));
            // No file is written for ServiceProvider, so the watcher logs it as Critical, yet
            // ApiService must still be restarted.
            SetState("DorteTia.ApiService", "Stopped");

            var watcher = Start("001_DorteTiaServiceWatcher", "DorteTia.ServiceWatcher");

            Assert.True(TestApps.Eventually(() => State("DorteTia.ApiService") == "Running", 20));
            Assert.Matches(@"\[Critical\]\t.+DorteTia\.ServiceProvider", File.ReadAllText(log));
            Terminate(watcher);
        }

        [Fact]
        public async Task LauncherServiceStartsTheWatcherAndLaunchesTheListedAppsThatDoNotRun()
        {
            var version = "launcher-" + Guid.NewGuid().ToString("N");
            var db = _restored.Keep(Path.Combine(TestFolders.Welnetix, "DorteTiaDesktop", "DorteTia.Config.db"));
            var log = _restored.Keep(TestFolders.LogFile("DorteTia.LauncherService"));
            using var apps = new TestApps(version);
            _restored.Keep(apps.ConfigFile);
            // The folder is created first, since File.Delete does not throw for a missing file but
            // does throw for a missing folder.
            Directory.CreateDirectory(Path.GetDirectoryName(db));
            File.Delete(db);
            Assert.True(new TechnicalService().Migrate(db, out _).IsSuccess);
            using (var settings = new SettingService(db))
                Assert.True((await settings.SaveCurrentVersion(version)).Result);
            var running = apps.Write();
            var notRunning = apps.Write();
            apps.List(running, notRunning);
            // This app is started before the service, so the service must leave it alone.
            apps.Run(running);
            SetState("DorteTia.WatcherService", "Stopped");

            var service = Start("004_DorteTiaLauncherService", "DorteTia.LauncherService");

            Assert.True(TestApps.Eventually(() => State("DorteTia.WatcherService") == "Running", 5));
            Assert.True(TestApps.Eventually(() => apps.Starts(notRunning) == 1, 15));
            Thread.Sleep(1000);
            // One more second has passed, and the already-running app still shows a single start.
            Assert.Equal(1, apps.Starts(running));
            Assert.Equal(0, Terminate(service));
            var lines = File.ReadAllText(log);
            Assert.Contains(" : LauncherService starts", lines);
            Assert.Contains(" : Le service 'DorteTia.WatcherService' n'est pas lancé. Ce dernier va être redémarré.", lines);
            // EndsWith makes the stop message the last line written.
            Assert.EndsWith(" : LauncherService stops" + Environment.NewLine, lines);
        }
    }
}
