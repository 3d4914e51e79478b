/*
 * Builds SQL for folder report rows from the folder table: a flat paged load, a matching count, a
 * projection of chosen attributes, a distinct list of filter values, and a recursive load that
 * adds each matching folder's ancestors. Every query skips rows flagged deleted, and the flat
 * queries add the caller's criteria with AND when it is non-null and non-empty. The two EXISTS
 * helpers are spliced into select lists to work out whether a folder holds documents or live
 * subfolders. Each query is built by appending fragments to a QueryBuilder from the storage, so
 * the order of the appends is the order of the SQL text.
 */
namespace OBVATO.Core.DataAccess
{
    using System;
    using System.Collections.Generic;
    using OBVATO.Core.DataObjects;
    using OBVATO.Core.Filter;
    using OBVATO.Core.Storage;

    /// <summary>
    /// Query builder for the folder report, reading every column from the one folder table that
    /// BuildVirtualTableQuery names.
    /// </summary>
    internal class DAJaltetroFolderReport : DataAccessCollector
    {
        /// <summary>
        /// The "gfr" prefix and the report attribute type go both to the base constructor and to
        /// ConstructMappings, so a change to one belongs in the other.
        /// </summary>
        public DAJaltetroFolderReport(DbStorage storage)
            : base(storage, "gfr", typeof(JaltetroFolderReportAttributes))
        {
            this.ConstructMappings("gfr", typeof(JaltetroFolderReportAttributes));
        }

        /// <summary>
        /// Returns the matching folders plus all their ancestors, so a tree can be drawn down to
        /// each match; HasMatch tells matched rows from ancestors added only to complete the path.
        /// </summary>
        public QueryBuilder BuildLoadRecursiveQuery(ICriteria criteria, SortDescriptor sortDescriptor)
        {
            var queryBuilder = this.Storage.CreateQueryBuilder();
            // The CTE name foldertree is referenced again by the join in the recursive member and
            // by the final SELECT.
            queryBuilder += "WITH RECURSIVE foldertree AS (";
            queryBuilder += "SELECT ";
            queryBuilder += this.Column(JaltetroEntity.JaltetroFolder, StandardAttributes.Id) + this.As(StandardAttributes.Id) + ", ";
            queryBuilder += this.Column(JaltetroEntity.JaltetroFolder, HierarchicalAttributes.ParentId) + this.As(JaltetroFolderReportAttributes.ParentId) + ", ";
            queryBuilder += this.Column(JaltetroEntity.JaltetroFolder, JaltetroFolderAttributes.Name) + this.As(JaltetroFolderReportAttributes.Name) + ", ";
            queryBuilder += this.Column(JaltetroEntity.JaltetroFolder, JaltetroFolderAttributes.Identifier) + this.As(JaltetroFolderReportAttributes.Identifier) + ", ";
            queryBuilder += this.Column(JaltetroEntity.JaltetroFolder, JaltetroFolderAttributes.ObjectClassId) + this.As(JaltetroFolderReportAttributes.ObjectClassId) + ", ";
            queryBuilder += this.Column(JaltetroEntity.JaltetroFolder, JaltetroFolderAttributes.ObjectId) + this.As(JaltetroFolderReportAttributes.ObjectId) + ", ";
            this.BuildContainsFileQuery(queryBuilder, JaltetroFolderReportAttributes.ContainsFile);
            queryBuilder += ", ";
            this.BuildContainsFolderQuery(queryBuilder, JaltetroFolderReportAttributes.ContainsFolder);
            queryBuilder += ", ";
            // Rows from the anchor member are the folders that passed the criteria, so they are
            // marked as matches.
            queryBuilder += "true " + this.As(JaltetroFolderReportAttributes.HasMatch);
            queryBuilder += " FROM ";
            queryBuilder += this.BuildVirtualTableQuery();
            queryBuilder += " WHERE NOT " + this.Column(JaltetroEntity.JaltetroFolder, TrackingAttributes.Deleted);

            if (criteria != null && !criteria.IsEmpty)
            {
                queryBuilder += " AND ";
                queryBuilder += criteria.ToString(this);
            }

            // Recursive member: each pass adds the parents of rows already in the tree. Example: C
            // matches, its parent is B and B's parent is the root A; the anchor yields C, the
            // first pass B, the second A, and the walk stops once no folder's Id equals a new
            // row's ParentId.
            queryBuilder += "UNION";
            queryBuilder += "SELECT ";
            queryBuilder += this.Column(JaltetroEntity.JaltetroFolder, StandardAttributes.Id) + this.As(StandardAttributes.Id) + ", ";
            queryBuilder += this.Column(JaltetroEntity.JaltetroFolder, HierarchicalAttributes.ParentId) + this.As(JaltetroFolderReportAttributes.ParentId) + ", ";
            queryBuilder += this.Column(JaltetroEntity.JaltetroFolder, JaltetroFolderAttributes.Name) + this.As(JaltetroFolderReportAttributes.Name) + ", ";
            queryBuilder += this.Column(JaltetroEntity.JaltetroFolder, JaltetroFolderAttributes.Identifier) + this.As(JaltetroFolderReportAttributes.Identifier) + ", ";
            queryBuilder += this.Column(JaltetroEntity.JaltetroFolder, JaltetroFolderAttributes.ObjectClassId) + this.As(JaltetroFolderReportAttributes.ObjectClassId) + ", ";
            queryBuilder += this.Column(JaltetroEntity.JaltetroFolder, JaltetroFolderAttributes.ObjectId) + this.As(JaltetroFolderReportAttributes.ObjectId) + ", ";
            this.BuildContainsFileQuery(queryBuilder, JaltetroFolderReportAttributes.ContainsFile);
            queryBuilder += ", ";
            // A folder reached here has a non-deleted child row in the tree, so ContainsFolder is
            // known to be true without the subquery.
            queryBuilder += "true " + this.As(JaltetroFolderReportAttributes.ContainsFolder) + ", ";
            queryBuilder += "false " + this.As(JaltetroFolderReportAttributes.HasMatch);
            queryBuilder += " FROM ";
            queryBuilder += this.BuildVirtualTableQuery();
            // The tree rows are aliased childfolders; a folder joins when its Id equals a tree
            // row's ParentId, which walks upward, not downward.
            queryBuilder += " INNER JOIN foldertree childfolders ON ";
            queryBuilder += "childfolders." + this.Column(JaltetroFolderReportAttributes.ParentId) + " = " + this.Column(JaltetroEntity.JaltetroFolder, StandardAttributes.Id);
            // A deleted ancestor is not added, and the climb stops there because nothing above it
            // is reached through it.
            queryBuilder += " AND NOT " + this.Column(JaltetroEntity.JaltetroFolder, TrackingAttributes.Deleted);

            if (criteria != null && !criteria.IsEmpty)
            {
                // Ancestors that match the criteria are already in the anchor with HasMatch true;
                // the rows would differ in HasMatch, so UNION would not merge them, and this
                // clause keeps them from appearing a second time.
                queryBuilder += " AND NOT (";
                queryBuilder += criteria.ToString(this);
                queryBuilder += ")";
            }

            // The sort is applied to the whole CTE result; no offset or limit is appended, so
            // every row of the tree is returned.
            queryBuilder += ") SELECT * FROM foldertree";

            this.AppendSortExpression(queryBuilder, null, sortDescriptor);

            return queryBuilder;
        }

        /// <summary>
        /// Flat, pageable load of the folders matching the criteria, with no ancestors and no
        /// HasMatch column.
        /// </summary>
        public override QueryBuilder BuildLoadQuery(ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            var queryBuilder = this.Storage.CreateQueryBuilder();
            queryBuilder += "SELECT ";
            queryBuilder += this.Column(JaltetroEntity.JaltetroFolder, StandardAttributes.Id) + this.As(StandardAttributes.Id) + ", ";
            queryBuilder += this.Column(JaltetroEntity.JaltetroFolder, HierarchicalAttributes.ParentId) + this.As(JaltetroFolderReportAttributes.ParentId) + ", ";
            queryBuilder += this.Column(JaltetroEntity.JaltetroFolder, JaltetroFolderAttributes.Name) + this.As(JaltetroFolderReportAttributes.Name) + ", ";
            queryBuilder += this.Column(JaltetroEntity.JaltetroFolder, JaltetroFolderAttributes.Identifier) + this.As(JaltetroFolderReportAttributes.Identifier) + ", ";
            queryBuilder += this.Column(JaltetroEntity.JaltetroFolder, JaltetroFolderAttributes.ObjectClassId) + this.As(JaltetroFolderReportAttributes.ObjectClassId) + ", ";
            queryBuilder += this.Column(JaltetroEntity.JaltetroFolder, JaltetroFolderAttributes.ObjectId) + this.As(JaltetroFolderReportAttributes.ObjectId) + ", ";
            this.BuildContainsFileQuery(queryBuilder, JaltetroFolderReportAttributes.ContainsFile);
            queryBuilder += ", ";
            this.BuildContainsFolderQuery(queryBuilder, JaltetroFolderReportAttributes.ContainsFolder);
            queryBuilder += " FROM ";
            queryBuilder += this.BuildVirtualTableQuery();
            queryBuilder += " WHERE NOT " + this.Column(JaltetroEntity.JaltetroFolder, TrackingAttributes.Deleted);

            if (criteria != null && !criteria.IsEmpty)
            {
                queryBuilder += " AND ";
                queryBuilder += criteria.ToString(this);
            }

            this.AppendSortExpression(queryBuilder, null, sortDescriptor);
            // Paging is appended after the sort so each page follows the sort order.
            this.AppendOffsetLimit(queryBuilder, offset, limit, false);
            return queryBuilder;
        }

        /// <summary>
        /// Applies the same deleted filter and criteria as BuildLoadQuery, so the count equals the
        /// number of rows that query returns without paging.
        /// </summary>
        public override QueryBuilder BuildCountQuery(ICriteria criteria)
        {
            var queryBuilder = this.Storage.CreateQueryBuilder();
            queryBuilder += "SELECT COUNT(*) ";
            queryBuilder += " FROM ";
            queryBuilder += this.BuildVirtualTableQuery();
            queryBuilder += " WHERE NOT " + this.Column(JaltetroEntity.JaltetroFolder, TrackingAttributes.Deleted);

            if (criteria != null && !criteria.IsEmpty)
            {
                queryBuilder += " AND ";
                queryBuilder += criteria.ToString(this);
            }

            return queryBuilder;
        }

        public override string BuildVirtualTableQuery()
        {
            var queryBuilder = this.Storage.CreateQueryBuilder();
            queryBuilder += this.TableName(JaltetroEntity.JaltetroFolder);

            // Trailing semicolons are trimmed so the table name can be spliced after FROM and
            // inside the CTE.
            return queryBuilder.CommandText.TrimEnd(';');
        }

        /// <summary>
        /// Selects only the requested attributes, in the order given; for example [Id, Name] yields
        /// the folder Id and Name columns, each under its report alias, joined by a comma.
        /// </summary>
        public override QueryBuilder BuildAttributeQuery(IEnumerable<Enum> attributes, ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            var queryBuilder = this.Storage.CreateQueryBuilder();
            queryBuilder += "SELECT ";
            var first = true;

            foreach (var attribute in attributes)
            {
                // A comma goes before every attribute except the first.
                if (!first)
                {
                    queryBuilder += ",";
                }
                else
                {
                    first = false;
                }

                // Each report attribute is mapped to its folder column and aliased back to the
                // report attribute name; Id keeps StandardAttributes on both sides.
                if (attribute.Equals(StandardAttributes.Id))
                {
                    queryBuilder += this.Column(JaltetroEntity.JaltetroFolder, StandardAttributes.Id) + this.As(StandardAttributes.Id);
                }
                else if (attribute.Equals(JaltetroFolderReportAttributes.ParentId))
                {
                    queryBuilder += this.Column(JaltetroEntity.JaltetroFolder, HierarchicalAttributes.ParentId) + this.As(JaltetroFolderReportAttributes.ParentId);
                }
                else if (attribute.Equals(JaltetroFolderReportAttributes.Name))
                {
                    queryBuilder += this.Column(JaltetroEntity.JaltetroFolder, JaltetroFolderAttributes.Name) + this.As(JaltetroFolderReportAttributes.Name);
                }
                else if (attribute.Equals(JaltetroFolderReportAttributes.Identifier))
                {
                    queryBuilder += this.Column(JaltetroEntity.JaltetroFolder, JaltetroFolderAttributes.Identifier) + this.As(JaltetroFolderReportAttributes.Identifier);
                }
                else if (attribute.Equals(JaltetroFolderReportAttributes.ObjectClassId))
                {
                    queryBuilder += this.Column(JaltetroEntity.JaltetroFolder, JaltetroFolderAttributes.ObjectClassId) + this.As(JaltetroFolderReportAttributes.ObjectClassId);
                }
                else if (attribute.Equals(JaltetroFolderReportAttributes.ObjectId))
                {
                    queryBuilder += this.Column(JaltetroEntity.JaltetroFolder, JaltetroFolderAttributes.ObjectId) + this.As(JaltetroFolderReportAttributes.ObjectId);
                }
                else if (attribute.Equals(JaltetroFolderReportAttributes.ContainsFile))
                {
                    // ContainsFile and ContainsFolder have no column of their own and are computed
                    // by correlated EXISTS subqueries.
                    this.BuildContainsFileQuery(queryBuilder, JaltetroFolderReportAttributes.ContainsFile);
                }
                else if (attribute.Equals(JaltetroFolderReportAttributes.ContainsFolder))
                {
                    this.BuildContainsFolderQuery(queryBuilder, JaltetroFolderReportAttributes.ContainsFolder);
                }
            }

            queryBuilder += " FROM ";
            queryBuilder += this.BuildVirtualTableQuery();
            queryBuilder += " WHERE NOT " + this.Column(JaltetroEntity.JaltetroFolder, TrackingAttributes.Deleted);

            if (criteria != null && !criteria.IsEmpty)
            {
                queryBuilder += " AND ";
                queryBuilder += criteria.ToString(this);
            }

            this.AppendSortExpression(queryBuilder, null, sortDescriptor);
            this.AppendOffsetLimit(queryBuilder, offset, limit, false);
            return queryBuilder;
        }

        /// <summary>
        /// Builds a SELECT DISTINCT over the columns behind the given filters, limited by the same
        /// deleted filter and criteria as the loads.
        /// </summary>
        public override QueryBuilder BuildQueryForSyncFilters(ICriteria criteria, FilterCollection filters)
        {
            // The same set is handed to every AddFilterColumn call in this query, so it carries
            // state across filters.
            var attributes = new HashSet<Enum>();
            var queryBuilder = this.Storage.CreateQueryBuilder();
            queryBuilder += "SELECT DISTINCT ";

            foreach (var filter in filters)
            {
                // Date range filters and filters with no attribute contribute no column.
                if (filter is DateRangeFilter || filter is MultiDateRangeFilter || filter.Attribute == null)
                {
                    continue;
                }

                // Editable multi filters are skipped as well.
                if (filter is MultiFilter && ((MultiFilter)filter).IsEditable)
                {
                    continue;
                }

                this.AddFilterColumn(queryBuilder, filter, filter.Entity, filter.Attribute, attributes, filter.AsAlias, filter.TableAlias, false);

                // Only a MultiFilter that allows an empty item and names an AttributeOnEmpty goes
                // past this point; every other filter moves on to the next one.
                if (!(filter is MultiFilter) || !((MultiFilter)filter).AllowEmptyItem || ((MultiFilter)filter).AttributeOnEmpty == null)
                {
                    continue;
                }

                // The second column uses AsAliasOnEmpty and falls back to the filter's own alias
                // when that is null; the final argument is true here and false for the main
                // column.
                this.AddFilterColumn(queryBuilder, filter, filter.Entity, ((MultiFilter)filter).AttributeOnEmpty, attributes, ((MultiFilter)filter).AsAliasOnEmpty ?? filter.AsAlias, filter.TableAlias, true);
            }

            queryBuilder += "FROM " + this.BuildVirtualTableQuery();
            queryBuilder += " WHERE NOT " + this.Column(JaltetroEntity.JaltetroFolder, TrackingAttributes.Deleted);

            if (criteria != null && !criteria.IsEmpty)
            {
                queryBuilder += " AND ";
                queryBuilder += criteria.ToString(this);
            }

            return queryBuilder;
        }

        /// <summary>
        /// Appends a parenthesised EXISTS that is true when at least one Doc row has a FolderId
        /// equal to the current folder's Id.
        /// </summary>
        public void BuildContainsFileQuery(QueryBuilder queryBuilder, Enum asAttribute)
        {
            queryBuilder += "(EXISTS (SELECT 1";
            queryBuilder += "FROM " + this.TableName(IndexedJaltetroEntity.Doc);
            queryBuilder += "WHERE " + this.Column(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.FolderId);
            queryBuilder += " = " + this.Column(JaltetroEntity.JaltetroFolder, StandardAttributes.Id) + "))";

            if (asAttribute != null)
            {
                // With a null asAttribute no alias is written, leaving the bare boolean
                // expression.
                queryBuilder += this.As(asAttribute);
            }
        }

        /// <summary>
        /// Appends a parenthesised EXISTS that is true when the current folder has at least one
        /// non-deleted subfolder.
        /// </summary>
        public void BuildContainsFolderQuery(QueryBuilder queryBuilder, Enum asAttribute)
        {
            queryBuilder += "(EXISTS (SELECT 1";
            // The inner copy of the folder table is aliased subfolders so its columns differ from
            // the outer folder's, which the unqualified Id column still refers to.
            queryBuilder += "FROM " + this.TableName(JaltetroEntity.JaltetroFolder) + " subfolders";
            // Deleted subfolders do not count, matching the deleted filter used by the outer
            // queries.
            queryBuilder += "WHERE NOT " + this.Column("subfolders", JaltetroEntity.JaltetroFolder, TrackingAttributes.Deleted);
            queryBuilder += "AND " + this.Column("subfolders", JaltetroEntity.JaltetroFolder, HierarchicalAttributes.ParentId);
            queryBuilder += " = " + this.Column(JaltetroEntity.JaltetroFolder, StandardAttributes.Id) + "))";

            if (asAttribute != null)
            {
                // As in BuildContainsFileQuery, the alias is added only when asAttribute is
                // non-null.
                queryBuilder += this.As(asAttribute);
            }
        }
    }
}
