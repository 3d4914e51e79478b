/*
 * Permission schema 1.21 extends 1.20 without new tables or mappings; only the create query
 * changes, and it is taken from the 1.21 data resource.
 */
using OBVATO.Core.DataAccess.Schema.Permission;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
    public class DAPermissionSchema_1_21 : DAPermissionSchema_1_20
    {
        public DAPermissionSchema_1_21(DbStorage storage)
            : this(storage, new Version(1, 21))
        {
        }

        /// <summary>
        /// Called with 1.21 by the constructor above, or by 1.22 with its own version, which is
        /// forwarded as given.
        /// </summary>
        public DAPermissionSchema_1_21(DbStorage storage,
                   Version version)
            : base(storage, version)
        {
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            // Does not call the base override, so only the 1.21 data goes into the builder.
            return Storage.CreateQueryBuilder() + PermissionSchemaRes_1_21.data;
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
