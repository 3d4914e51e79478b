using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to the indexed matters (indexed_data.matter) that the matter lists, searches
    /// and permission filters read: one row per matter, with the same id as the matter.
    /// </summary>
    internal class DAIndexedMatter : DAIndexedDataBase
    {
        public DAIndexedMatter(DbStorage storage)
            : base(IndexedDataEntity.Matter, storage)
        {
        }

        /// <summary>
        /// Drops the indexes of the resource script before a massive import.
        /// </summary>
        public Status DeleteIndexes()
        {
            QueryBuilder queryBuilder = Storage.CreateQueryBuilder();
            queryBuilder += DAIndexedMatterRes.DeleteMatterIndexes;
            return ExecuteNonQuery(queryBuilder);
        }

        /// <summary>
        /// Builds the indexes of the resource script again after a massive import.
        /// </summary>
        public Status CreateIndexes()
        {
            QueryBuilder queryBuilder = Storage.CreateQueryBuilder();
            queryBuilder += DAIndexedMatterRes.CreateMatterIndexes;
            return ExecuteNonQuery(queryBuilder);
        }
    }
}
