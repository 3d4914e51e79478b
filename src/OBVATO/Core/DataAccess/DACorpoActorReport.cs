/*
 * Builds the SQL for a report over corporation actor rows. Each row of the corpo-actor table is
 * left-joined to the indexed actor table for the actor's name. Title and function names are looked
 * up from classification items in the language given at construction. BuildLoadQuery and
 * BuildAttributeQuery share one FROM source from BuildVirtualTableQuery and one correlated
 * subquery builder, AppendClassificationValueQuery, so a name column is read the same way in both.
 * BuildCountQuery uses the same source and criteria without sorting or paging, so its count
 * matches the unpaged load for equal criteria. Each method returns or extends a QueryBuilder from
 * the storage, and running it is left to the caller.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using System;


namespace OBVATO.Core.DataAccess
{
    internal class DACorpoActorReport : DataAccessCollector
    {
        private int m_corpoId;
        private string m_language;

        /// <summary>
        /// The language is kept for every classification lookup this instance builds; the string
        /// "car" and the attribute type go to the base collector unchanged.
        /// </summary>
        public DACorpoActorReport(DbStorage storage, string language) : 
            base(storage, "car", typeof(CorpoActorReportAttributes))
        {
            m_language = language;
        }

        /// <summary>
        /// Selects every report column in a fixed order: the corpo-actor fields under their report
        /// aliases, then the joined actor's name, then TitleName and FunctionName as correlated
        /// subqueries.
        /// </summary>
        public override QueryBuilder BuildLoadQuery(ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            QueryBuilder query = this.Storage.CreateQueryBuilder();
            query += "SELECT ";
            query += Column(CorporateEntities.CorpoActor, StandardAttributes.Id, true) + " AS " + Column(StandardAttributes.Id) + ", ";
            query += Column(CorporateEntities.CorpoActor, CorpoActorAttributes.ActorId, true) + " AS " + Column(CorpoActorReportAttributes.ActorId) + ", ";
            query += Column(CorporateEntities.CorpoActor, CorpoActorAttributes.CorporationId, true) + " AS " + Column(CorpoActorReportAttributes.CorpoId) + ", ";
            query += Column(CorporateEntities.CorpoActor, CorpoActorAttributes.FunctionId, true) + " AS " + Column(CorpoActorReportAttributes.FunctionId) + ", ";
            query += Column(CorporateEntities.CorpoActor, CorpoActorAttributes.TitleId, true) + " AS " + Column(CorpoActorReportAttributes.TitleId) + ", ";
            query += Column(CorporateEntities.CorpoActor, LifetimeAttributes.Start, true) + " AS " + Column(CorpoActorReportAttributes.StartDate) + ", ";
            query += Column(CorporateEntities.CorpoActor, LifetimeAttributes.End, true) + " AS " + Column(CorpoActorReportAttributes.EndDate) + ", ";

            // Comes from the left-joined actor table, so it is NULL for a corpo-actor row whose
            // ActorId matches no actor.
            query += Column(IndexedDataEntity.Actor, IndexedActorAttributes.Name, true) + " AS " + Column(CorpoActorReportAttributes.ActorName) + ", ";
            AppendClassificationValueQuery(query, CorpoActorAttributes.TitleId, CorpoActorReportAttributes.TitleName);
            // The separator sits between the two subqueries; the last select item takes none,
            // since FROM follows directly.
            query += ", ";
            AppendClassificationValueQuery(query, CorpoActorAttributes.FunctionId, CorpoActorReportAttributes.FunctionName);

            query += "FROM ";
            query += BuildVirtualTableQuery();
            // The WHERE clause is added only for a non-null, non-empty criteria, which renders its
            // condition against this collector's columns.
            if (criteria != null && !criteria.IsEmpty)
            {
                query += " WHERE ";
                query += criteria.ToString(this);
            }

            // sortDescriptor is read without a null check, so callers must pass one; with no
            // entries rows are ordered by the ActorName alias ascending, otherwise
            // AppendSortExpression writes the caller's order.
            if (sortDescriptor.Count == 0)
                query += "ORDER BY " + Column(CorpoActorReportAttributes.ActorName) + " ASC ";
            else
                AppendSortExpression(query, null, sortDescriptor);

            // Offset and limit are appended last, after the ordering, so paging walks the sorted
            // rows.
            AppendOffsetLimit(query, offset, limit);

            return query;
        }

        /// <summary>
        /// Counts rows over the same joined source and WHERE clause as the load query; no ordering
        /// or paging is added.
        /// </summary>
        public override QueryBuilder BuildCountQuery(ICriteria criteria)
        {
            QueryBuilder query = this.Storage.CreateQueryBuilder();

            query += "SELECT COUNT(*) FROM ";
            query += BuildVirtualTableQuery();
            if (criteria != null && !criteria.IsEmpty)
            {
                query += " WHERE ";
                query += criteria.ToString(this);
            }

            return query;
        }

        /// <summary>
        /// Handles the same columns as the load query, each under the same alias. The default sort
        /// uses the joined actor's name column, so it holds whether or not ActorName is requested.
        /// </summary>
        public override QueryBuilder BuildAttributeQuery(System.Collections.Generic.IEnumerable<Enum> attributes, ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            QueryBuilder query = this.Storage.CreateQueryBuilder();
            query += "SELECT ";

            // first keeps the separator off the first item, so n attributes give n-1 commas; an
            // attribute matching none of the branches below still takes its comma but adds no
            // column.
            bool first = true;
            foreach (Enum attr in attributes)
            {
                if (!first)
                    query += ", ";
                else
                    first = false;

                if (attr.Equals(StandardAttributes.Id))
                    query += Column(CorporateEntities.CorpoActor, StandardAttributes.Id, true) + " AS " + Column(StandardAttributes.Id);

                else if (attr.Equals(CorpoActorReportAttributes.ActorId))
                    query += Column(CorporateEntities.CorpoActor, CorpoActorAttributes.ActorId, true) + " AS " + Column(CorpoActorReportAttributes.ActorId);

                else if (attr.Equals(CorpoActorReportAttributes.CorpoId))
                    query += Column(CorporateEntities.CorpoActor, CorpoActorAttributes.CorporationId, true) + " AS " + Column(CorpoActorReportAttributes.CorpoId);

                else if (attr.Equals(CorpoActorReportAttributes.FunctionId))
                    query += Column(CorporateEntities.CorpoActor, CorpoActorAttributes.FunctionId, true) + " AS " + Column(CorpoActorReportAttributes.FunctionId);

                else if (attr.Equals(CorpoActorReportAttributes.TitleId))
                    query += Column(CorporateEntities.CorpoActor, CorpoActorAttributes.TitleId, true) + " AS " + Column(CorpoActorReportAttributes.TitleId);

                else if (attr.Equals(CorpoActorReportAttributes.StartDate))
                    query += Column(CorporateEntities.CorpoActor, LifetimeAttributes.Start, true) + " AS " + Column(CorpoActorReportAttributes.StartDate);

                else if (attr.Equals(CorpoActorReportAttributes.EndDate))
                    query += Column(CorporateEntities.CorpoActor, LifetimeAttributes.End, true) + " AS " + Column(CorpoActorReportAttributes.EndDate);

                else if (attr.Equals(CorpoActorReportAttributes.ActorName))
                    query += Column(IndexedDataEntity.Actor, IndexedActorAttributes.Name, true) + " AS " + Column(CorpoActorReportAttributes.ActorName);

                else if (attr.Equals(CorpoActorReportAttributes.TitleName))
                    AppendClassificationValueQuery(query, CorpoActorAttributes.TitleId, CorpoActorReportAttributes.TitleName);

                else if (attr.Equals(CorpoActorReportAttributes.FunctionName))
                    AppendClassificationValueQuery(query, CorpoActorAttributes.FunctionId, CorpoActorReportAttributes.FunctionName);
            }

            query += "FROM ";
            query += BuildVirtualTableQuery();
            if (criteria != null && !criteria.IsEmpty)
            {
                query += " WHERE ";
                query += criteria.ToString(this);
            }

            if (sortDescriptor.Count == 0)
                query += "ORDER BY " + Column(IndexedDataEntity.Actor, IndexedActorAttributes.Name, true) + " ASC ";
            else
                AppendSortExpression(query, null, sortDescriptor);

            AppendOffsetLimit(query, offset, limit);

            return query;
        }

        /// <summary>
        /// Yields the FROM source: the corpo-actor table left-joined to the indexed actor table on
        /// ActorId = actor Id, so corpo-actor rows with no actor are kept. Trailing semicolons in
        /// the builder's text are trimmed so it can be embedded after FROM or COUNT(*) FROM.
        /// </summary>
        public override string BuildVirtualTableQuery()
        {
            QueryBuilder q = (this.Storage.CreateQueryBuilder()
                + TableName(CorporateEntities.CorpoActor)
                + ("LEFT JOIN " + TableName(IndexedDataEntity.Actor))
                + ("ON " + Column(CorporateEntities.CorpoActor, CorpoActorAttributes.ActorId, true))
                + (" = " + Column(IndexedDataEntity.Actor, StandardAttributes.Id, true)));

            return q.CommandText.TrimEnd(';');
        }

        /// <summary>
        /// Appends a correlated scalar subquery that finds the classification item whose Id equals
        /// the corpo-actor column named by attribute. It yields that item's display string, or NULL
        /// when no item or string matches.
        /// </summary>
        public void AppendClassificationValueQuery(QueryBuilder query, CorpoActorAttributes attribute, Enum asEnum = null)
        {
            // A Value above zero takes the user string whose StringId equals that Value; zero,
            // negative or NULL takes the system string, e.g. Value 7 reads user string 7 and Value
            // -2 reads system string -2.
            query += "(SELECT CASE WHEN " + Column(ListEntity.ClassificationItem, ClassificationItemAttributes.Value, true) + " > 0";
            query += "THEN " + Column(ListEntity.UserString, UserStringAttributes.Value, true);
            query += "ELSE " + Column(ListEntity.SystemString, SystemStringAttributes.Value, true) + " END";
            query += "FROM " + TableName(ListEntity.ClassificationItem);
            query += "LEFT JOIN " + TableName(ListEntity.UserString) + " ON ";
            // Both joins filter on the classification type and on the instance language, each
            // passed through FormatParam, and on StringId equal to the item's Value.
            query += Column(ListEntity.UserString, UserStringAttributes.Type, true) + " = " + query.FormatParam("classification_item_value") + " AND ";
            query += Column(ListEntity.UserString, UserStringAttributes.StringId, true) + " = " + Column(ListEntity.ClassificationItem, ClassificationItemAttributes.Value, true) + " AND ";
            query += Column(ListEntity.UserString, UserStringAttributes.Language, true) + " = " + query.FormatParam(m_language);
            query += "LEFT JOIN " + TableName(ListEntity.SystemString) + " ON ";
            query += Column(ListEntity.SystemString, SystemStringAttributes.Type, true) + " = " + query.FormatParam("classification_item_value") + " AND ";
            query += Column(ListEntity.SystemString, SystemStringAttributes.StringId, true) + " = " + Column(ListEntity.ClassificationItem, ClassificationItemAttributes.Value, true) + " AND ";
            query += Column(ListEntity.SystemString, SystemStringAttributes.Language, true) + " = " + query.FormatParam(m_language);
            query += "WHERE " + Column(ListEntity.ClassificationItem, StandardAttributes.Id, true) + " = " + Column(CorporateEntities.CorpoActor, attribute, true);
            query += ")";

            // With asEnum null no alias is written, leaving the caller to name the column.
            if (asEnum != null)
                query += As(asEnum);
        }
    }
}
