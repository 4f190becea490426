/*
 * Exposes the application's stored settings to callers as async methods. Each method asks
 * GetNewSettingRepository for a repository, awaits one repository call, wraps the result in a
 * ServiceMessage and disposes the repository before returning. The class keeps no state of its own
 * between calls; its only set-up is the optional path handed to OverrideTempDbPath in the
 * constructor, which runs before any method of the instance opens a repository. Every Save and
 * Delete method wraps any exception in the message. Getters are split: some wrap the exception the
 * same way, while many later ones swallow it and return a fixed fallback such as null, false, -1
 * or an empty string. AppendVersionInUrl is the one static member and opens no repository.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DorteTia.AppConfiguration.DataModel;
using DorteTia.AppConfiguration.DataRepository;
using DorteTia.AppConfiguration.DataRepository.Entities;

namespace DorteTia.AppConfiguration.Services
{
    // ReSharper disable once InconsistentNaming
    public class SettingService : CoreService
    {
        /// <summary>
        /// The path defaults to null and goes straight to the base class's OverrideTempDbPath.
        /// Because the call sits in the constructor, it happens before any method below can reach
        /// GetNewSettingRepository.
        /// </summary>
        public SettingService(string tempOverridedDbPath = null)
        {
            OverrideTempDbPath(tempOverridedDbPath);
        }

        #region IsServer
        /// <summary>
        /// Reads the base identifier through the repository's GetBaseId. RetrieveBaseId further
        /// down calls a separate repository entry point, RetrieveBaseId, so changing one of them
        /// does not change the other.
        /// </summary>
        public async Task<ServiceMessage<Guid>> GetBaseId()
        {
            // The try encloses the whole using block. A failure while obtaining the repository,
            // during the awaited read, or while disposing the repository on exit all end in the
            // catch below.
            try
            {
                // The repository is disposed as soon as the block exits, whether by return or by
                // exception, so it never outlives this single call.
                using (var db = GetNewSettingRepository())
                {
                    // Awaiting inside the using keeps the repository alive until the read has
                    // finished. Returning the task without await would leave the block at once and
                    // dispose the repository while the query could still be running.
                    var baseId = await db.GetBaseId();
                    return new ServiceMessage<Guid>(baseId);
                }
            }
            catch (Exception e)
            {
                // The exception is carried back inside the message rather than rethrown. A caller
                // learns of the failure from the message, because no exception from the try block
                // leaves this method.
                return new ServiceMessage<Guid>(e);
            }
        }

        /// <summary>
        /// Returns the repository's server flag. A failure arrives as the wrapped exception, not as
        /// false, so a failed read can be told apart from a stored false.
        /// </summary>
        public async Task<ServiceMessage<bool>> RetrieveIsServer()
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    // The repository call is awaited inside the constructor argument. It still
                    // completes before the using block disposes the repository, just as when a
                    // local variable is used.
                    return new ServiceMessage<bool>(await db.RetrieveIsServer());
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<bool>(e);
            }
        }

        /// <summary>
        /// Maintenance-permission flag taken from the repository. A failure is carried as the
        /// exception, never turned into a false value.
        /// </summary>
        public async Task<ServiceMessage<bool>> GetIsSqlServerMaintenanceAllowed()
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    // The value is read while the repository is still open and is wrapped only
                    // after the await completes.
                    var isSqlServerMaintenanceAllowed = await db.GetIsSqlServerMaintenanceAllowed();
                    return new ServiceMessage<bool>(isSqlServerMaintenanceAllowed);
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<bool>(e);
            }
        }

        /// <summary>
        /// Read side of the flag that SaveIsSqlServerMaintenanceForced writes just below. Each
        /// method opens its own repository, so the two calls share no object here.
        /// </summary>
        public async Task<ServiceMessage<bool>> GetIsSqlServerMaintenanceForced()
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    var isSqlServerMaintenanceForced = await db.GetIsSqlServerMaintenanceForced();
                    return new ServiceMessage<bool>(isSqlServerMaintenanceForced);
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<bool>(e);
            }
        }

        /// <summary>
        /// Stores the forced flag and wraps the bool that the repository's save returns. The local
        /// is named after the flag, but it holds that save result, not the flag's new value.
        /// </summary>
        public async Task<ServiceMessage<bool>> SaveIsSqlServerMaintenanceForced(bool value)
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    var isSqlServerMaintenanceForced = await db.SaveIsSqlServerMaintenanceForced(value);
                    return new ServiceMessage<bool>(isSqlServerMaintenanceForced);
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<bool>(e);
            }
        }
        /// <summary>
        /// Passes the repository's blocked flag through unchanged. An exception becomes the
        /// message's error rather than a default value.
        /// </summary>
        public async Task<ServiceMessage<bool>> GetIsNonCloudAllowedMedicalProfessionalConnectionBlocked()
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    var isBlocked = await db.GetIsNonCloudAllowedMedicalProfessionalConnectionBlocked();
                    return new ServiceMessage<bool>(isBlocked);
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<bool>(e);
            }
        }

        /// <summary>
        /// The count is int?, so the repository can report that no value is set. A null passes into
        /// the message untouched, and a caller has to handle it separately from zero.
        /// </summary>
        public async Task<ServiceMessage<int?>> GetInitTempNbModelToPushInOneTime()
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    var nbModelToPushInOneTime = await db.GetInitTempNbModelToPushInOneTime();
                    return new ServiceMessage<int?>(nbModelToPushInOneTime);
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<int?>(e);
            }
        }

        /// <summary>
        /// Writes the per-push model count that GetInitTempNbModelToPushInOneTime reads. The
        /// parameter is a plain int, so this method cannot store null even though the getter can
        /// return it.
        /// </summary>
        public async Task<ServiceMessage<bool>> SaveInitTempNbModelToPushInOneTime(int nbModelToPushInOneTime)
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    var isRegistered = await db.SaveInitTempNbModelToPushInOneTime(nbModelToPushInOneTime);
                    return new ServiceMessage<bool>(isRegistered);
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<bool>(e);
            }
        }

        /// <summary>
        /// Wraps the list of start URLs that the repository returns. This layer does not check
        /// whether the list is empty or null.
        /// </summary>
        public async Task<ServiceMessage<List<string>>> GetApiStartUrls()
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    var urls = await db.GetApiStartUrls();
                    return new ServiceMessage<List<string>>(urls);
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<List<string>>(e);
            }
        }

        /// <summary>
        /// Forwards addVersionIfNextLevel untouched. Whether a version ends up in the URL is
        /// decided inside the repository's GetDirectApiUrl, not here.
        /// </summary>
        public async Task<ServiceMessage<string>> GetDirectApiUrl(bool addVersionIfNextLevel)
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    var apiUrl = await db.GetDirectApiUrl(addVersionIfNextLevel);
                    return new ServiceMessage<string>(apiUrl);
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<string>(e);
            }
        }

        /// <summary>
        /// Passes addVersion straight to the repository's GetSynchroApiUrl. This layer adds nothing
        /// to the URL itself and only wraps the string or the exception.
        /// </summary>
        public async Task<ServiceMessage<string>> GetSynchroApiUrl(bool addVersion)
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    var apiUrl = await db.GetSynchroApiUrl(addVersion);
                    return new ServiceMessage<string>(apiUrl);
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<string>(e);
            }
        }

        /// <summary>
        /// Nullable limit read from the repository. No default replaces null here, so a caller that
        /// enforces a limit must choose its own fallback when none is stored.
        /// </summary>
        public async Task<ServiceMessage<int?>> RetrieveMaxAllowedNbChangesToSend()
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    var maxAllowedNbChangesToSend = await db.RetrieveMaxAllowedNbChangesToSend();
                    return new ServiceMessage<int?>(maxAllowedNbChangesToSend);
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<int?>(e);
            }
        }

        /// <summary>
        /// Audit-log entity history switch. Failures come back wrapped, so a failed read is not
        /// mistaken for the switch being off.
        /// </summary>
        public async Task<ServiceMessage<bool>> RetrieveIsAuditlogEntityHistoryDisabled()
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    var isAuditlogEntityHistoryDisabled = await db.RetrieveIsAuditlogEntityHistoryDisabled();
                    return new ServiceMessage<bool>(isAuditlogEntityHistoryDisabled);
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<bool>(e);
            }
        }

        /// <summary>
        /// Calls the repository's RetrieveMefDownloaderDLBatchSize. Despite the similar names, this
        /// is a separate call from RetrieveMefDownloaderDlSaveBatchSize just below.
        /// </summary>
        public async Task<ServiceMessage<int?>> RetrieveMefDownloaderDLBatchSize()
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    // A null batch size from the repository is passed on as is, and no default is
                    // substituted at this level.
                    return new ServiceMessage<int?>(await db.RetrieveMefDownloaderDLBatchSize());
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<int?>(e);
            }
        }

        /// <summary>
        /// Nullable result with no fallback applied. An exception is returned in the message
        /// instead of a null size.
        /// </summary>
        public async Task<ServiceMessage<int?>> RetrieveMefDownloaderDlSaveBatchSize()
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    return new ServiceMessage<int?>(await db.RetrieveMefDownloaderDlSaveBatchSize());
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<int?>(e);
            }
        }

        /// <summary>
        /// Guid of the last download as the repository reports it. SaveLastDownloadId further down
        /// writes through the repository's matching save method.
        /// </summary>
        public async Task<ServiceMessage<Guid>> RetrieveLastDownloadId()
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    var lastDownloadId = await db.RetrieveLastDownloadId();
                    return new ServiceMessage<Guid>(lastDownloadId);
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<Guid>(e);
            }
        }

        /// <summary>
        /// Existence check for the legacy cipher key. It is separate from the activation flag that
        /// GetTempLegacyCipherActivation reads, and each of the two opens its own repository.
        /// </summary>
        public async Task<ServiceMessage<bool>> DoesTempLegacyCipherKeyExist()
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    var legacyCipherKeyExist = await db.DoesTempLegacyCipherKeyExist();
                    return new ServiceMessage<bool>(legacyCipherKeyExist);
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<bool>(e);
            }
        }

        /// <summary>
        /// Activation flag for the legacy cipher. SaveTempLegacyCipherActivation is the writer of
        /// the same repository setting name family.
        /// </summary>
        public async Task<ServiceMessage<bool>> GetTempLegacyCipherActivation()
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    var legacyCipherKeyExist = await db.GetTempLegacyCipherActivation();
                    return new ServiceMessage<bool>(legacyCipherKeyExist);
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<bool>(e);
            }
        }

        /// <summary>
        /// The same kind of existence check as DoesTempLegacyCipherKeyExist, sent to the
        /// repository's Zetetic method instead. The local keeps the legacy-named variable but holds
        /// the Zetetic answer.
        /// </summary>
        public async Task<ServiceMessage<bool>> DoesTempZeteticCipherKeyExist()
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    var legacyCipherKeyExist = await db.DoesTempZeteticCipherKeyExist();
                    return new ServiceMessage<bool>(legacyCipherKeyExist);
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<bool>(e);
            }
        }

        /// <summary>
        /// Zetetic counterpart of GetTempLegacyCipherActivation, read through the repository's
        /// GetTempZeteticCipherActivation.
        /// </summary>
        public async Task<ServiceMessage<bool>> GetTempZeteticCipherActivation()
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    var legacyCipherKeyExist = await db.GetTempZeteticCipherActivation();
                    return new ServiceMessage<bool>(legacyCipherKeyExist);
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<bool>(e);
            }
        }
        /// <summary>
        /// Persists the legacy activation flag. The returned bool is the repository's save result,
        /// not the stored flag.
        /// </summary>
        public async Task<ServiceMessage<bool>> SaveTempLegacyCipherActivation(bool isActive)
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    var isSaved = await db.SaveTempLegacyCipherActivation(isActive);
                    return new ServiceMessage<bool>(isSaved);
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<bool>(e);
            }
        }

        /// <summary>
        /// Zetetic activation writer. Each save opens its own repository, so setting both cipher
        /// flags takes two calls with no shared transaction at this level.
        /// </summary>
        public async Task<ServiceMessage<bool>> SaveTempZeteticCipherActivation(bool isActive)
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    var isSaved = await db.SaveTempZeteticCipherActivation(isActive);
                    return new ServiceMessage<bool>(isSaved);
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<bool>(e);
            }
        }

        /// <summary>
        /// Records the last download Guid through the repository. Guid.Empty is not rejected here
        /// and reaches the repository like any other id.
        /// </summary>
        public async Task<ServiceMessage<bool>> SaveLastDownloadId(Guid id)
        {

            try
            {
                using (var db = GetNewSettingRepository())
                {
                    var isSaved = await db.SaveLastDownloadId(id);
                    return new ServiceMessage<bool>(isSaved);
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<bool>(e);
            }
        }

        /// <summary>
        /// Writes the flag that RetrieveIsTempActive reads through the repository. The bool
        /// returned is the save outcome.
        /// </summary>
        public async Task<ServiceMessage<bool>> SaveIsTempActive(bool isTempActive)
        {

            try
            {
                using (var db = GetNewSettingRepository())
                {
                    var isSaved = await db.SaveIsTempActive(isTempActive);
                    return new ServiceMessage<bool>(isSaved);
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<bool>(e);
            }
        }

        /// <summary>
        /// Stores lastInitTempId through the repository's SaveLastInitTempId. Nothing here checks
        /// for Guid.Empty before saving.
        /// </summary>
        public async Task<ServiceMessage<bool>> SaveLastInitTempId(Guid lastInitTempId)
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    var isSaved = await db.SaveLastInitTempId(lastInitTempId);
                    return new ServiceMessage<bool>(isSaved);
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<bool>(e);
            }
        }

        /// <summary>
        /// The id is a plain Guid here, although GetLastUploadedInitTempId returns Guid?. This
        /// method therefore cannot store a null uploaded id.
        /// </summary>
        public async Task<ServiceMessage<bool>> SaveLastUploadedInitTempId(Guid lastUploadedInitTempId)
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    var isSaved = await db.SaveLastUploadedInitTempId(lastUploadedInitTempId);
                    return new ServiceMessage<bool>(isSaved);
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<bool>(e);
            }
        }

        /// <summary>
        /// Writes the attachment sync count. Zero or negative values go to the repository
        /// unchecked.
        /// </summary>
        public async Task<ServiceMessage<bool>> SaveAttachmentSyncInitCount(int attachmentSyncInitCount)
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    var isSaved = await db.SaveAttachmentSyncInitCount(attachmentSyncInitCount);
                    return new ServiceMessage<bool>(isSaved);
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<bool>(e);
            }
        }

        /// <summary>
        /// No range check happens before the repository call, so any int, including a negative one,
        /// is passed on.
        /// </summary>
        public async Task<ServiceMessage<bool>> SaveInitTempRowCount(int initTempRowCount)
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    var isSaved = await db.SaveInitTempRowCount(initTempRowCount);
                    return new ServiceMessage<bool>(isSaved);
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<bool>(e);
            }
        }

        /// <summary>
        /// Saves the next-level API URL string exactly as given. A null or empty string is not
        /// validated in this layer.
        /// </summary>
        public async Task<ServiceMessage<bool>> SaveNextLevelApiUrl(string nextLevelApi)
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    var isSaved = await db.SaveNextLevelApiUrl(nextLevelApi);
                    return new ServiceMessage<bool>(isSaved);
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<bool>(e);
            }
        }

        /// <summary>
        /// Writes the base identifier. No validation of baseId happens in this layer, and
        /// Guid.Empty is sent like any other value.
        /// </summary>
        public async Task<ServiceMessage<bool>> SaveBaseId(Guid baseId)
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    var isSaved = await db.SaveBaseId(baseId);
                    return new ServiceMessage<bool>(isSaved);
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<bool>(e);
            }
        }

        /// <summary>
        /// Temp-active flag. A failure arrives as the wrapped exception rather than as false.
        /// </summary>
        public async Task<ServiceMessage<bool>> RetrieveIsTempActive()
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    return new ServiceMessage<bool>(await db.RetrieveIsTempActive());
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<bool>(e);
            }
        }

        /// <summary>
        /// Download logging switch read straight from the repository. Errors are wrapped in the
        /// message.
        /// </summary>
        public async Task<ServiceMessage<bool>> GetIsDownloadLoggingActive()
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    return new ServiceMessage<bool>(await db.GetIsDownloadLoggingActive());
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<bool>(e);
            }
        }

        /// <summary>
        /// Synchro activity flag. SaveIsSynchroActive just below writes through the repository's
        /// matching method.
        /// </summary>
        public async Task<ServiceMessage<bool>> GetIsSynchroActive()
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    return new ServiceMessage<bool>(await db.GetIsSynchroActive());
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<bool>(e);
            }
        }

        /// <summary>
        /// Returns the repository's save result for the synchro flag. The flag itself is not echoed
        /// back.
        /// </summary>
        public async Task<ServiceMessage<bool>> SaveIsSynchroActive(bool isActive)
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    var isSaved = await db.SaveIsSynchroActive(isActive);
                    return new ServiceMessage<bool>(isSaved);
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<bool>(e);
            }
        }

        /// <summary>
        /// The service name differs from the repository call: this Retrieve method forwards to the
        /// repository's GetLastInitTempId.
        /// </summary>
        public async Task<ServiceMessage<Guid>> RetrieveLastInitTempId()
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    var lastInitTempId = await db.GetLastInitTempId();
                    return new ServiceMessage<Guid>(lastInitTempId);
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<Guid>(e);
            }
        }

        /// <summary>
        /// Guid? lets the repository report that no uploaded id is stored. The null is kept and is
        /// not replaced with Guid.Empty.
        /// </summary>
        public async Task<ServiceMessage<Guid?>> GetLastUploadedInitTempId()
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    var lastInitTempId = await db.GetLastUploadedInitTempId();
                    return new ServiceMessage<Guid?>(lastInitTempId);
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<Guid?>(e);
            }
        }

        /// <summary>
        /// Forwards to the repository's GetAttachmentSyncInitCount. The result is a plain int, so
        /// the repository alone decides what an unset count becomes.
        /// </summary>
        public async Task<ServiceMessage<int>> RetrieveAttachmentSyncInitCount()
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    var attachmentSyncInitCount = await db.GetAttachmentSyncInitCount();
                    return new ServiceMessage<int>(attachmentSyncInitCount);
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<int>(e);
            }
        }

        /// <summary>
        /// Forwards to the repository's GetInitTempRowCount. Because the result is a non-nullable
        /// int, it cannot signal absence; DoesInitTempRowCountExist is the separate call for that
        /// question.
        /// </summary>
        public async Task<ServiceMessage<int>> RetrieveInitTempRowCount()
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    var initTempRowCount = await db.GetInitTempRowCount();
                    return new ServiceMessage<int>(initTempRowCount);
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<int>(e);
            }
        }

        /// <summary>
        /// Maps to the repository's DoesLastInitTempIdKeyExist; the service name drops the word
        /// Key.
        /// </summary>
        public async Task<ServiceMessage<bool>> DoesLastInitTempIdExist()
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    return new ServiceMessage<bool>(await db.DoesLastInitTempIdKeyExist());
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<bool>(e);
            }
        }

        /// <summary>
        /// Maps to the repository's DoesInitTempRowCountKeyExist and wraps its bool answer or the
        /// exception.
        /// </summary>
        public async Task<ServiceMessage<bool>> DoesInitTempRowCountExist()
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    return new ServiceMessage<bool>(await db.DoesInitTempRowCountKeyExist());
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<bool>(e);
            }
        }

        /// <summary>
        /// Calls the repository's RetrieveBaseId, which is a separate repository entry point from
        /// the GetBaseId used at the top of the class.
        /// </summary>
        public async Task<ServiceMessage<Guid>> RetrieveBaseId()
        {

            try
            {
                using (var db = GetNewSettingRepository())
                {
                    return new ServiceMessage<Guid>(await db.RetrieveBaseId());
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<Guid>(e);
            }
        }

        /// <summary>
        /// Guid? so the repository can report that no specific user is set. The null flows through
        /// to the caller unchanged.
        /// </summary>
        public async Task<ServiceMessage<Guid?>> GetAllowOnlySpecificUserConnection()
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    var userId = await db.GetAllowOnlySpecificUserConnection();
                    return new ServiceMessage<Guid?>(userId);
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<Guid?>(e);
            }
        }

        /// <summary>
        /// Sets the specific user id. The parameter cannot be null, so clearing the value goes
        /// through DeleteAllowOnlySpecificUserConnection instead.
        /// </summary>
        public async Task<ServiceMessage<bool>> SaveAllowOnlySpecificUserConnection(Guid specificUserId)
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    return new ServiceMessage<bool>(await db.SaveAllowOnlySpecificUserConnection(specificUserId));
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<bool>(e);
            }
        }

        /// <summary>
        /// Removes the stored specific-user value and wraps the bool result of the repository's
        /// delete.
        /// </summary>
        public async Task<ServiceMessage<bool>> DeleteAllowOnlySpecificUserConnection()
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    var areDeleted = await db.DeleteAllowOnlySpecificUserConnection();
                    return new ServiceMessage<bool>(areDeleted);
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<bool>(e);
            }
        }

        /// <summary>
        /// CPS blocking flag from the repository. A failure is wrapped, not mapped to false.
        /// </summary>
        public async Task<ServiceMessage<bool>> RetrieveCpsConnectionIsBlocked()
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    var blocked = await db.RetrieveCpsConnectionIsBlocked();
                    return new ServiceMessage<bool>(blocked);
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<bool>(e);
            }
        }

        /// <summary>
        /// Flag read from the repository's RetrieveAllowProSanteConnectConnection. Errors travel in
        /// the message.
        /// </summary>
        public async Task<ServiceMessage<bool>> RetrieveAllowProSanteConnectConnection()
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    var allowed = await db.RetrieveAllowProSanteConnectConnection();
                    return new ServiceMessage<bool>(allowed);
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<bool>(e);
            }
        }

        /// <summary>
        /// Returns every setting entity the repository lists. Nothing is filtered or sorted at this
        /// level.
        /// </summary>
        public async Task<ServiceMessage<List<SettingEntity>>> RetrieveAllSettings()
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    var parameters = await db.RetrieveAllSettings();
                    return new ServiceMessage<List<SettingEntity>>(parameters);
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<List<SettingEntity>>(e);
            }
        }

        /// <summary>
        /// Loads the aggregated DorteTiaConfiguration model in one repository call.
        /// SaveConfiguration writes the same type back.
        /// </summary>
        public async Task<ServiceMessage<DorteTiaConfiguration>> RetrieveDorteTiaConfiguration()
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    var model = await db.RetrieveDorteTiaConfiguration();
                    return new ServiceMessage<DorteTiaConfiguration>(model);
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<DorteTiaConfiguration>(e);
            }
        }

        /// <summary>
        /// Writes the whole configuration object in one repository call. A null config is not
        /// checked in this layer.
        /// </summary>
        public async Task<ServiceMessage<bool>> SaveConfiguration(DorteTiaConfiguration config)
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    var isSaved = await db.SaveConfiguration(config);
                    return new ServiceMessage<bool>(isSaved);
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<bool>(e);
            }
        }

        /// <summary>
        /// Convenience for a single setting: key and value become the Id and Value of one
        /// SettingEntity in a one-element list, which then takes the same repository SaveSettings
        /// path as SaveSetings. For example, ("A", "1") saves a list holding one entity with Id "A"
        /// and Value "1".
        /// </summary>
        public async Task<ServiceMessage<bool>> SaveSeting(string key, string value)
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    var isSaved = await db.SaveSettings(new List<SettingEntity> { new SettingEntity { Id = key, Value = value } });
                    return new ServiceMessage<bool>(isSaved);
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<bool>(e);
            }
        }

        /// <summary>
        /// Saves any number of entities in a single repository call. An empty or null list is
        /// handed to the repository unchecked.
        /// </summary>
        public async Task<ServiceMessage<bool>> SaveSetings(List<SettingEntity> settings)
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    var isSaved = await db.SaveSettings(settings);
                    return new ServiceMessage<bool>(isSaved);
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<bool>(e);
            }
        }

        /// <summary>
        /// Deletes by a list of keys in one call. Duplicate or unknown keys are left for the
        /// repository to handle.
        /// </summary>
        public async Task<ServiceMessage<bool>> DeleteSettings(List<string> keys)
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    var areDeleted = await db.DeleteSettings(keys);
                    return new ServiceMessage<bool>(areDeleted);
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<bool>(e);
            }
        }

        /// <summary>
        /// Instance name string as stored. SaveInstance further down writes it through the
        /// repository.
        /// </summary>
        public async Task<ServiceMessage<string>> RetrieveInstance()
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    return new ServiceMessage<string>(await db.RetrieveInstance());
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<string>(e);
            }
        }

        /// <summary>
        /// Database name as the repository returns it. SaveDatabase is the matching writer.
        /// </summary>
        public async Task<ServiceMessage<string>> RetrieveDatabase()
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    return new ServiceMessage<string>(await db.RetrieveDatabase());
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<string>(e);
            }
        }

        /// <summary>
        /// Name of the audit-log database, read through its own repository call. Errors are
        /// wrapped.
        /// </summary>
        public async Task<ServiceMessage<string>> RetrieveAuditlogDatabase()
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    return new ServiceMessage<string>(await db.RetrieveAuditlogDatabase());
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<string>(e);
            }
        }

        /// <summary>
        /// Audit-log login string exactly as the repository returns it. A failure is wrapped as the
        /// exception.
        /// </summary>
        public async Task<ServiceMessage<string>> GetAuditlogLogin()
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    return new ServiceMessage<string>(await db.GetAuditlogLogin());
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<string>(e);
            }
        }

        /// <summary>
        /// Returns the value exactly as the repository yields it; this layer adds no processing of
        /// its own.
        /// </summary>
        public async Task<ServiceMessage<string>> GetAuditlogPassword()
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    return new ServiceMessage<string>(await db.GetAuditlogPassword());
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<string>(e);
            }
        }

        /// <summary>
        /// High-level security flag. A failure is wrapped, so it is not read as false.
        /// </summary>
        public async Task<ServiceMessage<bool>> RetrieveIsHighLevelSecurity()
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    return new ServiceMessage<bool>(await db.RetrieveIsHighLevelSecurity());
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<bool>(e);
            }
        }

        /// <summary>
        /// Current version string from the repository. SaveCurrentVersion writes through the
        /// matching method.
        /// </summary>
        public async Task<ServiceMessage<string>> RetrieveCurrentVersion()
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    return new ServiceMessage<string>(await db.RetrieveCurrentVersion());
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<string>(e);
            }
        }

        /// <summary>
        /// Sqlite flag from the repository. SaveIsSqLite is the writer.
        /// </summary>
        public async Task<ServiceMessage<bool>> RetrieveIsSqlite()
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    return new ServiceMessage<bool>(await db.RetrieveIsSqlite());
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<bool>(e);
            }
        }

        /// <summary>
        /// Path string passed through untouched. An unset path arrives as whatever the repository
        /// returns.
        /// </summary>
        public async Task<ServiceMessage<string>> RetrieveSqliteFilePath()
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    return new ServiceMessage<string>(await db.RetrieveSqliteFilePath());
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<string>(e);
            }
        }

        /// <summary>
        /// API URL as stored by the repository. No version is appended here; AppendVersionInUrl is
        /// the separate static helper for that.
        /// </summary>
        public async Task<ServiceMessage<string>> RetrieveDorteTiaApiUrl()
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    return new ServiceMessage<string>(await db.RetrieveDorteTiaApiUrl());
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<string>(e);
            }
        }

        /// <summary>
        /// ApiRestartStatus value from the repository. SaveApiRestartStatus further down is its
        /// writer.
        /// </summary>
        public async Task<ServiceMessage<ApiRestartStatus>> RetrieveApiRestartStatus()
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    return new ServiceMessage<ApiRestartStatus>(await db.RetrieveApiRestartStatus());
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<ApiRestartStatus>(e);
            }
        }

        /// <summary>
        /// Returns a non-nullable TimeSpan, whereas GetApiDailyRestartTime returns TimeSpan?. The
        /// repository decides what an unset MEF restart time becomes.
        /// </summary>
        public async Task<ServiceMessage<TimeSpan>> GetMefDailyRestartTime()
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    return new ServiceMessage<TimeSpan>(await db.GetMefDailyRestartTime());
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<TimeSpan>(e);
            }
        }

        /// <summary>
        /// Delta time for the MEF push backup task. SaveMefPushBackupTaskDeltaTime writes it
        /// through the repository.
        /// </summary>
        public async Task<ServiceMessage<TimeSpan>> GetMefPushBackupTaskDeltaTime()
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    return new ServiceMessage<TimeSpan>(await db.GetMefPushBackupTaskDeltaTime());
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<TimeSpan>(e);
            }
        }

        /// <summary>
        /// MefRestartStatus from the repository. Errors are wrapped like the getters above.
        /// </summary>
        public async Task<ServiceMessage<MefRestartStatus>> RetrieveMefRestartStatus()
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    return new ServiceMessage<MefRestartStatus>(await db.RetrieveMefRestartStatus());
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<MefRestartStatus>(e);
            }
        }

        /// <summary>
        /// Flag read through the repository's RetrieveStopDevExpressRichEditControlThemeLoading. It
        /// is the last getter in this run that wraps its exception.
        /// </summary>
        public async Task<ServiceMessage<bool>> RetrieveStopDevExpressRichEditControlThemeLoading()
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    return new ServiceMessage<bool>(await db.RetrieveStopDevExpressRichEditControlThemeLoading());
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<bool>(e);
            }
        }

        /// <summary>
        /// From here many getters stop wrapping the exception. A failure yields a message holding a
        /// null Version, which has the same value a repository returning null would give.
        /// </summary>
        public async Task<ServiceMessage<Version>> RetrieveMinAllowedVersion()
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    return new ServiceMessage<Version>(await db.RetrieveMinAllowedVersion());
                }
            }
            catch (Exception)
            {
                // The cast selects the value overload; without it, a bare null would fit both the
                // value constructor and the Exception constructor.
                return new ServiceMessage<Version>((Version)null);
            }
        }

        /// <summary>
        /// Lower temp version bound. On any failure the result is a null Version, with the
        /// exception discarded.
        /// </summary>
        public async Task<ServiceMessage<Version>> GetMinAllowedTempVersion()
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    return new ServiceMessage<Version>(await db.GetMinAllowedTempVersion());
                }
            }
            catch (Exception)
            {
                return new ServiceMessage<Version>((Version)null);
            }
        }

        /// <summary>
        /// Upper temp version bound, following the same null-on-failure rule as
        /// GetMinAllowedTempVersion.
        /// </summary>
        public async Task<ServiceMessage<Version>> GetMaxAllowedTempVersion()
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    return new ServiceMessage<Version>(await db.GetMaxAllowedTempVersion());
                }
            }
            catch (Exception)
            {
                return new ServiceMessage<Version>((Version)null);
            }
        }

        /// <summary>
        /// The fallback on failure is false, so an error reads the same as the setting being off.
        /// </summary>
        public async Task<ServiceMessage<bool>> GetDoNotAutoExecuteUpdateScripts()
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    return new ServiceMessage<bool>(await db.GetDoNotAutoExecuteUpdateScripts());
                }
            }
            catch (Exception)
            {
                // The exception is discarded here, and false is wrapped as an ordinary value.
                return new ServiceMessage<bool>(false);
            }
        }

        /// <summary>
        /// Root folder for master storage. Any failure gives a null string.
        /// </summary>
        public async Task<ServiceMessage<string>> RetrieveMasterStorageRootFolder()
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    return new ServiceMessage<string>(await db.RetrieveMasterStorageRootFolder());
                }
            }
            catch (Exception)
            {
                return new ServiceMessage<string>((string)null);
            }
        }

        /// <summary>
        /// Impersonation flag for master storage. A failed read reports false.
        /// </summary>
        public async Task<ServiceMessage<bool>> GetMasterStorageUseImpersonation()
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    return new ServiceMessage<bool>(await db.GetMasterStorageUseImpersonation());
                }
            }
            catch (Exception)
            {
                return new ServiceMessage<bool>(false);
            }
        }

        /// <summary>
        /// Master storage domain, or null if the read throws.
        /// </summary>
        public async Task<ServiceMessage<string>> GetMasterStorageDomain()
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    return new ServiceMessage<string>(await db.GetMasterStorageDomain());
                }
            }
            catch (Exception)
            {
                return new ServiceMessage<string>((string)null);
            }
        }

        /// <summary>
        /// Master storage login, or null on any failure.
        /// </summary>
        public async Task<ServiceMessage<string>> GetMasterStorageLogin()
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    return new ServiceMessage<string>(await db.GetMasterStorageLogin());
                }
            }
            catch (Exception)
            {
                return new ServiceMessage<string>((string)null);
            }
        }

        /// <summary>
        /// Master storage password as the repository returns it, or null on any failure.
        /// </summary>
        public async Task<ServiceMessage<string>> GetMasterStoragePassword()
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    return new ServiceMessage<string>(await db.GetMasterStoragePassword());
                }
            }
            catch (Exception)
            {
                return new ServiceMessage<string>((string)null);
            }
        }

        /// <summary>
        /// Master API URL. A failure gives null rather than a wrapped exception.
        /// </summary>
        public async Task<ServiceMessage<string>> RetrieveMasterApiUrl()
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    return new ServiceMessage<string>(await db.RetrieveMasterApiUrl());
                }
            }
            catch (Exception)
            {
                return new ServiceMessage<string>((string)null);
            }
        }

        /// <summary>
        /// Suffix string from the repository, or null when the read throws.
        /// </summary>
        public async Task<ServiceMessage<string>> GetCloudManagerApiUrlSuffix()
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    return new ServiceMessage<string>(await db.GetCloudManagerApiUrlSuffix());
                }
            }
            catch (Exception)
            {
                return new ServiceMessage<string>((string)null);
            }
        }

        /// <summary>
        /// A failure reports false, so an error leaves backups looking unblocked to the caller.
        /// </summary>
        public async Task<ServiceMessage<bool>> RetrieveIsBackupBlocked()
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    return new ServiceMessage<bool>(await db.RetrieveIsBackupBlocked());
                }
            }
            catch (Exception)
            {
                return new ServiceMessage<bool>(false);
            }
        }

        /// <summary>
        /// Same false-on-failure rule as RetrieveIsBackupBlocked.
        /// </summary>
        public async Task<ServiceMessage<bool>> RetrieveIsStorageUpdateBlocked()
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    return new ServiceMessage<bool>(await db.RetrieveIsStorageUpdateBlocked());
                }
            }
            catch (Exception)
            {
                return new ServiceMessage<bool>(false);
            }
        }

        /// <summary>
        /// long? result. Both an unset size and a failed read come back as null.
        /// </summary>
        public async Task<ServiceMessage<long?>> RetrieveAttachmentMaxSize()
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    return new ServiceMessage<long?>(await db.RetrieveAttachmentMaxSize());
                }
            }
            catch (Exception)
            {
                // The cast picks the value overload for the same reason as the Version fallbacks
                // above.
                return new ServiceMessage<long?>((long?)null);
            }
        }

        /// <summary>
        /// Cloud flag. Any failure reports false.
        /// </summary>
        public async Task<ServiceMessage<bool>> RetrieveIsCloudActive()
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    return new ServiceMessage<bool>(await db.RetrieveIsCloudActive());
                }
            }
            catch (Exception)
            {
                return new ServiceMessage<bool>(false);
            }
        }

        /// <summary>
        /// Scan-log flag, false on failure.
        /// </summary>
        public async Task<ServiceMessage<bool>> RetrieveIsScanLogActive()
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    return new ServiceMessage<bool>(await db.RetrieveIsScanLogActive());
                }
            }
            catch (Exception)
            {
                return new ServiceMessage<bool>(false);
            }
        }

        /// <summary>
        /// Configuration name, or null if the read throws.
        /// </summary>
        public async Task<ServiceMessage<string>> RetrieveConfigName()
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    return new ServiceMessage<string>(await db.RetrieveConfigName());
                }
            }
            catch (Exception)
            {
                return new ServiceMessage<string>((string)null);
            }
        }

        /// <summary>
        /// Database login as stored, or null on any failure.
        /// </summary>
        public async Task<ServiceMessage<string>> GetDatabaseLogin()
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    return new ServiceMessage<string>(await db.GetDatabaseLogin());
                }
            }
            catch (Exception)
            {
                return new ServiceMessage<string>((string)null);
            }
        }

        /// <summary>
        /// Database password as the repository returns it, or null when the read throws.
        /// </summary>
        public async Task<ServiceMessage<string>> GetDatabasePassword()
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    return new ServiceMessage<string>(await db.GetDatabasePassword());
                }
            }
            catch (Exception)
            {
                return new ServiceMessage<string>((string)null);
            }
        }

        /// <summary>
        /// Audit-log activity flag. Failures report false, so audit logging looks inactive after an
        /// error.
        /// </summary>
        public async Task<ServiceMessage<bool>> GetIsAuditlogActive()
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    return new ServiceMessage<bool>(await db.GetIsAuditlogActive());
                }
            }
            catch (Exception)
            {
                return new ServiceMessage<bool>(false);
            }
        }

        /// <summary>
        /// TimeSpan? result. A missing time and a failed read both arrive as null.
        /// </summary>
        public async Task<ServiceMessage<TimeSpan?>> GetApiDailyRestartTime()
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    return new ServiceMessage<TimeSpan?>(await db.GetApiDailyRestartTime());
                }
            }
            catch (Exception)
            {
                return new ServiceMessage<TimeSpan?>((TimeSpan?)null);
            }
        }

        /// <summary>
        /// False on failure, so an error looks the same as the restart not being canceled.
        /// </summary>
        public async Task<ServiceMessage<bool>> GetIsApiDailyRestartCanceled()
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    return new ServiceMessage<bool>(await db.GetIsApiDailyRestartCanceled());
                }
            }
            catch (Exception)
            {
                return new ServiceMessage<bool>(false);
            }
        }

        /// <summary>
        /// Downloader error-notifying switch, false when the read throws.
        /// </summary>
        public async Task<ServiceMessage<bool>> GetIsDownloaderErrorNotifyingDisabled()
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    return new ServiceMessage<bool>(await db.GetIsDownloaderErrorNotifyingDisabled());
                }
            }
            catch (Exception)
            {
                return new ServiceMessage<bool>(false);
            }
        }

        /// <summary>
        /// Unlike its string siblings, a failure here yields string.Empty rather than null. A
        /// caller that checks only for null will not detect a failed read.
        /// </summary>
        public async Task<ServiceMessage<string>> GetDorteTiaVersionZipFolderPath()
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    return new ServiceMessage<string>(await db.GetDorteTiaVersionZipFolderPath());
                }
            }
            catch (Exception)
            {
                return new ServiceMessage<string>(string.Empty);
            }
        }

        /// <summary>
        /// Writers start here. Each of them wraps its exception, so a failed save is never reported
        /// as a plain false.
        /// </summary>
        public async Task<ServiceMessage<bool>> SaveApiRestartStatus(ApiRestartStatus status)
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    return new ServiceMessage<bool>(await db.SaveApiRestartStatus(status));
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<bool>(e);
            }
        }

        /// <summary>
        /// Stores the MEF restart time read back by GetMefDailyRestartTime through the repository.
        /// </summary>
        public async Task<ServiceMessage<bool>> SaveMefDailyRestartTime(TimeSpan restartTime)
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    return new ServiceMessage<bool>(await db.SaveMefDailyRestartTime(restartTime));
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<bool>(e);
            }
        }

        /// <summary>
        /// Writes the delta that GetMefPushBackupTaskDeltaTime reads. No range check is applied to
        /// deltaTime.
        /// </summary>
        public async Task<ServiceMessage<bool>> SaveMefPushBackupTaskDeltaTime(TimeSpan deltaTime)
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    return new ServiceMessage<bool>(await db.SaveMefPushBackupTaskDeltaTime(deltaTime));
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<bool>(e);
            }
        }

        /// <summary>
        /// Stores the cancel flag for the API daily restart; GetIsApiDailyRestartCanceled reads it
        /// with a false fallback.
        /// </summary>
        public async Task<ServiceMessage<bool>> SaveIsApiDailyRestartCanceled(bool isCanceled)
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    return new ServiceMessage<bool>(await db.SaveIsApiDailyRestartCanceled(isCanceled));
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<bool>(e);
            }
        }

        /// <summary>
        /// Stores the MEF restart status value as given.
        /// </summary>
        public async Task<ServiceMessage<bool>> SaveMefRestartStatus(MefRestartStatus status)
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    return new ServiceMessage<bool>(await db.SaveMefRestartStatus(status));
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<bool>(e);
            }
        }

        /// <summary>
        /// Version string saved as given. A null or badly formed value is not checked here.
        /// </summary>
        public async Task<ServiceMessage<bool>> SaveCurrentVersion(string version)
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    return new ServiceMessage<bool>(await db.SaveCurrentVersion(version));
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<bool>(e);
            }
        }

        /// <summary>
        /// Instance name writer paired with RetrieveInstance.
        /// </summary>
        public async Task<ServiceMessage<bool>> SaveInstance(string instance)
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    return new ServiceMessage<bool>(await db.SaveInstance(instance));
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<bool>(e);
            }
        }

        /// <summary>
        /// Database name writer paired with RetrieveDatabase.
        /// </summary>
        public async Task<ServiceMessage<bool>> SaveDatabase(string database)
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    return new ServiceMessage<bool>(await db.SaveDatabase(database));
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<bool>(e);
            }
        }

        /// <summary>
        /// Writes the high-level security flag. The result is the repository's save outcome.
        /// </summary>
        public async Task<ServiceMessage<bool>> SaveIsHighLevelSecurity(bool isHighLevelSecurity)
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    return new ServiceMessage<bool>(await db.SaveIsHighLevelSecurity(isHighLevelSecurity));
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<bool>(e);
            }
        }

        /// <summary>
        /// Server flag writer read back by RetrieveIsServer.
        /// </summary>
        public async Task<ServiceMessage<bool>> SaveIsServer(bool isServer)
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    return new ServiceMessage<bool>(await db.SaveIsServer(isServer));
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<bool>(e);
            }
        }

        /// <summary>
        /// Saves the local API URL string unvalidated.
        /// </summary>
        public async Task<ServiceMessage<bool>> SaveLocalApiUrl(string url)
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    return new ServiceMessage<bool>(await db.SaveLocalApiUrl(url));
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<bool>(e);
            }
        }

        /// <summary>
        /// Unlike most getters in this part of the class, this one wraps the exception, so a failed
        /// read is not reported as false.
        /// </summary>
        public async Task<ServiceMessage<bool>> GetIsConnectionAllowed()
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    return new ServiceMessage<bool>(await db.GetIsConnectionAllowed());
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<bool>(e);
            }
        }

        /// <summary>
        /// Writes the connection-allowed flag that GetIsConnectionAllowed reads.
        /// </summary>
        public async Task<ServiceMessage<bool>> SaveIsConnectionAllowed(bool isConnectionAllowed)
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    return new ServiceMessage<bool>(await db.SaveIsConnectionAllowed(isConnectionAllowed));
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<bool>(e);
            }
        }

        /// <summary>
        /// Sqlite flag writer. The repository method uses the same SqLite spelling.
        /// </summary>
        public async Task<ServiceMessage<bool>> SaveIsSqLite(bool isSqlite)
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    return new ServiceMessage<bool>(await db.SaveIsSqLite(isSqlite));
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<bool>(e);
            }
        }

        /// <summary>
        /// Sqlite file path saved exactly as passed.
        /// </summary>
        public async Task<ServiceMessage<bool>> SaveSqliteFilePath(string sqliteFilePath)
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    return new ServiceMessage<bool>(await db.SaveSqliteFilePath(sqliteFilePath));
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<bool>(e);
            }
        }

        /// <summary>
        /// Backup-blocked flag writer paired with RetrieveIsBackupBlocked.
        /// </summary>
        public async Task<ServiceMessage<bool>> SaveIsBackupBlocked(bool isBackupBlocked)
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    return new ServiceMessage<bool>(await db.SaveIsBackupBlocked(isBackupBlocked));
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<bool>(e);
            }
        }

        /// <summary>
        /// Storage-update-blocked flag writer paired with RetrieveIsStorageUpdateBlocked.
        /// </summary>
        public async Task<ServiceMessage<bool>> SaveIsStorageUpdateBlocked(bool isStorageUpdateBlocked)
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    return new ServiceMessage<bool>(await db.SaveIsStorageUpdateBlocked(isStorageUpdateBlocked));
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<bool>(e);
            }
        }

        /// <summary>
        /// Accepts long?, so null can be passed to the repository's SaveAttachmentMaxSize, matching
        /// the long? that RetrieveAttachmentMaxSize returns.
        /// </summary>
        public async Task<ServiceMessage<bool>> SaveattachmentMaxSize(long? attachmentMaxSize)
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    return new ServiceMessage<bool>(await db.SaveAttachmentMaxSize(attachmentMaxSize));
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<bool>(e);
            }
        }

        /// <summary>
        /// Cloud flag writer. Note that its getter, RetrieveIsCloudActive, reports false on
        /// failure.
        /// </summary>
        public async Task<ServiceMessage<bool>> SaveIsCloudActive(bool isCloudActive)
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    return new ServiceMessage<bool>(await db.SaveIsCloudActive(isCloudActive));
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<bool>(e);
            }
        }

        /// <summary>
        /// Scan-log flag writer paired with RetrieveIsScanLogActive.
        /// </summary>
        public async Task<ServiceMessage<bool>> SaveIsScanLogActive(bool isScanLogActive)
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    return new ServiceMessage<bool>(await db.SaveIsScanLogActive(isScanLogActive));
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<bool>(e);
            }
        }

        /// <summary>
        /// Install key string saved exactly as given.
        /// </summary>
        public async Task<ServiceMessage<bool>> SaveInstallKey(string installKey)
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    return new ServiceMessage<bool>(await db.SaveInstallKey(installKey));
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<bool>(e);
            }
        }

        /// <summary>
        /// The long installId goes to the repository's SaveInstallNumber. The matching getter,
        /// GetInstallationNumber, returns long?.
        /// </summary>
        public async Task<ServiceMessage<bool>> SaveInstallNumber(long installId)
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    return new ServiceMessage<bool>(await db.SaveInstallNumber(installId));
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<bool>(e);
            }
        }

        /// <summary>
        /// Static, so it needs no instance and opens no repository. It delegates to
        /// SettingRepository.AppendVersionInUrl and turns any exception into a plain null string
        /// instead of a ServiceMessage.
        /// </summary>
        public static string AppendVersionInUrl(string url)
        {
            try
            {
                return SettingRepository.AppendVersionInUrl(url);
            }
            catch (Exception)
            {
                // Callers must test the returned string for null, since nothing else signals the
                // failure.
                return null;
            }
        }

        /// <summary>
        /// Count read from the repository. Unlike the fallback getters around it, a failure is
        /// wrapped as the exception.
        /// </summary>
        public async Task<ServiceMessage<int>> GetSlowSyncAttachmentFileCount()
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    return new ServiceMessage<int>(await db.GetSlowSyncAttachmentFileCount());
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<int>(e);
            }
        }

        /// <summary>
        /// Installation number as long?. Both a missing value and a failed read give null.
        /// </summary>
        public async Task<ServiceMessage<long?>> GetInstallationNumber()
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    return new ServiceMessage<long?>(await db.GetInstallationNumber());
                }
            }
            catch (Exception)
            {
                return new ServiceMessage<long?>((long?)null);
            }
        }

        /// <summary>
        /// Success returns from inside the using block. A failure falls through the empty catch to
        /// the final return below.
        /// </summary>
        public async Task<ServiceMessage<string>> GetInstallationKey()
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    var installKey = await db.GetInstallationKey();
                    return new ServiceMessage<string>(installKey);
                }
            }
            catch (Exception)
            {
                //rien
            }

            // Reached only after an exception. The cast picks the value overload over the
            // Exception one.
            return new ServiceMessage<string>((string)null);
        }

        /// <summary>
        /// Forwards to the repository's GetLastInitTempRowId. On failure the message holds -1
        /// instead of the exception.
        /// </summary>
        public async Task<ServiceMessage<long>> GetLastInitRowId()
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    return new ServiceMessage<long>(await db.GetLastInitTempRowId());
                }
            }
            catch (Exception)
            {
                // -1 is the failure sentinel, so callers should check for it before using the
                // result as a row id.
                return new ServiceMessage<long>(-1);
            }
        }

        /// <summary>
        /// Upload delay as int?. A missing value and a failed read both give null.
        /// </summary>
        public async Task<ServiceMessage<int?>> RetrieveDelayBetweenConsecutiveUploads()
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    return new ServiceMessage<int?>(await db.RetrieveDelayBetweenConsecutiveUploads());
                }
            }
            catch (Exception)
            {
                return new ServiceMessage<int?>((int?)null);
            }
        }

        /// <summary>
        /// Download delay with the same null-on-failure rule as the upload delay.
        /// </summary>
        public async Task<ServiceMessage<int?>> RetrieveDelayBetweenConsecutiveDownloads()
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    return new ServiceMessage<int?>(await db.RetrieveDelayBetweenConsecutiveDownloads());
                }
            }
            catch (Exception)
            {
                return new ServiceMessage<int?>((int?)null);
            }
        }

        /// <summary>
        /// Partition size as int?, null when unset or when the read throws.
        /// </summary>
        public async Task<ServiceMessage<int?>> GetAttachmentStoragePartitionSize()
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    return new ServiceMessage<int?>(await db.GetAttachmentStoragePartitionSize());
                }
            }
            catch (Exception)
            {
                return new ServiceMessage<int?>((int?)null);
            }
        }

        /// <summary>
        /// Partition offset, following the same null fallback as the size.
        /// </summary>
        public async Task<ServiceMessage<int?>> GetAttachmentStoragePartitionOffset()
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    return new ServiceMessage<int?>(await db.GetAttachmentStoragePartitionOffset());
                }
            }
            catch (Exception)
            {
                return new ServiceMessage<int?>((int?)null);
            }
        }

        /// <summary>
        /// rowId goes to the repository's SaveLastInitTempRowId without a range check. Failures are
        /// wrapped.
        /// </summary>
        public async Task<ServiceMessage<bool>> SaveLastInitTempRowId(long rowId)
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    var isSaved = await db.SaveLastInitTempRowId(rowId);
                    return new ServiceMessage<bool>(isSaved);
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<bool>(e);
            }
        }

        /// <summary>
        /// One-step registration flag. False on failure.
        /// </summary>
        public async Task<ServiceMessage<bool>> GetIsOneStepDistriRegistration()
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    var isOneStep = await db.GetIsOneStepDistriRegistration();
                    return new ServiceMessage<bool>(isOneStep);
                }
            }
            catch (Exception)
            {
                return new ServiceMessage<bool>(false);
            }
        }

        /// <summary>
        /// Writer for the one-step flag. Its exception is wrapped, unlike the getter's.
        /// </summary>
        public async Task<ServiceMessage<bool>> SaveIsOneStepDistriRegistration(bool isOneStep)
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    var isSaved = await db.SaveIsOneStepDistriRegistration(isOneStep);
                    return new ServiceMessage<bool>(isSaved);
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<bool>(e);
            }
        }

        /// <summary>
        /// Init-temp blocking flag. A failed read reports false, which looks like not blocking.
        /// </summary>
        public async Task<ServiceMessage<bool>> GetIsInitTempBlocking()
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    var isInitTempBlocking = await db.GetIsInitTempBlocking();
                    return new ServiceMessage<bool>(isInitTempBlocking);
                }
            }
            catch (Exception)
            {
                return new ServiceMessage<bool>(false);
            }
        }

        /// <summary>
        /// Writes the blocking flag. A failure arrives as the wrapped exception.
        /// </summary>
        public async Task<ServiceMessage<bool>> SaveIsInitTempBlocking(bool isInitTempBlocking)
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    var isSaved = await db.SaveIsInitTempBlocking(isInitTempBlocking);
                    return new ServiceMessage<bool>(isSaved);
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<bool>(e);
            }
        }

        /// <summary>
        /// Downloader deactivation flag. False on failure.
        /// </summary>
        public async Task<ServiceMessage<bool>> GetIsDownloaderDeactivated()
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    var isDeactivated = await db.GetIsDownloaderDeactivated();
                    return new ServiceMessage<bool>(isDeactivated);
                }
            }
            catch (Exception)
            {
                return new ServiceMessage<bool>(false);
            }
        }

        /// <summary>
        /// Writer for the deactivation flag. The bool returned is the repository's save result.
        /// </summary>
        public async Task<ServiceMessage<bool>> SaveIsDownloaderDeactivated(bool isDeactivated)
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    var isSaved = await db.SaveIsDownloaderDeactivated(isDeactivated);
                    return new ServiceMessage<bool>(isSaved);
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<bool>(e);
            }
        }

        /// <summary>
        /// Device fingerprint string, or null when the read throws.
        /// </summary>
        public async Task<ServiceMessage<string>> GetDeviceFingerPrint()
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    return new ServiceMessage<string>(await db.GetDeviceFingerPrint());
                }
            }
            catch (Exception)
            {
                return new ServiceMessage<string>((string)null);
            }
        }

        /// <summary>
        /// Stores the fingerprint as given. Errors are wrapped.
        /// </summary>
        public async Task<ServiceMessage<bool>> SaveDeviceFingerPrint(string fingerprint)
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    return new ServiceMessage<bool>(await db.SaveDeviceFingerPrint(fingerprint));
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<bool>(e);
            }
        }

        /// <summary>
        /// Unlike the fallback-returning string getters nearby, a failure here is wrapped as the
        /// exception, not turned into a null string.
        /// </summary>
        public async Task<ServiceMessage<string>> GetApiTokenSigningkey()
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    return new ServiceMessage<string>(await db.GetApiTokenSigningkey());
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<string>(e);
            }
        }

        /// <summary>
        /// Saves the signing key string exactly as passed, with no validation in this layer.
        /// </summary>
        public async Task<ServiceMessage<bool>> SaveApiTokenSigningKey(string apiTokenSigningKey)
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    return new ServiceMessage<bool>(await db.SaveApiTokenSigningKey(apiTokenSigningKey));
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<bool>(e);
            }
        }

        /// <summary>
        /// Returns the decryption key value as the repository yields it. Errors are wrapped.
        /// </summary>
        public async Task<ServiceMessage<string>> GetApiTokenDecryptionkey()
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    return new ServiceMessage<string>(await db.GetApiTokenDecryptionkey());
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<string>(e);
            }
        }

        /// <summary>
        /// Writer paired with GetApiTokenDecryptionkey. Note the different capitalisation of "key"
        /// in the two names.
        /// </summary>
        public async Task<ServiceMessage<bool>> SaveApiTokenDecryptionKey(string apiTokenDecryptionKey)
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    return new ServiceMessage<bool>(await db.SaveApiTokenDecryptionKey(apiTokenDecryptionKey));
                }
            }
            catch (Exception e)
            {
                return new ServiceMessage<bool>(e);
            }
        }

        /// <summary>
        /// Log status flag, false whenever the read throws.
        /// </summary>
        public async Task<ServiceMessage<bool>> GetMssLogActiveStatus()
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    var status = await db.GetMssLogActiveStatus();
                    return new ServiceMessage<bool>(status);
                }
            }
            catch (Exception)
            {
                return new ServiceMessage<bool>(false);
            }
        }

        /// <summary>
        /// Certificate-check status, false on failure. A failed read and a stored false are
        /// indistinguishable to the caller.
        /// </summary>
        public async Task<ServiceMessage<bool>> GetMssCertificateCheckStatus()
        {
            try
            {
                using (var db = GetNewSettingRepository())
                {
                    var status = await db.GetMssCertificateCheckStatus();
                    return new ServiceMessage<bool>(status);
                }
            }
            catch (Exception)
            {
                return new ServiceMessage<bool>(false);
            }
        }
        #endregion
    }
}
