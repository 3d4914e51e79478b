/*
 * Describes version 1.17 of the business schema on top of 1.16, with its create script taken from
 * the 1.17 table resource. Its employee mapping calls the 1.16 mapping and then maps the internal
 * employee number and the order member number to the same column names again.
 */
using OBVATO.Core.DataAccess.Schema.Business;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
	class DABusinessSchema_1_17 : DABusinessSchema_1_16
	{
		private Logger m_logger = null;

		/// <summary>
		/// Defaults to version 1.17, while the two-argument form lets a subclass pass its own
		/// version down the chain.
		/// </summary>
		public DABusinessSchema_1_17(DbStorage storage) :
			this(new Version(1, 17), storage)
		{ }

		public DABusinessSchema_1_17(Version version, DbStorage storage) :
			base(version, storage)
		{ }

		protected override QueryBuilder BuildCreateQuery()
		{
			return Storage.CreateQueryBuilder() + BusinessSchemaRes_1_17.tables;
		}

		protected override void BuildEmployeeMapping(StorageAttributesMapper mapper)
		{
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
					m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DABusinessSchema_1_17");
				}
				return m_logger;
			}
		}
	}
}
