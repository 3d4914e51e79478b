/*
 * Builds the SQL for a report of documents attached to chat messages, with the chat as the
 * reported object. BuildVirtualTableQuery produces the FROM source text. It inner-joins documents
 * to chat messages and their chats, then optionally joins the matter, InfoBureau, folder, client
 * actor, file extension and the current user's document row. The load, count and attribute queries
 * each embed that source and always open a WHERE clause. In each, AppendChatRestrictedActorIds
 * comes first, followed by the caller's criteria or an always-true placeholder. Load and attribute
 * queries then add sort and offset/limit; the count query does not.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Security; 
using OBVATO.Core.Storage; 
using System.Collections.Generic;

namespace OBVATO.Core.DataAccess
{
	/// <summary>
    /// JaltetroDoc Chat Report data access
    /// </summary>
    internal class DAJaltetroDocChatReport : DAJaltetroDocBaseReport
    {
        #region Constructor

        /// <see cref="DAJaltetroDocReport" />
        public DAJaltetroDocChatReport(DbStorage storage)
            : base(storage)
        {
        }

        #endregion Constructor   

        /// <see cref="DAJaltetroDocReport.BuildLoadQuery"/>
        public override QueryBuilder BuildLoadQuery(ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            QueryBuilder queryBuilder = Storage.CreateQueryBuilder();

            queryBuilder += "SELECT ";
            this.BuildDefaultSelectQuery(queryBuilder);
            queryBuilder += ",";

            // ObjectId here is the chat id, not the message id, so each row points at the chat
            // that the document's message belongs to.
            queryBuilder += this.Column(IndexedDataEntity.Chat, StandardAttributes.Id) + this.As(JaltetroDocReportAttributes.ObjectId) + ", ";
            queryBuilder += this.Column(IndexedDataEntity.Chat, StandardAttributes.Id) + this.As(JaltetroDocReportAttributes.ChatId) + ", ";
            queryBuilder += this.Column(IndexedDataEntity.Chat, IndexedChatAttributes.TitleObject) + this.As(JaltetroDocReportAttributes.ChatTitleObject) + ", ";
            queryBuilder += this.Column(IndexedDataEntity.Chat, IndexedChatAttributes.Start) + this.As(JaltetroDocReportAttributes.ChatStartDate) + ",";
            // Participant actor ids are returned as stored on the chat; no join resolves them to
            // actors here.
            queryBuilder += this.Column(IndexedDataEntity.Chat, IndexedChatAttributes.ParticipantActorIds) + this.As(JaltetroDocReportAttributes.ChatParticipantIds);
           
            queryBuilder += " FROM ";
            queryBuilder += this.BuildVirtualTableQuery();


            // The chat restriction below is applied whether or not criteria are given.
            {
                queryBuilder += " WHERE ";

                this.AppendChatRestrictedActorIds(queryBuilder);

                // With no criteria, 1 = 1 is appended instead, so the clause still ends in a
                // predicate after the restriction text.
                queryBuilder += (criteria != null && !criteria.IsEmpty) ? criteria.ToString(this) : " 1 = 1 ";
            }

            // Sorting precedes paging so that offset and limit apply to the sorted rows.
            this.AppendSortExpression(queryBuilder, null, sortDescriptor);
            this.AppendOffsetLimit(queryBuilder, offset, limit);

            return queryBuilder;
        }

        /// <see cref="DAJaltetroDocReport.BuildCountQuery"/>
        public override QueryBuilder BuildCountQuery(ICriteria criteria)
        {
            // Count uses the same source and the same WHERE as the load query but no sort, offset
            // or limit, so it gives the unpaged total for the same criteria.
            QueryBuilder queryBuilder = Storage.CreateQueryBuilder();

            queryBuilder += "SELECT COUNT(*) ";
            queryBuilder += " FROM ";
            queryBuilder += this.BuildVirtualTableQuery();

            {
                queryBuilder += " WHERE ";

                this.AppendChatRestrictedActorIds(queryBuilder);

                queryBuilder += (criteria != null && !criteria.IsEmpty) ? criteria.ToString(this) : " 1 = 1 ";
            }

            return queryBuilder;
        }

        /// <see cref="DAJaltetroDocReport.BuildVirtualTableQuery"/>
        public override string BuildVirtualTableQuery()
        {
            QueryBuilder queryBuilder = Storage.CreateQueryBuilder();

            // Documents drive the source, with their folder joined first as an optional match.
            queryBuilder += this.TableName(IndexedJaltetroEntity.Doc);

            queryBuilder += " LEFT JOIN ";
            queryBuilder += this.TableName(JaltetroEntity.JaltetroFolder);
            queryBuilder += " ON " + this.Column(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.FolderId) + " = " + this.Column(JaltetroEntity.JaltetroFolder, StandardAttributes.Id);
            
            // Inner join on the ChatMessage class id and object id: only documents attached to
            // chat messages remain, and documents on activities or other types drop out.
            queryBuilder += " JOIN ";
            queryBuilder += this.TableName(BusinessEntity.ChatMessage);
            queryBuilder += " ON ";
            queryBuilder += this.Column(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.ObjectClassId) + " = ";
            queryBuilder += Classes.ClassIds.Get(typeof(ChatMessage)).ToString() + " AND ";
            queryBuilder += this.Column(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.ObjectId) + " = " + this.Column(BusinessEntity.ChatMessage, StandardAttributes.Id);
          
            // A second inner join: a message whose chat row is missing removes the document as
            // well.
            queryBuilder += " JOIN ";
            queryBuilder += this.TableName(IndexedDataEntity.Chat);
            queryBuilder += " ON ";
            queryBuilder += this.Column(BusinessEntity.ChatMessage, ChatMessageAttributes.ChatId) + " = " + this.Column(IndexedDataEntity.Chat, StandardAttributes.Id);

            queryBuilder += " LEFT JOIN ";
            queryBuilder += this.TableName(IndexedDataEntity.Matter);
            queryBuilder += " ON ";
            // The matter comes from the chat, so a chat without a matter gives null matter,
            // InfoBureau and client columns.
            queryBuilder += this.Column(IndexedDataEntity.Chat, IndexedChatAttributes.MatterId) + " = " + this.Column(IndexedDataEntity.Matter, StandardAttributes.Id);
            
            queryBuilder += " LEFT JOIN ";
            queryBuilder += this.TableName(MatterEntity.Matter);
            // Here the matter entity is matched on the indexed matter's id rather than the chat's
            // MatterId, so it is found only when the indexed matter row was.
            queryBuilder += " ON " + this.Column(MatterEntity.Matter, StandardAttributes.Id) + " = " + this.Column(IndexedDataEntity.Matter, StandardAttributes.Id);
            
            queryBuilder += " LEFT JOIN ";
            queryBuilder += this.TableName(BusinessEntity.InfoBureau);
            queryBuilder += " ON " + this.Column(IndexedDataEntity.Matter, IndexedMatterAttributes.InfoBureauId) + " = " + this.Column(BusinessEntity.InfoBureau, StandardAttributes.Id);
            
            // Aliased as client_actor, and its column is addressed through that alias.
            queryBuilder += " LEFT JOIN " + this.TableName(IndexedDataEntity.Actor) + " AS client_actor ON " + this.Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ClientActorId) + " = " + this.Column("client_actor", IndexedDataEntity.Actor, StandardAttributes.Id);

            // Only extension rows not marked deleted are matched against the document's extension
            // name.
            queryBuilder += "LEFT JOIN " + this.TableName(JaltetroEntity.FileExtension) + " AS file_extension ON " + this.Column(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.ExtensionName) + " = " + this.Column(c_ExtensionFileAlias, JaltetroEntity.FileExtension, JaltetroDocFileExtensionAttributes.Name) + " AND " + this.Column(c_ExtensionFileAlias, JaltetroEntity.FileExtension, TrackingAttributes.Deleted) + " = false ";

            // The per-user document row is limited to the current user's login, so these columns
            // differ by who runs the report.
            queryBuilder += " LEFT JOIN " + this.TableName(JaltetroEntity.JaltetroDocUser);
            queryBuilder += " ON " + this.Column(JaltetroEntity.JaltetroDocUser, JaltetroDocUserAttributes.JaltetroDocId) + " = " + this.Column(IndexedJaltetroEntity.Doc, StandardAttributes.Id);
            queryBuilder += " AND " + this.Column(JaltetroEntity.JaltetroDocUser, JaltetroDocUserAttributes.UserLoginId) + " = " + queryBuilder.FormatParam(CurrentUserLoginId);

            // Trailing semicolons are stripped because this text is embedded after FROM in the
            // load, count and attribute queries.
            return queryBuilder.CommandText.TrimEnd(';');
        }

        /// <see cref="DAJaltetroDocReport.BuildAttributeQuery"/>
        public override QueryBuilder BuildAttributeQuery(IEnumerable<System.Enum> attributes, ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            // Same shape as BuildLoadQuery, but the select list holds only the requested
            // attributes, in the order given.
            QueryBuilder queryBuilder = Storage.CreateQueryBuilder();

            queryBuilder += "SELECT ";

            bool first = true;

            // The first flag puts a comma before every attribute but the first, whichever branch
            // then writes the column.
            foreach (System.Enum attribute in attributes)
            {
                if (false == first)
                {
                    queryBuilder += ",";
                }
                else
                    first = false;

                //ChatId
                if (attribute.Equals(JaltetroDocReportAttributes.ChatId))
                {
                    queryBuilder += this.Column(IndexedDataEntity.Chat, StandardAttributes.Id) + this.As(JaltetroDocReportAttributes.ChatId);
                }

                //ChatTitleObject
                else if (attribute.Equals(JaltetroDocReportAttributes.ChatTitleObject))
                {
                    queryBuilder += this.Column(IndexedDataEntity.Chat, IndexedChatAttributes.TitleObject) + this.As(JaltetroDocReportAttributes.ChatTitleObject);
                }

                //ChatStartDate
                else if (attribute.Equals(JaltetroDocReportAttributes.ChatStartDate))
                {
                    queryBuilder += this.Column(IndexedDataEntity.Chat, IndexedChatAttributes.Start) + this.As(JaltetroDocReportAttributes.ChatStartDate);
                }

                //ChatParticipantIds
                else if (attribute.Equals(JaltetroDocReportAttributes.ChatParticipantIds))
                {
                    queryBuilder += this.Column(IndexedDataEntity.Chat, IndexedChatAttributes.ParticipantActorIds) + this.As(JaltetroDocReportAttributes.ChatParticipantIds);
                }

                else
                {
                    // Attributes other than the four chat columns, ObjectId among them, are
                    // written by the base's GetDefaultAttributeQuery into this same builder.
                    GetDefaultAttributeQuery(attribute, queryBuilder);
                }
            }

            queryBuilder += " FROM ";
            queryBuilder += this.BuildVirtualTableQuery();

            // As in the load and count queries, the chat actor restriction comes before the criteria.
            {
                queryBuilder += " WHERE ";
                this.AppendChatRestrictedActorIds(queryBuilder);
                queryBuilder += (criteria != null && !criteria.IsEmpty) ? criteria.ToString(this) : " 1 = 1 ";
            }

            // As in the load query, sorting precedes paging so that offset and limit apply to the
            // sorted rows.
            this.AppendSortExpression(queryBuilder, null, sortDescriptor);
            this.AppendOffsetLimit(queryBuilder, offset, limit);

            return queryBuilder;
         }
    }
}
