/*
 * String filter whose items come from the data. Before the base SetHasMatches runs, it reads a
 * string array from the first result row and adds one item per non-empty string, using the string
 * as both key and label.
 */
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataObjects.Reflection;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.Filter
{
    public class StringArrayFilter : StringArrayINFilter
    {
        public StringArrayFilter(string name, string key, System.Enum entity, System.Enum attribute, bool allowEmptyItem, System.Enum attributeOnEmpty = null)
            : base(name, key, entity, attribute, allowEmptyItem, attributeOnEmpty)
        {
        }

        public override void SetHasMatches(List<JCAttributeCollection> results)
        {
            if (results == null || results.Count == 0)
            {
                base.SetHasMatches(results);
                return;
            }
            // Reads the column under AsAlias when set, otherwise under Attribute.
            System.Enum dis = this.AsAlias != null ? this.AsAlias as System.Enum : this.Attribute;

            // Only the first result row is read; other rows add no items.
            var itemStringArray = results.First()[dis]
                .CastTo<string[]>();

            if (itemStringArray != null && itemStringArray.Count() > 0)
            {
                foreach (string item in itemStringArray)
                {
                    if (string.IsNullOrEmpty(item))
                        continue;

                    // Null or empty strings are skipped above, so no blank item is added.
                    Add(new FilterItem(item.ToString(), item.ToString(), false));
                }
            }

            base.SetHasMatches(results);
        }
    }
}
