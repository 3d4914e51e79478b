using OBVATO.Core.DataAccess.Schema.Matter;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess {
	/// <summary>
	/// Data Access Schema for MatterEntity, version 1.32.
	/// </summary>
	public class DAMatterSchema_1_32 : DAMatterSchema_1_31 {
		/// <summary>
		/// Constructor. Set <see cref="System.Version"/> to 1.32.
		/// </summary>
		/// <param name="storage">The DbStorage.</param>
		public DAMatterSchema_1_32(DbStorage storage) : this(storage, new Version(1, 32))
        { }

		/// <summary>
		/// Constructor. Set the <see cref="System.Version"/>.
		/// </summary>
		/// <param name="version">The version.</param>
		/// <param name="storage">The DbStorage.</param>
		public DAMatterSchema_1_32(DbStorage storage, Version version) : base(storage, version)
		{
			// Registering the table in the constructor ties business.entity_invite to its mapping
			// builder from 1.32 on.
			RegisterTable(MatterEntity.EntityInvite, "business.entity_invite", BuildEntityInviteMapping);
		}

		/// <summary>
		/// Build EntityInvite AttributesMapper.
		/// </summary>
		/// <param name="mapper">The AttributesMapper to build.</param>
		protected virtual void BuildEntityInviteMapping(StorageAttributesMapper mapper) {
			//Standard
			mapper.AddMapping(StandardAttributes.Id, "id");
			//Tracking
			AddTrackingMappings(mapper);
			//EntityInvite
			mapper.AddMapping(EntityInviteAttributes.MatterId, "matter_id");
			// Each column name must match the 1.32 table script. A mismatch breaks reads and
			// writes of that attribute.
			mapper.AddMapping(EntityInviteAttributes.ActorId, "actor_id");
			mapper.AddMapping(EntityInviteAttributes.EntityTemplateId, "entity_template_id");
			mapper.AddMapping(EntityInviteAttributes.EntityKey, "entity_key");
			mapper.AddMapping(EntityInviteAttributes.Email, "email");
			mapper.AddMapping(EntityInviteAttributes.InvitationStatus, "invitation_status");
			mapper.AddMapping(EntityInviteAttributes.SendEmailJobId, "send_email_job_id");
			mapper.AddMapping(EntityInviteAttributes.ActionKey, "action_key");
			// Lifetime
			AddLifetimeMappings(mapper);
		}

		/// <summary>
		/// Create build query.
		/// </summary>
		/// <returns>Returns the created build query.</returns>
		protected override QueryBuilder BuildCreateQuery()
		{
			// The 1.32 script is expected to create business.entity_invite.
			return Storage.CreateQueryBuilder() + MatterSchemaRes_1_32.tables;
		}

		/// <summary>
		/// Logger.
		/// </summary>
		private Logger Log
		{
			// The logger is fetched once and reused.
			get
			{
				if (m_logger == null)
					m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAMatterSchema_1_32");
				return m_logger;
			}
		}
		private Logger m_logger;
	}
}
