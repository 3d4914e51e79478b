using OBVATO.Core.DataAccess.Schema.Base;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
	/// <summary>
	/// Schema step 1.9 only adds the row version column to the setting table.
	/// </summary>
	class DABaseSchema_1_9 : DABaseSchema_1_8
	{
		private Logger m_logger = null;

		public DABaseSchema_1_9(DbStorage storage) :
			this(storage, new Version(1, 9))
		{ }

		public DABaseSchema_1_9(DbStorage storage, Version version) :
			base(storage, version)
		{
			// note: n'utilise pas RegisterTable ici pour éviter
			// de réenregistrer toutes les tables mais simplement
			// faire un versionnage pour la table setting
		}

		protected override QueryBuilder BuildCreateQuery()
		{
			return Storage.CreateQueryBuilder() + BaseSchemaRes_1_9.tables;
		}

		protected override void BuildSettingMapping(StorageAttributesMapper mapper)
		{
			base.BuildSettingMapping(mapper);

			// Must follow the base mappings so the row version is added on top of the json_value
			// mapping from 1.6.
			mapper.AddMapping(SettingAttributes.RowVersion, "row_version");
		}

		private Logger Log
		{
			get
			{
				if (m_logger == null)
				{
					m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DABaseSchema_1_9");
				}
				return m_logger;
			}
		}
	}
}
