/*
 * Builds the PostgreSQL text for a conflict report. Each public Build*Query method wraps one
 * derived table from BuildMainQuery in "(...) as mainquery" and then adds the caller's criteria,
 * sort and paging to that outer query. The derived table is a UNION ALL of three branches: a
 * matter-party branch, a client branch and, only when SearchNames is non-null, a
 * matter-description branch. Every branch projects the same report columns in the same order. The
 * constructor used picks the search mode, and the properties are read only when a query is built,
 * so changes made after construction affect the next query.
 */
using OBVATO.Core.Conflict;
using OBVATO.Core.Conflict.DataObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Report collector whose rows come from a fixed union query instead of a single table. The
    /// alias constants name extra joins of the same actor and relation tables, so one row can carry
    /// several actors.
    /// </summary>
    internal class DAConflictReport : DataAccessCollector
    {
        /// <summary>
        /// Prefix handed both to the base constructor and to ConstructMappings, together with
        /// ConflictReportAttributes.
        /// </summary>
        public const string c_Prefix = "conflict";
        /// <summary>
        /// Alias for a second join of the actor table on the matter's ErdId; it supplies Associate
        /// and AssociateId in both matter branches.
        /// </summary>
        public const string c_ErdAlias = "erd";
        /// <summary>
        /// Alias for the actor joined on the client's ErcId; it supplies Associate and AssociateId
        /// in the client branch.
        /// </summary>
        public const string c_ErcAlias = "erc";
        /// <summary>
        /// Alias for a second join of the relation table on the matter actor's PositionId; it is
        /// read only inside BuildSourceForMatterActor.
        /// </summary>
        public const string c_PositionAlias = "position";
        /// <summary>
        /// Alias for the actor joined on the matter actor's FromActorId; its name is added in
        /// parentheses to the Source text.
        /// </summary>
        public const string c_FromActorAlias = "from_actor";
        /// <summary>
        /// Alias for the actor joined on the matter's ClientActorId; it gives the Client column in
        /// both matter branches.
        /// </summary>
        public const string c_ClientActorAlias = "client_actor";
        /// <summary>
        /// Alias for the actor joined on the client's RespondantId. When that actor exists, its
        /// name replaces the client's own name as Result, and name searches also match it.
        /// </summary>
        public const string c_ClientRespondantAlias = "client_respondant";

        /// <summary>
        /// Name-search mode. A non-null SearchNames switches both WHERE builders to ILIKE matching
        /// and adds the description branch. ActorId stays 0 and is not read in this mode, and the
        /// name conditions do not limit actors to EntityId. EntityId is still used by the exclusion
        /// subqueries.
        /// </summary>
        public DAConflictReport(DbStorage storage, IEnumerable<string> searchNames, int entityId, int[] excludeMatterIds, int[] excludeClientIds = null) : base(storage, c_Prefix, typeof(ConflictReportAttributes))
        {
            ConstructMappings(c_Prefix, typeof(ConflictReportAttributes));

            SearchNames = searchNames;
            EntityId = entityId;
            ExcludeMatterIds = excludeMatterIds;
            ExcludeClientIds = excludeClientIds;
        }

        /// <summary>
        /// Actor mode. SearchNames stays null, so both branches keep only rows whose actor
        /// ExternalId equals actorId and whose actor EntityId equals entityId, and the description
        /// branch is left out. actorId is compared with the external id, not with the table's own
        /// id.
        /// </summary>
        public DAConflictReport(DbStorage storage, int actorId, int entityId, int[] excludeMatterIds, int[] excludeClientIds = null) : base(storage, c_Prefix, typeof(ConflictReportAttributes))
        {
            ConstructMappings(c_Prefix, typeof(ConflictReportAttributes));

            ActorId = actorId;
            EntityId = entityId;
            ExcludeMatterIds = excludeMatterIds;
            ExcludeClientIds = excludeClientIds;
        }


        /// <summary>
        /// Settable, so setting it to null or non-null after construction moves later queries
        /// between actor mode and name mode.
        /// </summary>
        public IEnumerable<string> SearchNames { get; set; }
        public int ActorId { get; }
        public int EntityId { get; }
        /// <summary>
        /// Matter external ids to leave out; null and empty both mean no exclusion. The ids are
        /// matched together with EntityId, so the same external id in another entity is not
        /// excluded.
        /// </summary>
        public int[] ExcludeMatterIds { get; set; }
        /// <summary>
        /// Client external ids to leave out, with the same null, empty and EntityId rules as
        /// ExcludeMatterIds.
        /// </summary>
        public int[] ExcludeClientIds { get; set; }

        /// <summary>
        /// Loads full rows. Because the union is wrapped as mainquery, criteria and sort refer to
        /// the report column names and not to the underlying tables. An empty sort descriptor falls
        /// back to the default order in AppendOrderBy, and offset and limit are appended last.
        /// </summary>
        public override QueryBuilder BuildLoadQuery(ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            QueryBuilder queryBuilder = Storage.CreateQueryBuilder(); //Creates a new instance of the QueryBuilder class

            queryBuilder += "SELECT * FROM (";
            BuildMainQuery(queryBuilder);
            queryBuilder += ") as mainquery";

            // Null or empty criteria add no WHERE, so every row of the union is returned.
            if (criteria != null && !criteria.IsEmpty)
            {
                queryBuilder += " WHERE ";
                queryBuilder += criteria.ToString(this);
            }

            AppendOrderBy(queryBuilder, sortDescriptor);
            AppendOffsetLimit(queryBuilder, offset, limit, false);

            return queryBuilder;
        }


        /// <summary>
        /// Uses the same derived table as the load query but only counts rows. No ORDER BY or
        /// paging is added, since neither changes the count.
        /// </summary>
        public override QueryBuilder BuildCountQuery(ICriteria criteria)
        {
            QueryBuilder queryBuilder = Storage.CreateQueryBuilder();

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
        /// Projects only the requested attributes from the derived table. The outer SELECT sees
        /// only the columns of mainquery, so each attribute must name a column that all branches
        /// project.
        /// </summary>
        public override QueryBuilder BuildAttributeQuery(IEnumerable<Enum> attributes, ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            QueryBuilder queryBuilder = Storage.CreateQueryBuilder();

            queryBuilder += "SELECT ";
            // Columns are joined with commas in the order the attributes are enumerated; for
            // example, Result then Number gives the Result column, then the Number column.
            queryBuilder += string.Join(",", attributes.Select(x => Column(x)));
            queryBuilder += "FROM (";
            BuildMainQuery(queryBuilder);
            queryBuilder += ") as mainquery";

            if (criteria != null && !criteria.IsEmpty)
            {
                queryBuilder += " WHERE ";
                queryBuilder += criteria.ToString(this);
            }


            AppendOrderBy(queryBuilder, sortDescriptor);
            AppendOffsetLimit(queryBuilder, offset, limit, false);
            return queryBuilder;
        }


        /// <summary>
        /// Builds the distinct-value query for filter choices. Each eligible filter adds one
        /// column, read from the same derived table and narrowed by the current criteria. The same
        /// attributes set is passed to AddFilterColumn for every filter, so its contents carry over
        /// from one filter to the next.
        /// </summary>
        public override QueryBuilder BuildQueryForSyncFilters(ICriteria criteria, FilterCollection filters)
        {
            HashSet<Enum> attributes = new HashSet<Enum>();
            QueryBuilder queryBuilder = Storage.CreateQueryBuilder();

            queryBuilder += "SELECT DISTINCT ";

            foreach (IFilter filter in filters)
            {
                // Filters with no Attribute are skipped as well, so they add no column.
                if (!(filter is DateRangeFilter) && !(filter is MultiDateRangeFilter) && (filter.Attribute != null)) //Skip date range filters
                {
                    // Editable multi-filters add nothing. Plain filters and non-editable
                    // multi-filters add their column.
                    if (!(filter is MultiFilter multiFilter) || !multiFilter.IsEditable)
                    {
                        AddFilterColumn(queryBuilder, filter, filter.Entity, filter.Attribute, attributes, filter.AsAlias, filter.TableAlias, false);
                        // A multi-filter that allows an empty item also selects its
                        // AttributeOnEmpty column. That column is aliased by AsAliasOnEmpty, or by
                        // the filter's own alias when AsAliasOnEmpty is null, and true is passed
                        // where the main column passed false.
                        if (filter is MultiFilter multiFilter1 && multiFilter1.AllowEmptyItem && multiFilter1.AttributeOnEmpty != null)
                        {
                            AddFilterColumn(queryBuilder, filter, filter.Entity, multiFilter1.AttributeOnEmpty, attributes, multiFilter1.AsAliasOnEmpty ?? filter.AsAlias, filter.TableAlias, true);
                        }
                    }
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
        /// Selects one id column, qualified by the optional alias, from the derived table. DISTINCT
        /// is the default because the matter branch yields one row per matching matter-actor link,
        /// and UNION ALL keeps duplicates across branches, so the same id can appear several times.
        /// </summary>
        public override QueryBuilder BuildGetIdsQuery(Enum entity, Enum idAttributes, string alias = null, ICriteria criteria = null, bool selectDistinct = true)
        {
            QueryBuilder queryBuilder = Storage.CreateQueryBuilder();

            queryBuilder += (selectDistinct ? "SELECT DISTINCT " : "SELECT ") + Column(alias, entity, idAttributes);

            queryBuilder += "FROM (";
            BuildMainQuery(queryBuilder);
            queryBuilder += ") as mainquery";

            if ((criteria != null) && !criteria.IsEmpty)
            {
                queryBuilder += " WHERE ";
                queryBuilder += criteria.ToString(this);
            }

            return queryBuilder;
        }

        /// <summary>
        /// Builds the union body shared by every Build*Query method. Each branch is written as
        /// select, then from, then its own WHERE, then the not-deleted conditions. The not-deleted
        /// call passes false because the branch WHERE is already open, so it continues with AND.
        /// UNION ALL needs the same column count, order and compatible types in every branch, so a
        /// new report column must be added to all three select builders at the same position.
        /// </summary>
        private void BuildMainQuery(QueryBuilder queryBuilder)
        {
            AppendMatterSelect(queryBuilder);
            AppendMatterFrom(queryBuilder);
            AppendActorWhere(queryBuilder);
            // The matter branch drops rows whose actor, matter or matter-actor link is marked
            // deleted.
            AppendNotDeletedWhere(queryBuilder, new Enum[] { ConflictEntities.Actor, ConflictEntities.Matter, ConflictEntities.MatterActor }, false);
            queryBuilder += " union all ";
            AppendClientSelect(queryBuilder);
            AppendClientFrom(queryBuilder);
            AppendClientActorWhere(queryBuilder);
            // The client branch checks actor and client only. Matter is LEFT JOINed in that branch
            // and is not checked for deletion.
            AppendNotDeletedWhere(queryBuilder, new Enum[] { ConflictEntities.Actor, ConflictEntities.Client }, false);

            // The description branch is added only in name mode: it matches matter text against
            // SearchNames and has no actor to compare with ActorId.
            if (SearchNames != null)
            {
                queryBuilder += " union all ";
                AppendMatterDescSelect(queryBuilder);
                AppendMatterDescFrom(queryBuilder);
                AppendDescriptionWhere(queryBuilder);
                AppendNotDeletedWhere(queryBuilder, new Enum[] { ConflictEntities.Matter }, false);
            }
        }

        /// <summary>
        /// Appends one NOT &lt;deleted column&gt; per entity, joined with AND. With firstCondition
        /// false the text starts with AND, so the caller must already have written a WHERE with at
        /// least one condition. For example, Actor and Client give "AND NOT &lt;actor deleted&gt;
        /// AND NOT &lt;client deleted&gt;".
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


            queryBuilder += string.Join(" AND ", entities.Select(x => " NOT " + Column(x, TrackingAttributes.Deleted, true)));
        }

        /// <summary>
        /// First union branch: one row per matter-actor link. Result is the linked actor's name,
        /// and Source is the text from BuildSourceForMatterActor. For Relation, a NULL
        /// OppositeParty gives an empty string, true gives the adverse-party label and false gives
        /// the client label. RelationId casts the same flag to integer: true is 1, false is 0 and
        /// NULL stays NULL. SourceId is the literal 2. MatterType reads the JSON key named by the
        /// current UI culture's two-letter code, for example 'fr', and -&gt;&gt; yields NULL when
        /// that key is absent.
        /// </summary>
        private void AppendMatterSelect(QueryBuilder queryBuilder)
        {
            queryBuilder += "SELECT " + Column(ConflictEntities.Matter, StandardAttributes.Id, true) + " AS " + Column(StandardAttributes.Id) + ", "
                + Column(ConflictEntities.Actor, ConflictActorAttributes.Name, true) + " AS " + Column(ConflictReportAttributes.Result) + ", "
                + BuildSourceForMatterActor() + ", "
                + Column(c_ErdAlias, ConflictEntities.Actor, ConflictActorAttributes.Name) + " AS " + Column(ConflictReportAttributes.Associate) + ", "
                + 2.ToString() + " AS " + Column(ConflictReportAttributes.SourceId) + ", "
                + Column(ConflictEntities.Matter, ConflictMatterAttributes.ExternalId, true) + " AS " + Column(ConflictReportAttributes.ExternalId) + ", "
                + Column(ConflictEntities.Matter, ConflictMatterAttributes.MatterNumber, true) + " AS " + Column(ConflictReportAttributes.Number) + ", "
                + Column(ConflictEntities.Matter, ConflictMatterAttributes.Description, true) + " AS " + Column(ConflictReportAttributes.Description) + ", "
                + "CASE WHEN " + Column(ConflictEntities.MatterActor, ConflictMatterActorAttributes.OppositeParty, true) + " IS NULL THEN '' "
                + "WHEN " + Column(ConflictEntities.MatterActor, ConflictMatterActorAttributes.OppositeParty, true) + " THEN '" + ConflictStrings.AdversePartyLabel + "' "
                + "ELSE '" + ConflictStrings.ClientLabel + "' END AS " + Column(ConflictReportAttributes.Relation) + ", "
                + Column(ConflictEntities.Matter, ConflictMatterAttributes.OpenedOn, true) + " AS " + Column(ConflictReportAttributes.OpenedOn) + ", "
                + Column(ConflictEntities.Matter, ConflictMatterAttributes.ClosedOn, true) + " AS " + Column(ConflictReportAttributes.ClosedOn) + ", "
                + Column(ConflictEntities.Matter, ConflictMatterAttributes.Deleted, true) + " AS " + Column(ConflictReportAttributes.Deleted) + ", "
                + Column(ConflictEntities.Entity, StandardAttributes.Id, true) + " AS " + Column(ConflictReportAttributes.EntityId) + ", "
                + Column(ConflictEntities.Entity, ConflictEntityAttributes.Name, true) + " AS " + Column(ConflictReportAttributes.Entity) + ", "
                + Column(ConflictEntities.Actor, ConflictActorAttributes.OtherNames, true) + " AS " + Column(ConflictReportAttributes.OtherNames) + ", "
                + Column(ConflictEntities.Actor, ConflictActorAttributes.Address, true) + " AS " + Column(ConflictReportAttributes.Address) + ", "
                + Column(c_ClientActorAlias, ConflictEntities.Actor, ConflictActorAttributes.Name) + " AS " + Column(ConflictReportAttributes.Client) + ", "
                + Column(ConflictEntities.MatterActor, ConflictMatterActorAttributes.OppositeParty, true) + "::integer" + " AS " + Column(ConflictReportAttributes.RelationId) + ", "
                + Column(c_ErdAlias, ConflictEntities.Actor, StandardAttributes.Id) + " AS " + Column(ConflictReportAttributes.AssociateId) + ", "
                + Column(ConflictEntities.Relation, StandardAttributes.Id, true) + " AS " + Column(ConflictReportAttributes.RoleId) + ", "
                + string.Format("({0}::json->>'{1}')", Column("conflict.matter_type", ConflictEntities.MatterType, ConflictMatterTypeAttributes.Value), CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLower()) + " AS " + Column(ConflictReportAttributes.MatterType);
        }

        /// <summary>
        /// Joins for the matter branch. Inner joins require a matter-actor link, its actor, its
        /// relation and the actor's entity, so a matter without a link produces no row here. Matter
        /// type, associate, position, from-actor and client actor are LEFT JOINs and may be NULL.
        /// Each repeated actor or relation join has its own alias, so the unaliased references
        /// still point to the main actor and relation. The Entity columns come from the actor's
        /// entity, not from the matter.
        /// </summary>
        private void AppendMatterFrom(QueryBuilder queryBuilder)
        {
            queryBuilder += "FROM " + TableName(ConflictEntities.Matter)
                + " LEFT JOIN " + TableName(ConflictEntities.MatterType) + " ON " + Column(ConflictEntities.Matter, ConflictMatterAttributes.MatterTypeId, true) + " = " + Column(ConflictEntities.MatterType, StandardAttributes.Id, true)
                + " JOIN " + TableName(ConflictEntities.MatterActor) + " ON " + Column(ConflictEntities.Matter, StandardAttributes.Id, true) + " = " + Column(ConflictEntities.MatterActor, ConflictMatterActorAttributes.MatterId, true)
                + " JOIN " + TableName(ConflictEntities.Actor) + " ON " + Column(ConflictEntities.MatterActor, ConflictMatterActorAttributes.ActorId, true) + " = " + Column(ConflictEntities.Actor, StandardAttributes.Id, true)
                + " JOIN " + TableName(ConflictEntities.Relation) + " ON " + Column(ConflictEntities.MatterActor, ConflictMatterActorAttributes.RelationId, true) + " = " + Column(ConflictEntities.Relation, StandardAttributes.Id, true)
                + " LEFT JOIN " + TableName(ConflictEntities.Actor) + " " + c_ErdAlias + " ON " + Column(c_ErdAlias, ConflictEntities.Actor, StandardAttributes.Id) + " = " + Column(ConflictEntities.Matter, ConflictMatterAttributes.ErdId, true)
                + " JOIN " + TableName(ConflictEntities.Entity) + " ON " + Column(ConflictEntities.Actor, ConflictActorAttributes.EntityId, true) + " = " + Column(ConflictEntities.Entity, StandardAttributes.Id, true)
                + " LEFT JOIN " + TableName(ConflictEntities.Relation) + " " + c_PositionAlias + " ON " + Column(c_PositionAlias, ConflictEntities.Relation, StandardAttributes.Id) + " = " + Column(ConflictEntities.MatterActor, ConflictMatterActorAttributes.PositionId, true)
                + " LEFT JOIN " + TableName(ConflictEntities.Actor) + " " + c_FromActorAlias + " ON " + Column(c_FromActorAlias, ConflictEntities.Actor, StandardAttributes.Id) + " = " + Column(ConflictEntities.MatterActor, ConflictMatterActorAttributes.FromActorId, true)
                + " LEFT JOIN " + TableName(ConflictEntities.Actor) + " " + c_ClientActorAlias + " ON " + Column(c_ClientActorAlias, ConflictEntities.Actor, StandardAttributes.Id) + " = " + Column(ConflictEntities.Matter, ConflictMatterAttributes.ClientActorId, true);
        }

        /// <summary>
        /// WHERE for the matter branch. In name mode, every term must occur in the actor's search
        /// string: the terms are joined with AND, and each is passed as a parameter wrapped in %
        /// and run through unaccent. For example, two terms A and B give "ILIKE unaccent('%A%') AND
        /// ILIKE unaccent('%B%')". In actor mode, both the actor's ExternalId and its EntityId must
        /// match.
        /// </summary>
        private void AppendActorWhere(QueryBuilder queryBuilder)
        {
            queryBuilder += "WHERE ";

            if (SearchNames != null)
            {
                // unaccent is applied to the pattern parameter only, not to the SearchString
                // column.
                queryBuilder += string.Join(" AND ", SearchNames.Select(x => (Column(ConflictEntities.Actor, ConflictActorAttributes.SearchString, true) + " ILIKE unaccent(" + queryBuilder.FormatParam("%" + x + "%", false) + ")")));

                // Null and empty exclusion arrays both leave the condition out.
                if (ExcludeMatterIds != null && ExcludeMatterIds.Any())
                {
                    queryBuilder += " AND ";
                    AppendExcludeMatter(queryBuilder);
                }
            }
            else
            {
                queryBuilder += Column(ConflictEntities.Actor, ConflictActorAttributes.ExternalId, true) + " = " + queryBuilder.FormatParam(ActorId, false);
                queryBuilder += " AND ";
                queryBuilder += Column(ConflictEntities.Actor, ConflictActorAttributes.EntityId, true) + " = " + queryBuilder.FormatParam(EntityId, false);
                if (ExcludeMatterIds != null && ExcludeMatterIds.Any())
                {
                    queryBuilder += " AND ";
                    AppendExcludeMatter(queryBuilder);
                }
            }
        }

        /// <summary>
        /// Excludes matters by internal id through a subquery that maps the caller's external ids
        /// within EntityId. For example, ExcludeMatterIds [10, 11] with EntityId 4 removes the
        /// matters of entity 4 whose ExternalId is 10 or 11, while a matter with ExternalId 10 in
        /// entity 5 stays.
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
        /// WHERE for the client branch. In name mode, each term must match either the client
        /// actor's search string or the Name of the c_ClientRespondantAlias actor, so the term is
        /// passed twice as a parameter. Each OR pair is in parentheses so it is evaluated before
        /// the AND that joins the terms. Actor mode uses the same ExternalId and EntityId pair as
        /// the matter branch.
        /// </summary>
        private void AppendClientActorWhere(QueryBuilder queryBuilder)
        {
            queryBuilder += "WHERE ";

            if (SearchNames != null)
            {
                queryBuilder += string.Join(" AND ", SearchNames.Select(x => $"({Column(ConflictEntities.Actor, ConflictActorAttributes.SearchString, true)} ILIKE unaccent(" + queryBuilder.FormatParam($"%{x}%", false) + $") OR {Column(c_ClientRespondantAlias, ConflictEntities.Actor, ConflictActorAttributes.Name)} ILIKE unaccent(" + queryBuilder.FormatParam($"%{x}%", false) + $"))"));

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
        /// Follows the same pattern as AppendExcludeMatter on the client table: external ids within
        /// EntityId are mapped to client ids, and those clients are dropped.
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

        /// <summary>
        /// Second union branch: one row per client, or one per matter whose ClientActorId is that
        /// client's actor. With a respondent linked, Result and Source show the respondent's name
        /// and label; otherwise they show the client's own name and the client label. OpenedOn and
        /// ClosedOn are NULL, Deleted is false, RelationId and RoleId are 0 and SourceId is 3, so
        /// the columns line up with the matter branch. Number and MatterType come from the joined
        /// matter and are NULL for a client without matters.
        /// </summary>
        private void AppendClientSelect(QueryBuilder queryBuilder)
        {
            queryBuilder += "SELECT " + Column(ConflictEntities.Client, StandardAttributes.Id, true) + " AS " + Column(StandardAttributes.Id) + ", "
                + $"CASE WHEN {Column(c_ClientRespondantAlias, ConflictEntities.Actor, StandardAttributes.Id)} IS NULL THEN {Column(ConflictEntities.Actor, ConflictActorAttributes.Name, true)} ELSE {Column(c_ClientRespondantAlias, ConflictEntities.Actor, ConflictActorAttributes.Name)} END AS {Column(ConflictReportAttributes.Result)}, "
                + $"CASE WHEN {Column(c_ClientRespondantAlias, ConflictEntities.Actor, StandardAttributes.Id)} IS NULL THEN '{ConflictStrings.ClientLabel}' " +
                $"ELSE '{ConflictStrings.ClientRespondantLabel}' END AS {Column(ConflictReportAttributes.Source)}, "
                + Column(c_ErcAlias, ConflictEntities.Actor, ConflictActorAttributes.Name) + " AS " + Column(ConflictReportAttributes.Associate) + ", "
                + 3.ToString() + " AS " + Column(ConflictReportAttributes.SourceId) + ", "
                + Column(ConflictEntities.Client, ConflictClientAttributes.ExternalId, true) + " AS " + Column(ConflictReportAttributes.ExternalId) + ", "
                + Column(ConflictEntities.Matter, ConflictMatterAttributes.MatterNumber, true) + " AS " + Column(ConflictReportAttributes.Number) + ", "
                + Column(ConflictEntities.Actor, ConflictActorAttributes.Name, true) + " AS " + Column(ConflictReportAttributes.Description) + ", "
                + "'" + ConflictStrings.ClientLabel + "' AS " + Column(ConflictReportAttributes.Relation) + ", "
                + "NULL AS " + Column(ConflictReportAttributes.OpenedOn) + ", "
                + "NULL AS " + Column(ConflictReportAttributes.ClosedOn) + ", "
                + "false AS " + Column(ConflictReportAttributes.Deleted) + ", "
                + Column(ConflictEntities.Entity, StandardAttributes.Id, true) + " AS " + Column(ConflictReportAttributes.EntityId) + ", "
                + Column(ConflictEntities.Entity, ConflictEntityAttributes.Name, true) + " AS " + Column(ConflictReportAttributes.Entity) + ", "
                + Column(ConflictEntities.Actor, ConflictActorAttributes.OtherNames, true) + " AS " + Column(ConflictReportAttributes.OtherNames) + ", "
                + Column(ConflictEntities.Actor, ConflictActorAttributes.Address, true) + " AS " + Column(ConflictReportAttributes.Address) + ", "
                + Column(ConflictEntities.Actor, ConflictActorAttributes.Name, true) + " AS " + Column(ConflictReportAttributes.Client) + ", "
                + "0 AS " + Column(ConflictReportAttributes.RelationId) + ", "
                + Column(c_ErcAlias, ConflictEntities.Actor, StandardAttributes.Id) + " AS " + Column(ConflictReportAttributes.AssociateId) + ", "
                + "0 AS " + Column(ConflictReportAttributes.RoleId) + ", "
                + string.Format("({0}::json->>'{1}')", Column("conflict.matter_type", ConflictEntities.MatterType, ConflictMatterTypeAttributes.Value), CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLower()) + " AS " + Column(ConflictReportAttributes.MatterType);
        }

        /// <summary>
        /// Joins for the client branch, starting from the actor. The actor must be a client and
        /// must belong to an entity. The associate, the respondent, the actor's matters and their
        /// matter types are optional. A client with three matters therefore yields three rows.
        /// </summary>
        private void AppendClientFrom(QueryBuilder queryBuilder)
        {
            queryBuilder += "FROM ";
            queryBuilder += TableName(ConflictEntities.Actor);
            queryBuilder += "JOIN " + TableName(ConflictEntities.Client) + " ON " + Column(ConflictEntities.Client, ConflictClientAttributes.ActorId, true) + " = " + Column(ConflictEntities.Actor, StandardAttributes.Id, true);
            queryBuilder += "LEFT JOIN " + TableName(ConflictEntities.Actor) + " " + c_ErcAlias + " ON " + Column(c_ErcAlias, ConflictEntities.Actor, StandardAttributes.Id) + " = " + Column(ConflictEntities.Client, ConflictClientAttributes.ErcId, true);
            queryBuilder += "JOIN " + TableName(ConflictEntities.Entity) + " ON " + Column(ConflictEntities.Entity, StandardAttributes.Id, true) + " = " + Column(ConflictEntities.Actor, ConflictActorAttributes.EntityId, true);
            queryBuilder += "LEFT JOIN " + TableName(ConflictEntities.Actor) + " " + c_ClientRespondantAlias + " ON " + Column(c_ClientRespondantAlias, ConflictEntities.Actor, StandardAttributes.Id) + " = " + Column(ConflictEntities.Client, ConflictClientAttributes.RespondantId, true);
            queryBuilder += "LEFT JOIN " + TableName(ConflictEntities.Matter) + " ON " + Column(ConflictEntities.Matter, ConflictMatterAttributes.ClientActorId, true) + " = " + Column(ConflictEntities.Actor, StandardAttributes.Id, true);
            queryBuilder += "LEFT JOIN " + TableName(ConflictEntities.MatterType) + " ON " + Column(ConflictEntities.Matter, ConflictMatterAttributes.MatterTypeId, true) + " = " + Column(ConflictEntities.MatterType, StandardAttributes.Id, true);
        }

        /// <summary>
        /// Third union branch, built only in name mode, which matches matters by their own text.
        /// Result and Description are both the matter description, Source is the matter-description
        /// label and SourceId is 2, as in the matter-party branch. The actor-only columns
        /// OtherNames, Address and RelationId are NULL, and RoleId is 0.
        /// </summary>
        private void AppendMatterDescSelect(QueryBuilder queryBuilder)
        {
            queryBuilder += "SELECT " + Column(ConflictEntities.Matter, StandardAttributes.Id, true) + " AS " + Column(StandardAttributes.Id) + ", "
                + Column(ConflictEntities.Matter, ConflictMatterAttributes.Description, true) + " AS " + Column(ConflictReportAttributes.Result) + ", "
                + "'" + ConflictStrings.MatterDescriptionLabel + "' AS " + Column(ConflictReportAttributes.Source) + ", "
                + Column(c_ErdAlias, ConflictEntities.Actor, ConflictActorAttributes.Name) + " AS " + Column(ConflictReportAttributes.Associate) + ", "
                + 2.ToString() + " AS " + Column(ConflictReportAttributes.SourceId) + ", "
                + Column(ConflictEntities.Matter, ConflictMatterAttributes.ExternalId, true) + " AS " + Column(ConflictReportAttributes.ExternalId) + ", "
                + Column(ConflictEntities.Matter, ConflictMatterAttributes.MatterNumber, true) + " AS " + Column(ConflictReportAttributes.Number) + ", "
                + Column(ConflictEntities.Matter, ConflictMatterAttributes.Description, true) + " AS " + Column(ConflictReportAttributes.Description) + ", "
                + "''" + Column(ConflictReportAttributes.Relation) + ", "
                + Column(ConflictEntities.Matter, ConflictMatterAttributes.OpenedOn, true) + " AS " + Column(ConflictReportAttributes.OpenedOn) + ", "
                + Column(ConflictEntities.Matter, ConflictMatterAttributes.ClosedOn, true) + " AS " + Column(ConflictReportAttributes.ClosedOn) + ", "
                + Column(ConflictEntities.Matter, ConflictMatterAttributes.Deleted, true) + " AS " + Column(ConflictReportAttributes.Deleted) + ", "
                + Column(ConflictEntities.Entity, StandardAttributes.Id, true) + " AS " + Column(ConflictReportAttributes.EntityId) + ", "
                + Column(ConflictEntities.Entity, ConflictEntityAttributes.Name, true) + " AS " + Column(ConflictReportAttributes.Entity) + ", "
                + "NULL AS " + Column(ConflictReportAttributes.OtherNames) + ", "
                + "NULL AS " + Column(ConflictReportAttributes.Address) + ", "
                + Column(c_ClientActorAlias, ConflictEntities.Actor, ConflictActorAttributes.Name) + " AS " + Column(ConflictReportAttributes.Client) + ", "
                + "NULL AS " + Column(ConflictReportAttributes.RelationId) + ", "
                + Column(c_ErdAlias, ConflictEntities.Actor, StandardAttributes.Id) + " AS " + Column(ConflictReportAttributes.AssociateId) + ", "
                + "0 AS " + Column(ConflictReportAttributes.RoleId) + ", "
                + string.Format("({0}::json->>'{1}')", Column("conflict.matter_type", ConflictEntities.MatterType, ConflictMatterTypeAttributes.Value), CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLower()) + " AS " + Column(ConflictReportAttributes.MatterType);
        }

        /// <summary>
        /// Joins for the description branch. Here Entity comes from the matter's own EntityId,
        /// unlike the party branch, which takes it from the actor. Associate, client actor and
        /// matter type are optional.
        /// </summary>
        private void AppendMatterDescFrom(QueryBuilder queryBuilder)
        {
            queryBuilder += "FROM ";
            queryBuilder += TableName(ConflictEntities.Matter);
            queryBuilder += "LEFT JOIN " + TableName(ConflictEntities.Actor) + " " + c_ErdAlias + " ON " + Column(c_ErdAlias, ConflictEntities.Actor, StandardAttributes.Id) + " = " + Column(ConflictEntities.Matter, ConflictMatterAttributes.ErdId, true);
            queryBuilder += "JOIN " + TableName(ConflictEntities.Entity) + " ON " + Column(ConflictEntities.Entity, StandardAttributes.Id, true) + " = " + Column(ConflictEntities.Matter, ConflictMatterAttributes.EntityId, true);
            queryBuilder += "LEFT JOIN " + TableName(ConflictEntities.Actor) + " " + c_ClientActorAlias + " ON " + Column(c_ClientActorAlias, ConflictEntities.Actor, StandardAttributes.Id) + " = " + Column(ConflictEntities.Matter, ConflictMatterAttributes.ClientActorId, true);
            queryBuilder += "LEFT JOIN " + TableName(ConflictEntities.MatterType) + " ON " + Column(ConflictEntities.Matter, ConflictMatterAttributes.MatterTypeId, true) + " = " + Column(ConflictEntities.MatterType, StandardAttributes.Id, true);
        }
        /// <summary>
        /// Every term must occur in the matter's search string, using the same ILIKE and unaccent
        /// pattern as the actor search. The matter exclusion list applies here too, so an excluded
        /// matter drops out of both matter branches. SearchNames is read without a null check
        /// because BuildMainQuery calls this method only in name mode.
        /// </summary>
        private void AppendDescriptionWhere(QueryBuilder queryBuilder)
        {
            queryBuilder += "WHERE ";

            queryBuilder += string.Join(" AND ", SearchNames.Select(x => Column(ConflictEntities.Matter, ConflictMatterAttributes.SearchString, true) + " ILIKE unaccent(" + queryBuilder.FormatParam("%" + x + "%", false) + ")"));
            if (ExcludeMatterIds != null && ExcludeMatterIds.Any())
            {
                queryBuilder += " AND ";
                AppendExcludeMatter(queryBuilder);
            }
        }

        /// <summary>
        /// An empty descriptor orders rows by Result, then Number, then Source. ASC follows only
        /// Source, but ascending is the SQL default, so all three sort ascending. A non-empty
        /// descriptor replaces this default entirely.
        /// </summary>
        private void AppendOrderBy(QueryBuilder queryBuilder, SortDescriptor sortDescriptor)
        {
            //Sort by result first


            if (sortDescriptor.Count == 0)
            {
                queryBuilder += "ORDER BY " + Column(ConflictReportAttributes.Result) + ", " + Column(ConflictReportAttributes.Number) + ", " + Column(ConflictReportAttributes.Source) + " ASC ";
            }
            else
            {
                AppendSortExpression(queryBuilder, null, sortDescriptor);
            }
        }

        /// <summary>
        /// Builds the Source expression for matter-party rows from the matter label, the relation
        /// description, the position description and the from-actor name. Relation and position
        /// descriptions are JSON values read by the UI language key. With neither a position nor a
        /// from-actor, the result is "label - R"; with a position only, "label - R - P"; with a
        /// from-actor A only, "label - R(A)"; with both, "label - R - P(A)". In PostgreSQL, a
        /// missing language key gives NULL, and || with NULL makes the whole Source NULL.
        /// </summary>
        private string BuildSourceForMatterActor()
        {
            // Assemble appropriate Source statement for MatterActor

            return "CASE WHEN " + Column(c_PositionAlias, ConflictEntities.Relation, ConflictRelationAttributes.Description) + " IS NULL AND " + Column(c_FromActorAlias, ConflictEntities.Actor, ConflictActorAttributes.Name) + " IS NULL " +
                        $"THEN '{ConflictStrings.MatterLabel} - ' || ({string.Format("{0}::json->>'{1}'", Column(ConflictEntities.Relation, ConflictRelationAttributes.Description, true), CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLower())})" +
                        $" WHEN {Column(c_FromActorAlias, ConflictEntities.Actor, ConflictActorAttributes.Name)} IS NULL " +
                        $"THEN '{ConflictStrings.MatterLabel} - ' || ({string.Format("{0}::json->>'{1}'", Column(ConflictEntities.Relation, ConflictRelationAttributes.Description, true), CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLower())}) || " +
                                string.Format("' - ' || ({0}::json->>'{1}')", Column(c_PositionAlias, ConflictEntities.Relation, ConflictRelationAttributes.Description), CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLower()) +
                        $" WHEN {Column(c_PositionAlias, ConflictEntities.Relation, ConflictRelationAttributes.Description)} IS NULL " +
                        $"THEN '{ConflictStrings.MatterLabel} - ' || ({string.Format("{0}::json->>'{1}'", Column(ConflictEntities.Relation, ConflictRelationAttributes.Description, true), CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLower())}) || " +
                                string.Format("'(' || {0} || ')'", Column(c_FromActorAlias, ConflictEntities.Actor, ConflictActorAttributes.Name)) +
                        " ELSE " +
                        $"'{ConflictStrings.MatterLabel} - ' || ({string.Format("{0}::json->>'{1}'", Column(ConflictEntities.Relation, ConflictRelationAttributes.Description, true), CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLower())}) || " +
                                string.Format("' - ' || ({0}::json->>'{1}') ||", Column(c_PositionAlias, ConflictEntities.Relation, ConflictRelationAttributes.Description), CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLower()) +
                                string.Format("'(' || {0} || ')'", Column(c_FromActorAlias, ConflictEntities.Actor, ConflictActorAttributes.Name)) +
                        " END " +
                        " AS " + Column(ConflictReportAttributes.Source);
        }
    }
}
