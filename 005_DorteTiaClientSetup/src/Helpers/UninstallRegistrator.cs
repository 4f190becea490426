using DorteTia.ClientSetup.Managers.InstallationManagerSteps;
using Microsoft.Win32;

namespace DorteTia.ClientSetup.Helpers
{
    /// <summary>
    /// Entrée de DrSanté dans les programmes installés du poste.
    /// </summary>
    internal static class UninstallRegistrator
    {
        private const string UninstallKeyPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\DrSanté";

        public static bool CheckIsAppAlreadyInstalled()
        {
            using (var key = Registry.LocalMachine.OpenSubKey(UninstallKeyPath))
            {
                return key != null;
            }
        }

        /// <summary>
        /// Crée l'entrée, dont la désinstallation lance la copie du setup gardée par <see cref="BackupFilesStep"/>.
        /// </summary>
        public static void CreateUninstaller()
        {
            using (var key = Registry.LocalMachine.CreateSubKey(UninstallKeyPath))
            {
                key.SetValue("DisplayName", "DrSanté");
                key.SetValue("Publisher", "Welnetix");
                key.SetValue("UninstallString", $"\"{BackupFilesStep.SetupPath}\" uninstall");
            }
        }

        public static void DeleteUninstaller()
        {
            Registry.LocalMachine.DeleteSubKeyTree(UninstallKeyPath, false);
        }
    }
}
