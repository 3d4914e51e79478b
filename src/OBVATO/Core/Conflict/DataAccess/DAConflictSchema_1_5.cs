/*
 * Schema version 1.5 keeps the 1.4 tables and adds an is_external_source column to the entity
 * mapping. Its creation query holds only the 1.5 table script.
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
    internal class DAConflictSchema_1_5 : DAConflictSchema_1_4
    {
        public DAConflictSchema_1_5(DbStorage storage) : this(new Version(1, 5), storage) { }
        public DAConflictSchema_1_5(Version version, DbStorage storage) : base(version, storage) { }

        protected override QueryBuilder BuildCreateQuery()
        {
            return base.Storage.CreateQueryBuilder() +
                   ConflictSchemaRes_1_5.tables;
        }

        /// <summary>
        /// Calls the base entity mapping first, so the new column follows name, registration_key
        /// and is_active.
        /// </summary>
        protected override void BuildEntityMapping(StorageAttributesMapper mapper)
        {
            base.BuildEntityMapping(mapper);
            mapper.AddMapping(ConflictEntityAttributes.IsExternalSource, "is_external_source");
        }
    }
}
