/*
 * Schema version 1.18 of the business data access layer, one step in a chain where each version
 * class derives from the one before. It points the create script at the 1.18 tables and data
 * resources and adds one column to the moral actor mapping. Everything else comes from its base.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
	using OBVATO.Utilities.Logging;
	using System;
	using OBVATO.Utilities;
	using OBVATO.Core.DataObjects;
	using OBVATO.Core.Storage;

	#region DABusinessSchema_1_18 class

	internal class DABusinessSchema_1_18 : OBVATO.Core.DataAccess.DABusinessSchema_1_17
	{
		#region Constructors and destructor

		/// <summary>
		/// Passes version 1.18 to the two-argument constructor. Subclasses call that constructor
		/// directly with their own version.
		/// </summary>
		public DABusinessSchema_1_18(OBVATO.Core.Storage.DbStorage storage) :
			this(new System.Version(1, 18), storage)
		{
		}

		public DABusinessSchema_1_18(System.Version version, OBVATO.Core.Storage.DbStorage storage) :
			base(version, storage)
		{
		}

		#endregion

		#region Overrides of DABusinessSchema_1_0_0

		protected override OBVATO.Core.DataObjects.QueryBuilder BuildCreateQuery()
		{
			return (this.Storage.CreateQueryBuilder() +
			        OBVATO.Core.DataAccess.Schema.Business.BusinessSchemaRes_1_18.tables +
			        OBVATO.Core.DataAccess.Schema.Business.BusinessSchemaRes_1_18.data);
		}

		protected override void BuildMoralActorMapping(StorageAttributesMapper mapper)
		{
			// The base columns are mapped first, so this version only appends name_en to what
			// earlier versions built.
			base.BuildMoralActorMapping(mapper);
			
			mapper.AddMapping(OBVATO.Core.DataObjects.MoralActorAttributes.NameEn, "name_en");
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
						"OBVATO.Core.DataAccess.DABusinessSchema_1_18");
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
