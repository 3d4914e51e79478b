/*
 * Raises the schema to 1.57 and adds a hide description column to the form mapping, on top of the
 * form_group_id column that 1.48 added.
 */
namespace OBVATO.Core.DataAccess
{
	using System;
	using OBVATO.Core.DataObjects;
	using OBVATO.Core.Storage;
	using OBVATO.Utilities.Logging;
	using OBVATO.Core.DataAccess.Schema.Business;

	internal class DABusinessSchema_1_57 : DABusinessSchema_1_56
	{
		private Logger m_logger = null;

		public DABusinessSchema_1_57(DbStorage storage) :
			this(new Version(1, 57), storage)
		{
		}

		public DABusinessSchema_1_57(Version version, DbStorage storage) :
			base(version, storage)
		{
		}

		protected override void BuildFormMapping(StorageAttributesMapper mapper)
		{
			// Base runs first, so 1.48's form_group_id and the earlier form columns are mapped
			// before hide_description.
			base.BuildFormMapping(mapper);
			mapper.AddMapping(FormAttributes.HideDescription, "hide_description");
		}

		protected override QueryBuilder BuildCreateQuery()
		{
			return this.Storage.CreateQueryBuilder() +
				BusinessSchemaRes_1_57.tables;
		}

		private Logger Log
		{
			get
			{
				if (m_logger == null)
				{
					m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DABusinessSchema_1_57");
				}
				return m_logger;
			}
		}

	}
}
