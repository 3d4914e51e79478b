/*
 * Defines version 1.13 of the corporate schema over 1.12. It supplies the 1.13 table fragment and
 * adds a transfert_restriction_memo column to the share category mapping.
 */
using System;
using OBVATO.Core.DataAccess.Schema.Corporate;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    internal class DACorporateSchema_1_13 : DACorporateSchema_1_12
    {
        public DACorporateSchema_1_13(DbStorage storage) : this(storage, new Version(1, 13)) { }
        public DACorporateSchema_1_13(DbStorage storage, Version version) : base(storage, version) { }

        protected override QueryBuilder BuildCreateQuery()
        {
            // Only the 1.13 table fragment is included; earlier fragments are not chained in.
            QueryBuilder result = Storage.CreateQueryBuilder()
                                  + CorporateSchemaRes_1_13.tables;
            return result;
        }

        protected override void BuildShareCategory(StorageAttributesMapper mapper)
        {
            // Base runs first, so reimbursement_reliquat and all_powers_revoked remain mapped
            // alongside the new memo column.
            base.BuildShareCategory(mapper);
            mapper.AddMapping(ShareCategoryAttributes.TransfertRestrictionMemo, "transfert_restriction_memo");
        }

        #region -- Log --
        private Logger m_logger = null;
        /// <summary>
        /// Created on first read and reused afterwards, under this class's full name.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DACorporateSchema_1_13");
                }
                return m_logger;
            }
        }
        #endregion
    }
}
