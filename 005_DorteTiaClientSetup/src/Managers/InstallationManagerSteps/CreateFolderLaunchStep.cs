/*
 * Creates working folders and grants each listed account inheritable full control on them by
 * running icacls, one account at a time. A failure on one folder or one grant is logged and
 * recorded, but processing goes on with the rest. The step completes as failed if any folder or
 * grant failed, and as successful otherwise. QuoteArgument builds the quoted command-line values
 * that are passed to icacls.
 */
using DorteTia.ClientSetup.Helpers;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Logger = DorteTia.ClientSetup.Helpers.Logger;

namespace DorteTia.ClientSetup.Managers.InstallationManagerSteps
{
    internal class CreateFolderLaunchStep : InstallationStepBase
    {
        /// <summary>
        /// Liste des dossiers de travail.
        /// </summary>
        private readonly List<(string Directory, string[] Grants)> _folders;

        #region Constructeurs

        public CreateFolderLaunchStep(List<(string Directory, string[] Grants)> folders, string stepName) : base(stepName, false)
        {
            _folders = folders;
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
                var stepInError = false;
                // Integer share per folder, for example 4 folders give 25 each. An empty list
                // makes this division throw, and the outer catch completes the step as failed.
                var progressionStep = 100 / _folders.Count;

                foreach (var (folder, grants) in _folders)
                {
                    //On crée le dossier
                    try
                    {

                        if (!Directory.Exists(folder))
                        {
                            Directory.CreateDirectory(folder);
                        }

                        // A null grant list means the folder only needs to exist; it still counts
                        // toward progress.
                        if (grants == null)
                        {
                            Progress += progressionStep;
                            continue;
                        }

                        //On applique la liste des droits
                        foreach (var grant in grants)
                        {
                            // (OI)(CI)F asks icacls for full control, inherited by files (object
                            // inherit) and subfolders (container inherit). Both output streams are
                            // redirected so they can be read and logged, and they are decoded with
                            // code page 850.
                            using var process = new Process
                            {
                                StartInfo =
                                {
                                    FileName = "icacls",
                                    Arguments = QuoteArgument(folder) + " /grant " + QuoteArgument(grant + ":(OI)(CI)F"),
                                    StandardErrorEncoding = Encoding.GetEncoding(850),
                                    StandardOutputEncoding = Encoding.GetEncoding(850),
                                    UseShellExecute = false,
                                    CreateNoWindow = true,
                                    RedirectStandardOutput = true,
                                    RedirectStandardError = true
                                }
                            };

                            Task<string> errorTask = null, outputTask = null;
                            await Task.Run(() =>
                            {
                                // Both streams are read asynchronously before WaitForExit, so a
                                // child process that fills one pipe buffer cannot stall while the
                                // other is waited on.
                                process.Start();
                                errorTask = process.StandardError.ReadToEndAsync();
                                outputTask = process.StandardOutput.ReadToEndAsync();
                                process.WaitForExit();
                            });

                            var error = await errorTask;
                            var output = await outputTask;

                            // Si la commande retourne une erreur nous prenons le message de sortie pour l'afficher à l'utilisateur.
                            if (process.ExitCode != 0 && string.IsNullOrWhiteSpace(error))
                            {
                                error = string.IsNullOrWhiteSpace(output) ? "Erreur inconnue." : output;
                            }

                            // Any non-blank error text marks the grant as failed, even when the
                            // exit code is 0.
                            if (!string.IsNullOrWhiteSpace(error))
                            {
                                stepInError = true;
                                Logger.Log($"Impossible d'appliquer les droits à {grant} sur le dossier {folder}. {error}", Logger.Level.Critical);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // An exception skips the progress increment for this folder, so the bar
                        // stays below its full share until Complete sets 100.
                        Logger.LogError(ex, $"Erreur lors du traitement du dossier {folder}.");
                        stepInError = true;
                        continue;
                    }

                    Progress += progressionStep;
                }

                if (stepInError)
                {
                    Complete(false);
                    return;
                }

                Complete(true);
            }
            catch (Exception e)
            {
                Logger.LogError(e);
                Complete(false);
            }
        }

        /// <summary>
        /// Encadre une valeur de guillemets pour la ligne de commande.
        /// </summary>
        private static string QuoteArgument(string value)
        {
            // Follows Windows argument quoting. Backslashes directly before a quote are doubled,
            // and the quote itself is escaped; for example a\"b becomes a\\\"b. A null value
            // becomes an empty quoted argument "".
            var escaped = Regex.Replace(value ?? string.Empty, @"(\\*)""", @"$1$1\""");
            // Trailing backslashes are doubled so that the closing quote is not escaped. For
            // example, C:\dir\ becomes "C:\dir\\".
            escaped = Regex.Replace(escaped, @"(\\+)$", "$1$1");
            return "\"" + escaped + "\"";
        }

        #endregion
    }
}
