namespace DorteTia.Toolkit.Standard.Api.DorteTiaApi
{
    /// <summary>
    /// Les API DorteTia connues du <see cref="DorteTiaApiManager"/>.
    /// </summary>
    public enum DorteTiaApiType
    {
        /// <summary>
        /// L'API de synchronisation, qui sert aussi l'installeur.
        /// </summary>
        Synchro
    }
}
