/*
 * Serves client search index entries page by page to a virtualized list through BTClient. Each
 * query combines SearchString, the filters as IndexedClientFilters, and PresetCriteria, which
 * callers may replace between loads. Without a chosen sort, entries are ordered by Number and then
 * Id. FillAttributeMapping links eleven bound "Data.*" paths to indexed client attributes under
 * the Client entity. LoadRange reports a total that includes the search and filters, so it can be
 * smaller than GetRealCount.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Filter;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Paged list of the clients' search index entries (number, actor, address, responsible and attention persons). It expects its filters to be of type IndexedClientFilters.
    /// </summary>
    public class VirtualizedIndexedClientCollection : VirtualizedObjectCollection<IndexedObject<ClientBO>>
    {
        #region Constructors
        public VirtualizedIndexedClientCollection(Context context, ICriteria presetCriteria = null)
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
            // Only later GetIds, GetRealCount and LoadRange calls see the new criteria; nothing is
            // reloaded here.
            set { m_PresetCriteria = value; }
        }

        #region Overrides
        public override List<int> GetIds(Enum idAttribute = null)
        {
            // Returns the ids of every match in the current order, not one page; idAttribute falls
            // back to the standard Id.
            return BTClient.SearchClientIds(Context, GetSortDescriptor(SortDescriptions, true), SearchString, ClientFilters, m_PresetCriteria, idAttribute ?? StandardAttributes.Id);
        }

        public override long GetRealCount(ICriteria criteria = null)
        {
            // Counts only the preset or given criteria, without search text or filters.
            return BTClient.CountClients(Context, null, null, criteria ?? m_PresetCriteria);
        }
        #endregion

        #region Virtual
        protected override void SetDefaultSortDescriptor(SortDescriptor sortDescriptor)
        {
            sortDescriptor.Add(IndexedDataEntity.Client, IndexedClientAttributes.Number, SortOrder.Ascending);
            // Id breaks ties between equal values, so offset paging stays stable.
            sortDescriptor.Add(IndexedDataEntity.Client, StandardAttributes.Id, SortOrder.Ascending);
        }

        protected override IList<IndexedObject<ClientBO>> LoadRange(int startIndex, int count, SortDescriptionCollection sortDescriptions, out int overallCount)
        {
            // The total uses the same search, filters and preset criteria as the rows; for
            // example, 25 matching clients give overallCount 25 even when count is 10. The long
            // result is cast to int.
            overallCount = (int)BTClient.CountClients(Context, SearchString, ClientFilters, m_PresetCriteria);

            // The BTClient result is returned unchanged; count and startIndex are cast to uint for
            // the search.
            return BTClient.SearchClients(Context, GetSortDescriptor(sortDescriptions, true), SearchString, ClientFilters, m_PresetCriteria, null, (uint)count, (uint)startIndex);
        }

        protected override void FillAttributeMapping()
        {
            // Every key is qualified by the Client entity, and the paths are the ones the list's
            // columns bind to.
            m_AttributesMapping.Add("Data.Id", new Tuple<Enum, Enum>(IndexedDataEntity.Client, StandardAttributes.Id));
            m_AttributesMapping.Add("Data.Number", new Tuple<Enum, Enum>(IndexedDataEntity.Client, IndexedClientAttributes.Number));
            m_AttributesMapping.Add("Data.Start", new Tuple<Enum, Enum>(IndexedDataEntity.Client, IndexedClientAttributes.Start));
            m_AttributesMapping.Add("Data.End", new Tuple<Enum, Enum>(IndexedDataEntity.Client, IndexedClientAttributes.End));
            m_AttributesMapping.Add("Data.ActorId", new Tuple<Enum, Enum>(IndexedDataEntity.Client, IndexedClientAttributes.ActorId));
            m_AttributesMapping.Add("Data.ActorType", new Tuple<Enum, Enum>(IndexedDataEntity.Client, IndexedClientAttributes.ActorType));
            m_AttributesMapping.Add("Data.ActorName", new Tuple<Enum, Enum>(IndexedDataEntity.Client, IndexedClientAttributes.ActorName));
            m_AttributesMapping.Add("Data.Address", new Tuple<Enum, Enum>(IndexedDataEntity.Client, IndexedClientAttributes.Address));
            m_AttributesMapping.Add("Data.City", new Tuple<Enum, Enum>(IndexedDataEntity.Client, IndexedClientAttributes.City));
            m_AttributesMapping.Add("Data.ResponsibleActorName", new Tuple<Enum, Enum>(IndexedDataEntity.Client, IndexedClientAttributes.ResponsibleActorName));
            m_AttributesMapping.Add("Data.AttentionActorName", new Tuple<Enum, Enum>(IndexedDataEntity.Client, IndexedClientAttributes.AttentionActorName));
        }
        #endregion

        /// <summary>
        /// If Filters is not an IndexedClientFilters, this is null, and null is passed to BTClient
        /// as the filters.
        /// </summary>
        private IndexedClientFilters ClientFilters => Filters as IndexedClientFilters;
    }
}
