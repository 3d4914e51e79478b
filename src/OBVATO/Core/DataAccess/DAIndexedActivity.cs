using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to the indexed activities (time entries, outlays, events) that the activity lists and reports search; reads join the tables whose columns their lists show and filter.
    /// </summary>
    internal class DAIndexedActivity : DAIndexedDataBase
    {
        public DAIndexedActivity(DbStorage storage)
            : base(IndexedDataEntity.Activity, storage)
        {
        }

        /// <summary>
        /// Drops the search and join indexes before a massive import.
        /// </summary>
        public Status DeleteIndexes()
        {
            return ExecuteIndexes(false, "search_parts", "search_string", "matter_id", "definition_id", "assignee_actor_ids", "class_item_ids", "invoice_id");
        }

        /// <summary>
        /// Builds the search and join indexes again after a massive import.
        /// </summary>
        public Status CreateIndexes()
        {
            return ExecuteIndexes(true, "search_parts", "search_string", "matter_id", "definition_id", "assignee_actor_ids", "class_item_ids", "invoice_id");
        }

        public override string BuildFromTableQuery(QueryBuilder queryBuilder)
        {
            string activity = TableName;
            return activity
                + " LEFT JOIN " + Storage.TableName(IndexedDataEntity.Matter) + " ON " + ColumnName(IndexedDataEntity.Matter, StandardAttributes.Id) + " = " + ColumnName(activity, IndexedActivityAttributes.MatterId)
                + " LEFT JOIN " + Storage.TableName(BusinessEntity.InfoBureau) + " ON " + ColumnName(BusinessEntity.InfoBureau, StandardAttributes.Id) + " = " + ColumnName(IndexedDataEntity.Matter, IndexedMatterAttributes.InfoBureauId)
                + " LEFT JOIN " + Storage.TableName(EventEntity.ActivityDefinition) + " ON " + ColumnName(EventEntity.ActivityDefinition, StandardAttributes.Id) + " = " + ColumnName(activity, IndexedActivityAttributes.DefinitionId)
                + " LEFT JOIN " + Storage.TableName(ListEntity.ClassificationItem) + " AS " + IndexedActivityCollection.c_TaxGroupClassificationAlias + " ON " + ColumnName(ListEntity.ClassificationItem, StandardAttributes.Id, IndexedActivityCollection.c_TaxGroupClassificationAlias) + " = " + ColumnName(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.TaxGroupTypeId)
                + " LEFT JOIN " + Storage.TableName(ListEntity.ClassificationItem) + " AS " + IndexedActivityCollection.c_CodeTypeClassificationAlias + " ON " + ColumnName(ListEntity.ClassificationItem, StandardAttributes.Id, IndexedActivityCollection.c_CodeTypeClassificationAlias) + " = " + ColumnName(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.CodeType);
        }
    }
}
