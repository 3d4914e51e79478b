/*
 * Permission schema 1.29 sits on 1.28 and changes only the create query, now built from the 1.29
 * data resource.
 */
using OBVATO.Core.DataAccess.Schema.Permission;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
    public class DAPermissionSchema_1_29 : DAPermissionSchema_1_28
    {
        public DAPermissionSchema_1_29(DbStorage storage)
            : this(storage, new Version(1, 29))
        {
        }

        /// <summary>
        /// Forwards the version unchanged; 1.30 calls this with its own version, which then reaches
        /// 1.28 intact.
        /// </summary>
        public DAPermissionSchema_1_29(DbStorage storage,
                   Version version)
            : base(storage, version)
        {
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            // Only the 1.29 data is appended to the new builder; nothing from the base override is
            // included.
            return Storage.CreateQueryBuilder() + PermissionSchemaRes_1_29.data;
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
                    "OBVATO.Core.DataAccess.DAPermissionSchema_1_29"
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
