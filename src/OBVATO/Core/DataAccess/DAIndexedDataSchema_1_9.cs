/*
 * Defines schema version 1.9, which introduces the matter actor table and its indexes. The
 * constructor registers the MatterActor entity under indexed_data.matter_actor with
 * BuildMatterActorMapping, after 1.7 has registered the planning table. The create query uses the
 * 1.9 table text, and the index create and remove queries use paired fragments from the same
 * resource for the matter actor indexes.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess.Schema.IndexedData;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// DataAccess IndexedData schema version 1.9
    /// </summary>
    internal class DAIndexedDataSchema_1_9 : DAIndexedDataSchema_1_8
    {
        #region ctor
        public DAIndexedDataSchema_1_9(DbStorage storage) :
           this(new Version(1, 9), storage)
        {
        }

        /// <summary>
        /// Runs after the 1.8, 1.7 and 1.6 constructor bodies, so Planning is registered before
        /// MatterActor.
        /// </summary>
        public DAIndexedDataSchema_1_9(Version version,
            DbStorage storage) :
            base(version, storage)
        {
            RegisterTable(
               IndexedDataEntity.MatterActor, "indexed_data.matter_actor",
               BuildMatterActorMapping);
        }
        #endregion ctor

        #region Logger
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAIndexedDataSchema_1_9");
                return m_logger;
            }
        } Logger m_logger;
        #endregion Logger

        #region Build queries

        #region Create queries
        protected override QueryBuilder BuildCreateQuery()
        {
            return Storage.CreateQueryBuilder() +
                IndexedDataSchemaRes_1_9.tables;
        }

        /// <summary>
        /// Versions 1.10 to 1.13 return empty index queries, and 1.14 reuses these same two 1.9
        /// fragments.
        /// </summary>
        protected override QueryBuilder BuildCreateTableIndexesQuery(Enum entity = null)
        {
            return Storage.CreateQueryBuilder() +
               IndexedDataSchemaRes_1_9.createMatterActorIndexes;
        }
        #endregion Create queries

        #region Remove queries
        protected override QueryBuilder BuildRemoveTableIndexesQuery(Enum entity = null)
        {
            return Storage.CreateQueryBuilder() +
               IndexedDataSchemaRes_1_9.deleteMatterActorIndexes;
        }

        #endregion Remove queries

        #endregion Build queries

        #region Mappings

        /// <summary>
        /// Virtual so that 1.11 can override it and append matter_is_restricted after the columns
        /// added here.
        /// </summary>
        protected virtual void BuildMatterActorMapping(StorageAttributesMapper mapper)
        {
            base.BuildPlanningMapping(mapper);

            mapper.AddMapping(IndexedMatterActorAttributes.ActorId, "actor_id");
            mapper.AddMapping(IndexedMatterActorAttributes.MatterId, "matter_id");
            // The relation classification ids map to columns named classification_def_ids and
            // classification_item_ids, without the relation prefix.
            mapper.AddMapping(IndexedMatterActorAttributes.RelationClassDefIds, "classification_def_ids");
            mapper.AddMapping(IndexedMatterActorAttributes.RelationClassItemIds, "classification_item_ids");
            mapper.AddMapping(IndexedMatterActorAttributes.RelationIds, "relation_ids");
            mapper.AddMapping(IndexedMatterActorAttributes.RelationTypes, "relation_types");
        }
        #endregion Mappings
    }
}
