/*
 * Describes version 1.13 of the business schema on top of 1.12 and takes its create script from
 * the 1.13 table resource. The address and phone mappings each keep their inherited columns and
 * gain a parent_id column.
 */
using OBVATO.Core.DataAccess.Schema.Business;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
	class DABusinessSchema_1_13 : DABusinessSchema_1_12
	{
		private Logger m_logger = null;

		/// <summary>
		/// Unlike the base schema classes, the business schema constructors take the version first
		/// and the storage second.
		/// </summary>
		public DABusinessSchema_1_13(DbStorage storage) :
			this(new Version(1, 13), storage)
		{ }

		public DABusinessSchema_1_13(Version version, DbStorage storage) :
			base(version, storage)
		{ }

		protected override QueryBuilder BuildCreateQuery()
		{
			return Storage.CreateQueryBuilder() + BusinessSchemaRes_1_13.tables;
		}

		protected override void BuildAddressMapping(StorageAttributesMapper mapper)
		{
			// Calling the inherited mapping first keeps every older column, and only the new
			// column is appended after them.
			base.BuildAddressMapping(mapper);
			mapper.AddMapping(AddressAttributes.ParentId, "parent_id");
		}

		protected override void BuildPhoneMapping(StorageAttributesMapper mapper)
		{
			base.BuildPhoneMapping(mapper);
			mapper.AddMapping(PhoneAttributes.ParentId, "parent_id");
		}

		private Logger Log
		{
			get
			{
				if (m_logger == null)
				{
					m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DABusinessSchema_1_13");
				}
				return m_logger;
			}
		}
	}
}
