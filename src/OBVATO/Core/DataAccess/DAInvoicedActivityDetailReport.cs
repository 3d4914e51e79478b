/*
 * Builds the SQL for a detailed invoiced-activity report, where each row joins an activity with
 * its time entry, fee, office, matter, client and responsible actors, activity definition, invoice
 * and employee. The select list is assembled by appending fragments to one shared QueryBuilder,
 * mixing inline column expressions with helper calls from the base report class. The count query
 * wraps the base class's virtual table query and extends its condition with the caller's criteria.
 * The default sort puts the most recent activities first.
 */
using System;
using System.Collections.Generic;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    class DAInvoicedActivityDetailReport : DAInvoicedActivityBaseReport
    {
        /// <summary>
        /// The isInvoicedOnly flag is passed unchanged to the base report, which decides how it
        /// narrows the rows.
        /// </summary>
        public DAInvoicedActivityDetailReport(DbStorage storage, bool isInvoicedOnly)
        : base(storage, isInvoicedOnly)
        { }

        /// <summary>
        /// Each source column is aliased to an InvoicedActivityReportAttributes name, so readers
        /// and the default sort see report names whatever table a value came from.
        /// </summary>
        public override void AppendSelectQuery(QueryBuilder queryBuilder)
        {
            queryBuilder += "SELECT "
                + Column(IndexedDataEntity.Activity, StandardAttributes.Id, true)
                + " AS " + Column(InvoicedActivityReportAttributes.ActivityId)
                + ", " + Column(IndexedDataEntity.Activity, IndexedActivityAttributes.Description, true)
                + " AS " + Column(InvoicedActivityReportAttributes.Description)
                + ", " + Column(IndexedDataEntity.Activity, IndexedActivityAttributes.State, true)
                + " AS " + Column(InvoicedActivityReportAttributes.State)
                + ", " + Column(IndexedDataEntity.Activity, IndexedActivityAttributes.Quantity, true)
                + " AS " + Column(InvoicedActivityReportAttributes.Quantity)
                + ", " + Column(EventEntity.Activity,  ActivityAttributes.UnitPrice, true)
                + " AS " + Column(InvoicedActivityReportAttributes.UnitPrice)
                + ", " + Column(EventEntity.ActivityTime, StandardAttributes.Id, true)
                + " AS " + Column(InvoicedActivityReportAttributes.TimeEntryId)
                + ", " + Column(EventEntity.ActivityTime, ActivityTimeAttributes.ElapsedTime, true)
                + " AS " + Column(InvoicedActivityReportAttributes.ElapsedTime)
                + ", " + Column(BusinessEntity.Fee, StandardAttributes.Id, true)
                + " AS " + Column(InvoicedActivityReportAttributes.FeeId)
                + ", " + Column(EventEntity.ActivityTime, ActivityTimeAttributes.FeeRate, true)
                + " AS " + Column(InvoicedActivityReportAttributes.FeeRate)
                + ", " + Column(BusinessEntity.Fee, FeeAttributes.Code, true)
                + " AS " + Column(InvoicedActivityReportAttributes.FeeCode);
            // The previous fragment ended without a separator, so this one opens with ", "; keep
            // that pairing when moving columns between fragments.
            queryBuilder += ", " + Column(BusinessEntity.InfoBureau, StandardAttributes.Id, true)
                + " AS " + Column(InvoicedActivityReportAttributes.InfoBureauId)
                + ", " + Column(BusinessEntity.InfoBureau, InfoBureauAttributes.Identifiant, true)
                + " AS " + Column(InvoicedActivityReportAttributes.InfoBureauIdentifiant)
                + ", " + Column(IndexedDataEntity.Matter, StandardAttributes.Id, true)
                + " AS " + Column(InvoicedActivityReportAttributes.MatterId)
                + ", " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.PricingMode, true)
                + " AS " + Column(InvoicedActivityReportAttributes.PricingMode)
                + ", " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ERCActorId, true)
                + " AS " + Column(InvoicedActivityReportAttributes.ERCActorId)
                + ", " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ResponsibleId, true)
                + " AS " + Column(InvoicedActivityReportAttributes.ERDActorId)
                + ", " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Number, true)
                + " AS " + Column(InvoicedActivityReportAttributes.MatterNumber)
                + ", ";

            AppendMatterFullDescription(queryBuilder, InvoicedActivityReportAttributes.MatterDescription);

            // The client name and the ERD actor name both read the Actor name column, but through
            // different table aliases, so each role resolves to its own actor row.
            queryBuilder += ", " + Column(c_MatterClientActorAlias, IndexedDataEntity.Actor, IndexedActorAttributes.Name)
                + " AS " + Column(InvoicedActivityReportAttributes.ClientName);

            queryBuilder += ", " + Column(c_ERDActorAlias, IndexedDataEntity.Actor, IndexedActorAttributes.Name)
                + " AS " + Column(InvoicedActivityReportAttributes.ERDActorName);

            queryBuilder += ", " + Column(EventEntity.ActivityDefinition, StandardAttributes.Id, true)
                + " AS " + Column(InvoicedActivityReportAttributes.DefinitionId)
                + ", " + Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.Code, true)
                + " AS " + Column(InvoicedActivityReportAttributes.DefinitionCode)
                + ", " + Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.Color, true)
                + " AS " + Column(InvoicedActivityReportAttributes.DefinitionColor)
                + ", " + Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsLegalFees, true)
                + " AS " + Column(InvoicedActivityReportAttributes.IsLegalFees)
                + ", " + Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsFacturable, true)
                + " AS " + Column(InvoicedActivityReportAttributes.Billable)
                + ", " + Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsOutlay, true)
                + " AS " + Column(InvoicedActivityReportAttributes.IsOutlay)
                + ", ";

            AppendOccuredOn(queryBuilder, InvoicedActivityReportAttributes.OccurredOn);
            
            queryBuilder += ", " + Column(IndexedDataEntity.Activity, IndexedActivityAttributes.EndTime, true)
                + " AS " + Column(InvoicedActivityReportAttributes.EndTime);

            queryBuilder += ", " + Column(IndexedDataEntity.SubLedgerTransaction, StandardAttributes.Id, true)
                + " AS " + Column(InvoicedActivityReportAttributes.InvoiceId)
                + ", " + Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Date, true)
                + " AS " + Column(InvoicedActivityReportAttributes.InvoiceDate)
                + ", " + Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Number, true)
                + " AS " + Column(InvoicedActivityReportAttributes.InvoiceNumber)
                + ", " + Column(IndexedDataEntity.Activity, IndexedActivityAttributes.PricingModeSystemId, true)
                + " AS " + Column(InvoicedActivityReportAttributes.InvoicePriceMode);

            // COALESCE turns a NULL transaction type into 0, for example when no sub-ledger
            // transaction is linked to the activity.
            queryBuilder += ", COALESCE(" + Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Type, true)
                + ",0) AS " + Column(InvoicedActivityReportAttributes.InvoiceType);

            queryBuilder += ", " + Column(IndexedDataEntity.Activity, IndexedActivityAttributes.TecDate, true)
                + " AS " + Column(InvoicedActivityReportAttributes.TecDate);

            // The separator is added before the employee helpers, which write just an expression
            // and alias.
            queryBuilder += ", ";
            AppendEmployeeId(queryBuilder, InvoicedActivityReportAttributes.EmployeeId);

            queryBuilder += ", ";
            AppendEmployeeName(queryBuilder, InvoicedActivityReportAttributes.EmployeeName);

            // No separator is appended before this call, so any amount columns it adds must supply
            // their own leading comma.
            AppendAmounts(queryBuilder);
        }

        /// <summary>
        /// Null or empty criteria yield a plain row count of the virtual table.
        /// </summary>
        public override QueryBuilder BuildCountQuery(ICriteria criteria)
		{
            var queryBuilder = Storage.CreateQueryBuilder();
            queryBuilder += "SELECT COUNT(*) FROM ";
            queryBuilder += BuildVirtualTableQuery();
			if (criteria != null && !criteria.IsEmpty)
			{
				// The criteria are joined with " AND " and no WHERE, so the virtual table query
				// must already end in a condition that can be extended. criteria.ToString(this)
				// renders them against this report's column mapping.
				queryBuilder += " AND ";
				queryBuilder += criteria.ToString(this);
            }

            return queryBuilder;
        }

        public override QueryBuilder BuildAttributeQuery(IEnumerable<Enum> attributes, ICriteria criteria, 
            SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            // This returns a new builder with no SQL. The requested attributes, criteria, sort,
            // offset and limit are all ignored.
            return Storage.CreateQueryBuilder();
        }

        public override void AppendDefaultSortQuery(QueryBuilder queryBuilder)
        {
            // Rows are ordered by occurrence date descending, with ties broken by activity id
            // descending. For example, activities 40 and 41 on the same date come out as 41, then
            // 40. The report aliases are used, so this clause needs a select list that defines
            // them.
            queryBuilder += "ORDER BY " + Column(InvoicedActivityReportAttributes.OccurredOn) + " DESC, " + Column(InvoicedActivityReportAttributes.ActivityId) + " DESC";
        }
    }
}
