using System;

namespace OBVATO.Core.Filter
{
    /// <summary>
    /// Multi-select filter over a column holding the id of an entry of a localizable string list.
    /// </summary>
    public class LocalizableStringFilter : IntArrayINFilter
    {
        public LocalizableStringFilter(string name, string key, Enum entity, Enum attribute, bool allowEmptyItem = false, Enum attributeOnEmpty = null)
            : base(name, key, entity, attribute, allowEmptyItem, attributeOnEmpty)
        {
        }
    }
}
