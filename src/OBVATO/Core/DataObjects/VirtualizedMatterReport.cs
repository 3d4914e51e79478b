/*
 * Pages MatterReportItem rows through BTMatter for a virtualized list. LoadRange returns a window
 * plus the total under the current search text, filters and preset criteria. GetIds and
 * GetRealCount query ids and counts the same way the other virtualized collections do. The default
 * order is matter number ascending, then id. Several mapped keys carry a null entity and a
 * report-specific attribute instead of a matter attribute.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Filter;

namespace OBVATO.Core.DataObjects
{
    public class VirtualizedMatterReport : VirtualizedObjectCollection<MatterReportItem>
    {
        #region Constructors
        public VirtualizedMatterReport(Context context, ICriteria presetCriteria = null)
            : base(context, presetCriteria)
        {
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Always requests StandardAttributes.Id, whatever idAttribute holds. The ids follow the
        /// current sort descriptor.
        /// </summary>
        public override List<int> GetIds(Enum idAttribute = null)
        {
            return BTMatter.GetMatterReportIds(
                Context,
                GetSortDescriptor(SortDescriptions, true),
                SearchString,
                Filters,
                m_PresetCriteria,
                StandardAttributes.Id);
        }

        /// <summary>
        /// Search text and filters are null here. An explicit criteria argument is used in place of
        /// the preset criteria.
        /// </summary>
        public override long GetRealCount(ICriteria criteria = null)
        {
            return BTMatter.GetMatterReportCount(
                Context,
                null,
                null,
                criteria ?? m_PresetCriteria);
        }
        #endregion

        #region Virtual
        /// <summary>
        /// Id follows the number as a second ascending key, so matters sharing a number keep a
        /// fixed order.
        /// </summary>
        protected override void SetDefaultSortDescriptor(SortDescriptor sortDescriptor)
        {
            sortDescriptor.Add(IndexedDataEntity.Matter, IndexedMatterAttributes.Number, SortOrder.Ascending);
            sortDescriptor.Add(IndexedDataEntity.Matter, StandardAttributes.Id, SortOrder.Ascending);            
        }

        /// <summary>
        /// Counts the whole match first and narrows the long to int. It then loads the window under
        /// the same conditions.
        /// </summary>
        protected override IList<MatterReportItem> LoadRange(int startIndex, int count, SortDescriptionCollection sortDescriptions, out int overallCount)
        {
            overallCount = (int)BTMatter.GetMatterReportCount(Context, SearchString, Filters, m_PresetCriteria);

            // Unlike the indexed collections, this passes count and startIndex as int, without a
            // uint cast.
            var result = BTMatter.GetMatterReportList(Context, GetSortDescriptor(sortDescriptions, true), SearchString, Filters, m_PresetCriteria, null, count, startIndex);

            return result;
        }

        /// <summary>
        /// Number, description, type, start, end, court number and id read the matter entity.
        /// Client, responsible and ERC actor names and InfoBureauIdentifiant use
        /// MatterReportAttributes with a null entity.
        /// </summary>
        protected override void FillAttributeMapping()
        {
            m_AttributesMapping.Add("Data.Id", new Tuple<Enum, Enum>(IndexedDataEntity.Matter, StandardAttributes.Id));
            m_AttributesMapping.Add("Data.Number", new Tuple<Enum, Enum>(IndexedDataEntity.Matter, IndexedMatterAttributes.Number));
            m_AttributesMapping.Add("Data.ClientName", new Tuple<Enum, Enum>(null, MatterReportAttributes.ClientName));
            m_AttributesMapping.Add("Data.Description", new Tuple<Enum, Enum>(IndexedDataEntity.Matter, IndexedMatterAttributes.Description));
            m_AttributesMapping.Add("Data.ResponsibleName", new Tuple<Enum, Enum>(null, MatterReportAttributes.ResponsibleName));
            m_AttributesMapping.Add("Data.ERCActorName", new Tuple<Enum, Enum>(null, MatterReportAttributes.ERCActorName));
            m_AttributesMapping.Add("Data.Type", new Tuple<Enum, Enum>(IndexedDataEntity.Matter, IndexedMatterAttributes.Type));
            m_AttributesMapping.Add("Data.Start", new Tuple<Enum, Enum>(IndexedDataEntity.Matter, IndexedMatterAttributes.Start));
            m_AttributesMapping.Add("Data.End", new Tuple<Enum, Enum>(IndexedDataEntity.Matter, IndexedMatterAttributes.End));
            m_AttributesMapping.Add("Data.InfoBureauIdentifiant", new Tuple<Enum, Enum>(null, MatterReportAttributes.InfoBureauIdentifiant));
            m_AttributesMapping.Add("Data.CourtNumber", new Tuple<Enum, Enum>(IndexedDataEntity.Matter, IndexedMatterAttributes.CourtNumber));
        }
        #endregion
    }
}
