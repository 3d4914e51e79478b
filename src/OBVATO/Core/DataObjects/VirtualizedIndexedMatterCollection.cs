/*
 * Serves matter search index entries page by page to a virtualized list through BTMatter. Each
 * query combines SearchString, the filters as IndexedMatterFilters, and the preset criteria given
 * to the constructor, which this class offers no way to change. Without a chosen sort, entries are
 * ordered by Number ascending. FillAttributeMapping links the bound "Data.*" paths to indexed
 * matter attributes under the Matter entity.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Filter;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Paged list of the matters' search index entries. It expects its filters to be of type
    /// IndexedMatterFilters.
    /// </summary>
    public class VirtualizedIndexedMatterCollection : VirtualizedObjectCollection<IndexedObject<Matter>>
    {
        public VirtualizedIndexedMatterCollection(Context context, ICriteria presetCriteria = null)
            : base(context, presetCriteria)
        {
        }

        public override List<int> GetIds(Enum idAttribute = null)
        {
            // Returns the ids of every matching matter in the current order, not one page;
            // idAttribute falls back to the standard Id.
            return BTMatter.SearchMatterIds(Context, GetSortDescriptor(SortDescriptions, true), SearchString, MatterFilters, m_PresetCriteria, idAttribute ?? StandardAttributes.Id);
        }

        public override long GetRealCount(ICriteria criteria = null)
        {
            // Counts only the given criteria, or else the preset ones; search text and filters are
            // left out.
            return BTMatter.CountMatters(Context, null, null, criteria ?? m_PresetCriteria);
        }

        protected override void SetDefaultSortDescriptor(SortDescriptor sortDescriptor)
        {
            // Only Number orders the default sort, with no Id after it as the client and
            // corporation collections add.
            sortDescriptor.Add(IndexedDataEntity.Matter, IndexedMatterAttributes.Number, SortOrder.Ascending);
        }

        protected override IList<IndexedObject<Matter>> LoadRange(int startIndex, int count, SortDescriptionCollection sortDescriptions, out int overallCount)
        {
            // The page total uses the same search, filters and preset criteria as the rows, and is
            // cast from long to int.
            overallCount = (int)BTMatter.CountMatters(Context, SearchString, MatterFilters, m_PresetCriteria);

            // count and startIndex are cast to uint; for example, startIndex 0 with count 50 asks
            // for the first 50 matters in sort order.
            IndexedMatterCollection matters = BTMatter.SearchMatters(Context, GetSortDescriptor(sortDescriptions, true), SearchString, MatterFilters, m_PresetCriteria, null, (uint)count, (uint)startIndex);
            // The result is copied into a new list, and null becomes an empty list, so callers
            // never get null.
            return matters != null ? new List<IndexedObject<Matter>>(matters) : new List<IndexedObject<Matter>>();
        }

        protected override void FillAttributeMapping()
        {
            // All keys are qualified by the Matter entity, and each path is what a list column
            // binds to.
            m_AttributesMapping.Add("Data.Id", new Tuple<Enum, Enum>(IndexedDataEntity.Matter, StandardAttributes.Id));
            m_AttributesMapping.Add("Data.Number", new Tuple<Enum, Enum>(IndexedDataEntity.Matter, IndexedMatterAttributes.Number));
            m_AttributesMapping.Add("Data.CourtNumber", new Tuple<Enum, Enum>(IndexedDataEntity.Matter, IndexedMatterAttributes.CourtNumber));
            m_AttributesMapping.Add("Data.Description", new Tuple<Enum, Enum>(IndexedDataEntity.Matter, IndexedMatterAttributes.Description));
            m_AttributesMapping.Add("Data.Type", new Tuple<Enum, Enum>(IndexedDataEntity.Matter, IndexedMatterAttributes.Type));
            m_AttributesMapping.Add("Data.Start", new Tuple<Enum, Enum>(IndexedDataEntity.Matter, IndexedMatterAttributes.Start));
            m_AttributesMapping.Add("Data.End", new Tuple<Enum, Enum>(IndexedDataEntity.Matter, IndexedMatterAttributes.End));
        }

        /// <summary>
        /// The as-cast yields null when Filters is any other type, and that null is passed to
        /// BTMatter as the filters.
        /// </summary>
        private IndexedMatterFilters MatterFilters => Filters as IndexedMatterFilters;
    }
}
