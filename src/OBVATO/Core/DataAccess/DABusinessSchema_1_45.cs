/*
 * Defines business schema version 1.45 as a subclass of 1.44. It registers a citizenship table and
 * supplies the 1.45 tables script. The table's mapping links a country id and an actor id, after
 * the standard id and tracking columns.
 */
using System;
using OBVATO.Core.DataAccess.Schema.Business;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities;
using OBVATO.Utilities.Data;
using OBVATO.Utilities.Logging;
using OBVATO.Core.Common;
using Version = System.Version;

namespace OBVATO.Core.DataAccess
{
	internal class DABusinessSchema_1_45 : DABusinessSchema_1_44
	{
		#region Public Constructors

		/// <summary>
		/// Pins the version at 1.45; either constructor reaches the table registration.
		/// </summary>
		public DABusinessSchema_1_45(DbStorage storage)
			: this(new Version(1, 45), storage)
		{ }

		#endregion Public Constructors

		#region Protected Constructors

		public DABusinessSchema_1_45(Version version, DbStorage storage)
			: base(version, storage)
		{
			// Because registration happens in the constructor, every schema derived from 1.45 has
			// this table. Overriding BuildCitizenshipMapping in a subclass changes its columns,
			// since the method group binds virtually.
			RegisterTable(BusinessEntity.Citizenship, "business.citizenship", BuildCitizenshipMapping);
		}

		#endregion Protected Constructors

		#region Private Methods
		protected override QueryBuilder BuildCreateQuery()
		{
			// Returns only the 1.45 tables resource; earlier scripts are not appended.
			return Storage.CreateQueryBuilder() + BusinessSchemaRes_1_45.tables;
		}

		#endregion Private Methods

		#region Protected Methods

		/// <summary>
		/// A new mapping with no base to call. It maps id first, then the columns from
		/// AddTrackingMappings, then the two reference columns.
		/// </summary>
		protected virtual void BuildCitizenshipMapping(StorageAttributesMapper mapper)
		{
			mapper.AddMapping(StandardAttributes.Id, "id");
			AddTrackingMappings(mapper);
			mapper.AddMapping(CitizenshipAttributes.CountryId, "country_id");
			mapper.AddMapping(CitizenshipAttributes.ActorId, "actor_id");
		}

		#endregion Protected Methods
		#region Private Properties

		private Logger Log
		{
			get { return m_logger ?? (m_logger = Logger.GetLogger(typeof(DABusinessSchema_1_45).FullName)); }
		}
		private Logger m_logger;

		#endregion Private Properties
	}
}
