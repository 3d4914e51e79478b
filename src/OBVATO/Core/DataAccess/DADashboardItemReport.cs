/*
 * Builds SQL for dashboard item reports. Each row pairs a dashboard item's id, matter flag and
 * object class ids with its display name, which comes from a user string in the current Language.
 * BuildVirtualTableQuery produces the shared FROM source: the dashboard item table left-joined to
 * user strings. The load, count and attribute queries each put that source after their own SELECT
 * list and add a WHERE only for non-empty criteria; all but the count query then add ordering and
 * paging. Language is read each time the virtual table is built, so set it before calling any
 * Build method.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Security;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    #region DADashboardItemReport

    /// <summary>
    /// Class used to create the queries needed to load DashboardItem for Reports
    /// </summary>
    internal class DADashboardItemReport : DataAccessCollector
    {
        /// <summary>
        /// Prefix passed both to the base constructor and to ConstructMappings with the report
        /// attributes enum.
        /// </summary>
        public const string c_Prefix = "dashir";

        #region Constructor

        /// <summary>
        /// Default Constructor used to create the queries needed to load DashboardItem for Report
        /// </summary>
        public DADashboardItemReport(DbStorage storage) : base(storage, c_Prefix, typeof(DashboardItemReportAttributes))
        {
            // Registers the DashboardItemReportAttributes mappings under the same prefix that was
            // given to the base.
            ConstructMappings(c_Prefix, typeof(DashboardItemReportAttributes));
        }

        #endregion

        /// <summary>
        /// Language value matched against the user string language column. BuildVirtualTableQuery
        /// reads it, so a change affects only queries built afterwards.
        /// </summary>
        public string Language { get; set; }

        #region Methods

        #region Public

        /// <summary>
        /// Returns the query used to load dashboard item reports
        /// </summary>
        public override QueryBuilder BuildLoadQuery(ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            //build the query
            QueryBuilder queryBuilder = Storage.CreateQueryBuilder();

            //select
            queryBuilder += "SELECT " +
                Column(BusinessEntity.DashboardItem, StandardAttributes.Id, true) + " AS " + Column(StandardAttributes.Id) + ", " +
                Column(ListEntity.UserString, UserStringAttributes.Value, true) + " AS " + Column(DashboardItemReportAttributes.Name) + ", " +
                Column(BusinessEntity.DashboardItem, DashboardItemAttributes.IsMatter, true) + " AS " + Column(DashboardItemReportAttributes.IsMatter) + ", " +
                Column(BusinessEntity.DashboardItem, DashboardItemAttributes.ObjectClassIds, true) + " AS " + Column(DashboardItemReportAttributes.ObjectClassIds);

            queryBuilder += "FROM ";
            queryBuilder += BuildVirtualTableQuery();

            // Null or empty criteria adds no WHERE clause, so every dashboard item row is
            // returned. Otherwise the criteria renders itself against this collector.
            if (criteria != null && !criteria.IsEmpty)
            {
                queryBuilder += " WHERE ";
                queryBuilder += criteria.ToString(this);
            }

            // With no caller sort fields, rows are ordered by the localized Name alias, ascending.
            // sortDescriptor must not be null because its Count is read.
            if (sortDescriptor.Count == 0)
            {
                queryBuilder += "ORDER BY " + Column(DashboardItemReportAttributes.Name) + " ASC ";
            }
            else
            {
                AppendSortExpression(queryBuilder, null, sortDescriptor);
            }

            AppendOffsetLimit(queryBuilder, offset, limit);

            return queryBuilder;
        }

        /// <summary>
        /// Returns the query used to count dashboard item reports
        /// </summary>
        public override QueryBuilder BuildCountQuery(ICriteria criteria)
        {
            //build the query
            QueryBuilder queryBuilder = Storage.CreateQueryBuilder();

            //select
            queryBuilder += "SELECT COUNT(*) FROM ";
            // Uses the same virtual table and criteria as BuildLoadQuery but adds no ordering or
            // paging, so the total matches the rows the load query pages through.
            queryBuilder += BuildVirtualTableQuery();

            if (criteria != null && !criteria.IsEmpty)
            {
                queryBuilder += " WHERE ";
                queryBuilder += criteria.ToString(this);
            }

            return queryBuilder;
        }

        /// <summary>
        /// Returns the query used to load dashboard item reports attributes
        /// </summary>
        public override QueryBuilder BuildAttributeQuery(IEnumerable<Enum> attributes, ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            //build the query
            QueryBuilder queryBuilder = Storage.CreateQueryBuilder();

            //select
            queryBuilder += "SELECT ";

            // first puts a comma before every column except the first. For Id then Name, the list
            // reads "id column AS Id, user string value AS Name".
            bool first = true;
            foreach (var entity in attributes)
            {
                if (!first)
                {
                    queryBuilder += ", ";
                }
                else
                {
                    first = false;
                }

                // Each requested attribute maps to the same source column and alias as in
                // BuildLoadQuery, so rows read the same way whichever query produced them.
                if (entity.Equals(StandardAttributes.Id))
                {
                    queryBuilder += Column(BusinessEntity.DashboardItem, StandardAttributes.Id, true) + " AS " + Column(StandardAttributes.Id);
                }
                else if (entity.Equals(DashboardItemReportAttributes.Name))
                {
                    queryBuilder += Column(ListEntity.UserString, UserStringAttributes.Value, true) + " AS " + Column(DashboardItemReportAttributes.Name);
                }
                else if (entity.Equals(DashboardItemReportAttributes.IsMatter))
                {
                    queryBuilder += Column(BusinessEntity.DashboardItem, DashboardItemAttributes.IsMatter, true) + " AS " + Column(DashboardItemReportAttributes.IsMatter);
                }
                else if (entity.Equals(DashboardItemReportAttributes.ObjectClassIds))
                {
                    queryBuilder += Column(BusinessEntity.DashboardItem, DashboardItemAttributes.ObjectClassIds, true) + " AS " + Column(DashboardItemReportAttributes.ObjectClassIds);
                }
            }

            queryBuilder += "FROM ";
            queryBuilder += BuildVirtualTableQuery();

            if (criteria != null && !criteria.IsEmpty)
            {
                queryBuilder += " WHERE ";
                queryBuilder += criteria.ToString(this);
            }

            if (sortDescriptor.Count == 0)
            {
                // The default sort here names the user string value column directly, where
                // BuildLoadQuery uses the Name alias; both hold the localized name.
                queryBuilder += "ORDER BY " + Column(ListEntity.UserString, UserStringAttributes.Value, true) + " ASC ";
            }
            else
            {
                AppendSortExpression(queryBuilder, null, sortDescriptor);
            }

            AppendOffsetLimit(queryBuilder, offset, limit);

            return queryBuilder;
        }

        #endregion

        /// <summary>
        /// Returns the FROM source text shared by the three queries, built in a separate
        /// QueryBuilder from the storage.
        /// </summary>
        public override string BuildVirtualTableQuery()
        {
            //build the query
            QueryBuilder queryBuilder = Storage.CreateQueryBuilder();

            //from
            queryBuilder += TableName(BusinessEntity.DashboardItem);
            // The left join keeps dashboard items that have no matching user string; their Name
            // comes back null. A match needs the fixed type parameter, the item's Name as string
            // id, and the current Language.
            queryBuilder += "LEFT JOIN " + TableName(ListEntity.UserString) + " ON " + Column(ListEntity.UserString, UserStringAttributes.Type) + " = " + queryBuilder.FormatParam("dashboard_item_name") + " AND " + Column(ListEntity.UserString, UserStringAttributes.StringId) + " = " + Column(BusinessEntity.DashboardItem, DashboardItemAttributes.Name) + " AND " + Column(ListEntity.UserString, UserStringAttributes.Language) + " = " + queryBuilder.FormatParam(Language);

            // Trailing semicolons are stripped so the text can be embedded after FROM and followed
            // by WHERE and ORDER BY.
            string virtualTable = queryBuilder.CommandText.TrimEnd(';');

            return virtualTable;
        }

        #endregion
    }

    #endregion
}
