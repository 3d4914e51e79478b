/*
 * Builds SQL for an aging report with one row per employee and matter. It adds the matter number,
 * description, pricing mode, info bureau and client name to the inherited employee columns and
 * billing sums. The load and count queries share BuildVirtualTableQuery, optional criteria
 * appended with AND, and AppendGroupQuery, so the count wraps the same grouped rows that the load
 * query returns before paging. The two aggregate types at the end add nothing beyond their base
 * constructors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using OBVATO.Core.Storage;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using Npgsql;


namespace OBVATO.Core.DataAccess
{
    internal class DATECAgingByEmployeeMatterReport : DATECAgingByEmployeeReport
    {
        public DATECAgingByEmployeeMatterReport(DbStorage storage) : base(storage) { }

        public string Language { get; set; }

        public override QueryBuilder BuildLoadQuery(ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            QueryBuilder builder = Storage.CreateQueryBuilder();
            // The client name is read through the client actor alias joined in
            // BuildVirtualTableQuery. It is also a grouping key in AppendGroupQuery, so it can be
            // selected without an aggregate.
            builder += "SELECT " + Column(IndexedDataEntity.Matter, StandardAttributes.Id, true) + " AS " + Column(TECAgingReportAttributes.MatterId) + ", " +
                Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Number, true) + " AS " + Column(TECAgingReportAttributes.MatterNumber) + ", " +
                Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Description, true) + " AS " + Column(TECAgingReportAttributes.MatterDescription) + ", " +
                Column(IndexedDataEntity.Matter, IndexedMatterAttributes.InfoBureauId, true) + " AS " + Column(TECAgingReportAttributes.InfoBureauId) + ", " +
                Column(IndexedDataEntity.Matter, IndexedMatterAttributes.PricingMode, true) + " AS " + Column(TECAgingReportAttributes.PricingMode) + ", " +
                Column(BusinessEntity.InfoBureau, InfoBureauAttributes.Identifiant, true) + " AS " + Column(TECAgingReportAttributes.InfoBureauIdentifiant) + ", " +
                Column(c_ClientActorAlias, IndexedDataEntity.Actor, IndexedActorAttributes.Name) + " AS " + Column(TECAgingReportAttributes.ClientName) + ", ";

            AppendEmployeeName(builder, TECAgingReportAttributes.EmployeeName);
            builder += ", ";

            AppendEmployeeId(builder, TECAgingReportAttributes.EmployeeId);
            builder += ", ";

            // Interval sums are optional, and their comma is emitted only with them to keep the
            // column list valid.
            if (Intervals != null && Intervals.Count > 0)
            {
                AppendIntervalsSums(builder);
                builder += ", ";
            }

            AppendTecSum(builder, null, null, TECAgingReportAttributes.AgingTotal);

            builder += ", ";
            AppendOutlaySum(builder, TECAgingReportAttributes.OutlayTotal);
            builder += ", ";

            AppendFeeSum(builder, TECAgingReportAttributes.FeeTotal);

            builder += " FROM ";
            builder += BuildVirtualTableQuery();

            // Clauses from criteria
            if (criteria != null && !criteria.IsEmpty)
            {
                // The shared source already ends with a WHERE and its default conditions, so extra
                // criteria are chained with AND.
                builder += " AND ";
                builder += criteria.ToString(this);
            }

            // Group
            AppendGroupQuery(builder);
            
            // Sort
            if (sortDescriptor.Count == 0)
            {
                // The default order is matter number, then employee name within each matter. A
                // non-empty descriptor replaces both.
                builder += "ORDER BY " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Number, true);
                builder += ", ";
                AppendEmployeeName(builder);
            }
            else
            {
                AppendSortExpression(builder, null, sortDescriptor);
            }

            AppendOffsetLimit(builder, offset, limit);
            return builder;
        }

        public override QueryBuilder BuildCountQuery(ICriteria criteria)
        {
            QueryBuilder builder = Storage.CreateQueryBuilder();
            // Counting the rows of the grouped subquery gives one count per group, so the total
            // follows any change made in AppendGroupQuery.
            builder += "SELECT COUNT(*) FROM (";
            builder += "SELECT 1 FROM ";
            builder += BuildVirtualTableQuery();

            // Clauses from criteria
            if (criteria != null && !criteria.IsEmpty)
            {
                builder += " AND ";
                builder += criteria.ToString(this);
            }

            AppendGroupQuery(builder);
            // The alias names the derived table so it can stand in the outer FROM.
            builder += ") vv";

            return builder;
        }

        /// <summary>
        /// Emits the GROUP BY clause shared by the load and count queries. Its keys are the
        /// coalesced employee id and name, the matter id, the info bureau id and the client name,
        /// so each output row is one employee on one matter.
        /// </summary>
        public void AppendGroupQuery(QueryBuilder queryBuilder)
        {
            queryBuilder += "GROUP BY ";
            AppendEmployeeId(queryBuilder);
            queryBuilder += ", ";
            AppendEmployeeName(queryBuilder);
            queryBuilder += ", " + Column(IndexedDataEntity.Matter, StandardAttributes.Id, true) + ", " +
                Column(BusinessEntity.InfoBureau, StandardAttributes.Id, true) + ", " +
                Column(c_ClientActorAlias, IndexedDataEntity.Actor, IndexedActorAttributes.Name);
        }

        public override QueryBuilder BuildAttributeQuery(IEnumerable<Enum> attributes, ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            // Returns an empty builder rather than the null the base class returns.
            return Storage.CreateQueryBuilder();
        }
    }

    /// <summary>
    /// Only forwards storage to DATECAgingByEmployeeAggregate. The separate type adds no behaviour.
    /// </summary>
    internal class DATECAgingByEmployeeMatterAggregate : DATECAgingByEmployeeAggregate
    {
        public DATECAgingByEmployeeMatterAggregate(DbStorage storage) : base(storage) { }
    }

    internal class DATECAgingByEmployeeCodeAggregate : DATECAgingByEmployeeAggregate
    {
        public DATECAgingByEmployeeCodeAggregate(DbStorage storage) : base(storage) { }
    }
}
