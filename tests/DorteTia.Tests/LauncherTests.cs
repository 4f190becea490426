/*
 * Starts the built launcher under mono with DISPLAY removed, and checks which desktop executable
 * it runs and with what arguments. InstallDesktop copies a built DorteTiaDesktop.exe into
 * Versions/<version>, and the tests read DorteTiaDesktop.args, one argument per line, to see what
 * it received. The launcher takes the version from the config database at the DorteTiaDesktop
 * path, which the constructor deletes so each test starts without one. Without that database the
 * launcher uses its own assembly version, and with no executable in that folder it logs a critical
 * message.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using DorteTia.AppConfiguration.Services;
using Xunit;

namespace DorteTia.Tests
{
    /// <summary>
    /// Runs the built launcher under mono, with no display, as a user would start it.
    /// </summary>
    public class LauncherTests : IDisposable
    {
        private static readonly string Launcher = TestFolders.BuiltFile("002_DorteTiaLauncher", "net48", "DorteTiaLauncher.exe");
        /// <summary>
        /// The built launcher's four-part version, which is the folder name expected when no
        /// database gives a version.
        /// </summary>
        private static readonly string OwnVersion = AssemblyName.GetAssemblyName(Launcher).Version.ToString(4);
        private readonly RestoredOnDispose _restored = new RestoredOnDispose();
        private readonly string _db;

        public LauncherTests()
        {
            _db = _restored.Keep(Path.Combine(TestFolders.Welnetix, "DorteTiaDesktop", "DorteTia.Config.db"));
            if (File.Exists(_db)) File.Delete(_db);
        }

        public void Dispose() => _restored.Dispose();

        /// <summary>
        /// Puts the stand-in of the desktop application in the version's folder; returns the file of
        /// the arguments it gets.
        /// </summary>
        private string InstallDesktop(string version)
        {
            var folder = Path.Combine(TestFolders.Welnetix, "Versions", version);
            var argsFile = _restored.Keep(Path.Combine(folder, "DorteTiaDesktop.args"));
            _restored.Keep(Path.Combine(folder, "DorteTiaDesktop.exe"));
            Directory.CreateDirectory(folder);
            File.Copy(TestFolders.BuiltFile(Path.Combine("stubs", "DorteTiaDesktop"), "net48", "DorteTiaDesktop.exe"), Path.Combine(folder, "DorteTiaDesktop.exe"), true);
            return argsFile;
        }

        private static void RunLauncher(params string[] args)
        {
            // ArgumentList passes each argument separately, so "a b" arrives as one argument.
            var info = new ProcessStartInfo("mono") { ArgumentList = { Launcher } };
            foreach (var arg in args) info.ArgumentList.Add(arg);
            info.Environment.Remove("DISPLAY");
            using var launcher = Process.Start(info);
            // The launcher only has to exit within 60 seconds; what it starts may still be running
            // afterwards, hence the polling in the tests.
            Assert.True(launcher.WaitForExit(60000));
        }

        [Fact]
        public async Task StartsTheCurrentVersionWithTheArgumentsAsGiven()
        {
            var version = "launcher-" + Guid.NewGuid().ToString("N");
            var argsFile = InstallDesktop(version);
            Directory.CreateDirectory(Path.GetDirectoryName(_db));
            Assert.True(new TechnicalService().Migrate(_db, out _).IsSuccess);
            using (var settings = new SettingService(_db))
                Assert.True((await settings.SaveCurrentVersion(version)).Result);

            RunLauncher("a b", "c");

            // Waits for both lines, since a partly written file would fail the exact comparison
            // below.
            Assert.True(TestApps.Eventually(() => File.Exists(argsFile) && File.ReadAllLines(argsFile).Length == 2, 30));
            Assert.Equal(new[] { "a b", "c" }, File.ReadAllLines(argsFile));
        }

        [Fact]
        public void WithoutConfigDatabaseStartsTheVersionOfTheLauncherItself()
        {
            var argsFile = InstallDesktop(OwnVersion);

            RunLauncher();

            Assert.True(TestApps.Eventually(() => File.Exists(argsFile), 30));
        }

        [Fact]
        public void WithoutApplicationLogsTheMissingPathAndTheFailedMessageBox()
        {
            var log = _restored.Keep(TestFolders.LogFile("DorteTiaLauncher"));
            var path = Path.Combine(TestFolders.Welnetix, "Versions", OwnVersion, "DorteTiaDesktop.exe");
            // Checks the premise, since another test in this class installs into this same folder.
            Assert.False(File.Exists(path));

            RunLauncher();

            var lines = File.ReadAllText(log);
            Assert.Contains($"[Critical]\t", lines);
            Assert.Contains($" : Impossible de lancer DrSanté. Le chemin '{path}' est introuvable.", lines);
            // Text of a failed type initializer, which the test name takes as the message box
            // failing without a display.
            Assert.Contains("The type initializer for", lines);
        }
    }
}
