using Newtonsoft.Json;
using OBVATO.Utilities;

namespace OBVATO.Core
{
    /// <summary>
    /// Base of the structured values kept as JSON (metadata of an object, settings values...).
    /// The JSON carries the name of the concrete type (MetaDataType), so MetaDataConverter rebuilds
    /// that type through the creator its MetaDataFactoryRegister registered.
    /// </summary>
    public class BaseMetaData : JCBaseModel
    {
        /// <summary>
        /// Name of the concrete type, written last in the JSON.
        /// </summary>
        [JsonProperty(Order = int.MaxValue)]
        public string MetaDataType
        {
            get { return GetType().Name; }
        }

        /// <summary>
        /// The name of the concrete type (as MetaDataType), not written in the JSON.
        /// </summary>
        [JsonIgnore]
        public string TypeName
        {
            get { return MetaDataType; }
        }
    }
}
