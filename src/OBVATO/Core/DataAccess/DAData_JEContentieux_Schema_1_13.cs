/*
 * Declares JE contentieux schema version 1.13 on top of 1.12. Its create query is the bare builder
 * from Storage.CreateQueryBuilder().
 */
using System;
using OBVATO.Core.Storage;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{

    internal class DAData_JEContentieux_Schema_1_13 : DAData_JEContentieux_Schema_1_12
    {
		private Logger m_logger;

        public DAData_JEContentieux_Schema_1_13(DbStorage storage)
            : this(new Version(1, 13), storage)
        {
        }

        public DAData_JEContentieux_Schema_1_13(Version version, DbStorage storage)
            : base(version, storage)
        {
        }

        protected override QueryBuilder BuildCreateQuery()
        {
			return Storage.CreateQueryBuilder();
        }

		/// <summary>
		/// The logger is built on first read and kept in this class's own m_logger, separate from
		/// the same-named private fields of its base classes.
		/// </summary>
		private Logger Log
		{
			get
			{
				if (m_logger == null)
				{
					m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAData_JEContentieux_Schema_1_13");
				}
				return m_logger;
			}
		}
		
    }

}
