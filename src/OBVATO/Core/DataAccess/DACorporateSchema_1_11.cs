/*
 * Defines version 1.11 of the corporate schema over 1.10. It contributes the 1.11 table fragment
 * and extends two mappings: share transactions gain total_paid and share categories gain
 * all_powers_revoked. Both overrides call base first, so columns added at earlier versions, such
 * as reimbursement_reliquat from 1.10, stay mapped.
 */
using System;
using OBVATO.Core.DataAccess.Schema.Corporate;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    internal class DACorporateSchema_1_11 : DACorporateSchema_1_10
    {
        public DACorporateSchema_1_11(DbStorage storage) : this(storage, new Version(1, 11)) { }
        public DACorporateSchema_1_11(DbStorage storage, Version version) : base(storage, version) { }

        protected override QueryBuilder BuildCreateQuery()
        {
            // Holds just the 1.11 table fragment; the 1.10 table and data fragments are not
            // repeated.
            QueryBuilder result = Storage.CreateQueryBuilder()
                                  + CorporateSchemaRes_1_11.tables;
            return result;
        }

        protected override void BuildShareTransactionMappings(StorageAttributesMapper mapper)
        {
            // The base share transaction columns are mapped before total_paid is added.
            base.BuildShareTransactionMappings(mapper);
            mapper.AddMapping(ShareTransactionAttributes.TotalPaid, "total_paid");
        }

        protected override void BuildShareCategory(StorageAttributesMapper mapper)
        {
            base.BuildShareCategory(mapper);
            mapper.AddMapping(ShareCategoryAttributes.AllPowersRevoked, "all_powers_revoked");
        }

        #region -- Log --
        private Logger m_logger = null;
        /// <summary>
        /// Created on first read and cached in m_logger under this class's full name.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DACorporateSchema_1_11");
                }
                return m_logger;
            }
        }
        #endregion
    }
}
