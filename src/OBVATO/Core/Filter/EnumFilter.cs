using System;

namespace OBVATO.Core.Filter
{
    /// <summary>
    /// Multi-select filter over a column holding the int values of the enum T.
    /// </summary>
    public class EnumFilter<T> : IntArrayINFilter
    {
        public EnumFilter(string name, string key, Enum entity, Enum attribute, bool allowEmptyItem = false, Enum attributeOnEmpty = null)
            : base(name, key, entity, attribute, allowEmptyItem, attributeOnEmpty)
        {
        }
    }
}
