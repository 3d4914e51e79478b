/*
 * Declares version 1.0 of the schema named by c_name. Its create query is the tables script alone,
 * and it registers the matter table with a mapping from two attributes to the box and filling
 * columns. The storage-only constructor picks version 1.0 and defers to the versioned constructor,
 * where the registration happens.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataAccess.Schema.IndexedData;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// DAIndexedDataSchema2_1_0
    /// </summary>
    internal class DAIndexedDataSchema2_1_0 : DASchema
    {
        /// <summary>
        /// DAIndexedDataSchema2_1_0
        /// </summary>
        /// <param name="version">The version</param>
        /// <param name="storage">The storage</param>
        public DAIndexedDataSchema2_1_0(Version version, DbStorage storage) :
            base(typeof(IndexedDataEntity2), DAIndexedDataSchema2_1_0.c_name, version, storage)
        {
            // The mapping builder is passed as the method group of a virtual method, so a subclass
            // override is the one bound here.
            RegisterTable(IndexedDataEntity2.Matter, "indexed_data.matter", BuildMatterMapping);
        }

        /// <summary>
        /// DAIndexedDataSchema2_1_0
        /// </summary>
        /// <param name="storage">The storage</param>
        public DAIndexedDataSchema2_1_0(DbStorage storage) : this(new Version(1, 0), storage)
        {
        }

        #region Protected methods

        /// <summary>
        /// BuildCreateQuery
        /// </summary>
        /// <returns>QueryBuilder</returns>
        protected override QueryBuilder BuildCreateQuery()
        {
            return this.Storage.CreateQueryBuilder() + IndexedDataSchemaRes2_1_0.tables;
        }

        /// <summary>
        /// Defines the data access attributes used for each table.
        /// </summary>
        /// <param name="mapper">The mapper</param>
        protected virtual void BuildMatterMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(IndexedMatterAttributes.Box, "box");
            mapper.AddMapping(IndexedMatterAttributes.Filling, "filling");
        }
        #endregion

        private Logger Log => m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAIndexedDataSchema2_1_0"));
        private Logger m_logger;
        /// <summary>
        /// The doubled backslash is a C# escape, so the name holds a single backslash between
        /// indexed_data and 2.
        /// </summary>
        public static string c_name = "indexed_data\\2";
    }
}
