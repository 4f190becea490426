/*
 * Thin Json.NET wrapper through which the API client reads responses.
 */
using Newtonsoft.Json;

namespace DorteTia.Toolkit.Standard.Helpers
{
    public static class SerializationHelper
    {
        public static T JsonDeserialize<T>(string json) => JsonConvert.DeserializeObject<T>(json);
    }
}
