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
    public class DAJaltetroIndexedSchema_1_3 : DAJaltetroIndexedSchema_1_2
    {
        /// <summary>
        /// The logger instance
        /// </summary>
        private Logger m_logger;

        /// <summary>
        /// Initializes an instance of <b>DAJaltetroIndexedSchema_1_3</b>
        /// </summary>
        /// <param name="storage">Reference to the driver instance</param>
        public DAJaltetroIndexedSchema_1_3(
            DbStorage storage
        ) : this(new Version(1, 3), storage)
        {
        }

        /// <summary>
        /// Initializes an instance of <b>DAJaltetroIndexedSchema_1_3</b>
        /// </summary>
        /// <param name="version">The schema version</param>
        /// <param name="storage">Reference to the driver instance</param>
        public DAJaltetroIndexedSchema_1_3(
            Version version,
            DbStorage storage
        ) : base(version, storage)
        {
            // The external document table is registered after the base constructor has already
            // registered the earlier indexed tables. Its mapping method is virtual, so later
            // versions can override it.
            this.RegisterTable(
                IndexedJaltetroEntity.ExternalJaltetroDoc,
                "indexed_data.external_gdedoc",
                this.BuildIndexedExternalJaltetroDocMapping
            );
        }

        /// <summary>
        /// Constructs the query to create the schema
        /// </summary>
        protected override QueryBuilder BuildCreateQuery()
        {
            // Only the 1.3 tables resource is appended. The base override is not called, so
            // earlier scripts are not repeated.
            return this.Storage.CreateQueryBuilder() + JaltetroIndexedSchemaRes_1_3.tables;
        }

        /// <summary>
        /// Constructs the query to build the mapping between the indexed_external_gdedoc
        /// entity and its storage table
        /// </summary>
        protected virtual void BuildIndexedExternalJaltetroDocMapping(
            StorageAttributesMapper mapper
        )
        {
            // The id and the standard search columns are mapped first, matching the other indexed
            // tables. The remaining columns are the external document's own fields, including the
            // gdedoc_id link.
            mapper.AddMapping(StandardAttributes.Id, "id");
            mapper.AddMapping(StandardIndexedAttributes.SearchParts, "search_parts");
            mapper.AddMapping(StandardIndexedAttributes.SearchString, "search_string");
            mapper.AddMapping(IndexedExternalJaltetroDocAttributes.EntrySource, "entry_source");
            mapper.AddMapping(IndexedExternalJaltetroDocAttributes.ExternalId, "external_id");
            mapper.AddMapping(IndexedExternalJaltetroDocAttributes.Filename, "filename");
            mapper.AddMapping(IndexedExternalJaltetroDocAttributes.FolderId, "folder_id");
            mapper.AddMapping(IndexedExternalJaltetroDocAttributes.JaltetroDocId, "gdedoc_id");
            mapper.AddMapping(IndexedExternalJaltetroDocAttributes.MatterId, "matter_id");
            mapper.AddMapping(IndexedExternalJaltetroDocAttributes.OfficeId, "office_id");
            mapper.AddMapping(IndexedExternalJaltetroDocAttributes.UserActorId, "user_actor_id");
        }
        /// <summary>
        /// Returns the logger instance
        /// </summary>
        private Logger Log
        {
            get
            {
                // The logger name uses the DocGenerator namespace, not this class's namespace, so
                // entries are logged under that name.
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DocGenerator.DataAccess.DAJaltetroIndexedSchema_1_3");
                }
                return m_logger;
            }
        }
    }
}
