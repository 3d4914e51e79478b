using OBVATO.Core.DataAccess.Schema.Permission;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
	/// <summary>
	/// Data Access Schema for PermissionEntity, version 1.36.
	/// </summary>
	public class DAPermissionSchema_1_36 : DAPermissionSchema_1_35
    {
        /// <summary>
        /// Constructor. Set <see cref="System.Version"/> to 1.36.
        /// </summary>
        /// <param name="storage">The DbStorage.</param>
        public DAPermissionSchema_1_36(DbStorage storage) : this(storage, new Version(1, 36))
		{ }

        /// <summary>
        /// Constructor. Set the <see cref="System.Version"/>.
        /// </summary>
        /// <param name="version">The version.</param>
        /// <param name="storage">The DbStorage.</param>
        public DAPermissionSchema_1_36(DbStorage storage, Version version) : base(storage, version)
        { }

        /// <summary>
        /// Create build query.
        /// </summary>
        /// <returns>Returns the created build query.</returns>
        protected override QueryBuilder BuildCreateQuery()
        {
            // Only the 1.36 data is added here. Earlier data comes from earlier versions' own
            // steps.
            return Storage.CreateQueryBuilder() + PermissionSchemaRes_1_36.data;
        }

        /// <summary>
        /// Logger.
        /// </summary>
        private Logger Log
        {
            // The logger is created once, on first access.
            get {
              if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAPermissionSchema_1_36");
              return m_logger;
            }
        }
        private Logger m_logger;
    }
}
