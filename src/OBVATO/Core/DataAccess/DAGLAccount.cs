/*
 * Reads and writes general-ledger accounts through the shared DataAccessBase machinery and adds
 * two things. One is a balance query over the postings. The other is a JSON conversion for the two
 * metadata attributes, which IsMetaData recognizes: ToAttribute is the read half of that
 * conversion and FromAttribute the write half.
 */
using System;
using Newtonsoft.Json;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to the accounts of the general ledger. The category and sub-category metadata
    /// are kept as JSON text (MetaDataConverter reads back the stored type).
    /// </summary>
    internal class DAGLAccount : DataAccessBase
    {
        public DAGLAccount(DbStorage storage)
            : base(LedgerEntity.GLAccount, storage)
        {
        }

        /// <summary>
        /// The debits less the credits of the postings (not deleted, not fake) that match the
        /// filter, criteria on LedgerEntity.GLPosting; 0 when none match.
        /// </summary>
        public Status GetAccountVariation(ICriteria filter, out decimal variation)
        {
            // Set first, so the out value stays 0 when the query fails or returns nothing.
            variation = 0;
            StorageAttributesMapper postings = Storage.GetAttributesMapping(LedgerEntity.GLPosting);
            string table = Storage.TableName(LedgerEntity.GLPosting);

            QueryBuilder query = Storage.CreateQueryBuilder();
            // Each SUM is wrapped in COALESCE, so when no row matches the result is 0 - 0 rather
            // than NULL. For example, debits of 100 and 50 with a credit of 30 give 120.
            query += "SELECT COALESCE(SUM(" + table + "." + postings.Get(GLPostingAttributes.Debit) + "), 0) - COALESCE(SUM(" + table + "." + postings.Get(GLPostingAttributes.Credit) + "), 0)";
            query += "FROM " + table;
            // NOT on the raw deleted column also leaves out rows where it is NULL, because in SQL
            // NOT NULL is not true.
            query += "WHERE NOT " + table + "." + postings.Get(TrackingAttributes.Deleted);
            // A NULL fake flag counts as false, so those postings are included.
            query += " AND NOT COALESCE(" + table + "." + postings.Get(GLPostingAttributes.IsFakePosting) + ", " + query.FormatParam(false) + ")";
            if (filter != null && !filter.IsEmpty)
            {
                // The filter is parenthesized so that an OR inside it cannot loosen the deleted
                // and fake conditions.
                query += " AND (" + filter.ToString(this) + ")";
            }

            object value;
            Status status = ExecuteScalar(query, out value);
            if (status == Status.Success && value != null && !(value is DBNull))
            {
                variation = Convert.ToDecimal(value);
            }
            return status;
        }

        public override object ToAttribute(Enum attribute, object value)
        {
            if (IsMetaData(attribute))
            {
                string text = value as string;
                // Empty text and the literal JSON null both give null instead of being parsed.
                return string.IsNullOrEmpty(text) || text == "null" ? null : JsonConvert.DeserializeObject<BaseMetaData>(text, new MetaDataConverter());
            }

            return base.ToAttribute(attribute, value);
        }

        public override object FromAttribute(Enum attribute, object value)
        {
            // Only BaseMetaData values are serialized here. Any other value for these attributes,
            // such as text already in JSON, goes to the base conversion.
            if (attribute != null && IsMetaData(attribute) && value is BaseMetaData)
                return JsonConvert.SerializeObject(value);

            return base.FromAttribute(attribute, value);
        }

        private static bool IsMetaData(Enum attribute)
        {
            return attribute.Equals(GLAccountAttributes.CategoryMetaData) || attribute.Equals(GLAccountAttributes.SubCategoryMetaData);
        }
    }
}
