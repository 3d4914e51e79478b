/*
 * Permission schema 1.18 sits on top of 1.17; its sole change is building the create query from
 * the 1.18 data resource.
 */
using OBVATO.Core.DataAccess.Schema.Permission;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
    public class DAPermissionSchema_1_18 : DAPermissionSchema_1_17
    {
        public DAPermissionSchema_1_18(DbStorage storage)
            : this(storage, new Version(1, 18))
        {
        }
        
        /// <summary>
        /// Reached from the one-argument constructor with version 1.18, or from 1.19 with that
        /// class's version, which it passes on as is.
        /// </summary>
        public DAPermissionSchema_1_18(DbStorage storage,
                            Version version)
            : base(storage, version)
        {
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            // Starts a fresh builder and appends only this resource, without the 1.17 script.
            return Storage.CreateQueryBuilder() + PermissionSchemaRes_1_18.data;
        }

        # region private section

        /// <summary>
        /// Fetched on first use and kept in m_logger.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = OBVATO.Utilities.Logging.Logger.
                              GetLogger(
                    "OBVATO.Core.DataAccess.DAPermissionSchema_1_18"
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
