/*
 * Defines version 1.5 of the multi-entity schema on top of 1.4. Its create query is the full table
 * script from the 1.5 resource. The mapping overrides call the base first and then add the columns
 * new in 1.5, so the mappings of every earlier version are kept.
 */
using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Core.MultiEntities.DataAccess.Schema;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Multi entities data access builder for 1.5 version
    /// </summary>
    public class DAMultiEntitiesSchema_1_5 : DAMultiEntitiesSchema_1_4
    {
        #region Private members

        private Logger m_logger;
        #endregion  Private members

        #region Public properties
        private Logger Log
        {
            // Creates the logger on first use under this class's own name. Each schema version
            // keeps its own private logger.
            get { return m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAMultiEntitiesSchema_1_5")); }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Without a version argument, this defaults to 1.5. Subclasses pass their own version
        /// through the second constructor.
        /// </summary>
        public DAMultiEntitiesSchema_1_5(DbStorage storage) : this(new Version(1, 5), storage)
        {
        }

        public DAMultiEntitiesSchema_1_5(Version version, DbStorage storage) : base(version, storage)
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
            // Returns the full 1.5 table script from the resource, not the difference from 1.4.
            query += MultiEntitiesSchemaRes_1_5.tables;
            return query;
        }

        protected override void BuildEntityMapping(StorageAttributesMapper mapper)
        {
            // Adds fixed_version, the column that the entity report joins on and uses as its
            // version fallback.
            base.BuildEntityMapping(mapper);

            // 1.5
            mapper.AddMapping(EntityAttributes.FixedVersion, "fixed_version");
        }

        protected override void BuildAppEnvMapping(StorageAttributesMapper mapper)
        {
            // Adds app_version on top of the inherited environment mappings. The entity report
            // matches on this column and selects it.
            base.BuildAppEnvMapping(mapper);

            // 1.5
            mapper.AddMapping(AppEnvironmentAttributes.AppVersion, "app_version");
        }
    }
}
