/*
 * Defines version 1.0 of the data schema named by c_name and tied to BusinessEntity, and builds
 * its creation script from resource scripts. The constructors pass the version and storage to
 * DASchema, and a logger is created on first use and kept for the instance.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess.Schema.Data.JE;
using OBVATO.Core.Storage;
using System;
using Logging = OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    class DAData_JEAvocat_Schema_1_0 : DASchema
    {
        /// <summary>
        /// Schema name handed to DASchema; the later JEAvocat versions get it only by chaining
        /// their constructors down to this class.
        /// </summary>
        private static string c_name = "business\\data_je_avocat";

        public DAData_JEAvocat_Schema_1_0(DbStorage storage)
            : this(new Version(1, 0), storage)
        {
        }

        public DAData_JEAvocat_Schema_1_0(Version version, DbStorage storage)
            : base(typeof(BusinessEntity), c_name, version, storage)
        {
        }

        /// <summary>
        /// Appends the events, classifications, roles and dataPermsisions scripts to one builder,
        /// in that order.
        /// </summary>
        protected override QueryBuilder BuildCreateQuery()
        {
            QueryBuilder query = this.Storage.CreateQueryBuilder();

            query += Data_JEAvocat_SchemaRes_1_0.dataEvents;
            query += Data_JEAvocat_SchemaRes_1_0.dataClassifications;
            query += Data_JEAvocat_SchemaRes_1_0.dataRoles;
            query += Data_JEAvocat_SchemaRes_1_0.dataPermsisions;

            return query;
        }

#region Logging stuff.
        private Logging.Logger m_logger;
        private Logging.Logger Log
        {
            get
            {
                // Created on first access, then reused for the life of the instance.
                if (m_logger == null)
                {
                    m_logger = Logging.Logger.GetLogger("OBVATO.Core.DataAccess.DAData_JEAvocat_Schema_1_0");
                }

                return m_logger;
            }
        }
#endregion
    }
}
