/*
 * Builds the SQL for three guide reports: form items of the guide type, financial templates and
 * file definitions. Each report gives rows with an id, a localized name and a flag telling whether
 * an undeleted guide record points at the row. Each subclass supplies its source table through
 * BuildVirtualTableQuery, along with its id column, name expression and object class ids, and the
 * base class combines these into a derived table aliased sub. The load, count and attribute
 * queries all select from that derived table, so criteria and sorting work on its aliased columns,
 * including the computed name and flag.
 */
using System;
using System.Collections.Generic;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Classes;

namespace OBVATO.Core.DataAccess
{
    internal abstract class DABaseGuideReport : DataAccessCollector
    {
        /// <summary>
        /// Returns the table-qualified id column of the source table. It is used both in the select
        /// list and as the correlation value inside the guide EXISTS, so both places refer to the
        /// same row.
        /// </summary>
        protected abstract string BuildIdQuery();
        /// <summary>
        /// Returns a parenthesized scalar expression that yields the row's display name in the
        /// current LanguageCode.
        /// </summary>
        protected abstract string BuildNameQuery();
        /// <summary>
        /// Object class ids that a guide record must carry to count for this report. They are
        /// written into an IN list.
        /// </summary>
        protected abstract int[] GetObjectClassIds();

        public DABaseGuideReport(DbStorage storage, string aliasPrefix)
            : base(storage, aliasPrefix, typeof(TemplateGuideReportAttributes))
        {
            // Mappings are built from the same attribute type and alias prefix that are given to
            // the base class. The derived table names its columns with As on these attributes, and
            // the outer queries read them back with Column.
            ConstructMappings(aliasPrefix, typeof(TemplateGuideReportAttributes));
        }

        /// <summary>
        /// Wraps the derived table in SELECT *, then appends a WHERE clause only when criteria
        /// exist and are not empty, followed by sorting and offset/limit. The default offset and
        /// limit of 0 are passed straight to AppendOffsetLimit.
        /// </summary>
        public override QueryBuilder BuildLoadQuery(ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            QueryBuilder qb = Storage.CreateQueryBuilder();
            qb += "SELECT * FROM ";
            qb += BuildVirtualTableQuery();
            // Criteria are rendered against this object and apply to the outer query, so they can
            // filter on computed columns such as HasGuide that only the inner select produces.
            if (criteria != null && !criteria.IsEmpty)
            {
                qb += " WHERE ";
                qb += criteria.ToString(this);
            }
            AppendSortExpression(qb, null, sortDescriptor);
            AppendOffsetLimit(qb, offset, limit);
            return qb;
        }

        /// <summary>
        /// Uses the same source and filter as the load query but no sorting or paging, since
        /// neither changes the row count.
        /// </summary>
        public override QueryBuilder BuildCountQuery(ICriteria criteria)
        {
            QueryBuilder qb = Storage.CreateQueryBuilder();
            qb += "SELECT COUNT(*) FROM ";
            qb += BuildVirtualTableQuery();
            if (criteria != null && !criteria.IsEmpty)
            {
                qb += " WHERE ";
                qb += criteria.ToString(this);
            }
            return qb;
        }

        /// <summary>
        /// Builds a select list from the requested attributes. Id, Name and HasGuide are each
        /// mapped to the derived-table column of the same attribute.
        /// </summary>
        public override QueryBuilder BuildAttributeQuery(IEnumerable<Enum> attributes, ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            QueryBuilder qb = Storage.CreateQueryBuilder();
            qb += "SELECT ";
            // first stays true until the first attribute is handled, so the separator goes before
            // every later attribute. For [Id, HasGuide] the list becomes the Id column, a comma,
            // then the HasGuide column.
            bool first = true;
            foreach (Enum attr in attributes)
            {
                if (!first)
                {
                    qb += ",";
                }
                else
                    first = false;
                if (attr.Equals(StandardAttributes.Id))
                    qb += Column(StandardAttributes.Id);
                else if (attr.Equals(TemplateGuideReportAttributes.Name))
                    qb += Column(TemplateGuideReportAttributes.Name);
                else if (attr.Equals(TemplateGuideReportAttributes.HasGuide))
                    qb += Column(TemplateGuideReportAttributes.HasGuide);
            }
            qb += " FROM ";
            qb += BuildVirtualTableQuery();
            if (criteria != null && !criteria.IsEmpty)
            {
                qb += " WHERE ";
                qb += criteria.ToString(this);
            }
            AppendSortExpression(qb, null, sortDescriptor);
            AppendOffsetLimit(qb, offset, limit);
            return qb;
        }

        /// <summary>
        /// Builds a correlated EXISTS that is true when the guide table, aliased gid, has a row
        /// that is not deleted, whose object class id is one of GetObjectClassIds, and whose object
        /// id equals the outer row's id from BuildIdQuery. The gid alias keeps the guide columns
        /// apart from the outer table's columns.
        /// </summary>
        protected string BuildHasGuideQuery()
        {
            QueryBuilder qb = Storage.CreateQueryBuilder();
            qb += "(EXISTS (SELECT true ";
            qb += "        FROM " + TableName(BusinessEntity.Guide) + " gid";
            qb += "       WHERE " + Column("gid", BusinessEntity.Guide, GuideAttributes.ObjectClassId) + " IN " + qb.FormatParam(GetObjectClassIds(), true);
            qb += "         AND " + Column("gid", BusinessEntity.Guide, GuideAttributes.ObjectId) + " = " + BuildIdQuery();
            qb += "         AND " + Column("gid", BusinessEntity.Guide, TrackingAttributes.Deleted) + " = " + qb.FormatParam(false, false) +" )";
            qb += ") ";
            // Any trailing semicolons are trimmed because the fragment is embedded inside the
            // outer select list rather than run on its own.
            return qb.CommandText.TrimEnd(';');
        }
    }

    /// <summary>
    /// Guide report over form items, with alias prefix figr. Only items whose item type is the
    /// guide type and that are not deleted become rows.
    /// </summary>
    internal class DAFormItemGuideReport : DABaseGuideReport
    {
        public DAFormItemGuideReport(DbStorage storage)
            : base(storage, "figr")
        {
        }

        /// <summary>
        /// Selects id, name and guide flag for each form item, each aliased with As, and closes the
        /// subquery with the alias sub that the outer queries select from.
        /// </summary>
        public override string BuildVirtualTableQuery()
        {
            QueryBuilder qb = Storage.CreateQueryBuilder();
            qb += "(SELECT ";
            qb += BuildIdQuery() + As(StandardAttributes.Id) + ", ";
            qb += BuildNameQuery() + As(TemplateGuideReportAttributes.Name) + ", ";
            qb += BuildHasGuideQuery() + As(TemplateGuideReportAttributes.HasGuide);

            qb += " FROM ";
            qb += TableName(BusinessEntity.FormItem);
            qb += " WHERE ";
            // The item type is compared against the integer value of FormItemTypes.Guide, which is
            // passed as a parameter.
            qb += Column(BusinessEntity.FormItem, FormItemAttributes.ItemType, true) + " = " + qb.FormatParam((int)FormItemTypes.Guide, false);
            qb += " AND NOT " + Column(BusinessEntity.FormItem, TrackingAttributes.Deleted, true);
            qb += ") sub ";
            return qb.CommandText.TrimEnd(';');
        }

        /// <summary>
        /// Label holds a string id. A negative id is looked up in the system string table, and any
        /// other value, zero included, in the user string table; both lookups filter on type
        /// form_item, the current LanguageCode and not deleted. A label of -5 gives the system
        /// string with id -5, and a label of 12 gives the user string with id 12. When no string
        /// matches, the scalar subquery yields NULL.
        /// </summary>
        protected override string BuildNameQuery()
        {
            QueryBuilder qb = Storage.CreateQueryBuilder();
            qb += "(SELECT CASE WHEN " + Column(BusinessEntity.FormItem, FormItemAttributes.Label, true) + " < 0";
            qb += "THEN (SELECT ";
            qb += "      " + Column("sst", ListEntity.SystemString, SystemStringAttributes.Value);
            qb += "        FROM " + TableName(ListEntity.SystemString) + " sst";
            qb += "       WHERE " + Column("sst", ListEntity.SystemString, SystemStringAttributes.Type) + " = " + qb.FormatParam("form_item", false);
            qb += "         AND " + Column("sst", ListEntity.SystemString, SystemStringAttributes.StringId) + " = " + Column(BusinessEntity.FormItem, FormItemAttributes.Label, true);
            qb += "         AND " + Column("sst", ListEntity.SystemString, SystemStringAttributes.Language) + " = " + qb.FormatParam(LanguageCode, false);
            qb += "         AND " + Column("sst", ListEntity.SystemString, TrackingAttributes.Deleted) + " = " + qb.FormatParam(false, false) + " )";
            qb += "ELSE (SELECT ";
            qb += "      " + Column("ust", ListEntity.UserString, UserStringAttributes.Value);
            qb += "        FROM " + TableName(ListEntity.UserString) + " ust";
            qb += "       WHERE " + Column("ust", ListEntity.UserString, UserStringAttributes.Type) + " = " + qb.FormatParam("form_item", false);
            qb += "         AND " + Column("ust", ListEntity.UserString, UserStringAttributes.StringId) + " = " + Column(BusinessEntity.FormItem, FormItemAttributes.Label, true);
            qb += "         AND " + Column("ust", ListEntity.UserString, UserStringAttributes.Language) + " = " + qb.FormatParam(LanguageCode, false);
            qb += "         AND " + Column("ust", ListEntity.UserString, TrackingAttributes.Deleted) + " = " + qb.FormatParam(false, false) + " )";
            qb += "END)";
            return qb.CommandText.TrimEnd(';');
        }

        protected override string BuildIdQuery()
        {
            return Column(BusinessEntity.FormItem, StandardAttributes.Id, true);
        }

        protected override int[] GetObjectClassIds()
        {
            // The array holds only the FormItem class id, so only guides attached to form items
            // set the flag.
            return new int[] { ClassIds.Get(typeof(FormItem)) };
        }
    }

    /// <summary>
    /// Guide report over every undeleted financial template, with alias prefix ftgr. Unlike the
    /// form item report, it applies no type filter.
    /// </summary>
    internal class DAFinancialTemplateGuideReport : DABaseGuideReport
    {
        public DAFinancialTemplateGuideReport(DbStorage storage)
            : base(storage, "ftgr")
        {
        }

        public override string BuildVirtualTableQuery()
        {
            QueryBuilder qb = Storage.CreateQueryBuilder();
            qb += "(SELECT " +
                BuildIdQuery() + As(StandardAttributes.Id) + ", " +
                BuildNameQuery() + As(TemplateGuideReportAttributes.Name) + ", " +
                BuildHasGuideQuery() + As(TemplateGuideReportAttributes.HasGuide) +
                " FROM " + TableName(LedgerEntity.FinancialTemplate) +
                " WHERE " +
                "NOT " + Column(LedgerEntity.FinancialTemplate, TrackingAttributes.Deleted, true) + ") sub ";
            string cmdText = qb.CommandText.TrimEnd(';');
            return cmdText;
        }

        protected override string BuildNameQuery()
        {
            QueryBuilder qb = Storage.CreateQueryBuilder();
            // The template's Name column stores a string id. It is resolved the same way as the
            // form item label, but with type financial_model_name: negative ids come from system
            // strings and all others from user strings.
            qb += "(SELECT CASE WHEN " + Column(LedgerEntity.FinancialTemplate, FinancialTemplateAttributes.Name, true) + " < 0";
            qb += "THEN (SELECT ";
            qb += "      " + Column("sst", ListEntity.SystemString, SystemStringAttributes.Value);
            qb += "        FROM " + TableName(ListEntity.SystemString) + " sst";
            qb += "       WHERE " + Column("sst", ListEntity.SystemString, SystemStringAttributes.Type) + " = " + qb.FormatParam("financial_model_name", false);
            qb += "         AND " + Column("sst", ListEntity.SystemString, SystemStringAttributes.StringId) + " = " + Column(LedgerEntity.FinancialTemplate, FinancialTemplateAttributes.Name, true);
            qb += "         AND " + Column("sst", ListEntity.SystemString, SystemStringAttributes.Language) + " = " + qb.FormatParam(LanguageCode, false);
            qb += "         AND " + Column("sst", ListEntity.SystemString, TrackingAttributes.Deleted) + " = " + qb.FormatParam(false, false) + " )";
            qb += "ELSE (SELECT ";
            qb += "      " + Column("ust", ListEntity.UserString, UserStringAttributes.Value);
            qb += "        FROM " + TableName(ListEntity.UserString) + " ust";
            qb += "       WHERE " + Column("ust", ListEntity.UserString, UserStringAttributes.Type) + " = " + qb.FormatParam("financial_model_name", false);
            qb += "         AND " + Column("ust", ListEntity.UserString, UserStringAttributes.StringId) + " = " + Column(LedgerEntity.FinancialTemplate, FinancialTemplateAttributes.Name, true);
            qb += "         AND " + Column("ust", ListEntity.UserString, UserStringAttributes.Language) + " = " + qb.FormatParam(LanguageCode, false);
            qb += "         AND " + Column("ust", ListEntity.UserString, TrackingAttributes.Deleted) + " = " + qb.FormatParam(false, false) + " )";
            qb += "END)";
            return qb.CommandText.TrimEnd(';');
        }

        protected override string BuildIdQuery()
        {
            return Column(LedgerEntity.FinancialTemplate, StandardAttributes.Id, true);
        }

        protected override int[] GetObjectClassIds()
        {
            return new int[] { ClassIds.Get(typeof(FinancialTemplate)) };
        }
    }

    /// <summary>
    /// Guide report over every undeleted file definition, with alias prefix fdgr.
    /// </summary>
    internal class DAFileDefinitionGuideReport : DABaseGuideReport
    {
        public DAFileDefinitionGuideReport(DbStorage storage)
            : base(storage, "fdgr")
        {
        }

        public override string BuildVirtualTableQuery()
        {
            QueryBuilder qb = Storage.CreateQueryBuilder();
            qb += "(SELECT " +
                BuildIdQuery() + As(StandardAttributes.Id) + ", " +
                BuildNameQuery() + As(TemplateGuideReportAttributes.Name) + ", " +
                BuildHasGuideQuery() + As(TemplateGuideReportAttributes.HasGuide) +
                " FROM " + TableName(PublishingEntity.FileDefinition) +
                " WHERE " +
                "NOT " + Column(PublishingEntity.FileDefinition, TrackingAttributes.Deleted, true) + ") sub ";
            string cmdText = qb.CommandText.TrimEnd(';');
            return cmdText;
        }

        protected override string BuildNameQuery()
        {
            QueryBuilder qb = Storage.CreateQueryBuilder();
            // NameId resolves to a string of type file_definition_name in the current
            // LanguageCode. Negative ids come from the system string table and all others from the
            // user string table.
            qb += "(SELECT CASE WHEN " + Column(PublishingEntity.FileDefinition, FileDefinitionAttributes.NameId, true) + " < 0";
            qb += "THEN (SELECT ";
            qb += "      " + Column("sst", ListEntity.SystemString, SystemStringAttributes.Value);
            qb += "        FROM " + TableName(ListEntity.SystemString) + " sst";
            qb += "       WHERE " + Column("sst", ListEntity.SystemString, SystemStringAttributes.Type) + " = " + qb.FormatParam("file_definition_name", false);
            qb += "         AND " + Column("sst", ListEntity.SystemString, SystemStringAttributes.StringId) + " = " + Column(PublishingEntity.FileDefinition, FileDefinitionAttributes.NameId, true);
            qb += "         AND " + Column("sst", ListEntity.SystemString, SystemStringAttributes.Language) + " = " + qb.FormatParam(LanguageCode, false);
            qb += "         AND " + Column("sst", ListEntity.SystemString, TrackingAttributes.Deleted) + " = " + qb.FormatParam(false, false) + " )";
            qb += "ELSE (SELECT ";
            qb += "      " + Column("ust", ListEntity.UserString, UserStringAttributes.Value);
            qb += "        FROM " + TableName(ListEntity.UserString) + " ust";
            qb += "       WHERE " + Column("ust", ListEntity.UserString, UserStringAttributes.Type) + " = " + qb.FormatParam("file_definition_name", false);
            qb += "         AND " + Column("ust", ListEntity.UserString, UserStringAttributes.StringId) + " = " + Column(PublishingEntity.FileDefinition, FileDefinitionAttributes.NameId, true);
            qb += "         AND " + Column("ust", ListEntity.UserString, UserStringAttributes.Language) + " = " + qb.FormatParam(LanguageCode, false);
            qb += "         AND " + Column("ust", ListEntity.UserString, TrackingAttributes.Deleted) + " = " + qb.FormatParam(false, false) + " )";
            qb += "END)";
            return qb.CommandText.TrimEnd(';');
        }

        protected override string BuildIdQuery()
        {
            return Column(PublishingEntity.FileDefinition, StandardAttributes.Id, true);
        }

        protected override int[] GetObjectClassIds()
        {
            // Only guides whose object class is FileDefinition mark a file definition as having a
            // guide.
            return new int[] { ClassIds.Get(typeof(FileDefinition)) };
        }
    }
}
