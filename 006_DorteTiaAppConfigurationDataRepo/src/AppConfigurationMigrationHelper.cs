/*
 * Applies pending schema migrations to the database at the given path. Success is reported as a
 * bool, and any exception is returned through error instead of being thrown.
 */
using System;

namespace DorteTia.AppConfiguration.DataRepository
{
    public static class AppConfigurationMigrationHelper
    {
        public static bool MigrateAppConfiguration(string tempOverridedDbPath, out Exception error)
        {
            error = null;

            try
            {
                using (var repository = new CoreDataRepository())
                {
                    repository.SetCloseConnectionOnDispose(true);
                    // Must come before Migrate, because the connection's path is fixed when the
                    // context is first used.
                    repository.OverrideTempDbPath(tempOverridedDbPath);
                    repository.Migrate();
                    repository.ReinitTempDbPath();
                }
                return true;
            }
            catch(Exception ex)
            {
                error = ex;
                return false;
            }
        }
    }
}
