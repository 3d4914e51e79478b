/*
 * Defines the integrity schema. It registers a single table, business.deleted_data, to record
 * deletions, and it builds its creation SQL from one resource.
 */
using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess.Schema.Integrity;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Schema for data integrity management
    /// </summary>
    public class DAIntegritySchema_1_0 : DASchema
    {
        #region Constants
        /// <summary>
        /// Verbatim string, so the backslash is literal; it differs from the "business." prefix of
        /// the table registered below.
        /// </summary>
        public static string c_name = @"business\integrity";
        #endregion

        #region Constructor
        public DAIntegritySchema_1_0(DbStorage storage)
            : this(new Version(1, 0), storage)
        {
        }
        /// <summary>
        /// Internal overload lets code in this assembly choose the version, while public callers
        /// always get 1.0.
        /// </summary>
        internal DAIntegritySchema_1_0(Version v, DbStorage storage)
            : base(typeof(DataObjects.IntegrityEntity), c_name, v, storage)
        {
            // Knows DataDeletion objects
            RegisterTable(IntegrityEntity.DeletedData, "business.deleted_data", BuildDeletedDataMapping);
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Build schema creation query
        /// </summary>
        protected override QueryBuilder BuildCreateQuery()
        {
            // The whole schema comes from one resource appended to an empty builder from the
            // storage.
            return (Storage.CreateQueryBuilder() +  IntegritySchemaRes_1_0.integrity_1_0);
        }
        #endregion

        #region Prepare records mapping
        /// <summary>
        /// No id or tracking helpers are used; the deleted object's id is read from column "id" as
        /// ObjectId, with its table name and schema beside it.
        /// </summary>
        private void BuildDeletedDataMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(DeletedDataAttributes.DeletedOn, "deleted_on");
            mapper.AddMapping(DeletedDataAttributes.DeletedBy, "deleted_by");
            mapper.AddMapping(DeletedDataAttributes.Soft, "soft");
            mapper.AddMapping(DeletedDataAttributes.TransactionId, "txid");
            mapper.AddMapping(DeletedDataAttributes.ObjectId, "id");
            mapper.AddMapping(DeletedDataAttributes.ObjectTableName, "table_name");
            mapper.AddMapping(DeletedDataAttributes.ObjectSchema, "table_schema");
        }
        #endregion

        #region Properties
        private Logger Log => m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAIntegritySchema_1_0"));
        private Logger m_logger = null;
        #endregion
    }
}
