/*
 * Permission schema 1.34 keeps all of 1.33 and overrides only the create query, which is taken
 * from the 1.34 data resource.
 */
using OBVATO.Core.DataAccess.Schema.Permission;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
    public class DAPermissionSchema_1_34 : DAPermissionSchema_1_33
    {
        public DAPermissionSchema_1_34(DbStorage storage)
            : this(storage, new Version(1, 34))
        {
        }

        /// <summary>
        /// Forwards the version unchanged, so a subclass that passes its own version keeps it
        /// through the whole chain.
        /// </summary>
        public DAPermissionSchema_1_34(DbStorage storage,
                  Version version)
            : base(storage, version)
        {
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            // Only this resource is appended to a new builder; the 1.33 script is not included.
            return Storage.CreateQueryBuilder() + PermissionSchemaRes_1_34.data;
        }

        # region private section

        /// <summary>
        /// Created lazily on first access and cached in m_logger.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = OBVATO.Utilities.Logging.Logger.
                              GetLogger(
                    "OBVATO.Core.DataAccess.DAPermissionSchema_1_34"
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
