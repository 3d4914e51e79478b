/*
 * Defines business schema version 1.36 as a subclass of 1.35. Its only override is the creation
 * query, built from the 1.36 tables resource. Every entity mapping is inherited from the 1.35
 * chain as it stands.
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
	internal class DABusinessSchema_1_36 : DABusinessSchema_1_35
	{
		#region Public Constructors

		/// <summary>
		/// Pins the version at Major 1, Minor 36 and chains to the (version, storage) constructor.
		/// </summary>
		public DABusinessSchema_1_36(DbStorage storage)
			: this(new Version(1, 36), storage)
		{ }

		#endregion Public Constructors

		#region Protected Constructors

		public DABusinessSchema_1_36(Version version, DbStorage storage)
			: base(version, storage)
		{ }

		#endregion Protected Constructors

		#region Private Methods
		protected override QueryBuilder BuildCreateQuery()
		{
			// Because there is no mapping override here, this script is the only difference
			// between 1.36 and 1.35 in this class. The 1.35 script is not appended.
			return Storage.CreateQueryBuilder() + BusinessSchemaRes_1_36.tables;
		}

		#endregion Protected Methods

		#region Private Properties

		private Logger Log
		{
			get { return m_logger ?? (m_logger = Logger.GetLogger(typeof(DABusinessSchema_1_36).FullName)); }
		}
		private Logger m_logger;

		#endregion Private Properties
	}
}
