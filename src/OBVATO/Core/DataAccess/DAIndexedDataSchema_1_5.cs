/*
 * Defines version 1.5 of the indexed-data schema on top of 1.4, adding an activity table with its
 * column mapping and taking its create query from the 1.5 resource text. Like 1.4, it returns
 * empty index queries. Because it chains to the 1.4 constructor, building it also registers the
 * matter table.
 */
using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess.Schema.IndexedData;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    internal class DAIndexedDataSchema_1_5 : DAIndexedDataSchema_1_4
    {
        public DAIndexedDataSchema_1_5(DbStorage storage) : this(new Version(1, 5), storage) { }

        /// <summary>
        /// Example: new DAIndexedDataSchema_1_5(storage) passes version 1.5 here. This constructor
        /// hands it to the 1.4 constructor, which registers matter, and then activity is registered
        /// below.
        /// </summary>
        public DAIndexedDataSchema_1_5(Version version, DbStorage storage) : base(version, storage)
        {
            RegisterTable(IndexedDataEntity.Activity, "indexed_data.activity", BuildActivityMapping);
        }

        /// <summary>
        /// Replaces rather than extends the 1.4 create query: base is not called, so only the 1.5
        /// resource text is appended to the fresh builder.
        /// </summary>
        protected override QueryBuilder BuildCreateQuery()
        {
            return Storage.CreateQueryBuilder() + IndexedDataSchemaRes_1_5.tables;
        }

        protected override QueryBuilder BuildCreateTableIndexesQuery(Enum entity = null)
        {
            return Storage.CreateQueryBuilder();
        }

        protected override QueryBuilder BuildRemoveTableIndexesQuery(Enum entity = null)
        {
            return Storage.CreateQueryBuilder();
        }

        /// <summary>
        /// Maps each activity attribute to its column. The id and two search attributes use the
        /// same columns as the matter table. The outlay, facturable, legal fee and fee level
        /// attributes go to columns with a definition_ prefix. Being virtual, a later version can
        /// call this and then add columns.
        /// </summary>
        protected virtual void BuildActivityMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");
            mapper.AddMapping(StandardIndexedAttributes.SearchParts, "search_parts");
            mapper.AddMapping(StandardIndexedAttributes.SearchString, "search_string");

            mapper.AddMapping(IndexedActivityAttributes.AssigneeActorIds, "assignee_actor_ids");
            mapper.AddMapping(IndexedActivityAttributes.ClassificationDefIds, "class_def_ids");
            mapper.AddMapping(IndexedActivityAttributes.ClassificationItemIds, "class_item_ids");
            mapper.AddMapping(IndexedActivityAttributes.DefinitionId, "definition_id");
            mapper.AddMapping(IndexedActivityAttributes.Description, "description");
            mapper.AddMapping(IndexedActivityAttributes.EndTime, "end_date");
            mapper.AddMapping(IndexedActivityAttributes.MatterId, "matter_id");
            mapper.AddMapping(IndexedActivityAttributes.StartTime, "start_date");
            mapper.AddMapping(IndexedActivityAttributes.TimeTableTemplateId, "timetabletemplate_id");
            mapper.AddMapping(IndexedActivityAttributes.MatterNumber, "matter_number");
            mapper.AddMapping(IndexedActivityAttributes.DefinitionCode, "definition_code");
            mapper.AddMapping(IndexedActivityAttributes.IsOutlay, "definition_is_outlay");
            mapper.AddMapping(IndexedActivityAttributes.IsFacturable, "definition_is_facturable");
            mapper.AddMapping(IndexedActivityAttributes.IsLegalFee, "definition_is_legalfee");
            mapper.AddMapping(IndexedActivityAttributes.MatterType, "matter_type");
            mapper.AddMapping(IndexedActivityAttributes.FeeLevel, "definition_feelevel");
        }

        private Logger Log => m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAIndexedDataSchema_1_5"));
        private Logger m_logger;
    }
}
