/*
 * Schema version 1.20 adds four chat tables: chats, their messages, participants and recipients.
 * The constructor registers each one with a table name and a virtual mapping builder. As the
 * mapped columns show, messages point to a chat by chat_id and recipients point to a message by
 * chat_message_id. From this version on, the create script appends only the tables resource, with
 * no data resource as in 1.18 and 1.19.
 */
namespace OBVATO.Core.DataAccess
{
	using OBVATO.Utilities.Logging;
	using System;
	using OBVATO.Core.DataObjects;
	using OBVATO.Core.Storage;

	#region DABusinessSchema_1_20 

	internal class DABusinessSchema_1_20 : OBVATO.Core.DataAccess.DABusinessSchema_1_19
	{
		#region Constructors and destructor

		public DABusinessSchema_1_20(OBVATO.Core.Storage.DbStorage storage) :
			this(new System.Version(1, 20), storage)
		{
		}

		/// <summary>
		/// These registrations run after the 1.19 constructor has registered the form tables,
		/// because base constructors finish first.
		/// </summary>
		public DABusinessSchema_1_20(System.Version version, OBVATO.Core.Storage.DbStorage storage) :
			base(version, storage)
		{
			RegisterTable(BusinessEntity.Chat, "business.chat", this.BuildChatMapping);
			RegisterTable(BusinessEntity.ChatMessage, "business.chat_message", this.BuildChatMessageMapping);
			RegisterTable(BusinessEntity.ChatParticipant, "business.chat_participant", this.BuildChatParticipantMapping);
			// The builder is bound as a virtual method, so the 1.26 override that adds is_notified
			// is the one used for this table.
			RegisterTable(BusinessEntity.ChatRecipient, "business.chat_recipient", this.BuildChatRecipientMapping);
		}

		protected override OBVATO.Core.DataObjects.QueryBuilder BuildCreateQuery()
		{
			return (this.Storage.CreateQueryBuilder() +
			        OBVATO.Core.DataAccess.Schema.Business.BusinessSchemaRes_1_20.tables);
		}

		protected virtual void BuildChatMapping(StorageAttributesMapper mapper)
		{
			mapper.AddMapping(OBVATO.Core.DataObjects.StandardAttributes.Id, "id");
			this.AddTrackingMappings(mapper);
			mapper.AddMapping(OBVATO.Core.DataObjects.ChatAttributes.MatterId, "matter_id");
			mapper.AddMapping(OBVATO.Core.DataObjects.ChatAttributes.ActivityId, "activity_id");
			mapper.AddMapping(OBVATO.Core.DataObjects.ChatAttributes.StartedById, "started_by_id");
			// The End attribute is stored in the end_time column, not in a column named end.
			mapper.AddMapping(OBVATO.Core.DataObjects.ChatAttributes.End, "end_time");
		}

		protected virtual void BuildChatMessageMapping(StorageAttributesMapper mapper)
		{
			mapper.AddMapping(OBVATO.Core.DataObjects.StandardAttributes.Id, "id");
			this.AddTrackingMappings(mapper);
			mapper.AddMapping(OBVATO.Core.DataObjects.ChatMessageAttributes.ChatId, "chat_id");
			mapper.AddMapping(OBVATO.Core.DataObjects.ChatMessageAttributes.FromId, "from_id");
			mapper.AddMapping(OBVATO.Core.DataObjects.ChatMessageAttributes.Content, "content");
		}

		protected virtual void BuildChatParticipantMapping(StorageAttributesMapper mapper)
		{
			mapper.AddMapping(OBVATO.Core.DataObjects.StandardAttributes.Id, "id");
			this.AddTrackingMappings(mapper); 
			mapper.AddMapping(OBVATO.Core.DataObjects.ChatParticipantAttributes.ChatId, "chat_id");
			mapper.AddMapping(OBVATO.Core.DataObjects.ChatParticipantAttributes.ActorId, "actor_id"); 
		}

		protected virtual void BuildChatRecipientMapping(StorageAttributesMapper mapper)
		{
			mapper.AddMapping(OBVATO.Core.DataObjects.StandardAttributes.Id, "id");
			this.AddTrackingMappings(mapper);
			mapper.AddMapping(OBVATO.Core.DataObjects.ChatRecipientAttributes.ChatMessageId, "chat_message_id");
			mapper.AddMapping(OBVATO.Core.DataObjects.ChatRecipientAttributes.ToId, "to_id");
			mapper.AddMapping(OBVATO.Core.DataObjects.ChatRecipientAttributes.ReadOn, "read_on");
		}

		#endregion

		#region Properties

		/// <summary>
		/// Each version class has its own private logger, separate from those of its base classes.
		/// It is created on the first read and reused after that.
		/// </summary>
		private OBVATO.Utilities.Logging.Logger Log
		{
			get
			{
				if (m_logger == null)
				{
					m_logger = OBVATO.Utilities.Logging.Logger.GetLogger(
						"OBVATO.Core.DataAccess.DABusinessSchema_1_20");
				}

				return m_logger;
			}
		}

		#endregion

		#region Fields

		private OBVATO.Utilities.Logging.Logger m_logger;

		#endregion
	}

	#endregion
}
