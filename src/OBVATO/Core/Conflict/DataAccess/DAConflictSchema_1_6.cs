/*
 * Schema version 1.6 registers a matter_type table and adds a matter_type_id column to matters and
 * a start_date column to actors. Its creation query holds only the 1.6 table script. Each override
 * calls its base builder first, so these columns come after those from earlier versions, including
 * the 1.3 actor address and matter deleted columns.
 */
using OBVATO.Core.Conflict.DataAccess.Schemas;
using OBVATO.Core.Conflict.DataObjects;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Sequences;
using OBVATO.Core.Storage;
using System;

namespace OBVATO.Core.Conflict.DataAccess
{
    internal class DAConflictSchema_1_6 : DAConflictSchema_1_5
    {
        public DAConflictSchema_1_6(DbStorage storage) : this(new Version(1, 6), storage) { }
        public DAConflictSchema_1_6(Version version, DbStorage storage) : base(version, storage)
        {
            // Registered after the base constructors have registered all earlier tables, including
            // mapped_actor from 1.4.
            this.RegisterTable(ConflictEntities.MatterType, "conflict.matter_type", BuildMatterTypeMapping);
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            return base.Storage.CreateQueryBuilder() +
                   ConflictSchemaRes_1_6.tables;
        }

        /// <summary>
        /// Matter rows gain matter_type_id, which refers to the matter_type table registered in
        /// this version's constructor.
        /// </summary>
        protected override void BuildMatterMapping(StorageAttributesMapper mapper)
        {
            base.BuildMatterMapping(mapper);
            mapper.AddMapping(ConflictMatterAttributes.MatterTypeId, "matter_type_id");
        }

        /// <summary>
        /// Calls the base chain first, so start_date follows actor_address, which 1.3 added.
        /// </summary>
        protected override void BuildActorMapping(StorageAttributesMapper mapper)
        {
            base.BuildActorMapping(mapper);
            mapper.AddMapping(ConflictActorAttributes.StartDate, "start_date");
        }

        /// <summary>
        /// Follows the usual pattern of id, tracking columns, external and entity ids, plus a
        /// single value column for the type.
        /// </summary>
        protected virtual void BuildMatterTypeMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");
            base.AddTrackingMappings(mapper);
            mapper.AddMapping(ConflictMatterTypeAttributes.ExternalId, "external_id");
            mapper.AddMapping(ConflictMatterTypeAttributes.EntityId, "entity_id");
            mapper.AddMapping(ConflictMatterTypeAttributes.Value, "value");
        }
    }
}
