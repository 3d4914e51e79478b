/*
 * Version 1.59 adds a name column to the inherited form item mapping and returns the matching
 * create script; no table is registered.
 */
namespace OBVATO.Core.DataAccess
{
	using System;
	using OBVATO.Core.DataObjects;
	using OBVATO.Core.Storage;
	using OBVATO.Utilities.Logging;
	using OBVATO.Core.DataAccess.Schema.Business;

	internal class DABusinessSchema_1_59 : DABusinessSchema_1_58
	{
		private Logger m_logger = null;

		public DABusinessSchema_1_59(DbStorage storage) :
			this(new Version(1, 59), storage)
		{
		}

		public DABusinessSchema_1_59(Version version, DbStorage storage) :
			base(version, storage)
		{
		}

		protected override void BuildFormItemMapping(StorageAttributesMapper mapper)
		{
			// Inherited form item columns are mapped first, then name.
			base.BuildFormItemMapping(mapper);
			mapper.AddMapping(FormItemAttributes.Name, "name");
		}

		/// <summary>
		/// Returns only this version's script; base.BuildCreateQuery is not called.
		/// </summary>
		protected override QueryBuilder BuildCreateQuery()
		{
			return this.Storage.CreateQueryBuilder() +
				BusinessSchemaRes_1_59.tables;
		}

		private Logger Log
		{
			get
			{
				if (m_logger == null)
				{
					m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DABusinessSchema_1_59");
				}
				return m_logger;
			}
		}

	}
}
