/*
 * Schema version 1.3 builds on the 1.2 definition. Its creation query holds only the 1.3 table
 * script. The actor mapping gains an address column and the matter mapping a deleted column, each
 * added after whatever the base builders map.
 */
using OBVATO.Core.Conflict.DataAccess.Schemas;
using OBVATO.Core.Conflict.DataObjects;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using System;

namespace OBVATO.Core.Conflict.DataAccess
{
    internal class DAConflictSchema_1_3 : DAConflictSchema_1_2
    {
        public DAConflictSchema_1_3(DbStorage storage) : this(new Version(1, 3), storage) { }
        public DAConflictSchema_1_3(Version version, DbStorage storage) : base(version, storage) { }

        /// <summary>
        /// Returns only the 1.3 resource script; the base version's scripts are not included here.
        /// </summary>
        protected override QueryBuilder BuildCreateQuery()
        {
            return base.Storage.CreateQueryBuilder() +
                   ConflictSchemaRes_1_3.tables;
        }
        protected override void BuildActorMapping(StorageAttributesMapper mapper)
        {
            // The base mapping runs first, so actor_address is added after every column mapped by
            // earlier versions.
            base.BuildActorMapping(mapper);
            mapper.AddMapping(ConflictActorAttributes.Address, "actor_address");
        }

        protected override void BuildMatterMapping(StorageAttributesMapper mapper)
        {
            base.BuildMatterMapping(mapper);
            mapper.AddMapping(ConflictMatterAttributes.Deleted, "matter_deleted");
        }
    }
}
