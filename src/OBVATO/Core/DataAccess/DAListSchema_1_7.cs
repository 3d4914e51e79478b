using OBVATO.Core.DataAccess.Schema.List;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
	/// <summary>
	/// Data Access Schema for ListEntity version 1.7.
	/// </summary>
	public class DAListSchema_1_7 : DAListSchema_1_6
	{
		/// <summary>
		/// Constructor. Set <see cref="System.Version"/> to 1.7.
		/// </summary>
        /// <param name="storage">The DbStorage.</param>
		public DAListSchema_1_7(DbStorage storage) : this(new Version(1, 7), storage)
		{ }

		/// <summary>
		/// Constructor. Set the <see cref="System.Version"/>.
		/// </summary>
		/// <param name="version">The version.</param>
        /// <param name="storage">The DbStorage.</param>
		public DAListSchema_1_7(Version version, DbStorage storage) : base(version, storage)
		{ }

        /// <summary>
        /// Logger.
        /// </summary>
        private Logger Log
        {
            // The logger is fetched lazily under this class's own name, so log output from each
            // version can be told apart.
            get {
              if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAListSchema_1_7");
              return m_logger;
            }
        }
        private Logger m_logger;

		/// <summary>
		/// Create build query.
		/// </summary>
		/// <returns>Returns the created build query.</returns>
		protected override QueryBuilder BuildCreateQuery()
		{
			// Only the 1.7 script is added here. The base class's script is not chained in, so
			// each version's script has to stand on its own as a step.
			return Storage.CreateQueryBuilder() + ListSchemaRes_1_7.tables;
		}
	}
}
