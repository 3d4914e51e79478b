/*
 * Declares indexed data schema version 1.27 on top of 1.26. Its create query is only the builder
 * from Storage.CreateQueryBuilder(), and it changes no mappings, so the 1.26 matter mapping
 * applies as is.
 */
using System;
using OBVATO.Core.Storage;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Logging;
using OBVATO.Core.DataAccess.Schema.IndexedData;

namespace OBVATO.Core.DataAccess
{

    internal class DAIndexedDataSchema_1_27 : DAIndexedDataSchema_1_26
    {
		private Logger m_logger;

        public DAIndexedDataSchema_1_27(DbStorage storage)
            : this(new Version(1, 27), storage)
        {
        }

        public DAIndexedDataSchema_1_27(Version version, DbStorage storage)
            : base(version, storage)
        {
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            // No resource is appended here, unlike in 1.26 and 1.28.
            return Storage.CreateQueryBuilder();
        }

		private Logger Log
		{
			get
			{
				if (m_logger == null)
				{
					m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAIndexedDataSchema_1_27");
				}
				return m_logger;
			}
		}
		
    }

}
