/*
 * Defines schema version 1.7, which adds the planning table. The constructor registers the
 * Planning entity under indexed_data.planning with BuildPlanningMapping, after the 1.6 and earlier
 * constructors have run. The create query uses the 1.7 table text, and both index queries are
 * empty. The planning mapping builds its full column list itself; later versions override it and
 * call base to extend it.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess.Schema.IndexedData;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// DataAccess IndexedData schema version 1.7
    /// </summary>
    internal class DAIndexedDataSchema_1_7 : DAIndexedDataSchema_1_6
    {
        #region ctor
        public DAIndexedDataSchema_1_7(DbStorage storage) :
           this(new Version(1, 7), storage)
        {
        }

        public DAIndexedDataSchema_1_7(Version version,
            DbStorage storage) :
            base(version, storage)
        {
            // Because BuildPlanningMapping is virtual, the delegate passed here calls the most
            // derived override. A 1.11 instance therefore also gets the planning columns added in
            // 1.8 and 1.11.
            RegisterTable(
               IndexedDataEntity.Planning, "indexed_data.planning",
               BuildPlanningMapping);
        }
        #endregion ctor

        #region Logger
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAIndexedDataSchema_1_7");
                return m_logger;
            }
        } Logger m_logger;
        #endregion Logger

        #region Build queries

        #region Create queries

        protected override QueryBuilder BuildCreateQuery()
        {
            return Storage.CreateQueryBuilder() +
                IndexedDataSchemaRes_1_7.tables;
        }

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

        #region Planning
        /// <summary>
        /// Calls no base method; the id and the two search attributes are listed explicitly before
        /// the planning columns.
        /// </summary>
        protected virtual void BuildPlanningMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");

            mapper.AddMapping(StandardIndexedAttributes.SearchParts, "search_parts");
            mapper.AddMapping(StandardIndexedAttributes.SearchString, "search_string");

            mapper.AddMapping(IndexedPlanningAttributes.Name, "name");
            mapper.AddMapping(IndexedPlanningAttributes.Signed, "signed");
            mapper.AddMapping(IndexedPlanningAttributes.TimeTableTemplateId, "timetable_id");
            mapper.AddMapping(IndexedPlanningAttributes.ReferenceDate, "reference_date");
            // The classification ids use the short class_ prefix here, whereas the 1.9 and 1.18
            // tables use classification_.
            mapper.AddMapping(IndexedPlanningAttributes.ClassificationDefIds, "class_def_ids");
            mapper.AddMapping(IndexedPlanningAttributes.ClassificationItemIds, "class_item_ids");

            // The end date and assignee ids map to columns prefixed with activities_.
            mapper.AddMapping(IndexedPlanningAttributes.EndDate, "activities_last_end_date");
            mapper.AddMapping(IndexedPlanningAttributes.AssigneeActorIds, "activities_assignee_actor_ids");

            mapper.AddMapping(IndexedPlanningAttributes.MatterId, "matter_id");
            mapper.AddMapping(IndexedPlanningAttributes.MatterNumber, "matter_number");

            mapper.AddMapping(IndexedPlanningAttributes.AssigneeActorNames, "activities_assignee_actor_names");
        }
        #endregion Planning
        #endregion Mappings
    }
}
