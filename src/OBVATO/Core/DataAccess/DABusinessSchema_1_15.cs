/*
 * Describes version 1.15 of the business schema. Its create script joins the 1.15 table and data
 * resources, and the country mapping gains a three-letter code column after the inherited columns.
 */
using OBVATO.Core.DataAccess.Schema.Business;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
	class DABusinessSchema_1_15 : DABusinessSchema_1_14
	{
		private Logger m_logger = null;

		public DABusinessSchema_1_15(DbStorage storage) :
			this(new Version(1, 15), storage)
		{ }

		public DABusinessSchema_1_15(Version version, DbStorage storage) :
			base(version, storage)
		{ }

		protected override QueryBuilder BuildCreateQuery()
		{
			return Storage.CreateQueryBuilder()
				+ BusinessSchemaRes_1_15.tables + BusinessSchemaRes_1_15.data;
		}

		protected override void BuildCountryMapping(StorageAttributesMapper mapper)
		{
			base.BuildCountryMapping(mapper);
			// The attribute comes from the territory attribute set, even though this mapping is
			// for the country table.
			mapper.AddMapping(TerritoryAttributes.Code3Letter, "code_3");
		}

		private Logger Log
		{
			get
			{
				if (m_logger == null)
				{
					m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DABusinessSchema_1_15");
				}
				return m_logger;
			}
		}
	}
}
