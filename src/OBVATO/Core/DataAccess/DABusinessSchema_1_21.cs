/*
 * Schema version 1.21 keeps all tables from 1.20 and adds one column, is_master, to the info
 * bureau mapping. It also points the create script at the 1.21 tables resource.
 */
namespace OBVATO.Core.DataAccess
{
    using OBVATO.Utilities.Logging;
	using System;
	using OBVATO.Utilities;
	using OBVATO.Core.DataObjects;
	using OBVATO.Core.Storage;

	#region DABusinessSchema_1_21 class

	internal class DABusinessSchema_1_21 : OBVATO.Core.DataAccess.DABusinessSchema_1_20
	{
		#region Constructors and destructor

		/// <summary>
		/// Chains with version 1.21. Subclasses skip this constructor and pass their own version to
		/// the second one.
		/// </summary>
		public DABusinessSchema_1_21(OBVATO.Core.Storage.DbStorage storage) :
			this(new System.Version(1, 21), storage)
		{
		}

		public DABusinessSchema_1_21(System.Version version, OBVATO.Core.Storage.DbStorage storage) :
			base(version, storage)
		{
		}

		#endregion

		#region Overrides of DABusinessSchema_1_0_0

		protected override OBVATO.Core.DataObjects.QueryBuilder BuildCreateQuery()
		{
			return (this.Storage.CreateQueryBuilder() +
			        OBVATO.Core.DataAccess.Schema.Business.BusinessSchemaRes_1_21.tables);
		}

		protected override void BuildInfoBureauMapping(StorageAttributesMapper mapper)
		{
			// The base mapping runs first, so is_master is appended after every column that
			// earlier versions mapped for info bureaus.
			base.BuildInfoBureauMapping(mapper);
			mapper.AddMapping(OBVATO.Core.DataObjects.InfoBureauAttributes.IsMaster, "is_master");
		}

		#endregion

		#region Properties

		private OBVATO.Utilities.Logging.Logger Log
		{
			get
			{
				if (m_logger == null)
				{
					m_logger = OBVATO.Utilities.Logging.Logger.GetLogger(
						"OBVATO.Core.DataAccess.DABusinessSchema_1_21");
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
