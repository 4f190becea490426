using System;
using System.Collections.Generic;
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

        /// <summary>
        /// A file that the solution's build put in a project's output, beside the tests':
        /// tests/DorteTia.Tests/bin/CONFIGURATION/net10.0.
        /// </summary>
        public static string BuiltFile(string projectFolder, string framework, string file)
        {
            var output = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
            var root = output.Parent.Parent.Parent.Parent.Parent.FullName;
            return Path.Combine(root, projectFolder, "bin", output.Parent.Name, framework, file);
        }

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

    /// <summary>
    /// Puts back on Dispose what a test writes where the code has fixed paths: each kept file's
    /// content before, or its absence, and the folders that were missing above it.
    /// </summary>
    internal sealed class RestoredOnDispose : IDisposable
    {
        private readonly List<(string Path, byte[] Content)> _files = new List<(string, byte[])>();
        private readonly List<string> _missingFolders = new List<string>();

        public RestoredOnDispose(params string[] files)
        {
            foreach (var file in files) Keep(file);
        }

        public string Keep(string file)
        {
            _files.Add((file, File.Exists(file) ? File.ReadAllBytes(file) : null));
            string missing = null;
            for (var folder = Path.GetDirectoryName(file); !Directory.Exists(folder); folder = Path.GetDirectoryName(folder))
                missing = folder;
            if (missing != null) _missingFolders.Add(missing);
            return file;
        }

        public void Dispose()
        {
            foreach (var (path, content) in _files)
            {
                if (content != null) File.WriteAllBytes(path, content);
                else if (File.Exists(path)) File.Delete(path);
            }
            _missingFolders.ForEach(TestFolders.Delete);
        }
    }
}
