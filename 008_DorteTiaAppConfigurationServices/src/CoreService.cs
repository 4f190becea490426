using DorteTia.AppConfiguration.DataRepository;
using System;

namespace DorteTia.AppConfiguration.Services
{
    /// <summary>
    /// Base of the services: keeps the temporary database path that every repository it creates
    /// uses. It holds no connection itself, each repository closes its own on dispose.
    /// </summary>
    public abstract class CoreService : IDisposable
    {
        private string _tempOverridedDbPath;

        protected void OverrideTempDbPath(string path)
        {
            _tempOverridedDbPath = path;
        }

        protected SettingRepository GetNewSettingRepository()
        {
            var repository = new SettingRepository();
            repository.OverrideTempDbPath(_tempOverridedDbPath);
            return repository;
        }

        public void Dispose()
        {
        }
    }
}
