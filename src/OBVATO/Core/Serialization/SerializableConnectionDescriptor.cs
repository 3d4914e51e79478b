/*
 * Connection settings serialized with Json.NET under short property names, such as "h" for Host
 * and "p" for Port. Renaming a C# property leaves the JSON unchanged, but JSON written under an
 * old attribute name will no longer map to the property.
 */
using OBVATO.Core.Storage;
using Newtonsoft.Json;

namespace OBVATO.Core.Serialization
{
    public class SerializableConnectionDescriptor
    {
        [JsonProperty("t")]
        public StorageType StorageType { get; set; }
        [JsonProperty("h")]
        public string Host { get; set; }
        [JsonProperty("p")]
        public int Port { get; set; }
        [JsonProperty("cpd")]
        public bool ConnectionPoolDisabled { get; set; }
        [JsonProperty("cpt")]
        public int ConnectionPoolTimeout { get; set; }
    }
}
