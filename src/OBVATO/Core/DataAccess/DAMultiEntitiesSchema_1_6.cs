/*
 * Defines version 1.6 of the multi-entity schema on top of 1.5. It keeps the inherited entity
 * mappings and adds a rank column to the application-environment mappings. Its create query is the
 * full 1.6 table script from the resource.
 */
using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Core.MultiEntities.DataAccess.Schema;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Multi entities data access builder for 1.6 version
    /// </summary>
    public class DAMultiEntitiesSchema_1_6 : DAMultiEntitiesSchema_1_5
    {
        #region Private members

        private Logger m_logger;
        #endregion  Private members

        #region Public properties
        private Logger Log
        {
            // Creates the logger on first use under this class's name, separate from the loggers
            // of the base versions.
            get { return m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAMultiEntitiesSchema_1_6")); }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Without a version argument, this defaults to 1.6. The second constructor lets a subclass
        /// pass its own version down the chain.
        /// </summary>
        public DAMultiEntitiesSchema_1_6(DbStorage storage) : this(new Version(1, 6), storage)
        {
        }

        public DAMultiEntitiesSchema_1_6(Version version, DbStorage storage) : base(version, storage)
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
            query += MultiEntitiesSchemaRes_1_6.tables;
            return query;
        }

        protected override void BuildAppEnvMapping(StorageAttributesMapper mapper)
        {
            // The base mappings, including app_version from 1.5, are added first. Rank is then
            // mapped to the rank column.
            base.BuildAppEnvMapping(mapper);

            // 1.6
            mapper.AddMapping(RankAttributes.Rank, "rank");
        }
    }
}
