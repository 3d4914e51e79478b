using OBVATO.Core.DataAccess.Schema.Permission;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
	/// <summary>
	/// Data Access Schema for PermissionEntity, version 2.1.0.
	/// </summary>
	public class DAPermissionSchema2_1_0 : DASchema
	{
		/// <summary>
		/// The name constant.
		/// </summary>
		public static string c_name = "business\\permission2";

		/// <summary>
		/// Constructor. Set the <see cref="System.Version"/>.
		/// </summary>
		/// <param name="version">The version.</param>
        /// <param name="storage">The DbStorage.</param>
		public DAPermissionSchema2_1_0(Version version, DbStorage storage) : base(typeof(PermissionEntity), c_name, version, storage)
        { }
        
		/// <summary>
		/// Constructor. Set <see cref="System.Version"/> to 2.1.0.
		/// </summary>
        /// <param name="storage">The DbStorage.</param>
		public DAPermissionSchema2_1_0(DbStorage storage) : this(new Version(1, 0), storage)
		{ }

        /// <summary>
        /// Logger.
        /// </summary>
        private Logger Log
        {
            // The logger is created on first access and cached.
            get {
              if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAPermissionSchema2_1_0");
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
            // Appends the data resource, not a tables script, so this step loads permission data.
            return Storage.CreateQueryBuilder() + PermissionSchemaRes2_1_0.data;
        }
	}
}
