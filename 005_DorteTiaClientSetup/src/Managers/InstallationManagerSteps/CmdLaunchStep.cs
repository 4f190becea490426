/*
 * Runs each command string through a hidden cmd.exe /C, one after another, capturing both output
 * streams and treating standard error text or a nonzero exit code as an error. A failing command
 * does not stop the loop: the remaining commands still run, and the step ends with Complete(false)
 * once all are done, while an exception ends it at once. Ghost steps report the same result but
 * skip the error logging.
 */
using DorteTia.ClientSetup.Helpers;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Threading.Tasks;

namespace DorteTia.ClientSetup.Managers.InstallationManagerSteps
{
    /// <summary>
    /// Execute des commandes cmd
    /// </summary>
    internal class CmdLaunchStep : InstallationStepBase
    {
        private readonly string _workingTempDirectory;
        private List<string> _commands;

        public CmdLaunchStep(string workingTempDirectory, List<string> commands, string stepName, bool isGhostStep = false) : base(stepName, isGhostStep)
        {
            _workingTempDirectory = workingTempDirectory;
            _commands = commands;
        }

        public override async void Launch()
        {
            base.Launch();

            try
            {
                var stepInError = false;
                // Integer division: three commands give 33 each, so progress ends at 99; an empty
                // list throws DivideByZeroException and fails the step.
                var progressionStep = 100 / _commands.Count;

                foreach (string command in _commands)
                {
                    using Process process = new Process();
                    process.StartInfo.FileName = "cmd.exe";
                    process.StartInfo.Arguments = "/C " + command;
                    process.StartInfo.StandardErrorEncoding = Encoding.GetEncoding(850);
                    process.StartInfo.StandardOutputEncoding = Encoding.GetEncoding(850);
                    process.StartInfo.UseShellExecute = false;
                    process.StartInfo.CreateNoWindow = true;
                    process.StartInfo.RedirectStandardOutput = true;
                    process.StartInfo.RedirectStandardError = true;
                    if (!string.IsNullOrWhiteSpace(_workingTempDirectory))
                    {
                        process.StartInfo.WorkingDirectory = _workingTempDirectory;
                    }

                    Task<string> errTask = null, stdTask = null;
                    await Task.Run(() =>
                    {
                        process.Start();
                        // Both streams are read asynchronously before the wait, so a command that
                        // writes a lot of output cannot stall on a full pipe while the wait runs.
                        errTask = process.StandardError.ReadToEndAsync();
                        stdTask = process.StandardOutput.ReadToEndAsync();
                        // The wait is capped at 60 seconds; if the command is still running then,
                        // reading ExitCode below throws, and the catch fails the whole step.
                        process.WaitForExit(60000);
                    });

                    var err = await errTask;
                    var std = await stdTask;

                    //Toutes les commandes ne retournent pas de logs en erreur en cas d'erreur mais le code de retour est différent de 0.
                    if (process.ExitCode != 0 && string.IsNullOrWhiteSpace(err))
                    {
                        // Example: a command that exits with code 1 and writes only to standard
                        // output gets that output as its error text; with both streams empty, the
                        // text is "Erreur inconnue.".
                        err = string.IsNullOrWhiteSpace(std) ? "Erreur inconnue." : std;
                    }

                    // Any text on standard error counts as a failure, even with exit code 0.
                    if (!string.IsNullOrWhiteSpace(err))
                    {
                        stepInError = true;
                        if (!IsGhostStep)
                        {
                            Logger.Log($"Impossible d'exécuter la commande {command}. {err}", Logger.Level.Critical);
                        }
                    }

                    Progress += progressionStep;
                }

                // Si au moins une commande plante tout le processus est en erreur
                if (stepInError)
                {
                    Complete(false);
                }
                else
                {
                    Complete(true);
                }
            }
            catch (Exception e)
            {
                if (!IsGhostStep)
                {
                    Logger.LogError(e, null, true);
                }
                Complete(false);
            }
        }
    }
}
