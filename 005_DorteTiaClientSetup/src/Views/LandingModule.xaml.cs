/*
 * Code-behind for the licence key page: it loads its XAML and opens a prefilled support email when
 * the link is clicked.
 */
using DorteTia.ClientSetup.Core;
using System.Diagnostics;
using System.Windows.Input;

namespace DorteTia.ClientSetup.Views
{
    public partial class LandingModule : ModuleBase
    { 
        public LandingModule()
        {
            InitializeComponent();
        }

        private void OnLinkClick(object sender, MouseButtonEventArgs e)
        {
            Process.Start("mailto:support@setup-vendor.example?subject=Installeur DrSanté");
        }
    }
}
