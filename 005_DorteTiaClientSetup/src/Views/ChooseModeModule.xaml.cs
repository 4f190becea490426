/*
 * Code-behind for the mode choice page; it only loads its XAML.
 */
using DorteTia.ClientSetup.Core;

namespace DorteTia.ClientSetup.Views
{
    public partial class ChooseModeModule : ModuleBase
    { 
        public ChooseModeModule()
        {
            InitializeComponent();
        }
    }
}
