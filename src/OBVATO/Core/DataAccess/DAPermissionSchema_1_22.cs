/*
 * Permission schema 1.22 inherits everything from 1.21 and replaces only the create query, which
 * it builds from the 1.22 data resource.
 */
using OBVATO.Core.DataAccess.Schema.Permission;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
    public class DAPermissionSchema_1_22 : DAPermissionSchema_1_21
    {
        public DAPermissionSchema_1_22(DbStorage storage)
            : this(storage, new Version(1, 22))
        {
        }

        /// <summary>
        /// Forwards the version to 1.21 unchanged, so 1.23 and 1.24 keep their own version numbers.
        /// </summary>
        public DAPermissionSchema_1_22(DbStorage storage,
                  Version version)
            : base(storage, version)
        {
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            // A fresh builder receives only the 1.22 resource; the 1.21 script is not included.
            return Storage.CreateQueryBuilder() + PermissionSchemaRes_1_22.data;
        }

        # region private section

        /// <summary>
        /// Obtained on first access and then reused from m_logger.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = OBVATO.Utilities.Logging.Logger.
                              GetLogger(
                    "OBVATO.Core.DataAccess.DAPermissionSchema_1_21"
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
