using OBVATO.Core.DataAccess.Schema.Permission;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
	/// <summary>
	/// Data Access Schema for PermissionEntity, version 1.38.
	/// </summary>
	public class DAPermissionSchema_1_38 : DAPermissionSchema_1_37
    {
        /// <summary>
        /// Constructor. Set <see cref="System.Version"/> to 1.38.
        /// </summary>
        /// <param name="storage">The DbStorage.</param>
        public DAPermissionSchema_1_38(DbStorage storage) : this(storage, new Version(1, 38))
		{ }

        /// <summary>
        /// Constructor. Set the <see cref="System.Version"/>.
        /// </summary>
        /// <param name="version">The version.</param>
        /// <param name="storage">The DbStorage.</param>
        public DAPermissionSchema_1_38(DbStorage storage, Version version) : base(storage, version)
        { }

        /// <summary>
        /// Create build query.
        /// </summary>
        /// <returns>Returns the created build query.</returns>
        protected override QueryBuilder BuildCreateQuery()
        {
            // Appends only the 1.38 permission data.
            return Storage.CreateQueryBuilder() + PermissionSchemaRes_1_38.data;
        }

        /// <summary>
        /// Logger.
        /// </summary>
        private Logger Log
        {
            // The logger is fetched on first use and kept.
            get {
              if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAPermissionSchema_1_38");
              return m_logger;
            }
        }
        private Logger m_logger;
    }
}
