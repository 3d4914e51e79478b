/*
 * Builds SQL aggregate queries that report, for each ERC actor assigned to a matter, how many
 * distinct clients and matters it has and the summed fees of their client transactions.
 * BuildVirtualTableQuery assembles the shared source: matters, their info bureau, client and ERC
 * actors, sub-ledger transactions and client transactions. The load, attribute and count builders
 * each place that source after FROM. They then add a WHERE clause from the criteria, and all but
 * the count builder add grouping on the ERC id, sorting and paging. Dates is read on every build,
 * so it has to be set before building to restrict which transactions add fees.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Helpers;
using System;
using System.Collections.Generic;

namespace OBVATO.Core.DataAccess
{
    internal class DAClientStatsPerERC : DataAccessCollector
    {
        #region Constructor
        /// <summary>
        /// Prefix handed both to the base constructor and to ConstructMappings, together with the
        /// ClientStatsDetailedAttributes enum.
        /// </summary>
        public const string c_Prefix = "clstperc";
        /// <summary>
        /// The two alias constants must equal the literal aliases clientactor and ercactor written
        /// into the joins of BuildVirtualTableQuery. If one is changed without the other,
        /// Column(...) points at an alias the FROM source never defines.
        /// </summary>
        public const string c_ClientActorAlias = "clientactor";
        public const string c_ERCActorAlias = "ercactor";

        public DAClientStatsPerERC(DbStorage storage)
               : base(storage, c_Prefix, typeof(ClientStatsDetailedAttributes))
        {
            ConstructMappings(c_Prefix, typeof(ClientStatsDetailedAttributes));
        }
        #endregion
        #region Properties
        /// <summary>
        /// Optional bounds on sub-ledger transaction dates. A null range, or a null Start or End,
        /// leaves that side unbounded.
        /// </summary>
        public DateRange Dates { get; set; }
        #endregion

        #region DataAccess

        /// <summary>
        /// Selects every statistic column and returns one row per ERC id, with the sort and paging
        /// applied after grouping.
        /// </summary>
        public override QueryBuilder BuildLoadQuery(Filter.ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            var queryBuilder = Storage.CreateQueryBuilder();

            queryBuilder += "SELECT ";
            queryBuilder += Column(c_ERCActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + " AS " + Column(ClientStatsDetailedAttributes.ERCId) + ", ";
            queryBuilder += Column(c_ERCActorAlias, IndexedDataEntity.Actor, IndexedActorAttributes.Name) + " AS " + Column(ClientStatsDetailedAttributes.ERCName) + ", ";
            // DISTINCT is needed because each matter row repeats once per joined sub-ledger
            // transaction, which would inflate plain counts.
            queryBuilder += "COUNT(DISTINCT(" + Column(c_ClientActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + ")) ::int AS " + Column(ClientStatsDetailedAttributes.NbrClient) + ", ";
            queryBuilder += "COUNT(DISTINCT(" + Column(IndexedDataEntity.Matter, StandardAttributes.Id, true) + ")) ::int AS " + Column(ClientStatsDetailedAttributes.NbrMatter) + ", ";
            // Each amount falls back to 0 on its own, so a transaction with MntFee 100 and no
            // judicial fee adds 100 instead of turning the row into null. A matter with no
            // matching transaction adds 0.
            queryBuilder += "SUM(COALESCE(" + Column(LedgerEntity.ClientTransaction, ClientTransactionAttributes.MntFee, true) + ",0) + COALESCE(" + Column(LedgerEntity.ClientTransaction, ClientTransactionAttributes.MntFeeJudicial, true) + ",0)) AS " + Column(ClientStatsDetailedAttributes.Fee);

            queryBuilder += "FROM ";
            queryBuilder += BuildVirtualTableQuery();

            AppendWhereCriteria(queryBuilder, criteria);
            AppendGroupBy(queryBuilder);
            AppendSortDescriptionOrDefault(queryBuilder, null, sortDescriptor);
            AppendOffsetLimit(queryBuilder, offset, limit);

            return queryBuilder;
        }

        public override QueryBuilder BuildCountQuery(Filter.ICriteria criteria)
        {
            var queryBuilder = Storage.CreateQueryBuilder();

            // Counts the groups the load query would return. Null ERC ids fold to 0, so the single
            // null group that GROUP BY forms for matters without an ERC is counted once, because
            // COUNT DISTINCT would otherwise ignore nulls.
            queryBuilder += "SELECT COUNT(DISTINCT(COALESCE(";
            queryBuilder += Column(c_ERCActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + ", 0))) FROM ";

            queryBuilder += BuildVirtualTableQuery();

            AppendWhereCriteria(queryBuilder, criteria);

            return queryBuilder;
        }

        public override QueryBuilder BuildAttributeQuery(IEnumerable<Enum> attributes, Filter.ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            var queryBuilder = Storage.CreateQueryBuilder();

            queryBuilder += "SELECT ";

            var first = true;
            foreach (var attr in attributes)
            {
                // Unrecognised attributes add no column and are skipped before their comma.
                if (!attr.Equals(ClientStatsDetailedAttributes.ERCId) && !attr.Equals(ClientStatsDetailedAttributes.ERCName) && !attr.Equals(ClientStatsDetailedAttributes.NbrClient) && !attr.Equals(ClientStatsDetailedAttributes.NbrMatter) && !attr.Equals(ClientStatsDetailedAttributes.Fee))
                {
                    continue;
                }

                // A comma goes before every recognised attribute except the first. So [Fee, an
                // unknown value, ERCName] yields the fee sum, one comma, then the ERC name. If
                // none is recognised, nothing is written between SELECT and FROM.
                if (!first)
                {
                    queryBuilder += ", ";
                }
                else
                {
                    first = false;
                }

                if (attr.Equals(ClientStatsDetailedAttributes.ERCId))
                {
                    queryBuilder += Column(c_ERCActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + " AS " + Column(ClientStatsDetailedAttributes.ERCId);
                }
                else if (attr.Equals(ClientStatsDetailedAttributes.ERCName))
                {
                    queryBuilder += Column(c_ERCActorAlias, IndexedDataEntity.Actor, IndexedActorAttributes.Name) + " AS " + Column(ClientStatsDetailedAttributes.ERCName);
                }
                else if (attr.Equals(ClientStatsDetailedAttributes.NbrClient))
                {
                    queryBuilder += "COUNT(DISTINCT(" + Column(c_ClientActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + ")) ::int AS " + Column(ClientStatsDetailedAttributes.NbrClient);
                }
                else if (attr.Equals(ClientStatsDetailedAttributes.NbrMatter))
                {
                    queryBuilder += "COUNT(DISTINCT(" + Column(IndexedDataEntity.Matter, StandardAttributes.Id, true) + ")) ::int AS " + Column(ClientStatsDetailedAttributes.NbrMatter);
                }
                else if (attr.Equals(ClientStatsDetailedAttributes.Fee))
                {
                    queryBuilder += "SUM(COALESCE(" + Column(LedgerEntity.ClientTransaction, ClientTransactionAttributes.MntFee, true) + ",0) + COALESCE(" + Column(LedgerEntity.ClientTransaction, ClientTransactionAttributes.MntFeeJudicial, true) + ",0)) AS " + Column(ClientStatsDetailedAttributes.Fee);
                }
            }

            queryBuilder += "FROM ";
            queryBuilder += BuildVirtualTableQuery();

            AppendWhereCriteria(queryBuilder, criteria);
            AppendGroupBy(queryBuilder);
            AppendSortDescriptionOrDefault(queryBuilder, null, sortDescriptor);
            AppendOffsetLimit(queryBuilder, offset, limit);

            return queryBuilder;
        }

        /// <summary>
        /// Returns plain text instead of a builder, with trailing semicolons trimmed so the text
        /// can be placed after FROM in the other queries.
        /// </summary>
        public override string BuildVirtualTableQuery()
        {
            var queryBuilder = Storage.CreateQueryBuilder();

            // The inner join drops matters with no matching info bureau. The actor joins are LEFT,
            // so matters without a client or an ERC stay in the result.
            queryBuilder += TableName(IndexedDataEntity.Matter);
            queryBuilder += "JOIN " + TableName(BusinessEntity.InfoBureau) + " ON " + Column(BusinessEntity.InfoBureau, StandardAttributes.Id, true) + " = " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.InfoBureauId, true);
            queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.Actor) + " AS clientactor ON " + Column(c_ClientActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + " = " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ClientActorId, true);
            queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.Actor) + " AS ercactor ON " + Column(c_ERCActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + " = " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ERCActorId, true);

            // Provision and Refund transactions are excluded inside the ON clause, not in WHERE. A
            // matter whose only transactions are of those types is therefore still counted, with
            // zero fees.
            queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.SubLedgerTransaction) + " ON " + Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.MatterId, true) + " = " + Column(IndexedDataEntity.Matter, StandardAttributes.Id, true) + " AND " + Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Type, true) + " != " + ((int)SubLedgerTransactionType.Provision).ToString() + " AND " + Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Type, true) + " != " + ((int)SubLedgerTransactionType.Refund).ToString();
            // The date bounds are also part of the ON clause, so they limit which transactions add
            // fees but never remove matters or clients from the counts.
            if (Dates != null)
            {
                if (Dates.Start != null)
                    queryBuilder += " AND " + Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Date, true) + " >= " + queryBuilder.FormatParam(Dates.Start.Value);
                // End is inclusive by whole day: an End of day D becomes < D + 1 day, so a
                // transaction at any time on D is kept.
                if (Dates.End != null)
                    queryBuilder += " AND " + Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Date, true) + " < " + queryBuilder.FormatParam(Dates.End.Value.AddDays(1));
            }
            queryBuilder += "LEFT JOIN " + TableName(LedgerEntity.ClientTransaction) + " ON " + Column(LedgerEntity.ClientTransaction, StandardAttributes.Id, true) + " = " + Column(IndexedDataEntity.SubLedgerTransaction, StandardAttributes.Id, true);

            return queryBuilder.CommandText.TrimEnd(';');
        }

        /// <summary>
        /// Wraps the rendered criteria in parentheses after WHERE. Null or empty criteria add no
        /// WHERE, so every joined row is aggregated.
        /// </summary>
        protected override void AppendWhereCriteria(QueryBuilder queryBuilder, OBVATO.Core.Filter.ICriteria criteria)
        {
            if (criteria != null && !criteria.IsEmpty)
            {
                queryBuilder += " WHERE ";
                queryBuilder += "(" + criteria.ToString(this) + ")";
            }
        }

        /// <summary>
        /// Groups only by the ERC id, so all matters lacking an ERC land in one null group.
        /// </summary>
        private void AppendGroupBy(QueryBuilder queryBuilder)
        {
            queryBuilder += "GROUP BY " + Column(c_ERCActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id);
        }

        /// <summary>
        /// sortDescriptor must not be null because its Count is read directly. An empty descriptor
        /// falls back to ERC name ascending; otherwise the descriptor's own expression is appended.
        /// </summary>
        private void AppendSortDescriptionOrDefault(QueryBuilder queryBuilder, string entityAlias, SortDescriptor sortDescriptor)
        {
            if (sortDescriptor.Count == 0)
                queryBuilder += "ORDER BY " + Column(c_ERCActorAlias, IndexedDataEntity.Actor, IndexedActorAttributes.Name) + " ASC ";
            else
                AppendSortExpression(queryBuilder, null, sortDescriptor);
        }

        #endregion
    }
}
