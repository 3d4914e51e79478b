/*
 * JSON form of database storage settings. It nests a SerializableConnectionDescriptor under "cd"
 * and a SerializableDatabaseDescriptor under "dd", alongside user and database names. Short names
 * such as "p" repeat across classes without clashing because each belongs to its own JSON object.
 */
using Newtonsoft.Json;

namespace OBVATO.Core.Serialization
{
    public class SerializableDbStorage
    {
        [JsonProperty("cd")]
        public SerializableConnectionDescriptor ConnectionDescriptor { get; set; }
        [JsonProperty("un")]
        public string UserName { get; set; }
        [JsonProperty("ui")]
        public bool IsUserInternal { get; set; }
        [JsonProperty("p")]
        public string Password { get; set; }
        [JsonProperty("dn")]
        public string DatabaseName { get; set; }
        [JsonProperty("aun")]
        public string AsUserName { get; set; }
        [JsonProperty("dd")]
        public SerializableDatabaseDescriptor DatabaseDescriptor { get; set;}
    }
}
