/*
 * Builds the SQL for an activity definition report. Each query reads from one derived table,
 * aliased act_def, which holds one row per non-deleted activity definition. Each row carries its
 * code, localized description, flags, GL account number, linked classification ids and localized
 * tax name. BuildVirtualTableQuery assembles that table from the private fragment builders, and
 * the load, count and attribute queries each wrap it and then add criteria, sort and paging.
 * Because the outer queries read from act_def, criteria and sort expressions must use the report's
 * mapped column names rather than the base table columns.
 */
using System;
using System.Collections.Generic;

using OBVATO.Classes;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataObjects.ObjectPersistence;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Core.Filter;

namespace OBVATO.Core
{
    internal class DAActivityDefinitionReport : DataAccessCollector
    {
        /// <summary>
        /// Prefix passed both to the base constructor and to ConstructMappings, together with the
        /// same attributes enum, so report attributes resolve to columns under this prefix.
        /// </summary>
        public const string c_Prefix = "actdef";

        public DAActivityDefinitionReport(DbStorage storage) : base(storage, c_Prefix, typeof(ActivityDefinitionReportAttributes))
        {
            ConstructMappings(c_Prefix, typeof(ActivityDefinitionReportAttributes));
        }

        public override QueryBuilder BuildLoadQuery(ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            QueryBuilder qb = Storage.CreateQueryBuilder();

            qb += @"SELECT * ";
            qb += " FROM ";
            qb += BuildVirtualTableQuery();

            AppendWhereCriteria(qb, criteria);

            // With no sort requested, rows are ordered by Code ascending, so offset and limit page
            // over a defined order instead of whatever order the database returns.
            if (sortDescriptor.Count == 0)
            {
                qb += $"ORDER BY {Column(ActivityDefinitionReportAttributes.Code)} ASC ";
            }
            else
            {
                AppendSortExpression(qb, null, sortDescriptor);
            }

            // Paging comes after ORDER BY; offset and limit default to 0 when the caller omits
            // them.
            AppendOffsetLimit(qb, offset, limit);

            return qb;
        }

        public override QueryBuilder BuildCountQuery(ICriteria criteria)
        {
            QueryBuilder qb = Storage.CreateQueryBuilder();

            qb += $"SELECT COUNT(*) FROM ";
            qb += BuildVirtualTableQuery();

            AppendWhereCriteria(qb, criteria);

            return qb;
        }

        /// <summary>
        /// Each requested attribute becomes Column(attr), which names a column of the act_def
        /// derived table, separated by commas in the order the enumeration yields them.
        /// </summary>
        public override QueryBuilder BuildAttributeQuery(IEnumerable<Enum> attributes, ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            QueryBuilder qb = Storage.CreateQueryBuilder();

            qb += "SELECT ";
            bool isFirst = true;
            foreach (Enum attr in attributes)
            {
                if (!isFirst)
                { qb += ", "; }
                else
                { isFirst = false; }

                qb += Column(attr);
            }

            qb += "FROM ";
            qb += BuildVirtualTableQuery();

            AppendWhereCriteria(qb, criteria);

            if (sortDescriptor.Count == 0)
            {
                qb += $"ORDER BY {Column(ActivityDefinitionReportAttributes.Code)} ASC ";
            }
            else
            {
                AppendSortExpression(qb, null, sortDescriptor);
            }

            AppendOffsetLimit(qb, offset, limit);

            return qb;
        }

        /// <summary>
        /// A WHERE is opened only for non-null, non-empty criteria, so null criteria give an
        /// unfiltered report. The derived table's own WHERE sits inside its parentheses, so a fresh
        /// WHERE here does not clash with it.
        /// </summary>
        protected override void AppendWhereCriteria(QueryBuilder queryBuilder, ICriteria criteria)
        {
            if (criteria != null && !criteria.IsEmpty)
            {
                queryBuilder += " WHERE ";
                queryBuilder += criteria.ToString(this);
            }
        }

        /// <summary>
        /// Returns two correlated ARRAY subqueries for the select list. Both match link rows whose
        /// object class is ActivityDefinition and whose object id is the outer row's Id. The first
        /// collects the linked classification item ids. The second left-joins each link to its item
        /// and collects that item's ClassificationDefId. The fragment has no trailing comma; the
        /// caller adds one.
        /// </summary>
        private string BuildClassificationsQuery()
        {
            QueryBuilder qb = Storage.CreateQueryBuilder();

            qb += "ARRAY(SELECT " + Column("item_link", ListEntity.ClassificationItemLink, ClassificationItemLinkAttributes.ClassificationItemId);
            qb += "      FROM " + TableName(ListEntity.ClassificationItemLink) + " item_link";
            qb += "      WHERE " + Column("item_link", ListEntity.ClassificationItemLink, ClassificationItemLinkAttributes.ObjectClassId) + " = " + ClassIds.Get(typeof(ActivityDefinition));
            qb += "      AND " + Column("item_link", ListEntity.ClassificationItemLink, ClassificationItemLinkAttributes.ObjectId) + " = " + Column(EventEntity.ActivityDefinition, StandardAttributes.Id);
            qb += ")" + As(ActivityDefinitionReportAttributes.ClassificationItemIds) + ", ";

            qb += "ARRAY(SELECT " + Column("classif", ListEntity.ClassificationItem, ClassificationItemAttributes.ClassificationDefId);
            qb += "      FROM " + TableName(ListEntity.ClassificationItemLink) + " item_link";
            qb += "LEFT JOIN " + TableName(ListEntity.ClassificationItem) + " classif" + " ON " + Column("classif", ListEntity.ClassificationItem, StandardAttributes.Id) + " = " + Column("item_link", ListEntity.ClassificationItemLink, ClassificationItemLinkAttributes.ClassificationItemId);
            qb += "      WHERE " + Column("item_link", ListEntity.ClassificationItemLink, ClassificationItemLinkAttributes.ObjectClassId) + " = " + ClassIds.Get(typeof(ActivityDefinition));
            qb += "      AND " + Column("item_link", ListEntity.ClassificationItemLink, ClassificationItemLinkAttributes.ObjectId) + " = " + Column(EventEntity.ActivityDefinition, StandardAttributes.Id);
            qb += ")" + As(ActivityDefinitionReportAttributes.ClassificationDefIds);

            // TrimEnd removes any trailing semicolons from the builder text so that the fragment
            // can be embedded inside the larger statement.
            return qb.CommandText.TrimEnd(';');
        }

        /// <summary>
        /// Returns a scalar subquery that resolves the Description string id into text. A negative
        /// id is looked up in the system strings and any other id, including 0, in the user
        /// strings. Both lookups use the type activity_definition_description, the current
        /// LanguageCode and non-deleted rows. For example, Description -3 reads the SystemString
        /// row with StringId -3. When no row matches, the column is NULL.
        /// </summary>
        private string BuildDescriptionQuery()
        {
            QueryBuilder qb = Storage.CreateQueryBuilder();

            qb += "(SELECT CASE WHEN " + Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.Description) + " < 0";
            qb += "THEN (SELECT ";
            qb += "      " + Column("sst", ListEntity.SystemString, SystemStringAttributes.Value);
            qb += "        FROM " + TableName(ListEntity.SystemString) + " sst";
            qb += "       WHERE " + Column("sst", ListEntity.SystemString, SystemStringAttributes.Type) + " = " + qb.FormatParam("activity_definition_description");
            qb += "         AND " + Column("sst", ListEntity.SystemString, SystemStringAttributes.StringId) + " = " + Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.Description);
            qb += "         AND " + Column("sst", ListEntity.SystemString, SystemStringAttributes.Language) + " = " + qb.FormatParam(LanguageCode);
            qb += "         AND " + Column("sst", ListEntity.SystemString, TrackingAttributes.Deleted) + " = " + qb.FormatParam(false) + " )";
            qb += "ELSE (SELECT ";
            qb += "      " + Column("ust", ListEntity.UserString, UserStringAttributes.Value);
            qb += "        FROM " + TableName(ListEntity.UserString) + " ust";
            qb += "       WHERE " + Column("ust", ListEntity.UserString, UserStringAttributes.Type) + " = " + qb.FormatParam("activity_definition_description");
            qb += "         AND " + Column("ust", ListEntity.UserString, UserStringAttributes.StringId) + " = " + Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.Description);
            qb += "         AND " + Column("ust", ListEntity.UserString, UserStringAttributes.Language) + " = " + qb.FormatParam(LanguageCode);
            qb += "         AND " + Column("ust", ListEntity.UserString, TrackingAttributes.Deleted) + " = " + qb.FormatParam(false) + " )";
            qb += "END)" + As(ActivityDefinitionReportAttributes.Description);

            return qb.CommandText.TrimEnd(';');
        }

        /// <summary>
        /// Resolves the tax name as a user string of type classification_item_value whose StringId
        /// equals the Value of the item aliased taxes. That alias exists only through the LEFT JOIN
        /// in BuildVirtualTableQuery, so this fragment is valid only inside that query.
        /// </summary>
        private string BuildTaxNameQuery()
        {
            QueryBuilder qb = Storage.CreateQueryBuilder();

            qb += "(SELECT ";
            qb += "      " + Column("ust", ListEntity.UserString, UserStringAttributes.Value);
            qb += "        FROM " + TableName(ListEntity.UserString) + " ust";
            qb += "       WHERE " + Column("ust", ListEntity.UserString, UserStringAttributes.Type) + " = " + qb.FormatParam("classification_item_value");
            qb += "         AND " + Column("ust", ListEntity.UserString, UserStringAttributes.StringId) + " = " + Column("taxes", ListEntity.ClassificationItem, ClassificationItemAttributes.Value);
            qb += "         AND " + Column("ust", ListEntity.UserString, UserStringAttributes.Language) + " = " + qb.FormatParam(LanguageCode);
            qb += "         AND " + Column("ust", ListEntity.UserString, TrackingAttributes.Deleted) + " = " + qb.FormatParam(false) + ")";
            qb += As(ActivityDefinitionReportAttributes.TaxName);

            return qb.CommandText.TrimEnd(';');
        }

        /// <summary>
        /// Builds the parenthesised derived table that every public query selects from. Its column
        /// aliases come from Column(...) on the report attributes, so criteria and sort expressions
        /// built against this collector address these names.
        /// </summary>
        public override string BuildVirtualTableQuery()
        {
            QueryBuilder qb = Storage.CreateQueryBuilder();

            qb += "(SELECT " + Column(EventEntity.ActivityDefinition, StandardAttributes.Id) + $" AS {Column(StandardAttributes.Id)}, ";
            qb += Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.Code) + $" AS {Column(ActivityDefinitionReportAttributes.Code)}, ";
            qb += BuildDescriptionQuery() + ", ";
            qb += "CASE WHEN " + Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.SystemId) + $" != 0 THEN  false ELSE true END {Column(ActivityDefinitionReportAttributes.IsSystem)}, ";
            qb += Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsActive) + $" AS {Column(ActivityDefinitionReportAttributes.IsActive)}, ";
            qb += Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsFacturable) + $" AS {Column(ActivityDefinitionReportAttributes.IsFacturable)}, ";
            qb += Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsExpense) + $" AS {Column(ActivityDefinitionReportAttributes.IsExpense)}, ";
            qb += Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.CanHaveLocation) + $" AS {Column(ActivityDefinitionReportAttributes.Location)}, ";
            qb += Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsOutlay) + $" AS {Column(ActivityDefinitionReportAttributes.IsOutlay)}, ";
            qb += Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsLegalFees) + $" AS {Column(ActivityDefinitionReportAttributes.IsLegalFees)}, ";
            qb += Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.CanBeSyncWithClientMail) + $" AS {Column(ActivityDefinitionReportAttributes.Syncable)}, ";
            qb += Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.CodeType) + $" AS {Column(ActivityDefinitionReportAttributes.CodeType)}, ";
            // The GL account number comes from the LEFT JOIN below, so it is NULL for definitions
            // without an account.
            qb += Column(LedgerEntity.GLAccount, GLAccountAttributes.Number) + $" AS {Column(ActivityDefinitionReportAttributes.GLAccountNumber)}, ";
            qb += BuildClassificationsQuery() + ", ";
            qb += BuildTaxNameQuery() + " ";

            qb += " FROM ";
            qb += TableName(EventEntity.ActivityDefinition);
            // LEFT JOIN keeps activity definitions that have no GL account or no tax group; their
            // joined columns come out NULL instead of the row being dropped.
            qb += "LEFT JOIN " + TableName(LedgerEntity.GLAccount) + " ON " + Column(LedgerEntity.GLAccount, StandardAttributes.Id) + " = " + Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.GLAccountId);

            qb += $"LEFT JOIN {TableName(ListEntity.ClassificationItem)} taxes " +
                $" ON {Column("taxes", ListEntity.ClassificationItem, StandardAttributes.Id)} = {Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.TaxGroupTypeId)}";

            // The deleted filter lives inside the parentheses, before the act_def alias, so
            // deleted definitions never reach the outer criteria, counts or paging.
            qb += " WHERE " + Column(EventEntity.ActivityDefinition, TrackingAttributes.Deleted) + " = false) act_def";

            string vtbl = qb.CommandText.TrimEnd(';');

            return vtbl;
        }
    }
}
