/*
 * Schema description for version 1.16, which adds the infra and API-key tables and an infra_id
 * column on both the application-environment and host mappings. The constructor registers the two
 * tables with their virtual mapping builders. The overrides of existing mappings call base before
 * adding their column, and the create query uses the 1.16 script.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.MultiEntities.DataAccess.Schema;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using OBVATO.Utilities.Resources;
using System;

namespace OBVATO.Core.DataAccess
{
    public class DAMultiEntitiesSchema_1_16 : DAMultiEntitiesSchema_1_15
    {
        private Logger m_logger;

        public DAMultiEntitiesSchema_1_16(DbStorage storage) : this(new Version("1.16"), storage)
        {
        }

        public DAMultiEntitiesSchema_1_16(Version version,
                                          DbStorage storage) : base(version, storage)
        {
            // These two tables are registered in the order of these calls, after the tables
            // registered by the base constructors.
            RegisterTable(MultiEntitiesEnum.Infra, "multi_entities.infra", BuildInfraMapping);
            RegisterTable(MultiEntitiesEnum.ApiKey, "multi_entities.api_key", BuildApiKeyMapping);
        }

        #region Query Builders (CREATE, ...)

        protected override QueryBuilder BuildCreateQuery()
        {
            QueryBuilder query = Storage.CreateQueryBuilder();

            // Only the 1.16 script is returned; earlier create text is not appended.
            query += MultiEntitiesSchemaRes_1_16.tables;

            return query;
        }

        #endregion

        #region Database Mappings

        protected virtual void BuildInfraMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");
            AddTrackingMappings(mapper);
            // Here the attributes map to prefixed column names, infra_name and infra_key, rather
            // than plain name and key.
            mapper.AddMapping(InfraAttributes.Name, "infra_name");
            mapper.AddMapping(InfraAttributes.Key, "infra_key");
            mapper.AddMapping(InfraAttributes.IsRemoteInfra, "is_remote_infra");
            mapper.AddMapping(InfraAttributes.SynchronizeApi, "synchronize_api");
        }

        protected override void BuildAppEnvMapping(StorageAttributesMapper mapper)
        {
            // Base first keeps the 1.10 scheduled-update support flag mapped before infra_id.
            base.BuildAppEnvMapping(mapper);

            mapper.AddMapping(AppEnvironmentAttributes.InfraId, "infra_id");
        }

        protected override void BuildHostMapping(StorageAttributesMapper mapper)
        {
            // Hosts follow the same pattern: the inherited columns first, then the infra_id link.
            base.BuildHostMapping(mapper);

            mapper.AddMapping(HostAttributes.InfraId, "infra_id");
        }

        /// <summary>
        /// Maps the id, the tracking columns, the key value, and the entity and user it belongs to;
        /// it is virtual like the other table builders so later versions can extend it.
        /// </summary>
        protected virtual void BuildApiKeyMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");
            AddTrackingMappings(mapper);
            mapper.AddMapping(ApiKeyAttributes.UserApiKey, "user_api_key");
            mapper.AddMapping(ApiKeyAttributes.EntityKey, "entity_key");
            mapper.AddMapping(ApiKeyAttributes.UserId, "user_id");
        }

        #endregion
        
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAMultiEntitiesSchema_1_16");
                return m_logger;
            }
        }
    }
}
