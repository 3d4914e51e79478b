/*
 * Builds SQL aggregate queries that report, for each responsible actor of a matter, the number of
 * distinct matters and the summed fees of their client transactions. BuildVirtualTableQuery
 * assembles the shared source: matters, their info bureau, the responsible actor, sub-ledger
 * transactions and client transactions. The load, attribute and count builders each place that
 * source after FROM. They then add the criteria as WHERE, and all but the count builder add
 * grouping on the responsible actor id, sorting and paging. Dates is read on every build and
 * limits which transactions contribute fees.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Helpers;
using System;
using System.Collections.Generic;

namespace OBVATO.Core.DataAccess
{
    internal class DAClientStatsPerERD : DataAccessCollector
    {
        #region Constructor
        public const string c_Prefix = "clstperd";
        /// <summary>
        /// c_ERDActorAlias must stay equal to the literal erdactor written into the join of
        /// BuildVirtualTableQuery, or Column(...) refers to an undefined alias.
        /// </summary>
        public const string c_ClientActorAlias = "clientactor";
        public const string c_ERDActorAlias = "erdactor";

        public DAClientStatsPerERD(DbStorage storage)
               : base(storage, c_Prefix, typeof(ClientStatsDetailedAttributes))
        {
            ConstructMappings(c_Prefix, typeof(ClientStatsDetailedAttributes));
        }
        #endregion
        #region Properties
        /// <summary>
        /// Optional bounds on sub-ledger transaction dates. A null range, or a null Start or End,
        /// leaves that side open.
        /// </summary>
        public DateRange Dates { get; set; }
        #endregion

        #region DataAccess
        /// <summary>
        /// Returns one row per responsible actor id with its name, matter count and fee total.
        /// </summary>
        public override QueryBuilder BuildLoadQuery(Filter.ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            var queryBuilder = Storage.CreateQueryBuilder();

            queryBuilder += "SELECT ";
            queryBuilder += Column(c_ERDActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + " AS " + Column(ClientStatsDetailedAttributes.ERDId) + ", ";
            queryBuilder += Column(c_ERDActorAlias, IndexedDataEntity.Actor, IndexedActorAttributes.Name) + " AS " + Column(ClientStatsDetailedAttributes.ERDName) + ", ";
            // DISTINCT counts each matter once even though it repeats for every joined sub-ledger
            // transaction.
            queryBuilder += "COUNT(DISTINCT(" + Column(IndexedDataEntity.Matter, StandardAttributes.Id, true) + ")) ::int AS " + Column(ClientStatsDetailedAttributes.NbrMatter) + ", ";
            // Both fee amounts default to 0 separately, so a missing judicial fee does not cancel
            // the regular fee. Matters without transactions add 0.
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

            // Null responsible ids fold to 0, so matters without a responsible actor count as one
            // group, matching the single null group of the load query's GROUP BY.
            queryBuilder += "SELECT COUNT(DISTINCT(COALESCE(";
            queryBuilder += Column(c_ERDActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + ", 0))) FROM ";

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
                // Attributes not listed below add nothing to the select list and are skipped
                // before their separator.
                if (!attr.Equals(ClientStatsDetailedAttributes.ERDId) && !attr.Equals(ClientStatsDetailedAttributes.ERDName) && !attr.Equals(ClientStatsDetailedAttributes.NbrMatter) && !attr.Equals(ClientStatsDetailedAttributes.Fee))
                {
                    continue;
                }

                // The separator precedes every recognised attribute except the first, so skipped
                // attributes never leave a stray comma. With no recognised attribute, nothing is
                // written between SELECT and FROM.
                if (!first)
                {
                    queryBuilder += ", ";
                }
                else
                {
                    first = false;
                }

                if (attr.Equals(ClientStatsDetailedAttributes.ERDId))
                {
                    queryBuilder += Column(c_ERDActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + " AS " + Column(ClientStatsDetailedAttributes.ERDId);
                }
                else if (attr.Equals(ClientStatsDetailedAttributes.ERDName))
                {
                    queryBuilder += Column(c_ERDActorAlias, IndexedDataEntity.Actor, IndexedActorAttributes.Name) + " AS " + Column(ClientStatsDetailedAttributes.ERDName);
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
        /// Returns text with trailing semicolons removed so it can follow FROM inside the other
        /// queries.
        /// </summary>
        public override string BuildVirtualTableQuery()
        {
            var queryBuilder = Storage.CreateQueryBuilder();

            queryBuilder += TableName(IndexedDataEntity.Matter);
            // Matters without a matching info bureau are dropped by the inner join. Matters
            // without a responsible actor remain through the LEFT join and form a null group.
            queryBuilder += "JOIN " + TableName(BusinessEntity.InfoBureau) + " ON " + Column(BusinessEntity.InfoBureau, StandardAttributes.Id, true) + " = " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.InfoBureauId, true);
            queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.Actor) + " AS erdactor ON " + Column(c_ERDActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + " = " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ResponsibleId, true);

            // Provision and Refund types are filtered in the ON clause, so matters having only
            // those transactions still appear, with zero fees.
            queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.SubLedgerTransaction) + " ON " + Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.MatterId, true) + " = " + Column(IndexedDataEntity.Matter, StandardAttributes.Id, true) + " AND " + Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Type, true) + " != " + ((int)SubLedgerTransactionType.Provision).ToString() + " AND " + Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Type, true) + " != " + ((int)SubLedgerTransactionType.Refund).ToString();
            // Date bounds sit in the same ON clause, so they narrow the fee sum but never remove a
            // matter from the count.
            if (Dates != null)
            {
                if (Dates.Start != null)
                    queryBuilder += " AND " + Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Date, true) + " >= " + queryBuilder.FormatParam(Dates.Start.Value);
                // Adding one day makes End inclusive: End on day D gives < D + 1 day, keeping
                // transactions made at any time on D.
                if (Dates.End != null)
                    queryBuilder += " AND " + Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Date, true) + " < " + queryBuilder.FormatParam(Dates.End.Value.AddDays(1));
            }
            queryBuilder += "LEFT JOIN " + TableName(LedgerEntity.ClientTransaction) + " ON " + Column(LedgerEntity.ClientTransaction, StandardAttributes.Id, true) + " = " + Column(IndexedDataEntity.SubLedgerTransaction, StandardAttributes.Id, true);

            return queryBuilder.CommandText.TrimEnd(';');
        }

        /// <summary>
        /// Null or empty criteria add no WHERE. Otherwise the rendered criteria are parenthesised
        /// after WHERE.
        /// </summary>
        protected override void AppendWhereCriteria(QueryBuilder queryBuilder, Filter.ICriteria criteria)
        {
            if (criteria != null && !criteria.IsEmpty)
            {
                queryBuilder += " WHERE ";
                queryBuilder += "(" + criteria.ToString(this) + ")";
            }
        }

        /// <summary>
        /// Groups by the responsible actor id alone.
        /// </summary>
        private void AppendGroupBy(QueryBuilder queryBuilder)
        {
            queryBuilder += "GROUP BY " + Column(c_ERDActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id);
        }

        /// <summary>
        /// sortDescriptor must be non-null because Count is read directly. An empty descriptor
        /// defaults to responsible actor name ascending.
        /// </summary>
        private void AppendSortDescriptionOrDefault(QueryBuilder queryBuilder, string entityAlias, SortDescriptor sortDescriptor)
        {
            if (sortDescriptor.Count == 0)
                queryBuilder += "ORDER BY " + Column(c_ERDActorAlias, IndexedDataEntity.Actor, IndexedActorAttributes.Name) + " ASC ";
            else
                AppendSortExpression(queryBuilder, null, sortDescriptor);
        }

        #endregion
    }
}
