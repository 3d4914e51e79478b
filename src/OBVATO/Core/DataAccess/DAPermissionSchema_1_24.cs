/*
 * Permission schema 1.24 differs from 1.23 only in its create query, which is taken from the 1.24
 * data resource; tables and mappings are inherited.
 */
using OBVATO.Core.DataAccess.Schema.Permission;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
    public class DAPermissionSchema_1_24 : DAPermissionSchema_1_23
    {
        public DAPermissionSchema_1_24(DbStorage storage)
            : this(storage, new Version(1, 24))
        {
        }

        /// <summary>
        /// Both constructors end here, and the version, whether 1.24 or a subclass's, goes to 1.23
        /// as passed.
        /// </summary>
        public DAPermissionSchema_1_24(DbStorage storage,
                   Version version)
            : base(storage, version)
        {
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            // The 1.23 override is not called, so the builder contains only this resource.
            return Storage.CreateQueryBuilder() + PermissionSchemaRes_1_24.data;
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
                    "OBVATO.Core.DataAccess.DAPermissionSchema_1_24"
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
