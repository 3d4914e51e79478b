using System;
using OBVATO.Core.DataAccess.Schema.IndexedData;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// DAIndexedDataSchema_1_60
    /// </summary>
    internal class DAIndexedDataSchema_1_60 : DAIndexedDataSchema_1_59
    {
        /// <summary>
        /// DAIndexedDataSchema_1_60
        /// </summary>
        /// <param name="storage">The storage</param>
        public DAIndexedDataSchema_1_60(DbStorage storage) : this(new Version(1, 60), storage)
        {
        }

        /// <summary>
        /// DAIndexedDataSchema_1_60
        /// </summary>
        /// <param name="version">The version</param>
        /// <param name="storage">The storage</param>
        /// <returns>DAIndexedDataSchema_1_60</returns>
        public DAIndexedDataSchema_1_60(Version version, DbStorage storage) : base(version, storage)
        {
        }

        #region Protected methods

        /// <summary>
        /// BuildCreateQuery
        /// </summary>
        /// <returns>QueryBuilder</returns>
        protected override QueryBuilder BuildCreateQuery()
        {
            // Only the 1.60 table script is emitted here.
            return this.Storage.CreateQueryBuilder() + IndexedDataSchemaRes_1_60.tables;
        }

        /// <summary>
        /// Defines the data access attributes used for each table.
        /// </summary>
        /// <param name="mapper">The mapper</param>
        protected override void BuildActivityMapping(StorageAttributesMapper mapper)
        {
            // The base call keeps the earlier activity columns, and pricing_mode_system_id is
            // appended after them.
            base.BuildActivityMapping(mapper);
            mapper.AddMapping(IndexedActivityAttributes.PricingModeSystemId, "pricing_mode_system_id");
        }
        #endregion

        /// <summary>
        /// The logger is created lazily on first access and cached in m_logger.
        /// </summary>
        private Logger Log => m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAIndexedDataSchema_1_60"));
        private Logger m_logger;
    }
}
