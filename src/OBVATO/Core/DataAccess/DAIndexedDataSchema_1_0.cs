/*
 * Version 1.0 of the indexed data schema. Its constructor registers the Actor entity against
 * indexed_data.actor with BuildActorMapping, and BuildCreateQuery appends the schema, stored
 * procedure and table resource texts, in that order. It does not override the index query
 * builders, so the inherited ones return null, and RemoveTableIndexes and CreateTableIndexes then
 * run no command.
 */
using System;
using System.Data.Common;
using Npgsql;

using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess.Schema.IndexedData;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Schéma de données indexées
    /// </summary>
    internal class DAIndexedDataSchema_1_0 : DAIndexedDataSchema
    {
        /// <summary>
        /// Schema name passed to the base class. The registered table names repeat it as their
        /// prefix.
        /// </summary>
        internal static string c_name = "indexed_data";

        /// <summary>
        /// Constructeur, stockage en argument
        /// </summary>
        /// <param name="storage">object de stockage</param>
        public DAIndexedDataSchema_1_0(DbStorage storage) : this(new Version("1.0"), storage) { }
        /// <summary>
        /// Versions 1.1 and 1.2 chain to this constructor through their own version constructors,
        /// so Actor stays registered in them too.
        /// </summary>
        public DAIndexedDataSchema_1_0(Version version, DbStorage storage)
            : base(typeof(IndexedDataEntity), c_name, version, storage)
        {
            RegisterTable(IndexedDataEntity.Actor, "indexed_data.actor", BuildActorMapping);
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            return Storage.CreateQueryBuilder() +
                                IndexedDataSchemaRes_1_0.schema +
                                IndexedDataSchemaRes_1_0.storedprocs +
                                IndexedDataSchemaRes_1_0.tables;
        }

        /// <summary>
        /// Assigne les mappings table <--> classe
        /// </summary>
        /// <param name="mapper">Le mapper de stockage</param>
        protected virtual void BuildActorMapping(StorageAttributesMapper mapper)
        {
            // Standard Attributes
            mapper.AddMapping(StandardAttributes.Id, "id");

            // Standard indexed Attributes
            mapper.AddMapping(StandardIndexedAttributes.SearchParts, "search_parts");
            // Every indexed table maps search_parts and search_string alongside id.
            mapper.AddMapping(StandardIndexedAttributes.SearchString, "search_string");

            // IndexedActorAttributes
            mapper.AddMapping(IndexedActorAttributes.Type, "type");
            mapper.AddMapping(IndexedActorAttributes.Name, "name");
            mapper.AddMapping(IndexedActorAttributes.Address, "address");
            mapper.AddMapping(IndexedActorAttributes.AddressType, "address_type");
            mapper.AddMapping(IndexedActorAttributes.Gender, "gender");
            mapper.AddMapping(IndexedActorAttributes.City, "city");
            // Start and End map to start_date and end_date rather than to columns named after the
            // attributes.
            mapper.AddMapping(IndexedActorAttributes.Start, "start_date");
            mapper.AddMapping(IndexedActorAttributes.End, "end_date");
            mapper.AddMapping(IndexedActorAttributes.ClassificationDefIds, "class_def_ids");
            mapper.AddMapping(IndexedActorAttributes.ClassificationItemIds, "class_item_ids");
            mapper.AddMapping(IndexedActorAttributes.SystemRolesIds, "system_role_ids");
        }
    }
}
