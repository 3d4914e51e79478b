/*
 * Defines version 1.9 of the multi-entity schema, the newest in this chain, on top of 1.8. It adds
 * the is_mfa column to the entity mappings after all inherited ones. Its create query is the full
 * 1.9 table script from the resource.
 */
using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Core.MultiEntities.DataAccess.Schema;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Multi entities data access builder for 1.9 version
    /// </summary>
    public class DAMultiEntitiesSchema_1_9 : DAMultiEntitiesSchema_1_8
    {
        #region Private members

        private Logger m_logger;
        #endregion  Private members

        #region Public properties
        private Logger Log
        {
            // Creates the logger on first use under this class's own name, separate from the
            // loggers of the base versions.
            get { return m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAMultiEntitiesSchema_1_9")); }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Without a version argument, this defaults to 1.9. The second constructor takes any
        /// version, for a subclass.
        /// </summary>
        public DAMultiEntitiesSchema_1_9(DbStorage storage) : this(new Version(1, 9), storage)
        {
        }

        public DAMultiEntitiesSchema_1_9(Version version, DbStorage storage) : base(version, storage)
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
            // Returns the complete 1.9 script from the resource, not the difference from 1.8.
            query += MultiEntitiesSchemaRes_1_9.tables;
            return query;
        }

        protected override void BuildEntityMapping(StorageAttributesMapper mapper)
        {
            // Inherited mappings from 1.8 and earlier are added first, then IsMFA is mapped to
            // is_mfa.
            base.BuildEntityMapping(mapper);

            // 1.9
            mapper.AddMapping(EntityAttributes.IsMFA, "is_mfa");
        }
    }
}
