using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Core.ThirdParty.DataAccess.Schemas;
using OBVATO.Core.ThirdParty.DataObjects;

namespace OBVATO.Core.ThirdParty.DataAccess
{
    /// <summary>
    /// Data access of the request list (third_party.indexed_request), with the drop and create
    /// of its indexes around a rebuild.
    /// </summary>
    internal class DAIndexedRequest : DAIndexedDataBase
    {
        public DAIndexedRequest(DbStorage storage)
            : base(IndexedThirdPartyEntity.Request, storage)
        {
        }

        public Status DeleteIndexes()
        {
            QueryBuilder qb = Storage.CreateQueryBuilder();
            qb += DAIndexedRequestRes.DeleteRequestIndexes;
            return ExecuteNonQuery(qb);
        }

        public Status CreateIndexes()
        {
            QueryBuilder qb = Storage.CreateQueryBuilder();
            qb += DAIndexedRequestRes.CreateRequestIndexes;
            return ExecuteNonQuery(qb);
        }
    }
}
