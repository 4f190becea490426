/*
 * Starts the setup by launching a hardware-info read without waiting for it. It then sets Mode
 * from the command line, and MainWindow reads Mode later, before the base startup runs.
 */
using DorteTia.ClientSetup.Core;
using DorteTia.ClientSetup.Helpers;
using System.Linq;
using System.Windows;

namespace DorteTia.ClientSetup
{
    public partial class App : Application
    {
        #region Properties

        internal static SetupMode Mode { get; private set; } = SetupMode.Install;

        #endregion

        #region Override Application

        protected override void OnStartup(StartupEventArgs e)
        {
            try
            {
                _ = HardwareInfoReaderHelper.FetchHardwareInfoAsync();
            }
            catch (System.Exception ex)
            {
                Logger.LogError(ex);
            }

            // Any argument equal to "uninstall" in any letter case selects Uninstall; otherwise
            // Install.
            Mode = e.Args.Any(a => a.ToLower() == "uninstall") ? SetupMode.Uninstall : SetupMode.Install;
            
            base.OnStartup(e);
        }

        #endregion
    }
}
