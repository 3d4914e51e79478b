/*
 * Permission schema 1.30 keeps all of 1.29 and overrides only the create query, which it builds
 * from the 1.30 data resource.
 */
using OBVATO.Core.DataAccess.Schema.Permission;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
    public class DAPermissionSchema_1_30 : DAPermissionSchema_1_29
    {
        public DAPermissionSchema_1_30(DbStorage storage)
            : this(storage, new Version(1, 30))
        {
        }

        /// <summary>
        /// The version is passed through as given, so 1.31 keeps its own number when it chains
        /// through this constructor.
        /// </summary>
        public DAPermissionSchema_1_30(DbStorage storage,
                    Version version)
            : base(storage, version)
        {
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            // Does not call the 1.29 override; the builder carries only this resource.
            return Storage.CreateQueryBuilder() + PermissionSchemaRes_1_30.data;
        }

        # region private section

        /// <summary>
        /// Created on first access and reused from m_logger afterwards.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = OBVATO.Utilities.Logging.Logger.
                              GetLogger(
                    "OBVATO.Core.DataAccess.DAPermissionSchema_1_30"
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
