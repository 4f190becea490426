using DorteTia.Toolkit.Standard.Data;
using DorteTia.Toolkit.Standard.Helpers;
using Newtonsoft.Json;
using System;
using System.Globalization;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace DorteTia.Toolkit.Standard.Api.DorteTiaApi
{
    /// <summary>
    /// Client d'une API DorteTia : les routes sont relatives à son URL de base et les réponses sont en JSON.
    /// </summary>
    public class DorteTiaApiClient
    {
        private const string AuthenticateInstallerRoute = "api/installkey/authenticateinstaller";

        private static readonly Regex RoutePlaceholder = new Regex(@"\{[^}]*\}");

        private readonly HttpClient _httpClient;

        internal DorteTiaApiClient(string baseUrl)
        {
            _httpClient = new HttpClient { BaseAddress = new Uri(baseUrl) };
        }

        /// <summary>
        /// Demande à l'API d'authentifier l'installeur par sa clé de licence et l'empreinte du poste.
        /// Le jeton qu'elle répond accompagne les appels suivants.
        /// </summary>
        /// <returns><c>Vrai</c> seulement si l'API a accepté la clé.</returns>
        public bool AuthenticateInstaller(string licenseKey, string fingerprint)
        {
            try
            {
                var body = JsonConvert.SerializeObject(new { LicenseKey = licenseKey, Fingerprint = fingerprint });
                using (var content = new StringContent(body, Encoding.UTF8, "application/json"))
                using (var response = _httpClient.PostAsync(AuthenticateInstallerRoute, content).ConfigureAwait(false).GetAwaiter().GetResult())
                {
                    if (!response.IsSuccessStatusCode)
                        return false;

                    var token = SerializationHelper.JsonDeserialize<string>(response.Content.ReadAsStringAsync().ConfigureAwait(false).GetAwaiter().GetResult());
                    if (string.IsNullOrWhiteSpace(token))
                        return false;

                    _httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Lit la donnée d'une route, dont les paramètres {entre accolades} prennent les valeurs données, dans l'ordre.
        /// </summary>
        /// <returns>Un statut <c>null</c> et la donnée en cas de succès, sinon le statut portant l'exception.</returns>
        public async Task<(RepositoryStatus, T)> GetDataAsync<T>(string route, params object[] values)
        {
            try
            {
                var index = 0;
                var url = RoutePlaceholder.Replace(route, m => Uri.EscapeDataString(Convert.ToString(values[index++], CultureInfo.InvariantCulture)));
                using (var response = await _httpClient.GetAsync(url).ConfigureAwait(false))
                {
                    response.EnsureSuccessStatusCode();
                    var json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    return (null, SerializationHelper.JsonDeserialize<T>(json));
                }
            }
            catch (Exception ex)
            {
                return (new RepositoryStatus(ex), default(T));
            }
        }

        /// <summary>
        /// <see cref="GetDataAsync{T}"/>, en attendant la réponse.
        /// </summary>
        public T GetData<T>(out RepositoryStatus status, string route)
        {
            var (repositoryStatus, data) = GetDataAsync<T>(route).GetAwaiter().GetResult();
            status = repositoryStatus;
            return data;
        }
    }
}
