/*
 * Declares ledger schema version 1.6 on top of 1.5. It appends LedgerSchemaRes_1_6.tables to its
 * create query and adds a source transaction date column to the applied detail mapping.
 */
using System;
using OBVATO.Core.Storage;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Logging;
using OBVATO.Core.DataAccess.Schema.Ledger;

namespace OBVATO.Core.DataAccess
{

    internal class DALedgerSchema_1_6 : DALedgerSchema_1_5
    {
		private Logger m_logger;

        public DALedgerSchema_1_6(DbStorage storage)
            : this(new Version(1, 6), storage)
        {
        }

        public DALedgerSchema_1_6(Version version, DbStorage storage)
            : base(version, storage)
        {
        }

        protected override QueryBuilder BuildCreateQuery()
        {
			return Storage.CreateQueryBuilder() + LedgerSchemaRes_1_6.tables;
        }

		/// <summary>
		/// The base call keeps the earlier applied detail columns. The literal trans_source_date
		/// orders its words differently from SourceTransDate, so it must stay exactly as the table
		/// spells it.
		/// </summary>
		protected override void BuildAppliedDetailMapping(StorageAttributesMapper mapper)
		{
			base.BuildAppliedDetailMapping(mapper);
			mapper.AddMapping(AppliedDetailAttributes.SourceTransDate, "trans_source_date");
		}

		private Logger Log
		{
			get
			{
				if (m_logger == null)
				{
					m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DALedgerSchema_1_6");
				}
				return m_logger;
			}
		}
		
    }

}
