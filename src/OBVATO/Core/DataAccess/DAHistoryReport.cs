/*
 * Builds the queries of the history report. BuildVirtualTableQuery wraps the logging table in a
 * subselect that renames each stored column to its report column. The load, attribute and count
 * queries all select from that subselect and name columns only through Column(attribute).
 * AppendOrder gives the load and attribute queries the same default order, and ColumnsOf turns the
 * requested attributes into a select list.
 */
using System;
using System.Collections.Generic;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// The history report: one row per entry of the history of the business objects
    /// (audit.business_object_logging), read from a virtual table aliased
    /// HistoryReport.c_UserAlias, the alias the user filter names; newest first by default.
    /// </summary>
    internal class DAHistoryReport : DataAccessCollector
    {
        public DAHistoryReport(DbStorage storage)
            : base(storage, "hr", typeof(HistoryReportAttributes))
        {
            // Sets up the report attribute columns that the subselect's aliases and the outer
            // queries share. It is given the same prefix and enum type as the base constructor.
            ConstructMappings("hr", typeof(HistoryReportAttributes));
        }

        public override QueryBuilder BuildLoadQuery(ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            QueryBuilder qb = Storage.CreateQueryBuilder();
            // SELECT * returns every aliased column of the subselect.
            qb += "SELECT * FROM " + BuildVirtualTableQuery();
            AppendWhereCriteria(qb, criteria);
            // The order is set before paging, so offset and limit cut the ordered list.
            AppendOrder(qb, sortDescriptor);
            AppendOffsetLimit(qb, offset, limit);
            return qb;
        }

        public override QueryBuilder BuildCountQuery(ICriteria criteria)
        {
            QueryBuilder qb = Storage.CreateQueryBuilder();
            // No ORDER BY here, since order does not change a count.
            qb += "SELECT COUNT(*) FROM " + BuildVirtualTableQuery();
            AppendWhereCriteria(qb, criteria);
            return qb;
        }

        public override QueryBuilder BuildAttributeQuery(IEnumerable<Enum> attributes, ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            QueryBuilder qb = Storage.CreateQueryBuilder();
            // The select list is only as wide as the attributes asked for, and each name is an
            // alias that the subselect gives.
            qb += "SELECT " + string.Join(", ", ColumnsOf(attributes)) + " FROM " + BuildVirtualTableQuery();
            AppendWhereCriteria(qb, criteria);
            AppendOrder(qb, sortDescriptor);
            AppendOffsetLimit(qb, offset, limit);
            return qb;
        }

        public override string BuildVirtualTableQuery()
        {
            // Inside the subselect the log table's own columns are read; outside it only the
            // aliases given by As exist.
            Enum log = AuditEntity.BusinessObjectLogging;
            QueryBuilder vt = Storage.CreateQueryBuilder();
            vt += "(SELECT ";
            vt += Column(log, StandardAttributes.Id, true) + As(HistoryReportAttributes.Id) + ", ";
            vt += Column(log, BusinessObjectLoggingAttributes.ObjectClassId, true) + As(HistoryReportAttributes.ObjectClassId) + ", ";
            vt += Column(log, BusinessObjectLoggingAttributes.ObjectId, true) + As(HistoryReportAttributes.ObjectId) + ", ";
            vt += Column(log, BusinessObjectLoggingAttributes.ObjectLabel, true) + As(HistoryReportAttributes.ObjectLabel) + ", ";
            vt += Column(log, BusinessObjectLoggingAttributes.ParentObjectClassId, true) + As(HistoryReportAttributes.ObjectParentClassId) + ", ";
            // The parent object's label fills the ObjectParentCode report column.
            vt += Column(log, BusinessObjectLoggingAttributes.ParentObjectLabel, true) + As(HistoryReportAttributes.ObjectParentCode) + ", ";
            vt += Column(log, BusinessObjectLoggingAttributes.ActionId, true) + As(HistoryReportAttributes.ActionId) + ", ";
            vt += Column(log, BusinessObjectLoggingAttributes.UserName, true) + As(HistoryReportAttributes.UserName) + ", ";
            vt += Column(log, BusinessObjectLoggingAttributes.ActionTimestamp, true) + As(HistoryReportAttributes.ActionTimestamp);
            // No rows are left out inside the subselect; all filtering comes from the criteria
            // added outside it.
            vt += "FROM " + TableName(log) + ") AS " + HistoryReport.c_UserAlias;
            return vt.CommandText;
        }

        private void AppendOrder(QueryBuilder qb, SortDescriptor sortDescriptor)
        {
            // The default is newest first, with the id breaking ties. For example, two actions
            // logged at the same instant come out higher id first, which keeps page boundaries
            // stable.
            if (sortDescriptor == null || sortDescriptor.Count == 0)
                qb += "ORDER BY " + Column(HistoryReportAttributes.ActionTimestamp) + " DESC, " + Column(HistoryReportAttributes.Id) + " DESC";
            else
                AppendSortExpression(qb, null, sortDescriptor);
        }

        private IEnumerable<string> ColumnsOf(IEnumerable<Enum> attributes)
        {
            // Lazy: the names are produced as string.Join enumerates them, and an empty attribute
            // list gives an empty select list.
            foreach (Enum attribute in attributes)
                yield return Column(attribute);
        }
    }
}
