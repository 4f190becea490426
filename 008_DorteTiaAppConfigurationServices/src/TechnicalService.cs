/*
 * Exposes the repository's database path override (read, set, reset) and the app configuration
 * migration, each method delegating to a static helper; the class holds no state.
 */
using DorteTia.AppConfiguration.DataRepository;
using System;

namespace DorteTia.AppConfiguration.Services
{
    public class TechnicalService
    {
        public string GetOverridedDatabasePath()
        {
            return CoreDataRepository.GetOverridedDbPath();
        }

        public void OverrideDatabasePath(string path)
        {
            CoreDataRepository.OverrideDbPath(path);
        }

        public void ReinitDatabasePath()
        {
            CoreDataRepository.ReinitDbPath();
        }

        public ServiceMessage<bool> Migrate(string tempOverridedDbPath, out Exception error)
        {
            bool result = AppConfigurationMigrationHelper.MigrateAppConfiguration(tempOverridedDbPath, out error);
            // The migration's boolean is both payload and IsSuccess, so failure yields false
            // twice; the helper's exception reaches callers only through error.
            return new ServiceMessage<bool>(result) { IsSuccess = result };
        }
    }
}
