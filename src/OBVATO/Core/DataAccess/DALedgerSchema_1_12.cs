/*
 * Defines ledger schema version 1.12 over 1.11, using the 1.12 tables resource text as its create
 * query and adding an infobureau_id column to the general-ledger posting mapping. Because 1.11
 * adds nothing, the mappings reaching this class are those of 1.10 and earlier.
 */
#region Using Directives

using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Exceptions;
using OBVATO.Utilities.Logging;
using OBVATO.Core.DataAccess.Schema.Ledger;
using System;

#endregion

namespace OBVATO.Core.DataAccess
{
    internal class DALedgerSchema_1_12
        : DALedgerSchema_1_11
    {
        #region Constructor

        public DALedgerSchema_1_12(DbStorage storage)
            : this(new Version(1, 12), storage)
        {
        }

        /// <summary>
        /// Pass-through for subclasses that supply a later version.
        /// </summary>
        public DALedgerSchema_1_12(Version version, DbStorage storage)
            : base(version, storage)
        {
        }

        #endregion

        #region DALedgerSchema

        protected override QueryBuilder BuildCreateQuery()
        {
            // The builder carries only the 1.12 tables text.
            return
                Storage.CreateQueryBuilder() +
                LedgerSchemaRes_1_12.tables;
        }

        protected override void BuildGLPostingMapping(StorageAttributesMapper mapper)
        {
            // All inherited GL posting columns are mapped before infobureau_id.
            base.BuildGLPostingMapping(mapper);
            mapper.AddMapping(
                GLPostingAttributes.InfoBureauId,
                "infobureau_id"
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
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DALedgerSchema_1_12");
                }
                return m_logger;
            }
        }
        private Logger m_logger;

        #endregion
    }
}
