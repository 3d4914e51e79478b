/*
 * Permission schema 1.28 inherits everything from 1.27 and swaps only the create query for one
 * built from the 1.28 data resource.
 */
using OBVATO.Core.DataAccess.Schema.Permission;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
    public class DAPermissionSchema_1_28 : DAPermissionSchema_1_27
    {
        public DAPermissionSchema_1_28(DbStorage storage)
            : this(storage, new Version(1, 28))
        {
        }

        /// <summary>
        /// Passes the version on as given, so 1.29 and later versions keep their own number through
        /// this layer.
        /// </summary>
        public DAPermissionSchema_1_28(DbStorage storage,
                   Version version)
            : base(storage, version)
        {
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            // A new builder gets only the 1.28 resource appended; the 1.27 override is skipped.
            return Storage.CreateQueryBuilder() + PermissionSchemaRes_1_28.data;
        }

        # region private section

        /// <summary>
        /// Looked up on first access and cached in m_logger for later calls.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = OBVATO.Utilities.Logging.Logger.
                              GetLogger(
                    "OBVATO.Core.DataAccess.DAPermissionSchema_1_28"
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
