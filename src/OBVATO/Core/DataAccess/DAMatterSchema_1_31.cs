using OBVATO.Core.DataAccess.Schema.Matter;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess {
	/// <summary>
	/// Data Access Schema for MatterEntity, version 1.31.
	/// </summary>
	public class DAMatterSchema_1_31 : DAMatterSchema_1_30 {
		/// <summary>
		/// Constructor. Set <see cref="System.Version"/> to 1.31.
		/// </summary>
		/// <param name="storage">The DbStorage.</param>
		public DAMatterSchema_1_31(DbStorage storage) : this(storage, new Version(1, 31))
        { }

		/// <summary>
		/// Constructor. Set the <see cref="System.Version"/>.
		/// </summary>
		/// <param name="version">The version.</param>
		/// <param name="storage">The DbStorage.</param>
		public DAMatterSchema_1_31(DbStorage storage, Version version) : base(storage, version)
        { }

		/// <summary>
		/// Create build query.
		/// </summary>
		/// <returns>Returns the created build query.</returns>
		protected override QueryBuilder BuildCreateQuery()
        {
			// This version changes only tables. It overrides no mappings.
			return Storage.CreateQueryBuilder() + MatterSchemaRes_1_31.tables;
        }

		/// <summary>
		/// Logger.
		/// </summary>
		private Logger Log
		{
			// The lazy logger is named after this version.
			get
			{
				if (m_logger == null)
					m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAMatterSchema_1_31");
				return m_logger;
			}
		}
		private Logger m_logger;
	}
}
