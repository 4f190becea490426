using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.Data.Sqlite;
using System.IO;
using DorteTia.AppConfiguration.DataRepository.Entities;
using System.Data.SQLite;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using System.Data.Common;

namespace DorteTia.AppConfiguration.DataRepository
{
    public class CoreDataRepository : DbContext
    {
        private const string _dbKey = "<database-key>";
        /// <summary>
        /// Shared by every instance in the process, unlike _tempOverridedDbPath, which applies to
        /// one context only.
        /// </summary>
        private static string _overridedDbPath;
        private string _tempOverridedDbPath;
        private bool _closeConnectionOnDispose = true;

        internal DbSet<ApiAccountEntity> ApiAccounts { get; set; }
        internal DbSet<SettingEntity> Settings { get; set; }

        /// <summary>
        /// Blank or whitespace-only overrides count as unset. For example, an empty temp path
        /// together with a static override of C:\data\a.db yields "Data Source=C:\data\a.db".
        /// </summary>
        private string GetSQLiteConnectionString()
        {
            string appdataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            string dbPath = _tempOverridedDbPath;
            if (string.IsNullOrWhiteSpace(dbPath))
                dbPath = _overridedDbPath;
            if (string.IsNullOrWhiteSpace(dbPath))
                dbPath = Path.Combine(appdataPath, "Welnetix", "DorteTiaDesktop", "DorteTia.Config.db");
            return "Data Source=" + dbPath;
        }

        /// <summary>
        /// EF calls this once per context, on first use. Path overrides must therefore be set
        /// before the first query or Migrate, and later changes do not reach the already open
        /// connection.
        /// </summary>
        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            var connection = new SQLiteConnection(GetSQLiteConnectionString());
            connection.Open();

            using (var command = connection.CreateCommand())
            {
                command.CommandText = "SELECT quote($password);";
                command.Parameters.AddWithValue("$password", _dbKey);
                var quotedKey = (string)command.ExecuteScalar();
                command.CommandText = "PRAGMA key = " + quotedKey;
                command.Parameters.Clear();
                command.ExecuteNonQuery();
            }

            optionsBuilder.UseSqlite(connection);
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            base.OnModelCreating(modelBuilder);

            modelBuilder.Entity<ApiAccountEntity>(entity =>
            {
                entity.ToTable("API_ACCOUNT");
                // Both tables are keyed on Id alone, stored as a 36-character varchar column.
                entity.HasKey(e => new
                {
                    e.Id
                });

                entity.Property(e => e.Id)
                    .HasColumnType("varchar(36)");
            });

            modelBuilder.Entity<SettingEntity>(entity =>
            {
                entity.ToTable("SETTING");
                entity.HasKey(e => new
                {
                    e.Id
                });

                entity.Property(e => e.Id)
                    .HasColumnType("varchar(36)");
            });
        }

        public void Migrate()
        {
            // Initializes the SQLitePCLRaw native provider before Database.Migrate applies any
            // pending migrations.
            SQLitePCL.Batteries.Init();
            Database.Migrate();
        }

        public static string GetOverridedDbPath()
        {
            return _overridedDbPath;
        }

        public static void OverrideDbPath(string dbPath)
        {
            _overridedDbPath = dbPath;
        }

        public static void ReinitDbPath()
        {
            _overridedDbPath = null;
        }

        public void OverrideTempDbPath(string path)
        {
            _tempOverridedDbPath = path;
        }

        public void ReinitTempDbPath()
        {
            _tempOverridedDbPath = null;
        }

        public void SetCloseConnectionOnDispose(bool close)
        {
            _closeConnectionOnDispose = close;
        }

        /// <summary>
        /// The connection is created outside EF, so it is closed here, unless
        /// SetCloseConnectionOnDispose(false) asked to keep it open after disposal.
        /// </summary>
        public override void Dispose()
        {
            if (_closeConnectionOnDispose)
            {
                CloseConnection();
            }
            base.Dispose();
        }

        /// <summary>
        /// Does nothing when the context has no connection or the connection is already closed, so
        /// an explicit call followed by Dispose does not close it twice.
        /// </summary>
        public void CloseConnection()
        {
            var connection = Database.GetDbConnection();
            if (connection == null)
                return;
            if (connection.State == System.Data.ConnectionState.Closed)
                return;
            connection.Close();
        }
    }
}
