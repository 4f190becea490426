/*
 * Checks SettingService against a fresh settings database per test. Each kind of setting
 * round-trips, the whole DorteTiaConfiguration round-trips, and API URLs depend on the cloud flag.
 * Missing, invalid, refused and deleted values each get the fallback their reader gives. Calls
 * return a result whose IsSuccess tells whether a value was read and whose Result carries the
 * value or a default. The service is created in the constructor and disposed before its database
 * folder is deleted.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using DorteTia.AppConfiguration.DataModel;
using DorteTia.AppConfiguration.Services;
using Xunit;

namespace DorteTia.Tests
{
    public class SettingsStoreTests : IDisposable
    {
        private readonly string _db = TestFolders.NewDatabase();
        private readonly SettingService _service;

        public SettingsStoreTests()
        {
            _service = new SettingService(_db);
        }

        public void Dispose()
        {
            _service.Dispose();
            TestFolders.Delete(Path.GetDirectoryName(_db));
        }

        [Fact]
        public async Task SettingsOfEachKindReadBackAsSaved()
        {
            var id = Guid.NewGuid();
            // A backslash in the value must survive the store.
            Assert.True((await _service.SaveInstance("SRV\\SQL")).Result);
            Assert.True((await _service.SaveIsServer(true)).Result);
            // 5_000_000_000 is above int.MaxValue (2,147,483,647), so this checks that the row id
            // keeps a 64-bit value.
            Assert.True((await _service.SaveLastInitTempRowId(5_000_000_000)).Result);
            Assert.True((await _service.SaveattachmentMaxSize(6_000_000_000)).Result);
            Assert.True((await _service.SaveBaseId(id)).Result);
            // Written as a string through the generic key setter, then read back parsed into a
            // Version.
            Assert.True((await _service.SaveSeting("MinAllowedVersion", "2.3.4")).Result);
            Assert.True((await _service.SaveMefDailyRestartTime(new TimeSpan(2, 30, 0))).Result);
            Assert.True((await _service.SaveApiRestartStatus(ApiRestartStatus.RESTARTING)).Result);

            Assert.Equal("SRV\\SQL", (await _service.RetrieveInstance()).Result);
            Assert.True((await _service.RetrieveIsServer()).Result);
            Assert.Equal(5_000_000_000, (await _service.GetLastInitRowId()).Result);
            Assert.Equal(6_000_000_000, (await _service.RetrieveAttachmentMaxSize()).Result);
            Assert.Equal(id, (await _service.GetBaseId()).Result);
            Assert.Equal(new Version(2, 3, 4), (await _service.RetrieveMinAllowedVersion()).Result);
            Assert.Equal(new TimeSpan(2, 30, 0), (await _service.GetMefDailyRestartTime()).Result);
            Assert.Equal(ApiRestartStatus.RESTARTING, (await _service.RetrieveApiRestartStatus()).Result);
        }

        [Fact]
        public async Task ConfigurationReadsBackWhatWasSaved()
        {
            var saved = new DorteTiaConfiguration
            {
                Instance = "SRV",
                Database = "DorteTia",
                IsHighLevelSecurity = true,
                IsServer = true,
                CurrentVersion = "1.2.3.4",
                AllowConnection = true,
                IsTempActive = true,
                BaseId = Guid.NewGuid(),
                LocalApiUrl = "http://localhost:20003/",
                NextLevelApiUrl = "https://next.invalid/",
                LastDownloadId = Guid.NewGuid(),
                DelayBetweenDownloads = 30,
                IsSqlite = false,
                SqliteFilePath = null
            };

            Assert.True((await _service.SaveConfiguration(saved)).Result);
            var read = (await _service.RetrieveDorteTiaConfiguration()).Result;

            // Both sides become 14-field tuples, so one assertion compares every field and a
            // failure prints both.
            Assert.Equal(
                (saved.Instance, saved.Database, saved.IsHighLevelSecurity, saved.IsServer, saved.CurrentVersion, saved.AllowConnection, saved.IsTempActive, saved.BaseId, saved.LocalApiUrl, saved.NextLevelApiUrl, saved.LastDownloadId, saved.DelayBetweenDownloads, saved.IsSqlite, saved.SqliteFilePath),
                (read.Instance, read.Database, read.IsHighLevelSecurity, read.IsServer, read.CurrentVersion, read.AllowConnection, read.IsTempActive, read.BaseId, read.LocalApiUrl, read.NextLevelApiUrl, read.LastDownloadId, read.DelayBetweenDownloads, read.IsSqlite, read.SqliteFilePath));
        }

        [Fact]
        public async Task ApiUrlsFollowTheCloudFlag()
        {
            var version = Assembly.GetEntryAssembly().GetName().Version.ToString(2);
            await _service.SaveLocalApiUrl("http://localhost:20003/");
            await _service.SaveNextLevelApiUrl("https://next.invalid/api/");

            // With cloud off, the direct URL is the local one; the synchro URL gets the version
            // appended when the flag is true and comes back as saved when it is false.
            Assert.Equal("http://localhost:20003/", (await _service.GetDirectApiUrl(true)).Result);
            Assert.Equal($"https://next.invalid/api/{version}/", (await _service.GetSynchroApiUrl(true)).Result);
            Assert.Equal("https://next.invalid/api/", (await _service.GetSynchroApiUrl(false)).Result);

            await _service.SaveIsCloudActive(true);

            // With cloud on, the direct URL becomes the next-level URL, versioned when the flag is
            // true, and the versioned synchro URL is null.
            Assert.Equal($"https://next.invalid/api/{version}/", (await _service.GetDirectApiUrl(true)).Result);
            Assert.Equal("https://next.invalid/api/", (await _service.GetDirectApiUrl(false)).Result);
            Assert.Null((await _service.GetSynchroApiUrl(true)).Result);
        }

        [Fact]
        public async Task MissingSettingIsNotASuccess()
        {
            // On an empty store these reads fail rather than succeed with an empty value.
            Assert.False((await _service.RetrieveInstance()).IsSuccess);
            Assert.False((await _service.GetBaseId()).IsSuccess);
        }

        [Fact]
        public async Task OverriddenDatabasePathServesServicesWithoutAPath()
        {
            var technical = new TechnicalService();
            await _service.SaveCurrentVersion("9.8.7.6");
            try
            {
                // The parameterless SettingService below takes its path from this override.
                technical.OverrideDatabasePath(_db);
                using var service = new SettingService();

                Assert.Equal("9.8.7.6", (await service.RetrieveCurrentVersion()).Result);
            }
            finally
            {
                // Cleared in finally because the override outlives these instances and would point
                // later tests at a deleted database.
                technical.ReinitDatabasePath();
            }
        }

        [Fact]
        public async Task ReadersOfMissingValuesGiveTheirDefaults()
        {
            // The configuration still reads from an empty store, filled with the defaults checked
            // below.
            var config = (await _service.RetrieveDorteTiaConfiguration()).Result;

            Assert.False((await _service.RetrieveIsServer()).Result);
            // MssCertificateCheckStatus defaults to true, while IsServer defaults to false.
            Assert.True((await _service.GetMssCertificateCheckStatus()).Result);
            Assert.Null((await _service.RetrieveMefDownloaderDLBatchSize()).Result);
            Assert.Null((await _service.GetAllowOnlySpecificUserConnection()).Result);
            // -1 rather than zero marks an unset count or row id.
            Assert.Equal(-1, (await _service.RetrieveAttachmentSyncInitCount()).Result);
            Assert.Equal(-1, (await _service.GetLastInitRowId()).Result);
            Assert.True(config.IsTempZeteticCipher);
            Assert.False(config.IsTempLegacyCipher);
            Assert.Equal(Guid.Empty, config.BaseId);
        }

        [Fact]
        public async Task ReadersOfInvalidValuesFailOrGiveNull()
        {
            // The same unparsable text goes under five keys, and the readers split into two groups
            // below.
            foreach (var key in new[] { "IsServer", "BaseId", "MefDownloaderDLBatchSize", "AllowOnlySpecificUserConnection", "MefDailyRestartTime" })
                await _service.SaveSeting(key, "not-a-value");

            // These three readers report failure on text they cannot parse.
            Assert.False((await _service.RetrieveIsServer()).IsSuccess);
            Assert.False((await _service.GetBaseId()).IsSuccess);
            Assert.False((await _service.GetMefDailyRestartTime()).IsSuccess);
            // These two give null instead of failing.
            Assert.Null((await _service.RetrieveMefDownloaderDLBatchSize()).Result);
            Assert.Null((await _service.GetAllowOnlySpecificUserConnection()).Result);

            await _service.SaveSeting("MefDownloaderDLBatchSize", "0");
            // Zero also counts as no batch size, while 250 is accepted.
            Assert.Null((await _service.RetrieveMefDownloaderDLBatchSize()).Result);
            await _service.SaveSeting("MefDownloaderDLBatchSize", "250");
            Assert.Equal(250, (await _service.RetrieveMefDownloaderDLBatchSize()).Result);
        }

        [Fact]
        public async Task SaveLastInitTempRowIdRefusesNonPositiveIds()
        {
            // Zero is refused, and the stored id stays unset at -1.
            Assert.False((await _service.SaveLastInitTempRowId(0)).Result);
            Assert.Equal(-1, (await _service.GetLastInitRowId()).Result);
        }

        [Fact]
        public async Task DeleteResultsTellWhetherARowWasThere()
        {
            await _service.SaveAllowOnlySpecificUserConnection(Guid.NewGuid());

            // Returns true only when a row was removed; the second delete finds none and returns
            // false.
            Assert.True((await _service.DeleteAllowOnlySpecificUserConnection()).Result);
            Assert.Null((await _service.GetAllowOnlySpecificUserConnection()).Result);
            Assert.False((await _service.DeleteAllowOnlySpecificUserConnection()).Result);

            await _service.SaveInstance("SRV");
            // One saved key plus one never-saved key still gives true, and the saved Instance is
            // gone afterwards.
            Assert.True((await _service.DeleteSettings(new List<string> { "Instance", "NeverSaved" })).Result);
            Assert.False((await _service.RetrieveInstance()).IsSuccess);
        }
    }
}
