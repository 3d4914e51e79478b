/*
 * Moves the schema to version 1.61 with its own create script, leaving the guide columns as 1.60
 * maps them.
 */
namespace OBVATO.Core.DataAccess
{
	using System;
	using OBVATO.Core.DataObjects;
	using OBVATO.Core.Storage;
	using OBVATO.Utilities.Logging;
	using OBVATO.Core.DataAccess.Schema.Business;
	
	internal class DABusinessSchema_1_61 : DABusinessSchema_1_60
	{
		private Logger m_logger = null;

		/// <summary>
		/// Fixes the version at 1.61; the two-argument constructor passes a subclass's version
		/// instead.
		/// </summary>
		public DABusinessSchema_1_61(DbStorage storage) :
			this(new Version(1, 61), storage)
		{
		}

		public DABusinessSchema_1_61(Version version, DbStorage storage) :
			base(version, storage)
		{
		}

		protected override void BuildGuideMapping(StorageAttributesMapper mapper)
		{
			base.BuildGuideMapping(mapper);
		}

		protected override QueryBuilder BuildCreateQuery()
		{
			return this.Storage.CreateQueryBuilder() +
				BusinessSchemaRes_1_61.tables;
		}

		private Logger Log
		{
			get
			{
				if (m_logger == null)
				{
					m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DABusinessSchema_1_61");
				}
				return m_logger;
			}
		}

	}

}
