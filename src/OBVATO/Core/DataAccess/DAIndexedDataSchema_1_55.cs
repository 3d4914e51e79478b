/*
 * Raises the indexed data schema to version 1.55 and adds the matter custom data table. The
 * constructor registers that table once the base constructor chain has run, and ties it to a
 * virtual builder that maps eight attributes to columns. The create query carries only the 1.55
 * tables script, since base is not called.
 */
using System;
using OBVATO.Core.DataAccess.Schema.IndexedData;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// DAIndexedDataSchema_1_55
    /// </summary>
    internal class DAIndexedDataSchema_1_55 : DAIndexedDataSchema_1_54
    {
        /// <summary>
        /// DAIndexedDataSchema_1_55
        /// </summary>
        /// <param name="storage">The storage</param>
        public DAIndexedDataSchema_1_55(DbStorage storage) : this(new Version(1, 55), storage)
        {
        }

        /// <summary>
        /// DAIndexedDataSchema_1_55
        /// </summary>
        /// <param name="version">The version</param>
        /// <param name="storage">The storage</param>
        /// <returns>DAIndexedDataSchema_1_55</returns>
        public DAIndexedDataSchema_1_55(Version version, DbStorage storage) : base(version, storage)
        {
            // Because the builder is a virtual method group, a later version can extend this
            // mapping by overriding BuildMatterCustomDataMapping and calling base, instead of
            // registering the table a second time.
            RegisterTable(IndexedDataEntity.MatterCustomData, "indexed_data.matter_custom_data", BuildMatterCustomDataMapping);
        }

        #region Protected methods

        /// <summary>
        /// BuildCreateQuery
        /// </summary>
        /// <returns>QueryBuilder</returns>
        protected override QueryBuilder BuildCreateQuery()
        {
            return this.Storage.CreateQueryBuilder() + IndexedDataSchemaRes_1_55.tables;
        }

        /// <summary>
        /// Defines the data access attributes used for each table.
        /// </summary>
        /// <param name="mapper">The mapper</param>
        protected virtual void BuildMatterCustomDataMapping(StorageAttributesMapper mapper)
        {
            // Id comes from the shared StandardAttributes set; the remaining seven attributes come
            // from IndexedMatterCustomDataAttributes.
            mapper.AddMapping(StandardAttributes.Id, "id");
            mapper.AddMapping(IndexedMatterCustomDataAttributes.MatterId, "matter_id");
            mapper.AddMapping(IndexedMatterCustomDataAttributes.MetadataId, "metadata_id");
            mapper.AddMapping(IndexedMatterCustomDataAttributes.DefMetadataId, "def_metadata_id");
            mapper.AddMapping(IndexedMatterCustomDataAttributes.CustomKey, "custom_key");
            mapper.AddMapping(IndexedMatterCustomDataAttributes.Section, "section");
            mapper.AddMapping(IndexedMatterCustomDataAttributes.Label, "label");
            mapper.AddMapping(IndexedMatterCustomDataAttributes.CustomValue, "custom_value");
        }
        #endregion

        private Logger Log => m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAIndexedDataSchema_1_55"));
        private Logger m_logger;
    }
}
