/*
 * Provides static entry points for chat reports, chat indexing and chat messaging. The report
 * methods (count, load, row indexes, filter sync) each first narrow the requested employee view
 * type to one the current user may use, via GetChatEmployeeViewTypes, then merge filters and extra
 * criteria through BuildCriteria. FixIndexedChats deletes the chat indexes, rebuilds every indexed
 * chat in batches, then recreates the indexes. StartChat, PostMessage and MarkAsRead are meant to
 * run in that order: participants set on a chat become the recipients of each posted message, and
 * each recipient's read time is set separately.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Core.BusinessTools
{
    public static class BTChat	
	{

        /// <summary>
        /// Returns the number of report rows that match the search words, filters and extra
        /// criteria, using the same view-type fallback as LoadChatReport.
        /// </summary>
        public static long CountChatReport(Context context, EmployeeViewType employeeViewType, string[] searchWords = null, FilterCollection filters = null, ICriteria additionalCriteria = null)
        {
            // The list is never empty, because every restriction level adds CurrentUser, so Max()
            // cannot throw here.
            IEnumerable<EmployeeViewType> availableEmployeeViewTypes = GetChatEmployeeViewTypes(context);
            if (!availableEmployeeViewTypes.Contains(employeeViewType))
            {
                // A view type the user may not use is replaced by the available one with the
                // highest enum value, rather than causing an error.
                employeeViewType = availableEmployeeViewTypes.Max();
            }

            ChatReport list = new ChatReport(context);
            list.SearchText = searchWords;
            list.EmployeeViewType = employeeViewType;
            Criteria criteria = BuildCriteria(searchWords, filters, additionalCriteria);
            return list.QueryCount(criteria);
        }

        /// <summary>
        /// Returns null, not an empty report, when the query or load does not return Success, so
        /// callers must check for null.
        /// </summary>
        public static ChatReport LoadChatReport(Context context, EmployeeViewType employeeViewType, SortDescriptor sortDescriptor = null, string[] searchWords = null, FilterCollection filters = null, ICriteria additionalCriteria = null, System.Enum[] attributes = null, int limit = 0, int offset = 0)
        {
			IEnumerable<EmployeeViewType> availableEmployeeViewTypes = GetChatEmployeeViewTypes(context);
			if(!availableEmployeeViewTypes.Contains(employeeViewType))
			{
				employeeViewType = availableEmployeeViewTypes.Max();
			}

			ChatReport result = new ChatReport(context) {SearchText = searchWords, EmployeeViewType = employeeViewType};
            Criteria criteria = BuildCriteria(searchWords, filters, additionalCriteria);
            result.SortDescriptor = sortDescriptor;
            Status loadResult = Status.Success;

            // With attributes, only those columns are queried; otherwise the full report is
            // loaded. Both paths use the same criteria, offset and limit.
            if (attributes != null) loadResult = result.Query(attributes, criteria, offset, limit);
            else loadResult = result.Load(criteria: criteria, offset: offset, limit: limit);
			if(loadResult != Status.Success) result = null;
			return result;
        }

		/// <summary>
		/// Uses the same view type, search text, criteria and sort as LoadChatReport, so the
		/// indexes returned for rows matching selectionCriteria line up with the rows that method
		/// loads.
		/// </summary>
		public static List<int> GetChatReportIndexes(Context context, EmployeeViewType employeeViewType, ICriteria selectionCriteria, SortDescriptor sortDescriptor = null, string[] searchWords = null, FilterCollection filters = null, ICriteria additionalCriteria = null, System.Enum idAttribute = null)
        {
			IEnumerable<EmployeeViewType> availableEmployeeViewTypes = GetChatEmployeeViewTypes(context);
			if(!availableEmployeeViewTypes.Contains(employeeViewType))
			{
				employeeViewType = availableEmployeeViewTypes.Max();
			}

			ChatReport result = new ChatReport(context) {SearchText = searchWords, EmployeeViewType = employeeViewType};
            Criteria criteria = BuildCriteria(searchWords, filters, additionalCriteria);
            result.SortDescriptor = sortDescriptor;
            return result.GetIndexes(selectionCriteria, criteria);
        }

        /// <summary>
        /// Does nothing when the permission manager reports that the user cannot read chats, so the
        /// filters are left as they were.
        /// </summary>
        public static void SyncFilters(Context context, EmployeeViewType employeeViewType, FilterCollection filters, string[] searchWords = null, ICriteria additionalCriteria = null, bool syncWithSearchWordsOnly = true)
        {
			if (Singleton<PermissionManager>.Instance.CouldHaveAccess(typeof(Chat), BTFeaturePermission.Actions.Read, context))
			{
				IEnumerable<EmployeeViewType> availableEmployeeViewTypes = GetChatEmployeeViewTypes(context);
				if(!availableEmployeeViewTypes.Contains(employeeViewType))
				{
					employeeViewType = availableEmployeeViewTypes.Max();
				}
				DAChatReport dataAccess = new DAChatReport(context.Storage);
				dataAccess.CurrentUserId = context.CurrentLoginId;
                dataAccess.CurrentUserActorId = context.GetCurrentUserActorId();
                // A null result from GetVisibleActorIds is passed through unchanged when the
                // combined restriction is NoRestriction.
                dataAccess.RestrictedActorIds = GetVisibleActorIds(context, employeeViewType);
				dataAccess.SearchText = searchWords;
				// When syncWithSearchWordsOnly is true, the filters are left out of the criteria,
				// so filter values are synced against the search words and extra criteria only.
				ICriteria criteria = BuildCriteria(searchWords, (syncWithSearchWordsOnly) ? null : filters, additionalCriteria);
				BTFilter.SyncFilters(dataAccess, criteria, filters, context);
			}
		}

		/// <summary>
		/// Joins the non-null parts with AND and returns null rather than an empty Criteria when
		/// nothing was added, which callers pass straight to the query.
		/// </summary>
		public static Criteria BuildCriteria(string[] searchWords, FilterCollection filters, ICriteria additionalCritria)
		{
			Criteria criteria = new Criteria();
			if (searchWords != null)
			{
				foreach (string searchWord in searchWords.Where(x => !string.IsNullOrWhiteSpace(x)))
				{
					Criteria subCriteria = new Criteria();
					criteria.Add(subCriteria, Criteria.LogicalOperartors.And);
				}
			}
			if (filters != null)
			{
				criteria.Add(filters.ToCriteria(), Criteria.LogicalOperartors.And);
			}
			if (additionalCritria != null)
			{
				criteria.Add(additionalCritria, Criteria.LogicalOperartors.And);
			}
			if (!criteria.IsEmpty) return criteria;
			else return null;
		}

        /// <summary>
        /// Joins the matter actor and bureau restriction, the employee matter visibility
        /// restriction, and the excluded indexed matter types into one criteria.
        /// </summary>
        public static ICriteria GetChatReportDefaultCriteria(Context context)
        {
            ICriteria restrictionCriteria = AppendMatterRestrictionCriteria(context);
            ICriteria visibilityCriteria = BTMatter.GetEmployeeMatterRestrictionCriteria(context);
            ICriteria matterTypeCriteria = BTMatter.GetNotAllowedIndexedMatterTypeCriteria(context, false, false);
            return BTCriteria.JoinCriteria(new ICriteria[] { restrictionCriteria, matterTypeCriteria, visibilityCriteria });
        }

        public static int[] GetVisibleActorIds(Context context, EmployeeViewType viewType)
        {
            // The view type's restriction is combined with the user's chat restriction, and the
            // stricter one wins. For example, choosing All when the chat restriction is
            // CurrentUserOnly still limits the result to the current user's actors.
            RestrictionLevel permissionRestrictionLevel = BTUserLogin.RestrictionFromEmployeeViewType(viewType);
            permissionRestrictionLevel = BTUserLogin.GetMostRestrictiveLevel(permissionRestrictionLevel, context.GetCurrentRestrictionChat());

            // Returns null when the combined level is NoRestriction; otherwise returns the actor
            // ids the permission manager derives from that level.
            if (permissionRestrictionLevel != RestrictionLevel.NoRestriction)
            {
                return Singleton<PermissionManager>.Instance.GetActorIdsFromRestriction(permissionRestrictionLevel, context).ToArray();
            }
            return null;
        }

        public static IEnumerable<EmployeeViewType> GetChatEmployeeViewTypes(Context context)
        {
			// The general and chat restrictions are combined, and the stricter one decides which
			// view types are offered.
			RestrictionLevel maxRestrictionLevel = BTUserLogin.GetMostRestrictiveLevel(context.GetCurrentRestriction(), context.GetCurrentRestrictionChat());
			bool isMultiBureau = BTInfoBureau.IsMultiBureau(context);
            List<EmployeeViewType> viewTypes = new List<EmployeeViewType>();
            switch (maxRestrictionLevel)
            {
                case RestrictionLevel.CurrentUserOnly:
                    viewTypes.Add(EmployeeViewType.CurrentUser);
                    break;
                case RestrictionLevel.CurrentUserAndColleaguesOnly:
                    viewTypes.Add(EmployeeViewType.CurrentUser);
                    viewTypes.Add(EmployeeViewType.Team);
                    break;
                case RestrictionLevel.CurrentInfoBureauOnly:
                    viewTypes.Add(EmployeeViewType.CurrentUser);
                    viewTypes.Add(EmployeeViewType.Team);
                    // InfoBureau is offered only when more than one bureau exists.
                    if (isMultiBureau) viewTypes.Add(EmployeeViewType.InfoBureau);
                    break;
                default:
                    viewTypes.Add(EmployeeViewType.CurrentUser);
                    viewTypes.Add(EmployeeViewType.Team);
                    if (isMultiBureau) viewTypes.Add(EmployeeViewType.InfoBureau);
                    viewTypes.Add(EmployeeViewType.All);
                    break;
            }
            return viewTypes;
        }

        public static Status DeleteChatIndexes(Context context)
        {
            DAIndexedChat dataAccess = new DAIndexedChat(context.Storage);
            return dataAccess.DeleteIndexes();
        }

        public static Status CreateChatIndexes(Context context)
        {
            DAIndexedChat dataAccess = new DAIndexedChat(context.Storage);
            return dataAccess.CreateIndexes();
        }

        /// <summary>
        /// Deletes the indexes first and stops with that status if the delete fails. Otherwise it
        /// rebuilds an indexed chat for every chat and returns the status of recreating the
        /// indexes.
        /// </summary>
        public static Status FixIndexedChats(Context context, Types.IJCProgress progress)
        {
			Status result = Status.Success;
			result = DeleteChatIndexes(context);
			if (result == Status.Success)
			{
				uint batchSize = 999;
				if (progress != null)
				{
					progress.Reset(CoreStrings.StepAppOptimization);
					progress.IncrementValue(null, "Mise à jour des conversations chat indexées..");
				}

				ChatCollection chats = new ChatCollection(context);
				long itemCount = chats.QueryCount();
				if (progress != null)
				{
					progress.Value = 0;
					progress.Maximum = itemCount;
				}
				// One extra pass covers the remainder. For example, 2000 chats give 2000/999 + 1 =
				// 3 passes at offsets 0, 999 and 1998; exactly 999 chats give 2 passes, and the
				// second loads nothing.
				int iterationCount = (int)(itemCount / batchSize) + 1;
				for (int i = 0; i < iterationCount; i++)
				{
					// Sorting by ascending Id keeps the offset paging stable, so no chat is
					// skipped or loaded twice between batches.
					ChatCollection loadedChats = new ChatCollection(context)
					{
						SortDescriptor = { { BusinessEntity.Chat, StandardAttributes.Id, SortOrder.Ascending, SortNullOptions.Default } }
					};
					Status loadResult = loadedChats.Load(offset: (uint)i * batchSize, limit: batchSize);
					// Participants are loaded and assigned before syncing, so each indexed chat is
					// built with its participant data.
					ChatParticipantCollection participants = loadedChats.LoadParticipants();
					loadedChats.AssignParticipants(participants);
					foreach (Chat chat in loadedChats)
					{
						// Reuses the indexed chat the creator returns for this id and creates a
						// new one when it returns null.
						IndexedChat indexedChat = Singleton<IndexedChatCreator>.Instance.Create(chat.Id, context) ?? new IndexedChat(context);
						indexedChat.SyncFrom(chat);
						if (progress != null) progress.Value += 1;
					}
				}
				result = CreateChatIndexes(context);
			}

            return result;
        }

		/// <summary>
		/// On a failed save, createdChat is null and the save status is returned.
		/// </summary>
		public static Status StartChat(Context context, string titleObject, int matterId, int fromActorId, IEnumerable<int> toActorIds, out Chat createdChat)
		{
			Chat chat = new Chat(context);
			chat.MatterId = matterId;
			chat.StartedById = fromActorId;
			chat.TitleObject = titleObject;

			// The HashSet includes the starter exactly once even if toActorIds repeats ids or
			// contains the starter. For example, from 5 and to [5, 7, 7] gives participants 5 and
			// 7.
			HashSet<int> allParticipantIds = new HashSet<int>();
			allParticipantIds.Add(fromActorId);
			if (toActorIds != null) allParticipantIds.AddRange(toActorIds);
			
			foreach (int participantActorId in allParticipantIds)
			{
				chat.Participants.Add(new ChatParticipant(chat.Context) { ActorId = participantActorId });
            }

			Status result = chat.Save();
			if (result != Status.Success)
			{
				createdChat = null;
				return result;
			}

			createdChat = chat;
			return result;
		}

		/// <summary>
		/// Uses chat.Participants as it currently stands, so participants must already be loaded
		/// for the recipients to be complete.
		/// </summary>
		public static Status PostMessage(this Chat chat, int fromActorId, string message, out ChatMessage createdMessage)
		{
			ChatMessage chatMessage = new ChatMessage(chat.Context);
			chatMessage.ChatRef = chat;
			chatMessage.FromId = fromActorId;
			chatMessage.Content = message;
			AddRecipients(chatMessage);
			Status result = chatMessage.Save();
			if (result != Status.Success)
			{
				createdMessage = null;
				return result;
			}

			// Chat settings for the participants are activated only after the message saves
			// successfully.
			DAChatUserSetting chatSettingDataAccess = new DAChatUserSetting(chat.Context.Storage);
			chatSettingDataAccess.ActivateChatForParticipants(chat.Id);

			createdMessage = chatMessage;
			return result;
		}

		/// <summary>
		/// Sets the read time, in local time, on the first recipient whose ToId matches and saves
		/// the message. Returns Success without saving when no recipient matches.
		/// </summary>
		public static Status MarkAsRead(this ChatMessage chatMessage, int toActorId)
		{
			Status result = Status.Success;
			ChatRecipient recipient = chatMessage.Recipients.FirstOrDefault(x => x.ToId == toActorId);
			if (recipient != null)
			{
				recipient.ReadOn = DateTime.Now;
				result = chatMessage.Save();
			}
			return result;
		}

		public static IEnumerable<ChatRecipient> GetUnreadChatRecipients(int? delayInMinutes, Context context)
		{
			return GetUnreadChatRecipients(delayInMinutes, null, context);
		}

		/// <summary>
		/// Returns null, not an empty collection, when loading fails. The two delay values are
		/// passed unchanged to the collection's load.
		/// </summary>
		public static IEnumerable<ChatRecipient> GetUnreadChatRecipients(int? delayInMinutes, int? maxDelayInMinutes, Context context)
		{
			ChatRecipientCollection recipients = new ChatRecipientCollection(context);
			Status loadResult = recipients.LoadUnreadChatRecipients(delayInMinutes, maxDelayInMinutes);
			if (loadResult != Status.Success) return null;
			return recipients;
		}

		/// <summary>
		/// Returns null for a null or empty id array, so no selection criterion is applied. With
		/// useReportAttributes, the entity is left null so the id attribute refers to the report's
		/// own columns.
		/// </summary>
		public static ICriteria GetChatSelectionCriteria(int[] selectedIds, bool exclude, bool useReportAttributes = false)
		{
			if (selectedIds != null && selectedIds.Length > 0)
			{
				if(useReportAttributes) return new Criterion(null, StandardAttributes.Id, selectedIds, (exclude) ? Criterion.Operators.NotIn : Criterion.Operators.In);
				else return new Criterion(BusinessEntity.Chat, StandardAttributes.Id, selectedIds, (exclude) ? Criterion.Operators.NotIn : Criterion.Operators.In);
			}
			return null;
		}

		private static void AddRecipients(ChatMessage message)
		{
			// The sender is never a recipient of their own message; every other participant gets
			// one recipient record.
			foreach (ChatParticipant participant in message.ChatRef.Participants.Where(x => x.ActorId != message.FromId))
			{
				ChatRecipient recipient = new ChatRecipient(message.Context);
				recipient.ChatMessageRef = message;
				recipient.ToId = participant.ActorId;
				message.Recipients.Add(recipient);
			}
		}

		/// <summary>
		/// Column references are built as "table.column" from the storage mappings of the indexed
		/// chat and matter tables, then handed to the permission manager. Its actor and bureau
		/// restrictions are then joined.
		/// </summary>
		private static ICriteria AppendMatterRestrictionCriteria(Context context)
		{
			StorageAttributesMapper indexedChatAttributes = context.Storage.GetAttributesMapping(IndexedDataEntity.Chat);
            StorageAttributesMapper indexedMatterAttributes = context.Storage.GetAttributesMapping(IndexedDataEntity.Matter);
            ICriteria actorCriteria = Singleton<PermissionManager>.Instance.AppendAuthorizedMatterActor(
                new Criteria(),
                context.Storage.TableName(IndexedDataEntity.Chat) + "." + indexedChatAttributes.Get(IndexedChatAttributes.MatterId), 
                context.Storage.TableName(IndexedDataEntity.Matter) + "." + indexedMatterAttributes.Get(IndexedMatterAttributes.IsRestricted), context);
			ICriteria bureauIdCriteria = Singleton<PermissionManager>.Instance.GetBureauIdsRestriction(context, context.Storage.TableName(IndexedDataEntity.Matter) + "." + indexedMatterAttributes.Get(IndexedMatterAttributes.InfoBureauId));
            return BTCriteria.JoinCriteria(new ICriteria[] { actorCriteria, bureauIdCriteria });
        }
	}
}
