/*
 * Builds the SQL that loads a report of documents attached to matters. BuildLoadQuery selects the
 * base report's default columns plus the matter id, then reads FROM the text that
 * BuildVirtualTableQuery returns. That virtual table inner-joins docs to indexed matters, so a doc
 * appears only when it is attached to a Matter or a class derived from it. Every other join is a
 * LEFT JOIN that adds matter, info bureau, folder, client actor, file extension and the current
 * user's doc-user columns without dropping docs. The criteria, sort and offset/limit are appended
 * after the FROM text in SQL order.
 */
using OBVATO.Classes;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
	internal class DAJaltetroDocMatterReport : DAJaltetroDocBaseReport
	{
		public DAJaltetroDocMatterReport(DbStorage storage) : base(storage) { }

		/// <summary>
		/// The criteria is rendered through criteria.ToString(this), so its column references
		/// resolve against this report's tables. A null or empty criteria adds no WHERE at all.
		/// </summary>
		public override QueryBuilder BuildLoadQuery(ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
		{
			QueryBuilder query = this.Storage.CreateQueryBuilder();
			query += "SELECT ";
			base.BuildDefaultSelectQuery(query);
			query += ",";
			// The matter id is returned under the ObjectId report alias. The comma separates it
			// from the default columns written by the base class.
			query += Column(IndexedDataEntity.Matter, StandardAttributes.Id, true) + As((System.Enum)JaltetroDocReportAttributes.ObjectId);

			query += " FROM ";
			query += BuildVirtualTableQuery();
			if (criteria != null && !criteria.IsEmpty)
			{
				query += " WHERE ";
				query += criteria.ToString(this);
			}
			AppendSortExpression(query, null, sortDescriptor);
			AppendOffsetLimit(query, offset, limit, false /*no rownumber*/);

			return query;
		}

		/// <summary>
		/// Returns the joined tables as a plain string rather than a builder. Trailing semicolons
		/// are trimmed from the command text so that it can be embedded after FROM.
		/// </summary>
		public override string BuildVirtualTableQuery()
		{
			QueryBuilder query = this.Storage.CreateQueryBuilder();

			query += TableName(IndexedJaltetroEntity.Doc);
			query += " JOIN ";
			query += TableName(IndexedDataEntity.Matter);
			// The class id list includes the subclasses of Matter (the second argument is true),
			// so docs attached to any matter subclass still match. The list is passed as a
			// parameter.
			query += " ON " + Column(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.ObjectClassId, true) + " IN " + query.FormatParam(ClassIds.GetDerivedClassIds(typeof(Matter), true),true); //Case where it cannot exist in other tables without any risk of duplication 
			query += " AND ";
			query += Column(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.ObjectId, true) + " = " + Column(IndexedDataEntity.Matter, StandardAttributes.Id, true);

			query += " LEFT JOIN ";
			query += TableName(MatterEntity.Matter);
			query += " ON " + Column(MatterEntity.Matter, StandardAttributes.Id, true) + " = " + Column(IndexedDataEntity.Matter, StandardAttributes.Id, true);
			query += " LEFT JOIN ";
			query += TableName(BusinessEntity.InfoBureau);
			query += " ON " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.InfoBureauId, true) + " = " + Column(BusinessEntity.InfoBureau, StandardAttributes.Id, true);

			query += " LEFT JOIN ";
			query += TableName(JaltetroEntity.JaltetroFolder);
			query += " ON " + Column(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.FolderId, true) + " = " + Column(JaltetroEntity.JaltetroFolder, StandardAttributes.Id, true);

			query += "LEFT JOIN " + TableName(IndexedDataEntity.Actor) + " AS client_actor ON " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ClientActorId, true) + " = " + Column("client_actor", IndexedDataEntity.Actor, StandardAttributes.Id);

			// Only extension rows not flagged as deleted match. A doc without a live extension row
			// still appears, with null extension columns.
			query += "LEFT JOIN " + TableName(JaltetroEntity.FileExtension) + " AS " + c_ExtensionFileAlias + " ON " + Column(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.ExtensionName, true) + " = " + Column(c_ExtensionFileAlias, JaltetroEntity.FileExtension, JaltetroDocFileExtensionAttributes.Name) + " AND " + Column(c_ExtensionFileAlias, JaltetroEntity.FileExtension, TrackingAttributes.Deleted) + " = false ";
			query += " LEFT JOIN " + TableName(JaltetroEntity.JaltetroDocUser);
			query += " ON " + Column(JaltetroEntity.JaltetroDocUser, JaltetroDocUserAttributes.JaltetroDocId, true) + " = " + Column(IndexedJaltetroEntity.Doc, StandardAttributes.Id, true);
			// The current login id is placed in the join condition, not in WHERE. This keeps docs
			// with no row for this user, which then have null doc-user columns.
			query += " AND " + Column(JaltetroEntity.JaltetroDocUser, JaltetroDocUserAttributes.UserLoginId, true) + " = " + query.FormatParam(base.CurrentUserLoginId, false); // to be able to get the user have favourite the doc
																																										
			return query.CommandText.TrimEnd(';');
		}
	}
}
