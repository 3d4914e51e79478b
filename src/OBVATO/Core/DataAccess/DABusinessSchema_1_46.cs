/*
 * Defines business schema version 1.46 as a subclass of 1.45. It supplies the 1.46 tables script
 * and adds a description column to the dashboard item mapping. That mapping already carries the
 * columns reshaped in 1.41.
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
	internal class DABusinessSchema_1_46 : DABusinessSchema_1_45
	{
		#region Public Constructors

		/// <summary>
		/// Pins the version at Major 1, Minor 46 and chains to the (version, storage) constructor.
		/// </summary>
		public DABusinessSchema_1_46(DbStorage storage)
			: this(new Version(1, 46), storage)
		{ }

		#endregion Public Constructors

		#region Protected Constructors

		public DABusinessSchema_1_46(Version version, DbStorage storage)
			: base(version, storage)
		{ }

		#endregion Protected Constructors

		#region Private Methods
		protected override QueryBuilder BuildCreateQuery()
		{
			// Only the 1.46 tables resource is returned, without the 1.45 script.
			return Storage.CreateQueryBuilder() + BusinessSchemaRes_1_46.tables;
		}

		protected override void BuildDashboardItemMapping(StorageAttributesMapper mapper)
		{
			// The base call runs the 1.41 override, which removes rank and adds the position
			// columns. Description is then added on top of that result.
			base.BuildDashboardItemMapping(mapper);

			mapper.AddMapping(DashboardItemAttributes.Description, "description");
		}

		#endregion Protected Methods

		#region Private Properties

		private Logger Log
		{
			get { return m_logger ?? (m_logger = Logger.GetLogger(typeof(DABusinessSchema_1_46).FullName)); }
		}
		private Logger m_logger;

		#endregion Private Properties
	}
}
