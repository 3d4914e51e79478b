/*
 * Builds the SQL for a report that splits recorded time into one row per employee, fee and fee
 * rate, with the summed elapsed time. BuildLoadQuery and BuildCountQuery share the join text from
 * BuildVirtualTableQuery, the caller's criteria and the grouping from AppendGroupQuery. As a
 * result, the count equals the number of rows the load query can return.
 */
using System;
using System.Collections.Generic;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Report rows group recorded time by employee, fee code and fee rate, so each row is one
    /// employee/fee/rate combination with its summed elapsed time.
    /// </summary>
    internal class DATECVentilationReport : DataAccessCollector
    {
        /// <summary>
        /// Column prefix passed both to the base constructor and to ConstructMappings, so both use
        /// the same names.
        /// </summary>
        public const string c_Prefix = "tecvr";

        public DATECVentilationReport(DbStorage storage)
            : base(storage, c_Prefix, typeof(TECVentilationReportAttributes))
        {
            ConstructMappings(
                c_Prefix,
                typeof(TECVentilationReportAttributes)
                );
        }

        /// <summary>
        /// criteria may be null or empty, and then the WHERE is left out; sortDescriptor must be
        /// non-null because its Count is read. Without sort keys, rows are ordered by employee name
        /// then fee code. Rows that share both but differ in rate have no defined order between
        /// them.
        /// </summary>
        public override QueryBuilder BuildLoadQuery(ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            QueryBuilder qb = Storage.CreateQueryBuilder();

            qb += "SELECT ";
            qb += Column(EventEntity.ActivityTime, ActivityTimeAttributes.ActorId, true) + " AS " + Column(TECVentilationReportAttributes.EmployeeId) + ", ";
            qb += Column(EventEntity.ActivityTime, ActivityTimeAttributes.FeeId, true) + " AS " + Column(TECVentilationReportAttributes.FeeId) + ", ";
            qb += Column(IndexedDataEntity.Actor, IndexedActorAttributes.Name, true) + " AS " + Column(TECVentilationReportAttributes.EmployeeName) + ", ";
            qb += Column(BusinessEntity.Fee, FeeAttributes.Code, true) + " AS " + Column(TECVentilationReportAttributes.FeeCode) + ", ";
            // The fee rate is part of the GROUP BY, so entries with differing rates stay in
            // separate rows.
            qb += Column(EventEntity.ActivityTime, ActivityTimeAttributes.FeeRate, true) + " AS " + Column(TECVentilationReportAttributes.FeeRate) + ", ";
            // For example, one employee with fee A entries of 1 h and 2 h at rate 100, plus one
            // entry of 0.5 h at rate 120, yields two rows with Time 3 and 0.5.
            qb += "SUM( " + Column(EventEntity.ActivityTime, ActivityTimeAttributes.ElapsedTime, true) + " ) AS " + Column(TECVentilationReportAttributes.Time);

            qb += "FROM ";
            qb += BuildVirtualTableQuery();

            if (criteria != null && !criteria.IsEmpty)
            {
                qb += " WHERE ";
                qb += criteria.ToString(this);
            }

            AppendGroupQuery(qb);

            if (sortDescriptor.Count == 0)
            {
                qb += "ORDER BY " + Column(IndexedDataEntity.Actor, IndexedActorAttributes.Name, true);
                qb += ", " + Column(BusinessEntity.Fee, FeeAttributes.Code, true);
            }
            else
            {
                AppendSortExpression(qb, null, sortDescriptor);
            }

            AppendOffsetLimit(qb, offset, limit);

            return qb;
        }

        /// <summary>
        /// Counts employee/fee/rate groups, not time entries, by wrapping the grouped query; for
        /// the example above the result is 2.
        /// </summary>
        public override QueryBuilder BuildCountQuery(ICriteria criteria)
        {
            QueryBuilder qb = Storage.CreateQueryBuilder();

            qb += "SELECT COUNT(*) FROM (";

            qb += "SELECT 1 FROM ";
            qb += BuildVirtualTableQuery();

            if (criteria != null && !criteria.IsEmpty)
            {
                qb += " WHERE ";
                qb += criteria.ToString(this);
            }

            AppendGroupQuery(qb);
            qb += ") vv";
            return qb;
        }

        /// <summary>
        /// The actor and fee ids are grouped along with the time entry's actor and fee ids, so the
        /// actor name and fee code selected in the load query come from grouped keys. Because the
        /// fee is left-joined, entries without a fee group together per actor and rate, with a NULL
        /// fee code.
        /// </summary>
        public void AppendGroupQuery(QueryBuilder queryBuilder)
        {
            queryBuilder += "GROUP BY " + Column(EventEntity.ActivityTime, ActivityTimeAttributes.ActorId, true);
            queryBuilder += ", " + Column(EventEntity.ActivityTime, ActivityTimeAttributes.FeeId, true);
            queryBuilder += ", " + Column(EventEntity.ActivityTime, ActivityTimeAttributes.FeeRate, true);
            queryBuilder += ", " + Column(IndexedDataEntity.Actor, StandardAttributes.Id, true);
            queryBuilder += ", " + Column(BusinessEntity.Fee, StandardAttributes.Id, true);
        }

        public override QueryBuilder BuildAttributeQuery(IEnumerable<Enum> attributes, ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            return Storage.CreateQueryBuilder();
        }

        /// <summary>
        /// Unlike the per-employee report, ActivityTime and Actor are inner-joined, so activities
        /// without a non-deleted time entry, or whose entry's actor is missing, produce no rows.
        /// Fee stays a left join, so entries without a fee are still summed. Deleted = false sits
        /// in the join condition. The trailing semicolon is trimmed so the text can follow FROM in
        /// a larger statement.
        /// </summary>
        public override string BuildVirtualTableQuery()
        {
            return (
                Storage.CreateQueryBuilder() +
                TableName(IndexedDataEntity.Activity) +
                "JOIN " + TableName(EventEntity.ActivityDefinition) + " ON " + Column(EventEntity.ActivityDefinition, StandardAttributes.Id, true) + " = " + Column(IndexedDataEntity.Activity, IndexedActivityAttributes.DefinitionId, true)  +
                "JOIN " + TableName(IndexedDataEntity.Matter) + " ON " + Column(IndexedDataEntity.Activity, IndexedActivityAttributes.MatterId, true) + " = " + Column(IndexedDataEntity.Matter, StandardAttributes.Id, true)  +
                "JOIN " + TableName(BusinessEntity.InfoBureau) + " ON " + Column(BusinessEntity.InfoBureau, StandardAttributes.Id, true) + " = " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.InfoBureauId, true)  +
                "LEFT JOIN " + TableName(IndexedDataEntity.SubLedgerTransaction) + " ON " + Column(IndexedDataEntity.SubLedgerTransaction, StandardAttributes.Id, true) + " = " + Column(IndexedDataEntity.Activity, IndexedActivityAttributes.InvoiceId, true) +
                "JOIN " + TableName(EventEntity.ActivityTime) + " ON " + Column(EventEntity.ActivityTime, ActivityTimeAttributes.ActivityId, true) + " = " + Column(IndexedDataEntity.Activity, StandardAttributes.Id, true) +
                    " AND " + Column(EventEntity.ActivityTime, TrackingAttributes.Deleted, true) + " = false " +
                "JOIN " + TableName(IndexedDataEntity.Actor) + " ON " + Column(EventEntity.ActivityTime, ActivityTimeAttributes.ActorId, true) + " = " + Column(IndexedDataEntity.Actor, StandardAttributes.Id, true) +
                "LEFT JOIN " + TableName(BusinessEntity.Fee) + " ON " + Column(EventEntity.ActivityTime, ActivityTimeAttributes.FeeId, true) + " = " + Column(BusinessEntity.Fee, StandardAttributes.Id, true)
                ).CommandText.TrimEnd(';');
        }
    }
}
