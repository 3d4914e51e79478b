using System;
using OBVATO.Core.DataAccess.Schema.Jaltetro;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// DAJaltetroSchema_1_21
    /// </summary>
    public class DAJaltetroSchema_1_21 : DAJaltetroSchema_1_20
    {
        /// <summary>
        /// DAJaltetroSchema_1_21
        /// </summary>
        /// <param name="storage">The storage</param>
        public DAJaltetroSchema_1_21(DbStorage storage) : this(new Version(1, 21), storage)
        {
        }

        /// <summary>
        /// DAJaltetroSchema_1_21
        /// </summary>
        /// <param name="version">The version</param>
        /// <param name="storage">The storage</param>
        /// <returns>DAJaltetroSchema_1_21</returns>
        public DAJaltetroSchema_1_21(Version version, DbStorage storage) : base(version, storage)
        {
        }

        /// <summary>
        /// Defines the data access attributes used for each table.
        /// </summary>
        /// <param name="mapper">The mapper</param>
        protected override void BuildJaltetroFolderMapping(StorageAttributesMapper mapper)
        {
            // The base call keeps the earlier folder columns, and identifier is appended after
            // them.
            base.BuildJaltetroFolderMapping(mapper);
            mapper.AddMapping(JaltetroFolderAttributes.Identifier, "identifier");
        }

        /// <summary>
        /// BuildCreateQuery
        /// </summary>
        /// <returns>QueryBuilder</returns>
        protected override QueryBuilder BuildCreateQuery()
        {
            // Only the 1.21 table script is emitted here.
            return this.Storage.CreateQueryBuilder() + JaltetroSchemaRes_1_21.tables;
        }

        /// <summary>
        /// The logger is created lazily on first access and cached in m_logger.
        /// </summary>
        private Logger Log => m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAJaltetroSchema_1_21"));
        private Logger m_logger;
    }
}
