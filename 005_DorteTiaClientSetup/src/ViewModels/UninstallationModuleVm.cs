/*
 * View model for the uninstallation page; it holds no state, so disposing has nothing to release.
 */
using DorteTia.ClientSetup.ViewModels.Core;

namespace DorteTia.ClientSetup.ViewModels
{
    public class UninstallationModuleVm : VmBase
    {
        #region Override VmBase

        protected override void Dispose(bool disposing)
        {
            // Unused
        }

        #endregion
    }
}
