using OBVATO.Core.DataAccess.Schema.Matter;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
	/// <summary>
	/// Data Access Schema for MatterEntity, version 1.25.
	/// </summary>
	public class DAMatterSchema_1_25 : DAMatterSchema_1_24
    {
        /// <summary>
        /// Constructor. Set <see cref="System.Version"/> to 1.25.
        /// </summary>
        /// <param name="storage">The DbStorage.</param>
        public DAMatterSchema_1_25(DbStorage storage) : this(storage, new Version(1, 25))
        { }

        /// <summary>
        /// Constructor. Set the <see cref="System.Version"/>.
        /// </summary>
        /// <param name="version">The version.</param>
        /// <param name="storage">The DbStorage.</param>
        public DAMatterSchema_1_25(DbStorage storage, Version version) : base(storage, version)
        { }

       /// <summary>
        /// Create build query.
        /// </summary>
        /// <returns>Returns the created build query.</returns>
        protected override QueryBuilder BuildCreateQuery()
        {
            // This version adds no script, so the builder it returns is empty. The version number
            // still moves forward, and mappings are inherited.
            return Storage.CreateQueryBuilder();
        }

        /// <summary>
        /// Logger.
        /// </summary>
        private Logger Log
        {
            // The logger is fetched on first read and then reused.
            get {
              if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAMatterSchema_1_25");
              return m_logger;
            }
        }
        private Logger m_logger;
    }
}
