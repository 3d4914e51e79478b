/*
 * Declares document schema version 1.8, which adds a folder table on top of 1.7. The constructor
 * registers the table with BuildJaltetroFolderMapping, and BuildCreateQuery supplies the 1.8 table
 * script.
 */
using System;
using OBVATO.Core.DataAccess.Schema.Jaltetro;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    public class DAJaltetroSchema_1_8 : DAJaltetroSchema_1_7
    {
        #region Constructors
        public DAJaltetroSchema_1_8(DbStorage storage) : this(new Version(1, 8), storage) { }

        /// <summary>
        /// Base constructors run first, so the folder table is registered after the tables of
        /// earlier versions.
        /// </summary>
        public DAJaltetroSchema_1_8(Version version, DbStorage storage) : base(version, storage)
        {
            RegisterTable(JaltetroEntity.JaltetroFolder, "business.gdefolder", BuildJaltetroFolderMapping);
        }
        #endregion Constructors

        #region Protected methods
        protected override QueryBuilder BuildCreateQuery()
        {
            return Storage.CreateQueryBuilder() + JaltetroSchemaRes_1_8.tables;
        }
        /// <summary>
        /// The parent link uses the shared HierarchicalAttributes.ParentId key rather than a
        /// folder-specific one, and is stored in parent_folder_id.
        /// </summary>
        protected virtual void BuildJaltetroFolderMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");
            AddTrackingMappings(mapper);
            mapper.AddMapping(JaltetroFolderAttributes.Name, "name");
            mapper.AddMapping(HierarchicalAttributes.ParentId, "parent_folder_id");
        }
        #endregion protected methods

        #region Private fields and properties
        /// <summary>
        /// Created on first access and reused.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAJaltetroSchema_1_8");
                }
                return m_logger;
            }
        }
        #endregion Private fields and properties

        private Logger m_logger;
    }
}
