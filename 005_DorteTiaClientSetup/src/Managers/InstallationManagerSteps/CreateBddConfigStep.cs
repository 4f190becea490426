/*
 * Fetches a configuration file as raw bytes from the synchronization API and writes it into the
 * destination folder, replacing any earlier copy. Progress reaches 50 after the download and 100
 * after the write. An API error breaks the step, while an exception from the call or from the disk
 * write completes it as failed.
 */
using DorteTia.Toolkit.Standard.Api.DorteTiaApi;
using DorteTia.Toolkit.Standard.Data;
using System;
using System.IO;
using System.Threading.Tasks;
using Logger = DorteTia.ClientSetup.Helpers.Logger;

namespace DorteTia.ClientSetup.Managers.InstallationManagerSteps
{
    internal class CreateBddConfigStep : InstallationStepBase
    {
        /// <summary>
        /// Dossier de destination.
        /// </summary>
        private readonly string _destinationDirectory;

        /// <summary>
        /// Fichier a exporté.
        /// </summary>
        private readonly string _bddConfigFileName;

        #region Constructeurs

        public CreateBddConfigStep(string destinationDirectory, string bddConfigFileName, string stepName) : base(stepName, false)
        {
            _destinationDirectory = destinationDirectory;
            _bddConfigFileName = bddConfigFileName;
        }

        #endregion

        #region Fonctions

        /// <summary>
        /// Lance l'étape.
        /// </summary>
        public override async void Launch()
        {
            base.Launch();

            try
            {
                var progressionStep = 50;

                var bddConfigContent = DorteTiaApiManager.Instance[DorteTiaApiType.Synchro].GetData<byte[]>(out RepositoryStatus status, "api/installkey/getbddconfig");

                // A non-null status means the call failed. Break, unlike Complete(false), marks
                // the step as broken and raises Broken instead of Completed.
                if (status != null)
                {
                    Logger.LogError(status.InternalException, "Une erreur s'est produite lors de l'appel à l'api via la route api/installkey/getbddconfig");
                    Break();
                    return;
                }

                Progress += progressionStep;

                // Building the path, deleting and writing run on a worker thread, so the awaiting
                // caller is not held up by disk I/O.
                await Task.Run(() =>
                {
                    var bddConfigFullPath = Path.Combine(_destinationDirectory, _bddConfigFileName);

                    if (File.Exists(bddConfigFullPath))
                    {
                        File.Delete(bddConfigFullPath);
                    }

                    File.WriteAllBytes(bddConfigFullPath, bddConfigContent);
                });

                Progress += progressionStep;


                Complete(true);
            }
            catch (Exception e)
            {
                Logger.LogError(e);
                Complete(false);
            }

        }

        #endregion
    }
}
