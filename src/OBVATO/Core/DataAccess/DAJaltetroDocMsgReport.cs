/*
 * Builds the SQL that loads, counts and selects attributes for a report of message documents,
 * where each doc is joined by id to its message row. Chat and activity data are added only under
 * the HasClavardageAccess and HasActivityAccess flags. The same flags decide both which columns
 * the SELECT names and which tables BuildVirtualTableQuery joins, so the two must agree or the SQL
 * would name a missing table. All three queries use BuildVirtualTableQuery for the FROM text and
 * AppendRestrictedWhere for the WHERE clause, so their rows match. A matter is reached either
 * directly from the doc or through the doc's activity or chat.
 */
using OBVATO.Classes;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using System.Collections.Generic;
using System;

namespace OBVATO.Core.DataAccess
{
	internal class DAJaltetroDocMsgReport : DAJaltetroDocBaseReport
	{
		
		public DAJaltetroDocMsgReport(DbStorage storage) : base(storage) { }


		/// <summary>
		/// The SELECT lists the base default columns, then six message columns, then the chat block
		/// and the activity block when their flags are set. Each optional block opens with its own
		/// ", " because it follows whatever block came before it. Unlike the matter report, a WHERE
		/// is always written, through AppendRestrictedWhere.
		/// </summary>
		public override QueryBuilder BuildLoadQuery(ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
		{
			QueryBuilder query = this.Storage.CreateQueryBuilder();
			query += "SELECT ";
			base.BuildDefaultSelectQuery(query);

			query += ",";
			query += Column(IndexedJaltetroEntity.JaltetroDocMsg, IndexedJaltetroDocMsgAttributes.Sender, true) + As((System.Enum)JaltetroDocReportAttributes.MsgFrom) + ", ";
			query += Column(IndexedJaltetroEntity.JaltetroDocMsg, IndexedJaltetroDocMsgAttributes.ToRecipients, true) + As((System.Enum)JaltetroDocReportAttributes.MsgTo) + ", ";
			query += Column(IndexedJaltetroEntity.JaltetroDocMsg, IndexedJaltetroDocMsgAttributes.CcRecipients, true) + As((System.Enum)JaltetroDocReportAttributes.MsgCc) + ", ";
			query += Column(IndexedJaltetroEntity.JaltetroDocMsg, IndexedJaltetroDocMsgAttributes.Subject, true) + As((System.Enum)JaltetroDocReportAttributes.MsgSubject) + ", ";
			query += Column(IndexedJaltetroEntity.JaltetroDocMsg, IndexedJaltetroDocMsgAttributes.SentOn, true) + As((System.Enum)JaltetroDocReportAttributes.MsgDate) + ", ";
			query += Column(IndexedJaltetroEntity.JaltetroDocMsg, IndexedJaltetroDocMsgAttributes.Attachment, true) + As((System.Enum)JaltetroDocReportAttributes.MsgAttachement);
			


			// These chat columns refer to the chat table, which BuildVirtualTableQuery joins only
			// when this same flag is set.
			if (HasClavardageAccess)
			{
				query += ", ";
				query += Column(IndexedDataEntity.Chat, StandardAttributes.Id, true) + As((System.Enum)JaltetroDocReportAttributes.ChatId) + ", ";
				query += Column(IndexedDataEntity.Chat, IndexedChatAttributes.TitleObject, true) + As((System.Enum)JaltetroDocReportAttributes.ChatTitleObject) + ", ";
				query += Column(IndexedDataEntity.Chat, IndexedChatAttributes.Start, true) + As((System.Enum)JaltetroDocReportAttributes.ChatStartDate) + ",";
				query += Column(IndexedDataEntity.Chat, IndexedChatAttributes.ParticipantActorIds, true) + As((System.Enum)JaltetroDocReportAttributes.ChatParticipantIds);
			}
			if (HasActivityAccess)
			{
				query += ", ";
				query += Column(IndexedDataEntity.Activity, StandardAttributes.Id, true) + As((System.Enum)JaltetroDocReportAttributes.ActivityId) + ", ";
				query += Column(IndexedDataEntity.Activity, IndexedActivityAttributes.Description, true) + As((System.Enum)JaltetroDocReportAttributes.ActivityDescription) + ", ";
				query += Column(IndexedDataEntity.Activity, IndexedActivityAttributes.StartTime, true) + As((System.Enum)JaltetroDocReportAttributes.ActivityStartDate);
			}
			query += " FROM ";
			query += BuildVirtualTableQuery();
			AppendRestrictedWhere(query, criteria);

			AppendSortExpression(query, null, sortDescriptor);
			AppendOffsetLimit(query, offset, limit, false /*no rownumber*/);

			return query;
		}
		/// <summary>
		/// Applies the same restrictions as BuildLoadQuery (AppendRestrictedWhere), so counts match
		/// the loaded rows.
		/// </summary>
		public override QueryBuilder BuildCountQuery(ICriteria criteria)
		{
			// No sort or offset/limit is appended, so the count covers every row that passes the
			// restrictions and criteria.
			QueryBuilder query = this.Storage.CreateQueryBuilder();
			query += "SELECT COUNT(*) ";

			query += " FROM ";
			query += BuildVirtualTableQuery();
			AppendRestrictedWhere(query, criteria);
			
			return query;
		}

		/// <summary>
		/// The WHERE clause of the load, count and attribute queries: the chat restriction, the
		/// access filter of a user without matter access, then the criteria (or 1 = 1).
		/// </summary>
		private void AppendRestrictedWhere(QueryBuilder query, ICriteria criteria)
		{
			query += " WHERE ";

			AppendChatRestrictedActorIds(query);		//AppendChatRestriction  containing "WHERE" in the statement , for optimized use of the index (because only way to use the index is to put the join condition on id), if condition on the join for permission in the joint, the index is not used because it hide the restriction containing "Where"   
			
			// A user without matter access only gets docs linked to a visible chat or activity.
			// For example, with both flags set the text reads "( chat.id IS NOT NULL OR
			// activity.id IS NOT NULL ) AND " and the criteria follows. With neither flag set, no
			// group is added.
			if(!HasMatterAccess)
			{
				if (HasClavardageAccess || HasActivityAccess)
				{
					query += " ( ";
					if (HasClavardageAccess)
					{
						query += Column(IndexedDataEntity.Chat, StandardAttributes.Id, true)+ " IS NOT NULL";
					}
					if (HasActivityAccess)
					{
						if (HasClavardageAccess)
						{
							query += " OR ";
						}
						query += Column(IndexedDataEntity.Activity, StandardAttributes.Id, true)+ " IS NOT NULL ";
					}
					// The trailing AND expects the final condition appended below to supply
					// the rest of the condition.
					query += " ) AND ";
				}
			}
			
			// A null or empty criteria still writes " 1 = 1 ", so the WHERE keyword and any
			// trailing AND before it always have a right-hand operand.
			query += (criteria != null && !criteria.IsEmpty) ? criteria.ToString(this) : " 1 = 1 ";
		}

		public override string BuildVirtualTableQuery()
		{
			QueryBuilder query = this.Storage.CreateQueryBuilder();

			query += TableName(IndexedJaltetroEntity.Doc);
			query += " JOIN ";
			query += TableName(IndexedJaltetroEntity.JaltetroDocMsg);
			// This inner join on id keeps only docs that have a message row.
			query += " ON " + Column(IndexedJaltetroEntity.Doc, StandardAttributes.Id, true) + " = " + Column(IndexedJaltetroEntity.JaltetroDocMsg, StandardAttributes.Id, true);

			query += " LEFT JOIN ";
			query += TableName(JaltetroEntity.JaltetroFolder);
			query += " ON " + Column(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.FolderId, true) + " = " + Column(JaltetroEntity.JaltetroFolder, StandardAttributes.Id, true);

			// The activity and chat tables are joined before the matter table because the matter
			// ON clause below refers to their columns. Activity matches only on the exact Activity
			// class id, with no derived classes, and that id is inlined as a literal rather than
			// passed as a parameter.
			if (HasActivityAccess)
			{
				query += "LEFT JOIN ";
				query += TableName(IndexedDataEntity.Activity);
				query += " ON ";
				query += Column(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.ObjectClassId, true) + " = ";           //Case where it cannot exist in other tables without any risk of duplication 
				query += ClassIds.Get(typeof(Activity)).ToString() + " AND ";
				query += Column(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.ObjectId, true) + " = " + Column(IndexedDataEntity.Activity, StandardAttributes.Id, true);
			}
			// A chat is reached in two steps: doc to chat message by object id when the doc's
			// class is ChatMessage, then message to chat by chat id. Both joins are LEFT joins, so
			// docs with no chat remain, with null chat columns.
			if (HasClavardageAccess)
			{    
				query += " LEFT JOIN ";
				query += TableName(BusinessEntity.ChatMessage);
				query += " ON ";
				query += Column(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.ObjectClassId, true) + " = ";     //Case where it cannot exist in other tables without any risk of duplication 
				query += ClassIds.Get(typeof(ChatMessage)).ToString() + " AND ";
				query += Column(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.ObjectId, true) + " = " + Column(BusinessEntity.ChatMessage, StandardAttributes.Id, true);

				query += "LEFT JOIN ";
				query += TableName(IndexedDataEntity.Chat);
				query += " ON ";
				query += Column(BusinessEntity.ChatMessage, ChatMessageAttributes.ChatId, true) + " = " + Column(IndexedDataEntity.Chat, StandardAttributes.Id, true);
				
			}
			query += " LEFT JOIN ";      //LEFT JOIN pour avoir toutes les GeDoc meme les affrectées a aucun matter, La finalité est d'amelioré performance index dans sql, mais pour cela il faut que le join puisse se faire sur "id"
			query += TableName(IndexedDataEntity.Matter);
			query += " ON ("; 
			query += " ( " + Column(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.ObjectClassId, true) + " IN " + query.FormatParam(ClassIds.GetDerivedClassIds(typeof(Matter), true),true); //Case where it cannot exist in other tables without any risk of duplication 
			query += " AND ";
			query += Column(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.ObjectId, true) + " = " + Column(IndexedDataEntity.Matter, StandardAttributes.Id, true) + ")";
			// Each OR alternative is added only when its table was joined above, so the ON clause
			// never names a missing table. With both flags set, a doc reaches a matter directly,
			// through its activity's matter id, or through its chat's matter id.
			if (HasActivityAccess)
			{
				query += " OR ";
				query += Column(IndexedDataEntity.Activity, IndexedActivityAttributes.MatterId, true) + " = " + Column(IndexedDataEntity.Matter, StandardAttributes.Id, true);
			}
			if (HasClavardageAccess)
			{
				query += " OR ";
				query += Column(IndexedDataEntity.Chat, IndexedChatAttributes.MatterId, true) + " = " + Column(IndexedDataEntity.Matter, StandardAttributes.Id, true);
			}
			query += ")"; 
			
			query += " LEFT JOIN ";
			query += TableName(MatterEntity.Matter);
			query += " ON " + Column(MatterEntity.Matter, StandardAttributes.Id, true) + " = " + Column(IndexedDataEntity.Matter, StandardAttributes.Id, true);
			query += " LEFT JOIN ";
			query += TableName(BusinessEntity.InfoBureau);
			query += " ON " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.InfoBureauId, true) + " = " + Column(BusinessEntity.InfoBureau, StandardAttributes.Id, true);

			query += " LEFT JOIN " + TableName(JaltetroEntity.JaltetroDocUser);
			query += " ON " + Column(JaltetroEntity.JaltetroDocUser, JaltetroDocUserAttributes.JaltetroDocId, true) + " = " + Column(IndexedJaltetroEntity.Doc, StandardAttributes.Id, true);
			// The current login id is placed in the join condition, so docs that this user has no
			// doc-user row for still appear.
			query += " AND " + Column(JaltetroEntity.JaltetroDocUser, JaltetroDocUserAttributes.UserLoginId, true) + " = " + query.FormatParam(base.CurrentUserLoginId, false); // to be able to get the user have favourite the doc

			query += " LEFT JOIN " + TableName(IndexedDataEntity.Actor) + " AS client_actor ON " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ClientActorId, true) + " = " + Column("client_actor", IndexedDataEntity.Actor, StandardAttributes.Id);

			// The activity definition is keyed on the activity's definition id, so it can only be
			// joined when the activity table is present.
			if (HasActivityAccess)
			{
				query += " LEFT JOIN ";
				query += TableName(EventEntity.ActivityDefinition);
				query += " ON ";
				query += Column(EventEntity.ActivityDefinition, StandardAttributes.Id, true) + " = " + Column(IndexedDataEntity.Activity, IndexedActivityAttributes.DefinitionId, true);
			}
			query += "LEFT JOIN " + TableName(JaltetroEntity.FileExtension) + " AS " + c_ExtensionFileAlias + " ON  " + Column(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.ExtensionName, true) + " = " + Column(c_ExtensionFileAlias, JaltetroEntity.FileExtension, JaltetroDocFileExtensionAttributes.Name) + " AND " + Column(c_ExtensionFileAlias, JaltetroEntity.FileExtension, TrackingAttributes.Deleted) + " = false ";

			// Trailing semicolons are trimmed so the string can follow FROM and still be followed
			// by the WHERE clause.
			return query.CommandText.TrimEnd(';');
		}

		/// <summary>
		/// Selects only the requested attributes, in the order given. Message attributes always map
		/// to their columns. Chat and activity attributes map to their columns only when the
		/// matching flag is set. The FROM text, WHERE clause, sort and paging are the same as in
		/// BuildLoadQuery.
		/// </summary>
		public override QueryBuilder BuildAttributeQuery(IEnumerable<Enum> attributes, ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
		{
			var query = this.Storage.CreateQueryBuilder();

			query += "SELECT ";
			// The flag writes a comma before every attribute except the first.
			bool isFirstTrueLoop = true;
			foreach (Enum attribute in attributes)
			{
				if(!isFirstTrueLoop)
				{
					query += ",";
				}
				else
				{
					isFirstTrueLoop = false;
				}

				// Each chat or activity branch also checks its access flag. Without access, such
				// an attribute skips these branches and reaches GetDefaultAttributeQuery instead
				// of naming a table that was not joined.
				if (HasActivityAccess && attribute.Equals(JaltetroDocReportAttributes.ActivityId))
				{
					query += Column(IndexedDataEntity.Activity, StandardAttributes.Id, true) + As((System.Enum)JaltetroDocReportAttributes.ActivityId);
				}
				else if (HasActivityAccess && attribute.Equals(JaltetroDocReportAttributes.ActivityDescription))
				{
					query += Column(IndexedDataEntity.Activity, IndexedActivityAttributes.Description, true) + As((System.Enum)JaltetroDocReportAttributes.ActivityDescription);
				}
				else if (HasActivityAccess && attribute.Equals(JaltetroDocReportAttributes.ActivityStartDate))
				{
					query += Column(IndexedDataEntity.Activity, IndexedActivityAttributes.StartTime, true) + As((System.Enum)JaltetroDocReportAttributes.ActivityStartDate);
				}
				else if (HasClavardageAccess && attribute.Equals(JaltetroDocReportAttributes.ChatId))
				{
					query += Column(IndexedDataEntity.Chat, StandardAttributes.Id, true) + As((System.Enum)JaltetroDocReportAttributes.ChatId);
				}
				else if (HasClavardageAccess && attribute.Equals(JaltetroDocReportAttributes.ChatTitleObject))
				{
					query += Column(IndexedDataEntity.Chat, IndexedChatAttributes.TitleObject, true) + As((System.Enum)JaltetroDocReportAttributes.ChatTitleObject);
				}
				else if (HasClavardageAccess && attribute.Equals(JaltetroDocReportAttributes.ChatStartDate))
				{
					query += Column(IndexedDataEntity.Chat, IndexedChatAttributes.Start, true) + As((System.Enum)JaltetroDocReportAttributes.ChatStartDate);
				}
				else if (HasClavardageAccess && attribute.Equals(JaltetroDocReportAttributes.ChatParticipantIds))
				{
					query += Column(IndexedDataEntity.Chat, IndexedChatAttributes.ParticipantActorIds, true) + As((System.Enum)JaltetroDocReportAttributes.ChatParticipantIds);
				}
				else if (attribute.Equals(JaltetroDocReportAttributes.MsgFrom))
				{
					query += Column(IndexedJaltetroEntity.JaltetroDocMsg, IndexedJaltetroDocMsgAttributes.Sender, true) + As((System.Enum)JaltetroDocReportAttributes.MsgFrom);
				}
				else if (attribute.Equals(JaltetroDocReportAttributes.MsgTo))
				{
					query += Column(IndexedJaltetroEntity.JaltetroDocMsg, IndexedJaltetroDocMsgAttributes.ToRecipients, true) + As((System.Enum)JaltetroDocReportAttributes.MsgTo);
				}
				else if (attribute.Equals(JaltetroDocReportAttributes.MsgCc))
				{
					query += Column(IndexedJaltetroEntity.JaltetroDocMsg, IndexedJaltetroDocMsgAttributes.CcRecipients, true) + As((System.Enum)JaltetroDocReportAttributes.MsgCc);
				}
				else if (attribute.Equals(JaltetroDocReportAttributes.MsgSubject))
				{
					query += Column(IndexedJaltetroEntity.JaltetroDocMsg, IndexedJaltetroDocMsgAttributes.Subject, true) + As((System.Enum)JaltetroDocReportAttributes.MsgSubject);
				}
				else if (attribute.Equals(JaltetroDocReportAttributes.MsgDate))
				{
					query += Column(IndexedJaltetroEntity.JaltetroDocMsg, IndexedJaltetroDocMsgAttributes.SentOn, true) + As((System.Enum)JaltetroDocReportAttributes.MsgDate);
				}
				else if (attribute.Equals(JaltetroDocReportAttributes.MsgAttachement))
				{
					query += Column(IndexedJaltetroEntity.JaltetroDocMsg, IndexedJaltetroDocMsgAttributes.Attachment, true) + As((System.Enum)JaltetroDocReportAttributes.MsgAttachement);
				}

				else
				{
					// Every attribute not matched above is handed to the base class's
					// GetDefaultAttributeQuery. This includes chat or activity attributes when
					// their access flag is false.
					GetDefaultAttributeQuery(attribute, query);
				}
			}

			query += " FROM ";
			query += BuildVirtualTableQuery();
			AppendRestrictedWhere(query, criteria);

			AppendSortExpression(query, null, sortDescriptor);
			AppendOffsetLimit(query, offset, limit, false /*no rownumber*/);

			return query;
		}
	}
	
}
