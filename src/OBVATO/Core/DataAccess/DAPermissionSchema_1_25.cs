/*
 * Permission schema 1.25 keeps all of 1.24 and overrides only the create query, now sourced from
 * the 1.25 data resource.
 */
using OBVATO.Core.DataAccess.Schema.Permission;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
    public class DAPermissionSchema_1_25 : DAPermissionSchema_1_24
    {
        public DAPermissionSchema_1_25(DbStorage storage)
            : this(storage, new Version(1, 25))
        {
        }

        /// <summary>
        /// Forwards the version as given, so 1.26 can pass its own number through this class to the
        /// base.
        /// </summary>
        public DAPermissionSchema_1_25(DbStorage storage,
                   Version version)
            : base(storage, version)
        {
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            // Starts from a new builder and appends only the 1.25 data, not the base's script.
            return Storage.CreateQueryBuilder() + PermissionSchemaRes_1_25.data;
        }

        # region private section

        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = OBVATO.Utilities.Logging.Logger.
                              GetLogger(
                    "OBVATO.Core.DataAccess.DAPermissionSchema_1_25"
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
