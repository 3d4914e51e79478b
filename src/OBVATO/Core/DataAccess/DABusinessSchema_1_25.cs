/*
 * Schema version 1.25 adds a quantity column to form dependencies and uses the 1.25 tables
 * resource for its create script.
 */
namespace OBVATO.Core.DataAccess
{
    using OBVATO.Utilities.Logging;
	using System;
	using OBVATO.Utilities;
	using OBVATO.Core.DataObjects;
	using OBVATO.Core.Storage;

	#region DABusinessSchema_1_25 class

	internal class DABusinessSchema_1_25 : OBVATO.Core.DataAccess.DABusinessSchema_1_24
	{
		#region Constructors and destructor

		public DABusinessSchema_1_25(OBVATO.Core.Storage.DbStorage storage) :
			this(new System.Version(1, 25), storage)
		{
		}

		public DABusinessSchema_1_25(System.Version version, OBVATO.Core.Storage.DbStorage storage) :
			base(version, storage)
		{
		}

		#endregion

		#region Overrides of DABusinessSchema_1_0_0

		protected override OBVATO.Core.DataObjects.QueryBuilder BuildCreateQuery()
		{
			return (this.Storage.CreateQueryBuilder() +
			        OBVATO.Core.DataAccess.Schema.Business.BusinessSchemaRes_1_25.tables);
		} 
		/// <summary>
		/// This overrides the builder that the 1.19 constructor registered for the form dependency
		/// table. Quantity therefore reaches that table without registering it again.
		/// </summary>
		protected override void BuildFormDependencyMapping(StorageAttributesMapper mapper)
		{
			// The base columns come first: id, tracking, object class and object id, and both
			// classification columns, then quantity.
			base.BuildFormDependencyMapping(mapper);
			mapper.AddMapping(OBVATO.Core.DataObjects.FormDependencyAttributes.Quantity, "quantity");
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
						"OBVATO.Core.DataAccess.DABusinessSchema_1_25");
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
