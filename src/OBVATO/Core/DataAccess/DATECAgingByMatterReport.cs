/*
 * Builds the SQL for the TEC aging report grouped by matter. Each row holds a matter's number,
 * description, info bureau, pricing mode, client name and a localized label for the pricing mode.
 * Every query reads from the virtual table, which joins activities to their matter and related
 * records and ends in the base class's default WHERE conditions, so criteria are appended with
 * AND. Language is read when the virtual table is built and decides which language's label is
 * joined. Interval and total sums come from the base class helpers.
 */
using System;
using System.Collections.Generic;

using OBVATO.Core.Data;
using OBVATO.Core.DataObjects;

using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Core.Validators;

namespace OBVATO.Core.DataAccess
{
	class DATECAgingByMatterReport : DATECAgingBaseReport
	{
		public DATECAgingByMatterReport(DbStorage storage)
			: base(storage)
		{ }

        /// <summary>
        /// Value matched against the system string language column when the pricing-mode label is
        /// joined; it is read each time the virtual table is built.
        /// </summary>
        public string Language { get; set; }

		/// <summary>
		/// Selects matter details, client name and pricing-mode label, then the interval sums when
		/// intervals are set, then the aging, outlay and fee totals.
		/// </summary>
		public override QueryBuilder BuildLoadQuery(ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
		{
			QueryBuilder sql = Storage.CreateQueryBuilder();

			// Selected attribibutes
			sql += "SELECT "
				+ Column(IndexedDataEntity.Matter, StandardAttributes.Id) + " AS " + Column(TECAgingReportAttributes.MatterId) + ", "
				+ Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Number) + " AS " + Column(TECAgingReportAttributes.MatterNumber) + ", "
				+ Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Description) + " AS " + Column(TECAgingReportAttributes.MatterDescription) + ", "
				+ Column(IndexedDataEntity.Matter, IndexedMatterAttributes.InfoBureauId) + " AS " + Column(TECAgingReportAttributes.InfoBureauId) + ", "
				+ Column(IndexedDataEntity.Matter, IndexedMatterAttributes.PricingMode) + " AS " + Column(TECAgingReportAttributes.PricingMode) + ", "
				+ Column(BusinessEntity.InfoBureau, InfoBureauAttributes.Identifiant) + " AS " + Column(TECAgingReportAttributes.InfoBureauIdentifiant) + ", "
				+ Column(c_ClientActorAlias, IndexedDataEntity.Actor, IndexedActorAttributes.Name) + " AS " + Column(TECAgingReportAttributes.ClientName) + ", "
                + Column(ListEntity.SystemString, SystemStringAttributes.Value) + " AS " + Column(TECAgingReportAttributes.Facturation) + ", "
				;

			// Intervals
			if(this.Intervals != null && this.Intervals.Count > 0)
			{
				// A comma follows the interval sums because the totals always come next; without
				// intervals nothing is appended here.
				AppendIntervalsSums(sql);
				sql += ", ";
			}

			// -- SUM
			AppendTecSum(sql, null, null, TECAgingReportAttributes.AgingTotal);
			sql += ", ";
			AppendOutlaySum(sql, TECAgingReportAttributes.OutlayTotal);
			sql += ", ";
			// Fee total is the last column, so FROM follows it directly.
			AppendFeeSum(sql, TECAgingReportAttributes.FeeTotal);
			
			// Table expression
			sql += " FROM ";
			sql += BuildVirtualTableQuery();
			if (criteria != null && !criteria.IsEmpty)
			{
				// The virtual table ends inside its WHERE clause, so criteria extend it with AND.
				sql += " AND ";
				sql += criteria.ToString(this);
			}

			// Group by
			sql += " GROUP BY ";
			// Besides the matter id, the info bureau, client actor and system string ids are
			// grouping keys. This lets their selected columns, such as the identifiant, client
			// name and label, appear without an aggregate.
			sql += Column(IndexedDataEntity.Matter, StandardAttributes.Id) + ", ";
            sql += Column(BusinessEntity.InfoBureau, StandardAttributes.Id) + ", ";
            sql += Column(c_ClientActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + ", ";
		    sql += Column(ListEntity.SystemString, StandardAttributes.Id);

			// Sort on matter number by default
			if (sortDescriptor.Count == 0)
			{
				// Without a sort descriptor, rows come back in matter number order.
				sql += "ORDER BY " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Number);
			}
			else
			{
				AppendSortExpression(sql, null, sortDescriptor);
			}

			// Add paging
			AppendOffsetLimit(sql, offset, limit);

			return sql;
		}

		public override QueryBuilder BuildCountQuery(ICriteria criteria)
		{
			QueryBuilder sql = Storage.CreateQueryBuilder();

			// Counts distinct matter ids, the first grouping key of the load query.
			sql += "SELECT COUNT(DISTINCT " + Column(IndexedDataEntity.Matter, StandardAttributes.Id) + ") ";

			sql += " FROM ";
			sql += BuildVirtualTableQuery();
			if (criteria != null && !criteria.IsEmpty)
			{
				sql += " AND ";
				sql += criteria.ToString(this);
			}

			return sql;
		}

		/// <summary>
		/// Builds the same query as the load query but selects only the requested attributes, in
		/// the order given; the grouping, default ordering and paging stay the same.
		/// </summary>
		public override QueryBuilder BuildAttributeQuery(IEnumerable<Enum> attributes, ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
		{
			QueryBuilder sql = Storage.CreateQueryBuilder();

			sql += "SELECT ";

			bool isFirst = true;
			foreach (var attribute in attributes)
			{
				if (!isFirst)
				{
					sql += ", ";
				}
				else
				{
					isFirst = false;
				}

				if (attribute.Equals(TECAgingReportAttributes.MatterId))
				{
					sql += Column(IndexedDataEntity.Matter, StandardAttributes.Id) + " AS " + Column(TECAgingReportAttributes.MatterId);
				}
				else if (attribute.Equals(TECAgingReportAttributes.MatterNumber))
				{
					sql += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Number) + " AS " + Column(TECAgingReportAttributes.MatterNumber);
				}
				else if (attribute.Equals(TECAgingReportAttributes.MatterDescription))
				{
					sql += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Description) + " AS " + Column(TECAgingReportAttributes.MatterDescription);
				}
				else if (attribute.Equals(TECAgingReportAttributes.InfoBureauId))
				{
					sql += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.InfoBureauId) + " AS " + Column(TECAgingReportAttributes.InfoBureauId);
				}
				else if (attribute.Equals(TECAgingReportAttributes.InfoBureauIdentifiant))
				{
					sql += Column(BusinessEntity.InfoBureau, InfoBureauAttributes.Identifiant) + " AS " + Column(TECAgingReportAttributes.InfoBureauIdentifiant);
				}
				else if (attribute.Equals(TECAgingReportAttributes.ClientName))
				{
					sql += Column(c_ClientActorAlias, IndexedDataEntity.Actor, IndexedActorAttributes.Name) + " AS " + Column(TECAgingReportAttributes.ClientName);
				}
                else if (attribute.Equals(TECAgingReportAttributes.Facturation))
                {
                    // The Facturation column is the pricing-mode label taken from the joined
                    // system string row.
                    sql += Column(ListEntity.SystemString, SystemStringAttributes.Value) + " AS " + Column(TECAgingReportAttributes.Facturation);
                }
                else if (attribute.Equals(TECAgingReportAttributes.Aging_0))
				{
					// Aging_0 stands for all interval columns: one request appends a sum for each
					// configured interval.
					AppendIntervalsSums(sql);
				}
				else if (attribute.Equals(TECAgingReportAttributes.AgingTotal))
				{
					AppendTecSum(sql, null, null, TECAgingReportAttributes.AgingTotal);
				}
				else if (attribute.Equals(TECAgingReportAttributes.OutlayTotal))
				{
					AppendOutlaySum(sql, TECAgingReportAttributes.OutlayTotal);
				}
				else if (attribute.Equals(TECAgingReportAttributes.FeeTotal))
				{
					AppendFeeSum(sql, TECAgingReportAttributes.FeeTotal);
				}
			}

			sql += " FROM ";
			sql += BuildVirtualTableQuery();
			if (criteria != null && !criteria.IsEmpty)
			{
				sql += " AND ";
				sql += criteria.ToString(this);
			}

			// Group by
			sql += " GROUP BY ";
			sql += Column(IndexedDataEntity.Matter, StandardAttributes.Id) + ", ";
            sql += Column(BusinessEntity.InfoBureau, StandardAttributes.Id) + ", ";
            sql += Column(c_ClientActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + ", ";
            sql += Column(ListEntity.SystemString, StandardAttributes.Id);

			// Sort on matter number by default
			if (sortDescriptor.Count == 0)
			{
				sql += "ORDER BY " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Number);
			}
			else
			{
				AppendSortExpression(sql, null, sortDescriptor);
			}

			// Add paging
			AppendOffsetLimit(sql, offset, limit);

			return sql;
		}

		public override string BuildVirtualTableQuery()
		{
			QueryBuilder sql = Storage.CreateQueryBuilder();

			// Activities drive the table. Each LEFT JOIN attaches the activity's definition, its
			// matter, the matter's info bureau, client actor, ERC actor, responsible actor and
			// pricing-mode label, and the invoice's sub-ledger transaction, keeping activities
			// that lack any of them.
			sql += TableName(IndexedDataEntity.Activity);

			sql += "LEFT JOIN " + TableName(EventEntity.ActivityDefinition) + " ON " + Column(EventEntity.ActivityDefinition, StandardAttributes.Id) + " = " + Column(IndexedDataEntity.Activity, IndexedActivityAttributes.DefinitionId);
			sql += "LEFT JOIN " + TableName(IndexedDataEntity.Matter) + " ON " + Column(IndexedDataEntity.Matter, StandardAttributes.Id) + " = " + Column(IndexedDataEntity.Activity, IndexedActivityAttributes.MatterId);
			sql += "LEFT JOIN " + TableName(BusinessEntity.InfoBureau) + " ON " + Column(BusinessEntity.InfoBureau, StandardAttributes.Id) + " = " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.InfoBureauId);
			// The actor table is joined once per role under separate aliases; Column calls with
			// the matching alias constants refer to these names.
			sql += "LEFT JOIN " + TableName(IndexedDataEntity.Actor) + " AS client_actor ON " + Column(c_ClientActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + " = " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ClientActorId);
			sql += "LEFT JOIN " + TableName(IndexedDataEntity.Actor) + " AS erc_actor ON " + Column(c_ERCActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + " = " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ERCActorId);
			sql += "LEFT JOIN " + TableName(IndexedDataEntity.Actor) + " AS erd_actor ON " + Column(c_ERDActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + " = " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ResponsibleId);

            // Picks the label row whose type is matter_pricing_mode, whose system id equals the
            // matter's pricing mode and whose language equals Language. A matter whose mode has no
            // label in that language keeps a null Facturation.
            sql += "LEFT JOIN " + TableName(ListEntity.SystemString) + " ON " + Column(ListEntity.SystemString, SystemStringAttributes.Type) + " = " + sql.FormatParam("matter_pricing_mode", false) + " AND " + Column(ListEntity.SystemString, SystemStringAttributes.SystemId) + " = " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.PricingMode) + " AND " + Column(ListEntity.SystemString, SystemStringAttributes.Language) + " = " + sql.FormatParam(this.Language, false);

            sql += "LEFT JOIN " + TableName(IndexedDataEntity.SubLedgerTransaction) + " ON " + Column(IndexedDataEntity.SubLedgerTransaction, StandardAttributes.Id) + " = " + Column(IndexedDataEntity.Activity, IndexedActivityAttributes.InvoiceId);

			sql += " WHERE ";
			AppendDefaultWhere(sql);
			
			// The trailing semicolon is trimmed so the text can follow FROM and take further AND
			// conditions.
			return sql.CommandText.TrimEnd(';');
		}
	}
}
