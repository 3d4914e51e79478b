using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to the indexed sub-ledger transactions (invoices, payments, trust); reads join the tables whose columns their lists show and filter.
    /// </summary>
    internal class DAIndexedSubLedgerTransaction : DAIndexedDataBase
    {
        public DAIndexedSubLedgerTransaction(DbStorage storage)
            : base(IndexedDataEntity.SubLedgerTransaction, storage)
        {
        }

        /// <summary>
        /// Drops the search and join indexes before a massive import.
        /// </summary>
        public Status DeleteIndexes()
        {
            return ExecuteIndexes(false, "search_parts", "search_string", "matter_id", "actor_id");
        }

        /// <summary>
        /// Builds the search and join indexes again after a massive import.
        /// </summary>
        public Status CreateIndexes()
        {
            return ExecuteIndexes(true, "search_parts", "search_string", "matter_id", "actor_id");
        }

        public override string BuildFromTableQuery(QueryBuilder queryBuilder)
        {
            string transaction = TableName;
            return transaction
                + " LEFT JOIN " + Storage.TableName(IndexedDataEntity.Matter) + " ON " + ColumnName(IndexedDataEntity.Matter, StandardAttributes.Id) + " = " + ColumnName(transaction, IndexedSubLedgerTransactionAttributes.MatterId)
                + " LEFT JOIN " + Storage.TableName(IndexedDataEntity.Actor) + " ON " + ColumnName(IndexedDataEntity.Actor, StandardAttributes.Id) + " = " + ColumnName(transaction, IndexedSubLedgerTransactionAttributes.ActorId);
        }
    }
}
