/*
 * View model for the page shown when the application is already installed; its one command shuts
 * the setup down with the default exit code.
 */
using DorteTia.ClientSetup.Core;
using DorteTia.ClientSetup.ViewModels.Core;
using System.Windows;
using System.Windows.Input;

namespace DorteTia.ClientSetup.ViewModels
{
    public class ChooseModeModuleVm : VmBase
    {
        #region Properties

        /// <summary>
        /// Created on first access and cached; Dispose clears the cache.
        /// </summary>
        private ICommand _closeCommand;
        public ICommand CloseCommand
            => _closeCommand ?? (_closeCommand = new RelayCommand(NavigateToNextModule));

        #endregion
        
        #region Constructors

        public ChooseModeModuleVm() {}
        #endregion
        
        #region Methods

        private void NavigateToNextModule()
        {
            Application.Current.Shutdown();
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
