/*
 * Builds the SQL for an account aging report with one row per matter, showing the matter, its info
 * bureau, its client name and a billing-mode label beside aggregated balance columns.
 * BuildVirtualTableQuery supplies the shared FROM/JOIN/WHERE body, which ends on an open WHERE, so
 * callers can chain further conditions with " AND ". BuildAttributeQuery wraps that body in a
 * grouped inner SELECT aliased grp. Some criteria go inside the grouping and deferred criteria
 * filter the grouped rows outside it. AppendSubQueryTable builds a similar per-transaction
 * grouping with a fixed column set. AppendHasOpenCollection adds a correlated EXISTS column that
 * the other two methods use.
 */
using System;
using System.Collections.Generic;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    internal class DAAccountDetailReport : DAAccountAgingBaseReport
    {
        public DAAccountDetailReport(DbStorage storage)
            : base(storage)
        {
            // IncludeZero is inherited from the base report. It is switched on for every instance
            // of this report.
            IncludeZero = true;
        }

        /// <summary>
        /// Language code used to pick the billing-mode label from the system strings table in
        /// BuildVirtualTableQuery. If it matches no row, the LEFT JOIN leaves Facturation null and
        /// still keeps the matter rows.
        /// </summary>
        public string Language { get; set; }

        /// <summary>
        /// Produces SELECT * FROM (SELECT &lt;requested attributes&gt; FROM &lt;virtual table&gt;
        /// [AND hierarchical] GROUP BY ... [ORDER BY]) as grp [WHERE deferred], then adds offset
        /// and limit. Each requested attribute adds one aliased expression to the inner select
        /// list, so outer criteria and sorting can refer to those aliases.
        /// </summary>
        public override QueryBuilder BuildAttributeQuery(IEnumerable<Enum> attributes, ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            ICriteria hiearchicalCriteria;
            ICriteria deferredCriteria;
            // ProcessCriteria splits the incoming criteria into two parts. The hierarchical part
            // can be tested against the joined tables before grouping. The deferred part is tested
            // on the grouped, aliased columns afterwards.
            this.ProcessCriteria(criteria, out hiearchicalCriteria, out deferredCriteria);

            QueryBuilder queryBuilder = this.Storage.CreateQueryBuilder();
            queryBuilder += "SELECT * FROM ";

            queryBuilder += "(SELECT ";

            // Tracks whether a separator is needed, so the select list gets a comma before every
            // attribute except the first.
            bool first = true;

            foreach (Enum attribute in attributes)
            {
                if (!first)
                {
                    queryBuilder += ", ";
                }
                else
                {
                    first = false;
                }
                if (attribute.Equals(AccountAgingReportAttributes.MatterId))
                {
                    queryBuilder += Column(IndexedDataEntity.Matter, StandardAttributes.Id, true) + " AS " + Column(AccountAgingReportAttributes.MatterId);
                }
                else if (attribute.Equals(AccountAgingReportAttributes.MatterNumber))
                {
                    queryBuilder += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Number, true) + " AS " + Column(AccountAgingReportAttributes.MatterNumber);
                }
                else if (attribute.Equals(AccountAgingReportAttributes.MatterDescription))
                {
                    queryBuilder += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Description, true) + " AS " + Column(AccountAgingReportAttributes.MatterDescription);
                }
                else if (attribute.Equals(AccountAgingReportAttributes.InfoBureauId))
                {
                    queryBuilder += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.InfoBureauId, true) + " AS " + Column(AccountAgingReportAttributes.InfoBureauId);
                }
                else if (attribute.Equals(AccountAgingReportAttributes.InfoBureauIdentifiant))
                {
                    queryBuilder += Column(BusinessEntity.InfoBureau, InfoBureauAttributes.Identifiant, true) + " AS " + Column(AccountAgingReportAttributes.InfoBureauIdentifiant);
                }
                else if (attribute.Equals(AccountAgingReportAttributes.ClientName))
                {
                    queryBuilder += Column(c_ClientActorAlias, IndexedDataEntity.Actor, IndexedActorAttributes.Name) + " AS " + Column(AccountAgingReportAttributes.ClientName);
                }
                else if (attribute.Equals(AccountAgingReportAttributes.Facturation))
                {
                    queryBuilder += Column(ListEntity.SystemString, SystemStringAttributes.Value, true) + " AS " + Column(AccountAgingReportAttributes.Facturation);
                }
                else if (attribute.Equals(AccountAgingReportAttributes.Aging_0))
                {
                    // Aging_0 does not become a single column. It expands into all the interval
                    // sums that AppendIntervalsSums builds from the report's interval settings.
                    AppendIntervalsSums(queryBuilder);
                }
                else if (attribute.Equals(AccountAgingReportAttributes.AgingTotal))
                {
                    // Passing null for both bounds asks for the account sum with no date interval
                    // limit. The result is aliased as the aging total.
                    AppendAccountSum(queryBuilder, null, null, AccountAgingReportAttributes.AgingTotal);
                }
                else if (attribute.Equals(AccountAgingReportAttributes.ProvBadDebt))
                {
                    AppendProvisionSum(queryBuilder, AccountAgingReportAttributes.ProvBadDebt);
                }
                else if (attribute.Equals(AccountAgingReportAttributes.LastInvoice))
                {
                    // The last invoice date covers three transaction types: invoices, provisional
                    // invoices and accounting invoices.
                    AppendLastTransactionDate(queryBuilder, AccountAgingReportAttributes.LastInvoice
                        , SubLedgerTransactionType.Invoice
                        , SubLedgerTransactionType.ProvisionalInvoice
                        , SubLedgerTransactionType.InvoiceAccounting);
                }
                else if (attribute.Equals(AccountAgingReportAttributes.LastPayment))
                {
                    AppendLastTransactionDate(queryBuilder, AccountAgingReportAttributes.LastPayment
                        , SubLedgerTransactionType.Payment
                        , SubLedgerTransactionType.MultiPayment);
                }
                else if (attribute.Equals(AccountAgingReportAttributes.BalanceCount))
                {
                    AppendCurrentBalanceCount(queryBuilder, AccountAgingReportAttributes.BalanceCount);
                }
                else if (attribute.Equals(AccountAgingReportAttributes.HasOpenCollection))
                {
                    this.AppendHasOpenCollection(queryBuilder, AccountAgingReportAttributes.HasOpenCollection);
                }

            }

            queryBuilder += " FROM ";
            queryBuilder += this.BuildVirtualTableQuery();

            // The virtual table query already ends inside a WHERE clause with the default
            // conditions. That is why extra conditions are joined with AND here, not with WHERE.
            if (hiearchicalCriteria != null && !hiearchicalCriteria.IsEmpty)
            {
                queryBuilder += " AND ";
                queryBuilder += hiearchicalCriteria.ToString(this);
            }

            // Grouping on the matter, info bureau, client actor and system string ids collapses
            // the transaction rows into one row per matter. This lets the non-aggregated matter,
            // bureau, client and label columns appear next to the sums.
            queryBuilder += " GROUP BY ";
            queryBuilder += Column(IndexedDataEntity.Matter, StandardAttributes.Id, true) + ", ";
            queryBuilder += Column(BusinessEntity.InfoBureau, StandardAttributes.Id, true) + ", ";
            queryBuilder += Column(c_ClientActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + ", ";
            queryBuilder += Column(ListEntity.SystemString, StandardAttributes.Id, true);

            // With no sort descriptor, no ORDER BY is added. An empty descriptor falls back to
            // ordering by matter number. Otherwise the descriptor builds the sort expression.
            if (sortDescriptor != null)
            {
                if (sortDescriptor.Count == 0)
                {
                    queryBuilder += "ORDER BY " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Number, true);
                }
                else
                {
                    AppendSortExpression(queryBuilder, null, sortDescriptor);
                }
            }

            queryBuilder += " ) as grp";

            // Deferred criteria are applied to the grouped result grp, so they can filter on
            // aggregated aliases such as sums or counts.
            if (deferredCriteria != null && !deferredCriteria.IsEmpty)
            {
                queryBuilder += " WHERE ";
                queryBuilder += deferredCriteria.ToString(this);
            }

            AppendOffsetLimit(queryBuilder, offset, limit, false);

            return queryBuilder;
        }

        /// <summary>
        /// The body starts from the transactions-with-current-balance subquery. LEFT JOINs then
        /// attach the matter, info bureau, three actor roles (cl client, erc, erd), the
        /// billing-mode label and either the supplier or client record. It ends with " WHERE " plus
        /// the default conditions. The trailing semicolon is trimmed so the text can be embedded in
        /// a larger statement.
        /// </summary>
        public override string BuildVirtualTableQuery()
        {
            QueryBuilder queryBuilder = this.Storage.CreateQueryBuilder();

            AppendTransactionsWithCurrentBalanceSubQuery(queryBuilder);

            queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.Matter) + " ON " + Column(IndexedDataEntity.Matter, StandardAttributes.Id, true) + " = " + Column(c_TransactionsWithCurrentBalance, IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.MatterId);
            queryBuilder += "LEFT JOIN   " + TableName(BusinessEntity.InfoBureau) + " ON " + Column(BusinessEntity.InfoBureau, StandardAttributes.Id, true) + " = " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.InfoBureauId, true);
            queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.Actor) + " AS cl ON " + Column(c_ClientActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + " = " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ClientActorId, true);
            queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.Actor) + " AS erc ON " + Column(c_ERCActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + " = " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ERCActorId, true);
            queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.Actor) + " AS erd ON " + Column(c_ERDActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + " = " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ResponsibleId, true);
            // Joins on three conditions: the string type "matter_pricing_mode", a system id equal
            // to the matter's pricing mode, and the Language property. This turns the numeric
            // pricing mode into a localised label.
            queryBuilder += "LEFT JOIN " + TableName(ListEntity.SystemString)
                + " ON " + Column(ListEntity.SystemString, SystemStringAttributes.Type, true) + " = " + queryBuilder.FormatParam("matter_pricing_mode", false)
                + " AND " + Column(ListEntity.SystemString, SystemStringAttributes.SystemId, true) + " = " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.PricingMode, true)
                + " AND " + Column(ListEntity.SystemString, SystemStringAttributes.Language, true) + " = " + queryBuilder.FormatParam(Language, false);

            // SupplierOnly picks which table is joined to the client actor. Either the supplier
            // table or the client table is joined, never both.
            if (SupplierOnly)
            {
                queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.Supplier) + " ON " + Column(IndexedDataEntity.Supplier, IndexedSupplierAttributes.ActorId, true) + " = " + Column(c_ClientActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id);
            }
            else
            {
                queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.Client) + " ON " + Column(IndexedDataEntity.Client, IndexedClientAttributes.ActorId, true) + " = " + Column(c_ClientActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id);
            }

            queryBuilder += " WHERE ";

            AppendDefaultWhere(queryBuilder);

            return queryBuilder.CommandText.TrimEnd(';');
        }

        /// <summary>
        /// Builds a derived table grp with one row per transaction (tr.id) rather than per matter.
        /// It adds ERD and ERC ids to the matter columns, then the aggregate columns in a fixed
        /// order. The criteria here are appended straight after the default WHERE, before grouping,
        /// and no deferred split is made.
        /// </summary>
        protected override void AppendSubQueryTable(QueryBuilder queryBuilder, ICriteria criteria, SortDescriptor sortDescriptor)
        {
            queryBuilder += "(SELECT tr.id  AS " + Column(AccountAgingReportAttributes.TransactionId) + ", ";
            queryBuilder += Column(IndexedDataEntity.Matter, StandardAttributes.Id, true) + " AS " + Column(AccountAgingReportAttributes.MatterId) + ", ";
            queryBuilder += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Number, true) + " AS " + Column(AccountAgingReportAttributes.MatterNumber) + ", ";
            queryBuilder += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Description, true) + " AS " + Column(AccountAgingReportAttributes.MatterDescription) + ", ";
            queryBuilder += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.InfoBureauId, true) + " AS " + Column(AccountAgingReportAttributes.InfoBureauId) + ", ";
            queryBuilder += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ResponsibleId, true) + " AS " + Column(AccountAgingReportAttributes.ERDId) + ", ";
            queryBuilder += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ERCActorId, true) + " AS " + Column(AccountAgingReportAttributes.ERCId) + ", ";
            queryBuilder += Column(BusinessEntity.InfoBureau, InfoBureauAttributes.Identifiant, true) + " AS " + Column(AccountAgingReportAttributes.InfoBureauIdentifiant) + ", ";
            queryBuilder += Column(c_ClientActorAlias, IndexedDataEntity.Actor, IndexedActorAttributes.Name) + " AS " + Column(AccountAgingReportAttributes.ClientName) + ", ";
            queryBuilder += Column(ListEntity.SystemString, SystemStringAttributes.Value, true) + " AS " + Column(AccountAgingReportAttributes.Facturation) + ", ";

            // Interval sums are emitted only when Intervals is set. The trailing comma is added
            // inside this branch so that the fixed columns after it stay correctly separated when
            // it is skipped.
            if (this.Intervals != null)
            {
                AppendIntervalsSums(queryBuilder);
                queryBuilder += ", ";
            }

            AppendAccountSum(queryBuilder, null, null, AccountAgingReportAttributes.AgingTotal);
            queryBuilder += ", ";
            AppendCurrentBalanceCount(queryBuilder, AccountAgingReportAttributes.BalanceCount);
            queryBuilder += ", ";
            AppendProvisionSum(queryBuilder, AccountAgingReportAttributes.ProvBadDebt);
            queryBuilder += ", ";
            AppendHasOpenCollection(queryBuilder, AccountAgingReportAttributes.HasOpenCollection);

            queryBuilder += " FROM ";
            queryBuilder += this.BuildVirtualTableQuery();

            if (criteria != null && !criteria.IsEmpty)
            {
                queryBuilder += " AND ";
                queryBuilder += criteria.ToString(this);
            }

            queryBuilder += " GROUP BY ";
            queryBuilder += "tr.id , ";
            queryBuilder += Column(IndexedDataEntity.Matter, StandardAttributes.Id, true) + ", ";
            queryBuilder += Column(BusinessEntity.InfoBureau, StandardAttributes.Id, true) + ", ";
            queryBuilder += Column(c_ClientActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + ", ";
            queryBuilder += Column(ListEntity.SystemString, StandardAttributes.Id, true);

            if (sortDescriptor != null)
            {
                if (sortDescriptor.Count == 0)
                {
                    queryBuilder += "ORDER BY " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Number, true);
                }
                else
                {
                    AppendSortExpression(queryBuilder, null, sortDescriptor);
                }
            }

            queryBuilder += " ) as grp";
        }

        /// <summary>
        /// Emits a boolean column that is true when the current matter has at least one activity
        /// that is not completed and whose definition's code type equals CollectionCodeTypeId. The
        /// subquery refers to the outer matter id, so it only works inside a query that already
        /// joins the matter table.
        /// </summary>
        protected override void AppendHasOpenCollection(QueryBuilder queryBuilder, AccountAgingReportAttributes asAttribute)
        {
            queryBuilder += "EXISTS(SELECT 1 FROM " + TableName(IndexedDataEntity.Activity);
            queryBuilder += "LEFT JOIN " + TableName(EventEntity.ActivityDefinition) + " ON " + Column(EventEntity.ActivityDefinition, StandardAttributes.Id, true) + " = " + Column(IndexedDataEntity.Activity, IndexedActivityAttributes.DefinitionId, true);
            queryBuilder += "WHERE ";
            queryBuilder += Column(IndexedDataEntity.Activity, IndexedActivityAttributes.MatterId, true) + " = " + Column(IndexedDataEntity.Matter, StandardAttributes.Id, true);
            queryBuilder += "AND ";
            queryBuilder += Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.CodeType, true) + " = " + queryBuilder.FormatParam(CollectionCodeTypeId, false);
            queryBuilder += "AND NOT ";
            queryBuilder += Column(IndexedDataEntity.Activity, IndexedActivityAttributes.IsCompleted, true);
            queryBuilder += ") AS " + Column(asAttribute);
        }

    }
}
