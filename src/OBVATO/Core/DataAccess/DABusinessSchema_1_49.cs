/*
 * Registers the authorized actor table on top of the 1.48 schema, mapping id, tracking columns, a
 * target actor id, a login actor id and an exclusion flag. Otherwise it only fixes the version at
 * 1.49 and returns the matching create script.
 */
namespace OBVATO.Core.DataAccess
{
	using System;
	using OBVATO.Core.DataObjects;
	using OBVATO.Core.Storage;
	using OBVATO.Utilities.Logging;
	using OBVATO.Core.DataAccess.Schema.Business;

	internal class DABusinessSchema_1_49 : DABusinessSchema_1_48
	{
		private Logger m_logger = null;

		public DABusinessSchema_1_49(DbStorage storage) :
			this(new Version(1, 49), storage)
		{
		}

		public DABusinessSchema_1_49(Version version, DbStorage storage) :
			base(version, storage)
		{
			this.RegisterTable(BusinessEntity.AuthorizedActor, "business.authorized_actor",
				new Action<StorageAttributesMapper>(this.BuildAuthorizedActorMapping));
		}

		protected override QueryBuilder BuildCreateQuery()
		{
			return this.Storage.CreateQueryBuilder() +
				BusinessSchemaRes_1_49.tables;
		}

		/// <summary>
		/// Virtual like the other table mappings here, so a later version can call base and append
		/// columns, as 1.52 does for form groups.
		/// </summary>
		protected virtual void BuildAuthorizedActorMapping(StorageAttributesMapper mapper)
		{
			mapper.AddMapping(StandardAttributes.Id, "id");
			this.AddTrackingMappings(mapper);
			mapper.AddMapping(AuthorizedActorAttributes.TargetActorId, "target_actor_id");
			mapper.AddMapping(AuthorizedActorAttributes.LoginActorId, "login_actor_id");
			mapper.AddMapping(AuthorizedActorAttributes.IsExclusion, "is_exclusion");
		}

		private Logger Log
		{
			get
			{
				if (m_logger == null)
				{
					m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DABusinessSchema_1_49");
				}
				return m_logger;
			}
		}

	}

}
