/*
 * Defines schema version 1.19, which adds the general ledger transaction table alongside the
 * tables of earlier versions. The constructor registers it under indexed_data.gl_transaction with
 * its own mapping builder, and the create query switches to the 1.19 table text.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess.Schema.IndexedData;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// DataAccess IndexedData schema version 1.19 
    /// </summary>
    internal class DAIndexedDataSchema_1_19 : DAIndexedDataSchema_1_18
    {
        #region ctor
        public DAIndexedDataSchema_1_19(DbStorage storage) :
           this(new Version(1, 19), storage)
        {
        }

        /// <summary>
        /// Constructing a 1.19 instance with one argument passes Version 1.19 down the chain. The
        /// table registrations then run in order: 1.7, 1.9, 1.18 and finally this one.
        /// </summary>
        public DAIndexedDataSchema_1_19(Version version, DbStorage storage) :
            base(version, storage)
        {
            RegisterTable(
               IndexedDataEntity.GLTransaction, "indexed_data.gl_transaction",
               BuildGLTransactionMapping);
        }
        #endregion ctor

        #region Logger
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAIndexedDataSchema_1_19");
                return m_logger;
            }
        } Logger m_logger;
        #endregion Logger

        #region Create queries
        protected override QueryBuilder BuildCreateQuery()
        {
            return Storage.CreateQueryBuilder() +
               IndexedDataSchemaRes_1_19.tables;
        }
        #endregion Create queries

        #region Mappings
        /// <summary>
        /// Like the subledger mapping, it calls no base method, so it starts with id and the search
        /// attributes. Subclasses can override it and call base to add columns.
        /// </summary>
        protected virtual void BuildGLTransactionMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");

            mapper.AddMapping(StandardIndexedAttributes.SearchParts, "search_parts");
            mapper.AddMapping(StandardIndexedAttributes.SearchString, "search_string");

            mapper.AddMapping(IndexedGLTransactionAttributes.Description, "description");
            mapper.AddMapping(IndexedGLTransactionAttributes.Number, "number");
            mapper.AddMapping(IndexedGLTransactionAttributes.Reference, "reference");
            mapper.AddMapping(IndexedGLTransactionAttributes.TransDate, "trans_date");
            mapper.AddMapping(IndexedGLTransactionAttributes.TransType, "trans_type");
        }
        #endregion Mappings
    }
}
