/*
 * Builds PostgreSQL text for an actor–matter report. BuildVirtualTableQuery produces a
 * parenthesized derived table aliased amr, and the load, count and attribute queries each select
 * from it and append the same optional WHERE from the criteria. When IncludeEmployees is false,
 * the derived table has one row per matter_actor link, with its relation arrays as stored. When it
 * is true, link rows, colleague rows and a row for every non-deleted employee on every matter are
 * unioned, then grouped back to one row per actor and matter. IncludeEmployees is read each time a
 * query is built, so it must be set before calling a Build method.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;

using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;

#endregion

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Report accessor whose derived-table column aliases all start with amr_, the same prefix
    /// handed to the base constructor and to ConstructMappings.
    /// </summary>
    internal class DAActorMatterReport : DataAccessCollector
    {
        public DAActorMatterReport(Storage.DbStorage storage) :
            base(storage, "amr", typeof(ActorMatterReportAttributes))
        {
            ConstructMappings("amr", typeof(ActorMatterReportAttributes));
        }
        /// <summary>
        /// Chooses between the two derived-table shapes. When on, employees appear on matters they
        /// have no link row for, and the four relation columns are rebuilt by aggregation instead
        /// of read as stored.
        /// </summary>
        public bool IncludeEmployees { get; set; }


        /// <summary>
        /// A WHERE is added only for non-null, non-empty criteria; otherwise the query is
        /// unfiltered. The WHERE follows the derived table, so with IncludeEmployees on it filters
        /// the grouped rows, not the individual union rows.
        /// </summary>
        protected override void AppendWhereCriteria(QueryBuilder queryBuilder, ICriteria criteria)
        {
            if (criteria != null && !criteria.IsEmpty)
            {
                queryBuilder += " WHERE ";
                queryBuilder += criteria.ToString(this);
            }
        }

        /// <summary>
        /// Full-row load: every column of the derived table, filtered, sorted and paged.
        /// </summary>
        public override QueryBuilder BuildLoadQuery(ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            QueryBuilder queryBuilder = Storage.CreateQueryBuilder();
            queryBuilder += "SELECT * ";
            queryBuilder += " FROM ";
            queryBuilder += BuildVirtualTableQuery();
            AppendWhereCriteria(queryBuilder, criteria);
            // An empty sort descriptor falls back to newest MatterStart first. A non-empty one
            // replaces that default entirely rather than adding to it.
            if (sortDescriptor.Count == 0)
            {
                queryBuilder += "ORDER BY " + Column(ActorMatterReportAttributes.MatterStart) + " DESC";
            } else
            {
                AppendSortExpression(queryBuilder, null, sortDescriptor);
            }
            // Paging goes after ORDER BY, so offset and limit apply to the sorted result.
            AppendOffsetLimit(queryBuilder, offset, limit, useCTE: false);
            return queryBuilder;
        }

        /// <summary>
        /// Same derived table and criteria, with no ORDER BY or paging, so the total matches the
        /// rows BuildLoadQuery pages through.
        /// </summary>
        public override QueryBuilder BuildCountQuery(ICriteria criteria)
        {
            QueryBuilder queryBuilder = Storage.CreateQueryBuilder();
            queryBuilder += "SELECT COUNT(*) ";
            queryBuilder += " FROM ";
            queryBuilder += BuildVirtualTableQuery();
            AppendWhereCriteria(queryBuilder, criteria);
            return queryBuilder;
        }


        /// <summary>
        /// Like BuildLoadQuery, but selects only the requested attributes, each mapped to its
        /// column and joined with commas.
        /// </summary>
        public override QueryBuilder BuildAttributeQuery(IEnumerable<Enum> attributes, ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            QueryBuilder queryBuilder = Storage.CreateQueryBuilder();
            queryBuilder += "SELECT ";
            queryBuilder += string.Join(", ", attributes.Select(x => Column(x)));
            queryBuilder += " FROM ";
            queryBuilder += BuildVirtualTableQuery();
            AppendWhereCriteria(queryBuilder, criteria);
            // Sorting and paging follow the same rules as BuildLoadQuery, so both queries page the
            // same rows for the same arguments.
            if (sortDescriptor.Count == 0)
            {
                queryBuilder += "ORDER BY  " + Column(ActorMatterReportAttributes.MatterStart) + " DESC";
            } else
            {
                AppendSortExpression(queryBuilder, null, sortDescriptor);
            }
            AppendOffsetLimit(queryBuilder, offset, limit, useCTE: false);
            return queryBuilder;
        }





        /// <summary>
        /// Returns the parenthesized derived-table text, aliased amr, that every Build query places
        /// after FROM.
        /// </summary>
        public override string BuildVirtualTableQuery()
        {
            QueryBuilder queryBuilder = Storage.CreateQueryBuilder();
            if (IncludeEmployees)
            {
                // The outer SELECT groups the union of three sources by every scalar column and
                // collapses the four relation columns with array_agg(DISTINCT). Example: actor A
                // linked to matter M with relation types {2,3} and empty classification and
                // relation id arrays gives 2×1×1×3 = 6 link rows. If A is also a non-deleted
                // employee, the third source adds a row with type 0. Grouping then leaves one row
                // whose relation types are the distinct values 0, 2 and 3.
                queryBuilder += "(SELECT amr_actorid, amr_matterid, ";
                queryBuilder += "amr_actorname , amr_matternumber , amr_matterisrestricted, amr_matterstart, amr_matterend, amr_matterstate, amr_infobureauid, amr_matterTypeRestrictionIds, array_agg(DISTINCT amr_relationstype) AS amr_relationstype, array_agg(DISTINCT amr_relationsclassitemids) AS amr_relationsclassitemids , array_agg(DISTINCT amr_relationsclassdefids) AS amr_relationsclassdefids, array_agg(DISTINCT amr_relationsids) AS amr_relationsids, amr_lastactivitydate, amr_parentmatterid, amr_parentmatternumber";
                queryBuilder += "FROM ";
                queryBuilder += "( SELECT ";
                // First source: every matter_actor link with its actor and matter details,
                // expanded by the unnest calls below.
                queryBuilder += "indexed_data.matter_actor.actor_id AS amr_actorid, ";
                queryBuilder += "indexed_data.actor.name AS amr_actorname, ";
                queryBuilder += "indexed_data.matter_actor.matter_id AS amr_matterid, ";
                queryBuilder += "indexed_data.matter.number AS amr_matternumber, ";
                queryBuilder += "indexed_data.matter.is_restricted AS amr_matterisrestricted, ";
                queryBuilder += "indexed_data.matter.start_date AS amr_matterstart, ";
                queryBuilder += "indexed_data.matter.end_date AS amr_matterend, ";
                queryBuilder += "indexed_data.matter.state AS amr_matterstate, ";
                queryBuilder += "indexed_data.matter.infobureau_id AS amr_infobureauid, ";
                queryBuilder += "indexed_data.matter.type_restriction_ids AS amr_matterTypeRestrictionIds, ";
                queryBuilder += "unnested_relationstype AS amr_relationstype, ";
                queryBuilder += "unnested_relationsclassitemids AS amr_relationsclassitemids, ";
                queryBuilder += "unnested_relationsclassdefids AS amr_relationsclassdefids, ";
                // Cast to text so this column matches the text forms of arrays produced by the
                // other two union sources.
                queryBuilder += "unnested_relationsids::TEXT AS amr_relationsids, ";
                // Latest activity start date on the matter, via a correlated subquery; NULL when
                // the matter has no activity. Every source repeats this expression, so all rows of
                // a matter carry the same value into the grouping.
                queryBuilder += "( SELECT MAX(indexed_data.activity.start_date)";
                queryBuilder += " FROM indexed_data.activity ";
                queryBuilder += " WHERE indexed_data.activity.matter_id = indexed_data.matter.id ";
                queryBuilder += ") as amr_lastactivitydate, ";
                // The parent comes through business.matter: bm is the matter's own row and pm its
                // parent. Both are LEFT JOINed, so a matter with no parent or no business row
                // keeps its row with NULLs here.
                queryBuilder += "pm.id AS amr_parentmatterid, ";
                queryBuilder += "pm.matter_number AS amr_parentmatternumber ";
                queryBuilder += "FROM ";
                queryBuilder += "indexed_data.matter_actor ";
                queryBuilder += "JOIN indexed_data.actor ON indexed_data.actor.id = indexed_data.matter_actor.actor_id ";
                queryBuilder += "JOIN indexed_data.matter ON indexed_data.matter.id = indexed_data.matter_actor.matter_id ";
                queryBuilder += "LEFT JOIN business.matter bm ON bm.id = indexed_data.matter.id ";
                // The trailing comma makes the following unnest calls implicit cross joins, so
                // each link row expands to the product of its four unnested arrays.
                queryBuilder += "LEFT JOIN business.matter pm ON pm.id = bm.parent_id, ";
                queryBuilder += "unnest(indexed_data.matter_actor.relation_types) AS unnested_relationstype, ";
                // An empty or NULL array is swapped for {-1} because unnest of an empty or NULL
                // array yields no rows, and the cross join would then drop the whole link row.
                queryBuilder += "unnest(CASE WHEN indexed_data.matter_actor.classification_item_ids <> '{}' AND indexed_data.matter_actor.classification_item_ids IS NOT NULL THEN indexed_data.matter_actor.classification_item_ids ELSE '{-1}'::int[] END) AS unnested_relationsclassitemids, ";
                queryBuilder += "unnest(CASE WHEN indexed_data.matter_actor.classification_def_ids <> '{}' AND indexed_data.matter_actor.classification_def_ids IS NOT NULL THEN indexed_data.matter_actor.classification_def_ids ELSE '{-1}'::int[] END) AS unnested_relationsclassdefids, ";
                // The relation ids placeholder has three elements, so an empty relation_ids
                // expands the link into three rows holding '0', NULL and NULL.
                queryBuilder += "unnest(CASE WHEN indexed_data.matter_actor.relation_ids <> '{}' AND indexed_data.matter_actor.relation_ids IS NOT NULL THEN indexed_data.matter_actor.relation_ids ELSE  ARRAY [ '0',  NULL,  NULL] END) AS unnested_relationsids ";
                queryBuilder += "UNION ALL ";
                //Second Subquery
                queryBuilder += "SELECT colleague_actor.id AS amr_actorid, ";
                queryBuilder += "colleague_actor.name AS amr_actorname, ";
                queryBuilder += "indexed_data.matter.id AS amr_matterid, ";
                queryBuilder += "indexed_data.matter.number AS amr_matternumber, ";
                queryBuilder += "indexed_data.matter.is_restricted AS amr_matterisrestricted, ";
                queryBuilder += "indexed_data.matter.start_date AS amr_matterstart, ";
                queryBuilder += "indexed_data.matter.end_date AS amr_matterend, ";
                queryBuilder += "indexed_data.matter.state AS amr_matterstate, ";
                queryBuilder += "indexed_data.matter.infobureau_id AS amr_infobureauid, ";
                queryBuilder += "indexed_data.matter.type_restriction_ids AS amr_matterTypeRestrictionIds, ";
                queryBuilder += "1 AS amr_relationstype, ";
                // The colleague role comes from the LEFT JOINed classitem2; with no role item, the
                // item and definition ids fall back to 0 instead of NULL.
                queryBuilder += "CASE WHEN  classitem2.id is NULL THEN 0 ELSE classitem2.id END  AS amr_relationsclassitemids, ";
                queryBuilder += "CASE WHEN classitem2.classification_def_id is NULL THEN 0 ELSE classitem2.classification_def_id END  AS amr_relationsclassdefids, ";
                // A text array of 1, the role value and the intervenor's actor id; a missing role
                // leaves the middle slot NULL.
                queryBuilder += "ARRAY[ 1,  classitem2.value,  business.intervenor.actor_id]::text AS amr_relationsids,";
                queryBuilder += "( SELECT MAX(indexed_data.activity.start_date)";
                queryBuilder += " FROM indexed_data.activity ";
                queryBuilder += " WHERE indexed_data.activity.matter_id = indexed_data.matter.id ";
                queryBuilder += ") as amr_lastactivitydate, ";
                queryBuilder += "pm.id AS amr_parentmatterid, ";
                queryBuilder += "pm.matter_number AS amr_parentmatternumber ";
                queryBuilder += "FROM indexed_data.actor AS colleague_actor ";
                // The CROSS JOIN is narrowed by the next join, which requires intervenor.matter_id
                // to equal the matter id.
                queryBuilder += "CROSS JOIN indexed_data.matter ";
                queryBuilder += "JOIN business.intervenor ON business.intervenor.matter_id = indexed_data.matter.id ";
                queryBuilder += "JOIN list.classification_item_link AS classitemlink1 ON classitemlink1.object_id = business.intervenor.id AND classitemlink1.object_class_id = 192 ";
                queryBuilder += "JOIN list.classification_item AS classitem1 ON classitemlink1.classification_item_id = classitem1.id AND classitem1.system_id = 1 ";
                queryBuilder += "JOIN indexed_data.actor AS red_actor ON red_actor.id = business.intervenor.actor_id ";
                queryBuilder += "JOIN business.employee AS red_employee ON red_employee.actor_id = red_actor.id ";
                queryBuilder += "JOIN business.employee AS colleague_employee ON colleague_employee.actor_id = colleague_actor.id ";
                queryBuilder += "JOIN business.colleague ON business.colleague.employee_id = colleague_employee.id AND business.colleague.colleague_of_id = red_employee.id ";
                queryBuilder += "LEFT JOIN list.classification_item AS classitem2 ON classitem2.id = business.colleague.role_id ";
                queryBuilder += "LEFT JOIN business.matter bm ON bm.id = indexed_data.matter.id ";
                queryBuilder += "LEFT JOIN business.matter pm ON pm.id = bm.parent_id ";
                queryBuilder += "WHERE business.colleague.deleted=false ";
                //Third Subquery 
                queryBuilder += "UNION ALL ";
                //Select non-actor employee
                queryBuilder += "SELECT indexed_data.actor.id AS amr_actorid, ";
                queryBuilder += "indexed_data.actor.name AS amr_actorname, ";
                queryBuilder += "indexed_data.matter.id AS amr_matterid, ";
                queryBuilder += "indexed_data.matter.number AS amr_matternumber, ";
                queryBuilder += "indexed_data.matter.is_restricted AS amr_matterisrestricted, ";
                queryBuilder += "indexed_data.matter.start_date AS amr_matterstart, ";
                queryBuilder += "indexed_data.matter.end_date AS amr_matterend, ";
                queryBuilder += "indexed_data.matter.state AS amr_matterstate, ";
                queryBuilder += "indexed_data.matter.infobureau_id AS amr_infobureauid, ";
                queryBuilder += "indexed_data.matter.type_restriction_ids AS amr_matterTypeRestrictionIds, ";
                queryBuilder += "0 AS amr_relationstype, ";
                queryBuilder += "-1 AS amr_relationsclassitemids, ";
                queryBuilder += "-1 AS amr_relationsclassdefids, ";
                queryBuilder += "ARRAY[ 0,  NULL,  NULL]::text AS amr_relationsids, ";
                queryBuilder += "( SELECT MAX(indexed_data.activity.start_date)";
                queryBuilder += " FROM indexed_data.activity ";
                queryBuilder += " WHERE indexed_data.activity.matter_id = indexed_data.matter.id ";
                queryBuilder += ") as amr_lastactivitydate, ";
                queryBuilder += "pm.id AS amr_parentmatterid, ";
                queryBuilder += "pm.matter_number AS amr_parentmatternumber ";
                queryBuilder += "FROM business.employee ";
                queryBuilder += "JOIN indexed_data.actor ON indexed_data.actor.id=business.employee.actor_id ";
                queryBuilder += "CROSS JOIN indexed_data.matter ";
                queryBuilder += "LEFT JOIN business.matter bm ON bm.id = indexed_data.matter.id ";
                queryBuilder += "LEFT JOIN business.matter pm ON pm.id = bm.parent_id ";
                queryBuilder += "WHERE business.employee.deleted=false ";
                queryBuilder += ") as amr"; //End of 3rd Subquery
                // Groups by thirteen attributes, one for each non-aggregated column of the outer
                // SELECT; PostgreSQL requires every such column to be grouped.
                queryBuilder += "GROUP BY " + Column(ActorMatterReportAttributes.ActorId) + ", " + Column(ActorMatterReportAttributes.ActorName) + ", " + Column(ActorMatterReportAttributes.MatterId)
                    + ", " + Column(ActorMatterReportAttributes.MatterIsRestricted) + ", " + Column(ActorMatterReportAttributes.MatterNumber) + ", " + Column(ActorMatterReportAttributes.MatterStart)
                    + ", " + Column(ActorMatterReportAttributes.MatterEnd) + ", " + Column(ActorMatterReportAttributes.MatterState) + ", " + Column(ActorMatterReportAttributes.MatterTypeRestrictionIds)
                    + ", " + Column(ActorMatterReportAttributes.LastActivityDate) + ", " + Column(ActorMatterReportAttributes.ParentMatterId) + ", " + Column(ActorMatterReportAttributes.InfoBureauId)
                    + ", " + Column(ActorMatterReportAttributes.ParentMatterNumber);
                queryBuilder += ") as amr"; //END
            } else
            {
                // Without employees: one row per matter_actor link, with the stored relation
                // arrays passed through, no unnesting and no grouping.
                queryBuilder += "(SELECT ";
                queryBuilder += "indexed_data.matter_actor.actor_id AS amr_actorid, ";
                queryBuilder += "indexed_data.actor.name AS amr_actorname, ";
                queryBuilder += "indexed_data.matter_actor.matter_id AS amr_matterid, ";
                queryBuilder += "indexed_data.matter.number AS amr_matternumber, ";
                queryBuilder += "indexed_data.matter.is_restricted AS amr_matterisrestricted, ";
                queryBuilder += "indexed_data.matter.start_date AS amr_matterstart, ";
                queryBuilder += "indexed_data.matter.end_date AS amr_matterend, ";
                queryBuilder += "indexed_data.matter.state AS amr_matterstate, ";
                queryBuilder += "indexed_data.matter.infobureau_id AS amr_infobureauid, ";
                queryBuilder += "indexed_data.matter.type_restriction_ids AS amr_matterTypeRestrictionIds, ";
                queryBuilder += "indexed_data.matter_actor.relation_types AS amr_relationstype, ";
                queryBuilder += "indexed_data.matter_actor.classification_item_ids AS amr_relationsclassitemids, ";
                queryBuilder += "indexed_data.matter_actor.classification_def_ids AS amr_relationsclassdefids, ";
                queryBuilder += "indexed_data.matter_actor.relation_ids AS amr_relationsids, ";
                queryBuilder += "( SELECT MAX(indexed_data.activity.start_date)";
                queryBuilder += " FROM indexed_data.activity ";
                queryBuilder += " WHERE indexed_data.activity.matter_id = indexed_data.matter.id ";
                queryBuilder += ") as amr_lastactivitydate, ";
                queryBuilder += "pm.id AS amr_parentmatterid, ";
                queryBuilder += "pm.matter_number AS amr_parentmatternumber ";
                queryBuilder += "FROM ";
                queryBuilder += "indexed_data.matter_actor ";
                queryBuilder += "JOIN indexed_data.actor ON indexed_data.actor.id = indexed_data.matter_actor.actor_id ";
                queryBuilder += "JOIN indexed_data.matter ON indexed_data.matter.id = indexed_data.matter_actor.matter_id ";
                queryBuilder += "LEFT JOIN business.matter bm ON bm.id = indexed_data.matter.id ";
                queryBuilder += "LEFT JOIN business.matter pm ON pm.id = bm.parent_id ";
                queryBuilder += ") as amr"; //END
            }
            // Trailing semicolons are trimmed because the text is embedded after FROM in another
            // statement rather than run alone.
            return queryBuilder.CommandText.TrimEnd(';');
        }
        /// <summary>
        /// Lets the base build the sync-filter query without criteria, then appends this accessor's
        /// own WHERE under the same null-or-empty rule as AppendWhereCriteria.
        /// </summary>
        public override QueryBuilder BuildQueryForSyncFilters(ICriteria criteria, FilterCollection filters)
        {
            QueryBuilder queryBuilder = base.BuildQueryForSyncFilters(null, filters);
            if (criteria != null && !criteria.IsEmpty)
            {
                queryBuilder += " WHERE ";
                queryBuilder += criteria.ToString(this);
            }
            return queryBuilder;
        }

    }
}
