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
    public class DAJaltetroIndexedSchema_1_4 : DAJaltetroIndexedSchema_1_3
    {
        /// <summary>
        /// The logger instance
        /// </summary>
        private Logger m_logger;

        /// <summary>
        /// Initializes an instance of <b>DAJaltetroIndexedSchema_1_4</b>
        /// </summary>
        /// <param name="storage">Reference to the driver instance</param>
        public DAJaltetroIndexedSchema_1_4(
            DbStorage storage
        ) : this(new Version(1, 4), storage)
        {
        }

        /// <summary>
        /// Initializes an instance of <b>DAJaltetroIndexedSchema_1_4</b>
        /// </summary>
        /// <param name="version">The schema version</param>
        /// <param name="storage">Reference to the driver instance</param>
        public DAJaltetroIndexedSchema_1_4(
            Version version,
            DbStorage storage
        ) : base(version, storage)
        {
            // The deleted-documents table is registered after the base constructor, so the indexed
            // tables from earlier versions are already in place when it is added. Its mapping
            // method is virtual, so later versions can extend it.
            this.RegisterTable(
                IndexedJaltetroEntity.DocDeleted,
                "indexed_data.gdedoc_deleted",
                this.BuildIndexedDocDeletedMapping
            );
        }

        /// <summary>
        /// Constructs the query to create the schema
        /// </summary>
        protected override QueryBuilder BuildCreateQuery()
        {
            // Only the 1.4 tables resource is appended. Earlier indexed scripts come from their
            // own overrides.
            return this.Storage.CreateQueryBuilder() + JaltetroIndexedSchemaRes_1_4.tables;
        }

        /// <summary>
        /// The query for building indexed doc mapping
        /// </summary>
        protected override void BuildIndexedDocMapping(
            StorageAttributesMapper mapper
        )
        {
            // The base call keeps earlier columns, including folder_id added at 1.2, and then
            // last_access is appended.
            base.BuildIndexedDocMapping(mapper);
            mapper.AddMapping(IndexedJaltetroDocAttributes.LastAccess, "last_access");
        }

        /// <summary>
        /// The query to build the indexed doc deleted mapping
        /// </summary>
        protected virtual void BuildIndexedDocDeletedMapping(
            StorageAttributesMapper mapper
        )
        {
            // The id and the two standard search columns come first, as in the other indexed
            // tables. Size maps to the column file_size, not size, so the names differ on purpose
            // here.
            mapper.AddMapping(StandardAttributes.Id, "id");
            mapper.AddMapping(StandardIndexedAttributes.SearchParts, "search_parts");
            mapper.AddMapping(StandardIndexedAttributes.SearchString, "search_string");
            mapper.AddMapping(IndexedJaltetroDocDeletedAttributes.ObjectClassId, "object_class_id");
            mapper.AddMapping(IndexedJaltetroDocDeletedAttributes.ObjectId, "object_id");
            mapper.AddMapping(IndexedJaltetroDocDeletedAttributes.Name, "name");
            mapper.AddMapping(IndexedJaltetroDocDeletedAttributes.Size, "file_size");
            mapper.AddMapping(IndexedJaltetroDocDeletedAttributes.DeletedDate, "deleted_date");
            mapper.AddMapping(IndexedJaltetroDocDeletedAttributes.FolderId, "folder_id");
            mapper.AddMapping(IndexedJaltetroDocDeletedAttributes.DeletedBy, "deleted_by");
        }

        /// <summary>
        /// Returns the logger instance
        /// </summary>
        private Logger Log
        {
            get
            {
                // The logger name uses the DocGenerator namespace rather than this class's
                // DataAccess namespace, so entries are logged under that name.
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DocGenerator.DataAccess.DAJaltetroIndexedSchema_1_4");
                }
                return m_logger;
            }
        }
    }
}
