/*
 * Builds the SQL for an aging report with one row per employee and activity definition. It reuses
 * the joined source, the employee expressions and the amount sums inherited from
 * DATECAgingByEmployeeReport. The load query puts the definition's id, color and code beside the
 * employee columns and totals, filters the shared FROM/WHERE text with optional criteria, groups
 * by employee and definition, and then sorts and pages. The count query reads the same source with
 * the same criteria.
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
    internal class DATECAgingByEmployeeCodeReport : DATECAgingByEmployeeReport
    {
        public DATECAgingByEmployeeCodeReport(DbStorage storage) : base(storage) { }

        public string Language { get; set; }

        public override QueryBuilder BuildLoadQuery(ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            QueryBuilder builder = Storage.CreateQueryBuilder();
            builder += "SELECT " + Column(EventEntity.ActivityDefinition, StandardAttributes.Id, true) + " AS " + Column(InvoicedActivityReportAttributes.DefinitionId) + ", " +
                Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.Color, true) + " AS " + Column(InvoicedActivityReportAttributes.DefinitionColor) + ", " +
                Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.Code, true) + " AS " + Column(InvoicedActivityReportAttributes.DefinitionCode) + ", ";

            AppendEmployeeName(builder, TECAgingReportAttributes.EmployeeName);
            builder += ", ";

            AppendEmployeeId(builder, TECAgingReportAttributes.EmployeeId);
            builder += ", ";

            // The interval sum columns and their trailing comma are added together, so with no
            // intervals the select list goes straight to the aging total without a stray comma.
            if (Intervals != null && Intervals.Count > 0)
            {
                AppendIntervalsSums(builder);
                builder += ", ";
            }

            // Passing no start or end makes the aging total an unbounded sum of the billing amount
            // over every row of the group.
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
                // BuildVirtualTableQuery already ends in a WHERE clause with default conditions,
                // so criteria are joined with AND instead of opening a new WHERE.
                builder += " AND ";
                builder += criteria.ToString(this);
            }

            // Group
            builder += " GROUP BY ";
            // Grouping uses the same coalesce expressions as the select list, so each selected
            // employee column is a grouping key. The definition id is the third key.
            AppendEmployeeId(builder);
            builder += ", ";
            AppendEmployeeName(builder);
            builder += ", " + Column(EventEntity.ActivityDefinition, StandardAttributes.Id, true);

            // Sort
            if (sortDescriptor.Count == 0)
            {
                // With an empty sort descriptor the rows are ordered by employee name.
                // sortDescriptor must not be null, because Count is read without a check.
                builder += "ORDER BY ";
                AppendEmployeeName(builder);
            }
            else
            {
                AppendSortExpression(builder, null, sortDescriptor);
            }

            AppendOffsetLimit(builder, offset, limit);
            return builder;
        }

        /// <summary>
        /// Counts distinct employee and definition pairs, matching the rows of the load query.
        /// </summary>
        public override QueryBuilder BuildCountQuery(ICriteria criteria)
        {
            QueryBuilder builder = Storage.CreateQueryBuilder(); ;
            // The row constructor inside DISTINCT treats the employee id and definition id as one
            // value, so no GROUP BY is needed to count the pairs.
            builder += "SELECT Count(DISTINCT (";
            AppendEmployeeId(builder);
            builder += ", " + Column(EventEntity.ActivityDefinition, StandardAttributes.Id, true) + "))";

            builder += " FROM ";
            builder += BuildVirtualTableQuery();

            // Clauses from criteria
            if (criteria != null && !criteria.IsEmpty)
            {
                builder += " AND ";
                builder += criteria.ToString(this);
            }

            return builder;
        }

        public override QueryBuilder BuildAttributeQuery(IEnumerable<Enum> attributes, ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            // Returns an empty builder rather than the null the base class returns.
            return Storage.CreateQueryBuilder();
        }
    }
}
