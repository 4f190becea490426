using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;

using DorteTia.AppConfiguration.DataModel;
using DorteTia.AppConfiguration.DataRepository.Entities;

namespace DorteTia.AppConfiguration.DataRepository
{
    /// <summary>
    /// Repository to manage option
    /// </summary>
    public class SettingRepository : CoreDataRepository
    {
        //Options key referential
        private const String SettingMissingError = "Setting does not exist";
        private const String SettingInvalidError = "Setting is in an invalid format";

        private const String BaseIdKey = "BaseId";
        private const String LocalApiUrlKey = "LocalApiUrl";
        private const String NextLevelApiUrlKey = "NextLevelApiUrl";
        private const String LastDownloadIdKey = "LastDownloadId";
        private const String DelayBetweenDownloadsKey = "DelayBetweenDownloads";
        private const String IsTempActiveKey = "IsTempActive";
        private const String IsDownloadLoggingActiveKey = "IsDownloadLoggingActive";
        private const String IsSynchroActiveKey = "IsSynchroActive";
        private const String AllowConnectionKey = "AllowConnection";
        private const String AllowOnlySpecificUserConnectionKey = "AllowOnlySpecificUserConnection";
        private const String IsCpsAuthenticationBlockedKey = "IsCpsAuthenticationBlocked";
        private const String AllowProSanteConnectionConnectionKey = "AllowProSanteConnectConnection";
        private const String IsServerKey = "IsServer";
        private const String InstanceKey = "Instance";
        private const String DatabaseKey = "Database";
        private const String IsHighLevelSecurityKey = "IsHighLevelSecurity";
        private const String CurrentVersionKey = "CurrentVersion";
        private const String IsSqliteKey = "IsSqlite";
        private const String SqliteFilePathKey = "SqliteFilePath";
        private const String DorteTiaApiUrlKey = "DorteTiaApiUrl";
        private const String ApiRestartStatusKey = "ApiRestartStatus";
        private const String MefDailyRestartTimeKey = "MefDailyRestartTime";
        private const String MefPushBackupTaskDeltaTimeKey = "MefPushBackupTaskDeltaTime";
        private const String MefRestartStatusKey = "MefRestartStatus";
        private const String ApiStartUrlsKey = "ApiStartUrls";
        private const String AuditlogDatabaseKey = "AuditlogDatabase";
        private const String DatabaseLoginKey = "DatabaseLogin";
        private const String DatabasePasswordKey = "DatabasePassword";
        private const String AuditlogLoginKey = "AuditlogLogin";
        private const String AuditlogPasswordKey = "AuditlogPassword";
        private const String MasterStorageRootFolderKey = "MasterStorageRootFolder";
        private const String MasterStorageUseImpersonationKey = "MasterStorageUseImpersonation";
        private const String MasterStorageDomainKey = "MasterStorageDomain";
        private const String MasterStorageLoginKey = "MasterStorageLogin";
        private const String MasterStoragePasswordKey = "MasterStoragePassword";
        private const String MinAllowedVersionKey = "MinAllowedVersion";
        private const String MasterApiUrlKey = "MasterApiUrl";
        private const String MinAllowedTempVersionKey = "MinAllowedTempVersion";
        private const String MaxAllowedTempVersionKey = "MaxAllowedTempVersion";
        private const String DoNotAutoExecuteUpdateScriptsKey = "DoNotAutoExecuteUpdateScripts";
        private const String IsBackupBlockedKey = "IsBackupBlocked";
        private const String IsStorageUpdateBlockedKey = "IsStorageUpdateBlocked";
        private const String AttachmentMaxSizeKey = "AttachmentMaxSize";
        private const String MefDownloaderDLBatchSizeKey = "MefDownloaderDLBatchSize";
        private const String MefDownloaderDlSaveBatchSizeKey = "MefDownloaderDlSaveBatchSize";
        private const String MaxAllowedNbChangesToSendKey = "MaxAllowedNbChangesToSend";
        private const String IsCloudActiveKey = "IsCloudActive";
        private const String IsAuditlogActiveKey = "IsAuditlogActive";
        private const String IsScanLogActive = "IsScanLogActive";
        private const string IsNonCloudAllowedMedicalProfessionalConnectionBlockedKey = "IsNonCloudAllowedMedicalProfessionalConnectionBlocked";
        private const string InitTempNbModelToPushInOneTimeKey = "InitTempNbModelToPushInOneTime";
        private const string StopDevExpressRichEditControlThemeLoadingKey = "StopDevExpressRichEditControlThemeLoading";
        private const string BSASesamVitaleLogEnabledPathKey = "BSASesamVitaleLogEnabled";
        private const string ConfigNameKey = "ConfigName";
        private const string CloudManagerApiUrlSuffixKey = "CloudManagerApiUrlSuffix";
        private const string IsTempLegacyCipherKey = "IsTempLegacyCipher";
        private const string IsTempZeteticCipherKey = "IsTempZeteticCipher";
        private const string SlowSyncAttachmentFileCountKey = "SlowSyncAttachmentFileCount";
        private const string ApiDailyRestartTimeKey = "ApiDailyRestartTime";
        private const string IsApiDailyRestartCanceledKey = "IsApiDailyRestartCanceled";
        private const string IsSqlServerMaintenanceAllowedKey = "IsSqlServerMaintenanceAllowed";
        private const string IsSqlServerMaintenanceForcedKey = "IsSqlServerMaintenanceForced";
        private const string LastInitTempIdKey = "LastInitTempId";
        private const string InitTempRowCountKey = "InitTempRowCount";
        private const string LastUploadedInitTempIdKey = "LastUploadedInitTempId";
        private const string InstallKeyKey = "InstallationKey";
        private const string InstallNumberKey = "InstallationNumber";
        private const string DorteTiaVersionZipFolderPathKey = "DorteTiaVersionZipFolderPath";
        private const string LastInitTempRowIdKey = "LastInitTempRowId";
        private const string IsOneStepDistriRegistrationKey = "IsOneStepDistriRegistration";
        private const string IsDownloaderDeactivatedKey = "IsDownloaderDeactivated";
        private const string IsInitTempBlockingKey = "IsInitTempBlocking";
        private const string AttachmentSyncInitCountKey = "AttachmentSyncInitCount";
        private const string DeviceFingerPrintKey = "DeviceFingerPrint";
        private const string ApiTokenSigningkeyKey = "ApiTokenSigningkey";
        private const string ApiTokenDecryptionkeyKey = "ApiTokenEncryptionkey";
        private const string IsMssLogActiveKey = "IsMssLogActive";
        private const string IsMssCertificateCheckActiveKey = "IsMssCertificateCheckActive";
        private const string DelayBetweenConsecutiveUploadsKey = "DelayBetweenConsecutiveUploads";
        private const string DelayBetweenConsecutiveDownloadsKey = "DelayBetweenConsecutiveDownloads";
        private const string AttachmentStoragePartitionSizeKey = "AttachmentStoragePartitionSize";
        private const string AttachmentStoragePartitionOffsetKey = "AttachmentStoragePartitionOffset";
        private const string IsDownloaderErrorNotifyingDisabledKey = "IsDownloaderErrorNotifyingDisabled";
        private const string IsAuditlogEntityHistoryDisabledKey = "IsAuditlogEntityHistoryDisabled";
        
        /// <summary>
        /// Retrieve last downloaded id
        /// </summary>
        /// <returns></returns>
        public async Task<Guid> RetrieveLastDownloadId()
        {
            // Throws when the row is absent or not a Guid; there is no default.
            return await RetrieveGuidSetting(LastDownloadIdKey);
        }

        /// <summary>
        /// Retrieves mef downloader dl download batch size
        /// </summary>
        public async Task<int?> RetrieveMefDownloaderDLBatchSize()
        {
            try
            {
                // RetrieveIntSetting throws for a missing or unparsable row; the catch turns that,
                // and any non-positive value, into null so callers can use their own default.
                int value = await RetrieveIntSetting(MefDownloaderDLBatchSizeKey);
                if (value <= 0)
                    return null;

                return value;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Retrieves max number of changes to send by sessions
        /// </summary>
        public async Task<int?> RetrieveMaxAllowedNbChangesToSend()
        {
            try
            {
                // Zero and negative values mean "no limit set" and are returned as null, the same
                // as a missing row.
                int value = await RetrieveIntSetting(MaxAllowedNbChangesToSendKey);
                if (value <= 0)
                    return null;

                return value;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Retrieves setting which indicates if auditlog entity history is disabled
        /// </summary>
        public async Task<bool> RetrieveIsAuditlogEntityHistoryDisabled()
        {
            return await RetrieveBoolSetting(IsAuditlogEntityHistoryDisabledKey);
        }

        /// <summary>
        /// Retrieves mef downloader dl save batch size
        /// </summary>
        public async Task<int?> RetrieveMefDownloaderDlSaveBatchSize()
        {
            try
            {
                // Same rule as the download batch size: absent, invalid, zero or negative all give
                // null.
                int value = await RetrieveIntSetting(MefDownloaderDlSaveBatchSizeKey);
                if (value <= 0)
                    return null;

                return value;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Get Base ID
        /// </summary>
        /// <returns>Base ID</returns>
        public async Task<Guid> GetBaseId()
        {
            // Same key and behaviour as RetrieveBaseId.
            return await RetrieveGuidSetting(BaseIdKey);
        }

        /// <summary>
        /// Get the API url
        /// </summary>
        /// <returns>Api url</returns>
        public async Task<string> GetDirectApiUrl(bool addVersionIfNextLevel)
        {
            // Cloud mode reads the next level url and local mode the local one. GetSynchroApiUrl
            // does the reverse, returning null in cloud mode.
            bool isCloudActive = await RetrieveIsCloudActive();
            if (isCloudActive)
            {
                //In cloud mode, return next level url or null if it doesn't exist
                string apiUrl = await DoesKeyExist(NextLevelApiUrlKey) ? await RetrieveStringSetting(NextLevelApiUrlKey) : null;
                // A missing or blank next level url in cloud mode gives null. The
                // local url is returned as stored and throws when its row is missing.
                if (string.IsNullOrWhiteSpace(apiUrl))
                    return null;

                if (!addVersionIfNextLevel)
                    return apiUrl;

                return AppendVersionInUrl(apiUrl);
            }

            //In local mode, return local url
            return await RetrieveStringSetting(LocalApiUrlKey);
        }

        /// <summary>
        /// Return url part for the current software version
        /// </summary>
        private static String GetVersionUrlPart()
        {
            return System.Reflection.Assembly.GetEntryAssembly().GetName().Version.ToString(2);
        }

        /// <summary>
        /// Appends version in the given url
        /// </summary>
        /// <param name="url">Url</param>
        /// <returns>Url with version</returns>
        public static string AppendVersionInUrl(string url)
        {
            if (string.IsNullOrWhiteSpace(url))
                return null;

            string versionPath = GetVersionUrlPart();

            string cleanUrl = url;
            if (cleanUrl.EndsWith("/"))
            {
                cleanUrl = cleanUrl.Substring(0, cleanUrl.Length - 1);
            }

            return cleanUrl + "/" + versionPath + "/";
        }

        /// <summary>
        /// Get the API start url
        /// </summary>
        public async Task<List<string>> GetApiStartUrls()
        {
            string urlStr = await RetrieveStringSetting(ApiStartUrlsKey);
            // The stored value is a '|'-separated list; "a|b" gives ["a","b"], and a null row
            // value gives null. Empty entries are kept, so "a||b" yields an empty string in the
            // middle.
            return urlStr?.Split('|')?.ToList();
        }

        /// <summary>
        /// Get the API url used for synchro
        /// </summary>
        /// <param name="addVersion">If true, adds Version API/[version] at the end of the url ; if false only returns url, if available</param>
        /// <returns>Api url</returns>
        public async Task<string> GetSynchroApiUrl(bool addVersion)
        {
            // In cloud mode there is no next level to sync with, so null is returned even when a
            // next level url is stored.
            bool isCloudActive = await RetrieveIsCloudActive();
            if (isCloudActive)
            {
                //In cloud mode, there is no local API
                return null;
            }

            //In local mode, return next level url or null if it doesn't exist
            string apiUrl = await DoesKeyExist(NextLevelApiUrlKey) ? await RetrieveStringSetting(NextLevelApiUrlKey) : null;
            if (string.IsNullOrWhiteSpace(apiUrl))
                return null;

            if (!addVersion)
                return apiUrl;

            return AppendVersionInUrl(apiUrl);

        }

        /// <summary>
        /// Retrieve the temp service enabling status
        /// </summary>
        /// <returns>True if active</returns>
        public async Task<bool> RetrieveIsTempActive()
        {
            return await RetrieveBoolSetting(IsTempActiveKey);
        }

        /// <summary>
        /// Retrieve true if the download log is active
        /// </summary>
        /// <returns></returns>
        public async Task<bool> GetIsDownloadLoggingActive()
        {
            return await RetrieveBoolSetting(IsDownloadLoggingActiveKey);
        }

        /// <summary>
        /// Retrieve if the data synchronization is active
        /// </summary>
        /// <returns></returns>
        public async Task<bool> GetIsSynchroActive()
        {
            return await RetrieveBoolSetting(IsSynchroActiveKey);
        }

        /// <summary>
        /// Save the synchro status
        /// </summary>
        /// <param name="isActive">Synchro status</param>
        /// <returns></returns>
        public async Task<bool> SaveIsSynchroActive(bool isActive)
        {
            // bool.ToString writes "True" or "False", which bool.TryParse in RetrieveBoolSetting
            // accepts.
            return await SaveSetting(IsSynchroActiveKey, isActive.ToString());
        }
        
        /// <summary>
        /// Retrieve the BaseId
        /// </summary>
        /// <returns></returns>
        public async Task<Guid> RetrieveBaseId()
        {
            return await RetrieveGuidSetting(BaseIdKey);
        }

        /// <summary>
        /// Retrieves the specific user that is allowed to connect
        /// </summary>
        public async Task<Guid?> GetAllowOnlySpecificUserConnection()
        {
            return await RetrieveNullableGuidSetting(AllowOnlySpecificUserConnectionKey);
        }

        /// <summary>
        /// Saves the specific user id that allowed to connect
        /// </summary>
        public async Task<bool> SaveAllowOnlySpecificUserConnection(Guid specificUserId)
        {
            // The id is stored as text and read back through RetrieveNullableGuidSetting, which
            // gives null if the row is later edited into an invalid form.
            return await SaveSetting(AllowOnlySpecificUserConnectionKey, specificUserId.ToString());
        }

        /// <summary>
        /// Deletes the specific user id that allowed to connect
        /// </summary>
        public async Task<bool> DeleteAllowOnlySpecificUserConnection()
        {
            // Returns false when no restriction row exists.
            return await DeleteSetting(AllowOnlySpecificUserConnectionKey);
        }

        /// <summary>
        /// Determines if Cps authentication is blocked
        /// </summary>
        public async Task<bool> RetrieveCpsConnectionIsBlocked()
        {
            return await RetrieveBoolSetting(IsCpsAuthenticationBlockedKey);
        }

        /// <summary>
        /// Determines if ProSante Connection mode is allowed
        /// </summary>
        public async Task<bool> RetrieveAllowProSanteConnectConnection()
        {
            return await RetrieveBoolSetting(AllowProSanteConnectionConnectionKey);
        }

        /// <summary>
        /// Determines if Server is active
        /// </summary>
        public async Task<bool> RetrieveIsServer()
        {
            return await RetrieveBoolSetting(IsServerKey);
        }

        /// <summary>
        /// Return if non cloud allowed medical professional connection is blocked;
        /// </summary>
        /// <returns></returns>
        public async Task<bool> GetIsNonCloudAllowedMedicalProfessionalConnectionBlocked()
        {
            return await RetrieveBoolSetting(IsNonCloudAllowedMedicalProfessionalConnectionBlockedKey);
        }

        /// <summary>
        /// Return  max number of InitTemp can be sent to the Local by the downloader when it is sent in one time.
        /// </summary>
        /// <returns></returns>
        public async Task<int?> GetInitTempNbModelToPushInOneTime()
        {
            try
            {
                // Absent, invalid, zero or negative values all give null.
                int value = await RetrieveIntSetting(InitTempNbModelToPushInOneTimeKey);
                if (value <= 0)
                    return null;

                return value;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Determines if InitTemp is Blocking or not
        /// </summary>
        public async Task<bool> GetIsInitTempBlocking()
        {
            return await RetrieveBoolSetting(IsInitTempBlockingKey);
        }

        /// <summary>
        /// Determines if sql server maintenance is allowed at installer launch
        /// </summary>
        public async Task<bool> GetIsSqlServerMaintenanceAllowed()
        {
            return await RetrieveBoolSetting(IsSqlServerMaintenanceAllowedKey);
        }

        /// <summary>
        /// Determines if sql server maintenance is forced at installer launch
        /// </summary>
        public async Task<bool> GetIsSqlServerMaintenanceForced()
        {
            return await RetrieveBoolSetting(IsSqlServerMaintenanceForcedKey);
        }

        /// <summary>
        /// Determine if the installer need to execute sql server maintenance
        /// </summary>
        public async Task<bool> SaveIsSqlServerMaintenanceForced(bool value)
        {
            return await SaveSetting(IsSqlServerMaintenanceForcedKey, value.ToString());
        }
        /// <summary>
        /// Retrieve the instance
        /// </summary>
        public async Task<string> RetrieveInstance()
        {
            return await RetrieveStringSetting(InstanceKey);
        }

        /// <summary>
        /// Retrieve the database
        /// </summary>
        public async Task<string> RetrieveDatabase()
        {
            return await RetrieveStringSetting(DatabaseKey);
        }

        /// <summary>
        /// Retrieve auditlog database
        /// </summary>
        public async Task<string> RetrieveAuditlogDatabase()
        {
            return await RetrieveStringSetting(AuditlogDatabaseKey);
        }

        /// <summary>
        /// Get auditlog database login
        /// </summary>
        public async Task<string> GetAuditlogLogin()
        {
            return await RetrieveStringSetting(AuditlogLoginKey);
        }

        /// <summary>
        /// Get auditlog database password
        /// </summary>
        public async Task<string> GetAuditlogPassword()
        {
            return await RetrieveStringSetting(AuditlogPasswordKey);
        }

        /// <summary>
        /// Retrieve if high level security mode is activated
        /// </summary>
        public async Task<bool> RetrieveIsHighLevelSecurity()
        {
            return await RetrieveBoolSetting(IsHighLevelSecurityKey);
        }

        /// <summary>
        /// Retrieve current version of the application
        /// </summary>
        public async Task<string> RetrieveCurrentVersion()
        {
            return await RetrieveStringSetting(CurrentVersionKey);
        }

        /// <summary>
        /// True if the appserver is running Sqlite OR 
        /// false otherwise
        /// </summary>
        public async Task<bool> RetrieveIsSqlite()
        {
            return await RetrieveBoolSetting(IsSqliteKey);
        }

        /// <summary>
        /// Path to the sqlite file if it exists 
        /// </summary>
        public async Task<string> RetrieveSqliteFilePath()
        {
            return await RetrieveStringSetting(SqliteFilePathKey);
        }

        /// <summary>
        /// Url that the client use to connect to the appserver
        /// </summary>
        public async Task<string> RetrieveDorteTiaApiUrl()
        {
            return await RetrieveStringSetting(DorteTiaApiUrlKey);
        }

        /// <summary>
        /// Status of the ApiRestart
        /// </summary>
        public async Task<ApiRestartStatus> RetrieveApiRestartStatus()
        {
            // The stored int is cast without checking that it is a defined ApiRestartStatus
            // member, so an unknown number comes back as an out-of-range enum value.
            int apiRestart = await RetrieveIntSetting(ApiRestartStatusKey);
            return (ApiRestartStatus)apiRestart;
        }

        /// <summary>
        /// Time when is desired the Mef restart if needed
        /// </summary>
        public async Task<TimeSpan> GetMefDailyRestartTime()
        {
            return await RetrieveTimeSpanSetting(MefDailyRestartTimeKey);
        }

        /// <summary>
        /// Delta time of the Mef push backup task
        /// </summary>
        public async Task<TimeSpan> GetMefPushBackupTaskDeltaTime()
        {
            return await RetrieveTimeSpanSetting(MefPushBackupTaskDeltaTimeKey);
        }

        /// <summary>
        /// Status of the MefRestart
        /// </summary>
        public async Task<MefRestartStatus> RetrieveMefRestartStatus()
        {
            // As with the API status, an undefined stored number is cast through unchanged.
            int mefRestart = await RetrieveIntSetting(MefRestartStatusKey);
            return (MefRestartStatus)mefRestart;
        }

        /// <summary>
        /// Retrieve stop DevExpress RichEdit control theme loading
        /// </summary>
        public async Task<bool> RetrieveStopDevExpressRichEditControlThemeLoading()
        {
            return await RetrieveBoolSetting(StopDevExpressRichEditControlThemeLoadingKey);
        }

        /// <summary>
        /// Minimum Version supported
        /// </summary>
        public async Task<Version> RetrieveMinAllowedVersion()
        {
            return await RetrieveVersionSetting(MinAllowedVersionKey);
        }

        /// <summary>
        /// Minimum Temp Version supported
        /// </summary>
        public async Task<Version> GetMinAllowedTempVersion()
        {
            return await RetrieveVersionSetting(MinAllowedTempVersionKey);
        }

        /// <summary>
        /// Maximum Temp Version supported
        /// </summary>
        public async Task<Version> GetMaxAllowedTempVersion()
        {
            return await RetrieveVersionSetting(MaxAllowedTempVersionKey);
        }
        
        /// <summary>
        /// Missing row reads as false, so update scripts run automatically unless the flag is
        /// explicitly set.
        /// </summary>
        public async Task<bool> GetDoNotAutoExecuteUpdateScripts()
        {
            return await RetrieveBoolSetting(DoNotAutoExecuteUpdateScriptsKey);
        }
        /// <summary>
        /// Retrieve the Master Storage root folder
        /// </summary>
        public async Task<string> RetrieveMasterStorageRootFolder()
        {
            return await RetrieveStringSetting(MasterStorageRootFolderKey);
        }

        /// <summary>
        /// Retrieve if Impersonation must be used on MasterStorage 
        /// </summary>
        public async Task<bool> GetMasterStorageUseImpersonation()
        {
            return await RetrieveBoolSetting(MasterStorageUseImpersonationKey);
        }

        /// <summary>
        /// Retrieve the Domain of hte Master Storage 
        /// </summary>
        public async Task<string> GetMasterStorageDomain()
        {
            return await RetrieveStringSetting(MasterStorageDomainKey);
        }

        /// <summary>
        /// Retrieve the login of the Master Storage 
        /// </summary>
        public async Task<string> GetMasterStorageLogin()
        {
            return await RetrieveStringSetting(MasterStorageLoginKey);
        }

        /// <summary>
        /// Retrieve the password of the Master Storage 
        /// </summary>
        public async Task<string> GetMasterStoragePassword()
        {
            return await RetrieveStringSetting(MasterStoragePasswordKey);
        }


        /// <summary>
        /// Retrieve the Master Api Url
        /// </summary>
        public async Task<string> RetrieveMasterApiUrl()
        {
            return await RetrieveStringSetting(MasterApiUrlKey);
        }

        /// <summary>
        /// Get the cloud manager api url suffix
        /// </summary>
        /// <returns></returns>
        public async Task<string> GetCloudManagerApiUrlSuffix()
        {
            return await RetrieveStringSetting(CloudManagerApiUrlSuffixKey);
        }

        /// <summary>
        /// Returns true if backup is blocked
        /// </summary>
        public async Task<bool> RetrieveIsBackupBlocked()
        {
            return await RetrieveBoolSetting(IsBackupBlockedKey);
        }

        /// <summary>
        /// Returns true if storage update is blocked
        /// </summary>
        public async Task<bool> RetrieveIsStorageUpdateBlocked()
        {
            return await RetrieveBoolSetting(IsStorageUpdateBlockedKey);
        }

        /// <summary>
        /// Retrieve attachment max size in Ko
        /// </summary>
        /// <returns></returns>
        public async Task<long?> RetrieveAttachmentMaxSize()
        {
            try
            {
                // The null test on the nullable long is never true because RetrieveLongSetting
                // never returns null.
                long? value = await RetrieveLongSetting(AttachmentMaxSizeKey);
                if (value == null || value <= 0)
                    return null;

                return value.Value;
            }
            catch (Exception)
            {
                return null;
            }
        }


        /// <summary>
        /// Determines if Cloud mode is active
        /// </summary>
        public async Task<bool> RetrieveIsCloudActive()
        {
            return await RetrieveBoolSetting(IsCloudActiveKey);
        }

        /// <summary>
        /// Retrieve if scan log is active
        /// </summary>
        public async Task<bool> RetrieveIsScanLogActive()
        {
            return await RetrieveBoolSetting(IsScanLogActive);
        }

        /// <summary>
        /// Retrieve the database login
        /// </summary>
        public async Task<string> GetDatabaseLogin()
        {
            return await RetrieveStringSetting(DatabaseLoginKey);
        }

        /// <summary>
        /// Retrieve the ConfigName 
        /// </summary>
        public async Task<string> RetrieveConfigName()
        {
            return await RetrieveStringSetting(ConfigNameKey);
        }

        /// <summary>
        /// Retrieve the database password
        /// </summary>
        public async Task<string> GetDatabasePassword()
        {
            return await RetrieveStringSetting(DatabasePasswordKey);
        }

        /// <summary>
        /// Retrieves all settings
        /// </summary>
        public async Task<List<SettingEntity>> RetrieveAllSettings()
        {
            // Returns every row, including keys this class has no constant for.
            List<SettingEntity> settings = await Settings.ToListAsync();
            return settings;
        }

        /// <summary>
        /// Retrieves setting which indicates if auditlog synchronization is active
        /// </summary>
        public async Task<bool> GetIsAuditlogActive()
        {
            return await RetrieveBoolSetting(IsAuditlogActiveKey);
        }

        /// <summary>
        /// Retrieve the time when the Api Restart must be done if it is needed
        /// </summary>
        /// <returns></returns>
        public async Task<TimeSpan?> GetApiDailyRestartTime()
        {
            // A missing row means no daily restart time and gives null, while an unparsable value
            // throws, unlike the non-nullable TimeSpan reader.
            SettingEntity setting = await Settings.FirstOrDefaultAsync(s => s.Id == ApiDailyRestartTimeKey);
            if (setting == null)
                return null;

            if (TimeSpan.TryParse(setting.Value, out TimeSpan value))
                return value;

            throw (new Exception(SettingInvalidError));
        }

        /// <summary>
        /// Last Init Temp Id treated
        /// </summary>
        public async Task<Guid> GetLastInitTempId()
        {
            return await RetrieveGuidSetting(LastInitTempIdKey);
        }

        /// <summary>
        /// Last uploaded Init Temp Id
        /// </summary>
        public async Task<Guid?> GetLastUploadedInitTempId()
        {
            return await RetrieveNullableGuidSetting(LastUploadedInitTempIdKey);
        }
        
        public async Task<int> GetAttachmentSyncInitCount()
        {
            try
            {
                // A missing or unparsable row gives -1, which callers can use to tell "never set"
                // apart from a real count of zero.
                int value = await RetrieveIntSetting(AttachmentSyncInitCountKey);
                return value;
            }
            catch
            {
                return -1;
            }
        }
       

        /// <summary>
        /// Init Temp row count
        /// </summary>
        public async Task<int> GetInitTempRowCount()
        {
            return await RetrieveIntSetting(InitTempRowCountKey);
        }

        /// <summary>
        /// Determines if ApiDailyRestart is cancelled
        /// </summary>
        /// <returns></returns>
        public async Task<bool> GetIsApiDailyRestartCanceled()
        {
            return await RetrieveBoolSetting(IsApiDailyRestartCanceledKey);
        }

        /// <summary>
        /// Determines if Downloader service error notifying is disabled
        /// </summary>
        /// <returns></returns>
        public async Task<bool> GetIsDownloaderErrorNotifyingDisabled()
        {
            return await RetrieveBoolSetting(IsDownloaderErrorNotifyingDisabledKey);
        }

        /// <summary>
        /// Returns a zip version folder path
        /// </summary>
        public async Task<string> GetDorteTiaVersionZipFolderPath()
        {
            return await RetrieveStringSetting(DorteTiaVersionZipFolderPathKey);
        }
        
        /// <summary>
        /// Last Init Temp row Id treated
        /// </summary>
        public async Task<long> GetLastInitTempRowId()
        {
            return await RetrieveLongSetting(LastInitTempRowIdKey);
        }

        /// <summary>
        /// Determines the number of millseconds to wait between consecutive uploads
        /// </summary>
        /// <returns></returns>
        public async Task<int?> RetrieveDelayBetweenConsecutiveUploads()
        {
            try
            {
                // Unlike the batch sizes, zero and negative values are returned as they are; only
                // a missing or unparsable row gives null.
                int value = await RetrieveIntSetting(DelayBetweenConsecutiveUploadsKey);
                return value;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Determines the number of millseconds to wait between consecutive downloads
        /// </summary>
        /// <returns></returns>
        public async Task<int?> RetrieveDelayBetweenConsecutiveDownloads()
        {
            try
            {
                int value = await RetrieveIntSetting(DelayBetweenConsecutiveDownloadsKey);
                return value;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Gets the attachment storage partition size
        /// </summary>
        public async Task<int?> GetAttachmentStoragePartitionSize()
        {
            try
            {
                // Any parsable int is returned, including zero or negatives; only a missing or
                // invalid row gives null.
                int value = await RetrieveIntSetting(AttachmentStoragePartitionSizeKey);
                return value;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Gets the current attachment storage partition offset
        /// </summary>
        public async Task<int?> GetAttachmentStoragePartitionOffset()
        {
            try
            {
                int value = await RetrieveIntSetting(AttachmentStoragePartitionOffsetKey);
                return value;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the installation number used to synchronize old caches data with db
        /// </summary>
        public async Task<long?> GetInstallationNumber()
        {
            try
            {
                // Read as long, so values beyond the Int32 range are accepted here, while
                // SaveInstallNumber writes them with long.ToString.
                long value = await RetrieveLongSetting(InstallNumberKey);
                return value;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the installation key used to synchronize old caches data with db
        /// </summary>
        public async Task<string> GetInstallationKey()
        {
            try
            {
                // The catch covers a missing row; a present row with a null value also returns
                // null.
                string value = await RetrieveStringSetting(InstallKeyKey);
                return value;
            }
            catch
            {
                return null;
            }
        }

        public async Task<bool> SaveLastInitTempRowId(long rowId)
        {
            // Zero and negative ids are refused and nothing is written, so the stored value only
            // ever holds a positive id.
            if (rowId <= 0)
                return false;

            return await SaveSetting(LastInitTempRowIdKey, rowId.ToString());
        }

        /// <summary>
        /// Retrieves all config for application
        /// </summary>
        public async Task<DorteTiaConfiguration> RetrieveDorteTiaConfiguration()
        {
            // All rows are loaded once and searched in memory, so this needs a single query no
            // matter how many fields are read.
            List<SettingEntity> settings = await Settings.ToListAsync();
            DorteTiaConfiguration config = new DorteTiaConfiguration();

            config.NextLevelApiUrl = settings.FirstOrDefault(s => s.Id == NextLevelApiUrlKey)?.Value;
            config.LocalApiUrl = settings.FirstOrDefault(s => s.Id == LocalApiUrlKey)?.Value;

            //It is stored as a string and we need to convert it back
            if (string.IsNullOrEmpty(settings.FirstOrDefault(s => s.Id == IsServerKey)?.Value))
            {
                config.IsServer = false;
            }
            else
            {
                if (bool.TryParse(settings.FirstOrDefault(s => s.Id == IsServerKey)?.Value, out bool isServer))
                {
                    config.IsServer = isServer;
                }
                else
                {
                    config.IsServer = false;
                }
            }

            // BaseId, DelayBetweenDownloads, LastDownloadId and MinAllowedVersion are only
            // assigned when they parse, so otherwise they keep whatever DorteTiaConfiguration sets
            // by default.
            if (Guid.TryParse(settings.FirstOrDefault(s => s.Id == BaseIdKey)?.Value, out Guid id))
                config.BaseId = id;

            if (int.TryParse(settings.FirstOrDefault(s => s.Id == DelayBetweenDownloadsKey)?.Value, out int delay))
                config.DelayBetweenDownloads = delay;

            if (Guid.TryParse(settings.FirstOrDefault(s => s.Id == LastDownloadIdKey)?.Value, out Guid last))
                config.LastDownloadId = last;

            config.IsTempActive = bool.TryParse(settings.FirstOrDefault(s => s.Id == IsTempActiveKey)?.Value, out bool temp) ? temp : false;

            config.AllowConnection = bool.TryParse(settings.FirstOrDefault(s => s.Id == AllowConnectionKey)?.Value, out bool allow) ? allow : false;

            config.Instance = settings.FirstOrDefault(s => s.Id == InstanceKey)?.Value;

            config.Database = settings.FirstOrDefault(s => s.Id == DatabaseKey)?.Value;

            config.IsHighLevelSecurity = bool.TryParse(settings.FirstOrDefault(s => s.Id == IsHighLevelSecurityKey)?.Value, out bool isHighLevelSecurity) ? isHighLevelSecurity : false;

            config.CurrentVersion = settings.FirstOrDefault(s => s.Id == CurrentVersionKey)?.Value;

            config.IsSqlite = bool.TryParse(settings.FirstOrDefault(s => s.Id == IsSqliteKey)?.Value, out bool isSqlite) ? isSqlite : false;

            config.SqliteFilePath = settings.FirstOrDefault(s => s.Id == SqliteFilePathKey)?.Value;

            config.BSASesamVitaleLogEnabled = bool.TryParse(settings.FirstOrDefault(s => s.Id == BSASesamVitaleLogEnabledPathKey)?.Value, out bool bsaSesamVitaleLogEnabled) ? bsaSesamVitaleLogEnabled : false;

            config.AuditlogDatabase = settings.FirstOrDefault(s => s.Id == AuditlogDatabaseKey)?.Value;

            config.DatabaseLogin = settings.FirstOrDefault(s => s.Id == DatabaseLoginKey)?.Value;

            config.DatabasePassword = settings.FirstOrDefault(s => s.Id == DatabasePasswordKey)?.Value;

            config.AuditlogLogin = settings.FirstOrDefault(s => s.Id == AuditlogLoginKey)?.Value;

            config.AuditlogPassword = settings.FirstOrDefault(s => s.Id == AuditlogPasswordKey)?.Value;

            config.MasterStorageRootFolder = settings.FirstOrDefault(s => s.Id == MasterStorageRootFolderKey)?.Value;

            config.IsCloudActive = bool.TryParse(settings.FirstOrDefault(s => s.Id == IsCloudActiveKey)?.Value, out bool isCloudActive) ? isCloudActive : false;

            config.ConfigName = settings.FirstOrDefault(s => s.Id == ConfigNameKey)?.Value;

            config.IsTempLegacyCipher = bool.TryParse(settings.FirstOrDefault(s => s.Id == IsTempLegacyCipherKey)?.Value, out bool isTempLegacyCipher) ? isTempLegacyCipher : false;

            // This flag alone defaults to true when absent or invalid; every other flag here
            // defaults to false.
            config.IsTempZeteticCipher = bool.TryParse(settings.FirstOrDefault(s => s.Id == IsTempZeteticCipherKey)?.Value, out bool isTempZeteticCipher) ? isTempZeteticCipher : true;

            // An absent or invalid id gives Guid.Empty and an absent count gives 0.
            config.LastInitTempId = Guid.TryParse(settings.FirstOrDefault(s => s.Id == LastInitTempIdKey)?.Value, out Guid lastInitTempId) ? lastInitTempId : Guid.Empty;

            config.InitTempRowCount = int.TryParse(settings.FirstOrDefault(s => s.Id == InitTempRowCountKey)?.Value, out int initTempRowCount) ? initTempRowCount : 0;

            if (Version.TryParse(settings.FirstOrDefault(s => s.Id == MinAllowedVersionKey)?.Value, out Version minAllowedVersion))
                config.MinAllowedVersion = minAllowedVersion;
            return config;
        }

        /// <summary>
        /// Save configuration
        /// </summary>
        /// <param name="config">Configuration</param>
        /// <returns></returns>
        public async Task<bool> SaveConfiguration(DorteTiaConfiguration config)
        {
            // Each value is saved with its own SaveChangesAsync call, so a failure partway leaves
            // the earlier settings already written.
            if (config == null)
                return false;

            bool isOk = await SaveInstance(config.Instance);
            if (!isOk)
                return false;

            isOk = await SaveDatabase(config.Database);
            if (!isOk)
                return false;

            isOk = await SaveIsHighLevelSecurity(config.IsHighLevelSecurity);
            if (!isOk)
                return false;

            isOk = await SaveIsServer(config.IsServer);
            if (!isOk)
                return false;

            isOk = await SaveCurrentVersion(config.CurrentVersion);
            if (!isOk)
                return false;

            isOk = await SaveIsConnectionAllowed(config.AllowConnection);
            if (!isOk)
                return false;

            isOk = await SaveIsTempActive(config.IsTempActive);
            if (!isOk)
                return false;

            isOk = await SaveBaseId(config.BaseId);
            if (!isOk)
                return false;

            isOk = await SaveLocalApiUrl(config.LocalApiUrl);
            if (!isOk)
                return false;

            isOk = await SaveNextLevelApiUrl(config.NextLevelApiUrl);
            if (!isOk)
                return false;

            isOk = await SaveApiRestartStatus(config.ApiRestartStatus);
            if (!isOk)
                return false;

            isOk = await SaveLastDownloadId(config.LastDownloadId);
            if (!isOk)
                return false;

            isOk = await SaveDelayBetweenDownloads(config.DelayBetweenDownloads);
            if (!isOk)
                return false;

            isOk = await SaveIsSqLite(config.IsSqlite);
            if (!isOk)
                return false;

            isOk = await SaveSqliteFilePath(config.SqliteFilePath);
            if (!isOk)
                return false;

            return true;
        }


        /// <summary>
        /// Retrieves the setting content for the key as a string
        /// Throws an exception if the setting is not in db
        /// </summary>
        /// <param name="key">Setting key</param>
        /// <returns>Setting value</returns>
        private async Task<string> RetrieveStringSetting(string key)
        {
            // Missing keys throw instead of returning null, so callers that want a fallback must
            // catch. A row that exists but holds a null value is returned as null without error.
            SettingEntity setting = await Settings.FirstOrDefaultAsync(s => s.Id == key);
            if (setting == null)
                throw (new Exception(SettingMissingError + " (" + key + ")"));

            return setting.Value;
        }

        /// <summary>
        /// Retrieves the setting content for the key as a boolean
        /// Throws an exception if the setting cannot be parsed
        /// Return false if the setting is not in db
        /// </summary>
        /// <param name="key">Setting key</param>
        /// <returns>Setting value</returns>
        private async Task<bool> RetrieveBoolSetting(string key)
        {
            // Unlike the other readers, a missing row is not an error here: it reads as false.
            // Only a present value that bool.TryParse rejects throws, so "True", "true" and
            // "FALSE" are all accepted, but "1" or "yes" throw.
            SettingEntity setting = await Settings.FirstOrDefaultAsync(s => s.Id == key);
            if (setting == null)
                return false;

            if (bool.TryParse(setting.Value, out bool value))
                return value;

            // The key is appended to the message so the faulty row can be identified; the int,
            // long, Guid, Version and TimeSpan readers below throw the bare message without the
            // key.
            throw (new Exception(SettingInvalidError + " : " + key));
        }

        /// <summary>
        /// Retrieves the setting content for the key as an int
        /// Throws an exception if the setting is not in db
        /// Throws an exception if the setting has int format but cannot be parsed
        /// </summary>
        /// <param name="key">Setting key</param>
        /// <returns>Setting value</returns>
        private async Task<int> RetrieveIntSetting(string key)
        {
            SettingEntity setting = await Settings.FirstOrDefaultAsync(s => s.Id == key);
            if (setting == null)
                throw (new Exception(SettingMissingError + " (" + key + ")"));

            // int.TryParse uses the current culture and rejects values outside the Int32 range, so
            // a stored "3000000000" throws here rather than wrapping.
            if (int.TryParse(setting.Value, out int value))
                return value;

            throw (new Exception(SettingInvalidError));
        }

        /// <summary>
        /// Retrieves the setting content for the key as a long
        /// Throws an exception if the setting is not in db
        /// Throws an exception if the setting has long format but cannot be parsed
        /// </summary>
        /// <param name="key">Setting key</param>
        /// <returns>Setting value</returns>
        private async Task<long> RetrieveLongSetting(string key)
        {
            SettingEntity setting = await Settings.FirstOrDefaultAsync(s => s.Id == key);
            if (setting == null)
                throw (new Exception(SettingMissingError + " (" + key + ")"));

            if (long.TryParse(setting.Value, out long value))
                return value;

            throw (new Exception(SettingInvalidError));
        }

        /// <summary>
        /// Retrieves the setting content for the key as a Guid
        /// Throws an exception if the setting is not in db
        /// Throws an exception if the setting has Guid format but cannot be parsed
        /// </summary>
        /// <param name="key">Setting key</param>
        /// <returns>Setting value</returns>
        private async Task<Guid> RetrieveGuidSetting(string key)
        {
            SettingEntity setting = await Settings.FirstOrDefaultAsync(s => s.Id == key);
            if (setting == null)
                throw (new Exception(SettingMissingError + " (" + key + ")"));

            if (Guid.TryParse(setting.Value, out Guid value))
                return value;

            throw (new Exception(SettingInvalidError));
        }

        /// <summary>
        /// Retrieves the setting content for the key as a Guid
        /// Returns null if the setting is not in db or cannot be parsed
        /// </summary>
        /// <param name="key">Setting key</param>
        /// <returns>Setting value</returns>
        private async Task<Guid?> RetrieveNullableGuidSetting(string key)
        {
            // Both a missing row and an unparsable value give null, so a caller cannot tell the
            // two apart.
            SettingEntity setting = await Settings.FirstOrDefaultAsync(s => s.Id == key);
            if (setting == null)
                return null;

            if (Guid.TryParse(setting.Value, out Guid value))
                return value;

            return null;
        }

        /// <summary>
        /// Retrieves the setting content for the key as a Version
        /// Throws an exception if the setting is not in db
        /// Throws an exception if the setting has Version format but cannot be parsed
        /// </summary>
        /// <param name="key">Setting key</param>
        /// <returns>Setting value</returns>
        private async Task<Version> RetrieveVersionSetting(string key)
        {
            SettingEntity setting = await Settings.FirstOrDefaultAsync(s => s.Id == key);
            if (setting == null)
                throw (new Exception(SettingMissingError + " (" + key + ")"));

            if (Version.TryParse(setting.Value, out Version value))
                return value;

            throw (new Exception(SettingInvalidError));
        }

        /// <summary>
        /// Retrieves the setting content for the key as a TimeSpan
        /// Throws an exception if the setting is not in db
        /// Throws an exception if the setting has TimeSpan format but cannot be parsed
        /// </summary>
        /// <param name="key">Setting key</param>
        /// <returns>Setting value</returns>
        private async Task<TimeSpan> RetrieveTimeSpanSetting(string key)
        {
            SettingEntity setting = await Settings.FirstOrDefaultAsync(s => s.Id == key);
            if (setting == null)
                throw (new Exception(SettingMissingError + " (" + key + ")"));

            // TimeSpan.TryParse accepts the "hh:mm:ss" form that TimeSpan.ToString writes in the
            // Save methods, so "02:30:00" round-trips to two and a half hours.
            if (TimeSpan.TryParse(setting.Value, out TimeSpan value))
                return value;

            throw (new Exception(SettingInvalidError));
        }

        /// <summary>
        /// Set last download id
        /// </summary>
        /// <param name="id">Id</param>
        /// <returns></returns>
        public async Task<Boolean> SaveLastDownloadId(Guid id)
        {
            return await SaveSetting(LastDownloadIdKey, id.ToString());
        }

        /// <summary>
        /// Retrieve delay between downloads
        /// </summary>
        /// <returns></returns>
        public async Task<int> RetrieveDelayBetweenDownloads()
        {
            // Throws when the row is missing, whereas RetrieveDorteTiaConfiguration skips the field
            // silently in that case.
            return await RetrieveIntSetting(DelayBetweenDownloadsKey);
        }

        /// <summary>
        /// Set the current version of the application
        /// </summary>
        /// <param name="version">Current version of the application</param>
        /// <returns>True if the operation succeeded</returns>
        public async Task<Boolean> SaveCurrentVersion(string version)
        {
            return await SaveSetting(CurrentVersionKey, version);
        }

        /// <summary>
        /// Set the instance of the appserver
        /// </summary>
        /// <param name="instance">Instance</param>
        /// <returns>True if the operation succeeded</returns>
        public async Task<Boolean> SaveInstance(string instance)
        {
            return await SaveSetting(InstanceKey, instance);
        }

        /// <summary>
        /// Set the database of the appserver
        /// </summary>
        /// <param name="database">database</param>
        /// <returns>True if the operation succeeded</returns>
        public async Task<Boolean> SaveDatabase(string database)
        {
            return await SaveSetting(DatabaseKey, database);
        }

        /// <summary>
        /// Defines if high security mode is activated
        /// </summary>
        /// <param name="isHighLevelSecurity">Mode status</param>
        public async Task<Boolean> SaveIsHighLevelSecurity(bool isHighLevelSecurity)
        {
            return await SaveSetting(IsHighLevelSecurityKey, isHighLevelSecurity.ToString());
        }

        /// <summary>
        /// Defines if we are using the server 
        /// </summary>
        /// <param name="isServer">Server status</param>
        public async Task<Boolean> SaveIsServer(bool isServer)
        {
            return await SaveSetting(IsServerKey, isServer.ToString());
        }

        /// <summary>
        /// Saves Local url to access the API
        /// </summary>
        /// <param name="url">Url</param>
        /// <returns>True if the operation succeeded</returns>
        public async Task<Boolean> SaveLocalApiUrl(string url)
        {
            return await SaveSetting(LocalApiUrlKey, url);
        }


        /// <summary>
        /// Saves delay between downloads
        /// </summary>
        /// <returns></returns>
        public async Task<Boolean> SaveDelayBetweenDownloads(int delay)
        {
            return await SaveSetting(DelayBetweenDownloadsKey, delay.ToString());
        }

        /// <summary>
        /// Indicates if connection is allowed or not
        /// </summary>
        /// <returns>True if the operation succeeded</returns>
        public async Task<Boolean> SaveIsConnectionAllowed(Boolean isConnectionAllowed)
        {
            return await SaveSetting(AllowConnectionKey, isConnectionAllowed.ToString());
        }

        /// <summary>
        /// Determines if connection to API is allowed or not
        /// </summary>
        /// <returns></returns>
        public async Task<Boolean> GetIsConnectionAllowed()
        {
            return await RetrieveBoolSetting(AllowConnectionKey);
        }

        /// <summary>
        /// Indicates if Sqlite is used or not
        /// </summary>
        /// <returns>True if the operation succeeded</returns>
        public async Task<Boolean> SaveIsSqLite(Boolean isSqliteKey)
        {
            return await SaveSetting(IsSqliteKey, isSqliteKey.ToString());
        }

        /// <summary>
        /// Saves Sqlite file path
        /// </summary>
        /// <returns>True if the operation succeeded</returns>
        public async Task<Boolean> SaveSqliteFilePath(String sqLiteFilePath)
        {
            return await SaveSetting(SqliteFilePathKey, sqLiteFilePath);
        }


        /// <summary>
        /// Saves the temp service enabling status
        /// </summary>
        /// <returns>True if the operation succeeded</returns>
        public async Task<Boolean> SaveIsTempActive(Boolean isTempActive)
        {
            return await SaveSetting(IsTempActiveKey, isTempActive.ToString());
        }

        /// <summary>
        /// Saves the url for the next level API
        /// </summary>
        /// <returns>True if the operation succeeded</returns>
        public async Task<Boolean> SaveNextLevelApiUrl(String nextLevelApi)
        {
            return await SaveSetting(NextLevelApiUrlKey, nextLevelApi);
        }

        /// <summary>
        /// Saves the Base ID
        /// </summary>
        /// <returns>True if the operation succeeded</returns>
        public async Task<Boolean> SaveBaseId(Guid baseId)
        {
            return await SaveSetting(BaseIdKey, baseId.ToString());
        }

        /// <summary>
        /// Saves the status of the ApiRestart
        /// </summary>
        public async Task<bool> SaveApiRestartStatus(ApiRestartStatus restartStatus)
        {
            // The enum is stored as its integer so RetrieveApiRestartStatus can parse it back with
            // int.TryParse.
            return await SaveSetting(ApiRestartStatusKey, ((int)restartStatus).ToString());
        }

        /// <summary>
        /// Saves the time when is desired the Mef restart if needed
        /// </summary>
        public async Task<bool> SaveMefDailyRestartTime(TimeSpan restartTime)
        {
            // TimeSpan.ToString writes the constant "c" form, for example "02:30:00", which
            // RetrieveTimeSpanSetting parses back.
            return await SaveSetting(MefDailyRestartTimeKey, restartTime.ToString());
        }

        /// <summary>
        /// Saves the delta time of the Mef push backup task
        /// </summary>
        public async Task<bool> SaveMefPushBackupTaskDeltaTime(TimeSpan time)
        {
            return await SaveSetting(MefPushBackupTaskDeltaTimeKey, time.ToString());
        }

        /// <summary>
        /// Saves the status of the MefRestart
        /// </summary>
        public async Task<bool> SaveMefRestartStatus(MefRestartStatus restartStatus)
        {
            return await SaveSetting(MefRestartStatusKey, ((int)restartStatus).ToString());
        }

        /// <summary>
        /// Indicates if Api Daily Restart is cancelled or not
        /// </summary>
        public async Task<Boolean> SaveIsApiDailyRestartCanceled(Boolean isCanceled)
        {
            return await SaveSetting(IsApiDailyRestartCanceledKey, isCanceled.ToString());
        }

        /// <summary>
        /// Indicates if Backup is blocked or not
        /// </summary>
        public async Task<Boolean> SaveIsBackupBlocked(Boolean isBackupBlocked)
        {
            return await SaveSetting(IsBackupBlockedKey, isBackupBlocked.ToString());
        }

        /// <summary>
        /// Indicates if StorageUpdate is blocked or not
        /// </summary>
        public async Task<Boolean> SaveIsStorageUpdateBlocked(Boolean isStorageUpdateBlocked)
        {
            return await SaveSetting(IsStorageUpdateBlockedKey, isStorageUpdateBlocked.ToString());
        }

        /// <summary>
        /// Saves attachment max size
        /// </summary>
        public async Task<Boolean> SaveAttachmentMaxSize(long? attachmentMaxSize)
        {
            // A null size is stored as a null value; RetrieveAttachmentMaxSize then fails to parse
            // it and returns null.
            return await SaveSetting(AttachmentMaxSizeKey, attachmentMaxSize?.ToString());
        }

        /// <summary>
        /// Indicate if cloud mode is active or not
        /// </summary>
        public async Task<Boolean> SaveIsCloudActive(Boolean isCloudActive)
        {
            return await SaveSetting(IsCloudActiveKey, isCloudActive.ToString());
        }

        /// <summary>
        /// Save ConfigName
        /// </summary>
        public async Task<Boolean> SaveConfigName(string configNameKey)
        {
            return await SaveSetting(ConfigNameKey, configNameKey);
        }

        /// <summary>
        /// Saves if scan log is active
        /// </summary>
        public async Task<Boolean> SaveIsScanLogActive(Boolean isScanLogActive)
        {
            return await SaveSetting(IsScanLogActive, isScanLogActive.ToString());
        }

        /// <summary>
        /// Last Init Temp Id treated
        /// </summary>
        public async Task<bool> SaveLastInitTempId(Guid lastInitTempId)
        {
            return await SaveSetting(LastInitTempIdKey, lastInitTempId.ToString());
        }

        /// <summary>
        /// Last uploaded Init Temp Id
        /// </summary>
        public async Task<bool> SaveLastUploadedInitTempId(Guid lastUploadedInitTempId)
        {
            // Written with Guid.ToString, which RetrieveNullableGuidSetting parses back;
            // Guid.Empty is stored like any other id.
            return await SaveSetting(LastUploadedInitTempIdKey, lastUploadedInitTempId.ToString());
        }

        /// <summary>
        /// Attachment sync init count
        /// </summary>
        public async Task<bool> SaveAttachmentSyncInitCount(int attachmentSyncInitCount)
        {
            return await SaveSetting(AttachmentSyncInitCountKey, attachmentSyncInitCount.ToString());
        }

        /// <summary>
        /// Init Temp row count
        /// </summary>
        public async Task<bool> SaveInitTempRowCount(int initTempRowCount)
        {
            return await SaveSetting(InitTempRowCountKey, initTempRowCount.ToString());
        }

        /// <summary>
        /// Stored as given; a null key is saved as a null value, which GetInstallationKey returns
        /// as null.
        /// </summary>
        public async Task<bool> SaveInstallKey(string installKey)
        {
            return await SaveSetting(InstallKeyKey, installKey);
        }

        /// <summary>
        /// Written with long.ToString so GetInstallationNumber can parse it back with
        /// long.TryParse.
        /// </summary>
        public async Task<bool> SaveInstallNumber(long installId)
        {
            return await SaveSetting(InstallNumberKey, installId.ToString());
        }

        /// <summary>
        /// Get if one step distri registration is on or off
        /// </summary>
        public async Task<bool> GetIsOneStepDistriRegistration()
        {
            return await RetrieveBoolSetting(IsOneStepDistriRegistrationKey);
        }

        /// <summary>
        /// Save IsOneStepDistriRegistration setting
        /// </summary>
        public async Task<bool> SaveIsOneStepDistriRegistration(bool value)
        {
            return await SaveSetting(IsOneStepDistriRegistrationKey, value.ToString());
        }

        /// <summary>
        /// Save IsInitTempBlocking setting
        /// </summary>
        public async Task<bool> SaveIsInitTempBlocking(bool value)
        {
            return await SaveSetting(IsInitTempBlockingKey, value.ToString());
        }

        /// <summary>
        /// Save InitTempNbModelToPushInOneTime setting
        /// </summary>
        public async Task<bool> SaveInitTempNbModelToPushInOneTime(int value)
        {
            return await SaveSetting(InitTempNbModelToPushInOneTimeKey, value.ToString());
        }

        /// <summary>
        /// Get if downloader is Deactivated or not
        /// </summary>
        public async Task<bool> GetIsDownloaderDeactivated()
        {
            return await RetrieveBoolSetting(IsDownloaderDeactivatedKey);
        }

        /// <summary>
        /// Set downloader Deactivation to desired value
        /// </summary>
        public async Task<bool> SaveIsDownloaderDeactivated(bool value)
        {
            return await SaveSetting(IsDownloaderDeactivatedKey, value.ToString());
        }

        /// <summary>
        /// Retrieve value of DeviceFingerPrint
        /// </summary>
        public async Task<string> GetDeviceFingerPrint()
        {
            // Throws when no fingerprint row exists.
            return await RetrieveStringSetting(DeviceFingerPrintKey);
        }

        /// <summary>
        /// Sets value of Device FingerPrint
        /// </summary>
        public async Task<bool> SaveDeviceFingerPrint(string fingerprint)
        {
            return await SaveSetting(DeviceFingerPrintKey, fingerprint);
        }

        /// <summary>
        /// Saves a list of settings
        /// </summary>
        /// <param name="settings">Settings</param>
        /// <returns>True if the operation succeeeded</returns>
        public async Task<bool> SaveSettings(List<SettingEntity> settings)
        {
            // All rows are staged first and written by a single SaveChangesAsync, so either every
            // setting in the list is saved or the save throws. A null list throws before anything
            // is staged; an empty list still calls SaveChangesAsync and returns true. Two entries
            // with the same Id end with the later value.
            foreach (SettingEntity setting in settings)
            {
                UpdateSetting(await GetOrAddSetting(setting.Id), setting.Value);
            }

            await SaveChangesAsync();
            return true;
        }

        /// <summary>
        /// Creates or updates a setting in db
        /// </summary>
        /// <param name="key">Setting key</param>
        /// <returns>True if the operation succeeded</returns>
        private async Task<bool> SaveSetting(string key, string value)
        {
            // The result is always true when no exception is thrown; a failed write surfaces as an
            // exception from SaveChangesAsync, not as false.
            UpdateSetting(await GetOrAddSetting(key), value);

            await SaveChangesAsync();
            return true;
        }

        /// <summary>
        /// deletes a list of setting in db
        /// </summary>
        /// <param name="keys">Setting keys</param>
        /// <returns>True if the operation succeeded</returns>
        public async Task<bool> DeleteSettings(List<string> keys)
        {
            // Keys with no row are skipped silently, and removals are written together in one
            // SaveChangesAsync call. The return is true even if no key matched.
            foreach (string key in keys)
            {
                SettingEntity setting = await Settings.FirstOrDefaultAsync(s => s.Id == key);
                if (setting != null)
                    Settings.Remove(setting);
            }

            await SaveChangesAsync();
            return true;
        }

        /// <summary>
        /// deletes a setting in db
        /// </summary>
        /// <param name="key">Setting key</param>
        /// <returns>True if the operation succeeded</returns>
        public async Task<bool> DeleteSetting(String key)
        {
            SettingEntity setting = await Settings.FirstOrDefaultAsync(s => s.Id == key);
            // Returns false when the key is absent, unlike DeleteSettings, which returns true in
            // that case.
            if (setting == null)
                return false;
            Settings.Remove(setting);
            await SaveChangesAsync();
            return true;
        }

        /// <summary>
        ///  Check if last init temp row exist
        /// </summary>
        /// <returns></returns>
        public async Task<bool> DoesLastInitTempIdKeyExist()
        {
            return await DoesKeyExist(LastInitTempIdKey);
        }

        /// <summary>
        ///  Check if init temp row count exist
        /// </summary>
        /// <returns></returns>
        public async Task<bool> DoesInitTempRowCountKeyExist()
        {
            return await DoesKeyExist(InitTempRowCountKey);
        }


        /// <summary>
        ///  Check if TempLegacyCipherKey exist
        /// </summary>
        /// <returns></returns>
        public async Task<bool> DoesTempLegacyCipherKeyExist()
        {
            return await DoesKeyExist(IsTempLegacyCipherKey);
        }

        /// <summary>
        /// Check if TempZeteticCipherKeyExist exist
        /// </summary>
        /// <returns></returns>
        public async Task<bool> DoesTempZeteticCipherKeyExist()
        {
            return await DoesKeyExist(IsTempZeteticCipherKey);
        }

        /// <summary>
        /// Retrieves TempLegacyCipher activation
        /// </summary>
        public async Task<bool> GetTempLegacyCipherActivation()
        {
            return await RetrieveBoolSetting(IsTempLegacyCipherKey);
        }

        /// <summary>
        /// Retrieves TempZeteticCipher activation
        /// </summary>
        public async Task<bool> GetTempZeteticCipherActivation()
        {
            return await RetrieveBoolSetting(IsTempZeteticCipherKey);
        }

        /// <summary>
        /// Save TempLegacyCipher activation
        /// </summary>
        public async Task<bool> SaveTempLegacyCipherActivation(bool isActive)
        {
            return await SaveSetting(IsTempLegacyCipherKey, isActive.ToString());
        }

        /// <summary>
        /// Save TempZeteticCipher activation
        /// </summary>
        public async Task<bool> SaveTempZeteticCipherActivation(bool isActive)
        {
            return await SaveSetting(IsTempZeteticCipherKey, isActive.ToString());
        }

        /// <summary>
        /// Retrieves the number of attachment file required to trigger a SlowSync
        /// </summary>
        public async Task<int> GetSlowSyncAttachmentFileCount()
        {
            // Throws when the row is missing or not an int.
            return await RetrieveIntSetting(SlowSyncAttachmentFileCountKey);
        }

        /// <summary>
        /// Retrieves ApiToken SigningKey
        /// </summary>
        public async Task<string> GetApiTokenSigningkey()
        {
            // Throws when no signing key row exists.
            return await RetrieveStringSetting(ApiTokenSigningkeyKey);
        }

        /// <summary>
        /// Saves ApiToken SigningKey
        /// </summary>
        public async Task<bool> SaveApiTokenSigningKey(string apiTokenSigningKey)
        {
            return await SaveSetting(ApiTokenSigningkeyKey,apiTokenSigningKey);
        }

        /// <summary>
        /// Retrieves ApiToken EncryptionKey
        /// </summary>
        public async Task<string> GetApiTokenDecryptionkey()
        {
            // The key read here is "ApiTokenEncryptionkey"; the same row is written by
            // SaveApiTokenDecryptionKey.
            return await RetrieveStringSetting(ApiTokenDecryptionkeyKey);
        }

        /// <summary>
        /// Saves ApiToken EncryptionKey
        /// </summary>
        public async Task<bool> SaveApiTokenDecryptionKey(string apiTokenDecryptionKey)
        {
            return await SaveSetting(ApiTokenDecryptionkeyKey, apiTokenDecryptionKey);
        }

        /// <summary>
        /// Determines if Mss log are active or not
        /// </summary>
        public async Task<bool> GetMssLogActiveStatus()
        {
            return await RetrieveBoolSetting(IsMssLogActiveKey);
        }

        /// <summary>
        /// Determines if activate or not Mss certificate check
        /// </summary>
        public async Task<bool> GetMssCertificateCheckStatus()
        {
            // This switch defaults to true when the row is absent, the opposite of
            // RetrieveBoolSetting, so the check stays on until a row explicitly turns it off.
            SettingEntity setting = await Settings.FirstOrDefaultAsync(s => s.Id == IsMssCertificateCheckActiveKey);
            if (setting == null)
                return true;

            if (bool.TryParse(setting.Value, out bool value))
                return value;

            throw (new Exception(SettingInvalidError + " : IsMssCertificateCheckActive"));
        }

        /// <summary>
        ///  Check if key exists
        /// </summary>
        /// <param name="key">Cle</param>
        /// <returns>True if key exist</returns>
        private async Task<bool> DoesKeyExist(string key)
        {
            // AnyAsync only tests for the row, so a row whose value is null or unparsable still
            // counts as existing.
            return await Settings.AnyAsync(s => s.Id == key);
        }

        /// <summary>
        /// Retrieves the setting from id, create the entry if absent
        /// </summary>
        /// <param name="key">Id</param>
        /// <returns>Setting</returns>
        private async Task<SettingEntity> GetOrAddSetting(string key)
        {
            // The new entity is only tracked by the context; nothing reaches the database until
            // SaveChangesAsync is called by the caller.
            SettingEntity setting = await Settings.FirstOrDefaultAsync(s => s.Id == key);
            if (setting == null)
            {
                setting = new SettingEntity();
                setting.Id = key;

                // Value is left unset on purpose, since every caller passes the entity straight to
                // UpdateSetting, which fills it before saving.
                await Settings.AddAsync(setting);
            }

            return setting;
        }

        /// <summary>
        /// Update setting value in db if exists
        /// </summary>
        /// <param name="setting">Option</param>
        /// <param name="value">Value</param>
        private void UpdateSetting(SettingEntity setting, string value)
        {
            // GetOrAddSetting never returns null, so this guard only matters for direct callers.
            if (setting == null)
                return;

            setting.Value = value;
        }
    }
}
