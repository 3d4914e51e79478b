/*
 * Describes the 1.10 multi-entities schema on top of 1.9: it adds the scheduled-update table and
 * two update-window columns on entities plus a scheduled-updates flag on application environments.
 * The constructor registers the new table with its mapping builder. Each mapping override calls
 * its base first, so every column mapped by earlier versions stays mapped. BuildCreateQuery
 * supplies this version's table script, and later schema classes derive from this one and extend
 * the same methods.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.MultiEntities.DataAccess.Schema;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using OBVATO.Utilities.Resources;
using System;

namespace OBVATO.Core.DataAccess
{
    public class DAMultiEntitiesSchema_1_10 : DAMultiEntitiesSchema_1_9
    {
        private Logger m_logger;

        /// <summary>
        /// Defaults the version to 1.10; subclasses pass their own version through the two-argument
        /// constructor instead.
        /// </summary>
        public DAMultiEntitiesSchema_1_10(DbStorage storage) : this(new Version("1.10"), storage)
        {
        }

        public DAMultiEntitiesSchema_1_10(Version version,
                                          DbStorage storage) : base(version, storage)
        {
            // The builder is a virtual method, so the delegate dispatches to the most-derived
            // override; a subclass that overrides BuildScheduledUpdate changes this table's
            // mapping without registering it again.
            RegisterTable(MultiEntitiesEnum.ScheduledUpdate, "multi_entities.scheduled_update", BuildScheduledUpdate);
        }

        #region Query Builders (CREATE, ...)

        protected override QueryBuilder BuildCreateQuery()
        {
            QueryBuilder query = Storage.CreateQueryBuilder();

            // The base builder is not called, so the create text comes only from this version's
            // resource.
            query += MultiEntitiesSchemaRes_1_10.tables;

            return query;
        }

        #endregion

        #region Database Mappings

        protected override void BuildEntityMapping(StorageAttributesMapper mapper)
        {
            // Base mappings go in first, so the entity table keeps the columns of earlier versions
            // before these two are added.
            base.BuildEntityMapping(mapper);

            mapper.AddMapping(EntityAttributes.StartHourUpdateWindow, "start_hour_update_window");
            mapper.AddMapping(EntityAttributes.UpdateWindowLength, "update_window_length");
        }

        protected override void BuildAppEnvMapping(StorageAttributesMapper mapper)
        {
            base.BuildAppEnvMapping(mapper);

            mapper.AddMapping(AppEnvironmentAttributes.SupportScheduledUpdates, "support_scheduled_updates");
        }

        protected virtual void BuildScheduledUpdate(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");
            // Adds the shared tracking columns through the same helper that the later edition,
            // infra and API-key builders use.
            AddTrackingMappings(mapper);
            mapper.AddMapping(ScheduledUpdateAttributes.EntityKey, "entity_key");
            mapper.AddMapping(ScheduledUpdateAttributes.DestAppEnvKey, "dest_app_env_key");
            mapper.AddMapping(ScheduledUpdateAttributes.UpdateBatchKey, "update_batch_key");
            mapper.AddMapping(ScheduledUpdateAttributes.StartHourUpdateWindow, "start_hour_update_window");
            mapper.AddMapping(ScheduledUpdateAttributes.UpdateWindowLength, "update_window_length");
            mapper.AddMapping(ScheduledUpdateAttributes.EntitySize, "entity_size");
            mapper.AddMapping(ScheduledUpdateAttributes.UpdateState, "state");
            mapper.AddMapping(ScheduledUpdateAttributes.DependsOnUpdateBatchKey, "depends_on_update_batch_key");
        }

        #endregion

        private Logger Log
        {
            get
            {
                // The logger is created on first access and cached in this class's own field,
                // which is separate from the same-named field in each subclass.
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAMultiEntitiesSchema_1_10");
                return m_logger;
            }
        }
    }
}
