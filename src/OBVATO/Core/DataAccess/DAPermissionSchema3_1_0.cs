using OBVATO.Core.DataAccess.Schema.Permission;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
	/// <summary>
	/// Data Access Schema for PermissionEntity version 3.1.0.
	/// </summary>
	public class DAPermissionSchema3_1_0 : DASchema
	{
		/// <summary>
		/// The name constant.
		/// </summary>
		public static string c_name = "business\\permission3";

		/// <summary>
		/// Constructor. Set the <see cref="System.Version"/>.
		/// </summary>
		/// <param name="version">The version.</param>
        /// <param name="storage">The DbStorage.</param>
		public DAPermissionSchema3_1_0(Version version, DbStorage storage) : base(typeof(PermissionEntity), c_name, version, storage)
        { }
        
		/// <summary>
		/// Constructor. Set <see cref="System.Version"/> to 3.1.0.
		/// </summary>
        /// <param name="storage">The DbStorage.</param>
		public DAPermissionSchema3_1_0(DbStorage storage) : this(new Version(1, 0), storage)
		{ }

        /// <summary>
        /// Logger.
        /// </summary>
        private Logger Log
        {
            // The logger is created lazily on first read.
            get {
              if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAPermissionSchema3_1_0");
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
            // Appends the 3.1.0 permission data under the separate business\\permission3 name.
            return Storage.CreateQueryBuilder() + PermissionSchemaRes3_1_0.data;
        }
	}
}
