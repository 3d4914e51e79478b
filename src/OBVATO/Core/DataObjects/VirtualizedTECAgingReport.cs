/*
 * Serves the TEC aging report as a virtualized collection of TECAgingReportItem rows, with ids,
 * counts and pages all coming from BTTEC. ReportType and LimitDate are read on every call, so they
 * must be set before loading; ReportType also picks the default sort. GetEmployeeActorIds runs the
 * same id query but passes a select built by DATECAgingByEmployeeReport for the employee id, where
 * the other id queries pass null. LoadRange reads the filtered total and then one page.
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
    public class VirtualizedTECAgingReport : VirtualizedObjectCollection<TECAgingReportItem>
    {
        #region ctr
        public VirtualizedTECAgingReport(Context context, ICriteria presetCriteria = null)
            : base(context, presetCriteria)
        { }
        #endregion ctr

        #region properties
        /// <summary>
        /// Chooses the grouping of the report and, through SetDefaultSortDescriptor, its default
        /// sort key.
        /// </summary>
        public TECAgingReportType ReportType { get; set; }
        /// <summary>
        /// Optional cut-off date forwarded to every BTTEC call; null is passed through as is.
        /// </summary>
        public DateTime? LimitDate { get; set; }
        #endregion properties

        /// <summary>
        /// Returns employee ids for the current search text, filters and preset criteria. It
        /// supplies the employee id select as the last argument to GetTECAgingIds and leaves the
        /// entity, id attribute and alias null.
        /// </summary>
        public List<int> GetEmployeeActorIds()
        {
            // The helper report is created only to write its employee id selection into a query
            // builder on the same storage.
            DATECAgingByEmployeeReport tmpReport = new DATECAgingByEmployeeReport(this.Context.Storage);
            QueryBuilder sb = this.Context.Storage.CreateQueryBuilder();
            tmpReport.AppendEmployeeId(sb, TECAgingReportAttributes.EmployeeId);
            // Trailing semicolons are removed from the generated text, so that it can be placed
            // inside another statement as a literal.
            Litteral tmpSelect = new Litteral(sb.CommandText.TrimEnd(new char[] { ';' }));

            return BTTEC.GetTECAgingIds(this.ReportType,
                this.LimitDate,
                this.Context,
                null,
                null,
                null,
                null,
                this.SearchString,
                this.Filters,
                m_PresetCriteria,
                tmpSelect);
        }

        #region override methods
        /// <summary>
        /// Id query in which the caller picks the entity, id attribute and alias; the final null
        /// means no extra select, unlike GetEmployeeActorIds.
        /// </summary>
        public List<int> GetIds(Enum entity, Enum idAttribute, string alias)
        {
            return BTTEC.GetTECAgingIds(
                this.ReportType, 
                this.LimitDate, 
                this.Context, 
                entity, 
                idAttribute, 
                alias, 
                null, 
                this.SearchString, 
                this.Filters, 
                m_PresetCriteria,
                null);
        }

        /// <summary>
        /// Same as the three-argument GetIds with no entity and no alias, so idAttribute alone
        /// chooses the id column.
        /// </summary>
        public override List<int> GetIds(Enum idAttribute = null)
        {
            return BTTEC.GetTECAgingIds(
                this.ReportType,
                this.LimitDate,
                this.Context,
                null,
                idAttribute,
                null,
                null,
                this.SearchString,
                this.Filters,
                m_PresetCriteria,
                null);
        }

        /// <summary>
        /// Counts with no search text and no filters; a criteria argument replaces the preset
        /// criteria rather than being merged with it.
        /// </summary>
        public override long GetRealCount(ICriteria criteria = null)
        {
            return BTTEC.GetTECAgingReportCount(
                this.ReportType,
                this.LimitDate,
                this.Context,
                null,
                null,
                criteria ?? m_PresetCriteria);
        }
        #endregion Get Virtualized Objects 

        /// <summary>
        /// Adds one ascending key for each report type and two for EmployeeMatter; a null entity
        /// marks a report column such as a name. Report types not listed here get no default key.
        /// </summary>
        protected override void SetDefaultSortDescriptor(SortDescriptor sortDescriptor)
        {
            if (this.ReportType == TECAgingReportType.Client)
                sortDescriptor.Add(IndexedDataEntity.Client, IndexedClientAttributes.Number, SortOrder.Ascending);
            else if (this.ReportType == TECAgingReportType.Matter)
                sortDescriptor.Add(IndexedDataEntity.Matter, IndexedMatterAttributes.Number, SortOrder.Ascending);
            else if (this.ReportType == TECAgingReportType.ERC)
                sortDescriptor.Add(null, TECAgingReportAttributes.ERCName, SortOrder.Ascending);
            else if (this.ReportType == TECAgingReportType.ERD)
                sortDescriptor.Add(null, TECAgingReportAttributes.ERDName, SortOrder.Ascending);
            else if (this.ReportType == TECAgingReportType.Employee)
                sortDescriptor.Add(null, TECAgingReportAttributes.EmployeeName, SortOrder.Ascending);
            else if (this.ReportType == TECAgingReportType.EmployeeMatter)
            {
                // Matter number comes first, then employee name within each matter; for example,
                // matter 100 lists its employees alphabetically before matter 101 starts.
                sortDescriptor.Add(IndexedDataEntity.Matter, IndexedMatterAttributes.Number, SortOrder.Ascending);
                sortDescriptor.Add(null, TECAgingReportAttributes.EmployeeName, SortOrder.Ascending);
            }
        }

        /// <summary>
        /// Fills overallCount with the filtered total, then loads count rows from startIndex. Both
        /// values are cast to uint, so they must not be negative.
        /// </summary>
        protected override IList<TECAgingReportItem> LoadRange(int startIndex, int count, SortDescriptionCollection sortDescriptions, out int overallCount)
        {
            overallCount = (int)BTTEC.GetTECAgingReportCount(
                this.ReportType,
                this.LimitDate,
                this.Context,
                this.SearchString,
                this.Filters,
                m_PresetCriteria);

            IList<TECAgingReportItem> x = BTTEC.GetTECAgingReport(
                this.ReportType,
                this.LimitDate,
                this.Context,
                GetSortDescriptor(sortDescriptions, true),
                this.SearchString,
                this.Filters,
                m_PresetCriteria,
                null,
                (uint)count,
                (uint)startIndex);

            return x;
        }

        /// <summary>
        /// Maps each Data.* binding path of TECAgingReportItem to a report column, all with a null
        /// entity. Alongside the aging columns it adds fee and outlay totals and the employee name.
        /// </summary>
        protected override void FillAttributeMapping()
        {
             m_AttributesMapping.Add("Data.MatterNumber", new Tuple<Enum, Enum>(null, TECAgingReportAttributes.MatterNumber));
             m_AttributesMapping.Add("Data.MatterDescription", new Tuple<Enum, Enum>(null, TECAgingReportAttributes.MatterDescription));
             m_AttributesMapping.Add("Data.Facturation", new Tuple<Enum, Enum>(null, TECAgingReportAttributes.Facturation));
             m_AttributesMapping.Add("Data.ERDName", new Tuple<Enum, Enum>(null, TECAgingReportAttributes.ERDName));
             m_AttributesMapping.Add("Data.ERCName", new Tuple<Enum, Enum>(null, TECAgingReportAttributes.ERCName));
             m_AttributesMapping.Add("Data.ClientNumber", new Tuple<Enum, Enum>(null, TECAgingReportAttributes.ClientNumber));
             m_AttributesMapping.Add("Data.ClientName", new Tuple<Enum, Enum>(null, TECAgingReportAttributes.ClientName));
             m_AttributesMapping.Add("Data.Aging_0", new Tuple<Enum, Enum>(null, TECAgingReportAttributes.Aging_0));
             m_AttributesMapping.Add("Data.Aging_1", new Tuple<Enum, Enum>(null, TECAgingReportAttributes.Aging_1));
             m_AttributesMapping.Add("Data.Aging_2", new Tuple<Enum, Enum>(null, TECAgingReportAttributes.Aging_2));
             m_AttributesMapping.Add("Data.Aging_3", new Tuple<Enum, Enum>(null, TECAgingReportAttributes.Aging_3));
             m_AttributesMapping.Add("Data.Aging_4", new Tuple<Enum, Enum>(null, TECAgingReportAttributes.Aging_4));
             m_AttributesMapping.Add("Data.Aging_5", new Tuple<Enum, Enum>(null, TECAgingReportAttributes.Aging_5));
             m_AttributesMapping.Add("Data.Aging_6", new Tuple<Enum, Enum>(null, TECAgingReportAttributes.Aging_6));
             m_AttributesMapping.Add("Data.Aging_7", new Tuple<Enum, Enum>(null, TECAgingReportAttributes.Aging_7));
             m_AttributesMapping.Add("Data.Aging_8", new Tuple<Enum, Enum>(null, TECAgingReportAttributes.Aging_8));
             m_AttributesMapping.Add("Data.Aging_9", new Tuple<Enum, Enum>(null, TECAgingReportAttributes.Aging_9));
             m_AttributesMapping.Add("Data.AgingTotal", new Tuple<Enum, Enum>(null, TECAgingReportAttributes.AgingTotal));
             m_AttributesMapping.Add("Data.FeeTotal", new Tuple<Enum, Enum>(null, TECAgingReportAttributes.FeeTotal));
             m_AttributesMapping.Add("Data.OutlayTotal", new Tuple<Enum, Enum>(null, TECAgingReportAttributes.OutlayTotal));
             m_AttributesMapping.Add("Data.InfoBureauIdentifiant", new Tuple<Enum, Enum>(null, TECAgingReportAttributes.InfoBureauIdentifiant));
             m_AttributesMapping.Add("Data.EmployeeName", new Tuple<Enum, Enum>(null, TECAgingReportAttributes.EmployeeName));
        }
    }
}
