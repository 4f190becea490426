/*
 * View model for the licence key page. On construction it reads the hardware info and hashes it
 * into a fingerprint. Each key edit reshapes the text into five dash-separated groups. Once the
 * key is complete, it asks the synchro API to authenticate the key with that fingerprint. The
 * result sets the valid and bad-key flags, and the next command opens the installation page and
 * starts the installation.
 */
using DorteTia.ClientSetup.Core;
using DorteTia.ClientSetup.Helpers;
using DorteTia.ClientSetup.Managers;
using DorteTia.ClientSetup.Tools.Extensions;
using DorteTia.ClientSetup.ViewModels.Core;
using DorteTia.Toolkit.Standard.Api.DorteTiaApi;
using DorteTia.Toolkit.Standard.Data;
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace DorteTia.ClientSetup.ViewModels
{
    public class LandingModuleVm : VmBase
    {
        #region Properties

        /// <summary>
        /// Hash of the hardware info, set by Init; it stays null until that read completes.
        /// </summary>
        private string _fingerprint;
        private string _licenseKey;
        public string LicenseKey
        {
            get => _licenseKey;
            set
            {
                // Spaces and dashes are stripped, then the mask reinserts dashes: "ABCDE FGHIJ"
                // becomes "ABCDE-FGHIJ". A complete key has 25 characters plus 4 dashes, 29 in
                // all.
                value = value.Replace(" ", "").Replace("-", "").Format("#####-#####-#####-#####-#####");
                if (value.Length > 28)
                    value = value.Substring(0, 29);

                _licenseKey = value;
                RaisePropertyChanged();
                CheckKeyValidity(value);
            }
        }

        private bool _isLicenseKeyValid;
        public bool IsLicenseKeyValid
        {
            get => _isLicenseKeyValid;
            set
            {
                _isLicenseKeyValid = value;
                RaisePropertyChanged();
            }
        }

        private bool _isBadLicenseKey;
        public bool IsBadLicenseKey
        {
            get => _isBadLicenseKey;
            set
            {
                _isBadLicenseKey = value;
                RaisePropertyChanged();
            }
        }

        private ICommand _navigateToNextModuleCommand;
        public ICommand NavigateToNextModuleCommand
            => _navigateToNextModuleCommand ?? (_navigateToNextModuleCommand = new RelayCommand(NavigateToNextModule));

        #endregion

        #region Constructors

        /// <summary>
        /// Constructeur par défaut
        /// </summary>
        public LandingModuleVm()
        {
            Init();
        }

        #endregion
        
        #region Methods

        private async void Init()
        {
            try
            {
                IsBusy = true;

                var hardwareInfo = await HardwareInfoReaderHelper.ReadHardwareInfoAsync();
                _fingerprint = HardwareInfoReaderHelper.GetHash(hardwareInfo);
            }
            finally
            {
                IsBusy = false;
            }
        }

        private void NavigateToNextModule()
        {
            NavigationHelper.NavigateTo(ModuleType.Installation);
            // Navigation comes before Launch, so the installation page is shown as the
            // installation starts.
            InstallationManager.Instance.Launch();
        }

        private async void CheckKeyValidity(string value)
        {
            try
            {
                IsBusy = true;
                // The backing fields are written directly and both announced in finally, so the
                // view gets one update per check.
                _isBadLicenseKey = false;
                _isLicenseKeyValid = false;

                // An incomplete key leaves both flags false; finally still announces them.
                if (value.Length != 29)
                    return;

                await Task.Run(() =>
                {
                    // AuthenticateInstaller is called synchronously, so it runs inside Task.Run,
                    // off the UI thread.
                    bool success = DorteTiaApiManager.Instance[DorteTiaApiType.Synchro].AuthenticateInstaller(LicenseKey, _fingerprint);

                    if (success)
                    {
                        _isLicenseKeyValid = true;
                        return;
                    }

                    _isBadLicenseKey = true;
                });
            }
            finally
            {
                RaisePropertyChanged(nameof(IsLicenseKeyValid));
                RaisePropertyChanged(nameof(IsBadLicenseKey));

                IsBusy = false;
            }
        }
        #endregion
        
        #region Override VmBase

        protected override void Dispose(bool disposing)
        {
            _navigateToNextModuleCommand = null;
        }
        #endregion
    }
}
