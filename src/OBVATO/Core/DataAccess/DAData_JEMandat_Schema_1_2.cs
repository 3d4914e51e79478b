/*
 * Declares JE mandat schema version 1.2 on top of 1.1 and builds its create query from
 * Data_JEMandat_SchemaRes_1_2.data alone. The one-argument constructor fixes the version at 1.2.
 */
using System;
using OBVATO.Core.Storage;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Logging;
using OBVATO.Core.DataAccess.Schema.Data.Mandat;

namespace OBVATO.Core.DataAccess
{

    internal class DAData_JEMandat_Schema_1_2 : DAData_JEMandat_Schema_1_1
    {
		private Logger m_logger;

        public DAData_JEMandat_Schema_1_2(DbStorage storage)
            : this(new Version(1, 2), storage)
        {
        }

        /// <summary>
        /// The given version is forwarded to 1.1 and on to the 1.0 constructor, which pairs it with
        /// BusinessEntity and the stored name.
        /// </summary>
        public DAData_JEMandat_Schema_1_2(Version version, DbStorage storage)
            : base(version, storage)
        {
        }

        protected override QueryBuilder BuildCreateQuery()
        {
			return Storage.CreateQueryBuilder() + Data_JEMandat_SchemaRes_1_2.data;
        }

		private Logger Log
		{
			get
			{
				if (m_logger == null)
				{
					m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAData_JEMandat_Schema_1_2");
				}
				return m_logger;
			}
		}
		
    }

}
