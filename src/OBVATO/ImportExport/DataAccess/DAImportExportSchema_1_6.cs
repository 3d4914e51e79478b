/*
 * Data-access layer for version 1.6 of the import/export schema, derived from the 1.5 layer. Its
 * creation query holds only the 1.6 tables resource. It also extends the inherited JaltetroImport
 * attribute mapping with one more column.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.ImportExport.DataAccess.Schemas;
using OBVATO.ImportExport.DataObjects;
using OBVATO.Utilities.Logging;


namespace OBVATO.ImportExport.DataAccess
{
    public class DAImportExportSchema_1_6 : DAImportExportSchema_1_5
    {
        public DAImportExportSchema_1_6(DbStorage storage) : this(new Version(1, 6), storage) { }
        public DAImportExportSchema_1_6(Version version, DbStorage storage) : base(version, storage) { }

        /// <summary>
        /// As in 1.5, the base query is not included, so the builder carries only
        /// ImportExportSchemaRes_1_6.tables.
        /// </summary>
        protected override QueryBuilder BuildCreateQuery()
        {
            QueryBuilder queryBuilder = Storage.CreateQueryBuilder();
            queryBuilder += ImportExportSchemaRes_1_6.tables;
            return queryBuilder;
        }

        /// <summary>
        /// Calls the base first so the mappings from earlier versions are already in the mapper,
        /// then maps JaltetroImportAttributes.Data to the column named data.
        /// </summary>
        protected override void BuildJaltetroImportMapping(StorageAttributesMapper mapper)
        {
            base.BuildJaltetroImportMapping(mapper);
            
            mapper.AddMapping(JaltetroImportAttributes.Data, "data");
        }
     
        #region Private
        /// <summary>
        /// Looked up on first access and cached in m_logger.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAImportExportSchema_1_6");
                return m_logger;
            }
        }

        private Logger m_logger;
        #endregion
    }
}
