/*
 * Builds PostgreSQL-style query text for client statistics grouped by a matter label: one
 * collector groups by the matter's pricing-mode label, the other by its matter-type classification
 * item. In both, BuildVirtualTableQuery produces a FROM fragment: matters left-joined to label
 * rows, to sub-ledger transactions (two type codes excluded, optionally limited by date) and to
 * activities. The load and attribute queries place that fragment after their select list, then
 * append the criteria, GROUP BY, ORDER BY and offset/limit in that order. The count query reuses
 * the fragment and criteria but neither groups nor sorts. Language and Dates are read while the
 * fragment is built, so they must be set before any Build method is called.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO.Compression;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DownloadableContentObjects;
using OBVATO.Core.Filter;
using OBVATO.Utilities.ExceptionHandling;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Helpers;
using OBVATO.Utilities.Logging;
using OBVATO.Utilities.Mail;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Produces one row per pricing-mode label, with the distinct matter count and the summed fee
    /// for that label.
    /// </summary>
    internal class DAClientStatsPerFeeType : DataAccessCollector
    {
        public const string c_Prefix = "clstpftype";

        /// <summary>
        /// The base constructor and ConstructMappings both receive the same prefix and attribute
        /// enum; the mapping for ClientStatsAggregateAttributes is assumed to come from these two
        /// calls.
        /// </summary>
        public DAClientStatsPerFeeType(DbStorage storage) 
            : base(storage, c_Prefix, typeof(ClientStatsAggregateAttributes))
        {
            ConstructMappings(c_Prefix, typeof(ClientStatsAggregateAttributes));
        }

        /// <summary>
        /// Selects which label language is joined; when null, the join uses "fr".
        /// </summary>
        public string Language { get; set; }
        /// <summary>
        /// Optional window on sub-ledger transaction dates; either bound may be missing, and null
        /// applies no date limit.
        /// </summary>
        public DateRange Dates { get; set; }

        /// <summary>
        /// Selects all four aggregate columns in a fixed order: group id, label, matter count, fee.
        /// </summary>
        public override QueryBuilder BuildLoadQuery(ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            var queryBuilder = Storage.CreateQueryBuilder();
            queryBuilder += "SELECT ";
            queryBuilder += Column(ListEntity.SystemString, StandardAttributes.Id) + " AS " + Column(ClientStatsAggregateAttributes.GroupId) + ", ";
            queryBuilder += Column(ListEntity.SystemString, SystemStringAttributes.Value) + " AS " + Column(ClientStatsAggregateAttributes.GroupName) + ", ";
            // Joining transactions and activities repeats each matter row once per matching row,
            // so the count must be DISTINCT; the ::int cast returns an int rather than the
            // database's default count type.
            queryBuilder += "COUNT(DISTINCT(" + Column(IndexedDataEntity.Matter, StandardAttributes.Id) + ")) ::int AS " + Column(ClientStatsAggregateAttributes.NbrMatter) + ", ";
            // SUM over the left-joined activities is NULL for a group whose matters have no
            // matching activity.
            queryBuilder += "SUM(" + Column(IndexedDataEntity.Activity, IndexedActivityAttributes.Honoraires) + ") AS " + Column(ClientStatsAggregateAttributes.Fee);
            queryBuilder += "FROM ";
            queryBuilder += BuildVirtualTableQuery();
            AppendWhereCriteria(queryBuilder, criteria);
            AppendGroupBy(queryBuilder);
            // Passes no alias; with an empty sort descriptor the rows are ordered by label.
            AppendSortDescriptionOrDefault(queryBuilder, null, sortDescriptor);
            AppendOffsetLimit(queryBuilder, offset, limit);
            return queryBuilder;
        }

        /// <summary>
        /// Matters without a matching label have a NULL group id, and COUNT(DISTINCT) ignores
        /// NULLs; COALESCE maps them to 0 so they count as one extra group. For example, labels 5,
        /// 7 and a NULL give a count of 3.
        /// </summary>
        public override QueryBuilder BuildCountQuery(ICriteria criteria)
        {
            var queryBuilder = Storage.CreateQueryBuilder();
            queryBuilder += "SELECT COUNT(DISTINCT(COALESCE(";
            queryBuilder += Column(ListEntity.SystemString, StandardAttributes.Id) + ", 0))) FROM ";
            queryBuilder += BuildVirtualTableQuery();
            AppendWhereCriteria(queryBuilder, criteria);
            return queryBuilder;
        }

        /// <summary>
        /// Builds the same query as BuildLoadQuery, but only for the requested attributes; output
        /// columns follow the enumeration's order.
        /// </summary>
        public override QueryBuilder BuildAttributeQuery(IEnumerable<Enum> attributes, ICriteria criteria, 
            SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            var queryBuilder = Storage.CreateQueryBuilder();
            queryBuilder += "SELECT ";
            // Puts a comma before every emitted column except the first.
            var first = true;
            foreach (var attribute in attributes)
            {
                if (first == false)
                {
                    queryBuilder += ", ";
                }
                else
                {
                    first = false;
                }
                if (attribute.Equals(ClientStatsAggregateAttributes.GroupId))
                {
                    queryBuilder += Column(ListEntity.SystemString, StandardAttributes.Id) + " AS " + Column(ClientStatsAggregateAttributes.GroupId);
                }
                else if (attribute.Equals(ClientStatsAggregateAttributes.GroupName))
                {
                    queryBuilder += Column(ListEntity.SystemString, SystemStringAttributes.Value) + " AS " + Column(ClientStatsAggregateAttributes.GroupName);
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

        /// <summary>
        /// Returns the text that follows FROM; the joins are LEFT joins, so every matter row
        /// survives even when no label, transaction or activity matches it.
        /// </summary>
        public override string BuildVirtualTableQuery()
        {
            var queryBuilder = Storage.CreateQueryBuilder();
            queryBuilder += TableName(IndexedDataEntity.Matter);
            // The label is the system string whose SystemId equals the matter's pricing mode,
            // restricted to the "matter_pricing_mode" string type and the chosen language.
            queryBuilder += "LEFT JOIN " + TableName(ListEntity.SystemString) + " ON " +
                            Column(ListEntity.SystemString, SystemStringAttributes.SystemId) + " = " +
                            Column(IndexedDataEntity.Matter, IndexedMatterAttributes.PricingMode) +
                            " AND " + Column(ListEntity.SystemString, SystemStringAttributes.Type) + " = " +
                            queryBuilder.FormatParam("matter_pricing_mode") + " AND " +
                            Column(ListEntity.SystemString, SystemStringAttributes.Language) + " = " +
                            queryBuilder.FormatParam(Language ?? "fr");
            // The type exclusions sit in the ON clause rather than in WHERE, so a matter that only
            // has excluded transactions is still counted, with no fee.
            queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.SubLedgerTransaction) + " ON " +
                            Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.MatterId) +
                            " = " + Column(IndexedDataEntity.Matter, StandardAttributes.Id) + " AND " +
                            Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Type) +
                            " != " + 18 + " AND " +
                            Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Type) +
                            " != " + 17;
            // The date bounds are appended to the transaction join's ON clause, not to a WHERE. A
            // matter with no transaction in the window keeps its row and adds to NbrMatter, but
            // contributes nothing to Fee.
            if (Dates != null)
            {
                if (Dates.Start.HasValue)
                {
                    queryBuilder += " AND " + Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Date) + " >= " + queryBuilder.FormatParam(Dates.Start.Value);
                }
                if (Dates.End.HasValue)
                {
                    // The end bound is exclusive and moved forward one day. If End is midnight of
                    // a given day, the test becomes "before the next midnight", so transactions at
                    // any time on the end day still count.
                    queryBuilder += " AND " + Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Date) + " < " + queryBuilder.FormatParam(Dates.End.Value.AddDays(1));
                }
            }
            // Activities are tied to a transaction when their InvoiceId equals the transaction's
            // Id.
            queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.Activity) + " ON " +
                            Column(IndexedDataEntity.Activity, IndexedActivityAttributes.InvoiceId) +
                            " = " + Column(IndexedDataEntity.SubLedgerTransaction, StandardAttributes.Id);
            // The fragment is spliced into a larger statement, so any trailing ';' in the
            // builder's text is removed first.
            return queryBuilder.CommandText.TrimEnd(';');
        }

        /// <summary>
        /// Adds a WHERE only for non-null, non-empty criteria. The criteria are rendered against
        /// this collector and wrapped in parentheses.
        /// </summary>
        protected override void AppendWhereCriteria(QueryBuilder queryBuilder, ICriteria criteria)
        {
            if (criteria != null && !criteria.IsEmpty)
            {
                queryBuilder += " WHERE ";
                queryBuilder += "(" + criteria.ToString(this) + ")";
            }
        }

        /// <summary>
        /// Groups by the label row's Id; all matters without a label fall into a single NULL group.
        /// </summary>
        private void AppendGroupBy(QueryBuilder queryBuilder)
        {
            queryBuilder += "GROUP BY " + Column(ListEntity.SystemString, StandardAttributes.Id);
        }

        /// <summary>
        /// sortDescriptor is read without a null check, so callers must pass one; an empty
        /// descriptor means ascending label order.
        /// </summary>
        private void AppendSortDescriptionOrDefault(QueryBuilder queryBuilder, string entityAlias, SortDescriptor sortDescriptor)
        {
            if (sortDescriptor.Count == 0)
            {
                queryBuilder += "ORDER BY " + Column(ListEntity.SystemString, SystemStringAttributes.Value) + " ASC ";
            }
            else
            {
                AppendSortExpression(queryBuilder, null, sortDescriptor);
            }
        }
    }

    /// <summary>
    /// Produces one row per matter-type classification item, with the distinct matter count and
    /// summed fee for that type.
    /// </summary>
    internal class DAClientStatsPerMatterType : DataAccessCollector
    {
        public const string c_Prefix = "clstpmtype";

        public DAClientStatsPerMatterType(DbStorage storage) 
            : base(storage, c_Prefix, typeof(ClientStatsAggregateAttributes))
        {
            ConstructMappings(c_Prefix, typeof(ClientStatsAggregateAttributes));
        }

        /// <summary>
        /// Used for both the user-string and system-string label joins; when null, both use "fr".
        /// </summary>
        public string Language { get; set; }
        public DateRange Dates { get; set; }

        /// <summary>
        /// The label is chosen per row: a negative classification value takes the system string,
        /// any other value takes the user string.
        /// </summary>
        public override QueryBuilder BuildLoadQuery(ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            var queryBuilder = Storage.CreateQueryBuilder();
            queryBuilder += "SELECT ";
            queryBuilder += Column(ListEntity.ClassificationItem, StandardAttributes.Id) + " AS " + Column(ClientStatsAggregateAttributes.GroupId) + ", ";
            // Both string tables are joined on the same classification value, so the CASE picks
            // the one that applies. A value of -3 reads the system string; a value of 3 reads the
            // user string.
            queryBuilder += "(CASE WHEN " + Column(ListEntity.ClassificationItem, ClassificationItemAttributes.Value) + " < 0 THEN " +
                            Column(ListEntity.SystemString, SystemStringAttributes.Value) + " ELSE " +
                            Column(ListEntity.UserString, UserStringAttributes.Value) + " END) AS " + Column(ClientStatsAggregateAttributes.GroupName) + ", ";
            queryBuilder += "COUNT(DISTINCT(" + Column(IndexedDataEntity.Matter, StandardAttributes.Id) + ")) ::int AS " + Column(ClientStatsAggregateAttributes.NbrMatter) + ", ";
            queryBuilder += "SUM(" + Column(IndexedDataEntity.Activity, IndexedActivityAttributes.Honoraires) + ") AS " + Column(ClientStatsAggregateAttributes.Fee);
            queryBuilder += "FROM ";
            queryBuilder += BuildVirtualTableQuery();
            AppendWhereCriteria(queryBuilder, criteria);
            AppendGroupBy(queryBuilder);
            AppendSortDescriptionOrDefault(queryBuilder, null, sortDescriptor);
            AppendOffsetLimit(queryBuilder, offset, limit);
            return queryBuilder;
        }

        /// <summary>
        /// Counts distinct classification item ids; matters without a type fall into the 0 bucket
        /// through COALESCE.
        /// </summary>
        public override QueryBuilder BuildCountQuery(ICriteria criteria)
        {
            var queryBuilder = Storage.CreateQueryBuilder();
            queryBuilder += "SELECT COUNT(DISTINCT(COALESCE(";
            queryBuilder += Column(ListEntity.ClassificationItem, StandardAttributes.Id) + ", 0))) FROM ";
            queryBuilder += BuildVirtualTableQuery();
            AppendWhereCriteria(queryBuilder, criteria);
            return queryBuilder;
        }

        /// <summary>
        /// Each requested attribute adds its column from the same expressions used in
        /// BuildLoadQuery.
        /// </summary>
        public override QueryBuilder BuildAttributeQuery(IEnumerable<Enum> attributes, ICriteria criteria, 
            SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            var queryBuilder = Storage.CreateQueryBuilder();
            queryBuilder += "SELECT ";
            var first = true;
            foreach (var attribute in attributes)
            {
                if (first == false)
                {
                    queryBuilder += ", ";
                }
                else
                {
                    first = false;
                }
                if (attribute.Equals(ClientStatsAggregateAttributes.GroupId))
                {
                    queryBuilder += Column(ListEntity.ClassificationItem, StandardAttributes.Id) + " AS " + Column(ClientStatsAggregateAttributes.GroupId);
                }
                else if (attribute.Equals(ClientStatsAggregateAttributes.GroupName))
                {
                    queryBuilder += "(CASE WHEN " + Column(ListEntity.ClassificationItem, ClassificationItemAttributes.Value) + " < 0 THEN " +
                                    Column(ListEntity.SystemString, SystemStringAttributes.Value) + " ELSE " +
                                    Column(ListEntity.UserString, UserStringAttributes.Value) + " END) AS " + Column(ClientStatsAggregateAttributes.GroupName);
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

        /// <summary>
        /// Joins matters to their classification item through the matter Type, then to both string
        /// tables, then to transactions and activities as in the pricing-mode collector.
        /// </summary>
        public override string BuildVirtualTableQuery()
        {
            var queryBuilder = Storage.CreateQueryBuilder();
            queryBuilder += TableName(IndexedDataEntity.Matter);
            queryBuilder += "LEFT JOIN " + TableName(ListEntity.ClassificationItem) + " ON " + 
                            Column(ListEntity.ClassificationItem, StandardAttributes.Id) + " = " + 
                            Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Type);
            // User strings are matched on StringId equal to the item's Value, using the
            // "classification_item_value" type and the chosen language.
            queryBuilder += "LEFT JOIN " + TableName(ListEntity.UserString) + " ON " + 
                            Column(ListEntity.UserString, UserStringAttributes.StringId) + " = " + 
                            Column(ListEntity.ClassificationItem, ClassificationItemAttributes.Value) + " AND " + 
                            Column(ListEntity.UserString, UserStringAttributes.Type) + " = " + 
                            queryBuilder.FormatParam("classification_item_value") + " AND " +
                            Column(ListEntity.UserString, UserStringAttributes.Language) + " = " + 
                            queryBuilder.FormatParam(Language ?? "fr");
            // System strings are matched on the same value, type and language; only the sign test
            // in the select list decides which label is shown.
            queryBuilder += "LEFT JOIN " + TableName(ListEntity.SystemString) + " ON " + 
                            Column(ListEntity.SystemString, SystemStringAttributes.StringId) + " = " + 
                            Column(ListEntity.ClassificationItem, ClassificationItemAttributes.Value) + " AND " + 
                            Column(ListEntity.SystemString, SystemStringAttributes.Type) + " = " + 
                            queryBuilder.FormatParam("classification_item_value") + " AND " + 
                            Column(ListEntity.SystemString, SystemStringAttributes.Language) + " = " + 
                            queryBuilder.FormatParam(Language ?? "fr");
            // Same transaction join as the pricing-mode collector: the two type codes are
            // excluded, and the optional date bounds below extend this ON clause.
            queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.SubLedgerTransaction) + " ON " + 
                            Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.MatterId) + 
                            " = " + Column(IndexedDataEntity.Matter, StandardAttributes.Id) + " AND " +
                            Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Type) +
                            " != " + 18 + " AND " +
                            Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Type) +
                            " != " + 17;
            if (Dates != null)
            {
                if (Dates.Start.HasValue)
                {
                    queryBuilder += " AND " + Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Date) + " >= " + queryBuilder.FormatParam(Dates.Start.Value);
                }
                if (Dates.End.HasValue)
                {
                    // As in the other collector, adding a day with an exclusive bound keeps the
                    // whole end day in the window.
                    queryBuilder += " AND " + Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Date) + " < " + queryBuilder.FormatParam(Dates.End.Value.AddDays(1));
                }
            }
            queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.Activity) + " ON " +
                            Column(IndexedDataEntity.Activity, IndexedActivityAttributes.InvoiceId) +
                            " = " + Column(IndexedDataEntity.SubLedgerTransaction, StandardAttributes.Id);
            // Any trailing ';' is removed so the fragment can follow FROM inside another
            // statement.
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

        /// <summary>
        /// Groups by the item and by both string rows. This way each label column used in the
        /// GroupName CASE is grouped, and one item still yields one row per language match.
        /// </summary>
        private void AppendGroupBy(QueryBuilder queryBuilder)
        {
            queryBuilder += "GROUP BY " + Column(ListEntity.ClassificationItem, StandardAttributes.Id) + ", " +
                            Column(ListEntity.UserString, StandardAttributes.Id) + ", " +
                            Column(ListEntity.SystemString, StandardAttributes.Id);
        }

        /// <summary>
        /// sortDescriptor must be non-null; a descriptor with entries replaces the default label
        /// order.
        /// </summary>
        private void AppendSortDescriptionOrDefault(QueryBuilder queryBuilder, string entityAlias, SortDescriptor sortDescriptor)
        {
            if (sortDescriptor.Count == 0)
            {
                // The default order repeats the label's CASE expression, so it does not depend on
                // GroupName being among the selected columns.
                queryBuilder += "ORDER BY (CASE WHEN " + Column(ListEntity.ClassificationItem, ClassificationItemAttributes.Value) + " < 0 THEN " +
                                Column(ListEntity.SystemString, SystemStringAttributes.Value) + " ELSE " +
                                Column(ListEntity.UserString, UserStringAttributes.Value) + " END) ASC ";
            }
            else
            {
                AppendSortExpression(queryBuilder, null, sortDescriptor);
            }
        }
    }
}
