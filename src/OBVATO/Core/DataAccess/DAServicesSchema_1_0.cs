/*
 * Defines the first version of the services schema directly on DASchema. The constructor hands
 * DASchema the ServicesEntities type, the c_name value, the version and the storage, then
 * registers the services.job_def table with its mapping builder. The create query appends the
 * schema resource text before the tables text. The job definition mapping binds the id and the job
 * fields, several of them under column names that differ from the attribute names.
 */
#region Using Directives

using OBVATO.Core.DataAccess.Schema.Services;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

#endregion

namespace OBVATO.Core.DataAccess
{

    internal class DAServicesSchema_1_0
        : DASchema
    {
        #region Constructor

        public DAServicesSchema_1_0(DbStorage storage)
            : this(new Version(1, 0), storage)
        {
        }

        /// <summary>
        /// Services version 1.1 reaches DASchema through this overload with its own version, so it
        /// reuses the same c_name.
        /// </summary>
        public DAServicesSchema_1_0(Version version, DbStorage storage)
            : base(typeof(ServicesEntities),
                   c_name,
                   version,
                   storage)
        {
            RegisterTable(
                ServicesEntities.JobDef,
                "services.job_def",
                BuildJobDefMapping
                );
        }

        #endregion

        #region DAServicesSchema

        protected override QueryBuilder BuildCreateQuery()
        {
            return
                Storage.CreateQueryBuilder() +
                ServicesSchemaRes_1_0.schema +
                ServicesSchemaRes_1_0.tables;
        }

        protected virtual void BuildJobDefMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(
                StandardAttributes.Id,
                "id"
                );
            mapper.AddMapping(
                JobDefAttributes.HostId,
                "host_id"
                );
            mapper.AddMapping(
                JobDefAttributes.Type,
                "type"
                );
            // Attribute and column names differ here: Parameters maps to job_parameters, State to
            // job_state and Status to result.
            mapper.AddMapping(
                JobDefAttributes.Parameters,
                "job_parameters"
                );
            mapper.AddMapping(
                JobDefAttributes.State,
                "job_state"
                );
            mapper.AddMapping(
                JobDefAttributes.Status,
                "result"
                );
            mapper.AddMapping(
                JobDefAttributes.ResultMessage,
                "result_message"
                );
            mapper.AddMapping(
                JobDefAttributes.NumberOfTrials,
                "number_of_trials"
                );
            mapper.AddMapping(
                JobDefAttributes.CreatedOn,
                "created_on"
                );
        }

        #endregion

        #region class private members

        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAServicesSchema_1_0");
                }
                return m_logger;
            }
        }
        private Logger m_logger;

        /// <summary>
        /// Passed as the second argument to the DASchema constructor; because it is static, every
        /// instance of this class and its subclasses reads the same value.
        /// </summary>
        internal static string c_name = "services";

        #endregion
    }
}
