using OBVATO.Core.DataAccess.Schema.Permission;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
	/// <summary>
	/// Data Access Schema for PermissionEntity version 3.1.1.
	/// </summary>
	public class DAPermissionSchema3_1_1 : DAPermissionSchema3_1_0
	{
		/// <summary>
		/// Constructor. Set the <see cref="System.Version"/>.
		/// </summary>
		/// <param name="version">The version.</param>
        /// <param name="storage">The DbStorage.</param>
		public DAPermissionSchema3_1_1(Version version, DbStorage storage) : base(version, storage)
        { }
        
		/// <summary>
		/// Constructor. Set <see cref="System.Version"/> to 3.1.1.
		/// </summary>
        /// <param name="storage">The DbStorage.</param>
		public DAPermissionSchema3_1_1(DbStorage storage) : this(new Version(1, 1), storage)
		{ }

        /// <summary>
        /// Logger.
        /// </summary>
        private Logger Log
        {
            // The logger is fetched once and cached.
            get {
              if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAPermissionSchema3_1_1");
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
            // The data override replaces the 3.1.0 one, so only the 3.1.1 data is appended.
            return Storage.CreateQueryBuilder() + PermissionSchemaRes3_1_1.data;
        }
	}
}
