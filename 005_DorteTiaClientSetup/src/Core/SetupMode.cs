namespace DorteTia.ClientSetup.Core
{
    /// <summary>
    /// Mode de lancement du setup.
    /// </summary>
    public enum SetupMode
    {
        Install,
        Uninstall
    }
}
