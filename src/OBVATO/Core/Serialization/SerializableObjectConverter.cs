/*
 * Create chooses the instance to fill: first whatever the factory singleton builds for the JSON's
 * SerializableType value, then a plain instance of the requested type, and otherwise an error.
 * ReadJson only intercepts a JSON null before the base converter runs.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using OBVATO.Utilities;

namespace OBVATO.Core.Serialization
{
    /// <summary>
    /// Reads a package's JSON back into the concrete types named by their SerializableType; writing
    /// is left to the default serializer.
    /// </summary>
    public class SerializableObjectConverter : JsonCreationConverter<SerializableObject>
    {
        public override bool CanWrite
        {
            get { return false; }
        }

        public override SerializableObject Create(Type objectType, JObject jsonObject)
        {
            string typeName = jsonObject[nameof(SerializableObject.SerializableType)]?.ToString();
            SerializableObject result = Singleton<SerializableObjectFactory>.Instance.Create(typeName);
            // Example: a registered name whose type does not derive from objectType is ignored
            // here, and if objectType is concrete with a parameterless constructor, an instance of
            // objectType itself is returned instead.
            if (result != null && objectType.IsInstanceOfType(result))
                return result;

            if (!objectType.IsAbstract && objectType.GetConstructor(Type.EmptyTypes) != null)
                return (SerializableObject)Activator.CreateInstance(objectType);

            throw new JsonSerializationException($"No serializable type registered under the name '{typeName}'.");
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
                return null;
            return base.ReadJson(reader, objectType, existingValue, serializer);
        }
    }
}
