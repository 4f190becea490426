/*
 * Installs a single package from the temporary folder and waits for it to exit. A name ending in
 * "msi" (case-insensitive) is run through msiexec as a silent install with verbose logging; any
 * other name is launched directly with silent, no-restart switches. The step fails when the error
 * stream is non-blank or the exit code is non-zero; the exit code is then turned into a message,
 * and the MSI log path is included when that log exists.
 */
using DorteTia.ClientSetup.Core;
using DorteTia.ClientSetup.Helpers;
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Logger = DorteTia.ClientSetup.Helpers.Logger;

namespace DorteTia.ClientSetup.Managers.InstallationManagerSteps
{
    internal class ExePackageLaunchStep : InstallationStepBase
    {
        /// <summary>
        /// Répertoir d'extraction temporaire.
        /// </summary>
        private readonly string _workingTempDirectory;

        /// <summary>
        /// Nom du package a installé.
        /// </summary>
        private readonly InterStepData _packageName;

        #region Constructeurs

        /// <summary>
        /// The name is held in an InterStepData and read only when Launch runs, so a value set on
        /// it after construction is still used.
        /// </summary>
        public ExePackageLaunchStep(string workingTempDirectory, InterStepData packageName, string stepName) : base(stepName, false)
        {
            _workingTempDirectory = workingTempDirectory;
            _packageName = packageName;
        }

        /// <summary>
        /// Wraps a fixed name so that Launch can handle both constructors the same way.
        /// </summary>
        public ExePackageLaunchStep(string workingTempDirectory, string packageName, string stepName) : base(stepName, false)
        {
            _workingTempDirectory = workingTempDirectory;
            _packageName = new InterStepData { Ref = packageName };
        }

        #endregion

        #region Fonctions

        /// <summary>
        /// Lance l'étape.
        /// </summary>
        public override async void Launch()
        {
            base.Launch();

            string error;
            string pathFile;

            try
            {
                // The log is named after the whole package name, so setup.msi writes
                // setup.msi.log.
                var logFile = Path.Combine(_workingTempDirectory, string.Format("{0}.log", _packageName.Ref));

                //chemin complet du fichier
                pathFile = Path.Combine(_workingTempDirectory, (string)_packageName.Ref);

                // For an MSI package, /l*v writes a verbose log to logFile. Only standard error is
                // redirected; standard output is not captured.
                using var process = new Process
                {
                    StartInfo =
                    {
                        FileName = ((string)_packageName.Ref).ToLower().EndsWith("msi") ? "msiexec" : pathFile,
                        Arguments = ((string)_packageName.Ref).ToLower().EndsWith("msi") ? $"/i \"{pathFile}\" /quiet /norestart /l*v \"{logFile}\"" : "/quiet /norestart",
                        StandardErrorEncoding = Encoding.GetEncoding(850),
                        UseShellExecute = false,
                        RedirectStandardError = true
                    }
                };

                Task<string> errorTask = null;
                // Start, the asynchronous read of the error stream and WaitForExit run on a worker
                // thread. Reading starts before the wait, so a full error pipe cannot block the
                // child process.
                await Task.Run(() =>
                {
                    process.Start();
                    errorTask = process.StandardError.ReadToEndAsync();
                    process.WaitForExit();
                });

                // Récupération de l'erreur principale.
                error = await errorTask;

                // This mapping is applied to the exit code of both kinds of package, not only MSI
                // ones.
                if (process.ExitCode != 0 && string.IsNullOrWhiteSpace(error))
                {
                    // Si la commande retourne une erreur nous prenons le message de sortie pour l'afficher à l'utilisateur.
                    error = MsiExitCodeHelper.GetErrorMessageFromCode(process.ExitCode);
                }

                if (!string.IsNullOrWhiteSpace(error))
                {
                    if (((string)_packageName.Ref).ToLower().EndsWith("msi") && File.Exists(logFile))
                    {
                        Logger.Log($"Impossible d'installer le paquet {_packageName.Ref}. Erreur : {error}{Environment.NewLine}Un log d'installation est disponible pour ce package : {logFile}", Logger.Level.Critical);
                    }
                    else
                    {
                        Logger.Log($"Impossible d'installer le paquet {_packageName.Ref}. Erreur : {error}", Logger.Level.Critical);
                    }

                    Complete(false);
                    return;
                }

                Complete(true);
            }
            catch (Exception e)
            {
                // Any exception, including one from a missing file or a failed process start,
                // completes the step as failed.
                Logger.LogError(e, $"Impossible d'installer le paquet {_packageName.Ref}.");
                Complete(false);
            }
        }

        #endregion
    }
}
