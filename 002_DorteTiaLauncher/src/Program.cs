/*
 * Starts the desktop executable of the version picked by LocalConfiguration, passing on the
 * launcher's own arguments. If a current version was loaded from the settings service, that
 * version's folder is used; otherwise the folder named after this launcher's entry assembly
 * version is used. A missing path or a start failure is logged and shown in a message box.
 */
using DorteTia.Toolkit.Logger;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace DorteTiaLauncher
{
    /// <summary>
    /// The program class
    /// </summary>
    class Program
    {
        /// <summary>
        /// The entry point
        /// </summary>
        /// <param name="args">The program arguments</param>
        static void Main(string[] args)
        {
            LogHelper.RegisterLog(string.Empty, "DorteTiaLauncher");

            try
            {
                LocalConfiguration configuration = new LocalConfiguration();
                string applicationPath = string.Empty;
                // IsInitialized stays false when the settings call failed or threw.
                if (!configuration.IsInitialized)
                {
                    applicationPath = configuration.GetVersionApplicationPath();
                }
                else
                {
                    applicationPath = configuration.GetCurrentApplicationPath();
                }
                // Either path getter can return null, which is caught here before File.Exists.
                if (!string.IsNullOrEmpty(applicationPath) && File.Exists(applicationPath))
                {
                    try
                    {
                        var startInfo = new ProcessStartInfo(applicationPath);
                        if (args != null && args.Count() > 0)
                        {
                            // Each argument is wrapped in double quotes so that values with spaces
                            // stay whole, e.g. args {a, b c} become "a" "b c".
                            var arguments = string.Join(" ", args.Select(x => "\"" + x + "\""));
                            startInfo.Arguments = arguments;
                        }
                        Process.Start(startInfo);
                    }
                    catch (Exception ex)
                    {
                        LogHelper.LogError(ex, "", true);
                        MessageBox.Show(ex.Message);
                    }
                }
                else
                {
                    LogHelper.Log("Impossible de lancer DrSanté. Le chemin '" + applicationPath + "' est introuvable.", LogHelper.Level.Critical, "");
                    MessageBox.Show("Impossible de lancer DrSanté. Le chemin '" + applicationPath + "' est introuvable.");
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogError(ex, "", true);
            }
            
        }
    }
}
