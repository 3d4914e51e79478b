/*
 * Builds the SQL for a report with one row per assignee actor listed in the filter table, giving
 * the actor's name and, where one exists, the matching employee id. BuildVirtualTableQuery
 * produces the shared FROM clause. The load, count, attribute and id queries each wrap that clause
 * and add a WHERE from criteria rendered against this collector when criteria are given. The load
 * and attribute queries then add ordering and offset/limit.
 */
using System;
using System.Collections.Generic;

using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Core.Filter;

namespace OBVATO.Core.DataAccess
{
	class DAAssigneeActorReport : DataAccessCollector
	{
		public const string c_Prefix = "ass_act";

		public DAAssigneeActorReport(DbStorage storage)
			: base(storage, c_Prefix, typeof(AssigneeActorReportAttributes))
		{
			// Receives the same prefix and attribute type as the base constructor call, so the
			// mappings cover the same report attributes the collector was built for.
			ConstructMappings(c_Prefix, typeof(AssigneeActorReportAttributes));
		}

		/// <summary>
		/// The Id column is the filter row's id, which the join requires to equal the actor's id.
		/// So Id and the actor's identity are the same value in every row.
		/// </summary>
		public override QueryBuilder BuildLoadQuery(ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
		{
			var queryBuilder = Storage.CreateQueryBuilder();

			queryBuilder += "SELECT ";
			queryBuilder += Column(FiltersEntity.AssigneeActor, StandardAttributes.Id) + " AS " + Column(StandardAttributes.Id) + ", ";
			queryBuilder += Column(FiltersEntity.AssigneeActor, FilterAssigneeActorAttributes.NumberOfOccurences) + " AS " + Column(AssigneeActorReportAttributes.NumberOfOccurences) + ", ";

			queryBuilder += Column(IndexedDataEntity.Actor, IndexedActorAttributes.Name) + " AS " + Column(AssigneeActorReportAttributes.FullName) + ", ";
			// This column is NULL for actors without an employee row, because the employee table
			// is LEFT JOINed in BuildVirtualTableQuery.
			queryBuilder += Column(BusinessEntity.Employee, StandardAttributes.Id) + " AS " + Column(AssigneeActorReportAttributes.EmployeeId);
			queryBuilder += " FROM ";
			queryBuilder += BuildVirtualTableQuery();

			// With null or empty criteria no WHERE is written and every row of the joined tables
			// is returned.
			if (criteria != null && !criteria.IsEmpty)
			{
				queryBuilder += " WHERE ";
				queryBuilder += criteria.ToString(this);
			}

			// The default order uses the FullName output alias here, while BuildAttributeQuery
			// orders by the underlying name column instead.
			if (sortDescriptor.Count == 0)
			{
				queryBuilder += " ORDER BY " + Column(AssigneeActorReportAttributes.FullName);
			}
			else
			{
				AppendSortExpression(queryBuilder, null, sortDescriptor);
			}

			AppendOffsetLimit(queryBuilder, offset, limit, false);

			return queryBuilder;
		}

		/// <summary>
		/// Uses the same virtual table and criteria as the load query, so the count matches the
		/// rows that query returns before offset and limit.
		/// </summary>
		public override QueryBuilder BuildCountQuery(ICriteria criteria)
		{
			var queryBuilder = Storage.CreateQueryBuilder();

			queryBuilder += "SELECT COUNT(*) FROM ";
			queryBuilder += BuildVirtualTableQuery();

			if (criteria != null && !criteria.IsEmpty)
			{
				queryBuilder += " WHERE ";
				queryBuilder += criteria.ToString(this);
			}

			return queryBuilder;
		}

		public override QueryBuilder BuildAttributeQuery(IEnumerable<Enum> attributes, ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
		{
			var queryBuilder = Storage.CreateQueryBuilder();

			queryBuilder += "SELECT ";

			var first = true;
			foreach (var attribute in attributes)
			{
				// Only Id and the full name are supported; other attributes are skipped, separator
				// included.
				if (!attribute.Equals(StandardAttributes.Id) && !attribute.Equals(AssigneeActorReportAttributes.FullName))
				{
					continue;
				}

				if (!first)
				{
					queryBuilder += ", ";
				}
				else
				{
					first = false;
				}

				if (attribute.Equals(StandardAttributes.Id))
				{
					queryBuilder += Column(FiltersEntity.AssigneeActor, StandardAttributes.Id) + " AS " + Column(StandardAttributes.Id);
				}
				else if (attribute.Equals(AssigneeActorReportAttributes.FullName))
				{
					queryBuilder += Column(IndexedDataEntity.Actor, IndexedActorAttributes.Name) + " AS " + Column(AssigneeActorReportAttributes.FullName);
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
				// This default sort uses the actor name column itself, so it works whether or not
				// the name attribute was requested.
				queryBuilder += " ORDER BY " + Column(IndexedDataEntity.Actor, IndexedActorAttributes.Name);
			}
			else
			{
				AppendSortExpression(queryBuilder, null, sortDescriptor);
			}

			AppendOffsetLimit(queryBuilder, offset, limit, false);

			return queryBuilder;
		}

		/// <summary>
		/// The inner join drops filter rows whose id has no indexed actor. The LEFT JOIN keeps
		/// actors with no employee. An actor matched by two employee rows would appear twice.
		/// </summary>
		public override string BuildVirtualTableQuery()
		{
			var queryBuilder = Storage.CreateQueryBuilder();

			queryBuilder += TableName(FiltersEntity.AssigneeActor);
			queryBuilder += " JOIN " + TableName(IndexedDataEntity.Actor) + " ON " + Column(IndexedDataEntity.Actor, StandardAttributes.Id) + " = " + Column(FiltersEntity.AssigneeActor, StandardAttributes.Id);
			queryBuilder += " LEFT JOIN " + TableName(BusinessEntity.Employee) + " ON " + Column(BusinessEntity.Employee, EmployeeAttributes.ActorId) + " = " + Column(FiltersEntity.AssigneeActor, StandardAttributes.Id);

			// Trailing semicolons are stripped so the text can sit after FROM inside a larger
			// statement.
			return queryBuilder.CommandText.TrimEnd(new char[] { ';' });
		}

		/// <summary>
		/// Selects one id column, qualified by alias when one is given, DISTINCT unless
		/// selectDistinct is false. It orders by that same column.
		/// </summary>
		public override QueryBuilder BuildGetIdsQuery(Enum entity, Enum idAttributes, string alias = null, ICriteria criteria = null, bool selectDistinct = true)
		{
			var queryBuilder = Storage.CreateQueryBuilder();

			queryBuilder += (selectDistinct ? "SELECT DISTINCT " : "SELECT ") + Column(alias, entity, idAttributes);
			queryBuilder += "FROM " + BuildVirtualTableQuery();

			if (criteria != null && !criteria.IsEmpty)
			{
				queryBuilder += " WHERE ";
				queryBuilder += criteria.ToString(this);
			}

			queryBuilder += " ORDER BY " + Column(alias, entity, idAttributes);

			return queryBuilder;
		}
	}
}
