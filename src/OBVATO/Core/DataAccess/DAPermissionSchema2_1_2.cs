using OBVATO.Core.DataAccess.Schema.Permission;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
	/// <summary>
	/// Data Access Schema for PermissionEntity, version 2.1.2.
	/// </summary>
	public class DAPermissionSchema2_1_2 : DASchema
	{
		/// <summary>
		/// Constructor. Set the <see cref="System.Version"/>.
		/// </summary>
		/// <param name="version">The version.</param>
        /// <param name="storage">The DbStorage.</param>
		public DAPermissionSchema2_1_2(Version version, DbStorage storage) : base(typeof(PermissionEntity), DAPermissionSchema2_1_0.c_name, version, storage)
        { }
        
		/// <summary>
		/// Constructor. Set <see cref="System.Version"/> to 2.1.2.
		/// </summary>
        /// <param name="storage">The DbStorage.</param>
		public DAPermissionSchema2_1_2(DbStorage storage) : this(new Version(1, 2), storage)
		{ }

        /// <summary>
        /// Logger.
        /// </summary>
        private Logger Log
        {
            // The logger is fetched once and stored.
            get {
              if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAPermissionSchema2_1_2");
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
            // Reuses c_name from 2.1.0, so this step applies to the same schema with the 1.2
            // version number.
            return Storage.CreateQueryBuilder() + PermissionSchemaRes2_1_2.data;
        }
	}
}
