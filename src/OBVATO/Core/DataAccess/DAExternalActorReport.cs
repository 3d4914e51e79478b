/*
 * Builds the SQL for a report over the external-actor table alone, reading its columns under
 * report aliases with no joins or lookups. Load, attribute and count queries share the FROM source
 * from BuildVirtualTableQuery and add a WHERE clause only for non-empty criteria, so a count
 * matches the unpaged load for the same criteria. Two further builders serve filtering:
 * BuildQueryForSyncFilters selects the distinct values of the filters' columns, and
 * BuildGetIdsQuery selects one id column, both over that same source and criteria. Each method
 * returns a QueryBuilder created by the storage for the caller to run.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using System;
using OBVATO.Core.Filter;

namespace OBVATO.Core.DataAccess
{
    internal class DAExternalActorReport : DataAccessCollector
    {
        /// <summary>
        /// The same prefix is handed both to the base constructor and to ConstructMappings, so both
        /// see one value.
        /// </summary>
        public const string c_Prefix = "ear";

        public DAExternalActorReport(DbStorage storage) : 
            base(storage, c_Prefix, typeof(ExternalActorReportAttributes))
        {
            // Runs after the base constructor, with the same prefix and attribute type the base
            // received.
            ConstructMappings(c_Prefix, typeof(ExternalActorReportAttributes));
        }

        /// <summary>
        /// Reads six external-actor columns into the report aliases; SearchString comes last and
        /// takes no trailing comma before FROM. Only a non-null, non-empty criteria adds WHERE.
        /// </summary>
        public override QueryBuilder BuildLoadQuery(ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            QueryBuilder query = this.Storage.CreateQueryBuilder();
            query += "SELECT ";
            query += Column(BusinessEntity.ExternalActor, StandardAttributes.Id, true) + " AS " + Column(StandardAttributes.Id) + ", ";
            query += Column(BusinessEntity.ExternalActor, ExternalActorAttributes.ActorId, true) + " AS " + Column(ExternalActorReportAttributes.ActorId) + ", ";
            query += Column(BusinessEntity.ExternalActor, ExternalActorAttributes.ActorName, true) + " AS " + Column(ExternalActorReportAttributes.ActorName) + ", ";
            query += Column(BusinessEntity.ExternalActor, ExternalActorAttributes.ExternalId, true) + " AS " + Column(ExternalActorReportAttributes.ExternalId) + ", ";
            query += Column(BusinessEntity.ExternalActor, ExternalActorAttributes.Source, true) + " AS " + Column(ExternalActorReportAttributes.Source) + ", ";            
            query += Column(BusinessEntity.ExternalActor, ExternalActorAttributes.SearchString, true) + " AS " + Column(ExternalActorReportAttributes.SearchString);

            query += "FROM ";
            query += BuildVirtualTableQuery();
            if (criteria != null && !criteria.IsEmpty)
            {
                query += " WHERE ";
                query += criteria.ToString(this);
            }

            // sortDescriptor must be non-null; with no entries rows are ordered by Id descending,
            // so the highest Id comes first, and paging follows the ordering.
            if (sortDescriptor.Count == 0)
                query += "ORDER BY " + Column(BusinessEntity.ExternalActor, StandardAttributes.Id, true) + " DESC ";
            else
                AppendSortExpression(query, null, sortDescriptor);

            AppendOffsetLimit(query, offset, limit);

            return query;
        }

        /// <summary>
        /// Counts over the same table and WHERE clause as the load query, without ordering or
        /// paging.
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
        /// Id and the report columns of the load query are recognised; any other attribute adds
        /// just a comma, so a request for it gives an invalid select list.
        /// </summary>
        public override QueryBuilder BuildAttributeQuery(System.Collections.Generic.IEnumerable<Enum> attributes, ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            QueryBuilder query = this.Storage.CreateQueryBuilder();
            query += "SELECT ";

            bool first = true;
            foreach (Enum attr in attributes)
            {
                if (!first)
                    query += ", ";
                else
                    first = false;

                if (attr.Equals(StandardAttributes.Id))
                    query += Column(BusinessEntity.ExternalActor, StandardAttributes.Id, true) + " AS " + Column(StandardAttributes.Id);                    
                else if (attr.Equals(ExternalActorReportAttributes.ActorId))
                    query += Column(BusinessEntity.ExternalActor, ExternalActorAttributes.ActorId, true) + " AS " + Column(ExternalActorReportAttributes.ActorId);
                else if (attr.Equals(ExternalActorReportAttributes.ActorName))
                    query += Column(BusinessEntity.ExternalActor, ExternalActorAttributes.ActorName, true) + " AS " + Column(ExternalActorReportAttributes.ActorName);
                else if (attr.Equals(ExternalActorReportAttributes.ExternalId))
                    query += Column(BusinessEntity.ExternalActor, ExternalActorAttributes.ExternalId, true) + " AS " + Column(ExternalActorReportAttributes.ExternalId);
                else if (attr.Equals(ExternalActorReportAttributes.Source))
                    query += Column(BusinessEntity.ExternalActor, ExternalActorAttributes.Source, true) + " AS " + Column(ExternalActorReportAttributes.Source);
                else if (attr.Equals(ExternalActorReportAttributes.SearchString))
                    query += Column(BusinessEntity.ExternalActor, ExternalActorAttributes.SearchString, true) + " AS " + Column(ExternalActorReportAttributes.SearchString);
            }

            query += "FROM ";
            query += BuildVirtualTableQuery();
            if (criteria != null && !criteria.IsEmpty)
            {
                query += " WHERE ";
                query += criteria.ToString(this);
            }

            // Uses the same default as the load query: highest Id first when no sort entries are
            // given.
            if (sortDescriptor.Count == 0)
                query += "ORDER BY " + Column(BusinessEntity.ExternalActor, StandardAttributes.Id, true) + " DESC ";
            else
                AppendSortExpression(query, null, sortDescriptor);

            AppendOffsetLimit(query, offset, limit);

            return query;
        }

        /// <summary>
        /// The source is the bare external-actor table; trailing semicolons are trimmed so the text
        /// can follow FROM inside a larger query.
        /// </summary>
        public override string BuildVirtualTableQuery()
        {
            return (this.Storage.CreateQueryBuilder()
                + TableName(BusinessEntity.ExternalActor)).CommandText.TrimEnd(';');
        }

        /// <summary>
        /// Builds a SELECT DISTINCT over the columns the filters need, giving the distinct value
        /// combinations present for the criteria. The addedAttrs set is shared by every
        /// AddFilterColumn call in this query.
        /// </summary>
        public override QueryBuilder BuildQueryForSyncFilters(ICriteria criteria, FilterCollection filters)
        {
            var addedAttrs = new System.Collections.Generic.HashSet<Enum>();

            QueryBuilder query = this.Storage.CreateQueryBuilder();
            query += "SELECT DISTINCT ";

            foreach (IFilter filter in filters)
            {
                // Date-range and multi-date-range filters, filters with no Attribute, and editable
                // MultiFilters add no column.
                if (!(filter is DateRangeFilter) &&
                    !(filter is MultiDateRangeFilter) &&
                    filter.Attribute != null &&
                    (!(filter is MultiFilter) || !((MultiFilter)filter).IsEditable))
                {
                    AddFilterColumn(query, filter, filter.Entity, filter.Attribute, addedAttrs, filter.AsAlias, filter.TableAlias);

                    // A MultiFilter that allows an empty item and names AttributeOnEmpty adds a
                    // second column for it. That column is aliased by AsAliasOnEmpty, or by the
                    // filter's own AsAlias when AsAliasOnEmpty is null, and the last argument is
                    // true.
                    if (filter is MultiFilter && ((MultiFilter)filter).AllowEmptyItem && ((MultiFilter)filter).AttributeOnEmpty != null)
                    {
                        AddFilterColumn(query, filter, filter.Entity, ((MultiFilter)filter).AttributeOnEmpty, addedAttrs, ((MultiFilter)filter).AsAliasOnEmpty ?? filter.AsAlias, filter.TableAlias, true);
                    }
                }
            }

            // No ORDER BY or paging is added; the result is the full distinct set for the
            // criteria.
            query += "FROM " + BuildVirtualTableQuery();

            if (criteria != null && !criteria.IsEmpty)
            {
                query += " WHERE ";
                query += criteria.ToString(this);
            }

            return query;
        }

        /// <summary>
        /// Selects one id column of entity, qualified by alias when one is given, from the
        /// external-actor table under the optional criteria. selectDistinct, on by default, drops
        /// repeated ids; passing false keeps one row per matching record. No ordering or paging is
        /// applied.
        /// </summary>
        public override QueryBuilder BuildGetIdsQuery(Enum entity, Enum idAttributes, string alias = null, ICriteria criteria = null, bool selectDistinct = true)
        {
            QueryBuilder query = this.Storage.CreateQueryBuilder();

            query += (selectDistinct ? "SELECT DISTINCT " : "SELECT ") + Column(alias, entity, idAttributes);

            query += "FROM " + BuildVirtualTableQuery();

            if (criteria != null && !criteria.IsEmpty)
            {
                query += " WHERE ";
                query += criteria.ToString(this);
            }

            return query;
        }
    }
}
