/*
 * Builds the SQL text for a report of documents joined to their matter, client, InfoBureau entry
 * and file extension, taking the FROM clause from BuildVirtualTableQuery, which must expose every
 * table alias the column expressions name. The load, count and attribute queries share one shape:
 * a column list, that FROM clause, an optional WHERE rendered from the criteria, then sort and
 * paging for the two queries that return rows. Column lists come either from
 * BuildDefaultSelectQuery or, one requested attribute at a time, from GetDefaultAttributeQuery.
 * Both reuse the same correlated subqueries for the folder path and the live version count.
 * AppendChatRestrictedActorIds puts a chat-participant condition in front of later WHERE
 * conditions, driven by the access properties.
 */
using System.Collections.Generic;

using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;

namespace OBVATO.Core.DataAccess
{
    internal abstract class DAJaltetroDocBaseReport : DataAccessCollector
    {
        /// <summary>
        /// Table alias for the file extension table in the extension name and icon columns; the
        /// FROM clause must join that table under this same alias or those columns do not resolve.
        /// </summary>
        public const string c_ExtensionFileAlias = "file_extension";
        public const string c_ConflictStatusActorAlias = "conflict_status_actor";

        /// <summary>
        /// The base collector and the mappings are both set up with the alias "gdr" and
        /// JaltetroDocReportAttributes. Changing one without the other would break column resolution.
        /// </summary>
        public DAJaltetroDocBaseReport(OBVATO.Core.Storage.DbStorage storage) : base(storage, "gdr", typeof(JaltetroDocReportAttributes))		{
            ConstructMappings("gdr", typeof(JaltetroDocReportAttributes));
        }

        /// <summary>
        /// Read only by AppendChatRestrictedActorIds, which adds its filter only when this array is
        /// non-null and HasClavardageAccess is true, so set both before building the query.
        /// </summary>
        public int[] ChatRestrictedActorIds { get; set; }
        public bool HasClavardageAccess { get; set; }        
        public bool HasActivityAccess { get; set; }
        public bool HasMatterAccess { get; set; }
        public bool HasSubLedgerTransactionAccess { get; set; }
        public bool HasMatterConflictAccess { get; set; }
        public int CurrentUserLoginId { get; set; }

        /// <summary>
        /// Clauses are appended in SQL order: column list, FROM, optional WHERE, sort, then offset
        /// and limit, so paging applies to rows that are already sorted.
        /// </summary>
        public override QueryBuilder BuildLoadQuery(ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            var query = Storage.CreateQueryBuilder();
            query += "SELECT ";
            this.BuildDefaultSelectQuery(query);
            query += " FROM ";
            query += this.BuildVirtualTableQuery();

            // A null or empty criteria adds no WHERE and every row of the virtual table is
            // returned; otherwise the criteria renders itself with this collector passed in, so
            // its attributes resolve through the same column setup as the select list.
            if (criteria != null && !criteria.IsEmpty)
            {
                query += " WHERE ";
                query += criteria.ToString(this);
            }
            this.AppendSortExpression(query, null, sortDescriptor);
            this.AppendOffsetLimit(query, offset, limit);
            return query;
        }

        /// <summary>
        /// Uses the same FROM and WHERE as the load query but no sort or paging, so it counts every
        /// matching row: with 45 matches, a load with offset 20 and limit 20 returns 20 rows while
        /// this count still returns 45.
        /// </summary>
        public override QueryBuilder BuildCountQuery(ICriteria criteria)
        {
            var query = Storage.CreateQueryBuilder();
            query += "SELECT COUNT(*) ";
            query += " FROM ";
            query += this.BuildVirtualTableQuery();
            if (criteria != null && !criteria.IsEmpty)
            {
                query += " WHERE ";
                query += criteria.ToString(this);
            }
            return query;
        }

        /// <summary>
        /// Selects only the requested attributes, each rendered by GetDefaultAttributeQuery, and
        /// otherwise follows the same FROM, WHERE, sort and paging steps as BuildLoadQuery.
        /// </summary>
        public override QueryBuilder BuildAttributeQuery(IEnumerable<System.Enum> attributes, ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)		
        {
            var query = Storage.CreateQueryBuilder();
            query += "SELECT ";
            var firstAttribute = true;
            // The firstAttribute flag writes a comma before every attribute except the first, so
            // [MatterId, FileName] becomes "SELECT <matter id> AS .., <doc name> AS ..". An empty
            // sequence writes nothing between SELECT and FROM, so callers pass at least one
            // attribute.
            foreach (var attribute in attributes)
            {
                if (!firstAttribute)
                {
                    query += ",";
                }
                else
                {
                    firstAttribute = false;
                }
                this.GetDefaultAttributeQuery(attribute, query);
            }
            query += " FROM ";
            query += this.BuildVirtualTableQuery();

            if (criteria != null && !criteria.IsEmpty)
            {
                query += " WHERE ";
                query += criteria.ToString(this);
            }
            this.AppendSortExpression(query, null, sortDescriptor);
            this.AppendOffsetLimit(query, offset, limit);
            return query;
        }

        /// <summary>
        /// Maps one attribute to its column expression and output alias, matching the expressions
        /// BuildDefaultSelectQuery uses. Boxed enum Equals checks both enum type and value, so a
        /// StandardAttributes or MatterAttributes value never matches a JaltetroDocReportAttributes
        /// branch even when the underlying numbers are equal.
        /// </summary>
        protected void GetDefaultAttributeQuery(System.Enum attribute, QueryBuilder queryBuilder)
        {
            if (attribute.Equals(JaltetroDocReportAttributes.MatterId))
            {
                queryBuilder += Column(IndexedDataEntity.Matter, StandardAttributes.Id) + As(JaltetroDocReportAttributes.MatterId);
            }
            else if (attribute.Equals(JaltetroDocReportAttributes.MatterClassId))
            {
                queryBuilder += Column(MatterEntity.Matter, MatterAttributes.Type) + As(JaltetroDocReportAttributes.MatterClassId);
            }
            else if (attribute.Equals(JaltetroDocReportAttributes.MatterNumber))
            {
                queryBuilder += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Number) + As(JaltetroDocReportAttributes.MatterNumber);
            }
            else if (attribute.Equals(JaltetroDocReportAttributes.InfoBureauId))
            {
                queryBuilder += Column(BusinessEntity.InfoBureau, StandardAttributes.Id) + As(JaltetroDocReportAttributes.InfoBureauId);
            }
            else if (attribute.Equals(JaltetroDocReportAttributes.InfoBureauName))
            {
                queryBuilder += Column(BusinessEntity.InfoBureau, InfoBureauAttributes.Identifiant) + As(JaltetroDocReportAttributes.InfoBureauName);
            }
            else if (attribute.Equals(JaltetroDocReportAttributes.FolderName))
            {
                // Folder name and version count are correlated subqueries rather than plain
                // columns; the helpers add the alias themselves, so nothing is appended after them
                // here.
                this.BuildRecursiveFolderPath(queryBuilder, JaltetroDocReportAttributes.FolderName);
            }
            else if(attribute.Equals(JaltetroDocReportAttributes.VersionCount))
            {
                this.BuildVersionCount(queryBuilder, JaltetroDocReportAttributes.VersionCount);
            }
            else if (attribute.Equals(StandardAttributes.Id))
            {
                queryBuilder += Column(IndexedJaltetroEntity.Doc, StandardAttributes.Id) + As(StandardAttributes.Id);
            }
            else if (attribute.Equals(JaltetroDocReportAttributes.VirtualType))
            {
            queryBuilder += Column(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.VirtualType) + As(JaltetroDocReportAttributes.VirtualType);
            }
            else if (attribute.Equals(JaltetroDocReportAttributes.FileName))
            {
                queryBuilder += Column(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.Name) + As(JaltetroDocReportAttributes.FileName);
            }
            else if (attribute.Equals(JaltetroDocReportAttributes.FileSize))
            {
                queryBuilder += Column(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.Size) + As(JaltetroDocReportAttributes.FileSize);
            }
            else if (attribute.Equals(JaltetroDocReportAttributes.FileDate))
            {
                queryBuilder += Column(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.FileDate) + As(JaltetroDocReportAttributes.FileDate);
            }
            else if (attribute.Equals(JaltetroDocReportAttributes.DateRef))
            {
                queryBuilder += Column(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.UserDefinedDate) + As(JaltetroDocReportAttributes.DateRef);
            }
            else if (attribute.Equals(JaltetroDocReportAttributes.FolderId))
            {
                queryBuilder += Column(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.FolderId) + As(JaltetroDocReportAttributes.FolderId);
            }
            else if (attribute.Equals(JaltetroDocReportAttributes.ClassificationItems))
            {
                queryBuilder += Column(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.ClassificationItemIds) + As(JaltetroDocReportAttributes.ClassificationItems);
            }
            else if (attribute.Equals(JaltetroDocReportAttributes.ClassificationDefs))
            {
                queryBuilder += Column(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.ClassificationDefIds) + As(JaltetroDocReportAttributes.ClassificationDefs);
            }
            else if (attribute.Equals(JaltetroDocReportAttributes.ObjectClassId))
            {
                queryBuilder += Column(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.ObjectClassId) + As(JaltetroDocReportAttributes.ObjectClassId);
            }
            else if (attribute.Equals(JaltetroDocReportAttributes.ClientName))
            {
                // The client name is read through the "client_actor" alias, which the FROM clause
                // must define; this branch and the extension branches below write AS with
                // Column(attribute) instead of As(attribute).
                queryBuilder += Column("client_actor",IndexedDataEntity.Actor, IndexedActorAttributes.Name) + " AS " + Column(JaltetroDocReportAttributes.ClientName);
            }
            else if (attribute.Equals(JaltetroDocReportAttributes.ExtensionName))
            {
                queryBuilder += Column(c_ExtensionFileAlias, JaltetroEntity.FileExtension, JaltetroDocFileExtensionAttributes.Name) + " AS " + Column(JaltetroDocReportAttributes.ExtensionName);
            }
            else if (attribute.Equals(JaltetroDocReportAttributes.ExtensionIcon))
            {
                queryBuilder += Column(c_ExtensionFileAlias, JaltetroEntity.FileExtension, JaltetroDocFileExtensionAttributes.File) + " AS " + Column(JaltetroDocReportAttributes.ExtensionIcon);
            }
            else if (attribute.Equals(JaltetroDocReportAttributes.ExtensionDefaultIcon))
            {
                queryBuilder += Column(c_ExtensionFileAlias, JaltetroEntity.FileExtension, JaltetroDocFileExtensionAttributes.DefaultFile) + " AS " + Column(JaltetroDocReportAttributes.ExtensionDefaultIcon);
            }
            else if (attribute.Equals(JaltetroDocReportAttributes.IsLocked))
            {
                queryBuilder += Column(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.IsCheckedout) + As(JaltetroDocReportAttributes.IsLocked);
            }
            else if (attribute.Equals(JaltetroDocReportAttributes.LockActorId))
            {
                queryBuilder += Column(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.CheckoutUserId) + As(JaltetroDocReportAttributes.LockActorId);
            }
            else
            {
                // Any attribute without its own branch, such as ReadOn or ClientActorId, lands
                // here and is written as a column of the matter entity, with no output alias.
                queryBuilder += Column(IndexedDataEntity.Matter, attribute);
            }
        }

        /// <summary>
        /// Writes the full column list for BuildLoadQuery. Every entry carries its own trailing ",
        /// " and the version count comes last with none, so the list stays well formed; a new
        /// column added after the version count needs a comma in front of it.
        /// </summary>
        protected void BuildDefaultSelectQuery(QueryBuilder queryBuilder)
        {
            queryBuilder += Column(IndexedDataEntity.Matter, StandardAttributes.Id) + As(JaltetroDocReportAttributes.MatterId) + ", ";
            queryBuilder += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Number) + As(JaltetroDocReportAttributes.MatterNumber) + ", ";
            queryBuilder += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Description) + As(JaltetroDocReportAttributes.MatterDescription) + ", ";
            queryBuilder += Column(MatterEntity.Matter, MatterAttributes.Type) + As(JaltetroDocReportAttributes.MatterClassId) + ", ";
            queryBuilder += Column("client_actor", IndexedDataEntity.Actor, IndexedActorAttributes.Name) + " AS " + Column(JaltetroDocReportAttributes.ClientName) + ", ";
            queryBuilder += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ClientActorId) + " AS " + Column(JaltetroDocReportAttributes.ClientActorId) + ", ";
            queryBuilder += Column(BusinessEntity.InfoBureau, StandardAttributes.Id) + As(JaltetroDocReportAttributes.InfoBureauId) + ", ";
            queryBuilder += Column(BusinessEntity.InfoBureau, InfoBureauAttributes.Identifiant) + As(JaltetroDocReportAttributes.InfoBureauName) + ", ";
            queryBuilder += Column(c_ExtensionFileAlias, JaltetroEntity.FileExtension, JaltetroDocFileExtensionAttributes.Name) + " AS " + Column(JaltetroDocReportAttributes.ExtensionName) + ", ";
            queryBuilder += Column(c_ExtensionFileAlias, JaltetroEntity.FileExtension, JaltetroDocFileExtensionAttributes.File) + " AS " + Column(JaltetroDocReportAttributes.ExtensionIcon) + ", ";
            queryBuilder += Column(c_ExtensionFileAlias, JaltetroEntity.FileExtension, JaltetroDocFileExtensionAttributes.DefaultFile) + " AS " + Column(JaltetroDocReportAttributes.ExtensionDefaultIcon) + ", ";            
            // BuildRecursiveFolderPath appends no separator, so the comma after the folder path is
            // added separately on the next line.
            this.BuildRecursiveFolderPath(queryBuilder, JaltetroDocReportAttributes.FolderName);
            queryBuilder += ", ";
            queryBuilder += Column(IndexedJaltetroEntity.Doc, StandardAttributes.Id) + As(StandardAttributes.Id) + ", ";
            queryBuilder += Column(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.VirtualType) + As(JaltetroDocReportAttributes.VirtualType) +", ";
            queryBuilder += Column(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.Name) + As(JaltetroDocReportAttributes.FileName) + ", ";
            queryBuilder += Column(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.Size) + As(JaltetroDocReportAttributes.FileSize) + ", ";
            queryBuilder += Column(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.FileDate) + As(JaltetroDocReportAttributes.FileDate) + ", ";
            queryBuilder += Column(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.UserDefinedDate) + As(JaltetroDocReportAttributes.DateRef) + ", ";
            queryBuilder += Column(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.FolderId) + As(JaltetroDocReportAttributes.FolderId) + ", ";
            queryBuilder += Column(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.ClassificationItemIds) + As(JaltetroDocReportAttributes.ClassificationItems) + ", ";
            queryBuilder += Column(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.ClassificationDefIds) + As(JaltetroDocReportAttributes.ClassificationDefs) + ", ";
            queryBuilder += Column(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.ObjectClassId) + As(JaltetroDocReportAttributes.ObjectClassId) + ", ";
            queryBuilder += Column(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.IsCheckedout) + As(JaltetroDocReportAttributes.IsLocked) + ", ";
            queryBuilder += Column(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.CheckoutUserId) + As(JaltetroDocReportAttributes.LockActorId) + ", ";
            // Read-state column from the document-user table, which the FROM clause must join for
            // this select to resolve.
            queryBuilder += Column(JaltetroEntity.JaltetroDocUser, JaltetroDocUserAttributes.ReadOn) + As(JaltetroDocReportAttributes.ReadOn)+ ", ";
            this.BuildVersionCount(queryBuilder, JaltetroDocReportAttributes.VersionCount);            
        }

        /// <summary>
        /// Correlated subquery that counts the version rows of the current document row whose
        /// Deleted flag is false. For example, three versions with one marked deleted give 2.
        /// </summary>
        protected void BuildVersionCount(QueryBuilder queryBuilder, System.Enum asAttribute)
        {
            queryBuilder += "(SELECT COUNT(*) FROM " + this.TableName(JaltetroEntity.JaltetroDocVersion);
            queryBuilder += " WHERE " + Column(JaltetroEntity.JaltetroDocVersion, JaltetroDocVersionAttributes.JaltetroDocId) + " = " + Column(IndexedJaltetroEntity.Doc, StandardAttributes.Id) + " AND " + Column(JaltetroEntity.JaltetroDocVersion, TrackingAttributes.Deleted) + " = false )";
			// With a null asAttribute no alias is written, so the bare subquery can be used inside
			// expressions such as conditions or sort terms.
			if (asAttribute != null)
			{
				queryBuilder += As(asAttribute);
			}            
        }

        /// <summary>
        /// Correlated EXISTS that yields a boolean telling whether the current document row has at
        /// least one version row; the alias is optional, as in BuildVersionCount.
        /// </summary>
        public void BuildHasVersionQuery(QueryBuilder queryBuilder, System.Enum asAttribute)
        {
            queryBuilder += "(EXISTS (SELECT 1";
            queryBuilder += "FROM " + this.TableName(JaltetroEntity.JaltetroDocVersion);
            queryBuilder += "WHERE " + Column(JaltetroEntity.JaltetroDocVersion, JaltetroDocVersionAttributes.JaltetroDocId);
            queryBuilder += " = " + Column(IndexedJaltetroEntity.Doc, StandardAttributes.Id);
            queryBuilder += "))";

            if (asAttribute != null)
            {
                queryBuilder += " AS " + Column(asAttribute);
            }
        }

        /// <summary>
        /// Produces the document's folder path from the root down to its own folder, joined with
        /// '/', as a scalar subquery that is correlated to the current document row.
        /// </summary>
        protected void BuildRecursiveFolderPath(QueryBuilder queryBuilder, System.Enum asAttribute)
        {
            // The recursive CTE starts at the document's folder and walks up the tree one parent
            // at a time, carrying the path text built so far in fullpath.
            queryBuilder += "(WITH recursive folder_tree AS (";            
			// Anchor row: the document's own folder, with fullpath set to its name alone. If the
			// document has no folder id, no row matches and the whole subquery yields NULL.
			queryBuilder += "SELECT " + this.Column(JaltetroEntity.JaltetroFolder, StandardAttributes.Id) + " AS child,";
			queryBuilder += this.Column(JaltetroEntity.JaltetroFolder, HierarchicalAttributes.ParentId) + " AS parent,";
			queryBuilder += this.Column(JaltetroEntity.JaltetroFolder, JaltetroFolderAttributes.Name) + ",";
			queryBuilder += this.Column(JaltetroEntity.JaltetroFolder, JaltetroFolderAttributes.Name) + " AS fullpath";
			queryBuilder += "FROM " + this.TableName(JaltetroEntity.JaltetroFolder);
			queryBuilder += "WHERE " + this.Column(JaltetroEntity.JaltetroFolder, StandardAttributes.Id) + " = " + this.Column(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.FolderId);
			// UNION drops duplicate rows between steps, so a row that repeats an earlier one adds
			// nothing further to the recursion.
			queryBuilder += "UNION";
			// Recursive step: joins each found row to its parent folder and puts the parent's name
			// in front of the path built so far.
			queryBuilder += "SELECT " + this.Column(JaltetroEntity.JaltetroFolder, StandardAttributes.Id) + " AS child,";
			queryBuilder += this.Column(JaltetroEntity.JaltetroFolder, HierarchicalAttributes.ParentId) + " AS parent,";
			queryBuilder += this.Column("t", JaltetroEntity.JaltetroFolder, JaltetroFolderAttributes.Name) + ",";
			// Worked example: Root (parent NULL) > Cases > Letters, with the document in Letters,
			// gives "Letters", then "Cases/Letters", then "Root/Cases/Letters".
			queryBuilder += this.Column(JaltetroEntity.JaltetroFolder, JaltetroFolderAttributes.Name) + " || '/' || t.fullpath AS fullpath";
			queryBuilder += "FROM folder_tree AS t";
			queryBuilder += "INNER JOIN " + this.TableName(JaltetroEntity.JaltetroFolder);
			queryBuilder += "ON t.parent = " + this.Column(JaltetroEntity.JaltetroFolder, StandardAttributes.Id) + ")";
			// Only the row whose parent is NULL, the root, holds the complete path, so it is the
			// one returned; a chain that never reaches a NULL parent returns no row and yields
			// NULL.
			queryBuilder += "SELECT fullpath FROM folder_tree WHERE parent IS NULL)";
			if (asAttribute != null)			{				
                queryBuilder += As(asAttribute);			
            }        	
        }

        /// <summary>
        /// Adds a condition that keeps rows with no chat, or whose chat participant list shares at
        /// least one id with ChatRestrictedActorIds. It does this only when that array is set and
        /// HasClavardageAccess is true; otherwise nothing is written.
        /// </summary>
        protected void AppendChatRestrictedActorIds(QueryBuilder queryBuilder)
        {
            if (this.ChatRestrictedActorIds != null && this.HasClavardageAccess)
            {
                // The IS NULL test keeps rows that have no chat at all, so the restriction removes
                // only chats the listed actors take no part in.
                queryBuilder += " ( " + Column(IndexedDataEntity.Chat, StandardAttributes.Id) + " IS NULL  OR ";
                // The && operator tests array overlap, as in PostgreSQL. The id array is bound as
                // a parameter through FormatParam, not written into the SQL text.
                queryBuilder += Column(IndexedDataEntity.Chat, IndexedChatAttributes.ParticipantActorIds) + " &&  " + queryBuilder.FormatParam(this.ChatRestrictedActorIds);
                // The fragment ends in " AND ", so the caller must always append another condition
                // after calling this method, whether or not the chat filter was written.
                queryBuilder += " ) AND ";
            }
        }
    }
}
