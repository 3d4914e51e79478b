/*
 * Builds SQL for a report over corporate agent rows. Each query starts from a QueryBuilder created
 * by the storage and selects from the FROM clause that BuildVirtualTableQuery builds. That clause
 * joins the actor table twice, once under the AGACT alias and once under AGRSP. The query then
 * adds the criteria, a sort, and offset and limit. The load query also adds two correlated
 * subqueries from AppendClassificationValueQuery, which turn the jurisdiction and function ids
 * into text in the language passed to the constructor. The count query uses the same FROM and
 * WHERE, so its total matches the loaded rows before paging.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using System;
using System.Collections.Generic;

namespace OBVATO.Core.DataAccess
{
    internal class DACorpoAgentReport : DataAccessCollector
    {
        /// <summary>
        /// Alias for the actor table joined on the agent's actor id. The actor table is joined
        /// twice, so each join needs its own alias to keep the two name columns apart.
        /// </summary>
        public const string c_ActorAlias = "AGACT";
        /// <summary>
        /// Alias for the second join of the actor table, this one on the agent's responsible id.
        /// </summary>
        public const string c_ResponsibleAlias = "AGRSP";

        /// <summary>
        /// Language value compared with the Language column of both string tables in the
        /// classification subqueries, so names are looked up in this language.
        /// </summary>
        private string m_language;

        public DACorpoAgentReport(DbStorage storage,string language)
            : base(storage, "cagr", typeof(CorpoAgentReportAttributes))
        {
            m_language = language;
        }

        /// <summary>
        /// Returns every report column: the agent's own ids and lifetime dates, the actor and
        /// responsible names from the two aliased joins, and the jurisdiction and function names.
        /// Offset and limit are appended after the sort.
        /// </summary>
        public override QueryBuilder BuildLoadQuery(
            ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            var query = Storage.CreateQueryBuilder();

            query += "SELECT " +
                Column(CorporateEntities.CorpoAgent, StandardAttributes.Id, true) +
                $" AS {Column(StandardAttributes.Id)}, " +
                Column(CorporateEntities.CorpoAgent, CorpoAgentAttributes.ActorId, true) +
                $" AS {Column(CorpoAgentReportAttributes.ActorId)}, " +
                Column(CorporateEntities.CorpoAgent, CorpoAgentAttributes.CorporationId, true) +
                $" AS {Column(CorpoAgentReportAttributes.CorpoId)}, " +
                Column(CorporateEntities.CorpoAgent, CorpoAgentAttributes.FunctionId, true) +
                $" AS {Column(CorpoAgentReportAttributes.FunctionId)}, " +
                Column(CorporateEntities.CorpoAgent, CorpoAgentAttributes.JurisdictionId, true) +
                $" AS {Column(CorpoAgentReportAttributes.JurisdictionId)}, " +
                Column(CorporateEntities.CorpoAgent, CorpoAgentAttributes.ResponsibleId, true) +
                $" AS {Column(CorpoAgentReportAttributes.ResponsibleId)}, " +
                Column(CorporateEntities.CorpoAgent, LifetimeAttributes.Start, true) +
                $" AS {Column(CorpoAgentReportAttributes.StartDate)}, " +
                Column(CorporateEntities.CorpoAgent, LifetimeAttributes.End, true) +
                $" AS {Column(CorpoAgentReportAttributes.EndDate)}, " +

                Column(c_ActorAlias,IndexedDataEntity.Actor, IndexedActorAttributes.Name) +
                $" AS {Column(CorpoAgentReportAttributes.ActorName)}, " +

                Column(c_ResponsibleAlias, IndexedDataEntity.Actor, IndexedActorAttributes.Name) +
                $" AS {Column(CorpoAgentReportAttributes.ResponsibleName)}, ";

            // Each call appends a parenthesized subquery aliased as the given name attribute. The
            // comma between the two calls is added here because the helper adds none.
            AppendClassificationValueQuery(query, CorpoAgentAttributes.JurisdictionId, CorpoAgentReportAttributes.JurisdictionName);
            query += ",";
            AppendClassificationValueQuery(query, CorpoAgentAttributes.FunctionId, CorpoAgentReportAttributes.FunctionName);

            query += "FROM ";
            // The shared join from BuildVirtualTableQuery, so the load, count and attribute
            // queries read the same rows.
            query += BuildVirtualTableQuery();

            // A null or empty criteria adds no WHERE, so every joined agent row is returned.
            if (criteria != null && !criteria.IsEmpty)
            {
                query += " WHERE ";
                query += criteria.ToString(this);
            }

            // The default order uses the ActorName alias from this SELECT list. A non-empty sort
            // descriptor replaces it entirely.
            if (sortDescriptor.Count == 0)
            {
                query += "ORDER BY " + Column(CorpoAgentReportAttributes.ActorName) + " ASC ";
            }
            else
            {
                AppendSortExpression(query, null, sortDescriptor);
            }

            AppendOffsetLimit(query, offset, limit);

            return query;
        }

        /// <summary>
        /// Same FROM and WHERE as the load query but with no sort or paging, so it gives the total
        /// row count across all pages.
        /// </summary>
        public override QueryBuilder BuildCountQuery(ICriteria criteria)
        {
            var query = Storage.CreateQueryBuilder();

            query += "SELECT COUNT(*) FROM ";
            query += BuildVirtualTableQuery();

            if(criteria != null && !criteria.IsEmpty)
            {
                query += " WHERE ";
                query += criteria.ToString(this);
            }

            return query;
        }

        /// <summary>
        /// Only the listed id attributes produce a column. Any other attribute, such as a name or a
        /// date, adds nothing, not even a separator. An empty list leaves the SELECT list empty.
        /// </summary>
        public override QueryBuilder BuildAttributeQuery(
            IEnumerable<Enum> attributes, 
            ICriteria criteria, 
            SortDescriptor sortDescriptor, 
            int offset = 0, 
            int limit = 0)
        {
            var query = Storage.CreateQueryBuilder();

            query += "SELECT ";

            bool first = true;
            foreach (var attribute in attributes)
            {
                // A non-id attribute hits continue before the separator step, so first stays true
                // and the next id starts the list without a leading comma. Example: Id, ActorName,
                // CorpoId yields the Id column, then ", ", then the CorpoId column.
                if (!(attribute.Equals(StandardAttributes.Id) ||
                    attribute.Equals(CorpoAgentReportAttributes.ActorId) ||
                    attribute.Equals(CorpoAgentReportAttributes.CorpoId) ||
                    attribute.Equals(CorpoAgentReportAttributes.JurisdictionId) ||
                    attribute.Equals(CorpoAgentReportAttributes.FunctionId) ||
                    attribute.Equals(CorpoAgentReportAttributes.ResponsibleId)))
                {
                    continue;
                }

                if (!first)
                {
                    query += ", ";
                }
                else
                {
                    first = false;
                }

                // Each report id maps back to its column on the agent table; CorpoId reads
                // CorporationId.
                if (attribute.Equals(StandardAttributes.Id))
                {
                    query += Column(CorporateEntities.CorpoAgent, StandardAttributes.Id, true) +
                        $" AS {Column(StandardAttributes.Id)}";
                }
                else if(attribute.Equals(CorpoAgentReportAttributes.ActorId))
                {
                    query += Column(CorporateEntities.CorpoAgent, CorpoAgentAttributes.ActorId, true) +
                        $" AS {Column(CorpoAgentReportAttributes.ActorId)}";
                }
                else if (attribute.Equals(CorpoAgentReportAttributes.CorpoId))
                {
                    query += Column(CorporateEntities.CorpoAgent, CorpoAgentAttributes.CorporationId, true) +
                        $" AS {Column(CorpoAgentReportAttributes.CorpoId)}";
                }
                else if (attribute.Equals(CorpoAgentReportAttributes.JurisdictionId))
                {
                    query += Column(CorporateEntities.CorpoAgent, CorpoAgentAttributes.JurisdictionId, true) +
                        $" AS {Column(CorpoAgentReportAttributes.JurisdictionId)}";
                }
                else if (attribute.Equals(CorpoAgentReportAttributes.FunctionId))
                {
                    query += Column(CorporateEntities.CorpoAgent, CorpoAgentAttributes.FunctionId, true) +
                        $" AS {Column(CorpoAgentReportAttributes.FunctionId)}";
                }
                else if (attribute.Equals(CorpoAgentReportAttributes.ResponsibleId))
                {
                    query += Column(CorporateEntities.CorpoAgent, CorpoAgentAttributes.ResponsibleId, true) +
                        $" AS {Column(CorpoAgentReportAttributes.ResponsibleId)}";
                }
            }

            query += "FROM ";
            query += BuildVirtualTableQuery();

            if (criteria != null && !criteria.IsEmpty)
            {
                query += " WHERE ";
                query += criteria.ToString(this);
            }

            // Sorting falls back to actor name, as in the load query, read from the joined actor
            // column since the ActorName alias is not selected here.
            if (sortDescriptor.Count == 0)
            {
                query += "ORDER BY " + Column(c_ActorAlias, IndexedDataEntity.Actor, IndexedActorAttributes.Name) + " ASC ";
            }
            else
            {
                AppendSortExpression(query, null, sortDescriptor);
            }

            AppendOffsetLimit(query, offset, limit);

            return query;
        }

        /// <summary>
        /// Joins the agent table to the actor table twice, once per alias, with LEFT JOINs so an
        /// agent with no matching actor or responsible still appears, with a null name. The text is
        /// built on a fresh QueryBuilder and read back through CommandText with any trailing ';'
        /// trimmed, so it can be embedded after FROM.
        /// </summary>
        public override string BuildVirtualTableQuery()
        {
            return (Storage.CreateQueryBuilder() +
                TableName(CorporateEntities.CorpoAgent) +

                $"LEFT JOIN {TableName(IndexedDataEntity.Actor)} as {c_ActorAlias}" +

                "ON " + Column(CorporateEntities.CorpoAgent, CorpoAgentAttributes.ActorId, true) +
                $" = " + Column(c_ActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id) +

                $"LEFT JOIN {TableName(IndexedDataEntity.Actor)} as {c_ResponsibleAlias}" +

                "ON " + Column(CorporateEntities.CorpoAgent, CorpoAgentAttributes.ResponsibleId, true) +
                $" = " + Column(c_ResponsibleAlias, IndexedDataEntity.Actor, StandardAttributes.Id)
                ).CommandText.TrimEnd(';');
        }

        /// <summary>
        /// Appends a scalar subquery that finds the classification item whose id equals the agent's
        /// given column and returns its text. When the item's Value is above zero it returns the
        /// user string, otherwise the system string. Both string tables are matched on the type
        /// parameter, on the item's Value as string id, and on m_language. Example: an item with
        /// Value 7 gives the user string with id 7; an item with Value 0 gives the system string
        /// with id 0. A null asEnum leaves the subquery without an alias.
        /// </summary>
        public void AppendClassificationValueQuery(QueryBuilder query, CorpoAgentAttributes attribute, Enum asEnum = null)
        {
            query += "(SELECT CASE WHEN " + Column(ListEntity.ClassificationItem, ClassificationItemAttributes.Value, true) + " > 0";
            query += "THEN " + Column(ListEntity.UserString, UserStringAttributes.Value, true);
            query += "ELSE " + Column(ListEntity.SystemString, SystemStringAttributes.Value, true) + " END";

            query += "FROM " + TableName(ListEntity.ClassificationItem);
            query += "LEFT JOIN " + TableName(ListEntity.UserString) +
                " ON " + Column(ListEntity.UserString, UserStringAttributes.Type, true) +
                " = " + query.FormatParam("classification_item_value") +
                " AND " + Column(ListEntity.UserString, UserStringAttributes.StringId, true) +
                " = " + Column(ListEntity.ClassificationItem, ClassificationItemAttributes.Value, true) +
                " AND " + Column(ListEntity.UserString, UserStringAttributes.Language, true) +
                " = " + query.FormatParam(m_language);

            query += "LEFT JOIN " + TableName(ListEntity.SystemString) +
                " ON " + Column(ListEntity.SystemString, SystemStringAttributes.Type, true) +
                " = " + query.FormatParam("classification_item_value") +
                " AND " + Column(ListEntity.SystemString, SystemStringAttributes.StringId, true) +
                " = " + Column(ListEntity.ClassificationItem, ClassificationItemAttributes.Value, true) +
                " AND " + Column(ListEntity.SystemString, SystemStringAttributes.Language, true) +
                " = " + query.FormatParam(m_language);

            // Correlates the subquery with the outer agent row through the given id column, so
            // each agent gets its own lookup.
            query += "WHERE " + Column(ListEntity.ClassificationItem, StandardAttributes.Id, true) +
                " = " + Column(CorporateEntities.CorpoAgent, attribute, true);

            query += ")";

            if(asEnum != null)
            {
                query += As(asEnum);
            }
        }
    }
}
