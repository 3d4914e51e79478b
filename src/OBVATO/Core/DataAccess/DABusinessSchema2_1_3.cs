/*
 * Moves the 2.1 business schema to version 1.3 without new tables or mappings, so only the create
 * script returned by BuildCreateQuery changes.
 */
namespace OBVATO.Core.DataAccess
{
	using System;
	using OBVATO.Core.DataObjects;
	using OBVATO.Core.Storage;
	using OBVATO.Utilities.Logging;
	using OBVATO.Core.DataAccess.Schema.Business;

	internal class DABusinessSchema2_1_3 : DABusinessSchema2_1_2
	{
		private Logger m_logger = null;

		public DABusinessSchema2_1_3(Version version, DbStorage storage) :
			this(typeof(BusinessEntity2), DABusinessSchema2_1_0.c_name, version, storage)
		{
		}

		public DABusinessSchema2_1_3(Type schemaType, String name, Version version, DbStorage storage) :
			base(schemaType, name, version, storage)
		{
		}

		public DABusinessSchema2_1_3(DbStorage storage) :
			this(new Version(1, 3), storage)
		{
		}

		/// <summary>
		/// Starts from a fresh query builder from the storage and joins this version's tables
		/// script to it with the + operator.
		/// </summary>
		protected override QueryBuilder BuildCreateQuery()
		{
			return this.Storage.CreateQueryBuilder() + BusinessSchemaRes2_1_3.tables;
		}

		private Logger Log
		{
			get
			{
				if (m_logger == null)
				{
					m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DABusinessSchema2_1_3");
				}
				return m_logger;
			}
		}
	}
}
