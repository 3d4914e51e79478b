/*
 * Brings the conflict database to version 1.2 and adds the new columns to the storage mapper.
 * BuildCreateQuery supplies the upgrade script. Each mapping override first keeps the mappings of
 * its base version and then adds the attributes held in the script's new columns, so the column
 * names must match in both places.
 */
using System;
using OBVATO.Core.Conflict.DataObjects;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.Conflict.DataAccess
{
    /// <summary>
    /// Version 1.2 of the conflict database: the extra data (JSON) of actors, clients, matters and
    /// matter actors, the respondent of a client, the client actor of a matter, the actor a matter
    /// actor comes through and its position, and the system id of a role.
    /// </summary>
    internal class DAConflictSchema_1_2 : DAConflictSchema_1_0
    {
        /// <summary>
        /// Every column is added with IF NOT EXISTS, so running the script on a database that
        /// already has these columns leaves it unchanged. The script only alters tables, so the
        /// conflict tables must already exist.
        /// </summary>
        private const string c_script = @"
ALTER TABLE conflict.actor ADD COLUMN IF NOT EXISTS meta_data text;
ALTER TABLE conflict.client ADD COLUMN IF NOT EXISTS respondant_id integer;
ALTER TABLE conflict.client ADD COLUMN IF NOT EXISTS meta_data text;
ALTER TABLE conflict.matter ADD COLUMN IF NOT EXISTS client_actor_id integer;
ALTER TABLE conflict.matter ADD COLUMN IF NOT EXISTS meta_data text;
ALTER TABLE conflict.matter_actor ADD COLUMN IF NOT EXISTS from_actor_id integer;
ALTER TABLE conflict.matter_actor ADD COLUMN IF NOT EXISTS position_id integer;
ALTER TABLE conflict.matter_actor ADD COLUMN IF NOT EXISTS meta_data text;
ALTER TABLE conflict.relation ADD COLUMN IF NOT EXISTS system_id integer;";

        /// <summary>
        /// The storage-only constructor fixes version 1.2; the other one lets a later schema class
        /// pass its own version while keeping these steps.
        /// </summary>
        public DAConflictSchema_1_2(DbStorage storage) : this(new Version(1, 2), storage) { }
        public DAConflictSchema_1_2(Version version, DbStorage storage) : base(version, storage) { }

        protected override QueryBuilder BuildCreateQuery()
        {
            // Returns only this step's script; it does not include the base class's create query.
            return Storage.CreateQueryBuilder() + c_script;
        }

        protected override void BuildActorMapping(StorageAttributesMapper mapper)
        {
            base.BuildActorMapping(mapper);
            // Calling base first keeps the 1.0 actor columns; meta_data is the column that the
            // script adds to conflict.actor.
            mapper.AddMapping(ConflictActorAttributes.MetaData, "meta_data");
        }

        protected override void BuildClientMapping(StorageAttributesMapper mapper)
        {
            base.BuildClientMapping(mapper);
            mapper.AddMapping(ConflictClientAttributes.RespondantId, "respondant_id");
            mapper.AddMapping(ConflictClientAttributes.MetaData, "meta_data");
        }

        protected override void BuildMatterMapping(StorageAttributesMapper mapper)
        {
            base.BuildMatterMapping(mapper);
            mapper.AddMapping(ConflictMatterAttributes.ClientActorId, "client_actor_id");
            mapper.AddMapping(ConflictMatterAttributes.MetaData, "meta_data");
        }

        protected override void BuildMatterActorMapping(StorageAttributesMapper mapper)
        {
            base.BuildMatterActorMapping(mapper);
            mapper.AddMapping(ConflictMatterActorAttributes.FromActorId, "from_actor_id");
            mapper.AddMapping(ConflictMatterActorAttributes.PositionId, "position_id");
            mapper.AddMapping(ConflictMatterActorAttributes.MetaData, "meta_data");
        }

        protected override void BuildRelationMapping(StorageAttributesMapper mapper)
        {
            base.BuildRelationMapping(mapper);
            mapper.AddMapping(ConflictRelationAttributes.SystemId, "system_id");
        }
    }
}
