/*
 * View model for the final page. On construction it records whether any installation step failed.
 * In the background it reports the install key state as done to the synchro API and logs a
 * failure. Its close command starts the installed launcher and then ends the setup.
 */
using DorteTia.Api.SharedInfo;
using DorteTia.ClientSetup.Core;
using DorteTia.ClientSetup.Helpers;
using DorteTia.ClientSetup.Managers;
using DorteTia.ClientSetup.ViewModels.Core;
using DorteTia.Toolkit.Standard.Api.DorteTiaApi;
using DorteTia.Toolkit.Standard.Data;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace DorteTia.ClientSetup.ViewModels
{
    public class FinishModuleVm : VmBase
    {
        #region Properties

        private ICommand _closeCommand;
        public ICommand CloseCommand
            => _closeCommand ?? (_closeCommand = new RelayCommand(NavigateToNextModule));

        private bool _isError;
        public bool IsError
        {
            get => _isError;
            set
            { 
                _isError = value;
                RaisePropertyChanged();
            }
        }

        #endregion
        
        #region Constructors

        public FinishModuleVm()
        {
            IsError = InstallationManager.Instance.InstallationSteps.Any(s => s.IsError);

            // Not awaited: the page appears without waiting for the API reply, and a reply with
            // success false is only logged.
            Task.Run(async () =>
            {
                var (status, success) = await DorteTiaApiManager.Instance[DorteTiaApiType.Synchro].GetDataAsync<bool>("api/installkey/saveinstallkeyinstallstate/{state}", CloudInstallState.Done);
                if (!success)
                {
                    Logger.LogError(status?.InternalException, "Impossible de contacter l'API pour valider l'installation.");
                }
            });
        }

        #endregion

        #region Methods

        private void NavigateToNextModule()
        {
            // Resolved under the Program Files folder as seen by the current process.
            var appLauncherLink = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), @"Welnetix\DrSanté\Bin\DorteTiaLauncher.exe");

            Process launcher = new Process
            {
                StartInfo = { FileName = appLauncherLink },
            };
            launcher.Start();
            // A failed step sets exit code 100 through Shutdown, the same code used when API
            // registration fails. The main window is closed in both cases.
            if (IsError)
                Application.Current.Shutdown(100);

            Application.Current.MainWindow.Close();
        }

        #endregion

        #region Override VmBase

        protected override void Dispose(bool disposing)
        {
            _closeCommand = null;
        }

        #endregion
    }
}
