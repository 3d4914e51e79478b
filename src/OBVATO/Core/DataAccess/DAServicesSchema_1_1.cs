/*
 * Defines services schema version 1.1 over 1.0. It registers two new tables, services.service_info
 * and services.host, adds service_hostname to the job definition mapping, and uses the 1.1 tables
 * resource text as its create query. Both new mappings follow the same shape: the id first, then
 * the tracking mappings, then their own columns.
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
    internal class DAServicesSchema_1_1
        : DAServicesSchema_1_0
    {
        #region Constructor

        public DAServicesSchema_1_1(DbStorage storage)
            : this(new Version(1, 1), storage)
        {
        }

        public DAServicesSchema_1_1(Version version, DbStorage storage)
            : base(version, storage)
        {
            // This runs after the 1.0 constructor has registered job_def, so the two new tables
            // follow it in registration order, with service info before host.
            RegisterTable(
                ServicesEntities.ServiceInfo,
                "services.service_info",
                BuildServiceInfoMapping
                );

            RegisterTable(
                ServicesEntities.ServiceHost,
                "services.host",
                BuildHostMapping
                );
        }

        #endregion

        #region DADatabaseSchema

        protected override QueryBuilder BuildCreateQuery()
        {
            // The 1.0 schema and tables texts are not repeated here.
            return
                Storage.CreateQueryBuilder() +
                ServicesSchemaRes_1_1.tables;
        }
        
        protected virtual void BuildServiceInfoMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(
                StandardAttributes.Id,
                "id"
                );

            // Tracking mappings sit between the id and the name columns, the same order used for
            // the host table.
            AddTrackingMappings(mapper);

            mapper.AddMapping(
                ServiceInfoAttributes.Name,
                "name"
                );
            mapper.AddMapping(
                ServiceInfoAttributes.Hostname,
                "hostname"
                );
        }

        /// <summary>
        /// Maps the services.host table registered in the constructor.
        /// </summary>
        protected virtual void BuildHostMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(
                StandardAttributes.Id,
                "id"
                );

            AddTrackingMappings(mapper);

            mapper.AddMapping(
                ServiceHostAttributes.Name,
                "name"
                );
        }

        protected override void BuildJobDefMapping(StorageAttributesMapper mapper)
        {
            // All 1.0 job definition columns are mapped before service_hostname.
            base.BuildJobDefMapping(mapper);
            mapper.AddMapping(
                JobDefAttributes.ServiceHostname,
                "service_hostname"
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
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAServicesSchema_1_1");
                }
                return m_logger;
            }
        }
        private Logger m_logger;

        #endregion
    }
}
