/*
 * Permission schema 1.33, derived from 1.32, differs from it only in the create query, which it
 * builds from the 1.33 data resource.
 */
using OBVATO.Core.DataAccess.Schema.Permission;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
    public class DAPermissionSchema_1_33 : DAPermissionSchema_1_32
    {
        public DAPermissionSchema_1_33(DbStorage storage)
            : this(storage, new Version(1, 33))
        {
        }

        /// <summary>
        /// Passes the version through as given; 1.34 reaches this constructor with version 1.34 and
        /// keeps it.
        /// </summary>
        public DAPermissionSchema_1_33(DbStorage storage,
                  Version version)
            : base(storage, version)
        {
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            // The 1.32 override is skipped, so the new builder holds only the 1.33 data.
            return Storage.CreateQueryBuilder() + PermissionSchemaRes_1_33.data;
        }

        # region private section

        /// <summary>
        /// Fetched once on first use, then returned from m_logger.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = OBVATO.Utilities.Logging.Logger.
                              GetLogger(
                    "OBVATO.Core.DataAccess.DAPermissionSchema_1_33"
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
