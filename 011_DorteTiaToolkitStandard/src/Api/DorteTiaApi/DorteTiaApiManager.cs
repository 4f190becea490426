using System.Collections.Generic;
using System.Threading.Tasks;

namespace DorteTia.Toolkit.Standard.Api.DorteTiaApi
{
    /// <summary>
    /// Tient le client de chaque API enregistrée.
    /// </summary>
    public class DorteTiaApiManager
    {
        private readonly Dictionary<DorteTiaApiType, DorteTiaApiClient> _apis = new Dictionary<DorteTiaApiType, DorteTiaApiClient>();

        public static DorteTiaApiManager Instance { get; } = new DorteTiaApiManager();

        /// <summary>
        /// Client de l'API du type donné ; elle doit avoir été enregistrée.
        /// </summary>
        public DorteTiaApiClient this[DorteTiaApiType type] => _apis[type];

        /// <summary>
        /// Enregistre l'API du type donné à l'URL de base donnée, en remplaçant la précédente.
        /// </summary>
        public Task RegisterApi(DorteTiaApiType type, string baseUrl)
        {
            _apis[type] = new DorteTiaApiClient(baseUrl);
            return Task.CompletedTask;
        }
    }
}
