/*
 * Serves the time sheet report as a virtualized collection of TimeSheetReportItem rows, querying
 * ids, counts and pages through BTTimeSheet. LoadRange reads the filtered total and then one page
 * in the chosen sort, with the most recent entries first by default. Every attribute mapping and
 * default sort key uses a null entity, so all columns are addressed as report attributes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataAccess.Attributes;
using OBVATO.Core.DataAccess.DbInterface;
using OBVATO.Core.Filter;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// VirtualizedObjectCollection for TimeSheet report
    /// </summary>
    public class VirtualizedTimeSheetReport : VirtualizedObjectCollection<TimeSheetReportItem>
    {
        #region ctr
        public VirtualizedTimeSheetReport(Context context, ICriteria presetCriteria = null)
            : base(context, presetCriteria)
        { }
        #endregion ctr

        #region override methods
        /// <summary>
        /// Returns ids for the current search text, filters and preset criteria. No sort descriptor
        /// is passed, so BTTimeSheet decides the order of the ids, and idAttribute (null by
        /// default) is forwarded unchanged.
        /// </summary>
        public override List<int> GetIds(Enum idAttribute = null)
        {
            return BTTimeSheet.GetTimeSheetReportIds(this.Context,
                null,
                SearchString,
                Filters,
                m_PresetCriteria,
                idAttribute);
        }

        /// <summary>
        /// Unfiltered count: search text and filters are null, and a criteria argument replaces the
        /// preset criteria.
        /// </summary>
        public override long GetRealCount(ICriteria criteria = null)
        {
            return BTTimeSheet.GetTimeSheetReportCount(this.Context,
                null,
                null,
                criteria ?? m_PresetCriteria);
        }
        #endregion Get Virtualized Objects 

        /// <summary>
        /// Most recent OccurredOn first. ActivityId is a second key so that entries with the same
        /// OccurredOn keep one order across pages.
        /// </summary>
        protected override void SetDefaultSortDescriptor(SortDescriptor sortDescriptor)
        {
            sortDescriptor.Add(null, TimeSheetReportAttributes.OccurredOn, SortOrder.Descending);
            sortDescriptor.Add(null, TimeSheetReportAttributes.ActivityId, SortOrder.Descending);
        }

        /// <summary>
        /// Takes the filtered total, then count rows from startIndex with the same search text,
        /// filters and preset criteria, sorted by the given descriptions or by the default above.
        /// </summary>
        protected override IList<TimeSheetReportItem> LoadRange(int startIndex, int count, SortDescriptionCollection sortDescriptions, out int overallCount)
        {
            overallCount = (int)BTTimeSheet.GetTimeSheetReportCount(this.Context,
                SearchString,
                Filters,
                m_PresetCriteria);

            return BTTimeSheet.GetTimeSheetReport(this.Context,
                GetSortDescriptor(sortDescriptions, true),
                SearchString,
                Filters,
                m_PresetCriteria,
                null,
                count,
                startIndex);
        }

        /// <summary>
        /// Maps each Data.* binding path of TimeSheetReportItem to a report column. Outlay, fee and
        /// time each have separate billable and non-billable columns.
        /// </summary>
        protected override void FillAttributeMapping()
        {
            m_AttributesMapping.Add("Data.ActorName", new Tuple<Enum, Enum>(null, TimeSheetReportAttributes.ActorName));
            m_AttributesMapping.Add("Data.InfoBureauIdentifiant", new Tuple<Enum, Enum>(null, TimeSheetReportAttributes.InfoBureauIdentifiant));
            m_AttributesMapping.Add("Data.MatterNumber", new Tuple<Enum, Enum>(null, TimeSheetReportAttributes.MatterNumber));
            m_AttributesMapping.Add("Data.MatterFullDescription", new Tuple<Enum, Enum>(null, TimeSheetReportAttributes.MatterFullDescription));
            m_AttributesMapping.Add("Data.DefinitionCode", new Tuple<Enum, Enum>(null, TimeSheetReportAttributes.DefinitionCode));
            m_AttributesMapping.Add("Data.Description", new Tuple<Enum, Enum>(null, TimeSheetReportAttributes.Description));
            m_AttributesMapping.Add("Data.ElapsedTime", new Tuple<Enum, Enum>(null, TimeSheetReportAttributes.ElapsedTime));
            m_AttributesMapping.Add("Data.OccurredOn", new Tuple<Enum, Enum>(null, TimeSheetReportAttributes.OccurredOn));
            m_AttributesMapping.Add("Data.FeeCode", new Tuple<Enum, Enum>(null, TimeSheetReportAttributes.FeeCode));
            m_AttributesMapping.Add("Data.TotalValue", new Tuple<Enum, Enum>(null, TimeSheetReportAttributes.TotalValue));
            m_AttributesMapping.Add("Data.Note", new Tuple<Enum, Enum>(null, TimeSheetReportAttributes.Note));
            m_AttributesMapping.Add("Data.Quantity", new Tuple<Enum, Enum>(null, TimeSheetReportAttributes.Quantity));
            m_AttributesMapping.Add("Data.UnitPrice", new Tuple<Enum, Enum>(null, TimeSheetReportAttributes.UnitPrice));
            m_AttributesMapping.Add("Data.OutlayBillable", new Tuple<Enum, Enum>(null, TimeSheetReportAttributes.OutlayBillable));
            m_AttributesMapping.Add("Data.OutlayNonBillable", new Tuple<Enum, Enum>(null, TimeSheetReportAttributes.OutlayNonBillable));
            m_AttributesMapping.Add("Data.FeeBillable", new Tuple<Enum, Enum>(null, TimeSheetReportAttributes.FeeBillable));
            m_AttributesMapping.Add("Data.FeeNonBillable", new Tuple<Enum, Enum>(null, TimeSheetReportAttributes.FeeNonBillable));
            m_AttributesMapping.Add("Data.TimeBillable", new Tuple<Enum, Enum>(null, TimeSheetReportAttributes.TimeBillable));
            m_AttributesMapping.Add("Data.TimeNonBillable", new Tuple<Enum, Enum>(null, TimeSheetReportAttributes.TimeNonBillable));
            m_AttributesMapping.Add("Data.ChronoCalculatedTime", new Tuple<Enum, Enum>(null, TimeSheetReportAttributes.ChronoCalculatedTime));
        }
    }
}
