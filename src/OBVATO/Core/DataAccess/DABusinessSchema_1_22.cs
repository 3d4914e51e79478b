/*
 * Schema version 1.22 adds hourly_rate and weekly_time columns to the employee mapping and
 * switches the create script to the 1.22 tables resource. No tables are registered here.
 */
namespace OBVATO.Core.DataAccess
{
    using OBVATO.Utilities.Logging;
	using System;
	using OBVATO.Utilities;
	using OBVATO.Core.DataObjects;
	using OBVATO.Core.Storage;

	#region DABusinessSchema_1_22 class

	internal class DABusinessSchema_1_22 : OBVATO.Core.DataAccess.DABusinessSchema_1_21
	{
		#region Constructors and destructor

		public DABusinessSchema_1_22(OBVATO.Core.Storage.DbStorage storage) :
			this(new System.Version(1, 22), storage)
		{
		}

		public DABusinessSchema_1_22(System.Version version, OBVATO.Core.Storage.DbStorage storage) :
			base(version, storage)
		{
		}

		#endregion

		#region Overrides of DABusinessSchema_1_0_0

		protected override OBVATO.Core.DataObjects.QueryBuilder BuildCreateQuery()
		{
			return (this.Storage.CreateQueryBuilder() +
			        OBVATO.Core.DataAccess.Schema.Business.BusinessSchemaRes_1_22.tables);
		}

		protected override void BuildEmployeeMapping(StorageAttributesMapper mapper)
		{
			// The inherited employee columns come first. Without this call, this builder would map
			// only the two new columns.
			base.BuildEmployeeMapping(mapper);
			
			mapper.AddMapping(OBVATO.Core.DataObjects.EmployeeAttributes.HourlyRate, "hourly_rate");
			mapper.AddMapping(OBVATO.Core.DataObjects.EmployeeAttributes.WeeklyTime, "weekly_time");
		}

		#endregion

		#region Properties

		private OBVATO.Utilities.Logging.Logger Log
		{
			get
			{
				if (m_logger == null)
				{
					// The logger is fetched once by class name and reused on later reads.
					m_logger = OBVATO.Utilities.Logging.Logger.GetLogger(
								"OBVATO.Core.DataAccess.DABusinessSchema_1_22");
				}

				return m_logger;
			}
		}

		#endregion

		#region Fields

		private OBVATO.Utilities.Logging.Logger m_logger;

		#endregion
	}

	#endregion
}
