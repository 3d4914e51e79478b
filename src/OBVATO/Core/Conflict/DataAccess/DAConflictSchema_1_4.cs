/*
 * Schema version 1.4 adds a mapped_actor table on top of 1.3, registered in the constructor with
 * its own mapping builder. Its creation query holds only the 1.4 table script.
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
    internal class DAConflictSchema_1_4 : DAConflictSchema_1_3
    {
        public DAConflictSchema_1_4(DbStorage storage) : this(new Version(1, 4), storage) { }
        public DAConflictSchema_1_4(Version version, DbStorage storage) : base(version, storage)
        {
            // The base constructors run first, so this table is registered after every table the
            // earlier versions register.
            this.RegisterTable(ConflictEntities.MappedActor, "conflict.mapped_actor", BuildMappedActorMapping);
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            return base.Storage.CreateQueryBuilder() +
                   ConflictSchemaRes_1_4.tables;
        }

        /// <summary>
        /// Unlike every other builder here, this one adds no tracking columns. It maps only id and
        /// the two actor ids the row pairs together.
        /// </summary>
        protected virtual void BuildMappedActorMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");
            mapper.AddMapping(ConflictMappedActorAttributes.ActorId, "actor_id");
            mapper.AddMapping(ConflictMappedActorAttributes.OtherActorId, "other_actor_id");
        }
    }
}
