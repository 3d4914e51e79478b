using OBVATO.Core.DataAccess.Schema.Permission;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
	/// <summary>
	/// Data Access Schema for PermissionEntity version 3.1.2.
	/// </summary>
	public class DAPermissionSchema3_1_2 : DAPermissionSchema3_1_1
	{
		/// <summary>
		/// Constructor. Set the <see cref="System.Version"/>.
		/// </summary>
		/// <param name="version">The version.</param>
        /// <param name="storage">The DbStorage.</param>
		public DAPermissionSchema3_1_2(Version version, DbStorage storage) : base(version, storage)
        { }
        
		/// <summary>
		/// Constructor. Set <see cref="System.Version"/> to 3.1.2.
		/// </summary>
        /// <param name="storage">The DbStorage.</param>
		public DAPermissionSchema3_1_2(DbStorage storage) : this(new Version(1, 2), storage)
		{ }

        /// <summary>
        /// Logger.
        /// </summary>
        private Logger Log
        {
            // The lazy logger is named after this version.
            get {
              if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAPermissionSchema3_1_2");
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
            // Only the 3.1.2 data resource goes into this step's query.
            return Storage.CreateQueryBuilder() + PermissionSchemaRes3_1_2.data;
        }
	}
}
