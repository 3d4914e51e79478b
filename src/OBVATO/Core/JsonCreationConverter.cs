using System;
using OBVATO.Utilities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Diagnostics.Contracts;

namespace OBVATO.Core
{
    /// <summary>
    /// Creates a concrete instance of a specified type for JSON deserialization.
    /// </summary>
    public abstract class JsonCreationConverter<T> : JsonConverter
    {
        /// <summary>
        /// Creates an object which will then be populated by the serializer.
        /// </summary>
        /// <param name="objectType">Type of the object.</param>
        /// <param name="jsonObject">Contents of the JSON object that will be deserialized.</param>
        /// <returns></returns>
        public abstract T Create(Type objectType, JObject jsonObject);

        /// <summary>
        /// Any type assignable to T is accepted, so one converter handles a whole family of derived
        /// types.
        /// </summary>
        public override bool CanConvert(Type objectType)
        {
            // Can convert if its assignable to our base type
            return typeof(T).IsAssignableFrom(objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // The object is loaded in full first, so Create can read its fields before the
            // serializer fills the instance.
            JObject jsonObject = JObject.Load(reader);

            // Allow implementation to create specific object type
            T target = Create(objectType, jsonObject);

            // Populate target based on passed in values..
            using (var jsonReader = jsonObject.CreateReader())
            {
                // If Create returns null, Populate has no target to fill.
                serializer.Populate(jsonReader, target);
            }

            // target is now populated, so return.
            return target;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // This converter only reads; writing is left to the default serializer.
            throw new NotSupportedException();
        }
    }
}
