using OBVATO.Core.DataAccess.Schema.Permission;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
	/// <summary>
	/// Data Access Schema for PermissionEntity, version 1.35.
	/// </summary>
	public class DAPermissionSchema_1_35 : DAPermissionSchema_1_34
    {
        /// <summary>
        /// Constructor. Set <see cref="System.Version"/> to 1.35.
        /// </summary>
        /// <param name="storage">The DbStorage.</param>
        public DAPermissionSchema_1_35(DbStorage storage) : this(storage, new Version(1, 35))
		{ }

        /// <summary>
        /// Constructor. Set the <see cref="System.Version"/>.
        /// </summary>
        /// <param name="version">The version.</param>
        /// <param name="storage">The DbStorage.</param>
        public DAPermissionSchema_1_35(DbStorage storage, Version version) : base(storage, version)
        { }

        /// <summary>
        /// Create build query.
        /// </summary>
        /// <returns>Returns the created build query.</returns>
        protected override QueryBuilder BuildCreateQuery()
        {
            // Appends only the 1.35 permission data to a fresh builder.
            return Storage.CreateQueryBuilder() + PermissionSchemaRes_1_35.data;
        }

        /// <summary>
        /// Logger.
        /// </summary>
        private Logger Log
        {
            // The logger is fetched lazily and cached.
            get {
              if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAPermissionSchema_1_35");
              return m_logger;
            }
        }
        private Logger m_logger;
    }
}
