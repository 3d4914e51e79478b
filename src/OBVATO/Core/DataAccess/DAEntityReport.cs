/*
 * Builds the SQL for an entity report, which is a flat list of one entity subtree. Each row
 * carries the entity's own columns, its resolved application version, a localized environment
 * name, its owner's login, the version of a pending scheduled update and a slash-separated path of
 * its ancestors. BuildVirtualTableQuery supplies the shared FROM body with every join, plus a
 * WHERE that keeps only EntityParentId and its non-deleted descendants. The load, count, attribute
 * and sync-filter queries each wrap that body and add caller criteria with AND. EntityParentId and
 * Language are read while the SQL text is built, so set them before calling any Build method.
 */
using System.Collections.Generic;
using System.Data;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Main entity reporting.
    /// </summary>
    internal class DAEntityReport : DataAccessCollector
    {
        #region Constants
        /// <summary>
        /// Prefix passed both to the base constructor and to ConstructMappings, so both resolve
        /// columns against the same mapping set.
        /// </summary>
        public const string c_Prefix = "entr";
        /// <summary>
        /// Alias of the localized-string join that gives the environment name. The join in
        /// BuildVirtualTableQuery writes "aesa" literally, so this value and that literal must
        /// change together or column references stop resolving.
        /// </summary>
        public const string c_AppEnvStringAlias = "aesa";
        /// <summary>
        /// Alias of the second app-environment join, the one reached through a scheduled update. It
        /// is written literally as "aeua" in BuildVirtualTableQuery and must stay equal to it.
        /// </summary>
        public const string c_AppEnvUpdateAlias = "aeua";
        #endregion

        #region Constructor
        /// <summary>
        /// The base class and ConstructMappings both receive the same prefix and
        /// EntityReportAttributes type, so report aliases such as
        /// Column(EntityReportAttributes.Name) resolve under this prefix.
        /// </summary>
        public DAEntityReport(DbStorage storage) : base(storage, c_Prefix, typeof(EntityReportAttributes))
        {
            ConstructMappings(c_Prefix, typeof(EntityReportAttributes));
        }
        #endregion

        #region Public properties
        /// <summary>
        /// Root of the reported subtree. It seeds the recursive CTE in AppendRecursiveChildren and
        /// picks the top of each row's path in BuildRecursiveEntityPath. Left at its default, the
        /// recursion starts from id 0.
        /// </summary>
        public int EntityParentId { get; set; } // Only childs from this entity parent Id get loaded
        /// <summary>
        /// When null, the environment-name lookup in BuildVirtualTableQuery falls back to "fr".
        /// </summary>
        public string Language { get; set; } // Defines the language to use when loading the app_env name in particular
        #endregion

        #region DataAccess overrides
        /// <summary>
        /// Selects every report column in a fixed order, each aliased to its EntityReportAttributes
        /// column, over the virtual table. The result is sorted by entity key unless a sort is
        /// given, then paged by offset and limit.
        /// </summary>
        public override QueryBuilder BuildLoadQuery(ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            var query = Storage.CreateQueryBuilder();
            query += "SELECT ";

            query += Column(MultiEntitiesEnum.Entity, StandardAttributes.Id, true) + " AS " + Column(StandardAttributes.Id) + ", ";
            query += Column(MultiEntitiesEnum.Entity, EntityAttributes.ParentId, true) + " AS " + Column(EntityReportAttributes.ParentId) + ", ";
            query += Column(MultiEntitiesEnum.Entity, EntityAttributes.IsManagingEntity, true) + " AS " + Column(EntityReportAttributes.IsManagingEntity) + ", ";
            query += Column(MultiEntitiesEnum.Entity, EntityAttributes.Key, true) + " AS " + Column(EntityReportAttributes.Key) + ", ";
            query += Column(MultiEntitiesEnum.Entity, EntityAttributes.Name, true) + " AS " + Column(EntityReportAttributes.Name) + ", ";
            query += Column(MultiEntitiesEnum.Entity, EntityAttributes.InternalName, true) + " AS " + Column(EntityReportAttributes.InternalName) + ", ";
            query += Column(MultiEntitiesEnum.Entity, EntityAttributes.EntityType, true) + " AS " + Column(EntityReportAttributes.EntityType) + ", ";
            query += Column(MultiEntitiesEnum.Entity, EntityAttributes.State, true) + " AS " + Column(EntityReportAttributes.EntityState) + ", ";
            query += Column(MultiEntitiesEnum.Entity, LifetimeAttributes.Start, true) + " AS " + Column(EntityReportAttributes.Start) + ", ";
            query += Column(MultiEntitiesEnum.Entity, LifetimeAttributes.End, true) + " AS " + Column(EntityReportAttributes.End) + ", ";
            // The ancestor path is a correlated subquery evaluated once per entity row. The
            // literal ", " has to be added afterwards because the helper writes no separator.
            BuildRecursiveEntityPath(query, EntityReportAttributes.ParentName);
            query += ", ";
            // The version is the COALESCE of the joined environment's version and the entity's
            // fixed version, aliased as Version.
            AppendVersion(query, EntityReportAttributes.Version);
            query += ", ";
            // This is null when no non-deleted string matches the language and the environment's
            // name id.
            query += Column(c_AppEnvStringAlias, ListEntity.UserString, UserStringAttributes.Value) + " AS " + Column(EntityReportAttributes.AppEnvName) + ", ";
            query += Column(CoreLoginEntity.UserAuth, UserLoginAttributes.Login, true) + " AS " + Column(EntityReportAttributes.OwnerUserName) + ", ";
            // This comes from the environment targeted by a scheduled update still matching the
            // join filter, and is null when there is none.
            query += Column(c_AppEnvUpdateAlias, MultiEntitiesEnum.AppEnvironment, AppEnvironmentAttributes.AppVersion) + " AS " + Column(EntityReportAttributes.UpdateVersion);
            query += "FROM ";
            query += BuildVirtualTableQuery();

            // Criteria
            if (criteria != null && !criteria.IsEmpty)
            {
                // AND is correct here because the virtual table text always ends inside its WHERE
                // clause, with the subtree restriction.
                query += " AND ";
                query += criteria.ToString(this);
            }

            // Default sorting
            if (sortDescriptor.Count == 0)
            {
                // Without a sort descriptor, rows come back ordered by entity key ascending. The
                // same default is used in BuildAttributeQuery.
                query += "ORDER BY " + Column(MultiEntitiesEnum.Entity, EntityAttributes.Key, true) + " ASC ";
            }
            else
            {
                AppendSortExpression(query, null, sortDescriptor);
            }

            AppendOffsetLimit(query, offset, limit);

            return query;
        }

        /// <summary>
        /// Counts rows over the same joined, subtree-restricted body and criteria as the load
        /// query, with no sorting or paging, so the total matches what BuildLoadQuery would page
        /// through.
        /// </summary>
        public override QueryBuilder BuildCountQuery(ICriteria criteria)
        {
            var query = Storage.CreateQueryBuilder();
            query += "SELECT COUNT(*) FROM ";
            query += BuildVirtualTableQuery();

            // Criteria
            if (criteria != null && !criteria.IsEmpty)
            {
                query += " AND ";
                query += criteria.ToString(this);
            }

            return query;
        }

        // Fields to fetch in query
        public override QueryBuilder BuildAttributeQuery(
            IEnumerable<System.Enum> attributes,
            ICriteria criteria,
            SortDescriptor sortDescriptor,
            int offset = 0,
            int limit = 0)
        {
            // A projection limited to the requested attributes, in the order given. Each
            // recognized attribute emits the same expression and alias as in BuildLoadQuery. The
            // FROM body, criteria, default sort and paging are identical too.
            var query = Storage.CreateQueryBuilder();
            query += "SELECT ";

            // The first flag puts a comma before every column except the first one.
            bool first = true;
            foreach (var attribute in attributes)
            {
                if (!first)
                {
                    query += ", ";
                }
                else
                {
                    first = false;
                }

                if (attribute.Equals(StandardAttributes.Id))
                {
                    query += Column(MultiEntitiesEnum.Entity, StandardAttributes.Id, true) + " AS " + Column(StandardAttributes.Id);
                }
                else if (attribute.Equals(EntityReportAttributes.Key))
                {
                    query += Column(MultiEntitiesEnum.Entity, EntityAttributes.Key, true) + " AS " + Column(EntityReportAttributes.Key);
                }
                else if (attribute.Equals(EntityReportAttributes.Name))
                {
                    query += Column(MultiEntitiesEnum.Entity, EntityAttributes.Name, true) + " AS " + Column(EntityReportAttributes.Name);
                }
                else if (attribute.Equals(EntityReportAttributes.InternalName))
                {
                    query += Column(MultiEntitiesEnum.Entity, EntityAttributes.InternalName, true) + " AS " + Column(EntityReportAttributes.InternalName);
                }
                else if (attribute.Equals(EntityReportAttributes.Version))
                {
                    // Version and ParentName are written by helpers that emit their own alias,
                    // unlike the inline Column ... AS branches.
                    AppendVersion(query, EntityReportAttributes.Version);
                }
                else if (attribute.Equals(EntityReportAttributes.AppEnvName))
                {
                    query += Column(c_AppEnvStringAlias, ListEntity.UserString, UserStringAttributes.Value) + " AS " + Column(EntityReportAttributes.AppEnvName);
                }
                else if (attribute.Equals(EntityReportAttributes.OwnerUserName))
                {
                    query += Column(CoreLoginEntity.UserAuth, UserLoginAttributes.Login, true) + " AS " + Column(EntityReportAttributes.OwnerUserName);
                }
                else if (attribute.Equals(EntityReportAttributes.EntityType))
                {
                    query += Column(MultiEntitiesEnum.Entity, EntityAttributes.EntityType, true) + " AS " + Column(EntityReportAttributes.EntityType);
                }
                else if (attribute.Equals(EntityReportAttributes.UpdateVersion))
                {
                    query += Column(c_AppEnvUpdateAlias, MultiEntitiesEnum.AppEnvironment, AppEnvironmentAttributes.AppVersion) + " AS " + Column(EntityReportAttributes.UpdateVersion);
                }
                else if (attribute.Equals(EntityReportAttributes.EntityState))
                {
                    query += Column(MultiEntitiesEnum.Entity, EntityAttributes.State, true) + " AS " + Column(EntityReportAttributes.EntityState);
                }
                else if (attribute.Equals(EntityReportAttributes.ParentId))
                {
                    query += Column(MultiEntitiesEnum.Entity, EntityAttributes.ParentId, true) + " AS " + Column(EntityReportAttributes.ParentId);
                }
                else if (attribute.Equals(EntityReportAttributes.IsManagingEntity))
                {
                    query += Column(MultiEntitiesEnum.Entity, EntityAttributes.IsManagingEntity, true) + " AS " + Column(EntityReportAttributes.IsManagingEntity);
                }
                else if (attribute.Equals(EntityReportAttributes.ParentName))
                {
                    BuildRecursiveEntityPath(query, EntityReportAttributes.ParentName);
                }
                else if (attribute.Equals(EntityReportAttributes.Start))
                {
                    query += Column(MultiEntitiesEnum.Entity, LifetimeAttributes.Start, true) + " AS " + Column(EntityReportAttributes.Start);
                }
                else if (attribute.Equals(EntityReportAttributes.End))
                {
                    query += Column(MultiEntitiesEnum.Entity, LifetimeAttributes.End, true) + " AS " + Column(EntityReportAttributes.End);
                }
            }

            query += "FROM ";
            query += BuildVirtualTableQuery();

            // Criteria
            if (criteria != null && !criteria.IsEmpty)
            {
                query += " AND ";
                query += criteria.ToString(this);
            }

            // Default sorting
            if (sortDescriptor.Count == 0)
            {
                query += "ORDER BY " + Column(MultiEntitiesEnum.Entity, EntityAttributes.Key, true) + " ASC ";
            }
            else
            {
                AppendSortExpression(query, null, sortDescriptor);
            }

            AppendOffsetLimit(query, offset, limit);

            return query;
        }

        /// <summary>
        /// Selects the distinct values each synchronizable filter could show within the current
        /// subtree and criteria, one or two columns per filter.
        /// </summary>
        public override QueryBuilder BuildQueryForSyncFilters(ICriteria criteria, FilterCollection filters)
        {
            // This set is shared by every AddFilterColumn call in the loop.
            var columns = new HashSet<System.Enum>();
            var query = Storage.CreateQueryBuilder();
            query += "SELECT DISTINCT ";
            bool anyColumn = false;

            foreach (var filter in filters)
            {
                // Date ranges, filters without an attribute and editable multi filters add no
                // column; if every filter is skipped a NULL placeholder column is selected.
                if ((filter is DateRangeFilter || filter is MultiDateRangeFilter) || filter.Attribute == null ||
                    filter is MultiFilter multiFilterTest && multiFilterTest.IsEditable)
                {
                    // range don't need to be synchronized - Attribute == null and MultiFilter Table don't need to be synchronized
                    // editable dynamic multi filter don't need to be synchronized
                }
                else
                {
                    AddFilterColumn(query, filter, filter.Entity, filter.Attribute, columns, filter.AsAlias, filter.TableAlias);
                    anyColumn = true;

                    if (filter is MultiFilter multiFilter)
                    {
                        // A multi filter that offers an empty item and names AttributeOnEmpty gets
                        // a second column. Its alias is AsAliasOnEmpty, or the filter's own alias
                        // when that is null, and the call passes true as its last argument.
                        if (multiFilter.AllowEmptyItem && multiFilter.AttributeOnEmpty != null)
                        {
                            AddFilterColumn(query, filter, filter.Entity, multiFilter.AttributeOnEmpty, columns, multiFilter.AsAliasOnEmpty ?? filter.AsAlias, filter.TableAlias, true);
                        }
                    }
                }
            }

            // anyColumn is set only in the else branch, so an empty filter collection also ends up
            // here.
            if (!anyColumn)
            {
                query += "NULL ";
            }

            query += "FROM " + BuildVirtualTableQuery();

            // Criteria
            if (criteria != null && !criteria.IsEmpty)
            {
                query += " AND ";
                query += criteria.ToString(this);
            }

            return query;
        }

        /// <summary>
        /// Returns plain SQL text, not a builder: the main Entity table, five LEFT JOINs, then a
        /// WHERE holding the subtree condition. It is inserted after FROM by every query in this
        /// class.
        /// </summary>
        public override string BuildVirtualTableQuery()
        {
            var query = Storage.CreateQueryBuilder();

            query += TableName(MultiEntitiesEnum.Entity);
            // With no fixed version, the entity joins its own environment by AppEnvId. With a
            // fixed version, it joins every environment whose AppVersion equals that value.
            query += "LEFT JOIN " + TableName(MultiEntitiesEnum.AppEnvironment) +
                     " ON (CASE WHEN " + Column(MultiEntitiesEnum.Entity, EntityAttributes.FixedVersion, true) + " IS NULL" +
                     " THEN " + Column(MultiEntitiesEnum.AppEnvironment, StandardAttributes.Id, true) + " = " + Column(MultiEntitiesEnum.Entity, EntityAttributes.AppEnvId, true) +
                     " ELSE " + Column(MultiEntitiesEnum.AppEnvironment, AppEnvironmentAttributes.AppVersion, true) + " = " + Column(MultiEntitiesEnum.Entity, EntityAttributes.FixedVersion, true) +
                     " END)";
            // Owner login comes from UserAuth through OwnerId. Entities with no matching owner
            // keep the row, with a null login.
            query += "LEFT JOIN " + TableName(CoreLoginEntity.UserAuth) + " ON " + Column(CoreLoginEntity.UserAuth, StandardAttributes.Id, true) + " = " + Column(MultiEntitiesEnum.Entity, EntityAttributes.OwnerId, true);
            // Localized environment name: a user string with key "env_app_name", the requested
            // language (default "fr"), a parent id equal to the environment's NameId, and not
            // deleted.
            query += " LEFT JOIN   " + TableName(ListEntity.UserString) + " AS aesa" +
                     " ON " + Column(c_AppEnvStringAlias, ListEntity.UserString, UserStringAttributes.Key) + " = " + query.FormatParam("env_app_name") +
                     " AND " + Column(c_AppEnvStringAlias, ListEntity.UserString, UserStringAttributes.Language) + " = " + query.FormatParam(((Language ?? "fr"))) +
                     " AND " + Column(c_AppEnvStringAlias, ListEntity.UserString, UserStringAttributes.ParentId) + " = " + Column(MultiEntitiesEnum.AppEnvironment, AppEnvironmentAttributes.NameId, true) +
                     " AND " + Column(c_AppEnvStringAlias, ListEntity.UserString, TrackingAttributes.Deleted) + " = " + query.FormatParam(false) + "";

            // Joins scheduled updates for this entity's key that are not deleted and whose
            // UpdateState is below 3.
            query += "LEFT JOIN " + TableName(MultiEntitiesEnum.ScheduledUpdate) +
                " ON " + Column(MultiEntitiesEnum.ScheduledUpdate, ScheduledUpdateAttributes.EntityKey, true) + " = " + Column(MultiEntitiesEnum.Entity, EntityAttributes.Key, true) +
                " AND " + Column(MultiEntitiesEnum.ScheduledUpdate, ScheduledUpdateAttributes.UpdateState, true) + " < 3" +
                " AND " + Column(MultiEntitiesEnum.ScheduledUpdate, TrackingAttributes.Deleted, true) + " = " + query.FormatParam(false);

            // The destination environment of that scheduled update, matched by its AppEnvKey and
            // joined under the aeua alias. It feeds UpdateVersion.
            query += "LEFT JOIN " + TableName(MultiEntitiesEnum.AppEnvironment) + " AS aeua" +
                     " ON " + Column(c_AppEnvUpdateAlias, MultiEntitiesEnum.AppEnvironment, AppEnvironmentAttributes.AppEnvKey) + " = " + Column(MultiEntitiesEnum.ScheduledUpdate, ScheduledUpdateAttributes.DestAppEnvKey, true);

            // The WHERE holds only the subtree condition, which is why callers add their criteria
            // with a leading AND.
            query += "WHERE";
            AppendRecursiveChildren(query);

            // Remove last ';'
            return query.CommandText.TrimEnd(';');
        }

        /// <summary>
        /// Appends a parenthesized "entity id IN (recursive CTE)" condition. The CTE collects
        /// EntityParentId and every descendant reached through non-deleted entities. It is public
        /// so other code can reuse the same subtree filter.
        /// </summary>
        public void AppendRecursiveChildren(QueryBuilder query)
        {
            query += "(" + Column(MultiEntitiesEnum.Entity, StandardAttributes.Id, true) + " IN (";
            query += " WITH RECURSIVE entity_tree AS (";
            query += " SELECT " + Column(MultiEntitiesEnum.Entity, StandardAttributes.Id, true) + ", " + Column(MultiEntitiesEnum.Entity, EntityAttributes.ParentId, true);
            query += " FROM " + TableName(MultiEntitiesEnum.Entity);
            // Anchor row: the root entity itself. If that entity is deleted or missing, the set is
            // empty and the whole report returns no rows.
            query += " WHERE " + Column(MultiEntitiesEnum.Entity, StandardAttributes.Id, true) + " = " + query.FormatParam(EntityParentId);
            query += " AND NOT " + Column(MultiEntitiesEnum.Entity, TrackingAttributes.Deleted, true);
            // UNION, not UNION ALL, drops rows that were already produced. A loop in the parent
            // links therefore stops adding rows instead of repeating.
            query += " UNION ";
            query += " SELECT " + Column(MultiEntitiesEnum.Entity, StandardAttributes.Id, true) + ", " + Column(MultiEntitiesEnum.Entity, EntityAttributes.ParentId, true);
            query += " FROM " + TableName(MultiEntitiesEnum.Entity);
            // Recursive step: each entity whose ParentId is an id already in the tree and which is
            // not deleted. A deleted entity also hides its whole branch below it.
            query += " INNER JOIN entity_tree child_entities";
            query += " ON child_entities." + Column(MultiEntitiesEnum.Entity, StandardAttributes.Id) + " = " + Column(MultiEntitiesEnum.Entity, EntityAttributes.ParentId, true);
            query += " AND NOT " + Column(MultiEntitiesEnum.Entity, TrackingAttributes.Deleted, true) + " )";
            query += " SELECT " + Column(MultiEntitiesEnum.Entity, StandardAttributes.Id);
            query += " FROM entity_tree ))";
        }

        /// <summary>
        /// Emits COALESCE of the joined environment's AppVersion and the entity's FixedVersion, so
        /// the environment's version wins whenever the join found one. The alias is added only when
        /// asAlias is given.
        /// </summary>
        public void AppendVersion(QueryBuilder query, System.Enum asAlias = null)
        {
            query += "COALESCE(";
            query += Column(MultiEntitiesEnum.AppEnvironment, AppEnvironmentAttributes.AppVersion, true) + ", ";
            query += Column(MultiEntitiesEnum.Entity, EntityAttributes.FixedVersion, true);
            query += ")";
            if (asAlias != null)
            {
                query += "AS " + Column(asAlias);
            }
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Add recursive entity parents to Query, ex: Common / Products / Highway
        /// </summary>
        private void BuildRecursiveEntityPath(QueryBuilder queryBuilder, System.Enum asAttribute)
        {
            // Correlated recursive CTE that walks upward from the outer row's entity, prepending
            // each ancestor's name. For Highway under Products under Common, with EntityParentId
            // set to Common, it builds these rows: (Highway, NULL), (Products, "Products"),
            // (Common, "Common/Products"). The final select therefore yields "Common/Products".
            queryBuilder += "(WITH recursive entity_tree AS (";
            queryBuilder += "SELECT " + Column("root", MultiEntitiesEnum.Entity, StandardAttributes.Id) + " AS child,";
            queryBuilder += Column("root", MultiEntitiesEnum.Entity, EntityAttributes.ParentId) + " AS parent,";
            queryBuilder += Column("root", MultiEntitiesEnum.Entity, EntityAttributes.Name) + ",";
            queryBuilder += "NULL AS fullpath";
            queryBuilder += "FROM " + TableName(MultiEntitiesEnum.Entity) + " AS root";
            // The anchor is tied to the outer query's current entity id, and its fullpath starts
            // as NULL. For the root entity itself, the result is NULL.
            queryBuilder += "WHERE " + Column("root", MultiEntitiesEnum.Entity, StandardAttributes.Id) + " = " + Column(MultiEntitiesEnum.Entity, StandardAttributes.Id, true);
            queryBuilder += "UNION";
            queryBuilder += "SELECT " + Column("children", MultiEntitiesEnum.Entity, StandardAttributes.Id) + " AS child,";
            queryBuilder += Column("children", MultiEntitiesEnum.Entity, EntityAttributes.ParentId) + " AS parent,";
            queryBuilder += Column("t", MultiEntitiesEnum.Entity, EntityAttributes.Name) + ",";
            // The first ancestor's name starts the path. Each higher ancestor is put in front,
            // with a '/' separator.
            queryBuilder += "CASE WHEN (t.fullpath IS NULL) THEN " + Column("children", MultiEntitiesEnum.Entity, EntityAttributes.Name);
            queryBuilder += "ELSE " + Column("children", MultiEntitiesEnum.Entity, EntityAttributes.Name) + " || '/' || t.fullpath END AS fullpath";
            queryBuilder += "FROM entity_tree AS t";
            queryBuilder += "INNER JOIN " + TableName(MultiEntitiesEnum.Entity) + " AS children";
            // The walk stops when no parent row matches, or when an entity is recorded as its own
            // parent.
            queryBuilder += "ON t.parent = " + Column("children", MultiEntitiesEnum.Entity, StandardAttributes.Id) + " AND t.parent != t.child)";
            // Keeps only the row reached at EntityParentId, so the path runs from the report root
            // down to the entity's direct parent. An entity outside that ancestry gets NULL.
            queryBuilder += "SELECT fullpath FROM entity_tree WHERE (child = " + queryBuilder.FormatParam(EntityParentId) + "))";
            if (asAttribute != null)
            {
                queryBuilder += As(asAttribute);
            }
        }
        #endregion
    }
}
