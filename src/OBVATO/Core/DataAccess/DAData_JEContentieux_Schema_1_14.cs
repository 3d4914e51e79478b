/*
 * Declares JE contentieux schema version 1.14 on top of 1.13. Like 1.13, its create query appends
 * no resource to the builder from Storage.CreateQueryBuilder().
 */
using System;
using OBVATO.Core.Storage;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{

    internal class DAData_JEContentieux_Schema_1_14 : DAData_JEContentieux_Schema_1_13
    {
		private Logger m_logger;

        public DAData_JEContentieux_Schema_1_14(DbStorage storage)
            : this(new Version(1, 14), storage)
        {
        }

        public DAData_JEContentieux_Schema_1_14(Version version, DbStorage storage)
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
				// GetLogger is called only while m_logger is null, so later reads reuse the same
				// logger.
				if (m_logger == null)
				{
					m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAData_JEContentieux_Schema_1_14");
				}
				return m_logger;
			}
		}
		
    }

}
