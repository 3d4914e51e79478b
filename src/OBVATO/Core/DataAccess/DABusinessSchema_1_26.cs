/*
 * Schema version 1.26 adds an is_notified column to chat recipients and uses the 1.26 tables
 * resource for its create script. Like the earlier versions, it inherits every table registration
 * from its bases.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    using OBVATO.Utilities.Logging;
	using System;
	using OBVATO.Utilities;
	using OBVATO.Core.DataObjects;
	using OBVATO.Core.Storage;

	#region DABusinessSchema_1_26 class

	internal class DABusinessSchema_1_26 : OBVATO.Core.DataAccess.DABusinessSchema_1_25
	{
		#region Constructors and destructor

		/// <summary>
		/// Passes version 1.26 to the second constructor, which subclasses can call with a later
		/// version.
		/// </summary>
		public DABusinessSchema_1_26(DbStorage storage) :
			this(new System.Version(1, 26), storage)
		{
		}

		public DABusinessSchema_1_26(System.Version version, DbStorage storage) :
			base(version, storage)
		{
			
		}

		#endregion

		#region Overrides of DABusinessSchema_1_0_0

		protected override QueryBuilder BuildCreateQuery()
		{
			return (this.Storage.CreateQueryBuilder() +
			        OBVATO.Core.DataAccess.Schema.Business.BusinessSchemaRes_1_26.tables);
		}

		protected override void BuildChatRecipientMapping(StorageAttributesMapper mapper)
		{
			// The recipient columns from 1.20 (id, tracking, chat_message_id, to_id, read_on) are
			// mapped before is_notified.
			base.BuildChatRecipientMapping(mapper);
			mapper.AddMapping(OBVATO.Core.DataObjects.ChatRecipientAttributes.IsNotified, "is_notified");
		}
		#endregion

		#region Properties

		private OBVATO.Utilities.Logging.Logger Log
		{
			get
			{
				if (m_logger == null)
				{
					m_logger = OBVATO.Utilities.Logging.Logger.GetLogger(
						"OBVATO.Core.DataAccess.DABusinessSchema_1_26");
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
