/*
 * Permission schema 1.27 extends 1.26 with no new tables or column mappings. Its one override
 * builds the create query from the 1.27 data resource.
 */
using OBVATO.Core.DataAccess.Schema.Permission;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
    public class DAPermissionSchema_1_27 : DAPermissionSchema_1_26
    {
        public DAPermissionSchema_1_27(DbStorage storage)
            : this(storage, new Version(1, 27))
        {
        }

        /// <summary>
        /// Reached with 1.27 from the constructor above, or with 1.28's version from that subclass;
        /// either value is passed down unchanged.
        /// </summary>
        public DAPermissionSchema_1_27(DbStorage storage,
                   Version version)
            : base(storage, version)
        {
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            // The base override is not called, so only this version's data is in the builder.
            return Storage.CreateQueryBuilder() + PermissionSchemaRes_1_27.data;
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
                    "OBVATO.Core.DataAccess.DAPermissionSchema_1_27"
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
