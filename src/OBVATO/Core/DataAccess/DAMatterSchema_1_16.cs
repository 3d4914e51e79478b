/*
 * Defines matter schema version 1.16 over 1.15. Its create query is the 1.16 tables resource text,
 * and its fee imposition mapping gains a fee_id column. The intervenor role table registered by
 * 1.15 is inherited without change.
 */
#region Using Directives

using OBVATO.Core.DataAccess.Schema.Matter;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

#endregion

namespace OBVATO.Core.DataAccess
{
    public class DAMatterSchema_1_16
        : DAMatterSchema_1_15
    {
        #region Constructor

        /// <summary>
        /// Note the storage-first argument order; Version(1, 16) travels through the overload below
        /// to the 1.15 constructor.
        /// </summary>
        public DAMatterSchema_1_16(DbStorage storage)
            : this(storage, new Version(1, 16))
        {
        }

        public DAMatterSchema_1_16(DbStorage storage, Version version)
            : base(storage, version)
        {
        }

        #endregion

        #region DAMatterSchema

        protected override QueryBuilder BuildCreateQuery()
        {
            // Only the 1.16 text is used; the 1.15 tables text is not repeated.
            return
                Storage.CreateQueryBuilder() +
                MatterSchemaRes_1_16.tables;
        }

        protected override void BuildFeeImpositionMapping(StorageAttributesMapper mapper)
        {
            // Inherited fee imposition columns are added before fee_id.
            base.BuildFeeImpositionMapping(mapper);
            mapper.AddMapping(
                FeeImpositionAttributes.FeeId,
                "fee_id"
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
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAMatterSchema_1_15");
                }
                return m_logger;
            }
        }
        private Logger m_logger;

        #endregion
    }
}
