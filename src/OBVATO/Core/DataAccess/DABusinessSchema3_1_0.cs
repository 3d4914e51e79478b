/*
 * Starts a third business schema series directly on DASchema, with its own schema name and
 * BusinessEntity3 as the entity type. Its one registered table maps marital status and a spouse
 * actor id for physical actors. BuildCreateQuery supplies the 1.0 create script.
 */
namespace OBVATO.Core.DataAccess
{
	using System;
	using OBVATO.Core.DataObjects;
	using OBVATO.Core.Storage;
	using OBVATO.Utilities.Logging;
	using OBVATO.Core.DataAccess.Schema.Business;

	internal class DABusinessSchema3_1_0 : DASchema
	{
		/// <summary>
		/// Schema name handed to the base constructor for every instance of this class.
		/// </summary>
		public static String c_name = @"business\3";
		private Logger m_logger = null;

		public DABusinessSchema3_1_0(Version version, DbStorage storage) :
			base(typeof(BusinessEntity3), c_name, version, storage)
		{
			this.RegisterTable(
				BusinessEntity3.PhysicalActorAttributes,
				@"business.physical_actor",
				new Action<StorageAttributesMapper>(this.BuildPhysicalActorMapping));
		}

		public DABusinessSchema3_1_0(DbStorage storage) :
			this(new Version(1, 0), storage)
		{
		}

		/// <summary>
		/// Virtual, so a subclass override is what the delegate registered in the constructor runs.
		/// </summary>
		protected virtual void BuildPhysicalActorMapping(StorageAttributesMapper mapper)
		{
			mapper.AddMapping(PhysicalActorAttributes2.MaritalStatus, "marital_status");
			mapper.AddMapping(PhysicalActorAttributes2.SpouseActorId, "spouse_actor_id");
		}

		protected override QueryBuilder BuildCreateQuery()
		{
			return this.Storage.CreateQueryBuilder() + BusinessSchemaRes3_1_0.tables;
		}

		private Logger Log
		{
			get
			{
				if (m_logger == null)
				{
					m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DABusinessSchema3_1_0");
				}
				return m_logger;
			}
		}
	}
}
