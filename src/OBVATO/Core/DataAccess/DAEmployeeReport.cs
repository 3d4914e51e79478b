/*
 * Builds SQL for employee reports. Each row combines an employee's lifetime and color with the
 * actor's indexed data, the employee's info bureau and, when present, a login identifier.
 * BuildVirtualTableQuery supplies the joined FROM source, and the load, count and attribute
 * queries each append it after their own SELECT. All three go through the overridden
 * AppendWhereCriteria, which always filters out deleted employees before adding any caller
 * criteria. The load and attribute queries then order by actor name unless sort fields are given,
 * and page with offset and limit.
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
    #region DAEmployeeReport

    /// <summary>
    /// Class used to create the queries needed to load Employee for Reports
    /// </summary>
    internal class DAEmployeeReport : DataAccessCollector
    {
        /// <summary>
        /// Prefix passed both to the base constructor and to ConstructMappings for
        /// EmployeeReportAttributes.
        /// </summary>
        public const string c_Prefix = "emp";

        #region Constructor

        /// <summary>
        /// Default Constructor used to create the queries needed to load Employee for Report
        /// </summary>
        public DAEmployeeReport(DbStorage storage) : base(storage, c_Prefix, typeof(EmployeeReportAttributes))
        {
            // Registers the EmployeeReportAttributes mappings under the same prefix that was given
            // to the base.
            ConstructMappings(c_Prefix, typeof(EmployeeReportAttributes));
        }

        #endregion

        #region Methods

        #region Public

        /// <summary>
        /// Returns the query used to load employee reports
        /// </summary>
        public override QueryBuilder BuildLoadQuery(ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            //build the query
            QueryBuilder queryBuilder = Storage.CreateQueryBuilder();

            //select
            queryBuilder += "SELECT ";
            // Each column is a full reference from its entity, aliased to a report attribute. The
            // Id, Start and End columns of the three source tables therefore get distinct names
            // such as ActorId, EmployeeStart and InfoBureauId.
            queryBuilder += Column(BusinessEntity.Employee, StandardAttributes.Id, true) + " AS " + Column(StandardAttributes.Id) + ", ";
            queryBuilder += Column(BusinessEntity.Employee, LifetimeAttributes.Start, true) + " AS " + Column(EmployeeReportAttributes.EmployeeStart) + ", ";
            queryBuilder += Column(BusinessEntity.Employee, LifetimeAttributes.End, true) + " AS " + Column(EmployeeReportAttributes.EmployeeEnd) + ", ";
            queryBuilder += Column(BusinessEntity.Employee, EmployeeAttributes.Color, true) + " AS " + Column(EmployeeReportAttributes.Color) + ", ";
            queryBuilder += Column(IndexedDataEntity.Actor, StandardAttributes.Id, true) + " AS " + Column(EmployeeReportAttributes.ActorId) + ", ";
            queryBuilder += Column(IndexedDataEntity.Actor, IndexedActorAttributes.Name, true) + " AS " + Column(EmployeeReportAttributes.ActorName) + ", ";
            queryBuilder += Column(IndexedDataEntity.Actor, IndexedActorAttributes.Type, true) + " AS " + Column(EmployeeReportAttributes.ActorType) + ", ";
            queryBuilder += Column(IndexedDataEntity.Actor, IndexedActorAttributes.Start, true) + " AS " + Column(EmployeeReportAttributes.ActorStart) + ", ";
            queryBuilder += Column(IndexedDataEntity.Actor, IndexedActorAttributes.End, true) + " AS " + Column(EmployeeReportAttributes.ActorEnd) + ", ";
            queryBuilder += Column(IndexedDataEntity.Actor, IndexedActorAttributes.Gender, true) + " AS " + Column(EmployeeReportAttributes.ActorGender) + ", ";
            queryBuilder += Column(IndexedDataEntity.Actor, IndexedActorAttributes.LawyerId, true) + " AS " + Column(EmployeeReportAttributes.ActorLawyerId) + ", ";
            queryBuilder += Column(IndexedDataEntity.Actor, IndexedActorAttributes.SystemRolesIds, true) + " AS " + Column(EmployeeReportAttributes.ActorSystemRolesIds) + ", ";
            queryBuilder += Column(IndexedDataEntity.Actor, IndexedActorAttributes.IsRestricted, true) + " AS " + Column(EmployeeReportAttributes.ActorIsRestricted) + ", ";
            queryBuilder += Column(BusinessEntity.InfoBureau, StandardAttributes.Id, true) + " AS " + Column(EmployeeReportAttributes.InfoBureauId) + ", ";
            queryBuilder += Column(BusinessEntity.InfoBureau, InfoBureauAttributes.Identifiant, true) + " AS " + Column(EmployeeReportAttributes.InfoBureauIdentifiant) + ", ";
            // The last column has no trailing comma, so a column added after it needs a comma
            // inserted here.
            queryBuilder += Column(CoreLoginEntity.UserLogin, UserLoginAttributes.Identifiant, true) + " AS " + Column(EmployeeReportAttributes.Identifiant);

            queryBuilder += " FROM ";
            // The leading space before FROM separates it from the final alias, because the select
            // list ends without one.
            queryBuilder += BuildVirtualTableQuery();

            // Adds the deleted-employee filter and any caller criteria; see AppendWhereCriteria.
            AppendWhereCriteria(queryBuilder, criteria);

            if (sortDescriptor.Count == 0)
            {
                // With no caller sort fields, rows are ordered by actor name, ascending.
                // sortDescriptor must not be null because its Count is read.
                queryBuilder += "ORDER BY " + Column(IndexedDataEntity.Actor, IndexedActorAttributes.Name) + " ASC ";
            }
            else
            {
                AppendSortExpression(queryBuilder, null, sortDescriptor);
            }

            // Paging follows ORDER BY, so offset and limit apply to the sorted rows.
            AppendOffsetLimit(queryBuilder, offset, limit);

            return queryBuilder;
        }

        /// <summary>
        /// Returns the query used to count employee reports
        /// </summary>
        public override QueryBuilder BuildCountQuery(ICriteria criteria)
        {
            //build the query
            QueryBuilder queryBuilder = Storage.CreateQueryBuilder();

            //select
            queryBuilder += "SELECT COUNT(*) FROM ";
            queryBuilder += BuildVirtualTableQuery();

            // Uses the same joins and default deleted filter as the load query but no ordering or
            // paging, so the total matches what the load query pages through.
            AppendWhereCriteria(queryBuilder, criteria);

            return queryBuilder;
        }

        /// <summary>
        /// Returns the query used to load employee reports attributes
        /// </summary>
        public override QueryBuilder BuildAttributeQuery(IEnumerable<Enum> attributes, ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            //build the query
            QueryBuilder queryBuilder = Storage.CreateQueryBuilder();

            //select
            queryBuilder += "SELECT ";

            // first puts a comma before every column except the first. Requesting ActorName then
            // Color yields "actor name AS ActorName, color AS Color".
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

                // Each branch emits the same source column and alias as BuildLoadQuery, so
                // attribute rows and full rows share column names.
                if (entity.Equals(StandardAttributes.Id))
                {
                    queryBuilder += Column(BusinessEntity.Employee, StandardAttributes.Id, true) + " AS " + Column(StandardAttributes.Id);
                }
                else if (entity.Equals(EmployeeReportAttributes.ActorType))
                {
                    queryBuilder += Column(IndexedDataEntity.Actor, IndexedActorAttributes.Type, true) + " AS " + Column(EmployeeReportAttributes.ActorType);
                }
                else if (entity.Equals(EmployeeReportAttributes.ActorGender))
                {
                    queryBuilder += Column(IndexedDataEntity.Actor, IndexedActorAttributes.Gender, true) + " AS " + Column(EmployeeReportAttributes.ActorGender);
                }
                else if (entity.Equals(EmployeeReportAttributes.ActorStart))
                {
                    queryBuilder += Column(IndexedDataEntity.Actor, IndexedActorAttributes.Start, true) + " AS " + Column(EmployeeReportAttributes.ActorStart);
                }
                else if (entity.Equals(EmployeeReportAttributes.ActorEnd))
                {
                    queryBuilder += Column(IndexedDataEntity.Actor, IndexedActorAttributes.End, true) + " AS " + Column(EmployeeReportAttributes.ActorEnd);
                }
                else if (entity.Equals(EmployeeReportAttributes.ActorId))
                {
                    queryBuilder += Column(IndexedDataEntity.Actor, StandardAttributes.Id, true) + " AS " + Column(EmployeeReportAttributes.ActorId);
                }
                else if (entity.Equals(EmployeeReportAttributes.ActorName))
                {
                    queryBuilder += Column(IndexedDataEntity.Actor, IndexedActorAttributes.Name, true) + " AS " + Column(EmployeeReportAttributes.ActorName);
                }
                else if (entity.Equals(EmployeeReportAttributes.ActorLawyerId))
                {
                    queryBuilder += Column(IndexedDataEntity.Actor, IndexedActorAttributes.LawyerId, true) + " AS " + Column(EmployeeReportAttributes.ActorLawyerId);
                }
                else if (entity.Equals(EmployeeReportAttributes.ActorSystemRolesIds))
                {
                    queryBuilder += Column(IndexedDataEntity.Actor, IndexedActorAttributes.SystemRolesIds, true) + " AS " + Column(EmployeeReportAttributes.ActorSystemRolesIds);
                }
                else if (entity.Equals(EmployeeReportAttributes.InfoBureauId))
                {
                    queryBuilder += Column(BusinessEntity.InfoBureau, StandardAttributes.Id, true) + " AS " + Column(EmployeeReportAttributes.InfoBureauId);
                }
                else if (entity.Equals(EmployeeReportAttributes.InfoBureauIdentifiant))
                {
                    queryBuilder += Column(BusinessEntity.InfoBureau, InfoBureauAttributes.Identifiant, true) + " AS " + Column(EmployeeReportAttributes.InfoBureauIdentifiant);
                }
                else if (entity.Equals(EmployeeReportAttributes.EmployeeStart))
                {
                    queryBuilder += Column(BusinessEntity.Employee, LifetimeAttributes.Start, true) + " AS " + Column(EmployeeReportAttributes.EmployeeStart);
                }
                else if (entity.Equals(EmployeeReportAttributes.EmployeeEnd))
                {
                    queryBuilder += Column(BusinessEntity.Employee, LifetimeAttributes.End, true) + " AS " + Column(EmployeeReportAttributes.EmployeeEnd);
                }
                else if (entity.Equals(EmployeeReportAttributes.Color))
                {
                    queryBuilder += Column(BusinessEntity.Employee, EmployeeAttributes.Color, true) + " AS " + Column(EmployeeReportAttributes.Color);
                }
                else if (entity.Equals(EmployeeReportAttributes.ActorIsRestricted))
                {
                    queryBuilder += Column(IndexedDataEntity.Actor, IndexedActorAttributes.IsRestricted, true) + " AS " + Column(EmployeeReportAttributes.ActorIsRestricted);
                }
                else if (entity.Equals(EmployeeReportAttributes.Identifiant))
                {
                    queryBuilder += Column(CoreLoginEntity.UserLogin, UserLoginAttributes.Identifiant, true) + " AS " + Column(EmployeeReportAttributes.Identifiant);
                }
            }

            queryBuilder += "FROM ";
            queryBuilder += BuildVirtualTableQuery();

            // Same filtering as the load and count queries, so a subset of attributes covers
            // exactly the same employees.
            AppendWhereCriteria(queryBuilder, criteria);

            if (sortDescriptor.Count == 0)
            {
                queryBuilder += "ORDER BY " + Column(IndexedDataEntity.Actor, IndexedActorAttributes.Name) + " ASC ";
            }
            else
            {
                AppendSortExpression(queryBuilder, null, sortDescriptor);
            }

            AppendOffsetLimit(queryBuilder, offset, limit);

            return queryBuilder;
        }

        #endregion

        #region Protected

        /// <summary>
        /// Replaces the base WHERE handling. WHERE is always emitted with the employee deleted flag
        /// required to be false. With null or empty criteria, that filter is the whole clause.
        /// Otherwise AppendWhereOrAnd is called and the criteria, rendered against this collector,
        /// is appended after the default filter.
        /// </summary>
        protected override void AppendWhereCriteria(QueryBuilder queryBuilder, ICriteria criteria)
        {
            queryBuilder += " WHERE ";

            //default filters
            queryBuilder += Column(BusinessEntity.Employee, TrackingAttributes.Deleted, true) + " = false ";

            if (criteria != null && !criteria.IsEmpty)
            {
                // Called before the criteria text so the criteria follows the default filter
                // rather than replacing it.
                queryBuilder.AppendWhereOrAnd();
                queryBuilder += criteria.ToString(this);
            }
        }

        #endregion

        #region Public

        /// <summary>
        /// Returns the joined FROM source as plain text from a separate QueryBuilder; all three
        /// queries embed it.
        /// </summary>
        public override string BuildVirtualTableQuery()
        {
            //build the query
            QueryBuilder queryBuilder = Storage.CreateQueryBuilder();

            //from
            queryBuilder += TableName(BusinessEntity.Employee);
            // Inner join: employees whose actor row is missing are left out of every query.
            queryBuilder += "JOIN " + TableName(IndexedDataEntity.Actor) + " ON " + Column(IndexedDataEntity.Actor, StandardAttributes.Id) + " = " + Column(BusinessEntity.Employee, EmployeeAttributes.ActorId);
            // The left join keeps employees without a login, and only non-deleted logins match, so
            // Identifiant is null when none exists. An actor with several non-deleted logins
            // yields one row per login.
            queryBuilder += "LEFT JOIN " + TableName(CoreLoginEntity.UserLogin) + " ON " + Column(IndexedDataEntity.Actor, StandardAttributes.Id) + " = " + Column(CoreLoginEntity.UserLogin, UserLoginAttributes.ActorId) + " AND " + Column(CoreLoginEntity.UserLogin, TrackingAttributes.Deleted) + " = false ";
            // Inner join: an employee must reference an existing info bureau to appear.
            queryBuilder += "JOIN " + TableName(BusinessEntity.InfoBureau) + " ON " + Column(BusinessEntity.InfoBureau, StandardAttributes.Id) + " = " + Column(BusinessEntity.Employee, EmployeeAttributes.InfoBureauId);

            // Trailing semicolons are removed so WHERE, ORDER BY and paging can follow the
            // embedded text.
            string virtualTable = queryBuilder.CommandText.TrimEnd(';');

            return virtualTable;
        }

        #endregion

        #endregion
    }

    #endregion
}
