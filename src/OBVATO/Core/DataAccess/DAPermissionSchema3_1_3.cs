using OBVATO.Core.DataAccess.Schema.Permission;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
	/// <summary>
	/// Data Access Schema for PermissionEntity version 3.1.3.
	/// </summary>
	public class DAPermissionSchema3_1_3 : DAPermissionSchema3_1_2
	{
		/// <summary>
		/// Constructor. Set the <see cref="System.Version"/>.
		/// </summary>
		/// <param name="version">The version.</param>
        /// <param name="storage">The DbStorage.</param>
		public DAPermissionSchema3_1_3(Version version, DbStorage storage) : base(version, storage)
        { }
        
		/// <summary>
		/// Constructor. Set <see cref="System.Version"/> to 3.1.3.
		/// </summary>
        /// <param name="storage">The DbStorage.</param>
		public DAPermissionSchema3_1_3(DbStorage storage) : this(new Version(1, 3), storage)
		{ }


        /// <summary>
        /// Logger.
        /// </summary>
        private Logger Log
        {
            // The logger is created on first use and reused.
            get {
              if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAPermissionSchema3_1_3");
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
            // Appends the 3.1.3 data. The name is inherited from 3.1.0.
            return Storage.CreateQueryBuilder() + PermissionSchemaRes3_1_3.data;
        }
	}
}
