/*
 * Schema version 1.24 adds is_guide to forms by overriding the form mapping first registered in
 * 1.19. It also points the create script at the 1.24 tables resource.
 */
namespace OBVATO.Core.DataAccess
{
    using OBVATO.Utilities.Logging;
	using System;
	using OBVATO.Utilities;
	using OBVATO.Core.DataObjects;
	using OBVATO.Core.Storage;

	#region DABusinessSchema_1_24 class

	internal class DABusinessSchema_1_24 : OBVATO.Core.DataAccess.DABusinessSchema_1_23
	{
		#region Constructors and destructor

		public DABusinessSchema_1_24(OBVATO.Core.Storage.DbStorage storage) :
			this(new System.Version(1, 24), storage)
		{
		}

		public DABusinessSchema_1_24(System.Version version, OBVATO.Core.Storage.DbStorage storage) :
			base(version, storage)
		{
		}

		#endregion

		#region Overrides of DABusinessSchema_1_0_0

		protected override OBVATO.Core.DataObjects.QueryBuilder BuildCreateQuery()
		{
			return (this.Storage.CreateQueryBuilder() +
			        OBVATO.Core.DataAccess.Schema.Business.BusinessSchemaRes_1_24.tables);
		}
		
		/// <summary>
		/// No new RegisterTable call is needed. The 1.19 constructor registered the form table with
		/// a delegate to this virtual method, so this override is the one that runs.
		/// </summary>
		protected override void BuildFormMapping(StorageAttributesMapper mapper)
		{
			// The base runs first and maps id, tracking, lifetime, name and approval_required
			// before is_guide.
			base.BuildFormMapping(mapper);
			mapper.AddMapping(OBVATO.Core.DataObjects.FormAttributes.IsGuide, "is_guide");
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
						"OBVATO.Core.DataAccess.DABusinessSchema_1_24");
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
