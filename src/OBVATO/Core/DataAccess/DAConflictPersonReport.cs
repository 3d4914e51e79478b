/*
 * Builds the SQL for a conflict person report as a UNION ALL of up to three row sets. It wraps
 * that union as a derived table named mainquery, over which the public builders add the caller's
 * criteria, sort order, paging, counts, id lists or distinct filter values. The first set lists
 * matching actors (SourceId 1), the second clients whose actor or respondent matches (SourceId 3),
 * and the third matters whose search text matches (SourceId 2). The properties fix the mode:
 * ConflictActorIds set limits the report to those actors only, SearchNames set searches by name,
 * and otherwise rows are tied to the actor given by ActorId and EntityId. Every branch must emit
 * the same eleven columns in the same order for the union to hold.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.Conflict;
using OBVATO.Core.Conflict.DataObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    internal class DAConflictPersonReport : DataAccessCollector
    {
        public const string c_Prefix = "conflict";
        /// <summary>
        /// These alias texts must equal the literal alias names in the join clauses of
        /// AppendMatterDescFrom and AppendClientFrom. Columns are qualified through these
        /// constants, while the joins spell the names out.
        /// </summary>
        public const string c_ErdAlias = "erd";
        public const string c_ErcAlias = "erc";
        public const string c_PositionAlias = "position";
        public const string c_FromActorAlias = "from_actor";
        public const string c_ClientActorAlias = "client_actor";
        public const string c_ClientRespondantAlias = "client_respondant";

        /// <summary>
        /// When conflictActorIds is given, the report covers only those actor ids and leaves out
        /// the client and matter-description branches. excludeClientIds and excludeMatterIds hold
        /// external ids and take effect only when non-empty.
        /// </summary>
        public DAConflictPersonReport(DbStorage storage, int actorId, IEnumerable<string> searchNames, int entityId, int[] excludeMatterIds, int[] excludeClientIds = null, int[] conflictActorIds = null)
            : base(storage, c_Prefix, typeof(ConflictPersonReportAttributes))
        {
            ConstructMappings(c_Prefix, typeof(ConflictPersonReportAttributes));

            SearchNames = searchNames;
            ActorId = actorId;
            EntityId = entityId;
            ExcludeMatterIds = excludeMatterIds;
            ExcludeClientIds = excludeClientIds;
            ConflictActorIds = conflictActorIds;
        }

        /// <summary>
        /// Null means no name search: actor and client rows are then matched on ActorId and
        /// EntityId, and the matter-description branch is left out. Each name must match on its
        /// own, so more names narrow the result.
        /// </summary>
        public IEnumerable<string> SearchNames { get; set; }

        public int ActorId { get; }

        public int EntityId { get; }

        public int[] ExcludeMatterIds { get; set; }

        public int[] ExcludeClientIds { get; set; }

        /// <summary>
        /// When non-null, it replaces SearchNames for the actor branch and removes the other two
        /// branches; an empty array yields no rows.
        /// </summary>
        public int[] ConflictActorIds { get; set; }

        #region overrides

        /// <summary>
        /// Criteria are applied to the wrapped union, so they filter the combined rows rather than
        /// each branch. criteria.ToString(this) is expressed against the report columns, and
        /// ordering and paging come after the filter.
        /// </summary>
        public override QueryBuilder BuildLoadQuery(ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            var queryBuilder = Storage.CreateQueryBuilder();

            queryBuilder += "SELECT * FROM (";
            BuildMainQuery(queryBuilder);
            queryBuilder += ") as mainquery";

            if (criteria != null && !criteria.IsEmpty)
            {
                queryBuilder += " WHERE ";
                queryBuilder += criteria.ToString(this);
            }

            this.AppendOrderBy(queryBuilder, sortDescriptor);

            this.AppendOffsetLimit(queryBuilder, offset, limit, false);

            return queryBuilder;
        }

        /// <summary>
        /// Counts the rows BuildLoadQuery would return before sorting and paging, since it applies
        /// the same criteria to the same derived table.
        /// </summary>
        public override QueryBuilder BuildCountQuery(ICriteria criteria)
        {
            var queryBuilder = Storage.CreateQueryBuilder();

            queryBuilder += "SELECT COUNT(*) ";
            queryBuilder += "FROM (";
            BuildMainQuery(queryBuilder);
            queryBuilder += ") as mainquery";

            if (criteria != null && !criteria.IsEmpty)
            {
                queryBuilder += " WHERE ";
                queryBuilder += criteria.ToString(this);
            }

            return queryBuilder;
        }

        /// <summary>
        /// Works like BuildLoadQuery but projects only the requested report attributes, joined by
        /// commas, from the derived table.
        /// </summary>
        public override QueryBuilder BuildAttributeQuery(IEnumerable<Enum> attributes, ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            var queryBuilder = Storage.CreateQueryBuilder();

            queryBuilder += "SELECT ";
            queryBuilder += string.Join(",", attributes.Select(x => Column(x)));
            queryBuilder += "FROM (";
            BuildMainQuery(queryBuilder);
            queryBuilder += ") as mainquery";

            if (criteria != null && !criteria.IsEmpty)
            {
                queryBuilder += " WHERE ";
                queryBuilder += criteria.ToString(this);
            }

            this.AppendOrderBy(queryBuilder, sortDescriptor);

            this.AppendOffsetLimit(queryBuilder, offset, limit, false);

            return queryBuilder;
        }

        /// <summary>
        /// Collects the distinct value combinations of the filter columns over the report rows that
        /// meet the criteria. Date range filters, filters without an attribute and editable multi
        /// filters add no column.
        /// </summary>
        public override QueryBuilder BuildQueryForSyncFilters(ICriteria criteria, FilterCollection filters)
        {
            var selectedFilters = new HashSet<Enum>();

            var queryBuilder = Storage.CreateQueryBuilder();

            queryBuilder += "SELECT DISTINCT ";


            foreach (var filter in filters)
            {
                if (filter is DateRangeFilter
                    || filter is MultiDateRangeFilter)
                {
                    continue;
                }

                if (filter.Attribute == null)
                {
                    continue;
                }

                if (filter is MultiFilter && ((MultiFilter)filter).IsEditable)
                {
                    continue;
                }

                // One selectedFilters set is passed to every AddFilterColumn call in this query.
                AddFilterColumn(queryBuilder, filter, filter.Entity, filter.Attribute, selectedFilters, filter.AsAlias, filter.TableAlias, false);

                // A multi filter that allows an empty item also gets its AttributeOnEmpty column,
                // with the last argument true. That column uses AsAliasOnEmpty when it is set, and
                // the filter's own alias otherwise.
                if (filter is MultiFilter && ((MultiFilter)filter).AllowEmptyItem && ((MultiFilter)filter).AttributeOnEmpty != null)
                {
                    AddFilterColumn(queryBuilder, filter, filter.Entity, ((MultiFilter)filter).AttributeOnEmpty, selectedFilters, ((MultiFilter)filter).AsAliasOnEmpty ?? filter.AsAlias, filter.TableAlias, true);

                }
            }

            queryBuilder += "FROM (";
            BuildMainQuery(queryBuilder);
            queryBuilder += ") as mainquery";

            if (criteria != null && !criteria.IsEmpty)
            {
                queryBuilder += " WHERE ";
                queryBuilder += criteria.ToString(this);
            }

            return queryBuilder;
        }

        /// <summary>
        /// Returns the values of one entity attribute, optionally through a table alias, from the
        /// rows that meet the criteria. DISTINCT is on by default, so an id shared by several rows
        /// appears once.
        /// </summary>
        public override QueryBuilder BuildGetIdsQuery(Enum entity, Enum idAttributes, string alias = null, ICriteria criteria = null, bool selectDistinct = true)
        {
            var queryBuilder = Storage.CreateQueryBuilder();

            queryBuilder += (selectDistinct ? "SELECT DISTINCT " : "SELECT ") + Column(alias, entity, idAttributes);
            queryBuilder += "FROM (";
            BuildMainQuery(queryBuilder);
            queryBuilder += ") as mainquery";

            if (criteria != null && !criteria.IsEmpty)
            {
                queryBuilder += " WHERE ";
                queryBuilder += criteria.ToString(this);
            }

            return queryBuilder;

        }

        #endregion

        #region private methods

        /// <summary>
        /// The order of the Append calls follows the SQL clause order: SELECT, FROM, WHERE, then
        /// the not-deleted conditions. Every AppendNotDeletedWhere call passes false, so it relies
        /// on the WHERE written just before it. Example: with ConflictActorIds null and SearchNames
        /// holding one name, all three branches are emitted.
        /// </summary>
        private void BuildMainQuery(QueryBuilder queryBuilder)
        {
            AppendMatterSelect(queryBuilder);
            AppendMatterFrom(queryBuilder);
            AppendActorWhere(queryBuilder);
            AppendNotDeletedWhere(queryBuilder, new Enum[] { ConflictEntities.Actor }, false);

            if (ConflictActorIds == null)
            {
                queryBuilder += " union all ";

                AppendClientSelect(queryBuilder);
                AppendClientFrom(queryBuilder);
                AppendClientActorWhere(queryBuilder);
                AppendNotDeletedWhere(queryBuilder, new Enum[] { ConflictEntities.Actor, ConflictEntities.Client }, false);

                // AppendDescriptionWhere reads SearchNames without a null check, so this branch
                // must stay behind this test.
                if (SearchNames != null)
                {
                    queryBuilder += " union all ";

                    AppendMatterDescSelect(queryBuilder);
                    AppendMatterDescFrom(queryBuilder);
                    AppendDescriptionWhere(queryBuilder);
                    AppendNotDeletedWhere(queryBuilder, new Enum[] { ConflictEntities.Matter }, false);

                }
            }
        }

        /// <summary>
        /// Each entity adds NOT on its IsDeleted column, and the terms are joined with AND;
        /// firstCondition picks WHERE or AND as the opening keyword. Example: Actor and Client give
        /// AND, NOT on the actor flag, AND, NOT on the client flag.
        /// </summary>
        private void AppendNotDeletedWhere(QueryBuilder queryBuilder, Enum[] entities, bool firstCondition)
        {
            if (firstCondition)
            {
                queryBuilder += " WHERE ";
            }
            else
            {
                queryBuilder += " AND ";
            }

            queryBuilder += string.Join(" AND ", entities.Select(x => " NOT " + Column(x, TrackingAttributes.IsDeleted, true)));
        }

        /// <summary>
        /// An empty list of search names matches no row, as BTConflictPersonSearch gives none for it.
        /// </summary>
        private static string AndAll(IEnumerable<string> conditions)
        {
            // The sequence is listed once, so each caller's projection, with its FormatParam
            // calls, runs once per name before counting and joining.
            var list = conditions.ToList();
            return list.Count == 0 ? "FALSE" : string.Join(" AND ", list);
        }

        private void AppendMatterSelect(QueryBuilder queryBuilder)
        {
            // Rows for the caseworker's own actor in the current entity get CaseworkerLabel, and
            // all others get SimilarLabel. EntityId and ActorId are ints written into the text.
            // Example: EntityId 5 and ActorId 9 label an actor with external id 9 in entity 5 as
            // caseworker.
            queryBuilder += "SELECT DISTINCT CASE WHEN " + Column(ConflictEntities.Entity, StandardAttributes.Id, true) + "=" + EntityId.ToString() + " " +
                    "AND " + Column(ConflictEntities.Actor, ConflictActorAttributes.ExternalId, true) + "=" + ActorId.ToString();
            queryBuilder += " THEN '" + ConflictStrings.CaseworkerLabel + "' ELSE '" + ConflictStrings.SimilarLabel + "' END AS " + Column(ConflictPersonReportAttributes.Type);
            queryBuilder += ", " + Column(ConflictEntities.Actor, StandardAttributes.Id, true) + " AS " + Column(StandardAttributes.Id);
            queryBuilder += ", " + Column(ConflictEntities.Actor, ConflictActorAttributes.Name, true) + " AS " + Column(ConflictPersonReportAttributes.Result);
            // Actor rows have no source text and take SourceId 1, against 2 for matter
            // descriptions and 3 for clients.
            queryBuilder += ", '' AS " + Column(ConflictPersonReportAttributes.Source);
            queryBuilder += ", 1 AS " + Column(ConflictPersonReportAttributes.SourceId);
            queryBuilder += ", " + Column(ConflictEntities.Actor, ConflictActorAttributes.ExternalId, true) + " AS " + Column(ConflictPersonReportAttributes.ExternalId);
            queryBuilder += ", " + Column(ConflictEntities.Entity, StandardAttributes.Id, true) + " AS " + Column(ConflictPersonReportAttributes.EntityId);
            queryBuilder += ", " + Column(ConflictEntities.Entity, ConflictEntityAttributes.Name, true) + " AS " + Column(ConflictPersonReportAttributes.Entity);
            queryBuilder += ", " + Column(ConflictEntities.Actor, ConflictActorAttributes.OtherNames, true) + " AS " + Column(ConflictPersonReportAttributes.OtherNames);
            queryBuilder += ", " + Column(ConflictEntities.Actor, ConflictActorAttributes.StartDate, true) + " AS " + Column(ConflictPersonReportAttributes.StartDate);
            queryBuilder += ", " + Column(ConflictEntities.Actor, ConflictActorAttributes.Address, true) + " AS " + Column(ConflictPersonReportAttributes.Address);
        }

        /// <summary>
        /// Without ConflictActorIds, each actor matching the search is first resolved through
        /// MappedActor. Where a row names the matched actor as OtherActorId, that row's ActorId is
        /// used instead, so the report shows the actor it is mapped to. The Actor table is joined
        /// on the resolved id, BuildMainQuery applies the same actor condition to it again, and
        /// DISTINCT merges repeats. With ConflictActorIds, the Actor table is used directly.
        /// </summary>
        private void AppendMatterFrom(QueryBuilder queryBuilder)
        {
            queryBuilder += "FROM ";

            if (ConflictActorIds == null)
            {
                queryBuilder += "(SELECT ";
                queryBuilder += " CASE WHEN " + Column(ConflictEntities.MappedActor, ConflictMappedActorAttributes.OtherActorId, true) + " IS NULL ";
                queryBuilder += " THEN " + Column(ConflictEntities.Actor, StandardAttributes.Id, true);
                queryBuilder += " ELSE " + Column(ConflictEntities.MappedActor, ConflictMappedActorAttributes.ActorId, true) + " END AS actor_id ";
                queryBuilder += " FROM ";
                queryBuilder += TableName(ConflictEntities.Actor);
                queryBuilder += "LEFT JOIN " + TableName(ConflictEntities.MappedActor) + " ON " + Column(ConflictEntities.MappedActor, ConflictMappedActorAttributes.OtherActorId, true) + " = " + Column(ConflictEntities.Actor, StandardAttributes.Id, true);
                AppendActorWhere(queryBuilder);
                AppendNotDeletedWhere(queryBuilder, new Enum[] { ConflictEntities.Actor }, false);
                queryBuilder += ") AS actor_qry";
                queryBuilder += "JOIN " + TableName(ConflictEntities.Actor) + " ON " + Column(ConflictEntities.Actor, StandardAttributes.Id, true) + " = actor_qry.actor_id";
            }
            else
            {
                queryBuilder += TableName(ConflictEntities.Actor);
            }

            // Both paths join the entity of the actor in the outer query, which supplies the
            // entity id and entity name columns.
            queryBuilder += " JOIN " + TableName(ConflictEntities.Entity) + " ON " + Column(ConflictEntities.Entity, StandardAttributes.Id, true) + " = " + Column(ConflictEntities.Actor, ConflictActorAttributes.EntityId, true);
        }

        private void AppendActorWhere(QueryBuilder queryBuilder)
        {
            queryBuilder += "WHERE ";

            if (SearchNames != null && ConflictActorIds == null)
            {
                // Example: names "ann" and "lee" give two ILIKE conditions, on '%ann%' and
                // '%lee%', and a row matches only if both hold. An empty SearchNames sequence
                // gives the condition FALSE.
                queryBuilder += AndAll(SearchNames.Select(x =>
                    Column(ConflictEntities.Actor, ConflictActorAttributes.SearchString, true) +
                    " ILIKE unaccent(" + queryBuilder.FormatParam("%" + x + "%", false) + ")"));
            }
            else if (ConflictActorIds != null)
            {
                // The ids are ints, so they are written straight into the SQL text rather than
                // passed as parameters. An empty array gives the condition FALSE.
                queryBuilder += ConflictActorIds.Any()
                    ? Column(ConflictEntities.Actor, StandardAttributes.Id, true) + " IN (" + string.Join(",", ConflictActorIds) + ")"
                    : "FALSE";
            }
            else
            {
                // Without search names or ids, only the caseworker's own actor record in the
                // current entity matches.
                queryBuilder += Column(ConflictEntities.Actor, ConflictActorAttributes.ExternalId, true) + " = " + queryBuilder.FormatParam(ActorId, false);
                queryBuilder += " AND ";
                queryBuilder += Column(ConflictEntities.Actor, ConflictActorAttributes.EntityId, true) + " = " + queryBuilder.FormatParam(EntityId, false);
            }
        }

        /// <summary>
        /// Removes matters of the current entity whose ExternalId is in ExcludeMatterIds, comparing
        /// them through the matter's internal id.
        /// </summary>
        private void AppendExcludeMatter(QueryBuilder queryBuilder)
        {
            queryBuilder += Column(ConflictEntities.Matter, StandardAttributes.Id, true) + " NOT IN ";
            queryBuilder += " (SELECT " + Column(ConflictEntities.Matter, StandardAttributes.Id, true);
            queryBuilder += " FROM " + TableName(ConflictEntities.Matter);
            queryBuilder += " WHERE ";
            queryBuilder += Column(ConflictEntities.Matter, ConflictMatterAttributes.EntityId, true) + " = " + queryBuilder.FormatParam(EntityId, false);
            queryBuilder += " AND ";
            queryBuilder += Column(ConflictEntities.Matter, ConflictMatterAttributes.ExternalId, true) + " IN " + queryBuilder.FormatParam(ExcludeMatterIds, true);
            queryBuilder += " )";
        }

        /// <summary>
        /// Unlike AppendActorWhere, it never reads ConflictActorIds, because BuildMainQuery emits
        /// the client branch only when those ids are null.
        /// </summary>
        private void AppendClientActorWhere(QueryBuilder queryBuilder)
        {
            queryBuilder += "WHERE ";

            if (SearchNames != null)
            {
                // Each name must match either the client actor's search string or the respondent's
                // name, and all names must match. Example: names ann and lee keep a client whose
                // actor matches ann and whose respondent matches lee.
                queryBuilder += AndAll(SearchNames.Select(x =>
                "(" + Column(ConflictEntities.Actor, ConflictActorAttributes.SearchString, true) +
                    " ILIKE unaccent(" + queryBuilder.FormatParam("%" + x + "%", false) + ")" +
                    " OR " + Column(c_ClientRespondantAlias, ConflictEntities.Actor, ConflictActorAttributes.Name) +
                    " ILIKE unaccent(" + queryBuilder.FormatParam("%" + x + "%", false) + "))"));

                // The client exclusion is added in both branches, after the name or actor
                // condition.
                if (ExcludeClientIds != null && ExcludeClientIds.Any())
                {
                    queryBuilder += " AND ";
                    AppendExcludeClient(queryBuilder);
                }
            }
            else
            {
                queryBuilder += Column(ConflictEntities.Actor, ConflictActorAttributes.ExternalId, true) + " = " + queryBuilder.FormatParam(ActorId, false);
                queryBuilder += " AND ";
                queryBuilder += Column(ConflictEntities.Actor, ConflictActorAttributes.EntityId, true) + " = " + queryBuilder.FormatParam(EntityId, false);

                if (ExcludeClientIds != null && ExcludeClientIds.Any())
                {
                    queryBuilder += " AND ";
                    AppendExcludeClient(queryBuilder);
                }
            }
        }

        /// <summary>
        /// Removes clients of the current entity whose ExternalId is in ExcludeClientIds, comparing
        /// them through the client's internal id.
        /// </summary>
        private void AppendExcludeClient(QueryBuilder queryBuilder)
        {
            queryBuilder += Column(ConflictEntities.Client, StandardAttributes.Id, true) + " NOT IN ";
            queryBuilder += " (SELECT " + Column(ConflictEntities.Client, StandardAttributes.Id, true);
            queryBuilder += " FROM " + TableName(ConflictEntities.Client);
            queryBuilder += " WHERE ";
            queryBuilder += Column(ConflictEntities.Client, ConflictClientAttributes.EntityId, true) + " = " + queryBuilder.FormatParam(EntityId, false);
            queryBuilder += " AND ";
            queryBuilder += Column(ConflictEntities.Client, ConflictClientAttributes.ExternalId, true) + " IN " + queryBuilder.FormatParam(ExcludeClientIds, true);
            queryBuilder += " )";
        }

        private void AppendClientSelect(QueryBuilder queryBuilder)
        {
            // When the client has a respondent, the row shows the respondent's name with
            // ClientRespondantLabel as its source. Otherwise it shows the client actor's name, and
            // the source is the client number, a dash and the actor name. Example: client number
            // 42 for actor Ann Lee gives the source 42 - Ann Lee.
            queryBuilder += "SELECT '" + ConflictStrings.TextLabel + "' AS " + Column(ConflictPersonReportAttributes.Type);
            queryBuilder += ", " + Column(ConflictEntities.Client, StandardAttributes.Id, true) + " AS " + Column(StandardAttributes.Id);
            queryBuilder += ", CASE WHEN " + Column(c_ClientRespondantAlias, ConflictEntities.Actor, StandardAttributes.Id) + " IS NULL THEN " + Column(ConflictEntities.Actor, ConflictActorAttributes.Name, true) + " ELSE "
                + Column(c_ClientRespondantAlias, ConflictEntities.Actor, ConflictActorAttributes.Name) + " END AS " + Column(ConflictPersonReportAttributes.Result);
            queryBuilder += ", CASE WHEN " + Column(c_ClientRespondantAlias, ConflictEntities.Actor, StandardAttributes.Id) + " IS NULL THEN " + Column(ConflictEntities.Client, ConflictClientAttributes.ClientNumber, true) + "||' - '||" + Column(ConflictEntities.Actor, ConflictActorAttributes.Name, true) + " ELSE "
                + "'" + ConflictStrings.ClientRespondantLabel + "' END AS " + Column(ConflictPersonReportAttributes.Source);
            queryBuilder += ", 3 AS " + Column(ConflictPersonReportAttributes.SourceId);
            queryBuilder += ", " + Column(ConflictEntities.Client, ConflictClientAttributes.ExternalId, true) + " AS " + Column(ConflictPersonReportAttributes.ExternalId);
            queryBuilder += ", " + Column(ConflictEntities.Entity, StandardAttributes.Id, true) + " AS " + Column(ConflictPersonReportAttributes.EntityId);
            queryBuilder += ", " + Column(ConflictEntities.Entity, ConflictEntityAttributes.Name, true) + " AS " + Column(ConflictPersonReportAttributes.Entity);
            queryBuilder += ", " + Column(ConflictEntities.Actor, ConflictActorAttributes.OtherNames, true) + " AS " + Column(ConflictPersonReportAttributes.OtherNames);
            queryBuilder += ", " + Column(ConflictEntities.Actor, ConflictActorAttributes.StartDate, true) + " AS " + Column(ConflictPersonReportAttributes.StartDate);
            queryBuilder += ", " + Column(ConflictEntities.Actor, ConflictActorAttributes.Address, true) + " AS " + Column(ConflictPersonReportAttributes.Address);
        }

        /// <summary>
        /// The inner joins require a client row and an entity for the actor, while the left joins
        /// keep clients that have no erc or respondent actor. The erc and client_respondant aliases
        /// let the Actor table appear three times.
        /// </summary>
        private void AppendClientFrom(QueryBuilder queryBuilder)
        {
            queryBuilder += "FROM ";
            queryBuilder += TableName(ConflictEntities.Actor);
            queryBuilder += "JOIN " + TableName(ConflictEntities.Client) + " ON " + Column(ConflictEntities.Client, ConflictClientAttributes.ActorId, true) + " = " + Column(ConflictEntities.Actor, StandardAttributes.Id, true);
            queryBuilder += "LEFT JOIN " + TableName(ConflictEntities.Actor) + " erc ON " + Column(c_ErcAlias, ConflictEntities.Actor, StandardAttributes.Id) + " = " + Column(ConflictEntities.Client, ConflictClientAttributes.ErcId, true);
            queryBuilder += "JOIN " + TableName(ConflictEntities.Entity) + " ON " + Column(ConflictEntities.Entity, StandardAttributes.Id, true) + " = " + Column(ConflictEntities.Actor, ConflictActorAttributes.EntityId, true);
            queryBuilder += "LEFT JOIN " + TableName(ConflictEntities.Actor) + " client_respondant ON " + Column(c_ClientRespondantAlias, ConflictEntities.Actor, StandardAttributes.Id) +
                " = " + Column(ConflictEntities.Client, ConflictClientAttributes.RespondantId, true);
        }

        /// <summary>
        /// Matter-description rows fill the actor-only columns with NULL, so this branch keeps the
        /// eleven-column shape of the other two.
        /// </summary>
        private void AppendMatterDescSelect(QueryBuilder queryBuilder)
        {
            queryBuilder += "SELECT '" + ConflictStrings.TextLabel + "' AS " + Column(ConflictPersonReportAttributes.Type);
            queryBuilder += ", " + Column(ConflictEntities.Matter, StandardAttributes.Id, true) + " AS " + Column(StandardAttributes.Id);
            queryBuilder += ", " + Column(ConflictEntities.Matter, ConflictMatterAttributes.Description, true) + " AS " + Column(ConflictPersonReportAttributes.Result);
            // Source joins the matter number and description: M-7 and Sale of land give M-7 - Sale
            // of land.
            queryBuilder += ", " + Column(ConflictEntities.Matter, ConflictMatterAttributes.MatterNumber, true) + @"||' - '||" + Column(ConflictEntities.Matter, ConflictMatterAttributes.Description, true) + " AS " + Column(ConflictPersonReportAttributes.Source);
            queryBuilder += ", 2 AS " + Column(ConflictPersonReportAttributes.SourceId);
            queryBuilder += ", " + Column(ConflictEntities.Matter, ConflictMatterAttributes.ExternalId, true) + " AS " + Column(ConflictPersonReportAttributes.ExternalId);
            queryBuilder += ", " + Column(ConflictEntities.Entity, StandardAttributes.Id, true) + " AS " + Column(ConflictPersonReportAttributes.EntityId);
            queryBuilder += ", " + Column(ConflictEntities.Entity, ConflictEntityAttributes.Name, true) + " AS " + Column(ConflictPersonReportAttributes.Entity);
            queryBuilder += ", NULL AS " + Column(ConflictPersonReportAttributes.OtherNames);
            queryBuilder += ", NULL AS " + Column(ConflictPersonReportAttributes.StartDate);
            queryBuilder += ", NULL AS " + Column(ConflictPersonReportAttributes.Address);
        }

        /// <summary>
        /// The entity comes from the matter's own EntityId. erd and client_actor are left joins, so
        /// matters lacking either still appear.
        /// </summary>
        private void AppendMatterDescFrom(QueryBuilder queryBuilder)
        {
            queryBuilder += "FROM ";
            queryBuilder += TableName(ConflictEntities.Matter);

            queryBuilder += "LEFT JOIN " + TableName(ConflictEntities.Actor) + " erd ON " + Column(c_ErdAlias, ConflictEntities.Actor, StandardAttributes.Id) + " = " + Column(ConflictEntities.Matter, ConflictMatterAttributes.ErdId, true);
            queryBuilder += "JOIN " + TableName(ConflictEntities.Entity) + " ON " + Column(ConflictEntities.Entity, StandardAttributes.Id, true) + " = " + Column(ConflictEntities.Matter, ConflictMatterAttributes.EntityId, true);
            queryBuilder += "LEFT JOIN " + TableName(ConflictEntities.Actor) + " client_actor ON " + Column(c_ClientActorAlias, ConflictEntities.Actor, StandardAttributes.Id) + " = " + Column(ConflictEntities.Matter, ConflictMatterAttributes.ClientActorId, true);
        }

        /// <summary>
        /// Called only when SearchNames is non-null. Every name must appear in the matter search
        /// string, and excluded matters are removed only when ExcludeMatterIds has items.
        /// </summary>
        private void AppendDescriptionWhere(QueryBuilder queryBuilder)
        {
            queryBuilder += "WHERE ";
            queryBuilder += AndAll(SearchNames.Select(x =>
                Column(ConflictEntities.Matter, ConflictMatterAttributes.SearchString, true) +
                " ILIKE unaccent(" + queryBuilder.FormatParam("%" + x + "%", false) + ")"));

            if (ExcludeMatterIds != null && ExcludeMatterIds.Any())
            {
                queryBuilder += " AND ";
                AppendExcludeMatter(queryBuilder);
            }
        }

        /// <summary>
        /// An empty descriptor sorts by Result, then by Source ascending; otherwise the
        /// descriptor's own sort expression is used.
        /// </summary>
        private void AppendOrderBy(QueryBuilder queryBuilder, SortDescriptor sortDescriptor)
        {
            if (sortDescriptor.Count == 0)
            {
                queryBuilder += "ORDER BY " + Column(ConflictPersonReportAttributes.Result) + ", " + Column(ConflictPersonReportAttributes.Source) + " ASC ";
            }
            else
            {
                AppendSortExpression(queryBuilder, null, sortDescriptor);
            }
        }
        #endregion
    }
}
