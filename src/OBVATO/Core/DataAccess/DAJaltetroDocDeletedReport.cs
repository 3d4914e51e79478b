/*
 * Builds the SQL for a report of deleted documents, linking each document to its owning matter,
 * that matter's bureau and a slash-separated folder path. The load, count and attribute queries
 * all share the FROM clause made by BuildVirtualTableQuery. Each of them adds the criteria as a
 * WHERE clause, and the load and attribute queries then add sorting and offset/limit. The two
 * access flags are read at build time and change both the joins and the selected columns, so they
 * must be set before any Build call. The folder path is computed per row by a recursive subquery
 * tied to the outer deleted-document row.
 */
using System;
using System.Collections.Generic;
using OBVATO.Core.Storage;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Classes;

namespace OBVATO.Core.DataAccess
{
	/// <summary>
	/// Report data access for deleted documents; the attribute enum
	/// JaltetroDocDeletedReportAttributes names the report columns used as aliases and in criteria.
	/// </summary>
	internal class DAJaltetroDocDeletedReport : DataAccessCollector
	{
		#region Constructors 
		 
		/// <summary> Constructeur. </summary>
		///
		/// <param name="storage"> Le conteneur des informations de persistance. </param>
		public DAJaltetroDocDeletedReport(DbStorage storage) 
			: base(storage, "gddr", typeof(JaltetroDocDeletedReportAttributes))
		{
			ConstructMappings("gddr", typeof(JaltetroDocDeletedReportAttributes));
		}

		#endregion

		#region Public methods

		/// <summary>
		/// When true, the activity table and activity definition are joined, ActivityId is
		/// selected, and a document attached to an activity is linked to that activity's matter.
		/// Defaults to false.
		/// </summary>
		public bool HasActivityAccess
		{
			get;
			set;
		}

		/// <summary>
		/// When true, chat messages and their chats are joined so a document attached to a chat
		/// message is linked to the chat's matter. It adds joins only, no selected column.
		/// </summary>
		public bool HasClavardageAccess
		{
			get;
			set;
		}

		/// <summary>
		/// Constructs a SQL query for loading all entries. 
		/// </summary>
		/// <param name="criteria"> criteria used for filter the results, predicate is composed on attributes matching the ones defined in the constructor's mapping. </param>
		/// <returns>The QueryBuilder </returns>
		public override QueryBuilder BuildLoadQuery(ICriteria criteria, SortDescriptor sortDescriptor, Int32 offset = 0, Int32 limit = 0)
		{
			QueryBuilder queryBuilder = Storage.CreateQueryBuilder();
			queryBuilder += "SELECT ";
			queryBuilder += Column(IndexedDataEntity.Matter, StandardAttributes.Id) + As(JaltetroDocDeletedReportAttributes.MatterId) + ", ";
			queryBuilder += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Number) + As(JaltetroDocDeletedReportAttributes.MatterNumber) + ", ";
			queryBuilder += Column(MatterEntity.Matter, MatterAttributes.Type) + As(JaltetroDocDeletedReportAttributes.MatterClassId) + ", ";
			queryBuilder += Column(BusinessEntity.InfoBureau, StandardAttributes.Id) + As(JaltetroDocDeletedReportAttributes.InfoBureauId) + ", ";
			queryBuilder += Column(BusinessEntity.InfoBureau, InfoBureauAttributes.Identifiant) + As(JaltetroDocDeletedReportAttributes.InfoBureauName) + ", ";
			// ActivityId is selected only under the same flag that adds the activity join in
			// BuildVirtualTableQuery; otherwise the column would reference a table absent from
			// FROM.
			if (HasActivityAccess)
			{
				queryBuilder += Column(IndexedDataEntity.Activity, StandardAttributes.Id) + As(JaltetroDocDeletedReportAttributes.ActivityId) + ", ";
			}
			// The folder path is an inline subquery that appends no separator of its own, hence
			// the comma added right after it.
			BuildRecursiveFolderPath(queryBuilder, JaltetroDocDeletedReportAttributes.FolderName);
			queryBuilder += ", ";
			// The deleted document's own id is exposed under the standard Id alias, so each report
			// row is identified by the document.
			queryBuilder += Column(IndexedJaltetroEntity.DocDeleted, StandardAttributes.Id) + As(StandardAttributes.Id) + ", ";
			queryBuilder += Column(IndexedJaltetroEntity.DocDeleted, IndexedJaltetroDocDeletedAttributes.Name) + As(JaltetroDocDeletedReportAttributes.FileName) + ", ";
			queryBuilder += Column(IndexedJaltetroEntity.DocDeleted, IndexedJaltetroDocDeletedAttributes.Size) + As(JaltetroDocDeletedReportAttributes.FileSize) + ", ";
			queryBuilder += Column(IndexedJaltetroEntity.DocDeleted, IndexedJaltetroDocDeletedAttributes.DeletedDate) + As(JaltetroDocDeletedReportAttributes.DeletedDate) + ", ";
			queryBuilder += Column(IndexedJaltetroEntity.DocDeleted, IndexedJaltetroDocDeletedAttributes.FolderId) + As(JaltetroDocDeletedReportAttributes.FolderId) + ", ";
			// The last column carries no trailing comma because FROM follows directly.
			queryBuilder += Column(IndexedJaltetroEntity.DocDeleted, IndexedJaltetroDocDeletedAttributes.DeletedBy) + As(JaltetroDocDeletedReportAttributes.DeletedBy);
			queryBuilder += " FROM ";
			queryBuilder += BuildVirtualTableQuery();
			// A null or empty criteria adds no WHERE clause, so every joined row is returned.
			if (criteria != null && !criteria.IsEmpty)
			{
				queryBuilder += " WHERE ";
				queryBuilder += criteria.ToString(this);
			}
			// Sorting must follow WHERE and precede offset/limit for valid SQL ordering of
			// clauses.
			AppendSortExpression(queryBuilder, null, sortDescriptor);
			AppendOffsetLimit(queryBuilder, offset, limit);
			return queryBuilder;
		}

		/// <summary>
		/// Constructs a SQL query to count all entries. 
		/// </summary>
		/// <param name="criteria"> criteria used for filter the results, predicate is composed on attributes matching the ones defined in the constructor's mapping. </param>
		/// <returns>The QueryBuilder </returns>
		public override QueryBuilder BuildCountQuery(ICriteria criteria)
		{
			QueryBuilder queryBuilder = Storage.CreateQueryBuilder();
			// Counts the rows of the same joined table and filter that the load query pages
			// through, so the count matches the unpaged load result.
			queryBuilder += "SELECT COUNT(*) ";
			queryBuilder += " FROM ";
			queryBuilder += BuildVirtualTableQuery();
			if (criteria != null && !criteria.IsEmpty)
			{
				queryBuilder += " WHERE ";
				queryBuilder += criteria.ToString(this);
			}
			return queryBuilder;
		}

		/// <summary>
		/// Constructs a SQL table query for loading all entries (WITHOUT where). 
		/// </summary>
		/// <returns>The BuildTableQuery </returns>
		public override String BuildVirtualTableQuery()
		{
			QueryBuilder queryBuilder = Storage.CreateQueryBuilder();
			// The deleted-document table is the base table; every other table is LEFT JOINed, so a
			// document with no matching owner still produces a row with NULL owner columns.
			queryBuilder += TableName(IndexedJaltetroEntity.DocDeleted);
			if (HasActivityAccess)
			{
				queryBuilder += "LEFT JOIN ";
				queryBuilder += TableName(IndexedDataEntity.Activity);
				queryBuilder += " ON ";
				// ObjectClassId tells which kind of object ObjectId points to; the row joins an
				// activity only when the class id equals Activity's id and the object ids match.
				queryBuilder += Column(IndexedJaltetroEntity.DocDeleted, IndexedJaltetroDocDeletedAttributes.ObjectClassId) + " = ";
				queryBuilder += ClassIds.Get(typeof(Activity)).ToString() + " AND ";
				queryBuilder += Column(IndexedJaltetroEntity.DocDeleted, IndexedJaltetroDocDeletedAttributes.ObjectId) + " = " + Column(IndexedDataEntity.Activity, StandardAttributes.Id);
			}
			if (HasClavardageAccess)
			{
				queryBuilder += " LEFT JOIN ";
				// Chat messages join the same way as activities, then the chat is reached through
				// the message's ChatId to get at its matter.
				queryBuilder += TableName(BusinessEntity.ChatMessage);
				queryBuilder += " ON ";
				queryBuilder += Column(IndexedJaltetroEntity.DocDeleted, IndexedJaltetroDocDeletedAttributes.ObjectClassId) + " = ";
				queryBuilder += ClassIds.Get(typeof(ChatMessage)).ToString() + " AND ";
				queryBuilder += Column(IndexedJaltetroEntity.DocDeleted, IndexedJaltetroDocDeletedAttributes.ObjectId) + " = " + Column(BusinessEntity.ChatMessage, StandardAttributes.Id);
				queryBuilder += "LEFT JOIN ";
				queryBuilder += TableName(IndexedDataEntity.Chat);
				queryBuilder += " ON ";
				queryBuilder += Column(BusinessEntity.ChatMessage, ChatMessageAttributes.ChatId) + " = " + Column(IndexedDataEntity.Chat, StandardAttributes.Id);
			}
			queryBuilder += " LEFT JOIN ";
			queryBuilder += TableName(IndexedDataEntity.Matter);
			queryBuilder += " ON (";
			// A document attached directly to a matter matches when its class id is in the list
			// returned for Matter by GetDerivedClassIds and its ObjectId equals the matter id.
			queryBuilder += " ( " + Column(IndexedJaltetroEntity.DocDeleted, IndexedJaltetroDocDeletedAttributes.ObjectClassId) + " IN " + queryBuilder.FormatParam(ClassIds.GetDerivedClassIds(typeof(Matter), true), true);
			queryBuilder += " AND ";
			queryBuilder += Column(IndexedJaltetroEntity.DocDeleted, IndexedJaltetroDocDeletedAttributes.ObjectId) + " = " + Column(IndexedDataEntity.Matter, StandardAttributes.Id) + ")";
			// This OR branch reads the activity table, so it is guarded by the same flag that
			// joined that table. For example, a document on activity 7 whose MatterId is 3 joins
			// matter 3.
			if (HasActivityAccess)
			{
				queryBuilder += " OR ";
				queryBuilder += Column(IndexedDataEntity.Activity, IndexedActivityAttributes.MatterId) + " = " + Column(IndexedDataEntity.Matter, StandardAttributes.Id);
			}
			if (HasClavardageAccess)
			{
				// Same as the activity branch, using the MatterId of the chat joined above.
				queryBuilder += " OR ";
				queryBuilder += Column(IndexedDataEntity.Chat, IndexedChatAttributes.MatterId) + " = " + Column(IndexedDataEntity.Matter, StandardAttributes.Id);
			}
			// Closes the parenthesis opened after ON, keeping all OR branches inside the single
			// matter join condition.
			queryBuilder += ")";
			queryBuilder += " LEFT JOIN ";
			queryBuilder += TableName(MatterEntity.Matter);
			// The matter entity table is joined by id to supply MatterClassId through its Type
			// column.
			queryBuilder += " ON " + Column(MatterEntity.Matter, StandardAttributes.Id) + " = " + Column(IndexedDataEntity.Matter, StandardAttributes.Id);
			queryBuilder += " LEFT JOIN ";
			queryBuilder += TableName(BusinessEntity.InfoBureau);
			// The bureau is reached through the matter, so it stays NULL when no matter was
			// matched.
			queryBuilder += " ON " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.InfoBureauId) + " = " + Column(BusinessEntity.InfoBureau, StandardAttributes.Id);
			queryBuilder += " LEFT JOIN ";
			queryBuilder += TableName(JaltetroEntity.JaltetroFolder);
			// Joins the document's folder table using its FolderId.
			queryBuilder += " ON " + Column(IndexedJaltetroEntity.DocDeleted, IndexedJaltetroDocDeletedAttributes.FolderId) + " = "+ Column(JaltetroEntity.JaltetroFolder, StandardAttributes.Id);
			if (HasActivityAccess)
			{
				queryBuilder += " LEFT JOIN ";
				// Joined through the activity's DefinitionId, which exists only when the activity
				// table is joined.
				queryBuilder += TableName(EventEntity.ActivityDefinition);
				queryBuilder += " ON ";
				queryBuilder += Column(EventEntity.ActivityDefinition, StandardAttributes.Id) + " = " + Column(IndexedDataEntity.Activity, IndexedActivityAttributes.DefinitionId);
			}
			// All trailing semicolons are stripped so the text can be embedded after FROM inside a
			// larger statement.
			return queryBuilder.CommandText.TrimEnd(new Char[] { ';' });
		}

		/// <summary>
		/// Selects only the requested attributes, in the order given, over the same FROM, WHERE,
		/// sort and paging as the load query.
		/// </summary>
		public override QueryBuilder BuildAttributeQuery(IEnumerable<Enum> attributes, ICriteria criteria, SortDescriptor sortDescriptor, Int32 offset = 0, Int32 limit = 0)
		{
			QueryBuilder queryBuilder = Storage.CreateQueryBuilder();
			queryBuilder += "SELECT ";
			// A comma is written before every attribute except the first.
			Boolean first= true;
			foreach (Enum attribute in attributes)
			{
				if (!first)
				{
					queryBuilder += ",";
				}
				else
				{
					first = false;
				}
				if (attribute.Equals(JaltetroDocDeletedReportAttributes.MatterId))
				{
					queryBuilder += Column(IndexedDataEntity.Matter, StandardAttributes.Id) + As(JaltetroDocDeletedReportAttributes.MatterId);
				}
				else if (attribute.Equals(JaltetroDocDeletedReportAttributes.MatterClassId))
				{
					queryBuilder += Column(MatterEntity.Matter, MatterAttributes.Type) + As(JaltetroDocDeletedReportAttributes.MatterClassId);
				}
				else if (attribute.Equals(JaltetroDocDeletedReportAttributes.MatterNumber))
				{
					queryBuilder += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Number) + As(JaltetroDocDeletedReportAttributes.MatterNumber);
				}
				else if (attribute.Equals(JaltetroDocDeletedReportAttributes.InfoBureauId))
				{
					queryBuilder += Column(BusinessEntity.InfoBureau, StandardAttributes.Id) + As(JaltetroDocDeletedReportAttributes.InfoBureauId);
				}
				else if (attribute.Equals(JaltetroDocDeletedReportAttributes.InfoBureauName))
				{
					queryBuilder += Column(BusinessEntity.InfoBureau, InfoBureauAttributes.Identifiant) + As(JaltetroDocDeletedReportAttributes.InfoBureauName);
				}
				else if (attribute.Equals(JaltetroDocDeletedReportAttributes.FolderName))
				{
					// Same folder path subquery and alias as in the load query.
					BuildRecursiveFolderPath(queryBuilder, JaltetroDocDeletedReportAttributes.FolderName);
				}
				else if (attribute.Equals(StandardAttributes.Id))
				{
					queryBuilder += Column(IndexedJaltetroEntity.DocDeleted, StandardAttributes.Id) + As(StandardAttributes.Id);
				}
				else if (attribute.Equals(JaltetroDocDeletedReportAttributes.FileName))
				{
					queryBuilder += Column(IndexedJaltetroEntity.DocDeleted, IndexedJaltetroDocDeletedAttributes.Name) + As(JaltetroDocDeletedReportAttributes.FileName);
				}
				else if (attribute.Equals(JaltetroDocDeletedReportAttributes.FileSize))
				{
					queryBuilder += Column(IndexedJaltetroEntity.DocDeleted, IndexedJaltetroDocDeletedAttributes.Size) + As(JaltetroDocDeletedReportAttributes.FileSize);
				}
				else if (attribute.Equals(JaltetroDocDeletedReportAttributes.DeletedDate))
				{
					queryBuilder += Column(IndexedJaltetroEntity.DocDeleted, IndexedJaltetroDocDeletedAttributes.DeletedDate) + As(JaltetroDocDeletedReportAttributes.DeletedDate);
				}
				else if (attribute.Equals(JaltetroDocDeletedReportAttributes.FolderId))
				{
					queryBuilder += Column(IndexedJaltetroEntity.DocDeleted, IndexedJaltetroDocDeletedAttributes.FolderId) + As(JaltetroDocDeletedReportAttributes.FolderId);
				}
				else if (attribute.Equals(JaltetroDocDeletedReportAttributes.DeletedBy))
				{
					queryBuilder += Column(IndexedJaltetroEntity.DocDeleted, IndexedJaltetroDocDeletedAttributes.DeletedBy) + As(JaltetroDocDeletedReportAttributes.DeletedBy);
				}
				else if (attribute.Equals(JaltetroDocDeletedReportAttributes.ActivityId))
				{
					// The activity table is joined only with activity access, as in the load query.
					queryBuilder += (HasActivityAccess ? Column(IndexedDataEntity.Activity, StandardAttributes.Id) : "NULL") + As(JaltetroDocDeletedReportAttributes.ActivityId);
				}
				else
				{
					// Any attribute not listed above is taken as a column of the indexed matter
					// table, with no alias.
					queryBuilder += Column(IndexedDataEntity.Matter, attribute);
				}

			}
			queryBuilder += " FROM ";
			queryBuilder += BuildVirtualTableQuery();
			if (criteria != null && !criteria.IsEmpty)
			{
				queryBuilder += " WHERE ";
				queryBuilder += criteria.ToString(this);
			}
			AppendSortExpression(queryBuilder, null, sortDescriptor);
			AppendOffsetLimit(queryBuilder, offset, limit);
			return queryBuilder;
		}

		/// <summary>
		/// Builds a scalar subquery that walks from the document's folder up through its parents.
		/// Each step prepends the ancestor's name and '/', and the subquery returns the path held
		/// by the root row. Example: Leaf(12, parent 5) gives (12,5,"Leaf"), then Sub(5, parent 1)
		/// gives "Sub/Leaf", then Root(1, parent NULL) gives "Root/Sub/Leaf", which is returned.
		/// </summary>
		private void BuildRecursiveFolderPath(QueryBuilder queryBuilder, Enum asAttribute)
		{
			queryBuilder += "(WITH recursive folder_tree AS (";
			queryBuilder += "SELECT " + Column(JaltetroEntity.JaltetroFolder, StandardAttributes.Id) + " AS child,";
			queryBuilder += Column(JaltetroEntity.JaltetroFolder, HierarchicalAttributes.ParentId) + " AS parent,";
			queryBuilder += Column(JaltetroEntity.JaltetroFolder, JaltetroFolderAttributes.Name) + ",";
			queryBuilder += Column(JaltetroEntity.JaltetroFolder, JaltetroFolderAttributes.Name) + " AS fullpath";
			queryBuilder += "FROM " + TableName(JaltetroEntity.JaltetroFolder);
			// Ties the anchor row to the outer query's deleted document, so each report row gets
			// its own path.
			queryBuilder += "WHERE " + Column(JaltetroEntity.JaltetroFolder, StandardAttributes.Id) + " = " + Column(IndexedJaltetroEntity.DocDeleted, IndexedJaltetroDocDeletedAttributes.FolderId);
			// UNION drops duplicate rows, so a row already in folder_tree is not added again.
			queryBuilder += "UNION";
			queryBuilder += "SELECT " + Column(JaltetroEntity.JaltetroFolder, StandardAttributes.Id) + " AS child,";
			queryBuilder += Column(JaltetroEntity.JaltetroFolder, HierarchicalAttributes.ParentId) + " AS parent,";
			queryBuilder += Column("t", JaltetroEntity.JaltetroFolder, JaltetroFolderAttributes.Name) + ",";
			// The parent's name goes in front of the path built so far, so the finished path reads
			// from root to leaf.
			queryBuilder += Column(JaltetroEntity.JaltetroFolder, JaltetroFolderAttributes.Name) + " || '/' || t.fullpath AS fullpath";
			queryBuilder += "FROM folder_tree AS t";
			queryBuilder += "INNER JOIN " + TableName(JaltetroEntity.JaltetroFolder);
			queryBuilder += "ON t.parent = " + Column(JaltetroEntity.JaltetroFolder, StandardAttributes.Id) + ")";
			// Only the row whose parent is NULL is the root, and it holds the full path.
			queryBuilder += "SELECT fullpath FROM folder_tree WHERE parent IS NULL)";
			// A null asAttribute leaves the subquery without an alias; both callers here pass
			// FolderName.
			if (asAttribute != null)
			{
				queryBuilder += As(asAttribute);
			}
		}
		
		#endregion
	}
}
