/*
 * Describes version 1.6 of the base schema on top of 1.5. Its create script comes from the 1.6
 * table resource, and the setting table's mapping gains a JSON value column after the inherited
 * columns.
 */
using OBVATO.Core.DataAccess.Schema.Base;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
	class DABaseSchema_1_6 : DABaseSchema_1_5
	{
		private Logger m_logger = null;

		/// <summary>
		/// Defaults the schema version to 1.6, while the two-argument form lets a subclass pass its
		/// own version down the chain.
		/// </summary>
		public DABaseSchema_1_6(DbStorage storage) :
			this(storage, new Version(1, 6))
		{ }

		public DABaseSchema_1_6(DbStorage storage, Version version) :
			base(storage, version)
		{ }

		protected override QueryBuilder BuildCreateQuery()
		{
			return Storage.CreateQueryBuilder() + BaseSchemaRes_1_6.tables;
		}

		protected override void BuildSettingMapping(StorageAttributesMapper mapper)
		{
			base.BuildSettingMapping(mapper);

			mapper.AddMapping(SettingAttributes.JsonValue, "json_value");
		}

		private Logger Log
		{
			get
			{
				if (m_logger == null)
				{
					m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DABaseSchema_1_6");
				}
				return m_logger;
			}
		}
	}
}
