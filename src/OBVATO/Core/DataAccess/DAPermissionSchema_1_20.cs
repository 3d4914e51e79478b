/*
 * Permission schema 1.20, derived from 1.19, differs from it only in the create query, which uses
 * the 1.20 data resource.
 */
using OBVATO.Core.DataAccess.Schema.Permission;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
    public class DAPermissionSchema_1_20 : DAPermissionSchema_1_19
    {
        public DAPermissionSchema_1_20(DbStorage storage)
            : this(storage, new Version(1, 20))
        {
        }

        /// <summary>
        /// Passes the version through untouched; 1.21 relies on this to carry its own number down
        /// the chain.
        /// </summary>
        public DAPermissionSchema_1_20(DbStorage storage,
                        Version version)
            : base(storage, version)
        {
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            // The new builder receives only this version's data; nothing from the 1.19 override is
            // added.
            return Storage.CreateQueryBuilder() + PermissionSchemaRes_1_20.data;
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
                    "OBVATO.Core.DataAccess.DAPermissionSchema_1_20"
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
