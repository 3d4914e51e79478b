/*
 * Holds an API host and credential pair; JSON names the two credential properties APIKey and
 * SecretKey.
 */
using Newtonsoft.Json;


namespace OBVATO.Consigno
{
    public class ConsignoAccountParameters
    {
        public string Host { get; set; } = null;
        [JsonProperty("APIKey")]
        public string ExternalAPIKey { get; set; } = null;
        [JsonProperty("SecretKey")]
        public string ExternalAPISecretKey { get; set; } = null;
    }
}
