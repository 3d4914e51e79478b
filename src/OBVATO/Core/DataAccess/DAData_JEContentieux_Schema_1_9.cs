/*
 * Declares JE contentieux schema version 1.9 on top of 1.8. It builds its create query by
 * appending Data_JE_SchemaRes_1_9.data to a new builder.
 */
using System;
using OBVATO.Core.Storage;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Logging;
using OBVATO.Core.DataAccess.Schema.Data.JE;

namespace OBVATO.Core.DataAccess
{

    internal class DAData_JEContentieux_Schema_1_9 : DAData_JEContentieux_Schema_1_8
    {
		private Logger m_logger;

        public DAData_JEContentieux_Schema_1_9(DbStorage storage)
            : this(new Version(1, 9), storage)
        {
        }

        /// <summary>
        /// The one-argument constructor calls this with 1.9, and any subclass calls it with its own
        /// version.
        /// </summary>
        public DAData_JEContentieux_Schema_1_9(Version version, DbStorage storage)
            : base(version, storage)
        {
        }

        protected override QueryBuilder BuildCreateQuery()
        {
			return Storage.CreateQueryBuilder() + Data_JE_SchemaRes_1_9.data;
        }

		private Logger Log
		{
			get
			{
				if (m_logger == null)
				{
					m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAData_JEContentieux_Schema_1_9");
				}
				return m_logger;
			}
		}
		
    }

}
