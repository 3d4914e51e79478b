/*
 * Builds SQL for a report over external outlay rows. Every query reads from the virtual table of
 * BuildVirtualTableQuery, where outlays are left-joined to their matter and actor, so outlays
 * without a matching matter or actor still appear with those columns null. Caller criteria, when
 * present, becomes the whole WHERE clause, and no row restriction is added beyond it.
 * BuildAttributeQuery takes its columns from SourceColumn, which repeats the load query's column
 * mapping, so the two lists have to change together for attribute queries to match the load query.
 */
using System;
using System.Collections.Generic;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataAccess
{
    internal class DAExternalOutlayReport : DataAccessCollector
    {
        public const string c_Prefix = "eor";

        #region Constructor

        /// <summary>
        /// Creates new DAExternalOutlayReport object and initializes internal variables
        /// </summary>
        public DAExternalOutlayReport(DbStorage storage)
            : base(storage, c_Prefix, typeof(ExternalOutlayReportAttributes))
        {
            ConstructMappings(c_Prefix, typeof(ExternalOutlayReportAttributes));
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Builds query that loads all required data and filter them by filterExpression
        /// </summary>
        public override QueryBuilder BuildLoadQuery(ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            QueryBuilder queryBuilder = Storage.CreateQueryBuilder();

            queryBuilder += "SELECT ";
            // Id comes from the outlay row, so it identifies the outlay even when the matter or
            // actor is missing.
            queryBuilder += Column(IndexedDataEntity.ExternalOutlay, StandardAttributes.Id, true) + " AS " + Column(StandardAttributes.Id) + ", ";
            queryBuilder += Column(IndexedDataEntity.ExternalOutlay, IndexedExternalOutlayAttributes.ActivityId, true) + " AS " + Column(ExternalOutlayReportAttributes.ActivityId) + ", ";
            queryBuilder += Column(IndexedDataEntity.ExternalOutlay, IndexedExternalOutlayAttributes.MatterNumber, true) + " AS " + Column(ExternalOutlayReportAttributes.MatterNumber) + ", ";
            queryBuilder += Column(IndexedDataEntity.ExternalOutlay, IndexedExternalOutlayAttributes.ExternalId, true) + " AS " + Column(ExternalOutlayReportAttributes.ExternalId) + ", ";
            queryBuilder += Column(IndexedDataEntity.ExternalOutlay, IndexedExternalOutlayAttributes.ActivityCode, true) + " AS " + Column(ExternalOutlayReportAttributes.ActivityCode) + ", ";
            queryBuilder += Column(IndexedDataEntity.ExternalOutlay, IndexedExternalOutlayAttributes.ActivityDescription, true) + " AS " + Column(ExternalOutlayReportAttributes.ActivityDescription) + ", ";
            queryBuilder += Column(IndexedDataEntity.ExternalOutlay, IndexedExternalOutlayAttributes.OccurredOn, true) + " AS " + Column(ExternalOutlayReportAttributes.OccurredOn) + ", ";
            queryBuilder += Column(IndexedDataEntity.ExternalOutlay, IndexedExternalOutlayAttributes.Quantity, true) + " AS " + Column(ExternalOutlayReportAttributes.Quantity) + ", ";
            queryBuilder += Column(IndexedDataEntity.ExternalOutlay, IndexedExternalOutlayAttributes.Price, true) + " AS " + Column(ExternalOutlayReportAttributes.Price) + ", ";
            queryBuilder += Column(IndexedDataEntity.ExternalOutlay, IndexedExternalOutlayAttributes.Amount, true) + " AS " + Column(ExternalOutlayReportAttributes.Amount) + ", ";
            queryBuilder += Column(IndexedDataEntity.ExternalOutlay, IndexedExternalOutlayAttributes.Note, true) + " AS " + Column(ExternalOutlayReportAttributes.Note) + ", ";
            queryBuilder += Column(IndexedDataEntity.ExternalOutlay, IndexedExternalOutlayAttributes.Source, true) + " AS " + Column(ExternalOutlayReportAttributes.Source) + ", ";
            queryBuilder += Column(IndexedDataEntity.ExternalOutlay, IndexedExternalOutlayAttributes.MatterId, true) + " AS " + Column(ExternalOutlayReportAttributes.MatterId) + ", ";
            queryBuilder += Column(IndexedDataEntity.ExternalOutlay, IndexedExternalOutlayAttributes.Inactive, true) + " AS " + Column(ExternalOutlayReportAttributes.Inactive) + ", ";
            // MatterNumber above is the number stored on the outlay itself, while
            // ExistingMatterNumber comes from the joined matter. An outlay whose MatterId points
            // to no matter row keeps its MatterNumber but gets ExistingMatterNumber null.
            queryBuilder += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Number, true) + " AS " + Column(ExternalOutlayReportAttributes.ExistingMatterNumber) + ", ";
            queryBuilder += Column(IndexedDataEntity.Actor, StandardAttributes.Id, true) + " AS " + Column(ExternalOutlayReportAttributes.ActorId) + ", ";
            // This is the last select item, so it has no trailing comma before FROM.
            queryBuilder += Column(IndexedDataEntity.Actor, IndexedActorAttributes.Name, true) + " AS " + Column(ExternalOutlayReportAttributes.ActorName);
            queryBuilder += "FROM ";
            queryBuilder += BuildVirtualTableQuery();
            // The criteria is the only condition, so it is appended directly as the WHERE clause
            // without parentheses.
            if (criteria != null && !criteria.IsEmpty)
            {
                queryBuilder += " WHERE ";
                queryBuilder += criteria.ToString(this);
            }
            // The default order is highest outlay id first.
            if (sortDescriptor.Count == 0)
            {
                queryBuilder += "ORDER BY " + Column(IndexedDataEntity.ExternalOutlay, StandardAttributes.Id, true) + " DESC ";
            }
            else
            {
                AppendSortExpression(queryBuilder, null, sortDescriptor);
            }
            AppendOffsetLimit(queryBuilder, offset, limit, false);
            return queryBuilder;
        }

        /// <summary>
        /// Builds query that count all data in virtual table and filter them by filterExpression
        /// </summary>
        public override QueryBuilder BuildCountQuery(ICriteria criteria)
        {
            QueryBuilder queryBuilder = Storage.CreateQueryBuilder();
            
            // Counts rows of the same virtual table with the same criteria as the load query. The
            // left joins keep one row per outlay as long as each MatterId and ActorId matches at
            // most one row.
            queryBuilder += "SELECT COUNT(*) FROM ";
            queryBuilder += BuildVirtualTableQuery();
            if (criteria != null && !criteria.IsEmpty)
            {
                queryBuilder += " WHERE ";
                queryBuilder += criteria.ToString(this);
            }
            return queryBuilder;
        }

        /// <summary>
        /// Builds a query to query particular attributes
        /// </summary>
        /// <param name="attributes"></param>
        /// <returns></returns>
        public override QueryBuilder BuildAttributeQuery(IEnumerable<Enum> attributes, ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            QueryBuilder queryBuilder = Storage.CreateQueryBuilder();
            queryBuilder += "SELECT ";
            bool first = true;
            foreach (Enum attribute in attributes)
            {
                // An attribute with no source column is skipped before the separator is written,
                // so it leaves no gap, and first turns false only once a column is written. For
                // example, [Note, unknown, Amount] yields the Note and Amount columns separated by
                // one comma.
                string source = SourceColumn(attribute);
                if (source == null)
                    continue;

                if (!first)
                    queryBuilder += ", ";

                else
                    first = false;

                // Each requested attribute is read from the same source column as in the load query.
                queryBuilder += source + " AS " + Column(attribute);
            }
            queryBuilder += "FROM ";
            queryBuilder += BuildVirtualTableQuery();
            if (criteria != null && !criteria.IsEmpty)
            {
                queryBuilder += " WHERE ";
                queryBuilder += criteria.ToString(this);
            }
            // Default ordering and paging match BuildLoadQuery, so both return rows in the same
            // order for the same arguments.
            if (sortDescriptor.Count == 0)
            {
                queryBuilder += "ORDER BY " + Column(IndexedDataEntity.ExternalOutlay, StandardAttributes.Id, true) + " DESC ";
            }
            else
            {
                AppendSortExpression(queryBuilder, null, sortDescriptor);
            }
            AppendOffsetLimit(queryBuilder, offset, limit, false);
            return queryBuilder;
        }

        /// <summary>
        /// Gets the virtual table definition string (without SELECT)
        /// </summary>
        /// <returns></returns>
        public override string BuildVirtualTableQuery()
        {
            // LEFT JOINs keep every outlay row. A MatterId or ActorId that is null or matches no
            // row leaves the matter or actor columns null instead of dropping the outlay.
            var result = Storage.CreateQueryBuilder();
            result += TableName(IndexedDataEntity.ExternalOutlay);
            result += "LEFT JOIN " + TableName(IndexedDataEntity.Matter) 
                        + " ON " + Column(IndexedDataEntity.Matter, StandardAttributes.Id, true) 	
                        + " = " + Column(IndexedDataEntity.ExternalOutlay, IndexedExternalOutlayAttributes.MatterId, true);
            result += "LEFT JOIN " + TableName(IndexedDataEntity.Actor) 
                        + " ON " + Column(IndexedDataEntity.Actor, StandardAttributes.Id, true) 	
                        + " = " + Column(IndexedDataEntity.ExternalOutlay, IndexedExternalOutlayAttributes.ActorId, true);
            // Trailing semicolons are stripped so the text can be embedded after FROM in the other
            // queries.
            return result.CommandText.TrimEnd(';');
        }

        #endregion

        /// <summary>
        /// Returns each distinct combination of filter column values under the criteria once.
        /// Date-range filters, multi-date-range filters and filters with no attribute add no
        /// column.
        /// </summary>
        public override QueryBuilder BuildQueryForSyncFilters(ICriteria criteria, FilterCollection filters)
        {
            // One set is passed to every AddFilterColumn call below, so anything recorded for one
            // filter is visible while adding the next.
            HashSet<Enum> processedFilters = new HashSet<Enum>();
            var queryBuilder = Storage.CreateQueryBuilder();

            queryBuilder += "SELECT DISTINCT ";
            foreach (var filter in filters)
            {
                if (!(filter is DateRangeFilter) && !(filter is MultiDateRangeFilter) && filter.Attribute != null)
                {
                    //if its not editable the data will be loaded all at once
                    if (!(filter is MultiFilter) || !((MultiFilter)filter).IsEditable)
                    {
                        AddFilterColumn(queryBuilder, filter, filter.Entity, filter.Attribute, processedFilters, filter.AsAlias, filter.TableAlias, false);

                        // A MultiFilter that allows an empty item and names AttributeOnEmpty adds
                        // a second column, with the last argument true. Its alias falls back to
                        // the filter's AsAlias when AsAliasOnEmpty is null.
                        if (filter is MultiFilter && ((MultiFilter)filter).AllowEmptyItem && ((MultiFilter)filter).AttributeOnEmpty != null)
                        {
                            AddFilterColumn(queryBuilder, filter, filter.Entity, ((MultiFilter)filter).AttributeOnEmpty, processedFilters, ((MultiFilter)filter).AsAliasOnEmpty ?? filter.AsAlias, filter.TableAlias, true);
                        }
                    }
                }
            }
            // No ordering or paging is applied, since only the set of distinct values is needed.
            queryBuilder += "FROM " + BuildVirtualTableQuery();
            if (criteria != null && !criteria.IsEmpty)
            {
                queryBuilder += " WHERE ";
                queryBuilder += criteria.ToString(this);
            }
            return queryBuilder;
        }

        /// <summary>
        /// Selects one column of the virtual table under the caller criteria, and selectDistinct
        /// chooses whether repeated values are collapsed into one.
        /// </summary>
        public override QueryBuilder BuildGetIdsQuery(Enum entity, Enum idAttributes, string alias = null, ICriteria criteria = null, bool selectDistinct = true)
        {
            QueryBuilder queryBuilder = Storage.CreateQueryBuilder();

            queryBuilder += (selectDistinct ? "SELECT DISTINCT " : "SELECT ") + Column(alias, entity, idAttributes);
            queryBuilder += "FROM " + BuildVirtualTableQuery();
            if (criteria != null && !criteria.IsEmpty)
            {
                queryBuilder += " WHERE ";
                queryBuilder += criteria.ToString(this);
            }
            return queryBuilder;
        }

        /// <summary>
        /// Appends a parenthesised EXISTS expression that is true when a matter row with the
        /// outlay's MatterId exists. It refers to the outlay table of the enclosing query, so it
        /// works only inside a query whose FROM includes that table, such as this virtual table. An
        /// outlay with MatterId 12 and an existing matter 12 gives true, and a null MatterId gives
        /// false because the equality is never true.
        /// </summary>
        public void BuildHasExistingMatterQuery(QueryBuilder queryBuilder, Enum asAttribute)
        {
            queryBuilder += "(EXISTS (SELECT 1";
            queryBuilder += "FROM " + TableName(IndexedDataEntity.Matter);
            queryBuilder += "WHERE " + Column(IndexedDataEntity.Matter, StandardAttributes.Id, true);
            queryBuilder += " = " + Column(IndexedDataEntity.ExternalOutlay, IndexedExternalOutlayAttributes.MatterId, true) + "))";
            // A null asAttribute leaves the expression unnamed.
            if (asAttribute != null)
            {
                queryBuilder += As(asAttribute);
            }
        }

        /// <summary>
        /// Returns the source column of a report attribute as used by the load query, or null if unknown.
        /// </summary>
        private string SourceColumn(Enum attribute)
        {
            // Checks run in order and the first match wins. Each entry mirrors the source column
            // the load query selects under the same alias.
            if (attribute.Equals(StandardAttributes.Id)) return Column(IndexedDataEntity.ExternalOutlay, StandardAttributes.Id, true);
            if (attribute.Equals(ExternalOutlayReportAttributes.ActivityId)) return Column(IndexedDataEntity.ExternalOutlay, IndexedExternalOutlayAttributes.ActivityId, true);
            if (attribute.Equals(ExternalOutlayReportAttributes.MatterNumber)) return Column(IndexedDataEntity.ExternalOutlay, IndexedExternalOutlayAttributes.MatterNumber, true);
            if (attribute.Equals(ExternalOutlayReportAttributes.ExternalId)) return Column(IndexedDataEntity.ExternalOutlay, IndexedExternalOutlayAttributes.ExternalId, true);
            if (attribute.Equals(ExternalOutlayReportAttributes.ActivityCode)) return Column(IndexedDataEntity.ExternalOutlay, IndexedExternalOutlayAttributes.ActivityCode, true);
            if (attribute.Equals(ExternalOutlayReportAttributes.ActivityDescription)) return Column(IndexedDataEntity.ExternalOutlay, IndexedExternalOutlayAttributes.ActivityDescription, true);
            if (attribute.Equals(ExternalOutlayReportAttributes.OccurredOn)) return Column(IndexedDataEntity.ExternalOutlay, IndexedExternalOutlayAttributes.OccurredOn, true);
            if (attribute.Equals(ExternalOutlayReportAttributes.Quantity)) return Column(IndexedDataEntity.ExternalOutlay, IndexedExternalOutlayAttributes.Quantity, true);
            if (attribute.Equals(ExternalOutlayReportAttributes.Price)) return Column(IndexedDataEntity.ExternalOutlay, IndexedExternalOutlayAttributes.Price, true);
            if (attribute.Equals(ExternalOutlayReportAttributes.Amount)) return Column(IndexedDataEntity.ExternalOutlay, IndexedExternalOutlayAttributes.Amount, true);
            if (attribute.Equals(ExternalOutlayReportAttributes.Note)) return Column(IndexedDataEntity.ExternalOutlay, IndexedExternalOutlayAttributes.Note, true);
            if (attribute.Equals(ExternalOutlayReportAttributes.Source)) return Column(IndexedDataEntity.ExternalOutlay, IndexedExternalOutlayAttributes.Source, true);
            if (attribute.Equals(ExternalOutlayReportAttributes.MatterId)) return Column(IndexedDataEntity.ExternalOutlay, IndexedExternalOutlayAttributes.MatterId, true);
            if (attribute.Equals(ExternalOutlayReportAttributes.Inactive)) return Column(IndexedDataEntity.ExternalOutlay, IndexedExternalOutlayAttributes.Inactive, true);
            // ExistingMatterNumber, ActorId and ActorName come from the left-joined tables and are
            // null when no matching row exists.
            if (attribute.Equals(ExternalOutlayReportAttributes.ExistingMatterNumber)) return Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Number, true);
            if (attribute.Equals(ExternalOutlayReportAttributes.ActorId)) return Column(IndexedDataEntity.Actor, StandardAttributes.Id, true);
            if (attribute.Equals(ExternalOutlayReportAttributes.ActorName)) return Column(IndexedDataEntity.Actor, IndexedActorAttributes.Name, true);
            // Null tells BuildAttributeQuery to leave the attribute out of the select list.
            return null;
        }
    }
}
