/*
 * Builds SQL for a report over external documents, where each row is one ExternalJaltetroDoc
 * record with its matter number, office identifier, user actor name and full folder path. Every
 * query uses the FROM clause from BuildVirtualTableQuery, which left-joins the lookup tables onto
 * the document table. The caller's criteria are added as a WHERE clause rendered by
 * criteria.ToString(this). BuildLoadQuery returns all report columns with sorting and paging,
 * BuildAttributeQuery returns only the requested columns the same way, and BuildCountQuery counts
 * rows under the same filter. The folder path comes from a recursive subquery that
 * BuildRecursiveFolderPath writes into the select list.
 */
using System;
using System.Collections.Generic;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    class DAExternalJaltetroDocReport : DataAccessCollector
    {
        /// <summary>
        /// The "egdr" prefix and report attribute type passed to the base here are the same pair
        /// given to ConstructMappings below, so a change to one belongs in both.
        /// </summary>
        public DAExternalJaltetroDocReport(DbStorage storage)
            : base(storage, "egdr", typeof(ExternalJaltetroDocReportAttributes))
        {
            ConstructMappings("egdr", typeof(ExternalJaltetroDocReportAttributes));
        }

        /// <summary>
        /// Columns from the joined Matter, InfoBureau and Actor tables come back NULL for documents
        /// without a match, because BuildVirtualTableQuery joins them with LEFT JOIN.
        /// </summary>
        public override QueryBuilder BuildLoadQuery(ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            var queryBuilder = this.Storage.CreateQueryBuilder();

            queryBuilder += "SELECT ";
            // Document fields are read from the document table but aliased to the report attribute
            // names, so the result columns follow ExternalJaltetroDocReportAttributes rather than
            // the index attributes.
            queryBuilder += Column(IndexedJaltetroEntity.ExternalJaltetroDoc, StandardAttributes.Id, true) + As(StandardAttributes.Id) + ", ";
            queryBuilder += Column(IndexedJaltetroEntity.ExternalJaltetroDoc, IndexedExternalJaltetroDocAttributes.EntrySource, true) + As(ExternalJaltetroDocReportAttributes.EntrySource) + ", ";
            queryBuilder += Column(IndexedJaltetroEntity.ExternalJaltetroDoc, IndexedExternalJaltetroDocAttributes.ExternalId, true) + As(ExternalJaltetroDocReportAttributes.ExternalId) + ", ";
            queryBuilder += Column(IndexedJaltetroEntity.ExternalJaltetroDoc, IndexedExternalJaltetroDocAttributes.Filename, true) + As(ExternalJaltetroDocReportAttributes.Filename) + ", ";
            queryBuilder += Column(IndexedJaltetroEntity.ExternalJaltetroDoc, IndexedExternalJaltetroDocAttributes.FolderId, true) + As(ExternalJaltetroDocReportAttributes.FolderId) + ", ";
            queryBuilder += Column(IndexedJaltetroEntity.ExternalJaltetroDoc, IndexedExternalJaltetroDocAttributes.JaltetroDocId, true) + As(ExternalJaltetroDocReportAttributes.JaltetroDocId) + ", ";
            queryBuilder += Column(IndexedJaltetroEntity.ExternalJaltetroDoc, IndexedExternalJaltetroDocAttributes.MatterId, true) + As(ExternalJaltetroDocReportAttributes.MatterId) + ", ";
            queryBuilder += Column(IndexedJaltetroEntity.ExternalJaltetroDoc, IndexedExternalJaltetroDocAttributes.OfficeId, true) + As(ExternalJaltetroDocReportAttributes.OfficeId) + ", ";
            queryBuilder += Column(IndexedJaltetroEntity.ExternalJaltetroDoc, IndexedExternalJaltetroDocAttributes.UserActorId, true) + As(ExternalJaltetroDocReportAttributes.UserActorId) + ", ";
            queryBuilder += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Number, true) + As(ExternalJaltetroDocReportAttributes.MatterNumber) + ", ";
            // The office name shown in the report is the InfoBureau Identifiant column.
            queryBuilder += Column(BusinessEntity.InfoBureau, InfoBureauAttributes.Identifiant, true) + As(ExternalJaltetroDocReportAttributes.OfficeName) + ", ";
            // This separator is needed because the folder path subquery follows as the last
            // select-list item, and it adds no comma after itself, so FROM can come straight after
            // it.
            queryBuilder += Column(IndexedDataEntity.Actor, IndexedActorAttributes.Name, true) + As(ExternalJaltetroDocReportAttributes.UserActorName) + ", ";
            this.BuildRecursiveFolderPath(queryBuilder, ExternalJaltetroDocReportAttributes.FolderName);
            queryBuilder += " FROM ";
            queryBuilder += this.BuildVirtualTableQuery();

            // A null or empty criteria writes no WHERE clause, so every joined document row is
            // returned.
            if (criteria != null && criteria.IsEmpty == false)
            {
                queryBuilder += " WHERE ";
                // Passing this collector lets the criteria render its column references through
                // the same mappings used for the select list.
                queryBuilder += criteria.ToString(this);
            }

            // Sorting is appended before offset and limit, matching SQL's order of ORDER BY before
            // LIMIT and OFFSET.
            this.AppendSortExpression(queryBuilder, null, sortDescriptor);

            this.AppendOffsetLimit(queryBuilder, offset, limit, false);

            return queryBuilder;
        }

        /// <summary>
        /// Uses the same FROM and WHERE as BuildLoadQuery but no sort or paging, so the count is
        /// the total the load query pages through for the same criteria.
        /// </summary>
        public override QueryBuilder BuildCountQuery(ICriteria criteria)
        {
            var queryBuilder = this.Storage.CreateQueryBuilder();

            queryBuilder += "SELECT COUNT(*) ";
            queryBuilder += " FROM ";
            queryBuilder += this.BuildVirtualTableQuery();

            if (criteria != null && criteria.IsEmpty == false)
            {
                queryBuilder += " WHERE ";
                queryBuilder += criteria.ToString(this);
            }

            return queryBuilder;
        }

        /// <summary>
        /// LEFT JOINs keep a document even when its matter, office, user actor or folder is
        /// missing; for example, a document with no matter still appears, with a NULL matter
        /// number.
        /// </summary>
        public override string BuildVirtualTableQuery()
        {
            var queryBuilder = this.Storage.CreateQueryBuilder()
                + this.TableName(IndexedJaltetroEntity.ExternalJaltetroDoc)
                + " LEFT JOIN " + this.TableName(IndexedDataEntity.Matter) + " ON " + (this.Column(IndexedJaltetroEntity.ExternalJaltetroDoc, IndexedExternalJaltetroDocAttributes.MatterId, true) + " = " + this.Column(IndexedDataEntity.Matter, StandardAttributes.Id, true))
                + " LEFT JOIN " + this.TableName(BusinessEntity.InfoBureau) + (" ON " + this.Column(IndexedJaltetroEntity.ExternalJaltetroDoc, IndexedExternalJaltetroDocAttributes.OfficeId, true) + " = " + this.Column(BusinessEntity.InfoBureau, StandardAttributes.Id, true))
                + " LEFT JOIN " + this.TableName(IndexedDataEntity.Actor) + (" ON " + this.Column(IndexedJaltetroEntity.ExternalJaltetroDoc, IndexedExternalJaltetroDocAttributes.UserActorId, true) + " = " + this.Column(IndexedDataEntity.Actor, StandardAttributes.Id, true))
                + " LEFT JOIN " + this.TableName(JaltetroEntity.JaltetroFolder) + (" ON " + this.Column(IndexedJaltetroEntity.ExternalJaltetroDoc, IndexedExternalJaltetroDocAttributes.FolderId, true) + " = " + this.Column(JaltetroEntity.JaltetroFolder, StandardAttributes.Id, true));
            // Trailing semicolons are trimmed because this text is embedded after FROM and
            // followed by WHERE, sort and paging clauses.
            return queryBuilder.CommandText.TrimEnd(';');
        }

        /// <summary>
        /// Emits only the requested columns, in the order the caller enumerates them, with the same
        /// aliases as BuildLoadQuery. The FROM clause is always the full joined virtual table,
        /// whatever attributes are chosen.
        /// </summary>
        public override QueryBuilder BuildAttributeQuery(IEnumerable<Enum> attributes, ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            var queryBuilder = this.Storage.CreateQueryBuilder();
            queryBuilder += "SELECT ";

            // This flag is true only before the first column, so a comma is written before every
            // column after the first; for Id then MatterNumber the list is the id column, a comma,
            // then the matter number column.
            var useColumnSeparator = true;

            foreach (var attribute in attributes)
            {
                if (useColumnSeparator == false)
                {
                    queryBuilder += ",";
                }
                else
                {
                    useColumnSeparator = false;
                }

                // Id comes from the document table's own id column, the same source BuildLoadQuery
                // uses.
                if (attribute.Equals(StandardAttributes.Id))
                {
                    queryBuilder += Column(IndexedJaltetroEntity.ExternalJaltetroDoc, StandardAttributes.Id, true) + As(StandardAttributes.Id);
                }
                else if (attribute.Equals(ExternalJaltetroDocReportAttributes.EntrySource))
                {
                    queryBuilder += Column(IndexedJaltetroEntity.ExternalJaltetroDoc, IndexedExternalJaltetroDocAttributes.EntrySource, true) + As(ExternalJaltetroDocReportAttributes.EntrySource);
                }
                else if (attribute.Equals(ExternalJaltetroDocReportAttributes.ExternalId))
                {
                    queryBuilder += Column(IndexedJaltetroEntity.ExternalJaltetroDoc, IndexedExternalJaltetroDocAttributes.ExternalId, true) + As(ExternalJaltetroDocReportAttributes.ExternalId);
                }
                else if (attribute.Equals(ExternalJaltetroDocReportAttributes.Filename))
                {
                    queryBuilder += Column(IndexedJaltetroEntity.ExternalJaltetroDoc, IndexedExternalJaltetroDocAttributes.Filename, true) + As(ExternalJaltetroDocReportAttributes.Filename);
                }
                else if (attribute.Equals(ExternalJaltetroDocReportAttributes.FolderId))
                {
                    queryBuilder += Column(IndexedJaltetroEntity.ExternalJaltetroDoc, IndexedExternalJaltetroDocAttributes.FolderId, true) + As(ExternalJaltetroDocReportAttributes.FolderId);
                }
                else if (attribute.Equals(ExternalJaltetroDocReportAttributes.JaltetroDocId))
                {
                    queryBuilder += Column(IndexedJaltetroEntity.ExternalJaltetroDoc, IndexedExternalJaltetroDocAttributes.JaltetroDocId, true) + As(ExternalJaltetroDocReportAttributes.JaltetroDocId);
                }
                else if (attribute.Equals(ExternalJaltetroDocReportAttributes.MatterId))
                {
                    queryBuilder += Column(IndexedJaltetroEntity.ExternalJaltetroDoc, IndexedExternalJaltetroDocAttributes.MatterId, true) + As(ExternalJaltetroDocReportAttributes.MatterId);
                }
                else if (attribute.Equals(ExternalJaltetroDocReportAttributes.OfficeId))
                {
                    queryBuilder += Column(IndexedJaltetroEntity.ExternalJaltetroDoc, IndexedExternalJaltetroDocAttributes.OfficeId, true) + As(ExternalJaltetroDocReportAttributes.OfficeId);
                }
                else if (attribute.Equals(ExternalJaltetroDocReportAttributes.UserActorId))
                {
                    queryBuilder += Column(IndexedJaltetroEntity.ExternalJaltetroDoc, IndexedExternalJaltetroDocAttributes.UserActorId, true) + As(ExternalJaltetroDocReportAttributes.UserActorId);
                }
                else if (attribute.Equals(ExternalJaltetroDocReportAttributes.MatterNumber))
                {
                    queryBuilder += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Number, true) + As(ExternalJaltetroDocReportAttributes.MatterNumber);
                }
                else if (attribute.Equals(ExternalJaltetroDocReportAttributes.OfficeName))
                {
                    queryBuilder += Column(BusinessEntity.InfoBureau, InfoBureauAttributes.Identifiant, true) + As(ExternalJaltetroDocReportAttributes.OfficeName);
                }
                else if (attribute.Equals(ExternalJaltetroDocReportAttributes.UserActorName))
                {
                    queryBuilder += Column(IndexedDataEntity.Actor, IndexedActorAttributes.Name, true) + As(ExternalJaltetroDocReportAttributes.UserActorName);
                }
                else if (attribute.Equals(ExternalJaltetroDocReportAttributes.FolderName))
                {
                    // FolderName is the one attribute that is not a plain column reference; it
                    // inserts the whole recursive subquery together with its alias.
                    this.BuildRecursiveFolderPath(queryBuilder, ExternalJaltetroDocReportAttributes.FolderName);
                }
            }

            queryBuilder += " FROM ";
            queryBuilder += this.BuildVirtualTableQuery();

            if (criteria != null && criteria.IsEmpty == false)
            {
                queryBuilder += " WHERE ";
                queryBuilder += criteria.ToString(this);
            }

            // Same sort and paging steps as BuildLoadQuery, after the filter.
            this.AppendSortExpression(queryBuilder, null, sortDescriptor);
            this.AppendOffsetLimit(queryBuilder, offset, limit, false);

            return queryBuilder;
        }

        /// <summary>
        /// This is a correlated scalar subquery, so it is valid only inside a query whose FROM
        /// includes ExternalJaltetroDoc. It starts at the document's folder and walks up through the
        /// parents, prepending each parent's name. For example, root A, child B and document folder
        /// C give the rows C, B/C and A/B/C; the row whose parent is NULL returns "A/B/C". A
        /// document with no folder yields no rows, so the path is NULL.
        /// </summary>
        private void BuildRecursiveFolderPath(QueryBuilder queryBuilder, Enum asAttribute)
        {
            // WITH recursive folder_tree AS (
            queryBuilder += "(WITH recursive folder_tree AS (";

            // SELECT jaltetro_folder.id AS child, jaltetro_folder.parent_id AS parent, jaltetro_folder.name, jaltetro_folder.name AS fullpath
            queryBuilder += "SELECT " + Column(JaltetroEntity.JaltetroFolder, StandardAttributes.Id, true) + " AS child,";
            // The parent column drives the recursion: each step joins on it, and the final select
            // keeps only the row where it is NULL, which is the top of the chain.
            queryBuilder += Column(JaltetroEntity.JaltetroFolder, HierarchicalAttributes.ParentId, true) + " AS parent,";
            queryBuilder += Column(JaltetroEntity.JaltetroFolder, JaltetroFolderAttributes.Name, true) + ",";
            // In the anchor row the full path is just the document folder's own name.
            queryBuilder += Column(JaltetroEntity.JaltetroFolder, JaltetroFolderAttributes.Name, true) + " AS fullpath";

            // FROM jaltetro_folder
            queryBuilder += "FROM " + TableName(JaltetroEntity.JaltetroFolder);

            // WHERE jaltetro_folder.id = ext_jaltetro_doc.folder_id
            queryBuilder += "WHERE " + Column(JaltetroEntity.JaltetroFolder, StandardAttributes.Id, true) + " = " + Column(IndexedJaltetroEntity.ExternalJaltetroDoc, IndexedExternalJaltetroDocAttributes.FolderId, true);

            // UNION
            queryBuilder += "UNION";

            // SELECT jaltetro_folder.id AS child, jaltetro_folder.parent_id AS parent, t.name, jaltetro_folder.name || '/' || t.fullpath AS fullpath
            queryBuilder += "SELECT " + Column(JaltetroEntity.JaltetroFolder, StandardAttributes.Id, true) + " AS child,";
            queryBuilder += Column(JaltetroEntity.JaltetroFolder, HierarchicalAttributes.ParentId, true) + " AS parent,";
            // The name column is copied unchanged from the previous row, so every row keeps the
            // document folder's name and only fullpath grows.
            queryBuilder += Column("t", JaltetroEntity.JaltetroFolder, JaltetroFolderAttributes.Name) + ",";
            // Prepends the parent's name to the path built so far; for example, parent A and
            // t.fullpath B/C give A/B/C.
            queryBuilder += Column(JaltetroEntity.JaltetroFolder, JaltetroFolderAttributes.Name, true) + " || '/' || t.fullpath AS fullpath";

            // FROM folder_tree AS t
            queryBuilder += "FROM folder_tree AS t";

            // INNER JOIN jaltetro_folder
            queryBuilder += "INNER JOIN " + TableName(JaltetroEntity.JaltetroFolder);

            // ON t.parent = jaltetro_folder.id
            queryBuilder += "ON t.parent = " + Column(JaltetroEntity.JaltetroFolder, StandardAttributes.Id, true) + ")";

            // SELECT fullpath FROM folder_tree WHERE parent IS NULL)
            queryBuilder += "SELECT fullpath FROM folder_tree WHERE parent IS NULL)";

            // With a null attribute the subquery gets no alias; both callers in this class pass
            // FolderName.
            if (asAttribute != null)
            {
                queryBuilder += this.As(asAttribute);
            }
        }
    }
}
