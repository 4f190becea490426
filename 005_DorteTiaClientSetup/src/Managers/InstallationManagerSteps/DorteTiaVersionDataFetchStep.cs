/*
 * Asks the synchronization API for an encrypted installation payload, then decrypts it and
 * deserializes it as JSON. The payload supplies the current version, the archive path, the base id
 * and the package filename, which are written into the Ref members of the shared cloud
 * configuration object. Later steps can read these values from that object. An API error breaks
 * the step, and an exception during the call, the decryption or the parsing completes it as
 * failed.
 */
using DorteTia.ClientSetup.Core;
using DorteTia.Toolkit.Standard.Api.DorteTiaApi;
using DorteTia.Toolkit.Standard.Data;
using DorteTia.Toolkit.Standard.Helpers;
using System;
using System.Threading.Tasks;
using Logger = DorteTia.ClientSetup.Helpers.Logger;

namespace DorteTia.ClientSetup.Managers.InstallationManagerSteps
{
    internal class DorteTiaVersionDataFetchStep : InstallationStepBase
    {
        private CloudConfigInterStepData _cloudConfig;
        private const string _decryptKey = "PLACEHOLDER_DECRYPT_KEY";

        public DorteTiaVersionDataFetchStep(ref CloudConfigInterStepData cloudConfig) : base("Récupération des informations nécessaires à l'installation.", false)
        {
            _cloudConfig = cloudConfig;
        }

        public override async void Launch()
        {
            base.Launch();
            try
            {
                // A null status signals success; the encrypted string is used only in that case.
                var (repositoryStatus, encrypted) = await DorteTiaApiManager.Instance[DorteTiaApiType.Synchro].GetDataAsync<string>("api/installkey/installinfosfromkey");

                if (repositoryStatus == null)
                {
                    Progress = 50;

                    await Task.Run(() =>
                    {
                        // Decryption and deserialization run on a worker thread; an exception here
                        // is caught below and the step completes as failed.
                        var decrypted = SerializationHelper.JsonDeserialize<Api.Dto.CloudConfigDto>(CryptHelper.DecryptString(encrypted, _decryptKey));

                        _cloudConfig.DorteTiaCurrentVersion.Ref = decrypted.DorteTiaCurrentVersion;
                        _cloudConfig.VersionZipPath.Ref = decrypted.VersionZipPath;
                        _cloudConfig.BaseId.Ref = decrypted.BaseId;

                        // Only these two package filenames are accepted. Any other value,
                        // including null, is cleared and then replaced by the default below.
                        if (decrypted.Fsv == "fsv-1.40.1312_x64.msi" || decrypted.Fsv == "fsv-1.40.1412_x64.msi")
                        {
                            _cloudConfig.Fsv.Ref = decrypted.Fsv;
                        }
                        else
                        {
                            decrypted.Fsv = null;
                        }

                        // For example, a payload naming fsv-1.40.1312_x64.msi keeps that name,
                        // while one naming anything else ends with fsv-1.40.1412_x64.msi.
                        if (string.IsNullOrWhiteSpace(decrypted.Fsv))
                        {
                            _cloudConfig.Fsv.Ref = "fsv-1.40.1412_x64.msi";
                        }
                    });

                    Complete(true);

                    return;
                }

                Logger.LogError(repositoryStatus.InternalException, "Une erreur s'est produite lors de l'appel à l'api via la route api/installkey/installinfosfromkey");
                Break();
            }
            catch (Exception e)
            {
                Logger.LogError(e);
                Complete(false);
            }
        }
    }
}
