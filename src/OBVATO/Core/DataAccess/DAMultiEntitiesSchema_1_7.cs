/*
 * Defines version 1.7 of the multi-entity schema on top of 1.6. It adds is_managing_entity to the
 * inherited entity mappings, and its create query is the full 1.7 table script. That column is the
 * one the entity report selects as IsManagingEntity.
 */
using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Core.MultiEntities.DataAccess.Schema;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Multi entities data access builder for 1.7 version
    /// </summary>
    public class DAMultiEntitiesSchema_1_7 : DAMultiEntitiesSchema_1_6
    {
        #region Private members

        private Logger m_logger;
        #endregion  Private members

        #region Public properties
        private Logger Log
        {
            // Creates the logger on first use under this class's own name, separate from the
            // loggers of the base versions.
            get { return m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAMultiEntitiesSchema_1_7")); }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Without a version argument, this defaults to 1.7. Subclasses pass theirs through the
        /// second constructor.
        /// </summary>
        public DAMultiEntitiesSchema_1_7(DbStorage storage) : this(new Version(1, 7), storage)
        {
        }

        public DAMultiEntitiesSchema_1_7(Version version, DbStorage storage) : base(version, storage)
        {
        }
        #endregion

        /// <summary>
        /// Return the SQL query to build all automation table
        /// </summary>
        /// <returns>QueryBuilder with all the SQL command</returns>
        protected override OBVATO.Core.DataObjects.QueryBuilder BuildCreateQuery()
        {
            var query = Storage.CreateQueryBuilder();
            query += MultiEntitiesSchemaRes_1_7.tables;
            return query;
        }

        protected override void BuildEntityMapping(StorageAttributesMapper mapper)
        {
            // Earlier entity mappings, such as fixed_version, must be in place before
            // is_managing_entity is added, so the base call comes first.
            base.BuildEntityMapping(mapper);

            // 1.7
            mapper.AddMapping(EntityAttributes.IsManagingEntity, "is_managing_entity");
        }
    }
}
