/*
 * Builds the SQL for a user-session report that pairs indexed session data with the session's
 * closed flag, its login and the login's actor. The load, count and attribute queries share the
 * join fragment from BuildVirtualTableQuery, then append caller criteria, and the load and
 * attribute queries add ordering and paging at the end. When no sort is given, sessions appear
 * newest-touched first.
 */
using System;
using System.Collections.Generic;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    #region DAUserSessionReport

    /// <summary>
    /// Report collector over sessions, using the "usr" prefix for its column mappings.
    /// </summary>
    class DAUserSessionReport : DataAccessCollector
    {
        /// <summary>
        /// The same prefix is passed to both the base constructor and ConstructMappings.
        /// </summary>
        public const string c_Prefix = "usr";

        #region Construtor

        public DAUserSessionReport(DbStorage storage)
            : base( storage, c_Prefix, typeof( UserSessionReportAttributes ) )
        {
            // Builds the mappings from UserSessionReportAttributes under the report prefix; the
            // alias columns in the queries below come from them.
            ConstructMappings( c_Prefix, typeof( UserSessionReportAttributes ) );
        }

        #endregion Construtor

        #region Build Query

        #region BuildLoadQuery

        /// <summary>
        /// Most columns come from the indexed session table. Only SessionClosed comes from the core
        /// session table, and the actor id and name come through the login. sortDescriptor must not
        /// be null.
        /// </summary>
        public override QueryBuilder BuildLoadQuery( ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0 )
        {
            QueryBuilder qb = Storage.CreateQueryBuilder();

            qb += "SELECT ";
            qb += Column( IndexedCoreLoginEntity.UserSession, StandardAttributes.Id, true ) + " AS " + Column( StandardAttributes.Id ) + ", ";
            // Closed is read from the core table, so it is null when no core session row matches
            // the indexed id.
            qb += Column( CoreLoginEntity.UserSession, UserSessionAttributes.Closed, true ) + " AS " + Column( UserSessionReportAttributes.SessionClosed ) + ", ";
            qb += Column( IndexedCoreLoginEntity.UserSession, IndexedUserSessionAttributes.LastTouch, true ) + " AS " + Column( UserSessionReportAttributes.SessionLastTouch ) + ", ";
            qb += Column( IndexedCoreLoginEntity.UserSession, IndexedUserSessionAttributes.LoginTime, true ) + " AS " + Column( UserSessionReportAttributes.SessionLoginTime ) + ", ";
            qb += Column( IndexedCoreLoginEntity.UserSession, IndexedUserSessionAttributes.UserCode, true ) + " AS " + Column( UserSessionReportAttributes.SessionUserCode ) + ", ";
            qb += Column( IndexedCoreLoginEntity.UserSession, IndexedUserSessionAttributes.AppName, true ) + " AS " + Column( UserSessionReportAttributes.AppName ) + ", ";
            qb += Column( IndexedDataEntity.Actor, StandardAttributes.Id, true ) + " AS " + Column( UserSessionReportAttributes.UserActorId ) + ", ";
            qb += Column( IndexedDataEntity.Actor, IndexedActorAttributes.Name, true ) + " AS " + Column( UserSessionReportAttributes.UserActorName ) + ", ";
            qb += Column( IndexedCoreLoginEntity.UserSession, IndexedUserSessionAttributes.IpAddress, true ) + " AS " + Column( UserSessionReportAttributes.IpAddress );
            qb += " FROM ";
            // The FROM target is the shared join fragment, so criteria may refer to session, login
            // and actor columns.
            qb += BuildVirtualTableQuery();
            if( criteria != null && !criteria.IsEmpty )
            {
                qb.AppendWhereOrAnd();
                qb += criteria.ToString( this );
            }

            // With no requested sort, rows are ordered by LastTouch descending, so the most
            // recently active sessions come first.
            if( sortDescriptor.Count == 0 )
                qb += "ORDER BY " + Column( IndexedCoreLoginEntity.UserSession, IndexedUserSessionAttributes.LastTouch, true ) + " DESC ";
            else
                AppendSortExpression( qb, null, sortDescriptor );

            AppendOffsetLimit( qb, offset, limit );

            return qb;
        }

        #endregion BuildLoadQuery

        #region BuildCountQuery

        /// <summary>
        /// Shares the joins and filter of BuildLoadQuery but leaves out ordering and paging, so it
        /// counts the full filtered set.
        /// </summary>
        public override QueryBuilder BuildCountQuery( ICriteria criteria )
        {
            QueryBuilder qb = Storage.CreateQueryBuilder();

            qb += "SELECT COUNT(*) ";
            qb += " FROM ";
            qb += BuildVirtualTableQuery();

            if( criteria != null && !criteria.IsEmpty )
            {
                qb.AppendWhereOrAnd();
                qb += criteria.ToString( this );
            }
            return qb;
        }

        #endregion BuildCountQuery

        #region BuildAttributeQuery

        /// <summary>
        /// Emits only the requested attributes, in enumeration order, with commas placed by the
        /// first flag. Each branch must keep the same source column and alias as BuildLoadQuery.
        /// </summary>
        public override QueryBuilder BuildAttributeQuery( IEnumerable<Enum> attributes, ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0 )
        {
            QueryBuilder qb = Storage.CreateQueryBuilder();

            qb += "SELECT ";

            bool first = true;
            foreach( Enum anAttribute in attributes )
            {
                if( !first )
                    qb += ", ";
                else
                    first = false;

                if( anAttribute.Equals( StandardAttributes.Id ) )
                    qb += Column( IndexedCoreLoginEntity.UserSession, StandardAttributes.Id, true ) + " AS " + Column( StandardAttributes.Id );
                else if( anAttribute.Equals( UserSessionReportAttributes.SessionClosed ) )
                    qb += Column( CoreLoginEntity.UserSession, UserSessionAttributes.Closed, true ) + " AS " + Column( UserSessionReportAttributes.SessionClosed );
                else if( anAttribute.Equals( UserSessionReportAttributes.SessionLastTouch ) )
                    qb += Column( IndexedCoreLoginEntity.UserSession, IndexedUserSessionAttributes.LastTouch, true ) + " AS " + Column( UserSessionReportAttributes.SessionLastTouch );
                else if( anAttribute.Equals( UserSessionReportAttributes.SessionLoginTime ) )
                    qb += Column( IndexedCoreLoginEntity.UserSession, IndexedUserSessionAttributes.LoginTime, true ) + " AS " + Column( UserSessionReportAttributes.SessionLoginTime );
                else if( anAttribute.Equals( UserSessionReportAttributes.SessionUserCode ) )
                    qb += Column( IndexedCoreLoginEntity.UserSession, IndexedUserSessionAttributes.UserCode, true ) + " AS " + Column( UserSessionReportAttributes.SessionUserCode );
                else if( anAttribute.Equals( UserSessionReportAttributes.AppName ) )
                    qb += Column( IndexedCoreLoginEntity.UserSession, IndexedUserSessionAttributes.AppName, true ) + " AS " + Column( UserSessionReportAttributes.AppName );
                else if( anAttribute.Equals( UserSessionReportAttributes.UserActorId ) )
                    qb += Column( IndexedDataEntity.Actor, StandardAttributes.Id, true ) + " AS " + Column( UserSessionReportAttributes.UserActorId );
                else if( anAttribute.Equals( UserSessionReportAttributes.UserActorName ) )
                    qb += Column( IndexedDataEntity.Actor, IndexedActorAttributes.Name, true ) + " AS " + Column( UserSessionReportAttributes.UserActorName );
                else if( anAttribute.Equals( UserSessionReportAttributes.IpAddress ) )
                    qb += Column( IndexedCoreLoginEntity.UserSession, IndexedUserSessionAttributes.IpAddress, true ) + " AS " + Column( UserSessionReportAttributes.IpAddress );
            }

            qb += " FROM ";
            qb += BuildVirtualTableQuery();
            if( criteria != null && !criteria.IsEmpty )
            {
                qb.AppendWhereOrAnd();
                qb += criteria.ToString( this );
            }

            // Uses the same default LastTouch DESC order as BuildLoadQuery, so paging is
            // consistent between the two.
            if( sortDescriptor.Count == 0 )
                qb += "ORDER BY " + Column( IndexedCoreLoginEntity.UserSession, IndexedUserSessionAttributes.LastTouch, true ) + " DESC ";
            else
                AppendSortExpression( qb, null, sortDescriptor );

            AppendOffsetLimit( qb, offset, limit );

            return qb;
        }

        #endregion BuildAttributeQuery

        #region BuildVirtualTableQuery

        /// <summary>
        /// Starts from the indexed session table, and every join is a LEFT JOIN. Each indexed
        /// session therefore stays in the result even when its core session, login or actor is
        /// missing; those columns are then null. The actor is reached only through the login's
        /// ActorId, and trailing semicolons are trimmed from the command text so the fragment can
        /// follow FROM.
        /// </summary>
        public override string BuildVirtualTableQuery()
        {
            return ( Storage.CreateQueryBuilder() +
                TableName( IndexedCoreLoginEntity.UserSession ) +
                "LEFT JOIN " + TableName( CoreLoginEntity.UserSession ) +
                " ON " + Column( CoreLoginEntity.UserSession, StandardAttributes.Id, true ) +
                " = " + Column( IndexedCoreLoginEntity.UserSession, StandardAttributes.Id, true ) +
                "LEFT JOIN " + TableName( CoreLoginEntity.UserLogin ) +
                " ON " + Column( CoreLoginEntity.UserLogin, StandardAttributes.Id, true ) +
                " = " + Column( IndexedCoreLoginEntity.UserSession, IndexedUserSessionAttributes.UserId, true ) +
                "LEFT JOIN " + TableName( IndexedDataEntity.Actor ) +
                " ON " + Column( IndexedDataEntity.Actor, StandardAttributes.Id, true ) +
                " = " + Column( CoreLoginEntity.UserLogin, UserLoginAttributes.ActorId, true ) )
            .CommandText.TrimEnd( ';' );
        }

        #endregion BuildVirtualTableQuery

        #endregion Build Query

    }
    #endregion DAUserSessionReport
}
