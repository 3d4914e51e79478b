/*
 * Pages activity records for a virtualized list through BTActivity. LoadRange fetches one window
 * of rows together with the total that matches the current search text, filters and preset
 * criteria, while GetIds and GetRealCount answer id and count queries from the same sources. The
 * default sort descriptor orders rows by start time, then id, in the direction chosen by
 * ChronologicalOrder. FillAttributeMapping ties each "Data.*" key to the entity and attribute it
 * reads: mostly on the activity itself, a few on other entities.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Filter;

namespace OBVATO.Core.DataObjects
{
    public class VirtualizedIndexedActivityCollection : VirtualizedObjectCollection<IndexedObject<Activity>>
    {
        #region Members
        /// <summary>
        /// Backing value for ChronologicalOrder. It starts false, which makes the default sort
        /// newest-first.
        /// </summary>
        private bool m_ChronologicalOrder;
        #endregion

        #region Constructors
        public VirtualizedIndexedActivityCollection(Context context, ICriteria presetCriteria = null)
            : base(context, presetCriteria)
        {
        }
        #endregion

        #region Properties
        /// <summary>
        /// Affects only the direction of the default sort. SetDefaultSortDescriptor reads it each
        /// time it runs, so a change applies only to descriptors built after it.
        /// </summary>
        public bool ChronologicalOrder
        {
            get { return m_ChronologicalOrder; }

            set
            {
                // The equality check only skips a redundant write. No change notification is
                // raised either way, so nothing here triggers a reload.
                if (m_ChronologicalOrder != value)
                {
                    m_ChronologicalOrder = value;
                }
            }
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Returns the ids of activities matching the current search text, filters and preset
        /// criteria, sorted by the current descriptor. The id attribute handed to BTActivity is
        /// always StandardAttributes.Id, whatever idAttribute holds.
        /// </summary>
        public override List<int> GetIds(Enum idAttribute = null)
        {
            return BTActivity.SearchActivityIds(
                Context,
                GetSortDescriptor(SortDescriptions, true),
                SearchString,
                Filters,
                m_PresetCriteria,
                StandardAttributes.Id);
        }

        /// <summary>
        /// Counts under criteria alone, because search text and filters are passed as null. An
        /// explicit criteria argument is used instead of the preset criteria, not combined with it.
        /// </summary>
        public override long GetRealCount(ICriteria criteria = null)
        {
            return BTActivity.CountActivities(
                Context,
                null,
                null,
                criteria ?? m_PresetCriteria);
        }
        #endregion

        #region Virtual

        /// <summary>
        /// Both branches add start time and then id in the same direction, so activities sharing a
        /// start time still come in a fixed order. Example: with ChronologicalOrder false, the
        /// latest start time comes first, and among equal start times the highest id comes first.
        /// </summary>
        protected override void SetDefaultSortDescriptor(SortDescriptor sortDescriptor)
        {
            if (ChronologicalOrder)
            {
                sortDescriptor.Add(IndexedDataEntity.Activity, IndexedActivityAttributes.StartTime, SortOrder.Ascending);
                sortDescriptor.Add(IndexedDataEntity.Activity, StandardAttributes.Id, SortOrder.Ascending);
            }
            else
            {
                sortDescriptor.Add(IndexedDataEntity.Activity, IndexedActivityAttributes.StartTime, SortOrder.Descending);
                sortDescriptor.Add(IndexedDataEntity.Activity, StandardAttributes.Id, SortOrder.Descending);
            }
        }

        /// <summary>
        /// Builds one page. The total is counted under the same search text, filters and preset
        /// criteria as the page query, so overallCount and the rows describe the same conditions.
        /// Example: startIndex 200 with count 50 asks for 50 rows following the first 200 of that
        /// ordering.
        /// </summary>
        protected override IList<IndexedObject<Activity>> LoadRange(int startIndex, int count, SortDescriptionCollection sortDescriptions, out int overallCount)
        {
            // The count comes back as a long and is narrowed to int for the out parameter.
            overallCount = (int)BTActivity.CountActivities(Context, SearchString, Filters, m_PresetCriteria);           

            // BTActivity takes the page size and start index as uint, page size first.
            var result = BTActivity.SearchActivities(Context, GetSortDescriptor(sortDescriptions, true), SearchString, Filters, m_PresetCriteria, null, (uint)count, (uint)startIndex);

            return result;
        }

        /// <summary>
        /// Most keys read attributes of the activity itself. The definition code, matter number and
        /// InfoBureauIdentifiant keys read other entities.
        /// </summary>
        protected override void FillAttributeMapping()
        {
            m_AttributesMapping.Add("Data.Id", new Tuple<Enum, Enum>(IndexedDataEntity.Activity, StandardAttributes.Id));
            m_AttributesMapping.Add("Data.PlanningId", new Tuple<Enum, Enum>(IndexedDataEntity.Activity, IndexedActivityAttributes.PlanningId));
            m_AttributesMapping.Add("Data.DefinitionCode", new Tuple<Enum, Enum>(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.Code));
            m_AttributesMapping.Add("Data.Description", new Tuple<Enum, Enum>(IndexedDataEntity.Activity, IndexedActivityAttributes.Description));
            m_AttributesMapping.Add("Data.EndTime", new Tuple<Enum, Enum>(IndexedDataEntity.Activity, IndexedActivityAttributes.EndTime));
            m_AttributesMapping.Add("Data.MatterNumber", new Tuple<Enum, Enum>(IndexedDataEntity.Matter, IndexedMatterAttributes.Number));
            m_AttributesMapping.Add("Data.StartTime", new Tuple<Enum, Enum>(IndexedDataEntity.Activity, IndexedActivityAttributes.StartTime));
            m_AttributesMapping.Add("Data.IsCompleted", new Tuple<Enum, Enum>(IndexedDataEntity.Activity, IndexedActivityAttributes.IsCompleted));
            m_AttributesMapping.Add("Data.IsImmutable", new Tuple<Enum, Enum>(IndexedDataEntity.Activity, IndexedActivityAttributes.IsImmutable));
            m_AttributesMapping.Add("Data.PlanifiedTime", new Tuple<Enum, Enum>(IndexedDataEntity.Activity, IndexedActivityAttributes.PlanifiedTime));
            m_AttributesMapping.Add("Data.RealTime", new Tuple<Enum, Enum>(IndexedDataEntity.Activity, IndexedActivityAttributes.RealTime));
            m_AttributesMapping.Add("Data.Honoraires", new Tuple<Enum, Enum>(IndexedDataEntity.Activity, IndexedActivityAttributes.Honoraires));
            m_AttributesMapping.Add("Data.Quantity", new Tuple<Enum, Enum>(IndexedDataEntity.Activity, IndexedActivityAttributes.Quantity));
            m_AttributesMapping.Add("Data.Debours", new Tuple<Enum, Enum>(IndexedDataEntity.Activity, IndexedActivityAttributes.Debours));
            m_AttributesMapping.Add("Data.TecDate", new Tuple<Enum, Enum>(IndexedDataEntity.Activity, IndexedActivityAttributes.TecDate));
            m_AttributesMapping.Add("Data.InfoBureauIdentifiant", new Tuple<Enum, Enum>(BusinessEntity.InfoBureau, InfoBureauAttributes.Identifiant));
        }
        #endregion
    }
}
