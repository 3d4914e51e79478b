/*
 * Declares the version 1.0 schema of the third-party index. The constructor registers the request
 * list table with BuildRequestMapping as its column mapping. BuildCreateQuery returns one script
 * that creates the tables and then the request indexes.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Core.ThirdParty.DataAccess.Schemas;
using OBVATO.Core.ThirdParty.DataObjects;

namespace OBVATO.Core.ThirdParty.DataAccess
{
    /// <summary>
    /// The request list table (third_party.indexed_request), one row a request.
    /// </summary>
    public class DAThirdPartyIndexedSchema_1_0 : DASchema
    {
        private static String c_name = "third_party_indexed";

        /// <summary>
        /// Without a version argument, 1.0 is used; the other constructor lets a caller pass
        /// another version.
        /// </summary>
        public DAThirdPartyIndexedSchema_1_0(DbStorage storage) : this(new Version(1, 0), storage)
        {
        }

        public DAThirdPartyIndexedSchema_1_0(Version version, DbStorage storage)
            : base(typeof(IndexedThirdPartyEntity), c_name, version, storage)
        {
            RegisterTable(IndexedThirdPartyEntity.Request, "third_party.indexed_request", BuildRequestMapping);
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            // The table script comes before the index script, because the indexes need the table
            // to exist.
            return Storage.CreateQueryBuilder()
                + ThirdPartyIndexedSchemaRes_1_0.tables
                + DAIndexedRequestRes.CreateRequestIndexes;
        }

        /// <summary>
        /// Maps each attribute to its column in the request table; a derived schema can override
        /// this method. search_parts, search_string and request_mode are mapped here although the
        /// report selects none of them.
        /// </summary>
        protected virtual void BuildRequestMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");
            mapper.AddMapping(StandardIndexedAttributes.SearchParts, "search_parts");
            mapper.AddMapping(StandardIndexedAttributes.SearchString, "search_string");
            mapper.AddMapping(IndexedRequestAttributes.OrderByActorId, "order_by_actor_id");
            mapper.AddMapping(IndexedRequestAttributes.OrderDate, "order_date");
            mapper.AddMapping(IndexedRequestAttributes.OrderNumber, "order_number");
            mapper.AddMapping(IndexedRequestAttributes.OrderStatus, "order_status");
            mapper.AddMapping(IndexedRequestAttributes.OrderType, "order_type");
            mapper.AddMapping(IndexedRequestAttributes.MatterId, "matter_id");
            mapper.AddMapping(IndexedRequestAttributes.RequestMode, "request_mode");
        }
    }
}
