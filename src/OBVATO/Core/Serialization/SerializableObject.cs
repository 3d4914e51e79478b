using Newtonsoft.Json;

namespace OBVATO.Core.Serialization
{
    /// <summary>
    /// Base of the objects written to the export packages (templates, forms...). The JSON carries
    /// the name of the concrete type (SerializableType), with its version suffix, so
    /// SerializableObjectConverter rebuilds that type through the creator its
    /// SerializableObjectFactoryRegister registered.
    /// </summary>
    public abstract class SerializableObject
    {
        [JsonProperty(Order = int.MaxValue)]
        public string SerializableType
        {
            get { return GetType().Name; }
        }
    }
}
