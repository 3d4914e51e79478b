/*
 * Builds the SQL for per-client statistics, where each result row is one client actor with its
 * client record, the responsible actor attached to that client, its matter count and the summed
 * fee of the client transactions on its matters. BuildVirtualTableQuery produces the joined source
 * text, and the load, count and attribute queries place it after FROM. Each then appends WHERE
 * and, except for counting, GROUP BY, ORDER BY and paging, in that order. Dates is read while that
 * source is built, so it must be set before any Build call to narrow which transactions are
 * summed.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Helpers;
using System;
using System.Collections.Generic;

namespace OBVATO.Core.DataAccess
{
    internal class DAClientStatsPerClient : DataAccessCollector
    {
        public const string c_Prefix = "clstpcli";
        /// <summary>
        /// Both aliases are used after AS in BuildVirtualTableQuery and as the qualifier in Column
        /// calls, so the Actor table can be joined twice, once as the matter's client and once as
        /// that client's responsible actor. The strings must match in both places.
        /// </summary>
        public const string c_ClientActorAlias = "clientactor";
        public const string c_ERCActorAlias = "ercactor";

        public DAClientStatsPerClient(DbStorage storage) : base(storage, c_Prefix, typeof(ClientStatsDetailedAttributes))
        {
            ConstructMappings(c_Prefix, typeof(ClientStatsDetailedAttributes));
        }

        #region properties
        /// <summary>
        /// Optional window on transaction dates, where a null range or a null side leaves that side
        /// open. It narrows the transaction join rather than the WHERE clause, so a client whose
        /// matters have no transaction in the window is still returned, with Fee 0.
        /// </summary>
        public DateRange Dates
        {
            get; set;
        }
        #endregion


        #region methods
        /// <summary>
        /// Returns one row per group of client actor, client record and responsible actor. Offset
        /// and limit are appended after the ordering, so pages follow client number when no sort is
        /// requested.
        /// </summary>
        public override QueryBuilder BuildLoadQuery(ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            QueryBuilder queryBuilder = Storage.CreateQueryBuilder();

            queryBuilder += "SELECT ";

            queryBuilder += Column(c_ClientActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + " AS " + Column(ClientStatsDetailedAttributes.ClientId) + ", ";
            queryBuilder += Column(c_ClientActorAlias, IndexedDataEntity.Actor, IndexedActorAttributes.Name) + " AS " + Column(ClientStatsDetailedAttributes.ClientName) + ", ";
            queryBuilder += Column(c_ClientActorAlias, IndexedDataEntity.Actor, IndexedActorAttributes.ClassificationDefIds) + " AS " + Column(ClientStatsDetailedAttributes.ClientClassificationDefIds) + ", ";
            queryBuilder += Column(c_ClientActorAlias, IndexedDataEntity.Actor, IndexedActorAttributes.ClassificationItemIds) + " AS " + Column(ClientStatsDetailedAttributes.ClientClassificationItemIds) + ", ";
            queryBuilder += Column(IndexedDataEntity.Client, IndexedClientAttributes.Number, true) + " AS " + Column(ClientStatsDetailedAttributes.ClientNumber) + ", ";
            queryBuilder += Column(IndexedDataEntity.Client, IndexedClientAttributes.Start, true) + " AS " + Column(ClientStatsDetailedAttributes.ClientStart) + ", ";
            queryBuilder += Column(c_ERCActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + " AS " + Column(ClientStatsDetailedAttributes.ERCId) + ", ";
            queryBuilder += Column(c_ERCActorAlias, IndexedDataEntity.Actor, IndexedActorAttributes.Name) + " AS " + Column(ClientStatsDetailedAttributes.ERCName) + ", ";
            // DISTINCT is needed because the transaction join repeats a matter once per matching
            // transaction: a matter with three transactions yields three rows but counts as one.
            // ::int is the PostgreSQL cast that makes the count an integer column.
            queryBuilder += "COUNT(DISTINCT(" + Column(IndexedDataEntity.Matter, StandardAttributes.Id, true) + ")) ::int AS " + Column(ClientStatsDetailedAttributes.NbrMatter) + ", ";
            // Each joined row adds MntFee and MntFeeJudicial, taking a missing value as 0. Rows
            // (100, null) and (50, 20) give 170, and a matter with no matching transaction adds 0
            // rather than turning the sum null.
            queryBuilder += "SUM(COALESCE(" + Column(LedgerEntity.ClientTransaction, ClientTransactionAttributes.MntFee, true) + ",0) + COALESCE(" + Column(LedgerEntity.ClientTransaction, ClientTransactionAttributes.MntFeeJudicial, true) + ",0)) AS " + Column(ClientStatsDetailedAttributes.Fee);

            queryBuilder += "FROM ";

            queryBuilder += BuildVirtualTableQuery();

            // Each helper only appends text, so WHERE must come before GROUP BY, which must come
            // before ORDER BY and the offset and limit clause.
            AppendWhereCriteria(queryBuilder, criteria);
            AppendGroupBy(queryBuilder);
            AppendSortDescriptionOrDefault(queryBuilder, null, sortDescriptor);
            AppendOffsetLimit(queryBuilder, offset, limit, false);

            return queryBuilder;
        }

        /// <summary>
        /// Counts distinct client actor ids over the same joined and filtered rows, without
        /// grouping. No ORDER BY or paging is added, so the count covers all rows the load query
        /// would page through.
        /// </summary>
        public override QueryBuilder BuildCountQuery(ICriteria criteria)
        {
            QueryBuilder queryBuilder = Storage.CreateQueryBuilder();

            queryBuilder += "SELECT COUNT(DISTINCT(";
            queryBuilder += Column(c_ClientActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + ")) FROM ";

            queryBuilder += BuildVirtualTableQuery();

            AppendWhereCriteria(queryBuilder, criteria);

            return queryBuilder;
        }

        /// <summary>
        /// Selects only the requested attributes from the same grouped source. Attributes other
        /// than ClientId and Fee add nothing and are skipped before the separator logic.
        /// </summary>
        public override QueryBuilder BuildAttributeQuery(IEnumerable<Enum> attributes, ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            QueryBuilder queryBuilder = Storage.CreateQueryBuilder();

            queryBuilder += "SELECT ";

            bool first = true;

            // Columns come out in the order the attributes are enumerated, and an attribute listed
            // twice is emitted twice.
            foreach (Enum attribute in attributes)
            {
                if (!attribute.Equals(ClientStatsDetailedAttributes.ClientId) && !attribute.Equals(ClientStatsDetailedAttributes.Fee))
                {
                    continue;
                }

                if (!first)
                {
                    queryBuilder += ", ";
                }
                else
                {
                    first = false;
                }

                if (attribute.Equals(ClientStatsDetailedAttributes.ClientId))
                {
                    queryBuilder += Column(c_ClientActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + " AS " + Column(ClientStatsDetailedAttributes.ClientId);
                }
                else if (attribute.Equals(ClientStatsDetailedAttributes.Fee))
                {
                    queryBuilder += "SUM(COALESCE(" + Column(LedgerEntity.ClientTransaction, ClientTransactionAttributes.MntFee, true) + ",0) + COALESCE(" + Column(LedgerEntity.ClientTransaction, ClientTransactionAttributes.MntFeeJudicial, true) + ",0)) AS " + Column(ClientStatsDetailedAttributes.Fee);
                }
            }

            queryBuilder += "FROM ";

            queryBuilder += BuildVirtualTableQuery();

            AppendWhereCriteria(queryBuilder, criteria);
            // Grouping is kept so that Fee stays a per-client sum, matching the rows the load
            // query returns.
            AppendGroupBy(queryBuilder);
            AppendSortDescriptionOrDefault(queryBuilder, null, sortDescriptor);
            AppendOffsetLimit(queryBuilder, offset, limit, false);

            return queryBuilder;
        }

        /// <summary>
        /// Matter is the base table. Only InfoBureau is an inner join, so matters without a
        /// matching bureau are dropped. Client actor, client, responsible actor and transactions
        /// are LEFT JOINs that keep the matter even when they are missing.
        /// </summary>
        public override string BuildVirtualTableQuery()
        {
            QueryBuilder queryBuilder = Storage.CreateQueryBuilder();

            queryBuilder += TableName(IndexedDataEntity.Matter);
            queryBuilder += "JOIN " + TableName(BusinessEntity.InfoBureau) + " ON " + Column(BusinessEntity.InfoBureau, StandardAttributes.Id, true) + " = " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.InfoBureauId, true);
            queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.Actor) + " AS " + c_ClientActorAlias + " ON " + Column(c_ClientActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + " = " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ClientActorId, true);
            // The client record is reached through the client actor, and the responsible actor
            // comes from the client's ResponsibleActorId, not from a matter column.
            queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.Client) + " ON " + Column(IndexedDataEntity.Client, IndexedClientAttributes.ActorId, true) + " = " + Column(c_ClientActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id);
            queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.Actor) + " AS " + c_ERCActorAlias + " ON " + Column(c_ERCActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + " = " + Column(IndexedDataEntity.Client, IndexedClientAttributes.ResponsibleActorId, true);
            // Provision and Refund transactions are excluded inside the join condition, so they
            // never reach the fee sum or the matter rows that feed it.
            queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.SubLedgerTransaction) + " ON " + Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.MatterId, true) + " = " + Column(IndexedDataEntity.Matter, StandardAttributes.Id, true) + " AND " + Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Type, true) + " != " + ((int)SubLedgerTransactionType.Provision).ToString() + " AND " + Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Type, true) + " != " + ((int)SubLedgerTransactionType.Refund).ToString();
            // These date conditions extend the ON clause of the transaction join just above. They
            // must be appended right after it and before the ClientTransaction join, or they would
            // attach to the wrong clause.
            if (Dates != null)
            {
                if (Dates.Start != null)
                {
                    queryBuilder += " AND " + Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Date, true) + " >= " + queryBuilder.FormatParam(Dates.Start.Value);
                }
                if (Dates.End != null)
                {
                    // The end date is inclusive by whole day. End is moved one day forward and
                    // compared with <, so an End of day D admits any time on D but nothing from
                    // D+1.
                    queryBuilder += " AND " + Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Date, true) + " < " + queryBuilder.FormatParam(Dates.End.Value.AddDays(1));
                }
            }
            // ClientTransaction is matched on the sub-ledger transaction's id. A missing match
            // gives null amounts, which COALESCE in the fee sum turns into 0.
            queryBuilder += "LEFT JOIN " + TableName(LedgerEntity.ClientTransaction) + " ON " + Column(LedgerEntity.ClientTransaction, StandardAttributes.Id, true) + " = " + Column(IndexedDataEntity.SubLedgerTransaction, StandardAttributes.Id, true);

            // Trailing semicolons are trimmed so the text can be placed after FROM and followed by
            // WHERE, GROUP BY and the other clauses.
            return queryBuilder.CommandText.TrimEnd(';');
        }
        #endregion


        #region methods protected
        /// <summary>
        /// The criteria are rendered against this collector and wrapped in parentheses, and null or
        /// empty criteria add no WHERE. They filter joined rows before grouping, so they act on
        /// individual matter and transaction rows, not on aggregated totals.
        /// </summary>
        protected override void AppendWhereCriteria(QueryBuilder queryBuilder, ICriteria criteria)
        {
            if (criteria != null && !criteria.IsEmpty)
            {
                queryBuilder += " WHERE ";
                queryBuilder += "(" + criteria.ToString(this) + ")";
            }
        }
        #endregion
        #region methods private

        private void AppendGroupBy(QueryBuilder queryBuilder)
        {
            // The grouping keys are the client actor, its client record and its responsible actor.
            // Every non-aggregated column the load query selects comes from one of these, so a
            // selected column from another table needs its key added here.
            queryBuilder += "GROUP BY " + Column(c_ClientActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + ", " + Column(IndexedDataEntity.Client, StandardAttributes.Id, true) + ", " + Column(c_ERCActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id);
        }

        private void AppendSortDescriptionOrDefault(QueryBuilder queryBuilder, string entityAlias, SortDescriptor sortDescriptor)
        {
            // sortDescriptor must not be null, since its Count is read. With no entries the rows
            // are ordered by client number ascending; otherwise the base sort expression is
            // appended.
            if (sortDescriptor.Count == 0)
            {
                queryBuilder += "ORDER BY " + Column(IndexedDataEntity.Client, IndexedClientAttributes.Number, true) + " ASC ";
            }
            else
            {
                AppendSortExpression(queryBuilder, null, sortDescriptor);
            }
        }
        #endregion
    }
}
