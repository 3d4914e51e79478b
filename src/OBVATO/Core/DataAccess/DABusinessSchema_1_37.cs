/*
 * Defines business schema version 1.37 as a subclass of 1.36. It returns the 1.37 tables script
 * and extends the employee mapping with a color column. That column is added after every employee
 * column the parent chain maps.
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
	internal class DABusinessSchema_1_37 : DABusinessSchema_1_36
	{
		#region Public Constructors

		/// <summary>
		/// Pins the version at 1.37; later schemas reach base(version, storage) through the
		/// overload below.
		/// </summary>
		public DABusinessSchema_1_37(DbStorage storage)
			: this(new Version(1, 37), storage)
		{ }

		#endregion Public Constructors

		#region Protected Constructors

		public DABusinessSchema_1_37(Version version, DbStorage storage)
			: base(version, storage)
		{ }

		#endregion Protected Constructors

		#region Private Methods
		protected override QueryBuilder BuildCreateQuery()
		{
			// Only the 1.37 tables resource is used; the parent script is not included.
			return Storage.CreateQueryBuilder() + BusinessSchemaRes_1_37.tables;
		}

		protected override void BuildEmployeeMapping(StorageAttributesMapper mapper)
		{
			// The base call first populates the inherited employee columns. Dropping it would
			// leave the employee map holding only color.
			base.BuildEmployeeMapping(mapper);
			mapper.AddMapping(EmployeeAttributes.Color, "color");
		}

		#endregion Protected Methods

		#region Private Properties

		private Logger Log
		{
			get { return m_logger ?? (m_logger = Logger.GetLogger(typeof(DABusinessSchema_1_37).FullName)); }
		}
		private Logger m_logger;

		#endregion Private Properties
	}
}
