namespace DorteTia.Api.SharedInfo
{
    /// <summary>
    /// État d'installation d'une clé de licence, que l'installeur rapporte à l'API.
    /// </summary>
    public enum CloudInstallState
    {
        Done
    }
}
