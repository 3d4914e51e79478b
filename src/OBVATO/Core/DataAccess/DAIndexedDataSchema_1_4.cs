/*
 * Defines version 1.4 of the indexed-data schema on top of 1.3. Its constructor adds the matter
 * table to the tables the base constructors register, and its create query comes from the 1.4
 * resource text. Its index create and remove queries are left empty. The mapping callback is
 * virtual so later versions can extend it.
 */
using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess.Schema.IndexedData;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    internal class DAIndexedDataSchema_1_4 : DAIndexedDataSchema_1_3
    {
        /// <summary>
        /// The storage-only constructor fixes the version at 1.4, while subclasses call the other
        /// constructor so the version they pass travels down the chain unchanged.
        /// </summary>
        public DAIndexedDataSchema_1_4(DbStorage storage) : this(new Version(1, 4), storage) { }

        public DAIndexedDataSchema_1_4(Version version, DbStorage storage) : base(version, storage)
        {
            // Runs after every base constructor, so matter is registered after the tables of
            // earlier versions; the method group binds to the most derived override, so a subclass
            // override of BuildMatterMapping is the one used.
            RegisterTable(IndexedDataEntity.Matter, "indexed_data.matter", BuildMatterMapping);
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            return Storage.CreateQueryBuilder() + IndexedDataSchemaRes_1_4.tables;
        }

        /// <summary>
        /// Returns a builder with nothing appended, so this version issues no index statements for
        /// any entity, including a null one.
        /// </summary>
        protected override QueryBuilder BuildCreateTableIndexesQuery(Enum entity = null)
        {
            return Storage.CreateQueryBuilder();
        }

        protected override QueryBuilder BuildRemoveTableIndexesQuery(Enum entity = null)
        {
            return Storage.CreateQueryBuilder();
        }

        protected virtual void BuildMatterMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");
            mapper.AddMapping(StandardIndexedAttributes.SearchParts, "search_parts");
            mapper.AddMapping(StandardIndexedAttributes.SearchString, "search_string");
            mapper.AddMapping(IndexedMatterAttributes.Type, "type");
            mapper.AddMapping(IndexedMatterAttributes.Number, "number");
            mapper.AddMapping(IndexedMatterAttributes.Description, "description");
            mapper.AddMapping(IndexedMatterAttributes.ResponsibleId, "responsible_id");
            mapper.AddMapping(IndexedMatterAttributes.MatterState, "state");
            mapper.AddMapping(IndexedMatterAttributes.Start, "start_date");
            mapper.AddMapping(IndexedMatterAttributes.End, "end_date");
            mapper.AddMapping(IndexedMatterAttributes.ClassificationDefIds, "class_def_ids");
            mapper.AddMapping(IndexedMatterAttributes.ClassificationItemIds, "class_item_ids");
        }

        private Logger Log => m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAIndexedDataSchema_1_3"));
        private Logger m_logger;
    }
}
