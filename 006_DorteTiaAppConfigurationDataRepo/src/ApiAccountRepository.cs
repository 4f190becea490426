/*
 * Reads, upserts and deletes API account rows through the ApiAccounts set inherited from
 * CoreDataRepository. Every save method follows the same path. GetOrAddApiAccount finds the row by
 * Id or adds a new tracked entity, UpdateApiAccount overwrites its type, hash and salt, and one
 * SaveChangesAsync writes all pending changes. Delete methods query each row first, mark it
 * removed and save once.
 */
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DorteTia.AppConfiguration.DataModel;
using DorteTia.AppConfiguration.DataRepository.Entities;

namespace DorteTia.AppConfiguration.DataRepository
{
    public class ApiAccountRepository : CoreDataRepository
    {
        /// <summary>
        /// Returns null when no account has this type. SingleOrDefaultAsync throws if two or more
        /// rows share the type, so each type should map to at most one row. The row's Id becomes
        /// UserId, and Hash and Salt are passed on unchanged.
        /// </summary>
        public async Task<AuthentificationModel> RetrieveAccount(ApiAccountType type)
        {
            var account = await ApiAccounts.SingleOrDefaultAsync(a => a.Type == (byte)type);
            if (account == null)
                return null;
            return new AuthentificationModel
            {
                UserId = account.Id,
                Type = account.Type,
                PasswordHash = account.Hash,
                PasswordSalt = account.Salt,
            };
        }

        public async Task<List<ApiAccountEntity>> RetrieveAllAccounts()
        {
            return await ApiAccounts.ToListAsync();
        }

        /// <summary>
        /// Upsert keyed by id whose type is always forced to Uploader, whatever the row held
        /// before. It returns true whenever no exception is thrown.
        /// </summary>
        public async Task<bool> SaveUploaderAccount(Guid id, string hash, string salt)
        {
            var apiAccount = await GetOrAddApiAccount(id);
            UpdateApiAccount(apiAccount, (byte)ApiAccountType.Uploader, hash, salt);

            await SaveChangesAsync();

            return true;
        }

        /// <summary>
        /// Every entry is staged first and then written by a single SaveChangesAsync call, so
        /// nothing reaches the database until the loop completes. An empty list saves nothing and
        /// still returns true.
        /// </summary>
        public async Task<bool> SaveApiAccounts(List<ApiAccountEntity> apiAccounts)
        {
            foreach (var apiAccount in apiAccounts)
            {
                var apiAccountToUpdate = await GetOrAddApiAccount(apiAccount.Id);
                UpdateApiAccount(apiAccountToUpdate, apiAccount.Type, apiAccount.Hash, apiAccount.Salt);
            }

            await SaveChangesAsync();

            return true;
        }

        public async Task<bool> SaveApiAccount(ApiAccountEntity apiAccount)
        {
            var apiAccountToUpdate = await GetOrAddApiAccount(apiAccount.Id);
            UpdateApiAccount(apiAccountToUpdate, apiAccount.Type, apiAccount.Hash, apiAccount.Salt);

            await SaveChangesAsync();

            return true;
        }

        public async Task<bool> DeleteAllApiAccounts()
        {
            var accounts = await ApiAccounts.ToListAsync();
            foreach (var account in accounts)
            {
                ApiAccounts.Remove(account);
            }
            await SaveChangesAsync();

            return true;
        }

        /// <summary>
        /// Ids with no matching row are skipped silently, so the result is true even when nothing
        /// was removed.
        /// </summary>
        public async Task<bool> DeleteApiAccounts(List<Guid> ids)
        {
            foreach (var id in ids)
            {
                var apiAccountToRemove = await ApiAccounts.FirstOrDefaultAsync(a => a.Id == id);
                if (apiAccountToRemove != null)
                    ApiAccounts.Remove(apiAccountToRemove);
            }
            await SaveChangesAsync();

            return true;
        }

        /// <summary>
        /// Unlike DeleteApiAccounts, this reports a missing row by returning false and saves
        /// nothing.
        /// </summary>
        public async Task<bool> DeleteApiAccount(Guid id)
        {
            var apiAccountToRemove = await ApiAccounts.FirstOrDefaultAsync(a => a.Id == id);
            if (apiAccountToRemove == null)
                return false;

            ApiAccounts.Remove(apiAccountToRemove);
            await SaveChangesAsync();

            return true;
        }

        /// <summary>
        /// A new entity carries only its Id and is tracked as Added until the next save, so the
        /// caller must fill the other fields first.
        /// </summary>
        private async Task<ApiAccountEntity> GetOrAddApiAccount(Guid apiAccountId)
        {
            var account = await ApiAccounts.FirstOrDefaultAsync(a => a.Id == apiAccountId);
            if (account == null)
            {
                account = new ApiAccountEntity
                {
                    Id = apiAccountId
                };
                await ApiAccounts.AddAsync(account);
            }

            return account;
        }

        private void UpdateApiAccount(ApiAccountEntity apiAccount, byte type, string hash, string salt)
        {
            if (apiAccount == null)
                return;

            apiAccount.Type = type;
            apiAccount.Hash = hash;
            apiAccount.Salt = salt;
        }
    }
}
