/*
 * Defines version 1.0 of the filters schema: the script that creates it and how the assignee-actor
 * table's columns map to entity attributes. The storage-only constructor fixes the version at 1.0
 * and hands off to the versioned constructor, which registers the table with its mapping builder,
 * so a subclass that calls the versioned constructor with its own version gets the same
 * registration.
 */
using System;
using OBVATO.Core.DataAccess.Schema.Filters;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// DAFiltersSchema_1_0
    /// </summary>
    internal class DAFiltersSchema_1_0 : DASchema
    {
        /// <summary>
        /// DAFiltersSchema_1_0
        /// </summary>
        /// <param name="storage">The storage</param>
        public DAFiltersSchema_1_0(DbStorage storage) : this(new Version(1, 0), storage)
        {
        }

        /// <summary>
        /// DAFiltersSchema_1_0
        /// </summary>
        /// <param name="version">The version</param>
        /// <param name="storage">The storage</param>
        public DAFiltersSchema_1_0(Version version, DbStorage storage) : base(typeof(FiltersEntity), c_name, version, storage)
        {
            // BuildAssigneActorMapping is virtual, and a delegate made from a virtual method binds
            // to the most derived override, so a subclass can change this table's mapping by
            // overriding it without registering the table again.
            RegisterTable(FiltersEntity.AssigneeActor, "filters.assignee_actor", BuildAssigneActorMapping);
        }

        #region Protected methods

        /// <summary>
        /// BuildCreateQuery
        /// </summary>
        /// <returns>QueryBuilder</returns>
        protected override QueryBuilder BuildCreateQuery()
        {
            return this.Storage.CreateQueryBuilder()
                + FiltersSchemaRes_1_0.schema
                + FiltersSchemaRes_1_0.tables
                + FiltersSchemaRes_1_0.storedprocs;
        }

        /// <summary>
        /// Defines the data access attributes used for each table.
        /// </summary>
        /// <param name="mapper">The mapper</param>
        protected virtual void BuildAssigneActorMapping(StorageAttributesMapper mapper)
        {
            // Id maps to actor_id rather than to an id column, so a row's Id here is the actor's
            // id.
            mapper.AddMapping(StandardAttributes.Id, "actor_id");
            mapper.AddMapping(FilterAssigneeActorAttributes.NumberOfOccurences, "nb_occurences");
        }
        #endregion

        private Logger Log => m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAFiltersSchema_1_0"));
        private Logger m_logger;
        internal static string c_name = "filters";
    }
}
