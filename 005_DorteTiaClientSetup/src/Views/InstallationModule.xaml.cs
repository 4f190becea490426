/*
 * Code-behind for the installation page; it only loads its XAML.
 */
using DorteTia.ClientSetup.Core;

namespace DorteTia.ClientSetup.Views
{
    public partial class InstallationModule : ModuleBase
    { 
        public InstallationModule()
        {
            InitializeComponent();
        }
    }
}
