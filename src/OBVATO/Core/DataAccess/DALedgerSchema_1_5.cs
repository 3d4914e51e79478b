/*
 * Declares ledger schema version 1.5 on top of 1.4. Its create query is the bare builder from
 * Storage.CreateQueryBuilder(), and it changes no mappings.
 */
using System;
using OBVATO.Core.Storage;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Logging;
using OBVATO.Core.DataAccess.Schema.Ledger;

namespace OBVATO.Core.DataAccess
{

    internal class DALedgerSchema_1_5 : DALedgerSchema_1_4
    {
		private Logger m_logger;

        /// <summary>
        /// This constructor fixes the version at 1.5, while subclasses such as 1.6 pass their own
        /// through the two-argument overload.
        /// </summary>
        public DALedgerSchema_1_5(DbStorage storage)
            : this(new Version(1, 5), storage)
        {
        }

        public DALedgerSchema_1_5(Version version, DbStorage storage)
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
					m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DALedgerSchema_1_5");
				}
				return m_logger;
			}
		}
		
    }

}
