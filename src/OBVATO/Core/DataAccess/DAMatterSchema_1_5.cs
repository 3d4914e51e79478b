/*
 * Matter schema version 1.5 registers a fourth table, authorized_matter_actor, which links matters
 * to actors. It also adds is_restricted to the matter mapping, and its create query holds the 1.5
 * tables script.
 */
using OBVATO.Core.DataAccess.Schema;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Serializers;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Helpers;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
    public class DAMatterSchema_1_5 : DAMatterSchema_1_4
    {
        /// <summary>
        /// Fixes the version at 1.5.
        /// </summary>
        public DAMatterSchema_1_5(DbStorage storage) : this(storage, new Version(1, 5))
        {

        }

        public DAMatterSchema_1_5(DbStorage storage, Version version) : base(storage, version)
        {
            // Runs after the base constructor has registered the three 1.0 tables, so from 1.5 on
            // this schema has four. The builder is virtual, so later versions can extend it as
            // they do the others.
            RegisterTable(MatterEntity.AuthorizedMatterActor, "business.authorized_matter_actor", BuildAuthorizedMatterActorMapping);
        }

        protected override QueryBuilder BuildCreateQuery() => Storage.CreateQueryBuilder() + Schema.Matter.MatterSchemaRes_1_5.tables;

        /// <summary>
        /// Like the intervenor tables, takes id and tracking columns but no lifetime columns, then
        /// maps the AuthorizedMatterUserAttributes keys.
        /// </summary>
        protected virtual void BuildAuthorizedMatterActorMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");
            AddTrackingMappings(mapper);

            mapper.AddMapping(AuthorizedMatterUserAttributes.MatterId, "matter_id");
            mapper.AddMapping(AuthorizedMatterUserAttributes.ActorId, "actor_id");
        }

        protected override void BuildMatterMapping(StorageAttributesMapper mapper)
        {
            // Runs the 1.0 to 1.4 matter mapping first, then appends is_restricted.
            base.BuildMatterMapping(mapper);

            mapper.AddMapping(MatterAttributes.IsRestricted, "is_restricted");
        }

        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAMatterSchema_1_5");
                }

                return m_logger;
            }
        }
        private Logger m_logger;


    }
}
