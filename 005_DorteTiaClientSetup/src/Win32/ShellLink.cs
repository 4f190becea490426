using System.Runtime.InteropServices;

namespace DorteTia.ClientSetup.Win32
{
    /// <summary>
    /// L'objet raccourci du shell (CLSID_ShellLink), enregistré par son IPersistFile.
    /// </summary>
    [ComImport, Guid("00021401-0000-0000-C000-000000000046")]
    internal class ShellLink
    {
    }

    /// <summary>
    /// IShellLinkW : seuls SetDescription et SetPath sont appelés, les autres méthodes gardent leur place
    /// dans la table virtuelle.
    /// </summary>
    [ComImport, Guid("000214F9-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IShellLink
    {
        void _VtblGap1_4();

        void SetDescription([MarshalAs(UnmanagedType.LPWStr)] string pszName);

        void _VtblGap2_12();

        void SetPath([MarshalAs(UnmanagedType.LPWStr)] string pszFile);
    }
}
