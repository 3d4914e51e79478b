using System;
using System.Collections.Generic;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The ORDER BY of a query, in order: each entry names the entity (null for a column of the
    /// query itself), the attribute, the direction and where nulls go.
    /// </summary>
    public class SortDescriptor : List<Tuple<Enum, Enum, SortOrder, SortNullOptions>>
    {
        public SortDescriptor()
        {
        }

        public SortDescriptor(IEnumerable<Tuple<Enum, Enum, SortOrder, SortNullOptions>> sortKeys)
            : base(sortKeys)
        {
        }

        public void Add(Enum entity, Enum attribute, SortOrder order = SortOrder.Ascending, SortNullOptions sortNullOptions = SortNullOptions.Default)
        {
            Add(new Tuple<Enum, Enum, SortOrder, SortNullOptions>(entity, attribute, order, sortNullOptions));
        }

        /// <summary>
        /// Sorts by the id of the entity, ascending.
        /// </summary>
        public void Add(Enum entity)
        {
            Add(entity, StandardAttributes.Id);
        }
    }
}
