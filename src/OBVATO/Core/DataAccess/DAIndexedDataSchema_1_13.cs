/*
 * Defines schema version 1.13, which only swaps in the 1.13 table creation text. Its index create
 * and remove queries and all its mappings are inherited unchanged from 1.12, whose index queries
 * are empty.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess.Schema.IndexedData;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// DataAccess IndexedData schema version 1.13 
    /// </summary>
    internal class DAIndexedDataSchema_1_13 : DAIndexedDataSchema_1_12
    {
        #region ctor
        public DAIndexedDataSchema_1_13(DbStorage storage) :
           this(new Version(1, 13), storage)
        {
        }

        public DAIndexedDataSchema_1_13(Version version,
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
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAIndexedDataSchema_1_13");
                return m_logger;
            }
        } Logger m_logger;
        #endregion Logger

        #region Build queries

        #region Create queries
        /// <summary>
        /// Builds a fresh builder from storage on each call and combines it with the 1.13 table
        /// resource. Nothing from the base create query is included.
        /// </summary>
        protected override QueryBuilder BuildCreateQuery()
        {
            return Storage.CreateQueryBuilder() +
                IndexedDataSchemaRes_1_13.tables;
        }
        #endregion Create queries

        #endregion Build queries
    }
}
