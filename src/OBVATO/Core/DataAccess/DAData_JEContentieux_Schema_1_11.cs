/*
 * Declares JE contentieux schema version 1.11 on top of 1.10. Its create query adds no resource
 * text to the builder returned by Storage.CreateQueryBuilder().
 */
using System;
using OBVATO.Core.Storage;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Logging;
using Npgsql;

namespace OBVATO.Core.DataAccess
{
    internal class DAData_JEContentieux_Schema_1_11 : DAData_JEContentieux_Schema_1_10
    {
		private Logger m_logger;

        public DAData_JEContentieux_Schema_1_11(DbStorage storage)
            : this(new Version(1, 11), storage)
        {
        }

        /// <summary>
        /// Subclasses such as 1.12 call this overload so that their own version, not 1.11, travels
        /// up the base chain.
        /// </summary>
        public DAData_JEContentieux_Schema_1_11(Version version, DbStorage storage)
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
					m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAData_JEContentieux_Schema_1_11");
				}
				return m_logger;
			}
		}
		
    }

}
