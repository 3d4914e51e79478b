/*
 * Lets Json.NET read a ContentBaseViewModel polymorphically: the elemType field of the incoming
 * object picks the subclass, then the serializer fills that instance from the same JSON.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace AlvoBex.Client
{
    public class ContentBaseViewModelConverter : JsonConverter
    {
        public ContentBaseViewModel Create(Type objectType, JToken jsonObject)
        {
            // The key is matched exactly as elemType; a missing key yields null and this call
            // throws. The objectType argument plays no part in the choice.
            var type = jsonObject["elemType"].ToObject<OBVATO.Core.DocGenerator.DataObjects.ContentType>();
            return ContentBaseViewModel.Create(type);
        }

        public override bool CanConvert(Type objectType)
        {
            return typeof(ContentBaseViewModel).IsAssignableFrom(objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null) return null;
            JObject jsonObject = JObject.Load(reader);
            var target = Create(objectType, jsonObject);
            // An unknown kind gives null from the factory, which is returned unfilled.
            if (target != null)
            {
                serializer.Populate(jsonObject.CreateReader(), target);
            }
            return target;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotImplementedException();
        }
    }
}
