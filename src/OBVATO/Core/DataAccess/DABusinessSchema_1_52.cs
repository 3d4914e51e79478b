/*
 * Keeps the 1.51 tables and appends an attribution failed email column to the form group mapping
 * introduced in 1.48, with the 1.52 create script.
 */
namespace OBVATO.Core.DataAccess
{
	using System;
	using OBVATO.Core.DataObjects;
	using OBVATO.Core.Storage;
	using OBVATO.Utilities.Logging;
	using OBVATO.Core.DataAccess.Schema.Business;

	internal class DABusinessSchema_1_52 : DABusinessSchema_1_51
	{
		private Logger m_logger = null;

		public DABusinessSchema_1_52(DbStorage storage) :
			this(new Version(1, 52), storage)
		{
		}

		public DABusinessSchema_1_52(Version version, DbStorage storage) :
			base(version, storage)
		{
		}

		protected override QueryBuilder BuildCreateQuery()
		{
			return this.Storage.CreateQueryBuilder() +
				BusinessSchemaRes_1_52.tables;
		}

		protected override void BuildFormGroupMapping(StorageAttributesMapper mapper)
		{
			// Calling base keeps id, tracking, name and is_public mapped, as set up in 1.48,
			// before the new column is added.
			base.BuildFormGroupMapping(mapper);
			mapper.AddMapping(FormGroupAttributes.AttributionFailedEmail, "attribution_failed_email");
		}

		private Logger Log
		{
			get
			{
				if (m_logger == null)
				{
					m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DABusinessSchema_1_52");
				}
				return m_logger;
			}
		}

	}
}
