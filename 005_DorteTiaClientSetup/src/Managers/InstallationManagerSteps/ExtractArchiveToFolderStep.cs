/*
 * Unpacks zip archives from the temporary folder into their destination folders. Each entry's
 * resolved path is checked to stay inside the destination root before anything is written.
 * Existing files are kept rather than overwritten. Each archive owns an equal share of the
 * progress bar, and that share fills in proportion to the file entries processed, with progress
 * updates sent through the WPF dispatcher. Any exception, including an entry that escapes the
 * destination, completes the step as failed.
 */
using DorteTia.ClientSetup.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Logger = DorteTia.ClientSetup.Helpers.Logger;

namespace DorteTia.ClientSetup.Managers.InstallationManagerSteps
{
    internal class ExtractArchiveToFolderStep : InstallationStepBase
    {
        /// <summary>
        /// Liste des archives.
        /// </summary>
        private readonly List<(string Filename, string Destination)> _archives;

        /// <summary>
        /// Répertoir d'extraction temporaire.
        /// </summary>
        private readonly string _workingTempDirectory;

        #region Constructeurs

        public ExtractArchiveToFolderStep(string workingTempDirectory, List<(string Filename, string Destination)> archives, string stepName) : base(stepName, false)
        {
            _archives = archives;
            _workingTempDirectory = workingTempDirectory;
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
                // With 2 archives the share is 50. An empty list throws here and the step
                // completes as failed.
                var progressionStep = 100 / _archives.Count; // Total.
                var progressionIndex = 0; // Taille courante.

                //On extrait les archives
                foreach (var (Filename, Destination) in _archives)
                {
                    // The stream and the archive stay open until this archive's extraction task
                    // has finished.
                    using var stream = File.Open(Path.Combine(_workingTempDirectory, Filename), FileMode.Open);
                    using var archive = new ZipArchive(stream);

                    await Task.Run(() =>
                    {
                        var fileIndex = 0;
                        // Directory entries have an empty Name and are left out of the count. An
                        // archive with no files never reaches the division below.
                        var fileCount = archive.Entries.Count(e => e.Name != "");
                        var destinationRoot = Path.GetFullPath(Destination);

                        // A trailing separator stops a sibling such as C:\app2 from passing the
                        // prefix check for C:\app.
                        if (!destinationRoot.EndsWith(Path.DirectorySeparatorChar.ToString()))
                        {
                            destinationRoot += Path.DirectorySeparatorChar;
                        }

                        //On extrait les fichiers de l'archive et on les copies au niveau du chemin de travail
                        foreach (var entry in archive.Entries)
                        {
                            // GetFullPath resolves any ".." segments in the entry name before the
                            // containment check.
                            var destinationPath = Path.GetFullPath(Path.Combine(Destination, entry.FullName));

                            // The second condition accepts an entry that resolves to the
                            // destination folder itself, which has no trailing separator.
                            if (!destinationPath.StartsWith(destinationRoot, StringComparison.OrdinalIgnoreCase)
                                && !string.Equals(destinationPath + Path.DirectorySeparatorChar, destinationRoot, StringComparison.OrdinalIgnoreCase))
                            {
                                throw new InvalidDataException($"L'entrée {entry.FullName} de l'archive {Filename} se situe en dehors du dossier {Destination}.");
                            }

                            var destinationDirectory = Path.GetDirectoryName(destinationPath);

                            if (!Directory.Exists(destinationDirectory))
                            {
                                Directory.CreateDirectory(destinationDirectory);
                            }

                            if (entry.Name != "")
                            {
                                // A file that already exists is left unchanged but still counts
                                // toward progress.
                                if (!File.Exists(destinationPath))
                                {
                                    entry.ExtractToFile(destinationPath);
                                }

                                fileIndex++;

                                // Progress is set on the dispatcher thread because this loop runs
                                // on a worker thread. For example, with a share of 50, the second
                                // archive (index 1) at 30 of 60 files gives 50 + (int)(0.5 × 50) =
                                // 75.
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    Progress = progressionStep * progressionIndex + (int)((float)fileIndex / fileCount * progressionStep);
                                });
                            }
                        }
                    });

                    progressionIndex++;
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
