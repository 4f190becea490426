/*
 * Downloads every package URL in parallel into the temporary folder and reports progress weighted
 * by each package's size. URLs are taken from InterStepData values when Launch runs, so an earlier
 * step can supply them. An empty package list, any failed download or an unexpected exception
 * breaks the step; success comes only when all files have been written.
 */
using DorteTia.ClientSetup.Core;
using DorteTia.ClientSetup.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using IoPath = System.IO.Path;

namespace DorteTia.ClientSetup.Managers.InstallationManagerSteps
{
    internal class PackageDownloadStep : InstallationStepBase
    {
        private readonly List<Package> _packageList;

        private readonly string _workingTempDirectory;

        private readonly List<(string Filename, InterStepData StepData)> _stepData;

        /// <summary>
        /// Per-download state, written by WebClient event handlers and read when progress is
        /// computed and when errors are collected.
        /// </summary>
        private class Package
        {
            public int Progression { get; set; }

            public long TotalBytesToReceive { get; set; }

            public float ProgressionRatio { get; set; }

            public string Filename { get; }

            public string Url { get; }

            public bool IsDownloadComplete { get; set; }

            public Exception Error { get; set; }

            public Package(string fileName, string url)
            {
                Filename = fileName;
                Url = url;
            }
        }

        public PackageDownloadStep(string workingTempDirectory, List<(string Filename, InterStepData StepData)> stepData) : base("Téléchargement des paquets d'installation.", false)
        {
            _workingTempDirectory = workingTempDirectory;
            _packageList = new List<Package>();
            _stepData = stepData;
        }

        public override async void Launch()
        {
            base.Launch();

            try
            {
                // Construction de la liste des paquets.
                if (_stepData is not null)
                {
                    // The package list is built here, not in the constructor, so the URLs are read
                    // only when the step runs.
                    foreach (var (Filename, StepData) in _stepData)
                    {
                        _packageList.Add(new Package(Filename, (string)StepData.Ref));
                    }
                }

                // Téléchargement des paquets.
                var downloadPackages = new List<Task>();

                // Break, not Complete(false), is used when there is nothing to download.
                if (_packageList.Count is 0)
                {
                    Logger.Log("Il n'y a aucun package inscrit dans la liste de travail.", Logger.Level.Critical);
                    Break();
                    return;
                }

                foreach (var package in _packageList)
                {
                    // All downloads start at once; WhenAll waits for every one of them, including
                    // those that fail.
                    downloadPackages.Add(DownloadFile(package));
                }

                // On attend la fin du téléchargement de tout les paquets.
                await Task.WhenAll(downloadPackages);

                // On récupère les paquets en erreur si il y en a.
                var packageInError = _packageList.Where(p => p.Error != null);

                // Each failed package is logged with its URL before the step breaks.
                if (packageInError.Any())
                {
                    foreach (var package in packageInError)
                    {
                        Logger.LogError(package.Error, $"Le fichier {package.Filename} n'a pas été téléchargé.{Environment.NewLine}Veuillez vérifier l'url {package.Url}");
                    }

                    Break();
                    return;
                }

                Complete(true);
            }
            catch (Exception e)
            {
                Logger.LogError(e);
                Break();
            }
        }

        /// <summary>
        /// Downloads one package into memory and writes it to disk from the completion handler.
        /// HTTP-type failures are recorded in package.Error rather than thrown, and other
        /// exceptions propagate to WhenAll.
        /// </summary>
        private async Task DownloadFile(Package package)
        {
            using var webClient = new WebClient();

            webClient.DownloadProgressChanged += (_, e) =>
            {
                package.TotalBytesToReceive = e.TotalBytesToReceive;

                // The total covers only packages without an error whose sizes have been reported
                // so far, so it grows as more downloads start reporting.
                var totalBytesToReceive = _packageList
                    .Where(p => p.Error == null)
                    .Sum(p => p.TotalBytesToReceive);

                package.Progression = e.ProgressPercentage;
                package.ProgressionRatio = package.TotalBytesToReceive / (float)totalBytesToReceive;

                // Weighted sum of the percentages. For example, if a 300-byte package at 50% has
                // ratio 0.75 and a 100-byte package at 100% has ratio 0.25, the result is 37.5 +
                // 25 = 62.
                var progression = (int)_packageList
                    .Where(p => p.Error == null)
                    .Sum(p => p.Progression * p.ProgressionRatio);

                // A newly reported size can lower the weighted sum, so Math.Max keeps the bar from
                // moving backward.
                Progress = Math.Max(progression, Progress);
            };

            webClient.DownloadDataCompleted += (_, e) =>
            {
                package.IsDownloadComplete = true;

                // IsDownloadComplete is set even on failure, so it means finished, not succeeded.
                if (e.Error != null)
                {
                    package.Error = e.Error;
                    return;
                }

                // The file is written only after the whole body has arrived, so a failed download
                // leaves no file behind.
                File.WriteAllBytes(IoPath.Combine(_workingTempDirectory, package.Filename), e.Result);
            };

            try
            {
                await webClient.DownloadDataTaskAsync(package.Url);
            }
            catch (WebException)
            {
                // DownloadDataCompleted is also called and will add the exception to the `Error` property.
                // So we can ignore this kind of "WebException" as they are about missing files (HTTP 401, 400, 404...).
            }
            catch
            {
                // Anything other than a WebException reaches Task.WhenAll, and Launch then breaks
                // the step.
                throw;
            }
        }
    }
}
