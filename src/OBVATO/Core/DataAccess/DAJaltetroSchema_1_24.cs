using System;
using OBVATO.Core.DataAccess.Schema.Jaltetro;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// DAJaltetroSchema_1_24
    /// </summary>
    public class DAJaltetroSchema_1_24 : DAJaltetroSchema_1_23
    {
        /// <summary>
        /// DAJaltetroSchema_1_24
        /// </summary>
        /// <param name="storage">The storage</param>
        public DAJaltetroSchema_1_24(DbStorage storage) : this(new Version(1, 24), storage)
        {
        }

        /// <summary>
        /// DAJaltetroSchema_1_24
        /// </summary>
        /// <param name="version">The version</param>
        /// <param name="storage">The storage</param>
        /// <returns>DAJaltetroSchema_1_24</returns>
        public DAJaltetroSchema_1_24(Version version, DbStorage storage) : base(version, storage)
        {
            // The document version table is first registered at 1.24, so entities of this type can
            // only be mapped on schema 1.24 and later.
            RegisterTable(JaltetroEntity.JaltetroDocVersion, "business.gdedoc_version", BuildJaltetroDoVersionMapping);
        }


        /// <summary>
        /// Defines the data access attributes used for each table.
        /// </summary>
        /// <param name="mapper">The mapper</param>
        protected virtual void BuildJaltetroDoVersionMapping(StorageAttributesMapper mapper)
        {
            // Id comes first, then the shared tracking columns from AddTrackingMappings, then the
            // version's own columns. Each version row points to its document through gdedoc_id and
            // carries the storage keys and file metadata.
            mapper.AddMapping(StandardAttributes.Id, "id");
            AddTrackingMappings(mapper);
            mapper.AddMapping(JaltetroDocVersionAttributes.JaltetroDocId, "gdedoc_id");
            mapper.AddMapping(JaltetroDocVersionAttributes.PhysicalKey, "physical_key");
            mapper.AddMapping(JaltetroDocVersionAttributes.Comments, "comments");
            mapper.AddMapping(JaltetroDocVersionAttributes.BucketKey, "bucket_key");
            mapper.AddMapping(JaltetroDocVersionAttributes.Size, "size");
            mapper.AddMapping(JaltetroDocVersionAttributes.FileTimestamp, "file_timestamp");
        }

        /// <summary>
        /// Defines the data access attributes used for each table.
        /// </summary>
        /// <param name="mapper">The mapper</param>
        protected override void BuildJaltetroDocMapping(StorageAttributesMapper mapper)
        {
            // The base call keeps the earlier document columns. The comments column is appended
            // after them.
            base.BuildJaltetroDocMapping(mapper);
            mapper.AddMapping(JaltetroDocAttributes.Comments, "comments");
        }

        /// <summary>
        /// BuildCreateQuery
        /// </summary>
        /// <returns>QueryBuilder</returns>
        protected override QueryBuilder BuildCreateQuery()
        {
            // Only the 1.24 table script is emitted here.
            return this.Storage.CreateQueryBuilder() + JaltetroSchemaRes_1_24.tables;
        }

        private Logger Log => m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAJaltetroSchema_1_24"));
        private Logger m_logger;
    }
}
