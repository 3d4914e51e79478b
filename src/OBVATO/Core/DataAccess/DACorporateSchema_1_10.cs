/*
 * Defines version 1.10 of the corporate schema over 1.9. Its create query carries the 1.10 table
 * and data fragments. The share category mapping gains a reimbursement_reliquat column.
 */
using System;
using OBVATO.Core.DataAccess.Schema.Corporate;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    internal class DACorporateSchema_1_10 : DACorporateSchema_1_9
    {
        public DACorporateSchema_1_10(DbStorage storage) : this(storage, new Version(1, 10)) { }
        public DACorporateSchema_1_10(DbStorage storage, Version version) : base(storage, version) { }

        protected override QueryBuilder BuildCreateQuery()
        {
            // Only this version's fragments are included, tables first; the 1.9 query is not
            // chained in.
            QueryBuilder result = Storage.CreateQueryBuilder()
                                  + CorporateSchemaRes_1_10.tables
                                  + CorporateSchemaRes_1_10.data;
            return result;
        }

        protected override void BuildShareCategory(StorageAttributesMapper mapper)
        {
            // The inherited share category columns are mapped first, so this override only extends
            // them and any later override that calls base keeps the new column.
            base.BuildShareCategory(mapper);
            mapper.AddMapping(ShareCategoryAttributes.ReimbursementReliquat, "reimbursement_reliquat");
        }

        #region -- Log --
        private Logger m_logger = null;
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DACorporateSchema_1_10");
                }
                return m_logger;
            }
        }
        #endregion
    }

}
