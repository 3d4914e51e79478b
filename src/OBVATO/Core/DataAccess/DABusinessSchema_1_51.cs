/*
 * Registers no table; it raises the version to 1.51, returns its create script and adds an active
 * column to the inherited currency mapping.
 */
namespace OBVATO.Core.DataAccess
{
	using System;
	using OBVATO.Core.DataObjects;
	using OBVATO.Core.Storage;
	using OBVATO.Utilities.Logging;
	using OBVATO.Core.DataAccess.Schema.Business;

	internal class DABusinessSchema_1_51 : DABusinessSchema_1_50
	{
		private Logger m_logger = null;

		/// <summary>
		/// Used when 1.51 is the concrete schema; the version is passed up the chain of base
		/// constructors.
		/// </summary>
		public DABusinessSchema_1_51(DbStorage storage) :
			this(new Version(1, 51), storage)
		{
		}

		public DABusinessSchema_1_51(Version version, DbStorage storage) :
			base(version, storage)
		{
		}

		protected override QueryBuilder BuildCreateQuery()
		{
			return this.Storage.CreateQueryBuilder() +
				BusinessSchemaRes_1_51.tables;
		}

		protected override void BuildCurrencyMapping(StorageAttributesMapper mapper)
		{
			// The base mapping runs first so earlier currency columns remain, and active is
			// appended last.
			base.BuildCurrencyMapping(mapper);
			mapper.AddMapping(CurrencyAttributes.Active, "active");
		}

		private Logger Log
		{
			get
			{
				if (m_logger == null)
				{
					m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DABusinessSchema_1_51");
				}
				return m_logger;
			}
		}

	}

}
