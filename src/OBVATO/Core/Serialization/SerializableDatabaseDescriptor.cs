/*
 * JSON form of a database descriptor, with its type name under "t" and its schema names under "s".
 */
using Newtonsoft.Json;

namespace OBVATO.Core.Serialization
{
    public class SerializableDatabaseDescriptor
    {
        [JsonProperty("t")]
        public string DatabaseDescriptorTypename { get; set; }
        [JsonProperty("s")]
        public string[] Schemas { get; set; }
    }
}
