/*
 * Computes a single row of invoiced-activity totals: summed activity quantity plus outlay,
 * billable time, non-billable time, pro bono time and fixed and hourly fee amounts. BuildLoadQuery
 * writes the SELECT list by asking a lazily built DAInvoicedActivityBaseReport to append each sum
 * expression, passing each one a set of pricing-mode ids. It then adds its own FROM clause and the
 * report's default WHERE, and ANDs on any caller criteria. The FROM clause joins three actor
 * tables under the alias names DATECReport declares, the same names DATECReport's employee
 * coalesce helpers read.
 */
using System.Linq;
using OBVATO.Classes;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Core.Subscriber;

namespace OBVATO.Core.DataAccess
{
    #region object

    /// <summary>
    /// Aggregation data access under the "teca" prefix whose result columns are
    /// InvoicedActivityAggregateAttributes; the invoiced-only flag given at construction is handed
    /// on to the report helper.
    /// </summary>
    internal class DAInvoicedActivityAggregate : DataAccessAggregation
    {
        #region Constants

        public const string c_Prefix = "teca";

        #endregion

        #region Fields

        /// <summary>
        /// Built on the first read of DAReport and reused afterwards, so it keeps the invoiced-only
        /// value that held at that moment.
        /// </summary>
        DAInvoicedActivityBaseReport m_DAReport;

        #endregion

        #region Constructor

        public DAInvoicedActivityAggregate(DbStorage storage, bool invoicedOnly)
            : base(storage, c_Prefix, typeof(InvoicedActivityAggregateAttributes))
        {
            this.IsInvoicedOnlyReport = invoicedOnly;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Setting this after DAReport has been read does not reach the cached report, which
        /// received the bool value when it was built.
        /// </summary>
        public bool IsInvoicedOnlyReport
        {
            set;
            get;
        }

        #endregion

        #region Virtual functions

        protected override QueryBuilder BuildLoadQuery(ICriteria criteria)
        {
            var query = Storage.CreateQueryBuilder();

            query += "SELECT ";
            // Sums the raw activity quantity over every joined row; the sums after it are produced
            // by DAReport, and the pricing-mode ids passed to each call set which modes that sum
            // covers, e.g. flat rate, hourly and legal aid for billable time against the two pro
            // bono modes.
            query += query.AggregateFunction(AggregateFunctions.Sum, Column(IndexedDataEntity.Activity, IndexedActivityAttributes.Quantity), Column(InvoicedActivityAggregateAttributes.SumQuantity));
            query += ",";

            // Get aggregate expression for outlay table
            DAReport.AppendOutlayAmount(query, Column(InvoicedActivityAggregateAttributes.SumOutlay));
            query += ", ";

            // Get aggregate expression for billable time table
            DAReport.AppenTimeAmount(query, Column(InvoicedActivityAggregateAttributes.SumTimeBillable), true, new int[] { PricingModeIds.FlatRate, PricingModeIds.HourlyRate, PricingModeIds.LegalAid });
            query += ", ";

            // Get aggregate expression for Non billable time table
            DAReport.AppenTimeAmount(query, Column(InvoicedActivityAggregateAttributes.SumTimeNonBillable), false, PricingModeIds.NonBillable);
            query += ", ";

            // Get aggregate expression for probono time table
            DAReport.AppenTimeAmount(query, Column(InvoicedActivityAggregateAttributes.SumTimePB), true, new int[] { PricingModeIds.ProbonoExludeOutlay, PricingModeIds.ProbonoWithOutlay });
            query += ", ";

            // Get aggregate expression for billable fee fixed table 
            DAReport.AppendFeeAmount(query, Column(InvoicedActivityAggregateAttributes.SumFeeBillableFixed), true, new int[] { PricingModeIds.FlatRate, PricingModeIds.LegalAid});
            query += ", ";

            // Get aggregate expression for billable fee hourly table
            DAReport.AppendFeeAmount(query, Column(InvoicedActivityAggregateAttributes.SumFeeBillableHourly), true, PricingModeIds.HourlyRate);

            query += "FROM ";

            // from table
            AppendFromTable(query);

            query += "WHERE ";
            DAReport.AppendDefaultWhere(query);

            // A null or empty criteria leaves only the report's default WHERE; otherwise the
            // criteria is rendered against this instance's column mapping and ANDed on.
            if (criteria != null && !criteria.IsEmpty)
                query += " AND " + criteria.ToString(this);

            return query;
        }

        /// <summary>
        /// Starts the join set at the activity table. Time entries are left-joined with the
        /// not-deleted test inside ON, so an activity whose time rows are missing or deleted still
        /// yields a row with null time columns instead of being dropped.
        /// </summary>
        private void AppendFromTable(QueryBuilder queryBuilder)
        {
            queryBuilder += TableName(IndexedDataEntity.Activity);
            queryBuilder += $"LEFT JOIN {TableName(EventEntity.ActivityTime)} ON {Column(EventEntity.ActivityTime, ActivityTimeAttributes.ActivityId)} = {Column(IndexedDataEntity.Activity, StandardAttributes.Id)} AND {Column(EventEntity.ActivityTime, TrackingAttributes.Deleted)} = false ";
            queryBuilder += $"JOIN {TableName(EventEntity.ActivityDefinition)} ON {Column(EventEntity.ActivityDefinition, StandardAttributes.Id)} = {Column(IndexedDataEntity.Activity, IndexedActivityAttributes.DefinitionId)}";
            queryBuilder += $"JOIN {TableName(IndexedDataEntity.Matter)} ON {Column(IndexedDataEntity.Matter, StandardAttributes.Id)} = {Column(IndexedDataEntity.Activity, IndexedActivityAttributes.MatterId)}";
            queryBuilder += $"JOIN {TableName(BusinessEntity.InfoBureau)} ON {Column(BusinessEntity.InfoBureau, StandardAttributes.Id)} = {Column(IndexedDataEntity.Matter, IndexedMatterAttributes.InfoBureauId)}";
            // Left joins keep activities that have no invoice transaction or no classification
            // item for their definition's code type.
            queryBuilder += $"LEFT JOIN {TableName(IndexedDataEntity.SubLedgerTransaction)} ON {Column(IndexedDataEntity.SubLedgerTransaction, StandardAttributes.Id)} = {Column(IndexedDataEntity.Activity, IndexedActivityAttributes.InvoiceId)}";
            queryBuilder += $"LEFT JOIN {TableName(ListEntity.ClassificationItem)} ON {Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.CodeType)} = {Column(ListEntity.ClassificationItem, StandardAttributes.Id)}";
            queryBuilder += $"LEFT JOIN {TableName(IndexedDataEntity.Actor)} AS {DATECReport.c_TimeEntryActorAlias} ON {Column(DATECReport.c_TimeEntryActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id)} = {Column(EventEntity.ActivityTime, ActivityTimeAttributes.ActorId)}";
            // The [1] subscript takes the first element of the assignee id array, since PostgreSQL
            // arrays are one-based; together the three actor aliases let an employee be found from
            // the time entry, the first assignee or the matter's responsible actor.
            queryBuilder += $"LEFT JOIN {TableName(IndexedDataEntity.Actor)} AS {DATECReport.c_FirstAssigneeActorAlias} ON {Column(DATECReport.c_FirstAssigneeActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id)} = {Column(IndexedDataEntity.Activity, IndexedActivityAttributes.AssigneeActorIds)}[1]";
            queryBuilder += $"LEFT JOIN {TableName(IndexedDataEntity.Actor)} AS {DATECReport.c_ERDActorAlias} ON {Column(DATECReport.c_ERDActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id)} = {Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ResponsibleId)}";
        }

        public DAInvoicedActivityBaseReport DAReport
        {
            get
            {
                // Lazy creation: the helper is marked grouped so its expressions fit this
                // aggregate query.
                if (m_DAReport == null)
                {
                    m_DAReport = new DAInvoicedActivityBaseReport(Storage, IsInvoicedOnlyReport);
                    m_DAReport.IsGrouped = true;
                    m_DAReport.IsInvoicedOnlyReport = IsInvoicedOnlyReport;
                }

                return m_DAReport;
            }
        }
        #endregion

    }

    #endregion
}
