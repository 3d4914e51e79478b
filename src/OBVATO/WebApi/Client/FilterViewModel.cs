/*
 * Describes filters received from the server and lets a JSON converter create the right subclass
 * for each one. FilterViewModel.Create maps a type name to MultiFilterViewModel,
 * RangeDateTimeFilterViewModel, TreeViewFilterViewModel or the base class.
 * FilterViewModelListConverter reads a JSON array, picks the class from each element's "type"
 * value, then fills that object from the same element. The base class has no selectable values, so
 * GetFilterForm sends only the key and HasValues is false.
 */
using OBVATO.Utilities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace OBVATO.WebApi.Client
{
    //Class maps with the OBVATO.Core Model FilterViewModel
    public class FilterViewModel : JCBaseModel
    {
        /// <summary>
        /// Matching is exact and case-sensitive; three names share the date range class, and any
        /// other name falls back to the base class.
        /// </summary>
        public static FilterViewModel Create(string type)
        {
            switch (type)
            {
                case "MultiFilter":
                    return new MultiFilterViewModel();
                case "RangeFilterDateTime":
                case "DateRangeFilter":
                case "MultiDateRangeFilter":
                    return new RangeDateTimeFilterViewModel();
                case "TreeViewFilter":
                    return new TreeViewFilterViewModel();
                default:
                    return new FilterViewModel();
            }
        }

        public string Name { get; set; }
        public string Key { get; set; }
        public string Type { get; set; }
        public virtual bool IsOpen { get; set; }

        public virtual FilterForm GetFilterForm()
        {
            return new FilterForm { Key = Key };
        }
        public virtual bool HasValues()
        {
            return false;
        }
        public virtual void Clean()
        {
        }
    }

    public class FilterViewModelListConverter : JsonConverter
    {
        public FilterViewModel Create(Type objectType, JToken jsonObject)
        {
            // A missing "type" property makes the indexer return null and ToString() throw, which
            // stops the whole array from being read.
            return FilterViewModel.Create(jsonObject["type"].ToString());
        }

        public override bool CanConvert(Type objectType)
        {
            // Also true for targets such as IList<FilterViewModel>, since the returned List fits
            // any type assignable to IEnumerable<FilterViewModel>.
            return typeof(IEnumerable<FilterViewModel>).IsAssignableFrom(objectType);
        }
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
                return null;

            // Throws if the token is not a JSON array.
            var array = JArray.Load(reader);

            var target = new List<FilterViewModel>();

            foreach (JToken jsonObject in array)
            {
                var value = this.Create(objectType, jsonObject);
                if (value != null)
                {
                    // Populate fills the already-typed object, so subclass properties are read and
                    // the "type" value also ends up in Type.
                    serializer.Populate(jsonObject.CreateReader(), value);
                }

                target.Add(value);
            }

            return target;
        }
        /// <summary>
        /// Read-only converter: serializing through it throws.
        /// </summary>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
