/*
 * Builds the SQL of a chat report from the indexed chats, their indexed matter and up to four
 * joins on the indexed actor table. The load, count and attribute queries all start from
 * BuildVirtualTableQuery and go through AppendWhereCriteria, so every query sees the same set of
 * chats. ColumnExpression turns each report attribute into a column or a correlated subquery, and
 * the caller picks which attributes to select. CurrentUserId, CurrentUserActorId,
 * RestrictedActorIds and SearchText must be set before a query is built, because their values go
 * into it as parameters at build time.
 */
using System;
using System.Collections.Generic;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    #region DAChatReport

    /// <summary>
    /// Report over the chats (ChatReport), built on the indexed chats joined with their indexed
    /// matter and the people involved: the starter, the participants, the client of the matter, its
    /// responsible and the client's responsible. For the current user it gives the number of
    /// unread messages (recipients with no read date) and whether the user set the chat inactive.
    /// Only the chats one of whose participants is in RestrictedActorIds are given (all chats
    /// when it is null), and with search words only those whose search string holds every word.
    /// </summary>
    class DAChatReport : DataAccessCollector
    {
        /// <summary>
        /// The prefix is given both to the base constructor and to ConstructMappings, together with
        /// the attribute type.
        /// </summary>
        public const string c_Prefix = "chr";

        /// <summary>
        /// The actor table is joined several times, so each join needs its own alias; the names
        /// must stay distinct from one another.
        /// </summary>
        private const string c_StartedByAlias = "chat_started_by";
        /// <summary>
        /// This alias is used only inside the participant-names subquery, not in the joins.
        /// </summary>
        private const string c_ParticipantAlias = "chat_participant";
        private const string c_ClientAlias = "chat_client";
        private const string c_ResponsibleAlias = "chat_responsible";
        private const string c_ClientResponsibleAlias = "chat_client_responsible";

        #region Constructor

        public DAChatReport(DbStorage storage)
            : base(storage, c_Prefix, typeof(ChatReportAttributes))
        {
            ConstructMappings(c_Prefix, typeof(ChatReportAttributes));
        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// The login id of the current user (its own chat settings).
        /// </summary>
        public int CurrentUserId { get; set; }

        /// <summary>
        /// The actor id of the current user (the recipient of the unread messages).
        /// </summary>
        public int CurrentUserActorId { get; set; }

        /// <summary>
        /// The actors whose chats may be seen; null for no restriction.
        /// </summary>
        public int[] RestrictedActorIds { get; set; }

        /// <summary>
        /// The search words: each one that is not blank must appear, trimmed, in the chat's search
        /// string, with case and accents ignored. Null adds no condition.
        /// </summary>
        public string[] SearchText { get; set; }

        #endregion Properties

        #region Build Query

        public override QueryBuilder BuildLoadQuery(ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            // The load selects this fixed list through BuildAttributeQuery, so the default sort
            // and offset/limit apply to it as well.
            return BuildAttributeQuery(new Enum[]
                {
                    StandardAttributes.Id, ChatReportAttributes.TitleObject, ChatReportAttributes.StartDate,
                    ChatReportAttributes.StartedByName, ChatReportAttributes.ParticipantNames, ChatReportAttributes.LastMessageDate,
                    ChatReportAttributes.UnreadMessageCount, ChatReportAttributes.UserInactive, ChatReportAttributes.MatterId,
                    ChatReportAttributes.MatterNumber, ChatReportAttributes.MatterDescription, ChatReportAttributes.MatterEnd,
                    ChatReportAttributes.MatterClientName, ChatReportAttributes.MatterResponsibleId, ChatReportAttributes.MatterResponsibleName,
                    ChatReportAttributes.MatterClientResponsibleId, ChatReportAttributes.MatterClientResponsibleName
                }, criteria, sortDescriptor, offset, limit);
        }

        /// <summary>
        /// Counts the rows the load query walks through (same joins, restriction and criteria).
        /// </summary>
        public override QueryBuilder BuildCountQuery(ICriteria criteria)
        {
            QueryBuilder qb = Storage.CreateQueryBuilder();
            // There is no ORDER BY or offset/limit, because only the number of matching rows
            // matters.
            qb += "SELECT COUNT(*) FROM ";
            qb += BuildVirtualTableQuery();
            AppendWhereCriteria(qb, criteria);
            return qb;
        }

        /// <summary>
        /// Selects the requested attributes in the order given; with no sort requested the chats
        /// with the latest message come first.
        /// </summary>
        public override QueryBuilder BuildAttributeQuery(IEnumerable<Enum> attributes, ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            QueryBuilder qb = Storage.CreateQueryBuilder();
            qb += "SELECT ";
            // Attributes with no expression are skipped, and the flag keeps the commas right. For
            // example, Id, an unknown attribute and StartDate give "SELECT <id> AS ..., <start> AS
            // ...".
            bool first = true;
            foreach (Enum attribute in attributes)
            {
                string expression = ColumnExpression(qb, attribute);
                if (expression == null)
                    continue;
                if (!first)
                    qb += ", ";
                first = false;
                qb += expression + " AS " + Column(attribute);
            }
            qb += " FROM ";
            qb += BuildVirtualTableQuery();
            AppendWhereCriteria(qb, criteria);

            // By default the chats with the latest message come first and chats with no message
            // (NULL date) go last. Equal dates are ordered by chat id descending, which keeps
            // paging stable.
            if (sortDescriptor == null || sortDescriptor.Count == 0)
                qb += " ORDER BY " + LastMessageDateExpression() + " DESC NULLS LAST, " + Column(IndexedDataEntity.Chat, StandardAttributes.Id) + " DESC ";
            else
                AppendSortExpression(qb, null, sortDescriptor);

            // Offset and limit are applied after the ORDER BY, so pages follow the sort.
            AppendOffsetLimit(qb, offset, limit);
            return qb;
        }

        /// <summary>
        /// The indexed chats with their matter (chats without a matter stay, with empty matter
        /// columns) and the actors named in the report.
        /// </summary>
        public override string BuildVirtualTableQuery()
        {
            QueryBuilder qb = Storage.CreateQueryBuilder();
            qb += TableName(IndexedDataEntity.Chat);
            // A LEFT JOIN keeps chats that have no matter; their matter columns come out NULL.
            qb += " LEFT JOIN " + TableName(IndexedDataEntity.Matter);
            qb += " ON " + Column(IndexedDataEntity.Matter, StandardAttributes.Id) + " = " + Column(IndexedDataEntity.Chat, IndexedChatAttributes.MatterId);
            AppendActorJoin(qb, c_StartedByAlias, Column(IndexedDataEntity.Chat, IndexedChatAttributes.StartedById));
            AppendActorJoin(qb, c_ClientAlias, Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ClientActorId));
            AppendActorJoin(qb, c_ResponsibleAlias, Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ResponsibleId));
            // This join reads a column of the client alias, so it must come after the client join.
            AppendActorJoin(qb, c_ClientResponsibleAlias, Column(c_ClientAlias, IndexedDataEntity.Actor, IndexedActorAttributes.LawyerId));
            // The text is placed right after FROM and may be followed by WHERE, so a trailing
            // semicolon would break the statement.
            return qb.CommandText.TrimEnd(';');
        }

        /// <summary>
        /// Adds the visibility restriction and the search words to the criteria, so the load, the
        /// count, the ids and the filter counts all see the same chats.
        /// </summary>
        protected override void AppendWhereCriteria(QueryBuilder queryBuilder, ICriteria criteria)
        {
            // Null means no restriction. An empty array overlaps nothing in PostgreSQL, so it
            // yields no chats.
            if (RestrictedActorIds != null)
            {
                queryBuilder.AppendWhereOrAnd();
                // The PostgreSQL array overlap operator is true when at least one participant of
                // the chat is in the list. The cast gives the parameter its array type.
                queryBuilder += Column(IndexedDataEntity.Chat, IndexedChatAttributes.ParticipantActorIds) + " && " + queryBuilder.FormatParam(RestrictedActorIds) + "::int[]";
            }
            if (SearchText != null)
            {
                // Each word adds its own AND condition, so a chat must match all of them. For
                // example, ["  smith ", "", "lease"] gives two conditions, "%smith%" and
                // "%lease%".
                foreach (string searchWord in SearchText)
                {
                    if (string.IsNullOrWhiteSpace(searchWord))
                        continue;
                    queryBuilder.AppendWhereOrAnd();
                    queryBuilder += "lower(unaccent(" + Column(IndexedDataEntity.Chat, StandardIndexedAttributes.SearchString) + ")) LIKE lower(unaccent(" + queryBuilder.FormatParam("%" + searchWord.Trim() + "%") + "))";
                }
            }
            // The restriction and search conditions are added first, and the caller's criteria are
            // then ANDed onto the same WHERE.
            base.AppendWhereCriteria(queryBuilder, criteria);
        }

        #endregion Build Query

        #region Private methods

        /// <summary>
        /// A LEFT JOIN so that a missing actor leaves NULL name columns instead of dropping the
        /// chat. The trailing space separates this join from the next piece of text.
        /// </summary>
        private void AppendActorJoin(QueryBuilder qb, string alias, string actorIdColumn)
        {
            qb += " LEFT JOIN " + TableName(IndexedDataEntity.Actor) + " AS " + alias;
            qb += " ON " + Column(alias, IndexedDataEntity.Actor, StandardAttributes.Id) + " = " + actorIdColumn + " ";
        }

        private string LastMessageDateExpression()
        {
            // A correlated subquery giving the latest creation time among the chat's non-deleted
            // messages, or NULL when there are none. It is used both as a column and as the
            // default sort key.
            return "(SELECT MAX(" + Column(BusinessEntity.ChatMessage, TrackingAttributes.CreatedOn) + ") FROM " + TableName(BusinessEntity.ChatMessage) +
                   " WHERE " + Column(BusinessEntity.ChatMessage, ChatMessageAttributes.ChatId) + " = " + Column(IndexedDataEntity.Chat, StandardAttributes.Id) +
                   " AND NOT " + Column(BusinessEntity.ChatMessage, TrackingAttributes.Deleted) + ")";
        }

        /// <summary>
        /// The SQL expression of a report attribute; null for an attribute the report does not
        /// give.
        /// </summary>
        private string ColumnExpression(QueryBuilder qb, Enum attribute)
        {
            // Id is checked before the type test because it is a StandardAttributes value, not a
            // ChatReportAttributes one.
            if (attribute.Equals(StandardAttributes.Id))
                return Column(IndexedDataEntity.Chat, StandardAttributes.Id);
            if (!(attribute is ChatReportAttributes))
                return null;

            switch ((ChatReportAttributes)attribute)
            {
                case ChatReportAttributes.TitleObject:
                    return Column(IndexedDataEntity.Chat, IndexedChatAttributes.TitleObject);
                case ChatReportAttributes.StartDate:
                    return Column(IndexedDataEntity.Chat, IndexedChatAttributes.Start);
                case ChatReportAttributes.StartedByName:
                    return Column(c_StartedByAlias, IndexedDataEntity.Actor, IndexedActorAttributes.Name);
                case ChatReportAttributes.ParticipantNames:
                    // The names of the actors whose ids are in the chat's participant array,
                    // sorted and joined with ", ". The result is NULL when no actor matches.
                    return "(SELECT string_agg(" + Column(c_ParticipantAlias, IndexedDataEntity.Actor, IndexedActorAttributes.Name) + ", ', ' ORDER BY " + Column(c_ParticipantAlias, IndexedDataEntity.Actor, IndexedActorAttributes.Name) + ")" +
                           " FROM " + TableName(IndexedDataEntity.Actor) + " AS " + c_ParticipantAlias +
                           " WHERE " + Column(c_ParticipantAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + " = ANY(" + Column(IndexedDataEntity.Chat, IndexedChatAttributes.ParticipantActorIds) + "))";
                case ChatReportAttributes.LastMessageDate:
                    return LastMessageDateExpression();
                case ChatReportAttributes.UnreadMessageCount:
                    // Counts the non-deleted recipient rows of the chat's non-deleted messages
                    // that are addressed to CurrentUserActorId and have no read date. For example,
                    // three messages to the user with one read gives 2.
                    return "(SELECT COUNT(*) FROM " + TableName(BusinessEntity.ChatRecipient) +
                           " JOIN " + TableName(BusinessEntity.ChatMessage) + " ON " + Column(BusinessEntity.ChatMessage, StandardAttributes.Id) + " = " + Column(BusinessEntity.ChatRecipient, ChatRecipientAttributes.ChatMessageId) +
                           " WHERE " + Column(BusinessEntity.ChatMessage, ChatMessageAttributes.ChatId) + " = " + Column(IndexedDataEntity.Chat, StandardAttributes.Id) +
                           " AND " + Column(BusinessEntity.ChatRecipient, ChatRecipientAttributes.ToId) + " = " + qb.FormatParam(CurrentUserActorId) +
                           " AND " + Column(BusinessEntity.ChatRecipient, ChatRecipientAttributes.ReadOn) + " IS NULL" +
                           " AND NOT " + Column(BusinessEntity.ChatRecipient, TrackingAttributes.Deleted) +
                           " AND NOT " + Column(BusinessEntity.ChatMessage, TrackingAttributes.Deleted) + ")";
                case ChatReportAttributes.UserInactive:
                    // bool_or over the user's non-deleted settings for the chat returns NULL when
                    // there are no rows. COALESCE turns that into FALSE, so a user with no setting
                    // counts as active.
                    return "COALESCE((SELECT bool_or(" + Column(BusinessEntity.ChatUserSetting, ChatUserSettingAttributes.Inactive) + ") FROM " + TableName(BusinessEntity.ChatUserSetting) +
                           " WHERE " + Column(BusinessEntity.ChatUserSetting, ChatUserSettingAttributes.ChatId) + " = " + Column(IndexedDataEntity.Chat, StandardAttributes.Id) +
                           " AND " + Column(BusinessEntity.ChatUserSetting, ChatUserSettingAttributes.UserId) + " = " + qb.FormatParam(CurrentUserId) +
                           " AND NOT " + Column(BusinessEntity.ChatUserSetting, TrackingAttributes.Deleted) + "), FALSE)";
                case ChatReportAttributes.MatterId:
                    // Taken from the chat row rather than the joined matter, so the id is still
                    // shown when no indexed matter row matches.
                    return Column(IndexedDataEntity.Chat, IndexedChatAttributes.MatterId);
                case ChatReportAttributes.MatterNumber:
                    return Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Number);
                case ChatReportAttributes.MatterDescription:
                    return Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Description);
                case ChatReportAttributes.MatterEnd:
                    return Column(IndexedDataEntity.Matter, IndexedMatterAttributes.End);
                case ChatReportAttributes.MatterClientName:
                    return Column(c_ClientAlias, IndexedDataEntity.Actor, IndexedActorAttributes.Name);
                case ChatReportAttributes.MatterResponsibleId:
                    return Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ResponsibleId);
                case ChatReportAttributes.MatterResponsibleName:
                    return Column(c_ResponsibleAlias, IndexedDataEntity.Actor, IndexedActorAttributes.Name);
                case ChatReportAttributes.MatterClientResponsibleId:
                    // The client's responsible is the LawyerId of the client actor, the same
                    // column the client-responsible join uses.
                    return Column(c_ClientAlias, IndexedDataEntity.Actor, IndexedActorAttributes.LawyerId);
                case ChatReportAttributes.MatterClientResponsibleName:
                    return Column(c_ClientResponsibleAlias, IndexedDataEntity.Actor, IndexedActorAttributes.Name);
                // Returning null makes BuildAttributeQuery skip the attribute.
                default:
                    return null;
            }
        }

        #endregion Private methods
    }

    #endregion DAChatReport
}
