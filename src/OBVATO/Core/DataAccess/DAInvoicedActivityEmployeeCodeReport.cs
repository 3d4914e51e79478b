/*
 * Reports summed amounts per employee and activity definition, with each row keyed by employee id
 * and definition id. Setting IsGrouped makes the inherited amount helpers aggregate. The GROUP BY
 * repeats the employee expressions without aliases, and the count query wraps the grouped query so
 * that it counts groups rather than activity rows.
 */
using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
	internal class DAInvoicedActivityEmployeeCodeReport : DAInvoicedActivityBaseReport
	{
		public DAInvoicedActivityEmployeeCodeReport(DbStorage storage, bool isInvoicedOnly)
			: base(storage, isInvoicedOnly)
		{
			// Makes every amount column a sum, matching the GROUP BY below.
			IsGrouped = true;
		}

		/// <summary>
		/// Counts groups by running the grouped query inside a subquery aliased vv; for example,
		/// two employees with three definitions each give 6.
		/// </summary>
		public override QueryBuilder BuildCountQuery(ICriteria criteria)
		{
			QueryBuilder queryBuilder = Storage.CreateQueryBuilder();
			queryBuilder += "SELECT COUNT(*) FROM (";
			queryBuilder += "SELECT 1 FROM ";
			queryBuilder += BuildVirtualTableQuery();
			if (criteria != null && !criteria.IsEmpty) {
				queryBuilder += " AND ";
				queryBuilder += criteria.ToString(this);
			}
			AppendGroupQuery(queryBuilder);
			queryBuilder += ") vv";
			return queryBuilder;
		}

		public override void AppendSelectQuery(QueryBuilder queryBuilder)
		{
			queryBuilder += "SELECT ";
			AppendUniqueCombinedId(queryBuilder, InvoicedActivityReportAttributes.UniqueCombinedId);
			queryBuilder += ", ";
			AppendEmployeeId(queryBuilder, InvoicedActivityReportAttributes.EmployeeId);
			queryBuilder += ", ";
			AppendEmployeeName(queryBuilder, InvoicedActivityReportAttributes.EmployeeName);
			queryBuilder += "," + Column(EventEntity.ActivityDefinition, StandardAttributes.Id, true) + " AS " + Column(InvoicedActivityReportAttributes.DefinitionId);
			queryBuilder += ", " + Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.Color, true) + " AS " + Column(InvoicedActivityReportAttributes.DefinitionColor);
			queryBuilder += ", " + Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.Code, true) + " AS " + Column(InvoicedActivityReportAttributes.DefinitionCode);
			// AppendAmounts adds its own leading comma after the definition code column.
			AppendAmounts(queryBuilder);
		}

		public override QueryBuilder BuildAttributeQuery(System.Collections.Generic.IEnumerable<Enum> attributes, ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
		{
			return Storage.CreateQueryBuilder();
		}

		/// <summary>
		/// Groups on the same employee expressions that the select list uses, plus the definition
		/// id.
		/// </summary>
		public override void AppendGroupQuery(QueryBuilder queryBuilder)
		{
			queryBuilder += "GROUP BY ";
			AppendEmployeeId(queryBuilder);
			queryBuilder += ", ";
			AppendEmployeeName(queryBuilder);
			queryBuilder += ", " + Column(EventEntity.ActivityDefinition, StandardAttributes.Id, true);
		}

		public override void AppendDefaultSortQuery(QueryBuilder queryBuilder)
		{
			queryBuilder += "ORDER BY " + Column(InvoicedActivityReportAttributes.EmployeeName) + ", " + Column(InvoicedActivityReportAttributes.DefinitionCode) + " ASC";
		}

		/// <summary>
		/// Builds employee id || '_' || definition id, for example 42 and 5 give "42_5"; both parts
		/// are grouping expressions, so the key is unique per row.
		/// </summary>
		public override void AppendUniqueCombinedId(QueryBuilder queryBuilder, Enum alias = null) 
		{
			AppendEmployeeId(queryBuilder);
			queryBuilder += " || '_' || ";
			queryBuilder += Column(EventEntity.ActivityDefinition, StandardAttributes.Id, true);
			if (alias != null) {
				queryBuilder += " AS " + Column(alias);
			}
		}
	}
}
