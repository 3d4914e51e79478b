/*
 * Reports summed amounts with one row per employee, where the employee is resolved through the
 * base class's actor precedence. IsGrouped makes the amount columns sums, grouped by employee id
 * and name. The count query counts distinct employee ids instead of wrapping the grouped query.
 */
using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
	internal class DAInvoicedActivityEmployeeReport : DAInvoicedActivityBaseReport
	{
		public DAInvoicedActivityEmployeeReport(DbStorage storage, bool isInvoicedOnly)
			: base(storage, isInvoicedOnly)
		{
			// Makes every amount column a sum, matching the GROUP BY on employee id and name.
			IsGrouped = true;
		}

		/// <summary>
		/// Counts distinct values of the unaliased employee-id expression over the filtered rows
		/// rather than counting joined rows.
		/// </summary>
		public override QueryBuilder BuildCountQuery(ICriteria criteria)
		{
			QueryBuilder queryBuilder = Storage.CreateQueryBuilder();
			queryBuilder += "SELECT COUNT(DISTINCT ";
			AppendEmployeeId(queryBuilder);
			queryBuilder += ") ";
			queryBuilder += " FROM ";
			queryBuilder += BuildVirtualTableQuery();
			if (criteria != null && !criteria.IsEmpty) {
				queryBuilder += " AND ";
				queryBuilder += criteria.ToString(this);
			}
			return queryBuilder;
		}

		public override void AppendSelectQuery(QueryBuilder queryBuilder)
		{
			queryBuilder += "SELECT ";
			AppendEmployeeId(queryBuilder, InvoicedActivityReportAttributes.EmployeeId);
			queryBuilder += ", ";
			AppendEmployeeName(queryBuilder, InvoicedActivityReportAttributes.EmployeeName);
			// AppendAmounts supplies the comma that separates the amounts from the name column.
			AppendAmounts(queryBuilder);
		}

		public override QueryBuilder BuildAttributeQuery(System.Collections.Generic.IEnumerable<Enum> attributes, ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
		{
			return Storage.CreateQueryBuilder();
		}

		public override void AppendGroupQuery(QueryBuilder queryBuilder)
		{
			queryBuilder += "GROUP BY ";
			AppendEmployeeId(queryBuilder);
			queryBuilder += ", ";
			AppendEmployeeName(queryBuilder);
		}

		public override void AppendDefaultSortQuery(QueryBuilder queryBuilder)
		{
			queryBuilder += "ORDER BY " + Column(InvoicedActivityReportAttributes.EmployeeName) + " ASC";
		}
	}
}
