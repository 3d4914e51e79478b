/*
 * Defines schema version 1.8, which keeps the planning table registered by 1.7 and extends its
 * mapping with all_completed and responsible_id. It uses the 1.8 table creation text and empty
 * index create and remove queries.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess.Schema.IndexedData;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// DataAccess IndexedData schema version 1.8
    /// </summary>
    internal class DAIndexedDataSchema_1_8 : DAIndexedDataSchema_1_7
    {
        #region ctor
        public DAIndexedDataSchema_1_8(DbStorage storage) :
           this(new Version(1, 8), storage)
        {
        }

        public DAIndexedDataSchema_1_8(Version version,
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
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAIndexedDataSchema_1_8");
                return m_logger;
            }
        } Logger m_logger;
        #endregion Logger

        #region Build queries

        #region Create queries
        protected override QueryBuilder BuildCreateQuery()
        {
            return Storage.CreateQueryBuilder() +
                IndexedDataSchemaRes_1_8.tables;
        }

        /// <summary>
        /// Returns an empty builder without a base call, so this version contributes no index
        /// statements for any entity.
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

        #region Overrides

        #region BuildPlanningMapping
        /// <summary>
        /// Reached through the delegate registered in the 1.7 constructor. The base call adds the
        /// 1.7 columns first, so for a 1.8 instance the planning columns end with
        /// activities_assignee_actor_names, all_completed and responsible_id.
        /// </summary>
        protected override void BuildPlanningMapping(StorageAttributesMapper mapper)
        {
            base.BuildPlanningMapping(mapper);

            mapper.AddMapping(IndexedPlanningAttributes.IsCompleted, "all_completed");
            mapper.AddMapping(IndexedPlanningAttributes.ResponsibleId, "responsible_id");
        }
        #endregion BuildPlanningMapping

        #endregion Overrides
    }
}
