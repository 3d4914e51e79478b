using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataAccess;

namespace OBVATO.Core.Filter
{
    /// <summary>
    /// Multi-select filter over a text column: items carry their value in StringId, the selected
    /// values become an IN condition.
    /// </summary>
    public class StringArrayINFilter : IntArrayINFilter
    {
        public StringArrayINFilter(string name, string key, Enum entity, Enum attribute, bool allowEmptyItem = false, Enum attributeOnEmpty = null)
            : base(name, key, entity, attribute, allowEmptyItem, attributeOnEmpty)
        {
        }

        protected override object GetItemValue(FilterItem item)
        {
            return item.StringId ?? item.Name;
        }

        protected override Array ConvertValues(object[] values)
        {
            return values.Cast<string>().ToArray();
        }

        protected override string FormatLiteralValue(object value)
        {
            return "'" + Convert.ToString(value).Replace("'", "''") + "'";
        }

        /// <summary>
        /// Result rows hold the distinct texts; an item matches when its value is among them and
        /// the empty item when a null is.
        /// </summary>
        public override void SetHasMatches(List<JCAttributeCollection> results)
        {
            if (results == null || IsEditable)
            {
                base.SetHasMatches(results);
                return;
            }

            var attribute = AsAlias ?? Attribute;
            HashSet<string> values = new HashSet<string>();
            bool hasNull = false;
            var first = results.FirstOrDefault();
            if (first != null && first[attribute] is string[] texts)
            {
                foreach (string text in texts)
                {
                    if (text == null)
                        hasNull = true;
                    else
                        values.Add(text);
                }
            }

            foreach (FilterItem item in Items)
            {
                item.HasMatches = item is EmptyFilterItem ? AllowEmptyItem && hasNull : values.Contains((string)GetItemValue(item));
                if (item.IsSelected && !item.HasMatches)
                    item.IsSelected = false;
            }

            NotifyPropertyChanged(nameof(HasMatches));
        }
    }
}
