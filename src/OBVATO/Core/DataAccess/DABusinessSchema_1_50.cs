/*
 * Adds the external actor table to the 1.49 schema. Its mapping ties an actor id and name to an
 * external id and source, and also stores metadata and a search string. Id and tracking columns
 * are mapped first, as in the other tables.
 */
namespace OBVATO.Core.DataAccess
{
	using System;
	using OBVATO.Core.DataObjects;
	using OBVATO.Core.Storage;
	using OBVATO.Utilities.Logging;
	using OBVATO.Core.DataAccess.Schema.Business;

	internal class DABusinessSchema_1_50 : DABusinessSchema_1_49
	{
		private Logger m_logger = null;

		/// <summary>
		/// Fixes the version at 1.50; subclasses use the other constructor to pass their own
		/// version.
		/// </summary>
		public DABusinessSchema_1_50(DbStorage storage) :
			this(new Version(1, 50), storage)
		{
		}

		public DABusinessSchema_1_50(Version version, DbStorage storage) :
			base(version, storage)
		{
			this.RegisterTable(BusinessEntity.ExternalActor, "business.external_actor",
				new Action<StorageAttributesMapper>(this.BuildExternalActorMapping));
		}

		protected override QueryBuilder BuildCreateQuery()
		{
			return this.Storage.CreateQueryBuilder() +
				BusinessSchemaRes_1_50.tables;
		}

		protected virtual void BuildExternalActorMapping(StorageAttributesMapper mapper)
		{
			mapper.AddMapping(StandardAttributes.Id, "id");
			this.AddTrackingMappings(mapper);
			mapper.AddMapping(ExternalActorAttributes.ActorId, "actor_id");
			mapper.AddMapping(ExternalActorAttributes.ActorName, "actor_name");
			mapper.AddMapping(ExternalActorAttributes.ExternalId, "external_id");
			mapper.AddMapping(ExternalActorAttributes.MetaData, "metadata");
			mapper.AddMapping(ExternalActorAttributes.SearchString, "search_string");
			// The Source attribute is stored in the external_source column, not in a column named
			// source.
			mapper.AddMapping(ExternalActorAttributes.Source, "external_source");
		}

		private Logger Log
		{
			get
			{
				if (m_logger == null)
				{
					m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DABusinessSchema_1_50");
				}
				return m_logger;
			}
		}

	}
}
