/*
 * Permission schema 1.23 sits on top of 1.22. The create query is its only override, now built
 * from the 1.23 data resource.
 */
using OBVATO.Core.DataAccess.Schema.Permission;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
    public class DAPermissionSchema_1_23 : DAPermissionSchema_1_22
    {
        public DAPermissionSchema_1_23(DbStorage storage)
            : this(storage, new Version(1, 23))
        {
        }

        /// <summary>
        /// The version travels unchanged to the 1.22 constructor; for example, 1.24 arrives here
        /// with version 1.24 and keeps it.
        /// </summary>
        public DAPermissionSchema_1_23(DbStorage storage,
                   Version version)
            : base(storage, version)
        {
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            // Only this resource is appended to the new builder; the base override is skipped.
            return Storage.CreateQueryBuilder() + PermissionSchemaRes_1_23.data;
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
                    "OBVATO.Core.DataAccess.DAPermissionSchema_1_23"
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
