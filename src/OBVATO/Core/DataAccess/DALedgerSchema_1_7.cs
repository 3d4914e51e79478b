/*
 * Declares ledger schema version 1.7 on top of 1.6. Its create query appends no resource, and the
 * mappings, including trans_source_date from 1.6, are inherited unchanged.
 */
using System;
using OBVATO.Core.Storage;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Logging;
using OBVATO.Core.DataAccess.Schema.Ledger;

namespace OBVATO.Core.DataAccess
{

    internal class DALedgerSchema_1_7 : DALedgerSchema_1_6
    {
		private Logger m_logger;

        public DALedgerSchema_1_7(DbStorage storage)
            : this(new Version(1, 7), storage)
        {
        }

        public DALedgerSchema_1_7(Version version, DbStorage storage)
            : base(version, storage)
        {
        }

        protected override QueryBuilder BuildCreateQuery()
        {
			return Storage.CreateQueryBuilder();
        }

		private Logger Log
		{
			get
			{
				if (m_logger == null)
				{
					// The logger is created on the first read of Log and reused afterwards.
					m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DALedgerSchema_1_7");
				}
				return m_logger;
			}
		}
		
    }

}
