/*
 * Permission schema 1.31 sits on top of 1.30 and changes only the create query, which uses the
 * 1.31 data resource.
 */
using OBVATO.Core.DataAccess.Schema.Permission;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
    public class DAPermissionSchema_1_31 : DAPermissionSchema_1_30
    {
        public DAPermissionSchema_1_31(DbStorage storage)
            : this(storage, new Version(1, 31))
        {
        }

        /// <summary>
        /// Called with 1.31 by the constructor above, or with 1.32 by the subclass; the value goes
        /// to 1.30 unchanged.
        /// </summary>
        public DAPermissionSchema_1_31(DbStorage storage,
                   Version version)
            : base(storage, version)
        {
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            // A fresh builder gets only the 1.31 data appended; the base script is left out.
            return Storage.CreateQueryBuilder() + PermissionSchemaRes_1_31.data;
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
                    "OBVATO.Core.DataAccess.DAPermissionSchema_1_31"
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
