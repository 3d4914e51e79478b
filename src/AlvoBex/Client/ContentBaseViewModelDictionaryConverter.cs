/*
 * Reads a JSON object whose property values are content items into a Dictionary<string,
 * ContentBaseViewModel>, choosing each value's subclass from its own elemType field and keeping
 * the JSON property names as keys.
 */
using OBVATO.Core.DocGenerator.DataObjects;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace AlvoBex.Client
{
    public class ContentBaseViewModelDictionaryConverter : JsonConverter
    {
        public ContentBaseViewModel Create(Type objectType, JToken jsonObject)
        {
            // Exact key elemType; a value lacking it makes this call throw, which ends the whole
            // read.
            var type = jsonObject["elemType"].ToObject<ContentType>();
            return ContentBaseViewModel.Create(type);
        }

        public override bool CanConvert(Type objectType)
        {
            return typeof(Dictionary<string, ContentBaseViewModel>).IsAssignableFrom(objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null) return null;
            JObject jsonObject = JObject.Load(reader);
            var dict = new Dictionary<string, ContentBaseViewModel>();
            // Each value is resolved on its own, so one dictionary can mix Doc, Text, Group and
            // other kinds.
            foreach (var pair in jsonObject)
            {
                var obj = pair.Value;
                var target = Create(objectType, obj);
                if (target != null)
                {
                    serializer.Populate(obj.CreateReader(), target);
                }
                // A value of an unhandled kind is still stored, as null under its key; JObject
                // property names are unique, so Add meets no duplicate key.
                dict.Add(pair.Key, target);
            }
            return dict;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotImplementedException();
        }
    }
}
