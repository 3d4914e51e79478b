/*
 * Permission schema 1.17 inherits all of 1.16 and overrides one thing, the create query, which it
 * builds from the 1.17 data resource.
 */
using OBVATO.Core.DataAccess.Schema.Permission;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
    public class DAPermissionSchema_1_17 : DAPermissionSchema_1_16
    {
        public DAPermissionSchema_1_17(DbStorage storage)
            : this(storage, new Version(1, 17))
        {
        }

        /// <summary>
        /// The version is forwarded unchanged, so when 1.18 calls this constructor with its own
        /// number, that number reaches the base.
        /// </summary>
        public DAPermissionSchema_1_17(DbStorage storage,
                   Version version)
            : base(storage, version)
        {
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            // There is no call to the base override, so the new builder holds only the 1.17 data.
            return Storage.CreateQueryBuilder() + PermissionSchemaRes_1_17.data;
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
                    "OBVATO.Core.DataAccess.DAPermissionSchema_1_17"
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
