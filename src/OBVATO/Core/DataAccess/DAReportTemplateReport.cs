/*
 * Builds SQL text that lists report templates together with per-user report template links as one
 * derived table. BuildVirtualTableQuery is the core: it unions the template rows with the links
 * owned by UserId into a subquery aliased REQ. That subquery resolves names, descriptions and
 * family names in Language, and computes an IsInactive flag from access rows. The load, count,
 * attribute, filter-sync and id builders each put that subquery in their FROM clause and add
 * criteria, sorting and paging on top. Language, showReportWithFileName, UserId and Type are read
 * every time the subquery is built, so they must be set before any query is requested.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using System.Collections.Generic;
using System.Linq;
using System;
using OBVATO.Classes;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Collector whose rows come from a derived table rather than a single physical table, so every
    /// query builder here overrides the base to select from BuildVirtualTableQuery.
    /// </summary>
    internal class DAReportTemplateReport : DataAccessCollector
    {
        /// <summary>
        /// Aliases for the list item and access tables, which are joined several times in one
        /// SELECT; each copy needs its own alias so that its columns can be told apart. The same
        /// aliases are reused in both halves of the UNION, which is legal because each SELECT has
        /// its own scope.
        /// </summary>
        public const string c_Prefix= "report";
        public const string c_ReportNameAlias = "report_name";
        public const string c_ReportDescriptionAlias = "report_description";
        public const string c_FamilyNameAlias = "family_name";
        public const string c_ReportAccessUserAlias = "report_access_user";
        public const string c_ReportAccessAllAlias = "report_access_all";


        /// <summary>
        /// Passes the prefix and attribute type to the base, then builds the column mappings with
        /// the same pair, so Column(attribute) resolves against ReportTemplateReportAttributes.
        /// </summary>
        public DAReportTemplateReport(DbStorage storage)
            : base(storage, c_Prefix, typeof(ReportTemplateReportAttributes))
        {
            ConstructMappings(c_Prefix, typeof(ReportTemplateReportAttributes));
        }
        
        /// <summary>
        /// Language code that the three localized-text joins match against; a row with no text in
        /// this language gets null for that column.
        /// </summary>
        public string Language { get; set; }
        
        /// <summary>
        /// When false, only templates whose Filename is null or empty are listed; links are not
        /// filtered this way.
        /// </summary>
        public bool showReportWithFileName { get; set; }
        
        

        /// <summary>
        /// Selects both the per-user access row and the links owned by this user; it is written
        /// into the SQL text as a number rather than as a parameter.
        /// </summary>
        public int UserId { get; set; }
        /// <summary>
        /// Compared with the template's Type column in both halves of the union.
        /// </summary>
        public int Type { get; set; }

        /// <summary>
        /// Selects every column of the virtual table, applies criteria, then sorts and pages.
        /// sortDescriptor must not be null, because its Count is read directly.
        /// </summary>
        public override QueryBuilder BuildLoadQuery(ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0,
            int limit = 0)
        {
            var query = Storage.CreateQueryBuilder();

            query += $"SELECT * ";

            query += $" FROM ";
            query += BuildVirtualTableQuery();

            AppendWhereCriteria(query, criteria);

            // With no sort given, rows come back ordered by localized name ascending, which keeps
            // paging stable across calls.
            if (sortDescriptor.Count == 0)
                query += $"ORDER BY {Column(ReportTemplateReportAttributes.Name)} ASC";
            else
                AppendSortExpression(query, null, sortDescriptor);

            // Paging is appended last so that it applies to the filtered, sorted result.
            AppendOffsetLimit(query, offset, limit);

            return query;
        }

        /// <summary>
        /// Counts the rows of the virtual table that match the criteria, without sorting or paging;
        /// the WHERE logic is the same as AppendWhereCriteria.
        /// </summary>
        public override QueryBuilder BuildCountQuery(ICriteria criteria)
        {
            var query = Storage.CreateQueryBuilder();

            query += $"SELECT COUNT(*) FROM ";
            query += BuildVirtualTableQuery();

            if ((criteria != null) && !criteria.IsEmpty)
            {
                query += " WHERE ";
                query += criteria.ToString(this);
            }

            return query;
        }

        /// <summary>
        /// Like BuildLoadQuery, but projects only the requested attributes, each mapped through
        /// Column. The sequence must contain at least one attribute to form a select list.
        /// </summary>
        public override QueryBuilder BuildAttributeQuery(IEnumerable<Enum> attributes, ICriteria criteria,
            SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            var query = Storage.CreateQueryBuilder();

            query += "SELECT ";
            // For example, the attributes Name and Id become their two column names joined as
            // "name_col, id_col".
            query += String.Join(", ", attributes.Select(x => Column(x)));
            query += " FROM ";
            query += BuildVirtualTableQuery();
            AppendWhereCriteria(query, criteria);

            if (sortDescriptor.Count == 0)
                query += $"ORDER BY  {Column(ReportTemplateReportAttributes.Name)} ASC";
            else
                AppendSortExpression(query, null, sortDescriptor);

            AppendOffsetLimit(query, offset, limit);


            return query;
        }

        /// <summary>
        /// Returns the derived table as a parenthesised subquery aliased REQ. Its first half
        /// selects undeleted templates of the requested Type; its second half selects undeleted
        /// links of that Type owned by UserId. Both halves produce the same twelve columns in the
        /// same order, as UNION ALL requires.
        /// </summary>
        public override string BuildVirtualTableQuery()
        {
            var query = Storage.CreateQueryBuilder();


            // The opening parenthesis is matched by ") AS REQ" at the end, which lets callers
            // place the returned text directly after FROM.
            query += "( " + Environment.NewLine;
            query += "SELECT " + Environment.NewLine;
            // Id and Deleted come from the template row itself in this half; in the link half they
            // come from the link row.
            query += Column(DocGeneratorEntity.ReportTemplate, StandardAttributes.Id, true) + $" AS {Column(StandardAttributes.Id)}, " + Environment.NewLine;
            query += Column(DocGeneratorEntity.ReportTemplate, TrackingAttributes.Deleted, true) + $" AS {Column(ReportTemplateReportAttributes.Deleted)}, " + Environment.NewLine;
            // Name and Description are the localized texts from the aliased list item joins, not
            // the template's raw key columns.
            query += Column(c_ReportNameAlias, ListEntity.Item, UserStringAttributes.Text) + $" AS {Column(ReportTemplateReportAttributes.Name)}, " + Environment.NewLine;
            query += Column(c_ReportDescriptionAlias, ListEntity.Item, UserStringAttributes.Text) + $" AS {Column(ReportTemplateReportAttributes.Description)}, " + Environment.NewLine;
            query += Column(DocGeneratorEntity.ReportTemplate, ReportTemplateAttributes.LibraryName, true) + $" AS {Column(ReportTemplateReportAttributes.LibraryName)}, " + Environment.NewLine;
            query += Column(DocGeneratorEntity.ReportTemplate, ReportTemplateAttributes.Filename, true) + $" AS {Column(ReportTemplateReportAttributes.Filename)}, " + Environment.NewLine;
            query += Column(DocGeneratorEntity.ReportTemplate, ReportTemplateAttributes.SystemId, true) + $" AS {Column(ReportTemplateReportAttributes.SystemId)}, " + Environment.NewLine;
            query += Column(DocGeneratorEntity.ReportTemplate, ReportTemplateAttributes.Version, true) + $" AS {Column(ReportTemplateReportAttributes.Version)}, " + Environment.NewLine;
            query += Column(DocGeneratorEntity2.ReportTemplateFamily, ReportTemplateFamilyAttributes.SystemId, true) + $" AS {Column(ReportTemplateReportAttributes.FamilySystemId)}, " + Environment.NewLine;
            query += Column(c_FamilyNameAlias, ListEntity.Item, UserStringAttributes.Text) + $" AS {Column(ReportTemplateReportAttributes.FamilyName)}, " + Environment.NewLine;
            
            // A constant class id tags each row with its source; rows from the two halves may
            // share an Id value, and ClassId tells them apart.
            query += query.FormatParam(ClassIds.Get(typeof(ReportTemplate)),false) + $" AS {Column(ReportTemplateReportAttributes.ClassId)}, " + Environment.NewLine;
            // IsInactive is taken from the user's own access row when one exists, otherwise from
            // the all-users row, otherwise it is true. Example: user row with IsVisible false
            // gives true; no user row and an all-users row with IsVisible true gives false;
            // neither row gives true.
            query += $"CASE WHEN " + 
                                Column(c_ReportAccessUserAlias, DocGeneratorEntity2.ReportTemplateAccess, StandardAttributes.Id) + 
                                $" IS NULL THEN " + 
                                $" ( " +
                                $"CASE WHEN " + Column(c_ReportAccessAllAlias, DocGeneratorEntity2.ReportTemplateAccess, StandardAttributes.Id) + $" IS NULL THEN true " +
                                $" ELSE (NOT " + Column(c_ReportAccessAllAlias, DocGeneratorEntity2.ReportTemplateAccess, ReportTemplateAccessAttributes.IsVisible) + ") " +
                                $"END" +
                                $") " + 
                                $" ELSE (NOT " + Column(c_ReportAccessUserAlias, DocGeneratorEntity2.ReportTemplateAccess, ReportTemplateAccessAttributes.IsVisible) + ") " +
                                $"END AS {Column(ReportTemplateReportAttributes.IsInactive)} " + Environment.NewLine;
            
            query += "FROM " + Environment.NewLine;
            query += TableName(DocGeneratorEntity.ReportTemplate) + Environment.NewLine;
            // Each localized-text join matches on a fixed parent key, on the row's key column as
            // SystemId, and on Language. LEFT JOIN keeps the template even when no translation
            // exists.
            query += $"LEFT JOIN " + TableName(ListEntity.Item) + $" AS {c_ReportNameAlias} ON " + Environment.NewLine +
                    Column(c_ReportNameAlias, ListEntity.Item, UserStringAttributes.Parent) + $" = " + query.FormatParam("report_template_name",false) + $" AND " + Environment.NewLine +
                    Column(c_ReportNameAlias, ListEntity.Item, UserStringAttributes.SystemId) + $" = " + Column(DocGeneratorEntity.ReportTemplate, ReportTemplateAttributes.Name, true) + $" AND " + Environment.NewLine +
                    Column(c_ReportNameAlias, ListEntity.Item, UserStringAttributes.Language) + $" = " + query.FormatParam(Language,false) + "" + Environment.NewLine;
            
            query += $"LEFT JOIN " + TableName(ListEntity.Item) + $" AS {c_ReportDescriptionAlias} ON " + Environment.NewLine +
                     Column(c_ReportDescriptionAlias, ListEntity.Item, UserStringAttributes.Parent) + $" = " + query.FormatParam("report_template_description",false) + $" AND " + Environment.NewLine +
                     Column(c_ReportDescriptionAlias, ListEntity.Item, UserStringAttributes.SystemId) + $" = " + Column(DocGeneratorEntity2.ReportTemplate, ReportTemplateAttributes.Description, true) + $" AND " + Environment.NewLine +
                     Column(c_ReportDescriptionAlias, ListEntity.Item, UserStringAttributes.Language) + $" = " + query.FormatParam(Language,false) + "" + Environment.NewLine;
            
            // Per-user access: the row for this template's Id and class id that belongs to UserId.
            query += $"LEFT JOIN " + TableName(DocGeneratorEntity2.ReportTemplateAccess) + $" AS {c_ReportAccessUserAlias} ON " + Environment.NewLine +
                     Column(c_ReportAccessUserAlias, DocGeneratorEntity2.ReportTemplateAccess, ReportTemplateAccessAttributes.ObjectId) + $" = " + Column(DocGeneratorEntity.ReportTemplate, StandardAttributes.Id, true) + $" AND " + Environment.NewLine +
                     Column(c_ReportAccessUserAlias, DocGeneratorEntity2.ReportTemplateAccess, ReportTemplateAccessAttributes.ObjectClassId) + $" = " + query.FormatParam(ClassIds.Get(typeof(ReportTemplate)),false) + $" AND " + Environment.NewLine +
                     Column(c_ReportAccessUserAlias, DocGeneratorEntity2.ReportTemplateAccess, ReportTemplateAccessAttributes.UserId) + $" = " + UserId + "" + Environment.NewLine;
            
            // All-users access: the same object, but with a null UserId. Both access joins are
            // LEFT JOINs, so a missing row becomes null and drives the CASE above.
            query += $"LEFT JOIN " + TableName(DocGeneratorEntity2.ReportTemplateAccess) + $" AS {c_ReportAccessAllAlias} ON " + Environment.NewLine +
                     Column(c_ReportAccessAllAlias, DocGeneratorEntity2.ReportTemplateAccess, ReportTemplateAccessAttributes.ObjectId) + $" = " + Column(DocGeneratorEntity.ReportTemplate, StandardAttributes.Id, true) + $" AND " + Environment.NewLine +
                     Column(c_ReportAccessAllAlias, DocGeneratorEntity2.ReportTemplateAccess, ReportTemplateAccessAttributes.ObjectClassId) + $" = " + query.FormatParam(ClassIds.Get(typeof(ReportTemplate)),false) + $" AND " + Environment.NewLine +
                     Column(c_ReportAccessAllAlias, DocGeneratorEntity2.ReportTemplateAccess, ReportTemplateAccessAttributes.UserId) + " IS NULL ";
            
            // INNER JOIN, so a template whose FamilySystemId matches no family row is dropped from
            // the result.
            query += $"INNER JOIN " + TableName(DocGeneratorEntity2.ReportTemplateFamily) + $" ON " + Environment.NewLine +
                     Column(DocGeneratorEntity2.ReportTemplateFamily, ReportTemplateFamilyAttributes.SystemId, true) + $" = " + Column(DocGeneratorEntity2.ReportTemplate, ReportTemplateAttributes.FamilySystemId, true) + $" " + Environment.NewLine;
            
            query += $"LEFT JOIN " + TableName(ListEntity.Item) + $" AS {c_FamilyNameAlias} ON " + Environment.NewLine +
                     Column(c_FamilyNameAlias, ListEntity.Item, UserStringAttributes.Parent) + $" = " + query.FormatParam("report_template_family_name",false) + $" AND " + Environment.NewLine +
                     Column(c_FamilyNameAlias, ListEntity.Item, UserStringAttributes.SystemId) + $" = " + Column(DocGeneratorEntity2.ReportTemplateFamily, ReportTemplateFamilyAttributes.Name, true) + $" AND " + Environment.NewLine +
                     Column(c_FamilyNameAlias, ListEntity.Item, UserStringAttributes.Language) + $" = " + query.FormatParam(Language,false) + "" + Environment.NewLine;
            
            query += $" WHERE " + Column(DocGeneratorEntity.ReportTemplate, TrackingAttributes.Deleted, true) + $" = false" ;
            // COALESCE treats a null Filename like an empty one, so both pass this filter.
            if (!showReportWithFileName)
                query += $" AND COALESCE(" + Column(DocGeneratorEntity.ReportTemplate, ReportTemplateAttributes.Filename, true) + $",'') = ''";
            
            // The first half ends here and the link half follows directly after UNION ALL.
            query += " AND " + Column(DocGeneratorEntity2.ReportTemplate, ReportTemplateAttributes.Type, true) + $" = " + query.FormatParam(Type,false);
            query += "UNION ALL ";
            query += "SELECT " + Environment.NewLine;
            // Link half: identity, deleted flag and localized texts come from the link, using its
            // own parent keys.
            query += Column(DocGeneratorEntity2.ReportTemplateLink, StandardAttributes.Id, true) + $" AS {Column(StandardAttributes.Id)}, " + Environment.NewLine;
            query += Column(DocGeneratorEntity2.ReportTemplateLink, TrackingAttributes.Deleted, true) + $" AS {Column(ReportTemplateReportAttributes.Deleted)}, " + Environment.NewLine;
            query += Column(c_ReportNameAlias, ListEntity.Item, UserStringAttributes.Text) + $" AS {Column(ReportTemplateReportAttributes.Name)}, " + Environment.NewLine;
            query += Column(c_ReportDescriptionAlias, ListEntity.Item, UserStringAttributes.Text) + $" AS {Column(ReportTemplateReportAttributes.Description)}, " + Environment.NewLine;
            // LibraryName, Filename, SystemId, Version and the family columns come from the
            // template that the link points to.
            query += Column(DocGeneratorEntity.ReportTemplate, ReportTemplateAttributes.LibraryName, true) + $" AS {Column(ReportTemplateReportAttributes.LibraryName)}, " + Environment.NewLine;
            query += Column(DocGeneratorEntity.ReportTemplate, ReportTemplateAttributes.Filename, true) + $" AS {Column(ReportTemplateReportAttributes.Filename)}, " + Environment.NewLine;
            query += Column(DocGeneratorEntity.ReportTemplate, ReportTemplateAttributes.SystemId, true) + $" AS {Column(ReportTemplateReportAttributes.SystemId)}, " + Environment.NewLine;
            query += Column(DocGeneratorEntity.ReportTemplate, ReportTemplateAttributes.Version, true) + $" AS {Column(ReportTemplateReportAttributes.Version)}, " + Environment.NewLine;
            query += Column(DocGeneratorEntity2.ReportTemplateFamily, ReportTemplateFamilyAttributes.SystemId, true) + $" AS {Column(ReportTemplateReportAttributes.FamilySystemId)}, " + Environment.NewLine;
            query += Column(c_FamilyNameAlias, ListEntity.Item, UserStringAttributes.Text) + $" AS {Column(ReportTemplateReportAttributes.FamilyName)}, " + Environment.NewLine;
            
            // The link's class id is used both for ClassId and for the access joins below, so
            // access rows for a template do not apply to its links.
            query += query.FormatParam(ClassIds.Get(typeof(ReportTemplateLink)),false) + $" AS {Column(ReportTemplateReportAttributes.ClassId)}, " + Environment.NewLine;
            query += $"CASE WHEN " + 
                     Column(c_ReportAccessUserAlias, DocGeneratorEntity2.ReportTemplateAccess, StandardAttributes.Id) + 
                     $" IS NULL THEN " + 
                     $" ( " +
                     $"CASE WHEN " + Column(c_ReportAccessAllAlias, DocGeneratorEntity2.ReportTemplateAccess, StandardAttributes.Id) + $" IS NULL THEN true " +
                     $" ELSE (NOT " + Column(c_ReportAccessAllAlias, DocGeneratorEntity2.ReportTemplateAccess, ReportTemplateAccessAttributes.IsVisible) + ") " +
                     $"END" +
                     $") " + 
                     $" ELSE (NOT " + Column(c_ReportAccessUserAlias, DocGeneratorEntity2.ReportTemplateAccess, ReportTemplateAccessAttributes.IsVisible) + ") " +
                     $"END AS {Column(ReportTemplateReportAttributes.IsInactive)} " + Environment.NewLine;
            
            query += "FROM " + Environment.NewLine;
            query += TableName(DocGeneratorEntity2.ReportTemplateLink) + Environment.NewLine;
            query += $"LEFT JOIN " + TableName(ListEntity.Item) + $" AS {c_ReportNameAlias} ON " + Environment.NewLine +
                     Column(c_ReportNameAlias, ListEntity.Item, UserStringAttributes.Parent) + $" = " + query.FormatParam("report_template_link_name",false) + $" AND " + Environment.NewLine +
                     Column(c_ReportNameAlias, ListEntity.Item, UserStringAttributes.SystemId) + $" = " + Column(DocGeneratorEntity2.ReportTemplateLink, ReportTemplateLinkAttributes.Name, true) + $" AND " + Environment.NewLine +
                     Column(c_ReportNameAlias, ListEntity.Item, UserStringAttributes.Language) + $" = " + query.FormatParam(Language,false) + "" + Environment.NewLine;
            
            query += $"LEFT JOIN " + TableName(ListEntity.Item) + $" AS {c_ReportDescriptionAlias} ON " + Environment.NewLine +
                     Column(c_ReportDescriptionAlias, ListEntity.Item, UserStringAttributes.Parent) + $" = " + query.FormatParam("report_template_link_description",false) + $" AND " + Environment.NewLine +
                     Column(c_ReportDescriptionAlias, ListEntity.Item, UserStringAttributes.SystemId) + $" = " + Column(DocGeneratorEntity2.ReportTemplateLink, ReportTemplateLinkAttributes.Description, true) + $" AND " + Environment.NewLine +
                     Column(c_ReportDescriptionAlias, ListEntity.Item, UserStringAttributes.Language) + $" = " + query.FormatParam(Language,false) + "" + Environment.NewLine;
            
            // Access joins for the link, keyed on the link's Id and class id instead of the
            // template's.
            query += $"LEFT JOIN " + TableName(DocGeneratorEntity2.ReportTemplateAccess) + $" AS {c_ReportAccessUserAlias} ON " + Environment.NewLine +
                     Column(c_ReportAccessUserAlias, DocGeneratorEntity2.ReportTemplateAccess, ReportTemplateAccessAttributes.ObjectId) + $" = " + Column(DocGeneratorEntity2.ReportTemplateLink, StandardAttributes.Id, true) + $" AND " + Environment.NewLine +
                     Column(c_ReportAccessUserAlias, DocGeneratorEntity2.ReportTemplateAccess, ReportTemplateAccessAttributes.ObjectClassId) + $" = " + query.FormatParam(ClassIds.Get(typeof(ReportTemplateLink)),false) + $" AND " + Environment.NewLine +
                     Column(c_ReportAccessUserAlias, DocGeneratorEntity2.ReportTemplateAccess, ReportTemplateAccessAttributes.UserId) + $" = " + UserId + "" + Environment.NewLine;
            
            query += $"LEFT JOIN " + TableName(DocGeneratorEntity2.ReportTemplateAccess) + $" AS {c_ReportAccessAllAlias} ON " + Environment.NewLine +
                     Column(c_ReportAccessAllAlias, DocGeneratorEntity2.ReportTemplateAccess, ReportTemplateAccessAttributes.ObjectId) + $" = " + Column(DocGeneratorEntity2.ReportTemplateLink, StandardAttributes.Id, true) + $" AND " + Environment.NewLine +
                     Column(c_ReportAccessAllAlias, DocGeneratorEntity2.ReportTemplateAccess, ReportTemplateAccessAttributes.ObjectClassId) + $" = " + query.FormatParam(ClassIds.Get(typeof(ReportTemplateLink)),false) + $" AND " + Environment.NewLine +
                     Column(c_ReportAccessAllAlias, DocGeneratorEntity2.ReportTemplateAccess, ReportTemplateAccessAttributes.UserId) + " IS NULL ";
            // INNER JOIN to the referenced template through ReportId; a link whose template row is
            // missing is excluded.
            query += $"INNER JOIN " + TableName(DocGeneratorEntity.ReportTemplate) + $" ON " + Environment.NewLine +
                     Column(DocGeneratorEntity.ReportTemplate, StandardAttributes.Id, true) + $" = " + Column(DocGeneratorEntity2.ReportTemplateLink, ReportTemplateLinkAttributes.ReportId, true) + $" " + Environment.NewLine;
            
            // The family is reached through the referenced template, since the link carries no
            // family key of its own.
            query += $"INNER JOIN " + TableName(DocGeneratorEntity2.ReportTemplateFamily) + $" ON " + Environment.NewLine +
                     Column(DocGeneratorEntity2.ReportTemplateFamily, ReportTemplateFamilyAttributes.SystemId, true) + $" = " + Column(DocGeneratorEntity2.ReportTemplate, ReportTemplateAttributes.FamilySystemId, true) + $" " + Environment.NewLine;
            
            query += $"LEFT JOIN " + TableName(ListEntity.Item) + $" AS {c_FamilyNameAlias} ON " + Environment.NewLine +
                     Column(c_FamilyNameAlias, ListEntity.Item, UserStringAttributes.Parent) + $" = " + query.FormatParam("report_template_family_name",false) + $" AND " + Environment.NewLine +
                     Column(c_FamilyNameAlias, ListEntity.Item, UserStringAttributes.SystemId) + $" = " + Column(DocGeneratorEntity2.ReportTemplateFamily, ReportTemplateFamilyAttributes.Name, true) + $" AND " + Environment.NewLine +
                     Column(c_FamilyNameAlias, ListEntity.Item, UserStringAttributes.Language) + $" = " + query.FormatParam(Language,false) + "" + Environment.NewLine;
            
            // Only the link's own deleted flag is tested, and the Filename condition of the first
            // half is not applied in this half.
            query += $" WHERE " + Column(DocGeneratorEntity2.ReportTemplateLink, TrackingAttributes.Deleted, true) + $" = false" ;
            // Restricts links to those owned by UserId; templates in the first half have no such
            // restriction.
            query += $" AND " + Column(DocGeneratorEntity2.ReportTemplateLink, ReportTemplateLinkAttributes.UserId, true) + $" = " + UserId + "" ;
            query += $" AND " + Column(DocGeneratorEntity2.ReportTemplate, ReportTemplateAttributes.Type, true) + $" = " + query.FormatParam(Type,false) + "";
            query += ") AS REQ ";
            
            // Any trailing semicolons are stripped from the builder's text, so that the subquery
            // can be nested inside an outer statement.
            return query.CommandText.TrimEnd(';');
            
        }

        /// <summary>
        /// Builds a SELECT whose columns are the attributes behind the given filters, read from the
        /// virtual table under the same criteria.
        /// </summary>
        public override QueryBuilder BuildQueryForSyncFilters(ICriteria criteria, FilterCollection filters)
        {
            // One set is shared by every AddFilterColumn call in this loop.
            var attributes = new HashSet<Enum>();
            var query = Storage.CreateQueryBuilder();

            query += "SELECT ";

            foreach (var x in filters)
            {
                // Date range filters, filters without an attribute, and editable multi filters add
                // no column.
                if (x is DateRangeFilter || x is MultiDateRangeFilter || x.Attribute == null ||
                    (x is MultiFilter && ((MultiFilter) x).IsEditable))
                    continue;

                this.AddFilterColumn(query, x, x.Entity, x.Attribute, attributes, x.AsAlias, x.TableAlias);

                // A multi filter that allows an empty item and names an attribute for it adds a
                // second column. That column uses AsAliasOnEmpty, or the filter's AsAlias when
                // that is null, and passes true as the final argument.
                if (x is MultiFilter)
                {
                    if (((MultiFilter) x).AllowEmptyItem && ((MultiFilter) x).AttributeOnEmpty != null)
                    {
                        this.AddFilterColumn(query, x, x.Entity, ((MultiFilter) x).AttributeOnEmpty, attributes,
                            ((MultiFilter) x).AsAliasOnEmpty ?? x.AsAlias, x.TableAlias, true);
                    }
                }
            }

            // The filter columns select from the same derived table used by the other queries.
            query += "FROM " + BuildVirtualTableQuery();

            if ((criteria != null) && !criteria.IsEmpty)
            {
                query += " WHERE ";
                query += criteria.ToString(this);
            }

            return query;
        }

        /// <summary>
        /// Overridden so the WHERE clause is rendered against this collector and applied to the REQ
        /// subquery. A null or empty criteria adds nothing.
        /// </summary>
        protected override void AppendWhereCriteria(QueryBuilder queryBuilder, ICriteria criteria)
        {

            if ((criteria != null) && !criteria.IsEmpty)
            {
                queryBuilder += " WHERE ";
                queryBuilder += criteria.ToString(this);
            }
        }

        /// <summary>
        /// Selects one id column from the virtual table, optionally DISTINCT, filtered by criteria
        /// and sorted on that column.
        /// </summary>
        public override QueryBuilder BuildGetIdsQuery(Enum entity, Enum idAttributes, string alias = null,
            ICriteria criteria = null, bool selectDistinct = true)
        {
            var query = Storage.CreateQueryBuilder();

            query += (selectDistinct ? "SELECT DISTINCT " : "SELECT ") + Column(alias, entity, idAttributes);
            query += "FROM " + BuildVirtualTableQuery();

            if ((criteria != null) && !criteria.IsEmpty)
            {
                query += " WHERE ";
                query += criteria.ToString(this);
            }

            // Ordering on the selected column makes the returned ids come back in ascending order.
            query += $" ORDER BY " + Column(alias, entity, idAttributes);

            return query;
        }
    }
}
