/*
 * Serves actor search index entries page by page to a virtualized list through BTActor. Each query
 * combines SearchString, the filters as IndexedActorFilters, and PresetCriteria, which callers may
 * swap at any time. GetSortDescriptor turns the list's sort descriptions into a SortDescriptor,
 * with Name ascending used when none is given. FillAttributeMapping links the bound "Data.*" paths
 * to indexed actor attributes under the Actor entity. GetRealCount ignores the search and the
 * filters, while LoadRange's overallCount includes them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Criterias;
using OBVATO.Core.Filter;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Paged list of the actors' search index entries. It expects its filters to be of type IndexedActorFilters.
    /// </summary>
    public class VirtualizedIndexedActorCollection : VirtualizedObjectCollection<IndexedObject<Actor>>
    {
        #region Constructors
        public VirtualizedIndexedActorCollection(Context context, ICriteria presetCriteria = null)
            : base(context, presetCriteria)
        {
        }
        #endregion

        /// <summary>
        /// The criteria every page is narrowed by; the actors view replaces them when its active/ended toggle changes.
        /// </summary>
        public ICriteria PresetCriteria
        {
            get { return m_PresetCriteria; }
            // Setting the criteria reloads nothing here; only later GetIds, GetRealCount and
            // LoadRange calls use the new value.
            set { m_PresetCriteria = value; }
        }

        #region Overrides
        public override List<int> GetIds(Enum idAttribute = null)
        {
            // Returns the ids of all matches in the current order, not one page; idAttribute
            // defaults to the standard Id.
            return BTActor.SearchActorIds(Context, GetSortDescriptor(SortDescriptions, true), SearchString, ActorFilters, m_PresetCriteria, idAttribute ?? StandardAttributes.Id);
        }

        public override long GetRealCount(ICriteria criteria = null)
        {
            // Counts the given criteria, or else the preset ones, with no search text or filters.
            return BTActor.CountActors(Context, null, null, criteria ?? m_PresetCriteria);
        }
        #endregion

        #region Virtual
        protected override void SetDefaultSortDescriptor(SortDescriptor sortDescriptor)
        {
            // Without a chosen sort, entries come ordered by Name ascending.
            sortDescriptor.Add(IndexedDataEntity.Actor, IndexedActorAttributes.Name, SortOrder.Ascending);
        }

        protected override IList<IndexedObject<Actor>> LoadRange(int startIndex, int count, SortDescriptionCollection sortDescriptions, out int overallCount)
        {
            // The total follows the same search, filters and preset criteria as the page, and is
            // cast from long to int.
            overallCount = (int)BTActor.CountActors(Context, SearchString, ActorFilters, m_PresetCriteria);

            // The BTActor result is returned as it is, without the null-to-empty replacement some
            // other collections apply. count and startIndex are cast to uint.
            return BTActor.SearchActors(Context, GetSortDescriptor(sortDescriptions, true), SearchString, ActorFilters, m_PresetCriteria, null, (uint)count, (uint)startIndex);
        }

        protected override void FillAttributeMapping()
        {
            // All keys are qualified by the Actor entity, unlike the report collections, which
            // pass a null entity.
            m_AttributesMapping.Add("Data.Id", new Tuple<Enum, Enum>(IndexedDataEntity.Actor, StandardAttributes.Id));
            m_AttributesMapping.Add("Data.Type", new Tuple<Enum, Enum>(IndexedDataEntity.Actor, IndexedActorAttributes.Type));
            m_AttributesMapping.Add("Data.Name", new Tuple<Enum, Enum>(IndexedDataEntity.Actor, IndexedActorAttributes.Name));
            m_AttributesMapping.Add("Data.Address", new Tuple<Enum, Enum>(IndexedDataEntity.Actor, IndexedActorAttributes.Address));
            m_AttributesMapping.Add("Data.City", new Tuple<Enum, Enum>(IndexedDataEntity.Actor, IndexedActorAttributes.City));
            m_AttributesMapping.Add("Data.ClientNumber", new Tuple<Enum, Enum>(IndexedDataEntity.Actor, IndexedActorAttributes.ClientNumber));
            m_AttributesMapping.Add("Data.Start", new Tuple<Enum, Enum>(IndexedDataEntity.Actor, IndexedActorAttributes.Start));
            m_AttributesMapping.Add("Data.End", new Tuple<Enum, Enum>(IndexedDataEntity.Actor, IndexedActorAttributes.End));
        }
        #endregion

        /// <summary>
        /// The as-cast yields null when Filters is of any other type, and that null is then passed
        /// to BTActor in place of filters.
        /// </summary>
        private IndexedActorFilters ActorFilters => Filters as IndexedActorFilters;
    }
}
