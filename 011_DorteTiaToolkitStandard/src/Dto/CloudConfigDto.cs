using System;

namespace DorteTia.Api.Dto
{
    /// <summary>
    /// Ce que l'API donne à l'installeur pour sa clé de licence.
    /// </summary>
    public class CloudConfigDto
    {
        public string DorteTiaCurrentVersion { get; set; }

        /// <summary>
        /// URL de l'archive de la version.
        /// </summary>
        public string VersionZipPath { get; set; }

        public Guid BaseId { get; set; }

        /// <summary>
        /// Nom du paquet FSV à installer.
        /// </summary>
        public string Fsv { get; set; }
    }
}
