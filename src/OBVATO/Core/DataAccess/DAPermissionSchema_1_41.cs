/*
 * Permission schema 1.41 derives from 1.40 and changes only the create query, which it builds from
 * the 1.41 data resource.
 */
using OBVATO.Core.DataAccess.Schema.Permission;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
    public class DAPermissionSchema_1_41 : DAPermissionSchema_1_40
    {
        public DAPermissionSchema_1_41(DbStorage storage)
            : this(storage, new Version(1, 41))
        {
        }

        /// <summary>
        /// The version is passed on unchanged, so a subclass can carry its own number through this
        /// constructor to the base.
        /// </summary>
        public DAPermissionSchema_1_41(DbStorage storage,
            Version version)
            : base(storage, version)
        {
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            // The 1.40 override is not called; the builder holds only the 1.41 data.
            return Storage.CreateQueryBuilder() + PermissionSchemaRes_1_41.data;
        }

        # region private section

        /// <summary>
        /// Obtained on first use and cached in m_logger.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = OBVATO.Utilities.Logging.Logger.
                              GetLogger(
                    "OBVATO.Core.DataAccess.DAPermissionSchema_1_41"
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
