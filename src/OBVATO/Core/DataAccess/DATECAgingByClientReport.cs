/*
 * Builds the SQL for the TEC aging report grouped by client, giving one row per client actor and
 * client. The load, count and attribute queries all read from the same virtual table. That table
 * returns the joined tables followed by a WHERE clause with the base class's default conditions,
 * so each caller adds its criteria with AND. Interval sums and the aging, outlay and fee totals
 * come from base class helpers. The load and attribute queries share the same grouping, default
 * ordering and paging.
 */
using System;
using System.Collections.Generic;

using OBVATO.Core.Data;
using OBVATO.Core.DataObjects;

using OBVATO.Core.Filter;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
	class DATECAgingByClientReport : DATECAgingBaseReport
	{
		public DATECAgingByClientReport(DbStorage storage)
			: base(storage)
		{ }

		/// <summary>
		/// Builds the full report row: client id, name and number, then one sum per aging interval
		/// when intervals are set, then the three totals.
		/// </summary>
		public override QueryBuilder BuildLoadQuery(ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
		{
			QueryBuilder sql = Storage.CreateQueryBuilder();

			// Selected attribibutes
			sql += "SELECT "
				+ Column(c_ClientActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + " AS " + Column(TECAgingReportAttributes.ClientId) + ", "
				+ Column(c_ClientActorAlias, IndexedDataEntity.Actor, IndexedActorAttributes.Name) + " AS " + Column(TECAgingReportAttributes.ClientName) + ", "
				+ Column(IndexedDataEntity.Client, IndexedClientAttributes.Number) + " AS " + Column(TECAgingReportAttributes.ClientNumber) + ", "
				;

			// Intervals
			if (this.Intervals != null && this.Intervals.Count > 0)
			{
				// The interval sums are followed by a comma because the totals always come next;
				// without intervals this block is skipped and no empty column is left.
				AppendIntervalsSums(sql);
				sql += ", ";
			}

			// -- SUM
			AppendTecSum(sql, null, null, TECAgingReportAttributes.AgingTotal);
			sql += ", ";
			AppendOutlaySum(sql, TECAgingReportAttributes.OutlayTotal);
			sql += ", ";
			// Fee total is the last selected column, so no comma follows it before FROM.
			AppendFeeSum(sql, TECAgingReportAttributes.FeeTotal);

			// Table expression
			sql += " FROM ";
			sql += BuildVirtualTableQuery();
			if (criteria != null && !criteria.IsEmpty)
			{
				// The virtual table already ends inside a WHERE clause, so criteria are joined
				// with AND rather than starting a new WHERE.
				sql += " AND ";
				sql += criteria.ToString(this);
			}

			// Group by
			sql += " GROUP BY ";
			// Grouping on both the client actor id and the client id gives one row per client and
			// lets the client name and number be selected without aggregation.
			sql += Column(c_ClientActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + ", ";
			sql += Column(IndexedDataEntity.Client, StandardAttributes.Id);

			// Sort on client number by default
			if (sortDescriptor.Count == 0)
			{
				sql += "ORDER BY " + Column(IndexedDataEntity.Client, IndexedClientAttributes.Number);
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

			// Counts distinct client actor ids, the first grouping key of the load query.
			sql += "SELECT COUNT(DISTINCT " + Column(c_ClientActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + ") ";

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
		/// Selects only the requested report attributes, in the order given, using the same table,
		/// criteria, grouping, ordering and paging as the load query.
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

				if (attribute.Equals(TECAgingReportAttributes.ClientId))
				{
					sql += Column(c_ClientActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + " AS " + Column(TECAgingReportAttributes.ClientId);
				}
				else if (attribute.Equals(TECAgingReportAttributes.ClientName))
				{
					sql += Column(c_ClientActorAlias, IndexedDataEntity.Actor, IndexedActorAttributes.Name) + " AS " + Column(TECAgingReportAttributes.ClientName);
				}
				else if (attribute.Equals(TECAgingReportAttributes.ClientNumber))
				{
					sql += Column(IndexedDataEntity.Client, IndexedClientAttributes.Number) + " AS " + Column(TECAgingReportAttributes.ClientNumber);
				}
				else if (attribute.Equals(TECAgingReportAttributes.Aging_0))
				{
					// Aging_0 stands for the whole set of interval columns: one request appends a
					// sum for every configured interval.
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
			sql += Column(c_ClientActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + ", ";
			sql += Column(IndexedDataEntity.Client, StandardAttributes.Id);

			// Sort on client number by default
			if (sortDescriptor.Count == 0)
			{
				sql += "ORDER BY " + Column(IndexedDataEntity.Client, IndexedClientAttributes.Number);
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

			// Activities drive the table. The joins attach the activity's definition, its matter,
			// the matter's client actor, that actor's client record, the matter's ERC actor and
			// the invoice's sub-ledger transaction.
			sql += TableName(IndexedDataEntity.Activity);

			sql += "LEFT JOIN " + TableName(EventEntity.ActivityDefinition) + " ON " + Column(EventEntity.ActivityDefinition, StandardAttributes.Id) + " = " + Column(IndexedDataEntity.Activity, IndexedActivityAttributes.DefinitionId);
			sql += "LEFT JOIN " + TableName(IndexedDataEntity.Matter) + " ON " + Column(IndexedDataEntity.Matter, StandardAttributes.Id) + " = " + Column(IndexedDataEntity.Activity, IndexedActivityAttributes.MatterId);
			// Column calls made with c_ClientActorAlias refer to this table alias, so the two must
			// name the same alias.
			sql += "LEFT JOIN " + TableName(IndexedDataEntity.Actor) + " AS client_actor ON " + Column(c_ClientActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + " = " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ClientActorId);
			// This is an inner join: an activity whose matter has no client actor, or whose actor
			// has no client record, is left out of the report.
			sql += "JOIN " + TableName(IndexedDataEntity.Client) + " ON " + Column(IndexedDataEntity.Client, IndexedClientAttributes.ActorId) + " = " + Column(c_ClientActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id);
			sql += "LEFT JOIN " + TableName(IndexedDataEntity.Actor) + " AS erc_actor ON " + Column(c_ERCActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + " = " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ERCActorId);

			sql += "LEFT JOIN " + TableName(IndexedDataEntity.SubLedgerTransaction) + " ON " + Column(IndexedDataEntity.SubLedgerTransaction, StandardAttributes.Id) + " = " + Column(IndexedDataEntity.Activity, IndexedActivityAttributes.InvoiceId);

			sql += " WHERE ";
			AppendDefaultWhere(sql);

			// The trailing semicolon is trimmed so the text can be placed after FROM and extended
			// with more conditions.
			return sql.CommandText.TrimEnd(';');
		}
	}
}
