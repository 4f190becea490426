using System.Windows.Controls;

namespace DorteTia.ClientSetup.Core
{
    /// <summary>
    /// Vue d'un écran du setup.
    /// </summary>
    public class ModuleBase : UserControl
    {
    }
}
