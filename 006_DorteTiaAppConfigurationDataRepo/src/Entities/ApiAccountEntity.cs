using System;

namespace DorteTia.AppConfiguration.DataRepository.Entities
{
    /// <summary>
    /// Row of the API_ACCOUNT table.
    /// </summary>
    public class ApiAccountEntity
    {
        public Guid Id { get; set; }

        /// <summary>
        /// An ApiAccountType value.
        /// </summary>
        public byte Type { get; set; }

        public string Hash { get; set; }

        public string Salt { get; set; }
    }
}
