using System;
using OBVATO.Utilities.Logging;
using OBVATO.Core.Storage;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess.Schema.Jaltetro;


namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Provides access to the database
    /// </summary>
    public class DAJaltetroIndexedSchema_1_2 : DAJaltetroIndexedSchema_1_1
    {
        /// <summary>
        /// The logger instance
        /// </summary>
        private Logger m_logger;

        /// <summary>
        /// Initializes an instance of <b>DAJaltetroIndexedSchema_1_2</b>
        /// </summary>
        /// <param name="storage">Reference to the driver instance</param>
        public DAJaltetroIndexedSchema_1_2(
            DbStorage storage
        ) : this(new Version(1, 2), storage)
        {
        }

        /// <summary>
        /// Initializes an instance of <b>DAJaltetroIndexedSchema_1_2</b>
        /// </summary>
        /// <param name="version">The schema version</param>
        /// <param name="storage">Reference to the driver instance</param>
        public DAJaltetroIndexedSchema_1_2(
            Version version,
            DbStorage storage
        ) : base(version, storage)
        {
        }

        /// <summary>
        /// Constructs the query to create the schema
        /// </summary>
        protected override QueryBuilder BuildCreateQuery()
        {
            // Only the 1.2 tables resource is appended. The base override is not called, so this
            // holds the 1.2 statements alone.
            return this.Storage.CreateQueryBuilder() + JaltetroIndexedSchemaRes_1_2.tables;
        }
        /// <summary>
        /// Constructs the query to build the mapping between the indexed_gdedoc
        /// entity and its storage table
        /// </summary>
        protected override void BuildIndexedDocMapping(
            StorageAttributesMapper mapper
        )
        {
            // The base call keeps the earlier indexed document columns, and folder_id is appended
            // after them. Version 1.4 extends this same method again by calling it as its base.
            base.BuildIndexedDocMapping(mapper);
            mapper.AddMapping(IndexedJaltetroDocAttributes.FolderId, "folder_id");
        }

        /// <summary>
        /// Returns the logger instance
        /// </summary>
        private Logger Log
        {
            get
            {
                // The logger name uses the DocGenerator namespace rather than this class's
                // namespace, so entries are logged under that name.
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DocGenerator.DataAccess.DAJaltetroIndexedSchema_1_2");
                }
                return m_logger;
            }
        }
    }
}
