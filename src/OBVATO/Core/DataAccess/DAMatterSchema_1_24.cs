/*
 * Matter schema 1.24 changes nothing from 1.23 except the create query, which is built from the
 * 1.24 data resource rather than a tables resource.
 */
using OBVATO.Core.DataAccess.Schema.Matter;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
    public class DAMatterSchema_1_24 : DAMatterSchema_1_23
    {
        public DAMatterSchema_1_24(DbStorage storage)
            : this(storage, new Version(1, 24))
        {
        }

        /// <summary>
        /// The version is passed straight through, so a subclass keeps its own number all the way
        /// down to the base.
        /// </summary>
        public DAMatterSchema_1_24(DbStorage storage,
            Version version
            )
            : base(storage, version)
        {
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            // The base override is skipped; only this resource is appended.
            return Storage.CreateQueryBuilder() + MatterSchemaRes_1_24.data;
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
                    "OBVATO.Core.DataAccess.DAMatterSchema_1_24"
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
