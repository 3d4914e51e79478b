/*
 * Moves the schema to version 1.1 by replacing only the create query. The constructors pass the
 * version up, so the matter table registration and its box and filling mapping come unchanged from
 * version 1.0.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataAccess.Schema.IndexedData;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// DAIndexedDataSchema2_1_1
    /// </summary>
    internal class DAIndexedDataSchema2_1_1 : DAIndexedDataSchema2_1_0
    {
        /// <summary>
        /// DAIndexedDataSchema2_1_1
        /// </summary>
        /// <param name="storage">The storage</param>
        public DAIndexedDataSchema2_1_1(DbStorage storage) : this(new Version(1, 1), storage)
        {
        }

        /// <summary>
        /// DAIndexedDataSchema2_1_1
        /// </summary>
        /// <param name="version">The version</param>
        /// <param name="storage">The storage</param>
        /// <returns>DAIndexedDataSchema2_1_1</returns>
        public DAIndexedDataSchema2_1_1(Version version, DbStorage storage) : base(version, storage)
        {
        }

        #region Protected methods

        /// <summary>
        /// BuildCreateQuery
        /// </summary>
        /// <returns>QueryBuilder</returns>
        protected override QueryBuilder BuildCreateQuery()
        {
            // Base is not called, so the 1.0 tables script is not part of this query; only the 1.1
            // data resource is added to the fresh builder.
            return this.Storage.CreateQueryBuilder() + IndexedDataSchemaRes2_1_1.data;
        }
        #endregion

        private Logger Log => m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAIndexedDataSchema2_1_1"));
        private Logger m_logger;
    }
}
