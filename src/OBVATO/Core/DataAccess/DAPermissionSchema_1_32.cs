/*
 * Permission schema 1.32 inherits all of 1.31 and replaces only the create query, now taken from
 * the 1.32 data resource.
 */
using OBVATO.Core.DataAccess.Schema.Permission;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
    public class DAPermissionSchema_1_32 : DAPermissionSchema_1_31
    {
        public DAPermissionSchema_1_32(DbStorage storage)
            : this(storage, new Version(1, 32))
        {
        }

        /// <summary>
        /// The version is forwarded unchanged, so 1.33 and 1.34 keep their own numbers through this
        /// class.
        /// </summary>
        public DAPermissionSchema_1_32(DbStorage storage,
                  Version version)
            : base(storage, version)
        {
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            // Only the 1.32 resource is appended; the 1.31 override is not called.
            return Storage.CreateQueryBuilder() + PermissionSchemaRes_1_32.data;
        }

        # region private section

        /// <summary>
        /// Built on first access and kept in m_logger.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = OBVATO.Utilities.Logging.Logger.
                              GetLogger(
                    "OBVATO.Core.DataAccess.DAPermissionSchema_1_32"
                    );
                }

                return m_logger;
            }
        }

        # endregion // private section

        # region private fields

        private Logger m_logger;

        # endregion // private fields
    }
}
