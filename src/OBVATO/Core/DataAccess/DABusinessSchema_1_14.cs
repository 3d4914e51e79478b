/*
 * Describes version 1.14 of the business schema, which adds the fee table. The constructor
 * registers that table under its storage name with a mapping callback. The create script puts the
 * 1.14 data resource after the table resource in the same script.
 */
using OBVATO.Core.DataAccess.Schema.Business;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
	class DABusinessSchema_1_14 : DABusinessSchema_1_13
	{
		private Logger m_logger = null;

		public DABusinessSchema_1_14(DbStorage storage) :
			this(new Version(1, 14), storage)
		{ }

		public DABusinessSchema_1_14(Version version, DbStorage storage) :
			base(version, storage)
		{
			RegisterTable(BusinessEntity.Fee, "business.fee", BuildFeeMapping);
		}

		protected override QueryBuilder BuildCreateQuery()
		{
			return Storage.CreateQueryBuilder()
				+ BusinessSchemaRes_1_14.tables
				+ BusinessSchemaRes_1_14.data;
		}

		protected virtual void BuildFeeMapping(StorageAttributesMapper mapper)
		{
			// Besides the fee's own columns, the shared tracking and lifetime helpers add their
			// standard columns before and after them.
			mapper.AddMapping(StandardAttributes.Id, "id");
			AddTrackingMappings(mapper);
			mapper.AddMapping(FeeAttributes.Code, "code");
			mapper.AddMapping(FeeAttributes.EmployeeId, "employee_id");
			mapper.AddMapping(FeeAttributes.Amount, "amount");
			mapper.AddMapping(FeeAttributes.Description, "description");
			AddLifetimeMappings(mapper);
		}

		private Logger Log
		{
			get
			{
				if (m_logger == null)
				{
					m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DABusinessSchema_1_14");
				}
				return m_logger;
			}
		}
	}
}
