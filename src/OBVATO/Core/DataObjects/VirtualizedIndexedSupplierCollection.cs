/*
 * Serves the supplier search index one page at a time to a virtualized list. LoadRange fetches a
 * page together with the filtered total, GetIds returns the ids of every matching entry, and
 * GetRealCount counts without search text or filters. All three read m_PresetCriteria, which the
 * PresetCriteria setter replaces, so a new value takes effect on the next call of any of them.
 * Filters is read as IndexedSupplierFilters. FillAttributeMapping pairs property paths such as
 * "Data.Number" with an index entity and attribute.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Filter;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Paged list of the suppliers' search index entries (number, actor, address, attention person, GL account). It expects its filters to be of type IndexedSupplierFilters.
    /// </summary>
    public class VirtualizedIndexedSupplierCollection : VirtualizedObjectCollection<IndexedObject<SupplierBO>>
    {
        #region Constructors
        /// <summary>
        /// presetCriteria may be null. The base gets it unchanged, and this class passes
        /// m_PresetCriteria on to every query.
        /// </summary>
        public VirtualizedIndexedSupplierCollection(Context context, ICriteria presetCriteria = null)
            : base(context, presetCriteria)
        {
        }
        #endregion

        /// <summary>
        /// The criteria every page is narrowed by; the list view replaces them when its active/ended toggle changes.
        /// </summary>
        public ICriteria PresetCriteria
        {
            get { return m_PresetCriteria; }
            // The setter only assigns. Nothing is reloaded here, so pages already loaded keep
            // their old rows until the next LoadRange call.
            set { m_PresetCriteria = value; }
        }

        #region Overrides
        public override List<int> GetIds(Enum idAttribute = null)
        {
            // Uses the same search text, filters and preset criteria as LoadRange, so the ids
            // describe the same set of entries the pages show. idAttribute chooses which attribute
            // is returned, and null falls back to StandardAttributes.Id. Unlike LoadRange, it
            // sorts by the SortDescriptions property rather than a passed-in collection.
            return BTSupplier.SearchSupplierIds(Context, GetSortDescriptor(SortDescriptions, true), SearchString, SupplierFilters, m_PresetCriteria, idAttribute ?? StandardAttributes.Id);
        }

        /// <summary>
        /// A criteria argument replaces the preset criteria and is not combined with them. With no
        /// argument, the result can exceed LoadRange's overallCount, because LoadRange also narrows
        /// by search text and filters.
        /// </summary>
        public override long GetRealCount(ICriteria criteria = null)
        {
            // Counts only the preset or given criteria, without search text or filters.
            return BTSupplier.CountSuppliers(Context, null, null, criteria ?? m_PresetCriteria);
        }
        #endregion

        #region Virtual
        protected override void SetDefaultSortDescriptor(SortDescriptor sortDescriptor)
        {
            // Number ascending is the first key. For example, two suppliers that both have number
            // "100", with ids 7 and 3, come out as 3 then 7 under the second key.
            sortDescriptor.Add(IndexedDataEntity.Supplier, IndexedSupplierAttributes.Number, SortOrder.Ascending);
            // Id breaks ties between equal values, so offset paging stays stable.
            sortDescriptor.Add(IndexedDataEntity.Supplier, StandardAttributes.Id, SortOrder.Ascending);
        }

        protected override IList<IndexedObject<SupplierBO>> LoadRange(int startIndex, int count, SortDescriptionCollection sortDescriptions, out int overallCount)
        {
            // The total is queried again on every page load, so it follows the current search text
            // and filters. The long result is cast to int, which in an unchecked context wraps
            // values above int.MaxValue.
            overallCount = (int)BTSupplier.CountSuppliers(Context, SearchString, SupplierFilters, m_PresetCriteria);

            // Example: startIndex 200 and count 50 fetch entries 200 to 249 of the sorted result.
            // Both values are cast to uint, so a negative value would become a very large one.
            return BTSupplier.SearchSuppliers(Context, GetSortDescriptor(sortDescriptions, true), SearchString, SupplierFilters, m_PresetCriteria, null, (uint)count, (uint)startIndex);
        }

        protected override void FillAttributeMapping()
        {
            // Each key is a property path under "Data". Its value is the index entity paired with
            // the attribute the path stands for.
            m_AttributesMapping.Add("Data.Id", new Tuple<Enum, Enum>(IndexedDataEntity.Supplier, StandardAttributes.Id));
            m_AttributesMapping.Add("Data.Number", new Tuple<Enum, Enum>(IndexedDataEntity.Supplier, IndexedSupplierAttributes.Number));
            m_AttributesMapping.Add("Data.Start", new Tuple<Enum, Enum>(IndexedDataEntity.Supplier, IndexedSupplierAttributes.Start));
            m_AttributesMapping.Add("Data.End", new Tuple<Enum, Enum>(IndexedDataEntity.Supplier, IndexedSupplierAttributes.End));
            m_AttributesMapping.Add("Data.ActorId", new Tuple<Enum, Enum>(IndexedDataEntity.Supplier, IndexedSupplierAttributes.ActorId));
            m_AttributesMapping.Add("Data.ActorType", new Tuple<Enum, Enum>(IndexedDataEntity.Supplier, IndexedSupplierAttributes.ActorType));
            m_AttributesMapping.Add("Data.ActorName", new Tuple<Enum, Enum>(IndexedDataEntity.Supplier, IndexedSupplierAttributes.ActorName));
            m_AttributesMapping.Add("Data.Address", new Tuple<Enum, Enum>(IndexedDataEntity.Supplier, IndexedSupplierAttributes.Address));
            m_AttributesMapping.Add("Data.City", new Tuple<Enum, Enum>(IndexedDataEntity.Supplier, IndexedSupplierAttributes.City));
            m_AttributesMapping.Add("Data.AttentionActorName", new Tuple<Enum, Enum>(IndexedDataEntity.Supplier, IndexedSupplierAttributes.AttentionActorName));
            m_AttributesMapping.Add("Data.GLAccountNumber", new Tuple<Enum, Enum>(IndexedDataEntity.Supplier, IndexedSupplierAttributes.GLAccountNumber));
        }
        #endregion

        /// <summary>
        /// Yields null when Filters is of another type, and that null is then passed as the filter
        /// set to the search and count calls.
        /// </summary>
        private IndexedSupplierFilters SupplierFilters => Filters as IndexedSupplierFilters;
    }
}
