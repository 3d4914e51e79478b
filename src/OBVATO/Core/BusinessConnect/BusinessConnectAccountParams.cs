/*
 * Holds an application key and secret, which Json.NET serializes under the names AppKey and
 * AppSecret.
 */
using Newtonsoft.Json;

namespace OBVATO.Core.BusinessConnect
{
    public class BusinessConnectAccountParams
    {
        [JsonProperty("AppKey")]
        public string AppKey { get; set; }

        [JsonProperty("AppSecret")]
        public string AppSecret { get; set; }
    }
}
