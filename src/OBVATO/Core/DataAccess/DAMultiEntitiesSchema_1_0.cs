/*
 * Defines the first version of the multi_entities schema. The constructor registers four tables,
 * each with a callback that maps attributes to columns, and BuildCreateQuery returns the script
 * that creates them. Later steps inherit from this class and reach it through the version
 * constructor, and their overrides of the virtual callbacks replace these mappings.
 * DAEntityTemplateReport reads the entity columns mapped here (id, entity_key, name,
 * internal_name) when it joins templates to entities.
 */
using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.MultiEntities.DataAccess.Schema;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// First step of the multi-entities database: the entities (the firms' databases), the
    /// database servers that hold them (hosts), the logins waiting for access to an entity and
    /// the application environments. Later steps add columns and tables.
    /// </summary>
    public class DAMultiEntitiesSchema_1_0 : DASchema
    {
        /// <summary>
        /// The schema name passed to the base constructor. Every table registered below is also
        /// prefixed with multi_entities.
        /// </summary>
        public const string c_name = "multi_entities";

        /// <summary>
        /// Chains to the version constructor with 1.0; later steps pass their own version to that
        /// constructor.
        /// </summary>
        public DAMultiEntitiesSchema_1_0(DbStorage storage) : this(new Version(1, 0), storage)
        {
        }

        public DAMultiEntitiesSchema_1_0(Version version, DbStorage storage)
            : base(typeof(MultiEntitiesEnum), c_name, version, storage)
        {
            RegisterTable(MultiEntitiesEnum.Entity, "multi_entities.entity", BuildEntityMapping);
            RegisterTable(MultiEntitiesEnum.Host, "multi_entities.host", BuildHostMapping);
            RegisterTable(MultiEntitiesEnum.PendingAccess, "multi_entities.pending_access", BuildPendingAccessMapping);
            RegisterTable(MultiEntitiesEnum.AppEnvironment, "multi_entities.app_environment", BuildAppEnvMapping);
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            QueryBuilder query = Storage.CreateQueryBuilder();
            // The create query is the 1.0 tables script as it stands.
            query += MultiEntitiesSchemaRes_1_0.tables;
            return query;
        }

        protected virtual void BuildEntityMapping(StorageAttributesMapper mapper)
        {
            // Entities map tracking columns and also lifetime columns; the other three tables map
            // only the tracking ones.
            mapper.AddMapping(StandardAttributes.Id, "id");
            AddTrackingMappings(mapper);
            AddLifetimeMappings(mapper);
            mapper.AddMapping(EntityAttributes.HostId, "host_id");
            mapper.AddMapping(EntityAttributes.Name, "name");
            mapper.AddMapping(EntityAttributes.IsActive, "is_active");
            // Each entity maps its own database login and database name, apart from the host-level
            // login mapped in BuildHostMapping.
            mapper.AddMapping(EntityAttributes.DbUserName, "db_user_name");
            mapper.AddMapping(EntityAttributes.DbUserPassword, "db_user_password");
            mapper.AddMapping(EntityAttributes.AsUser, "as_user");
            mapper.AddMapping(EntityAttributes.DatabaseName, "database_name");
            mapper.AddMapping(EntityAttributes.IsPublic, "is_public");
            mapper.AddMapping(EntityAttributes.OwnerId, "owner_id");
            // The entity key is stored in entity_key, one of the columns the entity-template
            // report selects.
            mapper.AddMapping(EntityAttributes.Key, "entity_key");
            mapper.AddMapping(EntityAttributes.State, "state");
            mapper.AddMapping(EntityAttributes.LicenceExternalId, "licence_external_id");
            mapper.AddMapping(EntityAttributes.ParentId, "parent_id");
            // The entity-template report also reads internal_name, beside the key and the name.
            mapper.AddMapping(EntityAttributes.InternalName, "internal_name");
            mapper.AddMapping(EntityAttributes.AppEnvId, "app_env_id");
        }

        protected virtual void BuildHostMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");
            AddTrackingMappings(mapper);
            // A host maps its server address and port, its own database login and an as_user
            // column.
            mapper.AddMapping(HostAttributes.Address, "address");
            mapper.AddMapping(HostAttributes.Port, "port");
            mapper.AddMapping(HostAttributes.DbUserName, "db_user_name");
            mapper.AddMapping(HostAttributes.DbPassword, "db_password");
            mapper.AddMapping(HostAttributes.AsUser, "as_user");
            mapper.AddMapping(HostAttributes.CanAddEntity, "can_add_entity");
            mapper.AddMapping(HostAttributes.NumEntities, "num_entities");
        }

        protected virtual void BuildPendingAccessMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");
            AddTrackingMappings(mapper);
            // A pending access pairs a login name with one entity id; beyond tracking, nothing
            // else is mapped.
            mapper.AddMapping(PendingAccessAttributes.LoginName, "login_name");
            mapper.AddMapping(PendingAccessAttributes.EntityId, "entity_id");
        }

        protected virtual void BuildAppEnvMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");
            AddTrackingMappings(mapper);
            // An app environment maps a name_id and a key, the app and API root URLs, a state, the
            // ged and config root paths, a service database name and the dependent URLs.
            mapper.AddMapping(AppEnvironmentAttributes.NameId, "name_id");
            mapper.AddMapping(AppEnvironmentAttributes.AppEnvKey, "app_env_key");
            mapper.AddMapping(AppEnvironmentAttributes.AppRootUrl, "app_root_url");
            mapper.AddMapping(AppEnvironmentAttributes.ApiRootUrl, "api_root_url");
            mapper.AddMapping(AppEnvironmentAttributes.AppEnvState, "app_env_state");
            mapper.AddMapping(AppEnvironmentAttributes.GedRootPath, "ged_root_path");
            mapper.AddMapping(AppEnvironmentAttributes.ServiceDatabaseName, "service_database_name");
            mapper.AddMapping(AppEnvironmentAttributes.ConfigRootPath, "config_root_path");
            mapper.AddMapping(AppEnvironmentAttributes.DependentUrls, "dependent_urls");
        }
    }
}
