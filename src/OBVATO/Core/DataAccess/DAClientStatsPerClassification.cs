/*
 * Builds grouped SQL queries that report, for each item of one classification, the number of
 * distinct client actors and matters in it and the sum of their activity fees. BuildLoadQuery and
 * BuildAttributeQuery both select from the join chain of BuildVirtualTableQuery, then add WHERE,
 * GROUP BY, ORDER BY and offset/limit, in the order SQL requires. BuildCountQuery counts the
 * groups those queries would return. GroupByClassificationId, Language and Dates are read while
 * the join chain is written, so they must be set before any query is built.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Utilities;
using OBVATO.Utilities.Helpers;
using System;
using System.Collections.Generic;

namespace OBVATO.Core.DataAccess
{
    internal class DAClientStatsPerClassification : DataAccessCollector
    {
        public const string c_Prefix = "clstpcla";

        /// <summary>
        /// Mappings are built from the same prefix and attribute type that are passed to the base.
        /// </summary>
        public DAClientStatsPerClassification(DbStorage storage) : base(storage, c_Prefix, typeof(ClientStatsAggregateAttributes))
        {
            ConstructMappings(c_Prefix, typeof(ClientStatsAggregateAttributes));
        }

        /// <summary>
        /// Id of the classification definition whose items become the groups; it is matched in the
        /// ClassificationItem join.
        /// </summary>
        public int GroupByClassificationId { get; set; }
        /// <summary>
        /// Language code for group names. When it is null, both string joins fall back to "fr".
        /// </summary>
        public string Language { get; set; }
        /// <summary>
        /// Optional transaction date window; only its non-null ends add a condition.
        /// </summary>
        public DateRange Dates { get; set; }

        public override QueryBuilder BuildLoadQuery(ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            var queryBuilder = Storage.CreateQueryBuilder();
            queryBuilder += "SELECT ";
            queryBuilder += Column(ListEntity.ClassificationItem, StandardAttributes.Id) + " AS " + Column(ClientStatsAggregateAttributes.GroupId) + ", ";            
            // A negative item value takes its name from the system strings, and any other value
            // takes it from the user strings. An item with no row in the chosen table gets a NULL
            // name.
            queryBuilder += "(CASE WHEN " + Column(ListEntity.ClassificationItem, ClassificationItemAttributes.Value) + " < 0 THEN " + Column(ListEntity.SystemString, SystemStringAttributes.Value) + " ELSE " + Column(ListEntity.UserString, UserStringAttributes.Value) + " END) AS " + Column(ClientStatsAggregateAttributes.GroupName) + ", ";
            // DISTINCT is needed because the transaction and activity joins repeat each actor and
            // matter once per joined row, and a matter with three activities must still count
            // once. The ::int cast turns the bigint that PostgreSQL returns for COUNT into an int.
            queryBuilder += "COUNT(DISTINCT(" + Column(IndexedDataEntity.Actor, StandardAttributes.Id) + ")) ::int AS " + Column(ClientStatsAggregateAttributes.NbrClient) + ", ";
            queryBuilder += "COUNT(DISTINCT(" + Column(IndexedDataEntity.Matter, StandardAttributes.Id) + ")) ::int AS " + Column(ClientStatsAggregateAttributes.NbrMatter) + ", ";
            // Fees are summed over every activity row reached through the transactions. An actor
            // in two items of the classification therefore adds its fees to both groups.
            queryBuilder += "SUM(" + Column(IndexedDataEntity.Activity, IndexedActivityAttributes.Honoraires) + ") AS " + Column(ClientStatsAggregateAttributes.Fee);
            queryBuilder += "FROM ";
            queryBuilder += BuildVirtualTableQuery();                
            AppendWhereCriteria(queryBuilder, criteria);           
            AppendGroupBy(queryBuilder);           
            AppendSortDescriptionOrDefault(queryBuilder, null, sortDescriptor);
            AppendOffsetLimit(queryBuilder, offset, limit);
            return queryBuilder;
        }

        public override QueryBuilder BuildCountQuery(ICriteria criteria)
        {
            var queryBuilder = Storage.CreateQueryBuilder();
            // COUNT(DISTINCT) skips NULLs, but the grouped queries still return a row for actors
            // with no item in the classification. Mapping that NULL id to 0 counts it: items 5 and
            // 7 plus unclassified actors give 3.
            queryBuilder += "SELECT COUNT(DISTINCT(COALESCE(";
            queryBuilder += Column(ListEntity.ClassificationItem, StandardAttributes.Id) + ", 0))) FROM ";
            queryBuilder += BuildVirtualTableQuery();
            AppendWhereCriteria(queryBuilder, criteria);
            return queryBuilder;
        }

        /// <summary>
        /// Emits only the requested columns, each with the same expression as BuildLoadQuery. It
        /// keeps the same grouping, sort and paging, so the rows line up with a full load.
        /// </summary>
        public override QueryBuilder BuildAttributeQuery(IEnumerable<Enum> attributes, ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            var queryBuilder = Storage.CreateQueryBuilder();
            queryBuilder += "SELECT ";
            var first = true;
            foreach (Enum attribute in attributes)
            {
                if (!first)
                    queryBuilder += ", ";
                else first = false;
                if (attribute.Equals(ClientStatsAggregateAttributes.GroupId))
                {
                    queryBuilder += Column(ListEntity.ClassificationItem, StandardAttributes.Id) + " AS " + Column(ClientStatsAggregateAttributes.GroupId);
                }
                else if (attribute.Equals(ClientStatsAggregateAttributes.GroupName))
                {
                    // This test uses the item value, as BuildLoadQuery does; both
                    // decide the same CASE.
                    queryBuilder += "(CASE WHEN " + Column(ListEntity.ClassificationItem, ClassificationItemAttributes.Value) + " < 0 THEN " + Column(ListEntity.SystemString, SystemStringAttributes.Value) + " ELSE " + Column(ListEntity.UserString, UserStringAttributes.Value) + " END) AS " + Column(ClientStatsAggregateAttributes.GroupName);
                }
                else if (attribute.Equals(ClientStatsAggregateAttributes.NbrClient))
                {
                    queryBuilder += "COUNT(DISTINCT(" + Column(IndexedDataEntity.Actor, StandardAttributes.Id) + ")) ::int AS " + Column(ClientStatsAggregateAttributes.NbrClient);
                }
                else if (attribute.Equals(ClientStatsAggregateAttributes.NbrMatter))
                {
                    queryBuilder += "COUNT(DISTINCT(" + Column(IndexedDataEntity.Matter, StandardAttributes.Id) + ")) ::int AS " + Column(ClientStatsAggregateAttributes.NbrMatter);
                }
                else if (attribute.Equals(ClientStatsAggregateAttributes.Fee))
                {
                    queryBuilder += "SUM(" + Column(IndexedDataEntity.Activity, IndexedActivityAttributes.Honoraires) + ") AS " + Column(ClientStatsAggregateAttributes.Fee);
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

        public override string BuildVirtualTableQuery()
        {
            var queryBuilder = Storage.CreateQueryBuilder();
            queryBuilder += TableName(IndexedDataEntity.Matter);
            queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.Actor) + " ON " + Column(IndexedDataEntity.Actor, StandardAttributes.Id) + " = " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ClientActorId);
            // Both conditions sit in the ON clause, so only items of the chosen classification
            // join. = ANY matches an item id against the actor's array of item ids, which gives
            // one row per matching item, or one row with a NULL item when none match.
            queryBuilder += "LEFT JOIN " + TableName(ListEntity.ClassificationItem) + " ON " +
                Column(ListEntity.ClassificationItem, ClassificationItemAttributes.ClassificationDefId) + " = " + queryBuilder.FormatParam(GroupByClassificationId) + " AND " +
                Column(ListEntity.ClassificationItem, StandardAttributes.Id) + " = ANY(" + Column(IndexedDataEntity.Actor, IndexedActorAttributes.ClassificationItemIds) + ")";
            // User strings and system strings are joined on the same key (item value, type and
            // language). The CASE in the select list decides which of the two is used.
            queryBuilder += "LEFT JOIN " + TableName(ListEntity.UserString) + " ON " +
                Column(ListEntity.UserString, UserStringAttributes.StringId) + " = " + Column(ListEntity.ClassificationItem, ClassificationItemAttributes.Value) + " AND " +
                Column(ListEntity.UserString, UserStringAttributes.Type) + " = " + queryBuilder.FormatParam("classification_item_value") + " AND " +
                Column(ListEntity.UserString, UserStringAttributes.Language) + " = " + queryBuilder.FormatParam(Language ?? "fr");
            queryBuilder += "LEFT JOIN " + TableName(ListEntity.SystemString) + " ON " +
                Column(ListEntity.SystemString, SystemStringAttributes.StringId) + " = " + Column(ListEntity.ClassificationItem, ClassificationItemAttributes.Value) + " AND " +
                Column(ListEntity.SystemString, SystemStringAttributes.Type) + " = " + queryBuilder.FormatParam("classification_item_value") + " AND " +
                Column(ListEntity.SystemString, SystemStringAttributes.Language) + " = " + queryBuilder.FormatParam(Language ?? "fr");
            queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.SubLedgerTransaction) + " ON " + Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.MatterId) + " = " + Column(IndexedDataEntity.Matter, StandardAttributes.Id) + " AND " +
                Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Type) + " != " + ((int)SubLedgerTransactionType.Provision).ToString() + " AND " +
                Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Type) + " != " + ((int)SubLedgerTransactionType.Refund).ToString();
            // Uses the same window rule as the aggregator: Start is inclusive, and End is pushed
            // out one day and compared with < so its whole day counts. The window only limits
            // which transactions join.
            if (Dates != null)
            {
                if (Dates.Start != null)
                    queryBuilder += " AND " + Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Date) + " >= " + queryBuilder.FormatParam(Dates.Start.Value);
                if (Dates.End != null)
                    queryBuilder += " AND " + Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Date) + " < " + queryBuilder.FormatParam(Dates.End.Value.AddDays(1));
            }
            // Activities are linked to a sub-ledger transaction through their InvoiceId, so only
            // activities whose transaction was joined above add fees.
            queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.Activity) + " ON " +
                Column(IndexedDataEntity.Activity, IndexedActivityAttributes.InvoiceId) + " = " + Column(IndexedDataEntity.SubLedgerTransaction, StandardAttributes.Id);
            // Trailing semicolons are stripped so the fragment can follow FROM in the outer
            // queries.
            return queryBuilder.CommandText.TrimEnd(';');
        }

        protected override void AppendWhereCriteria(QueryBuilder queryBuilder, ICriteria criteria)
        {
            if (criteria != null && !criteria.IsEmpty)
            {
                queryBuilder += " WHERE ";
                queryBuilder += "(" + criteria.ToString(this) + ")";
            }
        }

        private void AppendGroupBy(QueryBuilder queryBuilder)
        {
            // Groups are keyed by item id. Both string ids are part of the key as well, so each
            // group carries at most one user string id and one system string id for the name CASE.
            queryBuilder += "GROUP BY " + Column(ListEntity.ClassificationItem, StandardAttributes.Id) + ", "
                + Column(ListEntity.UserString, StandardAttributes.Id) + ", "
                + Column(ListEntity.SystemString, StandardAttributes.Id);
        }

        private void AppendSortDescriptionOrDefault(QueryBuilder queryBuilder, string entityAlias, SortDescriptor sortDescriptor)
        {
            // When no sort is requested, groups are ordered by their user-string name.
            if (sortDescriptor.Count == 0)
                queryBuilder += "ORDER BY " + Column(ListEntity.UserString, UserStringAttributes.Value) + " ASC ";
            else
                AppendSortExpression(queryBuilder, null, sortDescriptor);
        }

    }
}
