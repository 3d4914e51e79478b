/*
 * Serves the account aging report as a paged, virtualized collection of AccountAgingReportItem
 * rows, and sends every id, count and page query to BTAccountAging. SupplierOnly, ReportType and
 * LimitDate are read on each call and forwarded unchanged, so they must be set before the
 * collection starts loading, and a later change only affects later queries. LoadRange takes the
 * filtered total and then one page, sorted by the given sort descriptions or by the report-type
 * default from SetDefaultSortDescriptor. FillAttributeMapping ties each Data.* binding path to a
 * report attribute.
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
    /// VirtualizedObjectCollection for Account Aging Report
    /// </summary>
    public class VirtualizedAccountAgingReport : VirtualizedObjectCollection<AccountAgingReportItem>
    {
        #region ctr
        public VirtualizedAccountAgingReport(Context context, ICriteria presetCriteria = null)
            : base(context, presetCriteria)
        { }
        #endregion ctr

        #region properties
        /// <summary>
        /// When true and ReportType is Client, the default sort uses the supplier number instead of
        /// the client number; the flag is also forwarded to every BTAccountAging query.
        /// </summary>
        public bool SupplierOnly { get; set; }
        /// <summary>
        /// Chooses the grouping of the report and, through SetDefaultSortDescriptor, its default
        /// sort key.
        /// </summary>
        public AccountAgingReportType ReportType { get; set; }
        /// <summary>
        /// Optional cut-off date passed to each query; null is forwarded as is.
        /// </summary>
        public DateTime? LimitDate { get; set; }
        #endregion properties

        #region override methods
        /// <summary>
        /// Returns row ids for the given entity, id attribute and alias, with the current search
        /// text, filters and preset criteria applied; unlike the override below, the caller chooses
        /// the entity and alias.
        /// </summary>
        public List<int> GetIds(Enum entity, Enum idAttribute, string alias)
        {
            return BTAccountAging.GetAccountAgingIds(
                this.SupplierOnly,
                this.ReportType,
                this.LimitDate,
                this.Context,
                entity,
                idAttribute,
                alias,
                null,
                this.SearchString,
                this.Filters,
                m_PresetCriteria);
        }

        /// <summary>
        /// Same query as the three-argument GetIds but with no entity and no alias, so only
        /// idAttribute (null by default) selects which id is returned.
        /// </summary>
        public override List<int> GetIds(Enum idAttribute = null)
        {
            return BTAccountAging.GetAccountAgingIds(
                this.SupplierOnly,
                this.ReportType,
                this.LimitDate,
                this.Context,
                null,
                idAttribute,
                null,
                null,
                this.SearchString,
                this.Filters,
                m_PresetCriteria);
        }

        /// <summary>
        /// Counts rows with no search text and no filters; a criteria argument replaces the preset
        /// criteria rather than being combined with it. The filtered count is taken in LoadRange.
        /// </summary>
        public override long GetRealCount(ICriteria criteria = null)
        {
            return BTAccountAging.GetAccountAgingReportCount(
                this.SupplierOnly,
                this.ReportType,
                this.LimitDate,
                this.Context,
                null,
                null,
                criteria ?? m_PresetCriteria);
        }
        #endregion Get Virtualized Objects 

        /// <summary>
        /// Adds one ascending key by report type: Client sorts by supplier or client number
        /// depending on SupplierOnly, Matter by matter number, and ERC and ERD by their name
        /// columns with a null entity. Any other report type adds no default key.
        /// </summary>
        protected override void SetDefaultSortDescriptor(SortDescriptor sortDescriptor)
        {
            if (this.ReportType == AccountAgingReportType.Client)
            {
                if (this.SupplierOnly)
                    sortDescriptor.Add(IndexedDataEntity.Supplier, IndexedSupplierAttributes.Number, SortOrder.Ascending);
                else
                    sortDescriptor.Add(IndexedDataEntity.Client, IndexedClientAttributes.Number, SortOrder.Ascending);
            }
            else if (this.ReportType == AccountAgingReportType.Matter)
                sortDescriptor.Add(IndexedDataEntity.Matter, IndexedMatterAttributes.Number, SortOrder.Ascending);
            else if (this.ReportType == AccountAgingReportType.ERC)
                sortDescriptor.Add(null, AccountAgingReportAttributes.ERCName, SortOrder.Ascending);
            else if (this.ReportType == AccountAgingReportType.ERD)
                sortDescriptor.Add(null, AccountAgingReportAttributes.ERDName, SortOrder.Ascending);
        }

        /// <summary>
        /// Fills overallCount from the count that includes search text and filters, then loads the
        /// page. Both indexes are cast to uint, so they must not be negative; for example
        /// startIndex 100 and count 50 asks for rows 100 to 149 in the sorted order.
        /// </summary>
        protected override IList<AccountAgingReportItem> LoadRange(int startIndex, int count, SortDescriptionCollection sortDescriptions, out int overallCount)
        {
            overallCount = (int)BTAccountAging.GetAccountAgingReportCount(
                this.SupplierOnly,
                this.ReportType,
                this.LimitDate,
                this.Context,
                this.SearchString,
                this.Filters,
                m_PresetCriteria);

            // The page uses the same search text, filters and preset criteria as the count just
            // taken, so the total and the pages describe the same rows.
            return BTAccountAging.GetAccountAgingReport(
                this.SupplierOnly,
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
        }

        /// <summary>
        /// Maps each Data.* binding path of AccountAgingReportItem to a report attribute; every
        /// entry uses a null entity, the same form SetDefaultSortDescriptor uses for the ERC and
        /// ERD names. Aging_0 to Aging_9 are ten aging columns followed by AgingTotal.
        /// </summary>
        protected override void FillAttributeMapping()
        {
            m_AttributesMapping.Add("Data.MatterNumber", new Tuple<Enum, Enum>(null, AccountAgingReportAttributes.MatterNumber));
            m_AttributesMapping.Add("Data.MatterDescription", new Tuple<Enum, Enum>(null, AccountAgingReportAttributes.MatterDescription));
            m_AttributesMapping.Add("Data.Facturation", new Tuple<Enum, Enum>(null, AccountAgingReportAttributes.Facturation));
            m_AttributesMapping.Add("Data.ERDName", new Tuple<Enum, Enum>(null, AccountAgingReportAttributes.ERDName));
            m_AttributesMapping.Add("Data.ERCName", new Tuple<Enum, Enum>(null, AccountAgingReportAttributes.ERCName));
            m_AttributesMapping.Add("Data.ClientNumber", new Tuple<Enum, Enum>(null, AccountAgingReportAttributes.ClientNumber));
            m_AttributesMapping.Add("Data.ClientName", new Tuple<Enum, Enum>(null, AccountAgingReportAttributes.ClientName));
            m_AttributesMapping.Add("Data.Aging_0", new Tuple<Enum, Enum>(null, AccountAgingReportAttributes.Aging_0));
            m_AttributesMapping.Add("Data.Aging_1", new Tuple<Enum, Enum>(null, AccountAgingReportAttributes.Aging_1));
            m_AttributesMapping.Add("Data.Aging_2", new Tuple<Enum, Enum>(null, AccountAgingReportAttributes.Aging_2));
            m_AttributesMapping.Add("Data.Aging_3", new Tuple<Enum, Enum>(null, AccountAgingReportAttributes.Aging_3));
            m_AttributesMapping.Add("Data.Aging_4", new Tuple<Enum, Enum>(null, AccountAgingReportAttributes.Aging_4));
            m_AttributesMapping.Add("Data.Aging_5", new Tuple<Enum, Enum>(null, AccountAgingReportAttributes.Aging_5));
            m_AttributesMapping.Add("Data.Aging_6", new Tuple<Enum, Enum>(null, AccountAgingReportAttributes.Aging_6));
            m_AttributesMapping.Add("Data.Aging_7", new Tuple<Enum, Enum>(null, AccountAgingReportAttributes.Aging_7));
            m_AttributesMapping.Add("Data.Aging_8", new Tuple<Enum, Enum>(null, AccountAgingReportAttributes.Aging_8));
            m_AttributesMapping.Add("Data.Aging_9", new Tuple<Enum, Enum>(null, AccountAgingReportAttributes.Aging_9));
            m_AttributesMapping.Add("Data.AgingTotal", new Tuple<Enum, Enum>(null, AccountAgingReportAttributes.AgingTotal));
            m_AttributesMapping.Add("Data.HasOpenCollection", new Tuple<Enum, Enum>(null, AccountAgingReportAttributes.HasOpenCollection));
            m_AttributesMapping.Add("Data.InfoBureauIdentifiant", new Tuple<Enum, Enum>(null, AccountAgingReportAttributes.InfoBureauIdentifiant));
        }
    }
}
