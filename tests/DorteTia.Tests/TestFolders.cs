using System;
using System.IO;
using DorteTia.AppConfiguration.Services;
using Xunit;

// LogHelper and CoreDataRepository.OverrideDbPath are process-wide: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DorteTia.Tests
{
    /// <summary>
    /// Where the code writes: the fixed folders under CommonApplicationData, and a temp folder.
    /// </summary>
    internal static class TestFolders
    {
        public static readonly string Welnetix = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Welnetix");

        public static string LogFile(string name)
            => Path.Combine(Welnetix, "Logs", $"{name}-{DateTime.Now:yyyyMMdd}.log");

        public static string NewTempFolder()
            => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "DorteTia.Tests", Guid.NewGuid().ToString())).FullName;

        /// <summary>
        /// A new config database, migrated the way the setup and the programs do it.
        /// </summary>
        public static string NewDatabase()
        {
            var path = Path.Combine(NewTempFolder(), "DorteTia.Config.db");
            Assert.True(new TechnicalService().Migrate(path, out var error).IsSuccess, error?.ToString());
            return path;
        }

        public static void Delete(string path)
        {
            if (Directory.Exists(path)) Directory.Delete(path, true);
            else if (File.Exists(path)) File.Delete(path);
        }
    }
}
