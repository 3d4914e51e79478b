/*
 * Defines business schema version 1.43 as a subclass of 1.42. It registers a chat user setting
 * table, supplies the 1.43 tables script and adds a title_object column to the chat mapping. The
 * new table maps id, the tracking columns, chat id, user id and an inactive flag.
 */
using System;
using OBVATO.Core.DataAccess.Schema.Business;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities;
using OBVATO.Utilities.Data;
using OBVATO.Utilities.Logging;
using OBVATO.Core.Common;
using Version = System.Version;

namespace OBVATO.Core.DataAccess
{
	internal class DABusinessSchema_1_43 : DABusinessSchema_1_42
	{
		#region Public Constructors

		/// <summary>
		/// Pins the version at 1.43; both constructor paths reach the registration below.
		/// </summary>
		public DABusinessSchema_1_43(DbStorage storage)
			: this(new Version(1, 43), storage)
		{ }

		#endregion Public Constructors

		#region Protected Constructors

		public DABusinessSchema_1_43(Version version, DbStorage storage)
			: base(version, storage)
		{
			// Registered in the constructor, so subclasses inherit the table. The virtual method
			// group means a subclass override of BuildChatUserSettingMapping is the one that runs.
			RegisterTable(BusinessEntity.ChatUserSetting, "business.chat_user_setting", BuildChatUserSettingMapping);
		}

		#endregion Protected Constructors

		#region Private Methods
		protected override QueryBuilder BuildCreateQuery()
		{
			// Returns only the 1.43 tables resource, without the 1.42 tables or data scripts.
			return Storage.CreateQueryBuilder() + BusinessSchemaRes_1_43.tables;
		}

		protected override void BuildChatMapping(StorageAttributesMapper mapper)
		{
			// Base chat columns are mapped first, and title_object is added after them.
			base.BuildChatMapping(mapper);

			mapper.AddMapping(ChatAttributes.TitleObject, "title_object");
		}

		protected virtual void BuildChatUserSettingMapping(StorageAttributesMapper mapper)
		{
			// A new mapping with no base call. It maps id first, then the columns from the
			// inherited AddTrackingMappings helper, then the setting columns.
			mapper.AddMapping(StandardAttributes.Id, "id");
			AddTrackingMappings(mapper);
			mapper.AddMapping(ChatUserSettingAttributes.ChatId, "chat_id");
			mapper.AddMapping(ChatUserSettingAttributes.UserId, "user_id");
			mapper.AddMapping(ChatUserSettingAttributes.Inactive, "inactive");
		}
		#endregion Protected Methods

		#region Private Properties

		private Logger Log
		{
			get { return m_logger ?? (m_logger = Logger.GetLogger(typeof(DABusinessSchema_1_43).FullName)); }
		}
		private Logger m_logger;

		#endregion Private Properties
	}
}
