/*
 * Hosts the setup's module pages and opens the first one once the start animation ends. The
 * constructor starts the setup API registration without waiting and registers the module host for
 * navigation. The animation handler waits for the flag that registration sets, then picks a page
 * from App.Mode.
 */
using DorteTia.ClientSetup.Core;
using DorteTia.ClientSetup.Helpers;
using DorteTia.ClientSetup.Managers;
using DorteTia.Toolkit.Standard.Api.DorteTiaApi;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace DorteTia.ClientSetup
{
    public partial class MainWindow : Window
    {
        #region Properties

        /// <summary>
        /// Set only after RegisterApi succeeds; OnStartAnimationCompleted polls it before
        /// navigating.
        /// </summary>
        private bool _isApiRegistered;

        #endregion

        #region Constructors

        public MainWindow()
        {
            // InitAsync returns at its first await, so InitializeComponent and the host
            // registration run while the API registration is still pending.
            InitAsync();
            
            InitializeComponent();
            NavigationHelper.RegisterModuleHost(ModuleHost);
        }

        #endregion

        #region Events handlers

        private void OnClose(object sender, ExecutedRoutedEventArgs e)
            => Application.Current.Shutdown(130);

        private async void InitAsync()
        {
            try
            {
                await DorteTiaApiManager.Instance.RegisterApi(DorteTiaApiType.Synchro, "https://setup-api.example/22.10/");
                _isApiRegistered = true;
            }
            catch (Exception e)
            {
                // Without the API no licence key can be checked: the setup ends with the error code 100.
                Logger.LogError(e, "Impossible d'enregistrer l'API du setup.");
                Application.Current.Shutdown(100);
            }
        }

        private async void OnStartAnimationCompleted(object sender, EventArgs e)
        {
            Logger.Log("Lancement du Setup", Logger.Level.Message);

            // Polls every 250 ms until registration finishes; if RegisterApi throws, InitAsync ends
            // the setup.
            while(!_isApiRegistered)
                await Task.Delay(250);
            

            switch (App.Mode)
            {
                case SetupMode.Install:
                    // An existing installation leads to the mode-choice page instead of the
                    // landing page.
                    if (UninstallRegistrator.CheckIsAppAlreadyInstalled())
                    {
                        NavigationHelper.NavigateTo(ModuleType.ChooseMode);
                        break;
                    }

                    NavigationHelper.NavigateTo(ModuleType.Landing);
                    break;

                case SetupMode.Uninstall:
                    // Uninstall mode skips the landing page: the uninstallation page is shown and
                    // the installation manager starts right away.
                    NavigationHelper.NavigateTo(ModuleType.Uninstallation);
                    InstallationManager.Instance.Launch();

                    break;
            }
        }
        #endregion
    }
}
