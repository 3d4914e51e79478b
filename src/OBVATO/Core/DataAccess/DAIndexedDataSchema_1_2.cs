/*
 * Version 1.2 of the indexed data schema adds share category and share transaction tables to the
 * actor table registered by 1.0. Its BuildCreateQuery appends only the 1.2 table resource, not the
 * 1.0 schema or stored procedure texts. Both index query builders return an empty builder instead
 * of null. This lets RemoveTableIndexes and CreateTableIndexes pass their null check, after which
 * they run a command only if the builder's CommandText is not empty.
 */
using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess.Schema.IndexedData;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    internal class DAIndexedDataSchema_1_2 : DAIndexedDataSchema_1_1
    {
        /// <summary>
        /// Constructeur, stockage en argument
        /// </summary>
        /// <param name="storage">object de stockage</param>
        public DAIndexedDataSchema_1_2(DbStorage storage) : this(new Version("1.2"), storage) { }
        /// <summary>
        /// The constructor chain runs from 1.2 to 1.1 to 1.0. By the end of this constructor three
        /// entities are registered: Actor, ShareCategory and ShareTransaction.
        /// </summary>
        public DAIndexedDataSchema_1_2(Version version, DbStorage storage)
            : base(version, storage)
        {
            RegisterTable(IndexedDataEntity.ShareCategory, "indexed_data.sharecategory", BuildShareCategoryMapping);
            RegisterTable(IndexedDataEntity.ShareTransaction, "indexed_data.sharetransaction", BuildShareTransactionMapping);
        }
        protected override QueryBuilder BuildCreateQuery()
        {
            return Storage.CreateQueryBuilder() + IndexedDataSchemaRes_1_2.tables;
        }

        /// <summary>
        /// The entity argument is ignored: the same empty builder is returned whether one entity or
        /// none is given. The same holds for the remove query below.
        /// </summary>
        protected override QueryBuilder BuildCreateTableIndexesQuery(Enum entity = null)
        {
            return Storage.CreateQueryBuilder();
        }
        protected override QueryBuilder BuildRemoveTableIndexesQuery(Enum entity = null)
        {
            return Storage.CreateQueryBuilder();
        }

        protected virtual void BuildShareTransactionMapping(StorageAttributesMapper mapper)
        {
            // Standard Attributes
            mapper.AddMapping(StandardAttributes.Id, "id");

            // Standard indexed Attributes
            mapper.AddMapping(StandardIndexedAttributes.SearchParts, "search_parts");
            mapper.AddMapping(StandardIndexedAttributes.SearchString, "search_string");

            // IndexedShareTransactionAttributes
            mapper.AddMapping(IndexedShareTransactionAttributes.AssigneeId, "assignee_id");
            mapper.AddMapping(IndexedShareTransactionAttributes.Certificat, "certificat");
            // CorporationId, Date and Operation map to corpo_id, issued_date and operation_type,
            // so these column names do not follow the attribute names.
            mapper.AddMapping(IndexedShareTransactionAttributes.CorporationId, "corpo_id");
            mapper.AddMapping(IndexedShareTransactionAttributes.Date, "issued_date");
            mapper.AddMapping(IndexedShareTransactionAttributes.NumberOfShares, "number_of_shares");
            mapper.AddMapping(IndexedShareTransactionAttributes.Operation, "operation_type");
            mapper.AddMapping(IndexedShareTransactionAttributes.ShareCategoryDebitId, "sharecategory_debit_id");
            mapper.AddMapping(IndexedShareTransactionAttributes.ShareCategoryCreditId, "sharecategory_credit_id");
            mapper.AddMapping(IndexedShareTransactionAttributes.TransferorId, "transferor_id");

            // IndexedShareTransactionAttributes 1.2
            mapper.AddMapping(IndexedShareTransactionAttributes.ShareCategoryName, "sharecategory_name");
            mapper.AddMapping(IndexedShareTransactionAttributes.AssigneeName, "assignee_name");
            mapper.AddMapping(IndexedShareTransactionAttributes.TransferorName, "transferor_name");
        }

        protected virtual void BuildShareCategoryMapping(StorageAttributesMapper mapper)
        {
            // Standard Attributes
            mapper.AddMapping(StandardAttributes.Id, "id");

            // Standard indexed Attributes
            mapper.AddMapping(StandardIndexedAttributes.SearchParts, "search_parts");
            mapper.AddMapping(StandardIndexedAttributes.SearchString, "search_string");

            // IndexedShareCategoryAttributes
            mapper.AddMapping(IndexedShareCategoryAttributes.ClassificationDefIds, "class_def_ids");
            mapper.AddMapping(IndexedShareCategoryAttributes.ClassificationItemIds, "class_item_ids");
            // Uses the same corpo_id column name as the share transaction table, and the same
            // class_def_ids and class_item_ids names as the actor table.
            mapper.AddMapping(IndexedShareCategoryAttributes.CorporationId, "corpo_id");
            mapper.AddMapping(IndexedShareCategoryAttributes.Description, "description");
            mapper.AddMapping(IndexedShareCategoryAttributes.Dividends, "dividends");
            // End and Start map to end_date and start_date, as in the actor table.
            mapper.AddMapping(IndexedShareCategoryAttributes.End, "end_date");
            mapper.AddMapping(IndexedShareCategoryAttributes.Name, "name");
            mapper.AddMapping(IndexedShareCategoryAttributes.SharesIssued, "shares_issued");
            mapper.AddMapping(IndexedShareCategoryAttributes.Start, "start_date");
            mapper.AddMapping(IndexedShareCategoryAttributes.Voting, "voting");
        }
    }
}
