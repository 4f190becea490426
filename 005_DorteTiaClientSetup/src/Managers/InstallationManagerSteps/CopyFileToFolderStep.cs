/*
 * Moves named files from the temporary extraction folder into their destination folders, one at a
 * time on a worker thread, and adds an equal share of the progress bar per file. A file is skipped
 * when it is missing from the temporary folder or already exists at the destination. Any exception
 * stops the loop and ends the step as failed.
 */
using DorteTia.ClientSetup.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace DorteTia.ClientSetup.Managers.InstallationManagerSteps
{
    internal class CopyFileToFolderStep : InstallationStepBase
    {
        /// <summary>
        /// Dossier d'extraction temporaire.
        /// </summary>
        private readonly string _workingTempDirectory;

        /// <summary>
        /// Liste des fichiers devant être copiés.
        /// </summary>
        private readonly List<(string Filename, string Destination)> _files;

        #region Constructeurs

        public CopyFileToFolderStep(string workingTempDirectory, List<(string Filename, string Destination)> files, string stepName) : base(stepName, false)
        {
            _workingTempDirectory = workingTempDirectory;
            _files = files;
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
                // Integer share per file: 3 files give 33 each, and Complete then lifts the bar to
                // 100. An empty list makes this division throw, so the step ends as failed.
                var progressionStep = 100 / _files.Count;

                //On copie les fichiers
                foreach (var (Filename, Destination) in _files)
                {
                    var sFile = Path.Combine(_workingTempDirectory, Filename);
                    var dFile = Path.Combine(Destination, Filename);

                    if (File.Exists(sFile) && !File.Exists(dFile))
                    {
                        //On déplace le fichier
                        await Task.Run(() =>
                        {
                            // The file is moved, not copied, so it leaves the temporary folder.
                            // The destination folder must already exist, or File.Move throws and
                            // the remaining files are not processed.
                            File.Move(sFile, dFile);
                        });
                    }

                    Progress += progressionStep;
                }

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
