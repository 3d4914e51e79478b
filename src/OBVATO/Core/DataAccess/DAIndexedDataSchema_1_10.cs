/*
 * Defines schema version 1.10 of the indexed data access layer, one step above 1.9 on the version
 * chain. It supplies the table creation text from the 1.10 resource and empty index create and
 * remove queries, and leaves every mapping unchanged.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess.Schema.IndexedData;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// DataAccess IndexedData schema version 1.10 
    /// </summary>
    internal class DAIndexedDataSchema_1_10 : DAIndexedDataSchema_1_9
    {
        #region ctor
        public DAIndexedDataSchema_1_10(DbStorage storage) :
           this(new Version(1, 10), storage)
        {
        }

        public DAIndexedDataSchema_1_10(Version version,
            DbStorage storage) :
            base(version, storage)
        {
        }
        #endregion ctor

        #region Logger
        /// <summary>
        /// The logger is created on first access and cached in m_logger for later reads.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAIndexedDataSchema_1_10");
                return m_logger;
            }
        } Logger m_logger;
        #endregion Logger

        #region Build queries

        #region Create queries
        protected override QueryBuilder BuildCreateQuery()
        {
            return Storage.CreateQueryBuilder() +
                IndexedDataSchemaRes_1_10.tables;
        }

        /// <summary>
        /// Returns an empty builder without calling base, so the matter actor index statements from
        /// 1.9 are not part of this version's index query. The entity argument is ignored.
        /// </summary>
        protected override QueryBuilder BuildCreateTableIndexesQuery(Enum entity = null)
        {
            return Storage.CreateQueryBuilder();
        }
        #endregion Create queries

        #region Remove queries
        /// <summary>
        /// Mirrors the create override: this version removes no indexes.
        /// </summary>
        protected override QueryBuilder BuildRemoveTableIndexesQuery(Enum entity = null)
        {
            return Storage.CreateQueryBuilder();
        }

        #endregion Remove queries

        #endregion Build queries
    }
}
