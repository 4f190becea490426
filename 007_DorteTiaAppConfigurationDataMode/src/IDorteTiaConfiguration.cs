/*
 * Read-write contract for the shared configuration settings, which DorteTiaConfiguration
 * implements with auto-properties. Callers holding only this interface cannot reach the delay,
 * restart status, storage folder, minimum version, cloud flag or config name.
 */
using System;

namespace DorteTia.AppConfiguration.DataModel
{
	public interface IDorteTiaConfiguration
	{
		bool IsTempActive { get; set; }
		//Connection
		bool AllowConnection { get; set; }
		Guid LastDownloadId { get; set; }

		Guid BaseId { get; set; }
		string LocalApiUrl { get; set; }
		// Instance connection
		string NextLevelApiUrl { get; set; }
		string Instance { get; set; }
		string Database { get; set; }
		string AuditlogDatabase { get; set; }
		bool IsHighLevelSecurity { get; set; }

		//Version
		string CurrentVersion { get; set; }

		//ServerConfiguration
		bool IsSqlite { get; set; }
		string SqliteFilePath { get; set; }
		bool IsServer { get; set; }

		bool BSASesamVitaleLogEnabled { get; set; }

		string DatabaseLogin { get; set; }
		string DatabasePassword { get; set; }
		string AuditlogLogin { get; set; }
		string AuditlogPassword { get; set; }

		bool IsTempLegacyCipher { get; set; }
		bool IsTempZeteticCipher { get; set; }

		Guid LastInitTempId { get; set; }
		/// <summary>
		/// This sits beside LastInitTempId as a plain value; no link between the two is enforced
		/// here.
		/// </summary>
		int InitTempRowCount { get; set; }
	}
}
