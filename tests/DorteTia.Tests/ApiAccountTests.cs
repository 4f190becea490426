/*
 * Checks the account repository against a throwaway database per test, since xUnit builds a new
 * instance for each test. Every call opens a separate repository on the same file, so the
 * assertions see what was persisted rather than what one instance holds. Disposing the fixture
 * deletes the database's folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DorteTia.AppConfiguration.DataModel;
using DorteTia.AppConfiguration.DataRepository;
using DorteTia.AppConfiguration.DataRepository.Entities;
using Xunit;

namespace DorteTia.Tests
{
    public class ApiAccountTests : IDisposable
    {
        private readonly string _db = TestFolders.NewDatabase();

        public void Dispose() => TestFolders.Delete(Path.GetDirectoryName(_db));

        private async Task<T> WithRepository<T>(Func<ApiAccountRepository, Task<T>> action)
        {
            // With using var, the repository is disposed only after the awaited action completes,
            // not when the task is handed back.
            using var repository = new ApiAccountRepository();
            repository.OverrideTempDbPath(_db);
            return await action(repository);
        }

        [Fact]
        public async Task AccountsAreSavedFoundByTypeAndDeleted()
        {
            var basicId = Guid.NewGuid();
            var uploaderId = Guid.NewGuid();
            await WithRepository(r => r.SaveApiAccount(new ApiAccountEntity { Id = basicId, Type = (byte)ApiAccountType.Basic, Hash = "h1", Salt = "s1" }));
            await WithRepository(r => r.SaveUploaderAccount(uploaderId, "h2", "s2"));

            var uploader = await WithRepository(r => r.RetrieveAccount(ApiAccountType.Uploader));
            Assert.Equal((uploaderId, (byte)102, "h2", "s2"), (uploader.UserId, uploader.Type, uploader.PasswordHash, uploader.PasswordSalt));
            Assert.Equal(basicId, (await WithRepository(r => r.RetrieveAccount(ApiAccountType.Basic))).UserId);

            // Once the basic account is deleted, a lookup by its type yields null. Clearing all
            // accounts then leaves the table empty.
            Assert.True(await WithRepository(r => r.DeleteApiAccount(basicId)));
            Assert.Null(await WithRepository(r => r.RetrieveAccount(ApiAccountType.Basic)));

            Assert.True(await WithRepository(r => r.DeleteAllApiAccounts()));
            Assert.Empty(await WithRepository(r => r.RetrieveAllAccounts()));
        }

        [Fact]
        public async Task ARepositoryLeavesNoHandleOnTheDatabaseOnceDisposed()
        {
            using (var repository = new ApiAccountRepository())
            {
                repository.OverrideTempDbPath(_db);
                Assert.Empty(await repository.RetrieveAllAccounts());
            }

            // Reads this process's open file descriptors through /proc/self/fd, which exists on
            // Linux, and checks that none still points at the database file after dispose.
            Assert.DoesNotContain(_db, Directory.GetFiles("/proc/self/fd").Select(fd => new FileInfo(fd).LinkTarget));
        }

        [Fact]
        public async Task DeletingAnUnknownAccountAnswersFalse()
        {
            // A Guid that was never saved yields false rather than an exception.
            Assert.False(await WithRepository(r => r.DeleteApiAccount(Guid.NewGuid())));
        }
    }
}
