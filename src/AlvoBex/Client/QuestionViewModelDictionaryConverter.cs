/*
 * Reads a JSON object of questions into a Dictionary<string, QuestionViewModel>, creating each
 * value as the subclass named by its type field and then filling it from that same value.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace AlvoBex.Client
{
    public class QuestionViewModelDictionaryConverter : JsonConverter
    {
        public QuestionViewModel Create(Type objectType, JToken jsonObject)
        {
            // Exact key type; a value lacking it makes this call throw, which aborts the whole
            // read.
            var type = jsonObject["type"].ToObject<QuestionType>();
            return QuestionViewModel.Create(type);
        }

        public override bool CanConvert(Type objectType)
        {
            return typeof(Dictionary<string, QuestionViewModel>).IsAssignableFrom(objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null) return null;
            JObject jsonObject = JObject.Load(reader);
            var dict = new Dictionary<string, QuestionViewModel>();
            foreach (var pair in jsonObject)
            {
                var obj = pair.Value;
                // An unhandled type gives null, which is stored under its key unfilled. Type has
                // no setter, so the type field itself is not written back during Populate.
                var target = Create(objectType, obj);
                if (target != null)
                {
                    serializer.Populate(obj.CreateReader(), target);
                }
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
