using System;

namespace DorteTia.Toolkit.Standard.Data
{
    /// <summary>
    /// Échec d'un appel : l'exception qui l'a causé.
    /// </summary>
    public class RepositoryStatus
    {
        public RepositoryStatus(Exception internalException)
        {
            InternalException = internalException;
        }

        public Exception InternalException { get; }
    }
}
