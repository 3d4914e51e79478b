/*
 * Builds the SQL for per-matter statistics, where each result row is one matter with its info
 * bureau, client actor, client record, two further actors taken from matter columns, and the
 * summed fee of its client transactions. BuildVirtualTableQuery produces the joined source text,
 * and the load, count and attribute queries place it after FROM. Each then appends WHERE and,
 * except for counting, GROUP BY, ORDER BY and paging, in that order. Dates is read while that
 * source is built, so it must be set before a Build call to narrow the summed transactions.
 * Compared with the per-client collector, the grouping is by matter and the extra actors come from
 * the matter.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Helpers;
using System;
using System.Collections.Generic;

namespace OBVATO.Core.DataAccess
{
    internal class DAClientStatsPerMatter : DataAccessCollector
    {
        public const string c_Prefix = "clstpmat";
        public const string c_ClientActorAlias = "clientactor";
        public const string c_ERCActorAlias = "ercactor";
        /// <summary>
        /// Three aliases let the Actor table be joined three times: as the matter's client, through
        /// the matter's ERCActorId, and through its ResponsibleId. Each string is used both after
        /// AS and as the Column qualifier, so both uses must agree.
        /// </summary>
        public const string c_ERDActorAlias = "erdactor";

        public DAClientStatsPerMatter(DbStorage storage) : base(storage, c_Prefix, typeof(ClientStatsDetailedAttributes))
        {
            ConstructMappings(c_Prefix, typeof(ClientStatsDetailedAttributes));
        }

        #region properties
        /// <summary>
        /// Optional window on transaction dates, where a null range or a null side leaves that side
        /// open. Because it narrows the transaction join rather than WHERE, a matter with no
        /// transaction in the window is still returned, with Fee 0.
        /// </summary>
        public DateRange Dates
        {
            get; set;
        }
        #endregion


        #region methods
        /// <summary>
        /// Returns one row per matter. The transaction join repeats a matter once per transaction,
        /// and GROUP BY folds those rows back together while SUM adds their fees.
        /// </summary>
        public override QueryBuilder BuildLoadQuery(ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            QueryBuilder queryBuilder = Storage.CreateQueryBuilder();

            queryBuilder += "SELECT ";

            queryBuilder += Column(IndexedDataEntity.Matter, StandardAttributes.Id, true) + " AS " + Column(ClientStatsDetailedAttributes.MatterId) + ", ";
            queryBuilder += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Number, true) + " AS " + Column(ClientStatsDetailedAttributes.MatterNumber) + ", ";
            queryBuilder += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Description, true) + " AS " + Column(ClientStatsDetailedAttributes.MatterDescription) + ", ";
            queryBuilder += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Start, true) + " AS " + Column(ClientStatsDetailedAttributes.MatterStart) + ", ";
            queryBuilder += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.End, true) + " AS " + Column(ClientStatsDetailedAttributes.MatterEnd) + ", ";
            queryBuilder += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ClassificationItemIds, true) + " AS " + Column(ClientStatsDetailedAttributes.MatterClassificationItemIds) + ", ";
            queryBuilder += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ClassificationDefIds, true) + " AS " + Column(ClientStatsDetailedAttributes.MatterClassificationDefIds) + ", ";
            queryBuilder += Column(BusinessEntity.InfoBureau, StandardAttributes.Id, true) + " AS " + Column(ClientStatsDetailedAttributes.InfoBureauId) + ", ";
            queryBuilder += Column(BusinessEntity.InfoBureau, InfoBureauAttributes.Identifiant, true) + " AS " + Column(ClientStatsDetailedAttributes.InfoBureauIdentifiant) + ", ";
            queryBuilder += Column(c_ClientActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + " AS " + Column(ClientStatsDetailedAttributes.ClientId) + ", ";
            queryBuilder += Column(c_ClientActorAlias, IndexedDataEntity.Actor, IndexedActorAttributes.Name) + " AS " + Column(ClientStatsDetailedAttributes.ClientName) + ", ";
            queryBuilder += Column(c_ClientActorAlias, IndexedDataEntity.Actor, IndexedActorAttributes.ClassificationItemIds) + " AS " + Column(ClientStatsDetailedAttributes.ClientClassificationItemIds) + ", ";
            queryBuilder += Column(c_ClientActorAlias, IndexedDataEntity.Actor, IndexedActorAttributes.ClassificationDefIds) + " AS " + Column(ClientStatsDetailedAttributes.ClientClassificationDefIds) + ", ";
            queryBuilder += Column(IndexedDataEntity.Client, IndexedClientAttributes.Number, true) + " AS " + Column(ClientStatsDetailedAttributes.ClientNumber) + ", ";
            queryBuilder += Column(IndexedDataEntity.Client, IndexedClientAttributes.Start, true) + " AS " + Column(ClientStatsDetailedAttributes.ClientStart) + ", ";
            queryBuilder += Column(c_ERCActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + " AS " + Column(ClientStatsDetailedAttributes.ERCId) + ", ";
            queryBuilder += Column(c_ERCActorAlias, IndexedDataEntity.Actor, IndexedActorAttributes.Name) + " AS " + Column(ClientStatsDetailedAttributes.ERCName) + ", ";
            queryBuilder += Column(c_ERDActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + " AS " + Column(ClientStatsDetailedAttributes.ERDId) + ", ";
            queryBuilder += Column(c_ERDActorAlias, IndexedDataEntity.Actor, IndexedActorAttributes.Name) + " AS " + Column(ClientStatsDetailedAttributes.ERDName) + ", ";
            // Per joined row, MntFee plus MntFeeJudicial, with nulls taken as 0. Transactions
            // (200, 30) and (null, 15) give 245, and a matter whose transactions are all
            // Provision, Refund or outside Dates gives 0.
            queryBuilder += "SUM(COALESCE(" + Column(LedgerEntity.ClientTransaction, ClientTransactionAttributes.MntFee, true) + ",0) + COALESCE(" + Column(LedgerEntity.ClientTransaction, ClientTransactionAttributes.MntFeeJudicial, true) + ",0)) AS " + Column(ClientStatsDetailedAttributes.Fee);

            queryBuilder += "FROM ";

            queryBuilder += BuildVirtualTableQuery();

            AppendWhereCriteria(queryBuilder, criteria);
            AppendGroupBy(queryBuilder);
            AppendSortDescriptionOrDefault(queryBuilder, null, sortDescriptor);
            // Offset and limit follow the ordering, so with no sort requested pages run by
            // ascending matter number.
            AppendOffsetLimit(queryBuilder, offset, limit, false);

            return queryBuilder;
        }

        /// <summary>
        /// Counts distinct matter ids instead of grouping, since the transaction join repeats each
        /// matter per transaction. The same WHERE is applied, but no ORDER BY or paging.
        /// </summary>
        public override QueryBuilder BuildCountQuery(ICriteria criteria)
        {
            QueryBuilder queryBuilder = Storage.CreateQueryBuilder();

            queryBuilder += "SELECT COUNT(DISTINCT(";
            queryBuilder += Column(IndexedDataEntity.Matter, StandardAttributes.Id, true) + ")) FROM ";

            queryBuilder += BuildVirtualTableQuery();

            AppendWhereCriteria(queryBuilder, criteria);

            return queryBuilder;
        }

        /// <summary>
        /// Emits only the requested MatterId, ClientId and Fee columns, in enumeration order, and
        /// emits an attribute twice if it is listed twice. Other attributes are skipped before the
        /// comma logic, so they leave no stray separators. The query is still grouped per matter,
        /// so Fee is a per-matter sum.
        /// </summary>
        public override QueryBuilder BuildAttributeQuery(IEnumerable<Enum> attributes, ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            QueryBuilder queryBuilder = Storage.CreateQueryBuilder();

            queryBuilder += "SELECT ";

            bool first = true;

            foreach (Enum attribute in attributes)
            {
                if (!attribute.Equals(ClientStatsDetailedAttributes.MatterId) && !attribute.Equals(ClientStatsDetailedAttributes.ClientId) && !attribute.Equals(ClientStatsDetailedAttributes.Fee))
                {
                    continue;
                }

                // first is cleared by the first emitted column, so a comma is written only between
                // two kept columns.
                if (!first)
                {
                    queryBuilder += ", ";
                }
                else
                {
                    first = false;
                }

                if (attribute.Equals(ClientStatsDetailedAttributes.MatterId))
                {
                    queryBuilder += Column(IndexedDataEntity.Matter, StandardAttributes.Id, true) + " AS " + Column(ClientStatsDetailedAttributes.MatterId);
                }
                else if (attribute.Equals(ClientStatsDetailedAttributes.ClientId))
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
            AppendGroupBy(queryBuilder);
            AppendSortDescriptionOrDefault(queryBuilder, null, sortDescriptor);
            AppendOffsetLimit(queryBuilder, offset, limit, false);

            return queryBuilder;
        }

        /// <summary>
        /// Matter is the base table, and only InfoBureau is an inner join, so matters without a
        /// bureau row are left out. The client, actor and transaction joins are LEFT JOINs that
        /// keep the matter when they find nothing.
        /// </summary>
        public override string BuildVirtualTableQuery()
        {
            QueryBuilder queryBuilder = Storage.CreateQueryBuilder();

            queryBuilder += TableName(IndexedDataEntity.Matter);
            queryBuilder += "JOIN " + TableName(BusinessEntity.InfoBureau) + " ON " + Column(BusinessEntity.InfoBureau, StandardAttributes.Id, true) + " = " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.InfoBureauId, true);
            queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.Actor) + " AS " + c_ClientActorAlias + " ON " + Column(c_ClientActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + " = " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ClientActorId, true);
            queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.Client) + " ON " + Column(IndexedDataEntity.Client, IndexedClientAttributes.ActorId, true) + " = " + Column(c_ClientActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id);
            // Unlike the per-client source, the ERC actor is taken from the matter's ERCActorId
            // rather than from the client record. The next join takes another actor from the
            // matter's ResponsibleId.
            queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.Actor) + " AS " + c_ERCActorAlias + " ON " + Column(c_ERCActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + " = " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ERCActorId, true);
            queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.Actor) + " AS " + c_ERDActorAlias + " ON " + Column(c_ERDActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + " = " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ResponsibleId, true);
            // Provision and Refund transactions are kept out inside the join condition, so they
            // add nothing to Fee.
            queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.SubLedgerTransaction) + " ON " + Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.MatterId, true) + " = " + Column(IndexedDataEntity.Matter, StandardAttributes.Id, true) + " AND " + Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Type, true) + " != " + ((int)SubLedgerTransactionType.Provision).ToString() + " AND " + Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Type, true) + " != " + ((int)SubLedgerTransactionType.Refund).ToString();
            // The date conditions are appended to the ON clause just built. They must stay between
            // the sub-ledger join and the ClientTransaction join.
            if (Dates != null)
            {
                if (Dates.Start != null)
                {
                    queryBuilder += " AND " + Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Date, true) + " >= " + queryBuilder.FormatParam(Dates.Start.Value);
                }
                if (Dates.End != null)
                {
                    // An End of day D becomes < D+1, so every time on D is included and the end
                    // date is inclusive.
                    queryBuilder += " AND " + Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Date, true) + " < " + queryBuilder.FormatParam(Dates.End.Value.AddDays(1));
                }
            }
            // Rows without a matching client transaction yield null amounts, which the COALESCE
            // calls in the Fee sum count as 0.
            queryBuilder += "LEFT JOIN " + TableName(LedgerEntity.ClientTransaction) + " ON " + Column(LedgerEntity.ClientTransaction, StandardAttributes.Id, true) + " = " + Column(IndexedDataEntity.SubLedgerTransaction, StandardAttributes.Id, true);

            // Trailing semicolons are trimmed so the text can be embedded after FROM with more
            // clauses following.
            return queryBuilder.CommandText.TrimEnd(';');
        }
        #endregion


        #region methods protected
        /// <summary>
        /// Renders the criteria against this collector inside parentheses and skips WHERE when they
        /// are null or empty. Filtering happens before GROUP BY, so criteria test joined rows, not
        /// summed fees.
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
            // Groups by every key that supplies a selected non-aggregated column: matter, client,
            // info bureau and the three actor aliases. A selected column from a new table needs
            // its key added here.
            queryBuilder += "GROUP BY " + Column(IndexedDataEntity.Matter, StandardAttributes.Id, true) + ", " + Column(IndexedDataEntity.Client, StandardAttributes.Id, true) + ", " + Column(BusinessEntity.InfoBureau, StandardAttributes.Id, true) + ", " + Column(c_ClientActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + ", " + Column(c_ERCActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + ", " + Column(c_ERDActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id);
        }

        private void AppendSortDescriptionOrDefault(QueryBuilder queryBuilder, string entityAlias, SortDescriptor sortDescriptor)
        {
            // sortDescriptor must not be null because its Count is read. An empty descriptor sorts
            // by matter number ascending; otherwise the base sort expression is used.
            if (sortDescriptor.Count == 0)
            {
                queryBuilder += "ORDER BY " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Number, true) + " ASC ";
            }
            else
            {
                AppendSortExpression(queryBuilder, null, sortDescriptor);
            }
        }
        #endregion
    }
}
