/*
 * Code-behind for the uninstallation page; it only loads its XAML.
 */
using DorteTia.ClientSetup.Core;

namespace DorteTia.ClientSetup.Views
{
    public partial class UninstallationModule : ModuleBase
    {
        public UninstallationModule()
        {
            InitializeComponent();
        }
    }
}
