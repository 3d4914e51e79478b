/*
 * Adds the conflict status table to the 2.1.1 schema, mapping an id, the shared tracking columns,
 * an actor id, a matter id and a state. The table is registered in the constructor through a
 * delegate to a virtual mapping method, and BuildCreateQuery returns this version's create script.
 */
namespace OBVATO.Core.DataAccess
{
	using System;
	using OBVATO.Core.DataObjects;
	using OBVATO.Core.Storage;
	using OBVATO.Utilities.Logging;
	using OBVATO.Core.DataAccess.Schema.Business;

	internal class DABusinessSchema2_1_2 : DABusinessSchema2_1_1
	{
		private Logger m_logger = null;

		public DABusinessSchema2_1_2(Version version, DbStorage storage) :
			this(typeof(BusinessEntity2), DABusinessSchema2_1_0.c_name, version, storage)
		{
		}

		public DABusinessSchema2_1_2(Type schemaType, String name, Version version, DbStorage storage) :
			base(schemaType, name, version, storage)
		{
			this.RegisterTable(BusinessEntity2.ConflictStatus, "business.conflict_status",
				new Action<StorageAttributesMapper>(this.BuildConflictStatusMapping));
		}

		/// <summary>
		/// Pins the version to 1.2 and keeps the inherited 2.1 schema name and entity type.
		/// </summary>
		public DABusinessSchema2_1_2(DbStorage storage) :
			this(new Version(1, 2), storage)
		{
		}

		protected virtual void BuildConflictStatusMapping(StorageAttributesMapper mapper)
		{
			mapper.AddMapping(StandardAttributes.Id, "id");
			this.AddTrackingMappings(mapper);
			mapper.AddMapping(ConflictStatusAttributes.ActorId, "actor_id");
			mapper.AddMapping(ConflictStatusAttributes.MatterId, "matter_id");
			// The State attribute is stored in the state_id column.
			mapper.AddMapping(ConflictStatusAttributes.State, "state_id");
		}

		protected override QueryBuilder BuildCreateQuery()
		{
			return this.Storage.CreateQueryBuilder() + BusinessSchemaRes2_1_2.tables;
		}

		private Logger Log
		{
			get
			{
				if (m_logger == null)
				{
					m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DABusinessSchema2_1_2");
				}
				return m_logger;
			}
		}
	}
}
