namespace DorteTia.ClientSetup.Core
{
    /// <summary>
    /// Écrans du setup, chacun affiché par <see cref="Helpers.NavigationHelper"/>.
    /// </summary>
    public enum ModuleType
    {
        Landing,
        ChooseMode,
        Installation,
        Uninstallation,
        Finish
    }
}
