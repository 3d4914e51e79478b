/*
 * Builds the SQL for a classification item report. BuildVirtualTableQuery returns a FROM clause
 * rather than a derived table: the classification item table, left-joined to system strings and
 * user strings on type, Language and the item's Value, and closed by a WHERE that drops deleted
 * items. The load, count and attribute queries append that clause after their own select list, so
 * their expressions address the base table and the two string aliases directly. Language is read
 * each time the clause is built, so setting it before a query changes which translations that
 * query joins.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using OBVATO.Core.DataObjects;
using OBVATO.Core.DataObjects.ObjectPersistence;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Core.Filter;


namespace OBVATO.Core
{
    internal class DAClassificationReport : DataAccessCollector
    {
        public const string c_Prefix = "cr";

        /// <summary>
        /// Table aliases shared by the joins in BuildVirtualTableQuery and by the Name expressions
        /// and default sort; all of these uses must keep the same alias text.
        /// </summary>
        public const string c_SystemClassificationStringAlias = "system_string";
        public const string c_UserClassificationStringAlias = "user_string";

        /// <summary>
        /// Two-letter language code used to match string rows, initialized from the current culture
        /// in the constructor.
        /// </summary>
        public string Language { get; set; }

        public DAClassificationReport(DbStorage storage) : base(storage, c_Prefix, typeof(ClassificationReportAttributes))
        {
            ConstructMappings(c_Prefix, typeof(ClassificationReportAttributes));

            Language = CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
        }

        public override QueryBuilder BuildLoadQuery(ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            QueryBuilder qb = Storage.CreateQueryBuilder();

            qb += $"SELECT ";
            qb += $"{Column(ListEntity.ClassificationItem, StandardAttributes.Id)} AS {Column(StandardAttributes.Id)}, ";
            qb += $"{Column(ListEntity.ClassificationItem, ClassificationItemAttributes.SystemId)} AS {Column(ClassificationReportAttributes.SystemId)}, ";
            qb += $"{Column(ListEntity.ClassificationItem, ClassificationItemAttributes.IsActive)} AS {Column(ClassificationReportAttributes.IsActive)}, ";
            qb += $"{Column(ListEntity.ClassificationItem, ClassificationItemAttributes.Color)} AS {Column(ClassificationReportAttributes.Color)}, ";
            qb += $"{Column(ListEntity.ClassificationItem, ClassificationItemAttributes.GroupId)} AS {Column(ClassificationReportAttributes.GroupId)}, ";
            qb += $"{Column(ListEntity.ClassificationItem, HierarchicalAttributes.IsSelectable)} AS {Column(ClassificationReportAttributes.IsSelectable)}, ";
            // BasedOnSystemId falls back to SystemId when it is NULL; for example, BasedOnSystemId
            // NULL and SystemId 7 give 7.
            qb += $"COALESCE({Column(ListEntity.ClassificationItem, ClassificationItemAttributes.BasedOnSystemId)},{Column(ListEntity.ClassificationItem, ClassificationItemAttributes.SystemId)}) AS {Column(ClassificationReportAttributes.BasedOnSystemId)}, ";
            // IsSystem is 1 for any item with a non-null SystemId and 0 otherwise.
            qb += $"CASE WHEN {Column(ListEntity.ClassificationItem, ClassificationItemAttributes.SystemId)} IS NOT NULL THEN 1 ELSE 0  END {As(ClassificationReportAttributes.IsSystem)}, ";
            // A system item takes its name from the system string join, except for the one
            // excluded SystemId value. That item and all non-system items take the user string
            // join instead.
            qb += $"CASE WHEN {Column(ListEntity.ClassificationItem, ClassificationItemAttributes.SystemId)} IS NOT NULL AND {Column(ListEntity.ClassificationItem, ClassificationItemAttributes.SystemId)} != 15 THEN {Column(c_SystemClassificationStringAlias, ListEntity.SystemString, SystemStringAttributes.Value)}";
            qb += $"ELSE {Column(c_UserClassificationStringAlias, ListEntity.UserString, UserStringAttributes.Value)} END {As(ClassificationReportAttributes.Name)}";

            qb += $"FROM ";
            qb += BuildVirtualTableQuery();

            // The clause from BuildVirtualTableQuery already ends in its own WHERE on the deleted
            // flag, so the criteria are attached through AppendWhereOrAnd rather than by a bare
            // WHERE.
            if (criteria != null && !criteria.IsEmpty)
            {
                qb.AppendWhereOrAnd();
                qb += criteria.ToString(this);
            }

            // The default order for the load query is the item id ascending, which gives paging a
            // defined order.
            if (sortDescriptor.Count == 0)
            {
                qb += $"ORDER BY {Column(ListEntity.ClassificationItem, StandardAttributes.Id)} ASC ";
            }
            else
            {
                AppendSortExpression(qb, null, sortDescriptor);
            }

            AppendOffsetLimit(qb, offset, limit);

            return qb;
        }

        /// <summary>
        /// Counts rows of the same joined FROM clause. An item whose Value matches several string
        /// rows of one type and language is counted once per match, because the joins multiply
        /// rows.
        /// </summary>
        public override QueryBuilder BuildCountQuery(ICriteria criteria)
        {
            QueryBuilder qb = Storage.CreateQueryBuilder();

            qb += $"SELECT COUNT(*) FROM ";
            qb += BuildVirtualTableQuery();

            if (criteria != null && !criteria.IsEmpty)
            {
                qb.AppendWhereOrAnd();
                qb += criteria.ToString(this);
            }

            return qb;
        }

        public override QueryBuilder BuildAttributeQuery(IEnumerable<Enum> attributes, ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            QueryBuilder qb = Storage.CreateQueryBuilder();

            qb += $"SELECT ";
            bool isFirst = true;
            // Each requested attribute gets a separator before it, but only the attributes
            // below produce a column; any other attribute leaves a dangling comma.
            foreach (Enum attr in attributes)
            {
                if (!isFirst)
                { qb += ", "; }
                else
                { isFirst = false; }

                if (attr.Equals(StandardAttributes.Id))
                {
                    qb += $"{Column(ListEntity.ClassificationItem, StandardAttributes.Id)} AS {Column(StandardAttributes.Id)}";
                }

                if (attr.Equals(ClassificationReportAttributes.SystemId))
                {
                    qb += $"{Column(ListEntity.ClassificationItem, ClassificationItemAttributes.SystemId)} AS {Column(ClassificationReportAttributes.SystemId)}";
                }

                // Unlike the load query, this returns the raw BasedOnSystemId without falling back
                // to SystemId, so a NULL stays NULL here.
                if (attr.Equals(ClassificationReportAttributes.BasedOnSystemId))
                {
                    qb += $"{Column(ListEntity.ClassificationItem, ClassificationItemAttributes.BasedOnSystemId)} AS {Column(ClassificationReportAttributes.BasedOnSystemId)}";
                }

                if (attr.Equals(ClassificationReportAttributes.GroupId))
                {
                    qb += $"{Column(ListEntity.ClassificationItem, ClassificationItemAttributes.GroupId)} AS {Column(ClassificationReportAttributes.GroupId)}";
                }

                if (attr.Equals(ClassificationReportAttributes.IsActive))
                {
                    qb += $"{Column(ListEntity.ClassificationItem, ClassificationItemAttributes.IsActive)} AS {Column(ClassificationReportAttributes.IsActive)}";
                }

                if (attr.Equals(ClassificationReportAttributes.Color))
                {
                    qb += $"{Column(ListEntity.ClassificationItem, ClassificationItemAttributes.Color)} AS {Column(ClassificationReportAttributes.Color)}";
                }

                if (attr.Equals(ClassificationReportAttributes.IsSelectable))
                {
                    qb += $"{Column(ListEntity.ClassificationItem, HierarchicalAttributes.IsSelectable)} AS {Column(ClassificationReportAttributes.IsSelectable)}";
                }

                if (attr.Equals(ClassificationReportAttributes.IsSystem))
                {
                    qb += $"CASE WHEN {Column(ListEntity.ClassificationItem, ClassificationItemAttributes.SystemId)} IS NOT NULL THEN 1 ELSE 0  END {As(ClassificationReportAttributes.IsSystem)}";
                }

                // Same name rule as in the load query: the system string for system items other
                // than the excluded SystemId, and the user string for everything else.
                if (attr.Equals(ClassificationReportAttributes.Name))
                {
                    qb += $"CASE WHEN {Column(ListEntity.ClassificationItem, ClassificationItemAttributes.SystemId)} IS NOT NULL AND {Column(ListEntity.ClassificationItem, ClassificationItemAttributes.SystemId)} != 15 THEN {Column(c_SystemClassificationStringAlias, ListEntity.SystemString, SystemStringAttributes.Value)} ELSE {Column(c_UserClassificationStringAlias, ListEntity.UserString, UserStringAttributes.Value)} END {As(ClassificationReportAttributes.Name)} ";
                }
            }
            qb += $"FROM ";
            qb += BuildVirtualTableQuery();

            if (criteria != null && !criteria.IsEmpty)
            {
                qb.AppendWhereOrAnd();
                qb += criteria.ToString(this);
            }

            if (sortDescriptor.Count == 0)
            {
                // With no sort given, the attribute query orders by the system string value, not
                // by id as the load query does. Rows without a system string match have NULL
                // there.
                qb += $"ORDER BY {Column(c_SystemClassificationStringAlias, ListEntity.SystemString, SystemStringAttributes.Value)} ASC ";
            }
            else
            {
                AppendSortExpression(qb, null, sortDescriptor);
            }

            AppendOffsetLimit(qb, offset, limit);

            return qb;
        }

        /// <summary>
        /// Both string joins are LEFT joins, so an item with no translation in Language still
        /// appears, with NULL in that alias's columns. If one table holds several matching rows,
        /// the item repeats once per match.
        /// </summary>
        public override string BuildVirtualTableQuery()
        {
            QueryBuilder qb = Storage.CreateQueryBuilder();

            qb += TableName(ListEntity.ClassificationItem);

            qb += $"LEFT JOIN {TableName(ListEntity.SystemString)} AS {c_SystemClassificationStringAlias} ON " +
                $"{Column(c_SystemClassificationStringAlias, ListEntity.SystemString, SystemStringAttributes.Type)} = {qb.FormatParam("classification_item_value")} AND " +
                $"{Column(c_SystemClassificationStringAlias, ListEntity.SystemString, SystemStringAttributes.Language)} = {qb.FormatParam(Language)} AND " +
                $"{Column(c_SystemClassificationStringAlias, ListEntity.SystemString, SystemStringAttributes.StringId)} = {Column(ListEntity.ClassificationItem, ClassificationItemAttributes.Value)}";

            qb += $"LEFT JOIN {TableName(ListEntity.UserString)} AS {c_UserClassificationStringAlias} ON " +
                $"{Column(c_UserClassificationStringAlias, ListEntity.UserString, UserStringAttributes.Type)} = {qb.FormatParam("classification_item_value")} AND " +
                $"{Column(c_UserClassificationStringAlias, ListEntity.UserString, UserStringAttributes.Language)} = {qb.FormatParam(Language)} AND " +
                $"{Column(c_UserClassificationStringAlias, ListEntity.UserString, UserStringAttributes.StringId)} = {Column(ListEntity.ClassificationItem, ClassificationItemAttributes.Value)}";

            // The trailing WHERE makes the callers attach their criteria as an extra condition
            // rather than a new WHERE.
            qb += $"WHERE {Column(ListEntity.ClassificationItem, TrackingAttributes.Deleted)} = false";

            string vtbl = qb.CommandText.TrimEnd(';');

            return vtbl;
        }
    }
}
