/*
 * Defines indexed-data schema version 1.38 over 1.37, adding credited_quantity to the
 * share-transaction mapping and using the 1.38 tables resource text as its create query. Only the
 * share-transaction mapping changes; the matter, activity and other mappings are inherited
 * untouched.
 */
#region Using Directives

using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Core.DataAccess.Schema.IndexedData;
using OBVATO.Utilities.Exceptions;
using OBVATO.Utilities.Logging;
using System;

#endregion

namespace OBVATO.Core.DataAccess
{

    internal class DAIndexedDataSchema_1_38 : DAIndexedDataSchema_1_37
    {
        #region Constructor

        public DAIndexedDataSchema_1_38(DbStorage storage)
            : this(new Version(1, 38), storage)
        {
        }

        public DAIndexedDataSchema_1_38(Version version, DbStorage storage)
            : base(version, storage)
        {
        }

        #endregion

        #region DAIndexedDataSchema

        protected override QueryBuilder BuildCreateQuery()
        {
            // Returns a new builder from Storage holding only the 1.38 resource text.
            return Storage.CreateQueryBuilder() + IndexedDataSchemaRes_1_38.tables;
        }

        protected override void BuildShareTransactionMapping(StorageAttributesMapper mapper)
        {
            // Base mappings are added before credited_quantity, which keeps the columns from
            // earlier versions first.
            base.BuildShareTransactionMapping(mapper);
            mapper.AddMapping(
                IndexedShareTransactionAttributes.CreditedQuantity,
                "credited_quantity"
                );
        }

        #endregion

        #region class private members

        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAIndexedDataSchema_1_38");
                }
                return m_logger;
            }
        }
        private Logger m_logger;

        #endregion
    }
}
