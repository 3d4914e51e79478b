/*
 * Takes the indexed document schema to version 1.6, placing its table script between two index
 * scripts and mapping one more column on the indexed document table. The mapping override adds
 * extension_name on top of whatever the earlier versions map, so that table's mapping holds the
 * inherited columns plus this one.
 */
using System;
using OBVATO.Core.DataAccess.Schema.Jaltetro;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// DAJaltetroIndexedSchema_1_6
    /// </summary>
    public class DAJaltetroIndexedSchema_1_6 : DAJaltetroIndexedSchema_1_5
    {
        /// <summary>
        /// DAJaltetroIndexedSchema_1_6
        /// </summary>
        /// <param name="storage">The storage</param>
        public DAJaltetroIndexedSchema_1_6(DbStorage storage) : this(new Version(1, 6), storage)
        {
        }

        /// <summary>
        /// DAJaltetroIndexedSchema_1_6
        /// </summary>
        /// <param name="version">The version</param>
        /// <param name="storage">The storage</param>
        /// <returns>DAJaltetroIndexedSchema_1_6</returns>
        public DAJaltetroIndexedSchema_1_6(Version version, DbStorage storage) : base(version, storage)
        {
        }

        #region Protected methods

        /// <summary>
        /// BuildCreateQuery
        /// </summary>
        /// <returns>QueryBuilder</returns>
        protected override QueryBuilder BuildCreateQuery()
        {
            // Order matters in this chain: DeleteJaltetroDocIndexes is placed before the 1.6
            // tables script and CreateJaltetroDocIndexes after it, so the table changes run
            // between the two index scripts.
            return this.Storage.CreateQueryBuilder()
                + DAIndexedJaltetroDocRes.DeleteJaltetroDocIndexes
                + JaltetroIndexedSchemaRes_1_6.tables
                + DAIndexedJaltetroDocRes.CreateJaltetroDocIndexes;
        }

        /// <summary>
        /// Defines the data access attributes used for each table.
        /// </summary>
        /// <param name="mapper">The mapper</param>
        protected override void BuildIndexedDocMapping(StorageAttributesMapper mapper)
        {
            // Base is called first, so the earlier columns are mapped before extension_name.
            base.BuildIndexedDocMapping(mapper);
            mapper.AddMapping(IndexedJaltetroDocAttributes.ExtensionName, "extension_name");
        }
        #endregion

        private Logger Log => m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DocGenerator.DataAccess.DAJaltetroIndexedSchema_1_6"));
        private Logger m_logger;
    }
}
