/*
 * Checks the static DorteTiaConfigurationHelper against a settings database. The first test writes
 * values with a SettingService and points the TechnicalService database-path override at that
 * file, and each helper call must return the stored value. The second points the override at a
 * database that was never created, and each call must give null. The third writes files into the
 * DorteTiaDesktop folder and checks which config-database names the helper lists. Dispose clears
 * the override before deleting the database folder, so later tests do not read a deleted path.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DorteTia.AppConfiguration.Services;
using DorteTia.Toolkit.Configuration.Helpers;
using Xunit;

namespace DorteTia.Tests
{
    public class ConfigurationHelperTests : IDisposable
    {
        private readonly string _db = TestFolders.NewDatabase();
        private readonly TechnicalService _technical = new TechnicalService();

        public void Dispose()
        {
            _technical.ReinitDatabasePath();
            TestFolders.Delete(Path.GetDirectoryName(_db));
        }

        [Fact]
        public async Task EachCallAnswersWhatTheStoreHolds()
        {
            using (var service = new SettingService(_db))
            {
                await service.SaveCurrentVersion("3.1.0.7");
                await service.SaveLocalApiUrl("http://localhost:20003/");
                await service.SaveNextLevelApiUrl("https://next.invalid/");
                await service.SaveInstance("SRV");
            }
            _technical.OverrideDatabasePath(_db);

            Assert.Equal("3.1.0.7", await DorteTiaConfigurationHelper.GetCurrentVersionSync());
            Assert.Equal("http://localhost:20003/", await DorteTiaConfigurationHelper.GetDirectApiUrl(true));
            Assert.Equal("https://next.invalid/", await DorteTiaConfigurationHelper.GetSynchroApiUrl(false));
            // Cloud activity was never saved, so the flag reads false, which is also why
            // GetDirectApiUrl(true) above returns the local URL.
            Assert.False(await DorteTiaConfigurationHelper.GetIsCloudActive());
            Assert.Equal("SRV", (await DorteTiaConfigurationHelper.GetDorteTiaLocalConfiguration())!.Instance);
        }

        [Fact]
        public async Task ACallTheStoreCannotAnswerGivesNull()
        {
            _technical.OverrideDatabasePath(Path.Combine(Path.GetDirectoryName(_db)!, "not-migrated.db"));

            Assert.Null(await DorteTiaConfigurationHelper.GetCurrentVersionSync());
            Assert.Null(await DorteTiaConfigurationHelper.GetDirectApiUrl(true));
            Assert.Null(await DorteTiaConfigurationHelper.GetSynchroApiUrl(true));
            Assert.Null(await DorteTiaConfigurationHelper.GetDorteTiaLocalConfiguration());
        }

        [Fact]
        public void ConfigFileListKeepsDbNamesOfThreeOrFourParts()
        {
            var folder = Path.Combine(TestFolders.Welnetix, "DorteTiaDesktop");
            var id = Guid.NewGuid().ToString("N");
            // Split on dots, these names have three, four, five and four parts. The helper must
            // list the first, and of the id-named files only the second, the one ending in .db
            // with four parts.
            var files = new[] { "DorteTia.Config.db", $"DorteTia.Config.{id}.db", $"DorteTia.Config.{id}.extra.db", $"DorteTia.Config.{id}.txt" }
                .Select(name => Path.Combine(folder, name)).ToArray();
            using var restored = new RestoredOnDispose(files);
            Directory.CreateDirectory(folder);
            foreach (var file in files) File.WriteAllText(file, "");

            var list = DorteTiaConfigurationHelper.GetDorteTiaDbConfigFilePathList().ToList();

            Assert.Contains(files[0], list);
            Assert.Equal(new[] { files[1] }, list.Where(f => f.Contains(id)));
        }
    }
}
