/*
 * Defines schema version 1.17, which supplies the 1.17 table creation text and empty index create
 * and remove queries. Every mapping and table registration is inherited from 1.16.
 */
using OBVATO.Core.Storage;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess.Schema.IndexedData;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// DataAccess IndexedData schema version 1.17 
    /// </summary>
    internal class DAIndexedDataSchema_1_17 : DAIndexedDataSchema_1_16
    {
        #region ctor
        public DAIndexedDataSchema_1_17(DbStorage storage) :
           this(new Version(1, 17), storage)
        {
        }

        public DAIndexedDataSchema_1_17(Version version,
            DbStorage storage) :
            base(version, storage)
        {
        }
        #endregion ctor

        #region Logger
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAIndexedDataSchema_1_17");
                return m_logger;
            }
        } Logger m_logger;
        #endregion Logger

        #region Build queries

        #region Create queries
        /// <summary>
        /// Only the 1.17 resource is combined in; the table text of earlier versions is not
        /// repeated through base.
        /// </summary>
        protected override QueryBuilder BuildCreateQuery()
        {
            return Storage.CreateQueryBuilder() +
                IndexedDataSchemaRes_1_17.tables;
        }

        /// <summary>
        /// Returns an empty builder without calling base, so the share category and share
        /// transaction indexes of 1.16 are left out of this version's index query.
        /// </summary>
        protected override QueryBuilder BuildCreateTableIndexesQuery(Enum entity = null)
        {
            return Storage.CreateQueryBuilder();
        }
        #endregion Create queries

        #region Remove queries
        /// <summary>
        /// Likewise leaves out the 1.16 delete fragments.
        /// </summary>
        protected override QueryBuilder BuildRemoveTableIndexesQuery(Enum entity = null)
        {
            return Storage.CreateQueryBuilder();
        }

        #endregion Remove queries

        #endregion Build queries
    }
}
