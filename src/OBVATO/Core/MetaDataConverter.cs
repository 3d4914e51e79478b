using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using OBVATO.Utilities;

namespace OBVATO.Core
{
    /// <summary>
    /// Reads JSON of a BaseMetaData (or of a property typed as one) back into the concrete type
    /// named by its MetaDataType, through the registered creators. Writing is left to the default
    /// serializer, which writes MetaDataType.
    /// </summary>
    public class MetaDataConverter : JsonCreationConverter<BaseMetaData>
    {
        public override bool CanWrite
        {
            get { return false; }
        }

        public override BaseMetaData Create(Type objectType, JObject jsonObject)
        {
            string typeName = jsonObject[nameof(BaseMetaData.MetaDataType)]?.ToString();
            BaseMetaData result = Singleton<MetaDataFactory>.Instance.Create(typeName);
            if (result != null && objectType.IsInstanceOfType(result))
                return result;

            // An unregistered name is read as the requested type when it can be created.
            if (!objectType.IsAbstract && objectType.GetConstructor(Type.EmptyTypes) != null)
                return (BaseMetaData)Activator.CreateInstance(objectType);

            throw new JsonSerializationException($"No metadata type registered under the name '{typeName}'.");
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
                return null;
            return base.ReadJson(reader, objectType, existingValue, serializer);
        }
    }
}
