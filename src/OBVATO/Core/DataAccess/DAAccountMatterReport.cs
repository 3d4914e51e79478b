/*
 * Builds SQL for two reports: an aging report with one row per matter, and a single-row summary of
 * unbilled activity amounts. DAAccountMatterReport wraps a virtual table in a grouped subquery
 * named grp. The virtual table is sub-ledger transactions joined to matter, office, actors, a
 * localized pricing-mode string and either supplier or client. Aggregate columns come from
 * base-class helpers, and paging and post-grouping filters run outside the subquery.
 * DATECSummaryAggregate sums outlay and fee amounts by legal flag over activities that pass a
 * fixed filter, then adds the caller's criteria.
 */
using System;
using System.Collections.Generic;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.Cloning;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Exceptions;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Core.Translation;
using OBVATO.Core.Utility;

namespace OBVATO.Core.DataAccess
{
	/// <summary>
	/// Aging report grouped per matter, with office, client name and pricing-mode label carried as
	/// grouping columns next to the aging sums inherited from the base report.
	/// </summary>
	internal class DAAccountMatterReport : DAAccountAgingBaseReport
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="DAAccountMatterReport"/> class.
		/// </summary>
		/// <param name="storage">The storage.</param>
		public DAAccountMatterReport(DbStorage storage)
							: base(storage)
		{
			
		}

		#endregion

		/// <summary>
		/// Read by BuildVirtualTableQuery to choose which language's pricing-mode string is joined
		/// and returned as Facturation, so it must be set before any query is built.
		/// </summary>
		public string Language { get; set; }
		#region Data Access Methods
		/// <summary>
		/// Produces SELECT * FROM (grouped select) AS grp, then an optional WHERE and paging. Only
		/// the requested attributes become columns, in the order the caller enumerates them.
		/// </summary>
		public override QueryBuilder BuildAttributeQuery(IEnumerable<Enum> attributes, ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
		{

			ICriteria joinCriteria;
			ICriteria whereCriteria;
			// joinCriteria is placed on the raw joined rows before grouping. whereCriteria is
			// placed on the grouped rows of grp, where it can refer to output aliases such as
			// AgingTotal.
			ProcessCriteria(criteria, out joinCriteria, out whereCriteria);

			QueryBuilder queryBuilder = Storage.CreateQueryBuilder();
            queryBuilder += "SELECT * FROM ";

			queryBuilder += "(SELECT ";

			// Puts a comma before every column except the first, so no separator trails the list.
			bool first = true;
			foreach (Enum attribute in attributes)
			{
				#region loop

				if (first == false)
				{
					queryBuilder += ", ";
				}
				else
				{
					first = false;
				}

                if (Equals(attribute, AccountAgingReportAttributes.MatterId))
				{
                    // Each branch aliases the source column to the report attribute's name, so the
                    // outer SELECT * and whereCriteria can address it by that name.
                    queryBuilder += Column(IndexedDataEntity.Matter, StandardAttributes.Id, true) + " AS " + Column(AccountAgingReportAttributes.MatterId);
                }
                else if (Equals(attribute, AccountAgingReportAttributes.MatterNumber))
				{
                    queryBuilder += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Number, true) + " AS " + Column(AccountAgingReportAttributes.MatterNumber);
                }
                else if (Equals(attribute, AccountAgingReportAttributes.MatterDescription))
				{
                    queryBuilder += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Description, true) + " AS " + Column(AccountAgingReportAttributes.MatterDescription);
                }
                else if (Equals(attribute, AccountAgingReportAttributes.InfoBureauId))
				{
                    queryBuilder += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.InfoBureauId, true) + " AS " + Column(AccountAgingReportAttributes.InfoBureauId);
                }
                else if (Equals(attribute, AccountAgingReportAttributes.InfoBureauIdentifiant))
				{
                    queryBuilder += Column(BusinessEntity.InfoBureau, InfoBureauAttributes.Identifiant, true) + " AS " + Column(AccountAgingReportAttributes.InfoBureauIdentifiant);
                }
                else if (Equals(attribute, AccountAgingReportAttributes.ClientName))
				{
                    queryBuilder += Column(c_ClientActorAlias, IndexedDataEntity.Actor, IndexedActorAttributes.Name) + " AS " + Column(AccountAgingReportAttributes.ClientName);
                }
                else if (Equals(attribute, AccountAgingReportAttributes.Facturation))
                {
                    queryBuilder += Column(ListEntity.SystemString, SystemStringAttributes.Value, true) + " AS " + Column(AccountAgingReportAttributes.Facturation);
                }

				else if (Equals(attribute, AccountAgingReportAttributes.Aging_0))
				{
					// Requesting Aging_0 appends everything AppendIntervalsSums emits at this
					// position in the column list.
					AppendIntervalsSums(queryBuilder);
				}
				else if (Equals(attribute, AccountAgingReportAttributes.AgingTotal))
				{
                    AppendAccountSum(queryBuilder, null, null, AccountAgingReportAttributes.AgingTotal);
                }
                else if (Equals(attribute, AccountAgingReportAttributes.ProvBadDebt))
                {
                    AppendProvisionSum(queryBuilder, AccountAgingReportAttributes.ProvBadDebt);
                }
                else if (Equals(attribute, AccountAgingReportAttributes.LastInvoice))
				{
                    // The last invoice date considers three transaction kinds: regular,
                    // provisional and accounting invoices. The last payment date below considers
                    // single and multi payments.
                    AppendLastTransactionDate(queryBuilder, AccountAgingReportAttributes.LastInvoice, SubLedgerTransactionType.Invoice, SubLedgerTransactionType.ProvisionalInvoice, SubLedgerTransactionType.InvoiceAccounting);
				}
                else if (Equals(attribute, AccountAgingReportAttributes.LastPayment))
				{
                    AppendLastTransactionDate(queryBuilder, AccountAgingReportAttributes.LastPayment, SubLedgerTransactionType.Payment, SubLedgerTransactionType.MultiPayment);
                }
                else if (Equals(attribute, AccountAgingReportAttributes.BalanceCount))
                {
                    AppendCurrentBalanceCount(queryBuilder, AccountAgingReportAttributes.BalanceCount);
                }
                else if (Equals(attribute, AccountAgingReportAttributes.HasOpenCollection))
                {
                    AppendHasOpenCollection(queryBuilder, AccountAgingReportAttributes.HasOpenCollection);
                }
            }

				#endregion

			queryBuilder += " FROM ";
			// The virtual table text already ends in a WHERE clause, which is why extra join
			// criteria are chained with AND rather than WHERE.
			queryBuilder += BuildVirtualTableQuery();

			if (joinCriteria != null && !joinCriteria.IsEmpty)
			{
				queryBuilder += " AND ";
				queryBuilder += joinCriteria.ToString(this);
			}

			// Grouping by the matter, office, client actor and pricing-string ids yields one row
			// per matter. The non-aggregated columns selected above all come from these grouped
			// rows.
			queryBuilder += " GROUP BY ";
            queryBuilder += Column(IndexedDataEntity.Matter, StandardAttributes.Id, true) + ", ";
            queryBuilder += Column(BusinessEntity.InfoBureau, StandardAttributes.Id, true) + ", ";
            queryBuilder += Column(c_ClientActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + ", ";
            queryBuilder += Column(ListEntity.SystemString, StandardAttributes.Id, true);

            if (sortDescriptor != null)
			{
				// An empty but non-null sort descriptor falls back to ordering by matter number. A
				// null descriptor adds no ORDER BY.
				if (sortDescriptor.Count == 0)
				{
                    queryBuilder += "ORDER BY " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Number, true);
                }
				else
				{
					AppendSortExpression(queryBuilder, null, sortDescriptor);
				}
			}



            // The alias is required because the outer query selects from this derived table.
            queryBuilder += " ) as grp";

			if (whereCriteria != null && !whereCriteria.IsEmpty)
			{
				queryBuilder += " WHERE ";
				queryBuilder += whereCriteria.ToString(this);
			}

            // Paging comes after the outer filter, so offset and limit count matters, not
            // transactions.
            AppendOffsetLimit(queryBuilder, offset, limit, false);

            return queryBuilder;
		}

		/// <summary>
		/// Builds the virtual table.
		/// </summary>
		/// <returns>The sql string.</returns>
		public override string BuildVirtualTableQuery()
		{

            // Starts from the transactions-with-current-balance subquery, so every later join
            // hangs off those transaction rows.
            QueryBuilder queryBuilder = Storage.CreateQueryBuilder();

            AppendTransactionsWithCurrentBalanceSubQuery(queryBuilder);

			// Matter is reached through the transaction's MatterId, and the office, actors and
			// pricing string are then reached through Matter.
			queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.Matter) + " ON " + Column(IndexedDataEntity.Matter, StandardAttributes.Id, true) + " = " + Column(c_TransactionsWithCurrentBalance, IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.MatterId);
			queryBuilder += "LEFT JOIN   " + TableName(BusinessEntity.InfoBureau) + " ON " + Column(BusinessEntity.InfoBureau, StandardAttributes.Id, true) + " = " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.InfoBureauId, true);

            // Actor is joined three times under separate aliases, so Column calls with
            // c_ClientActorAlias, c_ERCActorAlias or c_ERDActorAlias resolve to the right copy.
            queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.Actor) + " AS cl ON " + Column(c_ClientActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + " = " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ClientActorId, true);
			queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.Actor) + " AS erc ON " + Column(c_ERCActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + " = " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ERCActorId, true);
			queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.Actor) + " AS erd ON " + Column(c_ERDActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + " = " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ResponsibleId, true);

            // Three conditions pick one label: the string type matter_pricing_mode, the matter's
            // PricingMode id and the current Language. A matter with no label in that language
            // still appears, because of the LEFT JOIN.
            queryBuilder += "LEFT JOIN " + TableName(ListEntity.SystemString) + " ON " + Column(ListEntity.SystemString, SystemStringAttributes.Type, true) + " = " + queryBuilder.FormatParam("matter_pricing_mode", false) + " AND " + Column(ListEntity.SystemString, SystemStringAttributes.SystemId, true) + " = " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.PricingMode, true) + " AND " + Column(ListEntity.SystemString, SystemStringAttributes.Language, true) + " = " + queryBuilder.FormatParam(Language, false);


            // Either way the joined table matches on the client actor's id, so callers see the
            // same join shape for suppliers and clients.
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

			// Strips trailing semicolons so the text can be embedded inside the callers' larger
			// statements.
			return queryBuilder.CommandText.TrimEnd(';');
		}

		/// <summary>
		/// Emits the full fixed column set as a grouped derived table grp, and also exposes ERDId
		/// and ERCId, which BuildAttributeQuery does not offer. The criteria apply to raw rows
		/// before grouping.
		/// </summary>
		protected override void AppendSubQueryTable(QueryBuilder queryBuilder, ICriteria criteria, SortDescriptor sortDescriptor)
		{

			queryBuilder += "(SELECT " + Column(IndexedDataEntity.Matter, StandardAttributes.Id, true) + " AS " + Column(AccountAgingReportAttributes.MatterId) + ", " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Number, true) + " AS " + Column(AccountAgingReportAttributes.MatterNumber) + ", " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Description, true) + " AS " + Column(AccountAgingReportAttributes.MatterDescription) + ", " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.InfoBureauId, true) + " AS " + Column(AccountAgingReportAttributes.InfoBureauId) + ", " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ResponsibleId, true) + " AS " + Column(AccountAgingReportAttributes.ERDId) + ", " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ERCActorId, true) + " AS " + Column(AccountAgingReportAttributes.ERCId) + ", " + Column(BusinessEntity.InfoBureau, InfoBureauAttributes.Identifiant, true) + " AS " + Column(AccountAgingReportAttributes.InfoBureauIdentifiant) + ", " + Column(c_ClientActorAlias, IndexedDataEntity.Actor, IndexedActorAttributes.Name) + " AS " + Column(AccountAgingReportAttributes.ClientName) + ", " + Column(ListEntity.SystemString, SystemStringAttributes.Value, true) + " AS " + Column(AccountAgingReportAttributes.Facturation) + ", ";

            // Interval columns are emitted only when intervals are configured. The comma after
            // them keeps the separator count right in both cases.
            if (Intervals != null)
            {
                AppendIntervalsSums(queryBuilder);
                queryBuilder += ", ";
            }

            AppendAccountSum(queryBuilder, null, null, AccountAgingReportAttributes.AgingTotal);
            queryBuilder += ", ";
            AppendProvisionSum(queryBuilder, AccountAgingReportAttributes.ProvBadDebt);
            queryBuilder += ", ";
            AppendLastTransactionDate(queryBuilder, AccountAgingReportAttributes.LastInvoice, SubLedgerTransactionType.Invoice, SubLedgerTransactionType.ProvisionalInvoice, SubLedgerTransactionType.InvoiceAccounting);
            queryBuilder += ", ";
			AppendLastTransactionDate(queryBuilder, AccountAgingReportAttributes.LastPayment, SubLedgerTransactionType.Payment, SubLedgerTransactionType.MultiPayment);
            queryBuilder += ", ";
            AppendCurrentBalanceCount(queryBuilder, AccountAgingReportAttributes.BalanceCount);
            queryBuilder += ", ";
            AppendHasOpenCollection(queryBuilder, AccountAgingReportAttributes.HasOpenCollection);

            queryBuilder += " FROM ";
			queryBuilder += BuildVirtualTableQuery();

			if (criteria != null && !criteria.IsEmpty)
			{
				queryBuilder += " AND ";
				queryBuilder += criteria.ToString(this);
			}

			queryBuilder += " GROUP BY ";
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
        /// Yields a boolean column that is true when the matter has at least one activity whose
        /// definition has the collection code type and that is not completed.
        /// </summary>
        protected override void AppendHasOpenCollection(QueryBuilder queryBuilder, AccountAgingReportAttributes asAttribute)
        {
            queryBuilder +=  "EXISTS(SELECT 1 FROM " + TableName(IndexedDataEntity.Activity);
            queryBuilder += "LEFT JOIN " + TableName(EventEntity.ActivityDefinition) + " ON " + Column(EventEntity.ActivityDefinition, StandardAttributes.Id, true) + " = " + Column(IndexedDataEntity.Activity, IndexedActivityAttributes.DefinitionId, true);
            queryBuilder += "WHERE ";
            // Correlates on the outer query's Matter id, so this expression only works where the
            // Matter table is in scope, as it is in the grouped selects above.
            queryBuilder += Column(IndexedDataEntity.Activity, IndexedActivityAttributes.MatterId, true) + " = " + Column(IndexedDataEntity.Matter, StandardAttributes.Id, true);
            queryBuilder += "AND ";
            queryBuilder += Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.CodeType, true) + " = " + queryBuilder.FormatParam(CollectionCodeTypeId, false);
            queryBuilder += "AND NOT ";
            queryBuilder += Column(IndexedDataEntity.Activity, IndexedActivityAttributes.IsCompleted, true);
            queryBuilder += ") AS " + Column(asAttribute);
        }

		#endregion
	}

    /// <summary>
    /// Returns one row of unbilled activity amounts, split by outlay or fee and by legal flag, with
    /// a grand total, over activities that pass AppendDefaultWhere and the caller's criteria.
    /// </summary>
    internal class DATECSummaryAggregate : DataAccessAggregation
    {
        public const string c_Prefix = "tecca";

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="DATECSummaryAggregate"/> class.
        /// </summary>
        public DATECSummaryAggregate(DbStorage storage)
                        : base(storage, c_Prefix, typeof(TECSummaryAggregateAttributes))
        {
            // Defaults the cutoff to tomorrow. AppendDefaultWhere adds a further day, so by
            // default TecDate must be earlier than two days after today.
            AtDate = DateTime.Today.AddDays(1);
        }
        #endregion

        #region Methods
        protected override QueryBuilder BuildLoadQuery(ICriteria criteria)
        {


            QueryBuilder queryBuilder = Storage.CreateQueryBuilder();


            queryBuilder += "SELECT ";

            // The four calls cover every combination of the outlay and legal flags. Each amount
            // that passes the CASE conditions therefore lands in exactly one of these columns.
            AppendTecSum(queryBuilder, true, true, TECSummaryAggregateAttributes.OutlayLegal);
            queryBuilder += ", ";
            AppendTecSum(queryBuilder, true, false, TECSummaryAggregateAttributes.OutlayNonLegal);
            queryBuilder += ", ";
            AppendTecSum(queryBuilder, false, true, TECSummaryAggregateAttributes.FeeLegal);
            queryBuilder += ", ";
            AppendTecSum(queryBuilder, false, false, TECSummaryAggregateAttributes.FeeNonLegal);
            queryBuilder += ", ";
            // COALESCE turns a NULL amount into 0. Without it, a row with Debours 50 and
            // Honoraires NULL would add NULL instead of 50 to Total.
            queryBuilder += "SUM( ";
            queryBuilder += "COALESCE(" + Column(IndexedDataEntity.Activity, IndexedActivityAttributes.Debours, true) + ",0) + ";
            queryBuilder += "COALESCE(" + Column(IndexedDataEntity.Activity, IndexedActivityAttributes.Honoraires, true) + ",0)";
            queryBuilder += ") AS " + Column(TECSummaryAggregateAttributes.Total);
            queryBuilder += " FROM ";

            AppendFromTable(queryBuilder);

            // AppendFromTable leaves an open WHERE with the default group in parentheses, so extra
            // criteria are chained with AND.
            if (criteria != null && !criteria.IsEmpty)
            {
                queryBuilder += "AND ";
                queryBuilder += criteria.ToString(this);
            }

            return queryBuilder;
        }

        /// <summary>
        /// Emits the activity table with its definition, matter and invoice transaction joins, then
        /// opens the WHERE clause with the default filter.
        /// </summary>
        protected void AppendFromTable(QueryBuilder queryBuilder)
        {
            queryBuilder += TableName(IndexedDataEntity.Activity);
            queryBuilder += "LEFT JOIN " + TableName(EventEntity.ActivityDefinition) + " ON " + Column(EventEntity.ActivityDefinition, StandardAttributes.Id, true) + " = " + Column(IndexedDataEntity.Activity, IndexedActivityAttributes.DefinitionId, true);
            queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.Matter) + " ON " + Column(IndexedDataEntity.Matter, StandardAttributes.Id, true) + " = " + Column(IndexedDataEntity.Activity, IndexedActivityAttributes.MatterId, true);
            queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.SubLedgerTransaction) + " ON " + Column(IndexedDataEntity.SubLedgerTransaction, StandardAttributes.Id, true) + " = " + Column(IndexedDataEntity.Activity, IndexedActivityAttributes.InvoiceId, true);
            queryBuilder += " WHERE ";

            AppendDefaultWhere(queryBuilder);
        }

        /// <summary>
        /// Wrapping the whole filter in parentheses keeps the OR inside it from binding with
        /// criteria that BuildLoadQuery appends with AND.
        /// </summary>
        protected void AppendDefaultWhere(QueryBuilder queryBuilder)
        {
            queryBuilder += "(";

            if (AtDate.HasValue)
            {
                // The comparison is strict, so AddDays(1) also admits activities dated on AtDate
                // itself when TecDate has no time part.
                queryBuilder += Column(IndexedDataEntity.Activity, IndexedActivityAttributes.TecDate, true) + " < " + queryBuilder.FormatParam(AtDate.Value.AddDays(1), false) + " AND ";
            }

            // These comparisons on joined columns also drop activities with no definition or no
            // matter, because comparisons against NULL are not true despite the LEFT JOINs.
            queryBuilder += Column(IndexedDataEntity.Activity, IndexedActivityAttributes.InvoiceId, true) + " IS NULL AND ";
            queryBuilder += Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsFacturable, true) + " = true AND ";
            // If this is left at its default of 0, the filter excludes only activities whose state
            // is 0.
            queryBuilder += Column(IndexedDataEntity.Activity, IndexedActivityAttributes.State, true) + " <> " + queryBuilder.FormatParam(CanceledActivityStateId, false) + " AND ";

            // Outlay activities count only on matters whose pricing mode is in
            // PricingMode_IncludingOutlay, and fee activities only on matters whose mode is in
            // PricingMode_IncludingFee. An activity whose IsOutlay is NULL matches neither branch.
            queryBuilder += "(( " + Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsOutlay, true) + " = " + queryBuilder.FormatParam(true, false) + " AND ";
            queryBuilder += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.PricingMode, true) + " in " + queryBuilder.FormatParam(BTFinancial.PricingMode_IncludingOutlay, true) + ") OR ";
            queryBuilder += " ( " + Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsOutlay, true) + " = " + queryBuilder.FormatParam(false, false) + " AND ";
            queryBuilder += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.PricingMode, true) + " in " + queryBuilder.FormatParam(BTFinancial.PricingMode_IncludingFee, true) + ")) AND ";


            // Only matters with no end date are counted.
            queryBuilder += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.End, true) + " IS NULL AND ";
            queryBuilder += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.TypeSystemId, true) + " <> " + queryBuilder.FormatParam(14, false);

            queryBuilder += ")";
        }

        /// <summary>
        /// Sums Debours when outlay is true and Honoraires otherwise, over rows whose IsOutlay and
        /// IsLegalFees equal the given flags. Other rows add 0. For example, a row with
        /// outlay=true, judicial=false and Debours 30 adds 30 to OutlayNonLegal only.
        /// </summary>
        protected void AppendTecSum(QueryBuilder queryBuilder, bool outlay, bool judicial, TECSummaryAggregateAttributes asAttribute)
        {
            queryBuilder += "SUM( ";
            queryBuilder += "CASE WHEN " + Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsOutlay, true) + " = " + queryBuilder.FormatParam(outlay, false) + " AND " + Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsLegalFees, true) + " = " + queryBuilder.FormatParam(judicial, false) + " THEN " + (outlay ? Column(IndexedDataEntity.Activity, IndexedActivityAttributes.Debours, true) : Column(IndexedDataEntity.Activity, IndexedActivityAttributes.Honoraires, true)) + " ELSE 0 END";
            queryBuilder += ") AS " + Column(asAttribute);
        }

        #endregion

        #region Properties

        public int CanceledActivityStateId { get; set; }

        /// <summary>
        /// Null removes the date condition entirely, so activities of any date are counted.
        /// </summary>
        public DateTime? AtDate { get; set; }

        #endregion
    }


}
