/*
 * Creates Windows shortcut (.lnk) files through the shell-link COM interfaces. Each entry sets a
 * description and a target path, then saves to Location\Name.lnk. Progress advances by an equal
 * share per link, and any exception ends the step as failed.
 */
using DorteTia.ClientSetup.Helpers;
using DorteTia.ClientSetup.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices.ComTypes;
using System.Threading.Tasks;

namespace DorteTia.ClientSetup.Managers.InstallationManagerSteps
{
    internal class CreateLinkStep : InstallationStepBase
    {
        private List<(string Description, string Target, string Name, string Location)> _links;

        public CreateLinkStep(List<(string Description, string Target, string Name, string Location)> links, string stepName) : base(stepName, false)
        {
            _links = links;
        }

        public override async void Launch()
        {
            base.Launch();
            try
            {
                // 3 links give 33 each. An empty list throws here and the step completes as
                // failed.
                var progressionStep = 100 / _links.Count;

                foreach (var (description, target, name, location) in _links)
                {
                    await Task.Run(() =>
                    {
                        // The ShellLink object is used only through IShellLink and, for saving,
                        // IPersistFile.
                        var shl = new ShellLink() as IShellLink;

                        shl.SetDescription(description);
                        shl.SetPath(target);

                        var xx = shl as IPersistFile;

                        // The false argument of IPersistFile.Save keeps the object from adopting
                        // the saved file as its current file.
                        xx.Save(Path.Combine(location, $"{name}.lnk"), false);
                    });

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
    }
}
