using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to the indexed suppliers; reads join the tables whose columns their lists show and filter.
    /// </summary>
    internal class DAIndexedSupplier : DAIndexedDataBase
    {
        public DAIndexedSupplier(DbStorage storage)
            : base(IndexedDataEntity.Supplier, storage)
        {
        }

        /// <summary>
        /// Drops the search and join indexes before a massive import.
        /// </summary>
        public Status DeleteIndexes()
        {
            return ExecuteIndexes(false, "actor_id", "attention_actor_id", "gl_account_id", "class_item_ids");
        }

        /// <summary>
        /// Builds the search and join indexes again after a massive import.
        /// </summary>
        public Status CreateIndexes()
        {
            return ExecuteIndexes(true, "actor_id", "attention_actor_id", "gl_account_id", "class_item_ids");
        }

        public override string BuildFromTableQuery(QueryBuilder queryBuilder)
        {
            string supplier = TableName;
            return supplier
                + " LEFT JOIN " + Storage.TableName(IndexedDataEntity.Actor) + " AS " + IndexedSupplierCollection.c_SupplierActorAlias + " ON " + ColumnName(IndexedDataEntity.Actor, StandardAttributes.Id, IndexedSupplierCollection.c_SupplierActorAlias) + " = " + ColumnName(supplier, IndexedSupplierAttributes.ActorId)
                + " LEFT JOIN " + Storage.TableName(IndexedDataEntity.Actor) + " AS " + IndexedSupplierCollection.c_AttentionActorAlias + " ON " + ColumnName(IndexedDataEntity.Actor, StandardAttributes.Id, IndexedSupplierCollection.c_AttentionActorAlias) + " = " + ColumnName(supplier, IndexedSupplierAttributes.AttentionActorId)
                + " LEFT JOIN " + Storage.TableName(LedgerEntity.GLAccount) + " ON " + ColumnName(LedgerEntity.GLAccount, StandardAttributes.Id) + " = " + ColumnName(supplier, IndexedSupplierAttributes.GLAccountId);
        }
    }
}
