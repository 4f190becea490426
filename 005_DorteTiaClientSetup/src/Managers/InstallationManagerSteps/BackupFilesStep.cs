using DorteTia.ClientSetup.Helpers;
using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;

namespace DorteTia.ClientSetup.Managers.InstallationManagerSteps
{
    /// <summary>
    /// Effectue une sauvegarde des fichiers obsolètes.
    /// </summary>
    internal class BackupFilesStep : InstallationStepBase
    {
        internal static string SetupPath { get; private set; }

        public BackupFilesStep(string stepName, bool isGhostStep = false) : base(stepName, isGhostStep)
        {
        }

        public override async void Launch()
        {
            base.Launch();

            try
            {
                // On copie l'installeur dans Aappdata pour garder une version récente de ce qu'il fait pour pouvoir le désinstaller à part
                // On construit le path vers l'exe lui-même
                SetupPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Welnetix", "DorteTiaDesktop", "CloudSetup.exe");

                // The old copy is deleted first because CopyFile opens the destination with
                // FileMode.CreateNew, which throws if the file exists.
                if (File.Exists(SetupPath))
                {
                    File.Delete(SetupPath);
                }

                // récupère le chemin de l'exe en cours d'exécution
                string setupMainAssemblyPath = Assembly.GetEntryAssembly().Location;
                // Location can be empty when the entry assembly has no file on disk; that case
                // fails the step instead of copying nothing.
                if (!string.IsNullOrWhiteSpace(setupMainAssemblyPath))
                {
                    await CopyFile(setupMainAssemblyPath, SetupPath);
                }
                else
                {
                    throw new Exception("Impossible de trouver le fichier à copier.");
                }

                Complete(true);
            }
            catch (Exception e)
            {
                // A ghost step's failure is not logged, but the step still completes as failed.
                if (!IsGhostStep)
                {
                    Logger.LogError(e, null, true);
                }
                Complete(false);
            }
        }

        private async Task CopyFile(string source, string destination)
        {
            // Changer la taille du buffer altère la rapidité de la copie.
            byte[] buffer = new byte[1024 * 1024]; // 1MB buffer

            using (FileStream sourceStream = new FileStream(source, FileMode.Open, FileAccess.Read))
            {
                long fileLength = sourceStream.Length;
                using (FileStream destinationStream = new FileStream(destination, FileMode.CreateNew, FileAccess.Write))
                {
                    long totalBytes = 0;
                    int currentBlockSize;

                    while ((currentBlockSize = await sourceStream.ReadAsync(buffer, 0, buffer.Length)) > 0)
                    {
                        await destinationStream.WriteAsync(buffer, 0, currentBlockSize);

                        totalBytes += currentBlockSize;
                        // The loop body never runs for an empty file, so fileLength is never zero
                        // here. Math.Min caps Progress at 100 if more bytes are read than the
                        // length taken at the start.
                        Progress = (int)Math.Min(100d, totalBytes * 100d / fileLength);
                    }
                }
            }
        }
    }
}
