/*
 * Code-behind for the final page; it only loads its XAML.
 */
using DorteTia.ClientSetup.Core;

namespace DorteTia.ClientSetup.Views
{
    public partial class FinishModule : ModuleBase
    { 
        public FinishModule()
        {
            InitializeComponent();
        }
    }
}
