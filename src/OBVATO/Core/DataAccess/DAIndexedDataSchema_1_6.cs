/*
 * Defines schema version 1.6, derived from 1.5. It supplies the 1.6 table text, empty index create
 * and remove queries, and three extra activity columns.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess.Schema.IndexedData;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// DataAccess IndexedData schema version 1.6
    /// </summary>
    internal class DAIndexedDataSchema_1_6 : DAIndexedDataSchema_1_5
    {
        #region ctor
        public DAIndexedDataSchema_1_6(DbStorage storage) :
           this(new Version(1, 6), storage)
        {
        }

        /// <summary>
        /// Receives the version from the one-argument constructor or from a subclass, and hands it
        /// with the storage to the 1.5 constructor.
        /// </summary>
        public DAIndexedDataSchema_1_6(Version version,
            DbStorage storage) :
            base(version, storage)
        {
        }
        #endregion ctor

        #region Logger
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAIndexedDataSchema_1_6");
                return m_logger;
            }
        } Logger m_logger;
        #endregion Logger

        #region Build queries

        #region Create queries
        protected override QueryBuilder BuildCreateQuery()
        {
            return Storage.CreateQueryBuilder() +
                IndexedDataSchemaRes_1_6.tables;
        }

        /// <summary>
        /// Returns an empty builder and ignores entity, overriding whatever the 1.5 class builds,
        /// so this version adds no index statements.
        /// </summary>
        protected override QueryBuilder BuildCreateTableIndexesQuery(Enum entity = null)
        {
            return Storage.CreateQueryBuilder();
        }
        #endregion Create queries

        #region Remove queries
        protected override QueryBuilder BuildRemoveTableIndexesQuery(Enum entity = null)
        {
            return Storage.CreateQueryBuilder();
        }

        #endregion Remove queries

        #endregion Build queries

        #region Mappings
        /// <summary>
        /// Base runs first so the 1.5 activity columns stay mapped. Then planning_id, completed and
        /// immutable follow, and later versions append after them. IsCompleted and IsImmutable map
        /// to columns without the is prefix.
        /// </summary>
        protected override void BuildActivityMapping(StorageAttributesMapper mapper)
        {
            base.BuildActivityMapping(mapper);

            mapper.AddMapping(IndexedActivityAttributes.PlanningId, "planning_id");
            mapper.AddMapping(IndexedActivityAttributes.IsCompleted, "completed");
            mapper.AddMapping(IndexedActivityAttributes.IsImmutable, "immutable");
        }
        #endregion Mappings
    }
}
