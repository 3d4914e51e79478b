/*
 * Pages Planning records through BTPlanning for a virtualized list. It follows the same pattern of
 * id query, criteria-only count, windowed load and attribute mapping as the other virtualized
 * collections. The difference is that every search and filtered count receives Filters cast to
 * IndexedPlanningFilters. The default sort is by reference date, newest first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Criterias;
using OBVATO.Core.Filter;

namespace OBVATO.Core.DataObjects
{
    public class VirtualizedIndexedPlanningCollection : VirtualizedObjectCollection<IndexedObject<Planning>>
    {
        #region Constructors
        public VirtualizedIndexedPlanningCollection(Context context, ICriteria presetCriteria = null)
            : base(context, presetCriteria)
        {
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Always asks for StandardAttributes.Id, whatever idAttribute holds. It passes
        /// PlanningFilters, not Filters.
        /// </summary>
        public override List<int> GetIds(Enum idAttribute = null)
        {
            return BTPlanning.SearchPlanningIds(Context, GetSortDescriptor(SortDescriptions, true), SearchString, PlanningFilters, m_PresetCriteria, StandardAttributes.Id);
        }

        /// <summary>
        /// Search text and filters are passed as null. An explicit criteria argument is used
        /// instead of the preset criteria.
        /// </summary>
        public override long GetRealCount(ICriteria criteria = null)
        {
            return BTPlanning.CountPlannings(Context, null, null, criteria ?? m_PresetCriteria);
        }
        #endregion

        #region Virtual
        /// <summary>
        /// Reference date is the only default key, and no id key follows it, so plannings sharing a
        /// reference date get no tie-break from this descriptor.
        /// </summary>
        protected override void SetDefaultSortDescriptor(SortDescriptor sortDescriptor)
        {
            sortDescriptor.Add(IndexedDataEntity.Planning, IndexedPlanningAttributes.ReferenceDate, SortOrder.Descending);
        }

        /// <summary>
        /// The count and the page query share search text, PlanningFilters and preset criteria. The
        /// total is narrowed from long to int, and the page bounds are passed as uint.
        /// </summary>
        protected override IList<IndexedObject<Planning>> LoadRange(int startIndex, int count, SortDescriptionCollection sortDescriptions, out int overallCount)
        {
            overallCount = (int)BTPlanning.CountPlannings(Context, SearchString, PlanningFilters, m_PresetCriteria);

            var result = BTPlanning.SearchPlannings(Context, GetSortDescriptor(sortDescriptions, true), SearchString, PlanningFilters, m_PresetCriteria, null, (uint)count, (uint)startIndex);

            return result;
        }

        protected override void FillAttributeMapping()
        {
            // Matter number reads the matter entity; the other keys read planning attributes.
            m_AttributesMapping.Add("Data.Id", new Tuple<Enum, Enum>(IndexedDataEntity.Planning, StandardAttributes.Id));
            m_AttributesMapping.Add("Data.MatterNumber", new Tuple<Enum, Enum>(IndexedDataEntity.Matter, IndexedMatterAttributes.Number));
            m_AttributesMapping.Add("Data.Name", new Tuple<Enum, Enum>(IndexedDataEntity.Planning, IndexedPlanningAttributes.Name));
            m_AttributesMapping.Add("Data.ReferenceDate", new Tuple<Enum, Enum>(IndexedDataEntity.Planning, IndexedPlanningAttributes.ReferenceDate));
            m_AttributesMapping.Add("Data.EndDate", new Tuple<Enum, Enum>(IndexedDataEntity.Planning, IndexedPlanningAttributes.EndDate));
            // The entity slot is null here, so this key names only a planning attribute.
            m_AttributesMapping.Add("Data.InfoBureauIdentifiant", new Tuple<Enum, Enum>(null, IndexedPlanningAttributes.InfoBureauIdentifiant));
        }
        #endregion

        /// <summary>
        /// The as cast yields null when Filters is null or of any other type. That null is then
        /// what GetIds and LoadRange hand to BTPlanning.
        /// </summary>
        private IndexedPlanningFilters PlanningFilters => Filters as IndexedPlanningFilters;
    }
}
