/*
 * Version 1.58 adds a display matter number column to the form mapping and returns its own create
 * script.
 */
namespace OBVATO.Core.DataAccess
{
	using System;
	using OBVATO.Core.DataObjects;
	using OBVATO.Core.Storage;
	using OBVATO.Utilities.Logging;
	using OBVATO.Core.DataAccess.Schema.Business;

	internal class DABusinessSchema_1_58 : DABusinessSchema_1_57
	{
		private Logger m_logger = null;

		/// <summary>
		/// Fixes the version at 1.58.
		/// </summary>
		public DABusinessSchema_1_58(DbStorage storage) :
			this(new Version(1, 58), storage)
		{
		}

		public DABusinessSchema_1_58(Version version, DbStorage storage) :
			base(version, storage)
		{
		}

		protected override void BuildFormMapping(StorageAttributesMapper mapper)
		{
			// Calling base keeps the whole inherited chain of form columns, including
			// hide_description from 1.57 and form_group_id from 1.48.
			base.BuildFormMapping(mapper);
			mapper.AddMapping(FormAttributes.DisplayMatterNumber, "display_matter_number");
		}

		protected override QueryBuilder BuildCreateQuery()
		{
			return this.Storage.CreateQueryBuilder() +
				BusinessSchemaRes_1_58.tables;
		}

		private Logger Log
		{
			get
			{
				if (m_logger == null)
				{
					m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DABusinessSchema_1_58");
				}
				return m_logger;
			}
		}

	}
}
