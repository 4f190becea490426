/*
 * Settable property bag implementing IDorteTiaConfiguration with no logic or validation, so every
 * value starts at its type default (false, zero, Guid.Empty or null). Six members,
 * DelayBetweenDownloads, ApiRestartStatus, MasterStorageRootFolder, MinAllowedVersion,
 * IsCloudActive and ConfigName, sit outside the interface and are reachable only through this
 * class.
 */
using System;

namespace DorteTia.AppConfiguration.DataModel
{
	public class DorteTiaConfiguration : IDorteTiaConfiguration
	{
		public bool IsTempActive { get; set; }
		public bool AllowConnection { get; set; }
		public Guid LastDownloadId { get; set; }
		public int DelayBetweenDownloads { get; set; }
		public Guid BaseId { get; set; }
		public string LocalApiUrl { get; set; }
		public string NextLevelApiUrl { get; set; }
		public string Instance { get; set; }
		public string Database { get; set; }
		public string AuditlogDatabase { get; set; }
		public bool IsHighLevelSecurity { get; set; }
		public string CurrentVersion { get; set; }
		public bool IsSqlite { get; set; }
		public string SqliteFilePath { get; set; }
		public bool IsServer { get; set; }
		/// <summary>
		/// When never set, this reads NOTHING_TO_DO, since that member is the enum's zero.
		/// </summary>
		public ApiRestartStatus ApiRestartStatus { get; set; }
		public bool BSASesamVitaleLogEnabled { get; set; }
		public string DatabaseLogin { get; set; }
		public string DatabasePassword { get; set; }
		public string AuditlogLogin { get; set; }
		public string AuditlogPassword { get; set; }
		public string MasterStorageRootFolder { get; set; }
		public Version MinAllowedVersion { get; set; }
		public bool IsCloudActive { get; set; }
		public string ConfigName { get; set; }

		/// <summary>
		/// These are two independent flags; nothing here stops both being true at once.
		/// </summary>
		public bool IsTempLegacyCipher { get; set; }
		public bool IsTempZeteticCipher { get; set; }

		public Guid LastInitTempId { get; set; }
		public int InitTempRowCount { get; set; }
	}
}
