/*
 * Builds the SQL for a report of document versions, giving each version's id, comments, file
 * timestamp, creation time, document name and the full name of the actor whose login created it.
 * BuildVirtualTableQuery supplies a join chain from versions through user logins, documents and
 * actors. The load, count and attribute queries each select from that chain and add criteria, a
 * default sort by id, and paging. The chain is not wrapped in an aliased derived table, so select
 * lists name columns by their source tables and by the act alias.
 */
using System;
using System.Collections.Generic;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    internal class DAJaltetroDocVersionReport : DataAccessCollector
    {
        public DAJaltetroDocVersionReport(DbStorage storage)
            : base(storage, "dvr", typeof(JaltetroDocVersionReportAttributes))
        {
        }

        /// <summary>
        /// Selects the six report columns from the join chain, renaming each source column with AS
        /// to its report attribute's column. Criteria go into a WHERE clause only when present and
        /// not empty.
        /// </summary>
        public override QueryBuilder BuildLoadQuery(ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            QueryBuilder qb = Storage.CreateQueryBuilder();
            qb += "SELECT ";
            qb += Column(JaltetroEntity.JaltetroDocVersion, StandardAttributes.Id, true) + " AS " + Column(StandardAttributes.Id) + ", ";
            qb += Column(JaltetroEntity.JaltetroDocVersion, JaltetroDocVersionAttributes.Comments, true) + " AS " + Column(JaltetroDocVersionReportAttributes.Comments) + ", ";
            qb += Column(JaltetroEntity.JaltetroDocVersion, JaltetroDocVersionAttributes.FileTimestamp, true) + " AS " + Column(JaltetroDocVersionReportAttributes.FileTimestamp) + ", ";
            qb += Column(JaltetroEntity.JaltetroDocVersion, TrackingAttributes.CreatedOn, true) + " AS " + Column(JaltetroDocVersionReportAttributes.CreatedOn) + ", ";            
            qb += Column(JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.Name, true) + " AS " + Column(JaltetroDocVersionReportAttributes.FileName) + ", ";
            qb += Column("act", BusinessEntity.Actor, ActorAttributes.FullName) + " AS " + Column(JaltetroDocVersionReportAttributes.UserLoginActorName);
            qb += "FROM ";
            qb += BuildVirtualTableQuery();
            if (criteria != null && !criteria.IsEmpty)
            {
                qb += " WHERE ";
                qb += criteria.ToString(this);
            }
            // sortDescriptor must not be null, because Count is read here. With no sort entries,
            // rows are ordered by id ascending so that offset and limit return stable pages.
            if (sortDescriptor.Count == 0)
            {
                qb += "ORDER BY " + Column(StandardAttributes.Id) + " ASC ";
            }
            else
            {
                AppendSortExpression(qb, /*data =*/null, sortDescriptor);
            }
            AppendOffsetLimit(qb, offset, limit);
            return qb;
        }


        /// <summary>
        /// Counts rows of the join chain using the same criteria. A count needs no select list,
        /// sort or paging.
        /// </summary>
        public override QueryBuilder BuildCountQuery(ICriteria criteria)
        {
            QueryBuilder qb = Storage.CreateQueryBuilder();
            qb += "SELECT COUNT(*) FROM ";
            qb += BuildVirtualTableQuery();
            if (criteria != null && !criteria.IsEmpty)
            {
                qb += " WHERE ";
                qb += criteria.ToString(this);
            }
            return qb;
        }

        /// <summary>
        /// Uses the same column expressions and aliases as the load query, but only for the
        /// requested attributes, with ", " written before each attribute after the first. Sorting
        /// and paging follow the load query's rules, including the default sort by id.
        /// </summary>
        public override QueryBuilder BuildAttributeQuery(IEnumerable<Enum> attributes, ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            QueryBuilder qb = Storage.CreateQueryBuilder();
            qb += "SELECT ";
            bool first = true;
            foreach (Enum attr in attributes)
            {
                if (!first)
                {
                    qb += ", ";
                }
                else
                    first = false;
                if (attr.Equals(StandardAttributes.Id))
                    qb += Column(JaltetroEntity.JaltetroDocVersion, StandardAttributes.Id, true) + " AS " + Column(StandardAttributes.Id);
                else if (attr.Equals(JaltetroDocVersionReportAttributes.Comments))
                    qb += Column(JaltetroEntity.JaltetroDocVersion, JaltetroDocVersionAttributes.Comments, true) + " AS " + Column(JaltetroDocVersionReportAttributes.Comments);
                else if (attr.Equals(JaltetroDocVersionReportAttributes.FileTimestamp))
                    qb += Column(JaltetroEntity.JaltetroDocVersion, JaltetroDocVersionAttributes.FileTimestamp, true) + " AS " + Column(JaltetroDocVersionReportAttributes.FileTimestamp);
                else if (attr.Equals(JaltetroDocVersionReportAttributes.CreatedOn))
                    qb += Column(JaltetroEntity.JaltetroDocVersion, TrackingAttributes.CreatedOn, true) + " AS " + Column(JaltetroDocVersionReportAttributes.CreatedOn);
                else if (attr.Equals(JaltetroDocVersionReportAttributes.FileName))
                    qb += Column(JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.Name, true) + " AS " + Column(JaltetroDocVersionReportAttributes.FileName);
                else if (attr.Equals(JaltetroDocVersionReportAttributes.UserLoginActorName))
                    qb += Column("act", BusinessEntity.Actor, ActorAttributes.FullName) + " AS " + Column(JaltetroDocVersionReportAttributes.UserLoginActorName);
            }
            qb += "FROM ";
            qb += BuildVirtualTableQuery();
            if (criteria != null && !criteria.IsEmpty)
            {
                qb += " WHERE ";
                qb += criteria.ToString(this);
            }
            if (sortDescriptor.Count == 0)
            {
                qb += "ORDER BY " + Column(StandardAttributes.Id) + " ASC ";
            }
            else
            {
                AppendSortExpression(qb, /*data =*/null, sortDescriptor);
            }
            AppendOffsetLimit(qb, offset, limit);
            return qb;
        }

        /// <summary>
        /// Starts from the version table. It left joins user login where the login's user code
        /// equals the version's CreatedBy, the document on its id, and the actor table as act on
        /// the login's ActorId. Left joins keep a version whose creator login, document or actor is
        /// missing, and give NULL in the matching report columns. For example, a version created by
        /// a code with no login row still appears, with a NULL actor name.
        /// </summary>
        public override string BuildVirtualTableQuery()
        {
            QueryBuilder qb = Storage.CreateQueryBuilder();
            qb += TableName(JaltetroEntity.JaltetroDocVersion) +
                    " LEFT JOIN " + TableName(CoreLoginEntity.UserLogin) +
                        " ON " + Column(CoreLoginEntity.UserLogin, UserLoginAttributes.UserCode, true) +
                        " = " + Column(JaltetroEntity.JaltetroDocVersion, TrackingAttributes.CreatedBy, true) +
                    " LEFT JOIN " + TableName(JaltetroEntity.JaltetroDoc) +
                        " ON " + Column(JaltetroEntity.JaltetroDoc, StandardAttributes.Id, true) +
                        " = " + Column(JaltetroEntity.JaltetroDocVersion, JaltetroDocVersionAttributes.JaltetroDocId, true) +
                    " LEFT JOIN " + TableName(BusinessEntity.Actor) + " AS act" +
                        " ON " + Column("act", BusinessEntity.Actor, StandardAttributes.Id) +
                        " = " + Column(CoreLoginEntity.UserLogin, UserLoginAttributes.ActorId, true);
            // The trailing semicolon is trimmed because the chain is placed after FROM in a larger
            // statement.
            string cmdText = qb.CommandText.TrimEnd(';');
            return cmdText;
        }
    }
}
