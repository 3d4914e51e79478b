/*
 * Permission schema 1.26, built on 1.25, changes only the create query, which now uses the 1.26
 * data resource.
 */
using OBVATO.Core.DataAccess.Schema.Permission;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
    public class DAPermissionSchema_1_26 : DAPermissionSchema_1_25
    {
        public DAPermissionSchema_1_26(DbStorage storage)
            : this(storage, new Version(1, 26))
        {
        }

        /// <summary>
        /// The version parameter is forwarded untouched, which is how 1.27 keeps its own version
        /// when it calls through here.
        /// </summary>
        public DAPermissionSchema_1_26(DbStorage storage,
                   Version version)
            : base(storage, version)
        {
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            // Only the 1.26 resource is appended; the 1.25 script does not appear.
            return Storage.CreateQueryBuilder() + PermissionSchemaRes_1_26.data;
        }

        # region private section

        /// <summary>
        /// Lazily created on first use and cached in m_logger.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = OBVATO.Utilities.Logging.Logger.
                              GetLogger(
                    "OBVATO.Core.DataAccess.DAPermissionSchema_1_26"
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
