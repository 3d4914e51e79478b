/*
 * Version 1.7 of the JEMandat data schema, built on 1.6. The only change it makes is the create
 * query, which is taken from the 1.7 data resource.
 */
using OBVATO.Core.DataAccess.Schema.Data.Mandat;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
    internal class DAData_JEMandat_Schema_1_7: DAData_JEMandat_Schema_1_6
    {
        public DAData_JEMandat_Schema_1_7(DbStorage storage)
            : this(new Version(1, 7), storage)
        {
        }
        
        /// <summary>
        /// Note the parameter order: version first, then storage. Some other schema chains take
        /// them the other way round.
        /// </summary>
        public DAData_JEMandat_Schema_1_7(Version version, DbStorage storage)
            :base(version, storage)
        {}

        protected override QueryBuilder BuildCreateQuery()
        {
            // Only this resource is appended to a new builder; the base override is skipped.
            return Storage.CreateQueryBuilder() + Data_JEMandat_SchemaRes_1_7.data; 
        }

        # region private section

        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = OBVATO.Utilities.Logging.Logger.
                              GetLogger(
                    "OBVATO.Core.DataAccess.DAData_JEMandat_Schema_1_7"
                    );
                }

                return m_logger;
            }
        }

        # endregion // private section

        # region private fields

        private Logger m_logger;

        # endregion // private fields
    }
}
