/*
 * Adds the file extension table to the document schema at version 1.20, registering it in the
 * constructor with a virtual mapping builder, and supplies the 1.20 tables script as the create
 * query. The mapping ties Id and the shared tracking columns first, then the three extension
 * attributes name, file and default_file.
 */
using System;
using OBVATO.Core.DataAccess.Schema.Jaltetro;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// DAJaltetroSchema_1_20
    /// </summary>
    public class DAJaltetroSchema_1_20 : DAJaltetroSchema_1_19
    {
        /// <summary>
        /// DAJaltetroSchema_1_20
        /// </summary>
        /// <param name="storage">The storage</param>
        public DAJaltetroSchema_1_20(DbStorage storage) : this(new Version(1, 20), storage)
        {
        }

        /// <summary>
        /// DAJaltetroSchema_1_20
        /// </summary>
        /// <param name="version">The version</param>
        /// <param name="storage">The storage</param>
        /// <returns>DAJaltetroSchema_1_20</returns>
        public DAJaltetroSchema_1_20(Version version, DbStorage storage) : base(version, storage)
        {
            // The table is named business.file_extension. Because the builder passed here is
            // virtual, a subclass can override it to extend this mapping without registering the
            // table again.
            RegisterTable(JaltetroEntity.FileExtension, "business.file_extension", BuildJaltetroDocFileExtensionMapping);
        }


        /// <summary>
        /// Defines the data access attributes used for each table.
        /// </summary>
        /// <param name="mapper">The mapper</param>
        protected virtual void BuildJaltetroDocFileExtensionMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");
            // AddTrackingMappings is inherited and adds the tracking columns shared by the tables
            // that call it; it sits between Id and this table's own columns.
            AddTrackingMappings(mapper);
            mapper.AddMapping(JaltetroDocFileExtensionAttributes.Name, "name");
            mapper.AddMapping(JaltetroDocFileExtensionAttributes.File, "file");
            mapper.AddMapping(JaltetroDocFileExtensionAttributes.DefaultFile, "default_file");
        }

        /// <summary>
        /// BuildCreateQuery
        /// </summary>
        /// <returns>QueryBuilder</returns>
        protected override QueryBuilder BuildCreateQuery()
        {
            return this.Storage.CreateQueryBuilder() + JaltetroSchemaRes_1_20.tables;
        }

        private Logger Log => m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAJaltetroSchema_1_20"));
        private Logger m_logger;
    }
}
