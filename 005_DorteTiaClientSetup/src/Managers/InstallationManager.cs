/*
 * Runs the setup as a fixed, ordered list of steps held in InstallationSteps, built once by the
 * private constructor from App.Mode: either the full install list or a single uninstall command
 * step. Launch starts the first step, and each step's Completed event reaches OnStepCompleted,
 * which starts the next one through LunchNextStep, so the steps run strictly one after another. A
 * Broken event instead logs a summary and moves the UI to the Finish module. When the index passes
 * the end of the list, the summary is logged; install then registers an uninstaller, while
 * uninstall removes it and shuts the application down.
 */
using DorteTia.ClientSetup.Core;
using DorteTia.ClientSetup.Helpers;
using DorteTia.ClientSetup.Managers.InstallationManagerSteps;
using DorteTia.ClientSetup.ViewModels.Core;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;

namespace DorteTia.ClientSetup.Managers
{
    /// <summary>
    /// Manager d'installation.
    /// </summary>
    public class InstallationManager : VmBase
    {
        /// <summary>
        /// Position of the running step in InstallationSteps; it starts at 0, which Launch runs
        /// directly, and LunchNextStep increments it before reading the next step.
        /// </summary>
        private int _stepIndex;
        private static InstallationManager _instance;
        private InstallationManagerSteps.InstallationStepBase _currentStep;
        private bool _isRunning;
        /// <summary>
        /// Object shared between steps: it is created before the install list is built, handed by
        /// ref to the version fetch step, and read for values passed to later steps.
        /// </summary>
        private CloudConfigInterStepData _cloudConfigInterStepData;

        /// <summary>
        /// Created lazily on first read; because the constructor picks the step list from App.Mode,
        /// the mode must already be set when Instance is first used, and changing the mode later
        /// does not rebuild the list.
        /// </summary>
        public static InstallationManager Instance => _instance ?? (_instance = new InstallationManager());
        /// <summary>
        /// Assigned only by the two list builders, and each step in it is subscribed to Completed
        /// and Broken right after the list is created.
        /// </summary>
        public ObservableCollection<InstallationStepBase> InstallationSteps { get; private set; }

        public InstallationStepBase CurrentStep
        {
            get => _currentStep;
            private set
            {
                _currentStep = value;
                RaisePropertyChanged(nameof(CurrentStep));
            }
        }

        public bool IsRunning
        {
            get => _isRunning;
            private set
            {
                _isRunning = value;
                RaisePropertyChanged(nameof(IsRunning));
            }
        }

        internal CloudConfigInterStepData CloudConfigInterStepData => _cloudConfigInterStepData;

        /// <summary>
        /// Per-user folder built from the user profile path, unlike the machine-wide folders below;
        /// field initializers run before the constructor body, so all these paths are ready when
        /// the step lists are built.
        /// </summary>
        private readonly string _currentUserAppDataWelnetixFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "AppData", "Local", "Welnetix");
        private readonly string _programFilesWelnetixFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "Welnetix");
        /// <summary>
        /// Install target of the program archive, and the folder that the service and shortcut
        /// commands point into; the uninstall list removes it with rmdir.
        /// </summary>
        private readonly string _installationFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "Welnetix", "DrSanté", "Bin");
        /// <summary>
        /// Machine-wide data folder; it and most subfolders created under it at install receive the
        /// two quoted account names as ACEs.
        /// </summary>
        private readonly string _appDataWelnetix = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Welnetix");
        /// <summary>
        /// Destination of Version.zip at install; like _installationFolder, it is removed at
        /// uninstall.
        /// </summary>
        private readonly string _versionFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Welnetix", "Versions");
        private readonly string _storageRootFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments), "Welnetix", "Stockage");
        /// <summary>
        /// The storage root and this subfolder get the two account names, while the folders created
        /// beneath it are passed null instead of a name list.
        /// </summary>
        private readonly string _storageDorteTiaFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments), "Welnetix", "Stockage", "DorteTia");
        /// <summary>
        /// Builds the step list eagerly, so it exists before Launch is called; any mode other than
        /// Install gets the uninstall list.
        /// </summary>
        private InstallationManager()
        {
            if (App.Mode == SetupMode.Install)
            {
                CreateInstallationStepList();
            }
            else
            {
                CreateUninstallationStepList();
            }
        }

        private void CreateInstallationStepList()
        {
            // Account names are stored with their quotes so they can be spliced into the netsh
            // command lines as one argument and also passed as ACE names for the folders.
            const string allowedForEveryone = "\"Tout le monde\"";
            const string allowedForSystem = "\"Système\"";
            string workingTempDirectory = Path.GetTempPath();
            // Each run gets its own GUID-named folder under the system temp path, created here at
            // construction; downloaded and extracted files go there, and later steps read them
            // from it by file name.
            string workingTempDirectoryId = Guid.NewGuid().ToString();
            string workingTempFullPath = Path.GetFullPath(Path.Combine(workingTempDirectory, workingTempDirectoryId));
            Directory.CreateDirectory(workingTempFullPath);

            // Must exist before the list initializer, since the fetch step takes it by ref and
            // later entries read its VersionZipPath and Fsv members while the list is being built,
            // before any step has run.
            _cloudConfigInterStepData = new CloudConfigInterStepData();

            // Order matters: services, processes and URL reservations are cleared before files are
            // replaced, folders are created before archives are extracted into them, the extracted
            // packages are run before the temp cleanup step deletes them, and the services are
            // created only after their executables are in the installation folder, then started in
            // a separate step. Steps built with the true flag are ghost steps: CmdLaunchStep does
            // not log their errors, and the summary leaves them out.
            InstallationSteps = new ObservableCollection<InstallationManagerSteps.InstallationStepBase>
            {
                // On stoppe la grosse artillerie (services, processus et URLACL à libérer)
                new CmdLaunchStep(null, new System.Collections.Generic.List<string>
                {
                    //Nettoyage d'urls qui pourrait avoir été réservées depuis pour le service
                    "netsh http delete urlacl http://+:20002/",
                    "netsh http delete urlacl http://+:20003/",
                    "netsh http delete urlacl https://+:20004/",
                    //Arrêt des services
                    "sc stop DorteTia.WatcherService",
                    "sc stop DorteTia.LauncherService",
                    "SC stop DorteTia.ServiceProvider",
                    //Arrêt brutal des process
                    "taskkill /F /IM DorteTia.ServiceProvider.exe",
                    "taskkill /F /IM DorteTia.LauncherService.exe",
                    "taskkill /F /IM DorteTia.ServiceWatcher.exe",
                    "taskkill /F /IM DorteTia.Api.exe",
                    "taskkill /F /IM DorteTiaDesktop.exe",
                    "taskkill /F /IM VidalConnector.exe",
                    "taskkill /F /IM VintasoftTwainService.exe",
                    //Suppression des services
                    "sc delete DorteTia.ServiceProvider",
                    "sc delete DorteTia.LauncherService",
                    "sc delete DorteTia.WatcherService",
                }, "Étape préparatoire.", true),
                new DorteTiaVersionDataFetchStep(ref _cloudConfigInterStepData),
                new PackageDownloadStep(workingTempFullPath, new System.Collections.Generic.List<(string ResourceOutputName, InterStepData VersionInterStepData)>
                {
                    ("Version.zip", _cloudConfigInterStepData.VersionZipPath)
                }),
                new ResourceExtractionStep(workingTempFullPath, new System.Collections.Generic.List<string>
                {
                    "CryptolibCPS-5.1.9_x64.msi",
                    "fsv-1.40.1312_x64.msi",
                    "fsv-1.40.1412_x64.msi",
                    "aspnetcore-runtime-5.0.17-win-x64.exe",
                    "windowsdesktop-runtime-5.0.17-win-x64.exe",
                    "VC_redist_1522.x64.exe",
                    "VC_redist_1522.x86.exe",
                    "ProgramFilesx64.zip",
                    "fr-toutesvariantes.aff",
                    "fr-toutesvariantes.dic"
                }),
                new AddRegistryKeyStep(new System.Collections.Generic.List<(string KeyPath, string ValueName, string Value)>
                {
                    (@"SOFTWARE\WOW6432Node\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_BROWSER_EMULATION", "DorteTiaDesktop.exe", "10000"),
                    (@"SOFTWARE\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_BROWSER_EMULATION", "DorteTiaDesktop.exe", "10000")
                }, "Ajout des clés de registre."),
                new FireWallStep(new System.Collections.Generic.List<(string Port, string RuleName)>
                {
                    ("20002", "Allow DrSanté 20002 Inbound (Vidal Connector)"),
                    ("20003", "Allow DrSanté 20003 Inbound (DorteTia Api http)"),
                    ("20004", "Allow DrSanté 20004 Inbound (DorteTia Api https)"),
                    ("20005", "Allow DrSanté 20005 Inbound (Broadcaster)"),
                    ("20006", "Allow DrSanté 20006 Inbound (Chat)"),
                    ("20007", "Allow DrSanté 20007 Inbound (2)"),
                    ("20008", "Allow DrSanté 20008 Inbound (3)"),
                    ("20009", "Allow DrSanté 20009 Inbound (4)"),
                }),
                new CmdLaunchStep(null, new System.Collections.Generic.List<string>
                {
                    $"netsh http add urlacl http://+:20002/ user={allowedForEveryone} listen=yes",
                    $"netsh http add urlacl http://+:20003/ user={allowedForEveryone} listen=yes",
                    $"netsh http add urlacl https://+:20004/ user={allowedForEveryone} listen=yes",
                }, "Ajout des ACL.", false),
                new CreateFolderLaunchStep(new System.Collections.Generic.List<(string folderPath, string[] aces)>
                {
                    (_currentUserAppDataWelnetixFolder, new[] { allowedForEveryone, allowedForSystem }),
                    (Path.Combine(_currentUserAppDataWelnetixFolder, "Data"), new[] { allowedForEveryone, allowedForSystem }),
                    (_programFilesWelnetixFolder, null),
                    (_installationFolder, null),
                    (_appDataWelnetix, new[] { allowedForEveryone, allowedForSystem }),
                    (Path.Combine(_appDataWelnetix, "DorteTiaNomenclatures"), new[] { allowedForEveryone, allowedForSystem }),
                    (Path.Combine(_appDataWelnetix, "DorteTiaDesktop"), new[] { allowedForEveryone, allowedForSystem }),
                    (Path.Combine(_appDataWelnetix, "DorteTiaDesktop", "Certificats"), new[] { allowedForEveryone, allowedForSystem }),
                    (Path.Combine(_appDataWelnetix, "DorteTiaDesktop","santesocial"),  new[] { allowedForEveryone, allowedForSystem }),
                    (Path.Combine(_appDataWelnetix, "Versions"),  new[] { allowedForEveryone, allowedForSystem }),
                    (Path.Combine(_appDataWelnetix, "Temp"),  new[] { allowedForEveryone, allowedForSystem }),
                    (Path.Combine(_appDataWelnetix, "Logs"),  new[] { allowedForEveryone, allowedForSystem }),
                    (_storageRootFolder, new[] { allowedForEveryone, allowedForSystem }),
                    (_storageDorteTiaFolder, new[] { allowedForEveryone, allowedForSystem }),
                    (Path.Combine(_storageDorteTiaFolder, "Factures"), null),
                    (Path.Combine(_storageDorteTiaFolder, "PiecesJointes"), null),
                    (Path.Combine(_storageDorteTiaFolder, "ReceptionAnalyses"), null),
                    (Path.Combine(_storageDorteTiaFolder, "ReceptionAnalyses", "Supprimees"), null),
                    (Path.Combine(_storageDorteTiaFolder, "ReceptionAnalyses", "Importees"), null),
                    (Path.Combine(_storageDorteTiaFolder, "Sauvegarde"), null),
                    (Path.Combine(_storageDorteTiaFolder, "Sauvegarde", "Auto"), null),
                    (Path.Combine(_storageDorteTiaFolder, "Sauvegarde", "MAJ"), null),
                    (Path.Combine(_storageDorteTiaFolder, "Sauvegarde", "Manuel"), null),
                    (Path.Combine(_storageDorteTiaFolder, "Uploads"), null)
                }, "Création des répertoires de travail."),
                new ExtractArchiveToFolderStep(workingTempFullPath, new System.Collections.Generic.List<(string WorkingFileSource, string Destination)>
                {
                    ("ProgramFilesx64.zip", _installationFolder),
                    ("Version.zip", _versionFolder),
                }, "Copie des fichiers"),

                new CopyFileToFolderStep(workingTempFullPath, new System.Collections.Generic.List<(string File, string Folder)>
                {
                    ("fr-toutesvariantes.aff", Path.Combine(_appDataWelnetix, "DorteTiaDesktop")),
                    ("fr-toutesvariantes.dic", Path.Combine(_appDataWelnetix, "DorteTiaDesktop")),
                }, "Copie des fichiers annexes."),

                new ExePackageLaunchStep(workingTempFullPath,"windowsdesktop-runtime-5.0.17-win-x64.exe","Installation de .NET Desktop Runtime."),
                new ExePackageLaunchStep(workingTempFullPath,"aspnetcore-runtime-5.0.17-win-x64.exe","Installation de ASP.NET Core Runtime."),
                new ExePackageLaunchStep(workingTempFullPath,"VC_redist_1522.x86.exe","Installation de Microsoft Visual C++ Redistributable x86."),
                new ExePackageLaunchStep(workingTempFullPath,"VC_redist_1522.x64.exe","Installation de Microsoft Visual C++ Redistributable x64."),
                new ExePackageLaunchStep(workingTempFullPath,_cloudConfigInterStepData.Fsv,"Installation des FSV."),
                new ExePackageLaunchStep(workingTempFullPath,"CryptolibCPS-5.1.9_x64.msi","Installation des Cryptolibs CPS."),
                new CreateBddConfigStep(Path.Combine(_appDataWelnetix, "DorteTiaDesktop"), "DorteTia.Config.db","Création de la BDD Config."),
                new CreateLinkStep(new System.Collections.Generic.List<(string Name, string ExecutableFullFilePath, string Description, string FolderDestinationFullPath)>
                {
                    ("DrSanté", Path.Combine(_installationFolder,"DorteTiaLauncher.exe"), "DrSanté", Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory)),
                    ("DrSanté", Path.Combine(_installationFolder,"DorteTiaLauncher.exe"), "DrSanté", Environment.GetFolderPath(Environment.SpecialFolder.Programs)),
                }, "Création des raccourcis."),
                new CmdLaunchStep(null, new System.Collections.Generic.List<string>
                {
                    $"sc create DorteTia.WatcherService displayname= \"DrSanté - Watcher\" binpath= \"{Path.Combine(_installationFolder, "DorteTia.ServiceWatcher.exe")}\" type= own start= auto error= ignore obj= LocalSystem",
                    "sc description DorteTia.WatcherService \"Surveille MEF (le fournisseur de services DrSanté) pour le garder en vie.\"",
                    $"sc create DorteTia.LauncherService displayname= \"DrSanté - LauncherService\" binpath= \"{Path.Combine(_installationFolder, "DorteTia.LauncherService.exe")}\" type= own start= auto error= ignore obj= LocalSystem",
                    "sc description DorteTia.LauncherService \"Lance les apps/services (ex : MEF).\"",
                }, "Création des services.", false),
                new CmdLaunchStep(null, new System.Collections.Generic.List<string>
                {
                    "sc start DorteTia.WatcherService",
                    "sc start DorteTia.LauncherService"
                }, "Démarrage des services.", false),
                new CmdLaunchStep(null, new System.Collections.Generic.List<string>
                {
                    $"for /R \"{workingTempFullPath}\" %f in (*) do (if not \"%~xf\"==\".log\" del \"%~f\")"
                }, "Suppression des binaires temporaires.",true),
                new BackupFilesStep("Finalisation.", false)
            };

            // Abonnement aux évènements de complétion des étapes
            foreach (InstallationStepBase installationStep in InstallationSteps)
            {
                // OnStepCompleted is what starts the next step, so without this subscription the
                // chain would stop after the first step.
                installationStep.Completed += OnStepCompleted;
                // Broken ends the run on the Finish module instead.
                installationStep.Broken += OnStepBroken;
            }
        }

        /// <summary>
        /// Builds a one-step list in which a single non-ghost command step clears the URL
        /// reservations, stops and deletes the services and processes, then removes the binary and
        /// version folders and both shortcuts; the data and storage folders are not touched.
        /// </summary>
        private void CreateUninstallationStepList()
        {
            // Les raccourcis sont présents dans le Bureau et dans le menu démarrer, voici leurs chemins
            string deskTopDorteTiaShortCutPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), "DrSanté");
            // Both paths are kept without an extension, and the del commands below append .lnk to
            // reach the shortcut files.
            string startMenuDorteTiaShortCutPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Programs), "DrSanté");

            InstallationSteps = new ObservableCollection<InstallationManagerSteps.InstallationStepBase>
             {
                new CmdLaunchStep(null, new System.Collections.Generic.List<string>
                {
                    //Nettoyage des URLACL pour le service Api
                    "netsh http delete urlacl http://+:20002/",
                    "netsh http delete urlacl http://+:20003/",
                    "netsh http delete urlacl https://+:20004/",
                    "sc stop DorteTia.WatcherService",
                    "sc stop DorteTia.LauncherService",
                    "sc stop DorteTia.ServiceProvider",
                    //Arrêt brutal des process lancé par les service
                    "taskkill /F /IM DorteTia.ServiceProvider.App.exe",
                    //Arrêt brutal des process lancé par les services et l'application
                    "taskkill /F /IM DorteTia.ServiceProvider.exe",
                    "taskkill /F /IM DorteTia.LauncherService.exe",
                    "taskkill /F /IM DorteTia.ServiceWatcher.exe",
                    "taskkill /F /IM DorteTia.Api.exe",
                    "taskkill /F /IM DorteTiaDesktop.exe",
                    "taskkill /F /IM VidalConnector.exe",
                    "taskkill /F /IM VintasoftTwainService.exe",
                    //Suppression des services
                    "sc delete DorteTia.ServiceProvider",
                    "sc delete DorteTia.LauncherService",
                    "sc delete DorteTia.WatcherService",
                    //Suppression des dossiers contenant les binaires
                    $"rmdir /s /q \"{_installationFolder}\"",
                    $"rmdir /s /q \"{_versionFolder}\"",
                    //Suppression des raccourcis
                    $"del \"{deskTopDorteTiaShortCutPath}.lnk\"",
                    $"del \"{startMenuDorteTiaShortCutPath}.lnk\""
                }, "Désinstallation", false),
            };

            // Abonnement aux évènements de complétion des étapes
            foreach (InstallationStepBase installationStep in InstallationSteps)
            {
                // Same wiring as the install list; with only one step, its completion ends the run
                // straight away.
                installationStep.Completed += OnStepCompleted;
                installationStep.Broken += OnStepBroken;
            }
        }

        /// <summary>
        /// Passe à l'étape suivante.
        /// </summary>
        /// <returns>Retourne <c>Faux</c> si l'ensemble des étapes ont été exécutées.</returns>
        private bool LunchNextStep()
        {
            Logger.Resume();
            // Example: with the 22 install steps, completing the last one (index 21) makes the
            // index 22, which equals Count, so false is returned and OnStepCompleted wraps up.
            _stepIndex++;
            if (_stepIndex >= InstallationSteps.Count)
            {
                // Releases the guard checked by Launch once every step has run.
                IsBusy = false;
                return false;
            }

            // Set before Launch so that CurrentStep already points to the step whose Progress
            // changes while it runs.
            CurrentStep = InstallationSteps[_stepIndex];
            _currentStep.Launch();
            return true;
        }

        /// <summary>
        /// Methode appelée lorsqu'une étape vitale a échoué.
        /// </summary>
        private void OnStepBroken(object sender, EventArgs e)
        {
            // The sender is the step that raised Broken; the cast holds because the list builders
            // subscribe only InstallationStepBase items.
            InstallationStepBase step = (InstallationStepBase)sender;
            // Unsubscribing makes a second Broken from the same step do nothing.
            step.Broken -= OnStepBroken;

            //Interruption de l'installation en cas d'erreur fatale
            Application.Current.Dispatcher.Invoke(() =>
            {
                // Dispatcher.Invoke runs this logging and navigation on the WPF UI thread and
                // waits for it; the stop is logged as a Warning, followed by the per-step summary.
                Logger.Log($"L'installation a été stoppée car une étape vitale n'a pas été exécutée ({step.StepName}).", Logger.Level.Warning);
                Logger.Log(BuildInstallationSummary(), Logger.Level.Message);
                NavigationHelper.NavigateTo(ModuleType.Finish);
            });
        }

        /// <summary>
        /// Methode appelée en sortie de chaque étape.
        /// </summary>
        /// <remarks>Si l'ensemble des etapes ont été executées, on cloture l'installation.</remarks>
        private void OnStepCompleted(object sender, EventArgs e)
        {
            ((InstallationStepBase)sender).Completed -= OnStepCompleted;

            // The sender's Completed handler is detached first, so a step completing twice cannot
            // advance the chain twice; a false return from LunchNextStep means every step has run.
            if (!LunchNextStep())
            {
                // plus d'etape à executer
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // The summary is logged in every mode; what follows depends on the mode, and a
                    // mode that is neither Install nor Uninstall stops after logging.
                    Logger.Log(BuildInstallationSummary(), Logger.Level.Message);

                    if (App.Mode == SetupMode.Install)
                    {
                        //Crée un désinstallateur si la désinstallation est possible
                        if (!InstallationSteps.Any(s => s.IsBroken))
                        {
                            // The uninstaller is registered only when no step, ghost steps
                            // included, reports IsBroken; in either case the UI goes to the Finish
                            // module.
                            UninstallRegistrator.CreateUninstaller();
                        }
                        NavigationHelper.NavigateTo(ModuleType.Finish);
                    }
                    else if (App.Mode == SetupMode.Uninstall)
                    {
                        // Uninstall removes the uninstaller registration and exits the application
                        // without showing the Finish module.
                        UninstallRegistrator.DeleteUninstaller();
                        Application.Current.Shutdown();
                    }
                });
            }
        }

        /// <summary>
        /// Builds a text block between dashed rules with one line per non-ghost step; after a
        /// Broken stop, steps that never ran are listed too, with whatever IsSuccess they hold.
        /// </summary>
        private string BuildInstallationSummary()
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("------------------");
            builder.AppendLine("Résumé d'exécution");
            builder.AppendLine("------------------");
            foreach (InstallationStepBase installationStep in InstallationSteps.Where(s => !s.IsGhostStep))
            {
                var success = (installationStep.IsSuccess ? "OK" : "ECHEC");
                // Example: a failed step named "Ajout des ACL." gives the line "Ajout des
                // ACL.<TAB>ECHEC".
                builder.AppendLine($"{installationStep.StepName}\t{success}");
            }
            builder.AppendLine("------------------");
            return builder.ToString();
        }

        /// <summary>
        /// Lancer le gestionnaire d'installation.
        /// </summary>
        internal void Launch()
        {
            // Guards against a second start while a run is in progress; LunchNextStep clears the
            // flag after the last step.
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;
            IsRunning = true;
            // Starts at index 0 without touching _stepIndex; for an empty list FirstOrDefault
            // gives null and no step is launched.
            CurrentStep = InstallationSteps.FirstOrDefault();
            _currentStep?.Launch();
        }

        protected override void Dispose(bool disposing)
        {
        }
    }
}
