/*
 * Writes named resources embedded in the running assembly to files in the temporary folder, one
 * per requested package name. Each name must match exactly one embedded resource by suffix.
 * Progress advances by an equal share per package, and any exception, including a missing or
 * ambiguous resource, breaks the step.
 */
using DorteTia.ClientSetup.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace DorteTia.ClientSetup.Managers.InstallationManagerSteps
{
    internal class ResourceExtractionStep : InstallationStepBase
    {
        /// <summary>
        /// Liste des packages a extraire.
        /// </summary>
        private readonly List<string> _packageList;

        /// <summary>
        /// Répertoir d'extraction temporaire.
        /// </summary>
        private readonly string _workingTempDirectory;

        #region Constructeurs

        public ResourceExtractionStep(string workingTempDirectory, List<string> packageNames) : base("Extraction des resources.", false)
        {
            _workingTempDirectory = workingTempDirectory;
            _packageList = packageNames;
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
                // 3 packages give 33 each. An empty list throws here and the step breaks.
                var progressionStep = 100 / _packageList.Count;

                //On extrait les packages nécessaires à l'installation
                foreach (var package in _packageList)
                {
                    // Single throws when no resource name ends with the package name, or when more
                    // than one does.
                    var resourceName = Assembly.GetExecutingAssembly()
                        .GetManifestResourceNames()
                        .Single(str => str.EndsWith(package));

                    var outputPath = Path.Combine(_workingTempDirectory, package);

                    // File.Create replaces any existing file with the same name in the temporary
                    // folder.
                    using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
                    using (var fileStream = File.Create(outputPath))
                    {
                        // Rewinds the stream so the copy starts at the first byte of the resource.
                        stream.Seek(0, SeekOrigin.Begin);
                        await stream.CopyToAsync(fileStream);
                    }

                    Progress += progressionStep;
                }

                Complete(true);
            }
            catch (Exception e)
            {
                Logger.LogError(e);
                // Failures here break the step instead of completing it as failed.
                Break();
            }
        }

        #endregion
    }
}
