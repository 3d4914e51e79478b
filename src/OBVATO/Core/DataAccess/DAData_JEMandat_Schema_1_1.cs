/*
 * Declares JE mandat schema version 1.1 on top of 1.0, and its create query appends
 * Data_JEMandat_SchemaRes_1_1.data. The name and entity type still come from the 1.0 constructor.
 */
using System;
using OBVATO.Core.Storage;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Logging;
using OBVATO.Core.DataAccess.Schema.Data.Mandat;

namespace OBVATO.Core.DataAccess
{

    internal class DAData_JEMandat_Schema_1_1 : DAData_JEMandat_Schema_1_0
    {
		private Logger m_logger;

        public DAData_JEMandat_Schema_1_1(DbStorage storage)
            : this(new Version(1, 1), storage)
        {
        }

        public DAData_JEMandat_Schema_1_1(Version version, DbStorage storage)
            : base(version, storage)
        {
        }

        protected override QueryBuilder BuildCreateQuery()
        {
			// Only this version's resource is appended here, so the dataMatter text from 1.0 is
			// not added by this override.
			return Storage.CreateQueryBuilder() + Data_JEMandat_SchemaRes_1_1.data;
        }

		private Logger Log
		{
			get
			{
				if (m_logger == null)
				{
					m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAData_JEMandat_Schema_1_1");
				}
				return m_logger;
			}
		}
		
    }

}
