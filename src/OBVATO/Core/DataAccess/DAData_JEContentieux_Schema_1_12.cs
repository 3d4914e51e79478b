/*
 * Declares JE contentieux schema version 1.12 on top of 1.11. It supplies its create query from
 * the Data_JE_SchemaRes_1_12.data resource.
 */
using System;
using OBVATO.Core.Storage;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Logging;
using OBVATO.Core.DataAccess.Schema.Data.JE;

namespace OBVATO.Core.DataAccess
{

    internal class DAData_JEContentieux_Schema_1_12 : DAData_JEContentieux_Schema_1_11
    {
		private Logger m_logger;

        public DAData_JEContentieux_Schema_1_12(DbStorage storage)
            : this(new Version(1, 12), storage)
        {
        }

        public DAData_JEContentieux_Schema_1_12(Version version, DbStorage storage)
            : base(version, storage)
        {
        }

        protected override QueryBuilder BuildCreateQuery()
        {
			// The resource text is joined to a fresh builder through QueryBuilder's + operator,
			// and only this version's resource is added here.
			return Storage.CreateQueryBuilder() + Data_JE_SchemaRes_1_12.data;
        }

		private Logger Log
		{
			get
			{
				if (m_logger == null)
				{
					m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAData_JEContentieux_Schema_1_12");
				}
				return m_logger;
			}
		}
		
    }

}
