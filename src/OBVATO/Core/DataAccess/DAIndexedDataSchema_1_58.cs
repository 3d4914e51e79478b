/*
 * Moves the indexed data schema to version 1.58 by supplying that version's tables script. Tables
 * and column mappings are inherited from 1.57 unchanged, since this class registers none and
 * overrides no mapping builder.
 */
using System;
using OBVATO.Core.DataAccess.Schema.IndexedData;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// DAIndexedDataSchema_1_58
    /// </summary>
    internal class DAIndexedDataSchema_1_58 : DAIndexedDataSchema_1_57
    {
        /// <summary>
        /// DAIndexedDataSchema_1_58
        /// </summary>
        /// <param name="storage">The storage</param>
        public DAIndexedDataSchema_1_58(DbStorage storage) : this(new Version(1, 58), storage)
        {
        }

        /// <summary>
        /// DAIndexedDataSchema_1_58
        /// </summary>
        /// <param name="version">The version</param>
        /// <param name="storage">The storage</param>
        /// <returns>DAIndexedDataSchema_1_58</returns>
        public DAIndexedDataSchema_1_58(Version version, DbStorage storage) : base(version, storage)
        {
        }

        #region Protected methods

        /// <summary>
        /// BuildCreateQuery
        /// </summary>
        /// <returns>QueryBuilder</returns>
        protected override QueryBuilder BuildCreateQuery()
        {
            // Earlier versions' scripts are not chained in here because base.BuildCreateQuery is
            // not called; the query is a fresh builder plus the 1.58 tables script.
            return this.Storage.CreateQueryBuilder() + IndexedDataSchemaRes_1_58.tables;
        }
        #endregion

        private Logger Log => m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAIndexedDataSchema_1_58"));
        private Logger m_logger;
    }
}
