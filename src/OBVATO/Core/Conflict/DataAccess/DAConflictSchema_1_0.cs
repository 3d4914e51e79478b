/*
 * Defines version 1.0 of the "conflict" database schema. The constructor registers six tables, and
 * each is paired with a builder that maps entity attributes to column names. BuildCreateQuery
 * supplies the creation script, joined from resource text. Every builder is virtual, and each maps
 * id first, then the shared tracking columns, then its own columns. A derived schema can override
 * a builder and call the base one, so it adds columns to a mapping instead of rebuilding it.
 */
using System;
using OBVATO.Classes.Workflow.DataObjects;
using OBVATO.Core.Conflict.DataObjects;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using OBVATO.Core.Conflict.DataAccess.Schemas;

namespace OBVATO.Core.Conflict.DataAccess
{
    internal class DAConflictSchema_1_0 : DASchema
    {
        /// <summary>
        /// Passed to the base class as the schema name; it matches the "conflict." prefix on every
        /// table name registered below.
        /// </summary>
        internal static String c_name = "conflict";
        
        /// <summary>
        /// This overload fixes the version at 1.0. The other overload lets a derived schema pass
        /// its own version and still run these registrations.
        /// </summary>
        public DAConflictSchema_1_0(DbStorage storage) : this(new Version(1, 0), storage) { }
        public DAConflictSchema_1_0(Version version, DbStorage storage) : 
                                    base(typeof(ConflictEntities), c_name, version, storage)
        {
            // Each builder is passed as a delegate from a virtual method. Through virtual dispatch
            // it binds to the most derived override, so a subclass's extended mapping is used for
            // these tables.
            this.RegisterTable(ConflictEntities.Actor, "conflict.actor", BuildActorMapping);
            this.RegisterTable(ConflictEntities.Client, "conflict.client", BuildClientMapping);
            this.RegisterTable(ConflictEntities.Entity, "conflict.entity", BuildEntityMapping);
            this.RegisterTable(ConflictEntities.Matter, "conflict.matter", BuildMatterMapping);
            this.RegisterTable(ConflictEntities.MatterActor, "conflict.matter_actor", BuildMatterActorMapping);
            this.RegisterTable(ConflictEntities.Relation, "conflict.relation", BuildRelationMapping);
        }
        
        /// <summary>
        /// Appends three resource scripts to a fresh builder from the storage, in a fixed order:
        /// schema, then stored procedures, then tables.
        /// </summary>
        protected override QueryBuilder BuildCreateQuery()
        {
            return base.Storage.CreateQueryBuilder() +
                   ConflictSchemaRes_1_0.schema +
                   ConflictSchemaRes_1_0.storeprocedure +
                   ConflictSchemaRes_1_0.tables;
        }
        
        /// <summary>
        /// The order is id, tracking columns from the base schema, then actor columns. An override
        /// that calls this first has its extra columns appended after these.
        /// </summary>
        protected virtual void BuildActorMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");
            base.AddTrackingMappings(mapper);
            mapper.AddMapping(ConflictActorAttributes.ExternalId, "external_id");
            mapper.AddMapping(ConflictActorAttributes.EntityId, "entity_id");
            mapper.AddMapping(ConflictActorAttributes.Name, "name");
            mapper.AddMapping(ConflictActorAttributes.Type, "type");
            mapper.AddMapping(ConflictActorAttributes.OtherNames, "other_names");
            mapper.AddMapping(ConflictActorAttributes.SearchString, "search_string");
        }
        
        /// <summary>
        /// Client rows point to an actor through actor_id and to an entity through entity_id,
        /// alongside their own client number.
        /// </summary>
        protected virtual void BuildClientMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");
            base.AddTrackingMappings(mapper);
            mapper.AddMapping(ConflictClientAttributes.ExternalId, "external_id");
            mapper.AddMapping(ConflictClientAttributes.EntityId, "entity_id");
            mapper.AddMapping(ConflictClientAttributes.ClientNumber, "client_number");
            mapper.AddMapping(ConflictClientAttributes.ActorId, "actor_id");
            mapper.AddMapping(ConflictClientAttributes.ErcId, "erc_id");
        }
        
        /// <summary>
        /// Entity has no entity_id of its own. Actor, Client, Matter and Relation each map an
        /// entity_id column.
        /// </summary>
        protected virtual void BuildEntityMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");
            base.AddTrackingMappings(mapper);
            mapper.AddMapping(ConflictEntityAttributes.Name, "name");
            mapper.AddMapping(ConflictEntityAttributes.RegistrationKey, "registration_key");
            mapper.AddMapping(ConflictEntityAttributes.IsActive, "is_active");
        }
        
        /// <summary>
        /// Matters carry both opened_on and closed_on columns along with number, description and
        /// search string.
        /// </summary>
        protected virtual void BuildMatterMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");
            base.AddTrackingMappings(mapper);
            mapper.AddMapping(ConflictMatterAttributes.ExternalId, "external_id");
            mapper.AddMapping(ConflictMatterAttributes.EntityId, "entity_id");
            mapper.AddMapping(ConflictMatterAttributes.MatterNumber, "matter_number");
            mapper.AddMapping(ConflictMatterAttributes.ErdId, "erd_id");
            mapper.AddMapping(ConflictMatterAttributes.Description, "description");
            mapper.AddMapping(ConflictMatterAttributes.OpenedOn, "opened_on");
            mapper.AddMapping(ConflictMatterAttributes.ClosedOn, "closed_on");
            mapper.AddMapping(ConflictMatterAttributes.SearchString, "search_string");
        }
        
        /// <summary>
        /// Each row links one matter_id to one actor_id under one relation_id, with an
        /// opposite_party column alongside.
        /// </summary>
        protected virtual void BuildMatterActorMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");
            base.AddTrackingMappings(mapper);
            mapper.AddMapping(ConflictMatterActorAttributes.MatterId, "matter_id");
            mapper.AddMapping(ConflictMatterActorAttributes.ActorId, "actor_id");
            mapper.AddMapping(ConflictMatterActorAttributes.RelationId, "relation_id");
            mapper.AddMapping(ConflictMatterActorAttributes.OppositeParty, "opposite_party");
        }

        /// <summary>
        /// Relation rows carry a type and a description for the relation_id used in the
        /// matter-actor table.
        /// </summary>
        protected virtual void BuildRelationMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");
            base.AddTrackingMappings(mapper);
            mapper.AddMapping(ConflictRelationAttributes.ExternalId, "external_id");
            mapper.AddMapping(ConflictRelationAttributes.EntityId, "entity_id");
            mapper.AddMapping(ConflictRelationAttributes.Type, "type");
            mapper.AddMapping(ConflictRelationAttributes.Description, "description");
        }

        #region Internals
        private Logger m_logger = null;
        /// <summary>
        /// Creates the named logger on the first read and returns the cached instance on later
        /// reads.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DABusinessSchema_1_0");
                }
                return m_logger;
            }
        }
        #endregion
    }

}
