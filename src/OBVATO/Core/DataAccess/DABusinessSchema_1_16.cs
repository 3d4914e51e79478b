/*
 * Describes version 1.16 of the business schema, whose create script comes from the 1.16 table
 * resource. The employee mapping keeps all inherited columns and adds columns for the internal
 * employee number and the order member number.
 */
using OBVATO.Core.DataAccess.Schema.Business;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
	class DABusinessSchema_1_16 : DABusinessSchema_1_15
	{
		private Logger m_logger = null;

		public DABusinessSchema_1_16(DbStorage storage) :
			this(new Version(1, 16), storage)
		{ }

		public DABusinessSchema_1_16(Version version, DbStorage storage) :
			base(version, storage)
		{ }

		protected override QueryBuilder BuildCreateQuery()
		{
			return Storage.CreateQueryBuilder() + BusinessSchemaRes_1_16.tables;
		}

		protected override void BuildEmployeeMapping(StorageAttributesMapper mapper)
		{
			// The inherited mapping must run first so that the two new columns are added after the
			// existing employee columns.
			base.BuildEmployeeMapping(mapper);

			mapper.AddMapping(EmployeeAttributes.InternalEmployeeNumber, "internal_employee_number");
			mapper.AddMapping(EmployeeAttributes.OrderMemberNumber, "order_member_number");
		}

		private Logger Log
		{
			get
			{
				if (m_logger == null)
				{
					m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DABusinessSchema_1_16");
				}
				return m_logger;
			}
		}
	}
}
