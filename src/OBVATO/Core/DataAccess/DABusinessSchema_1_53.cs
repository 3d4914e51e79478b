/*
 * Extends the id number mapping for version 1.53 with a validity period and a jurisdiction, and
 * returns that version's create script. No tables are registered.
 */
namespace OBVATO.Core.DataAccess
{
	using System;
	using OBVATO.Core.DataObjects;
	using OBVATO.Core.Storage;
	using OBVATO.Utilities.Logging;
	using OBVATO.Core.DataAccess.Schema.Business;

	internal class DABusinessSchema_1_53 : DABusinessSchema_1_52
	{
		private Logger m_logger = null;

		public DABusinessSchema_1_53(DbStorage storage) :
			this(new Version(1, 53), storage)
		{
		}

		public DABusinessSchema_1_53(Version version, DbStorage storage) :
			base(version, storage)
		{
		}

		protected override QueryBuilder BuildCreateQuery()
		{
			return this.Storage.CreateQueryBuilder() +
				BusinessSchemaRes_1_53.tables;
		}

		protected override void BuildIdNumberMapping(StorageAttributesMapper mapper)
		{
			base.BuildIdNumberMapping(mapper);
			// Start and end come from the shared lifetime attributes but are stored as start_date
			// and end_date in this table.
			mapper.AddMapping(LifetimeAttributes.Start, "start_date");
			mapper.AddMapping(LifetimeAttributes.End, "end_date");
			mapper.AddMapping(IdNumberAttributes.JurisdictionId, "jurisdiction_id");
		}

		private Logger Log
		{
			get
			{
				if (m_logger == null)
				{
					m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DABusinessSchema_1_53");
				}
				return m_logger;
			}
		}

	}

}
