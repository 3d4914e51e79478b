/*
 * Builds the SQL for a user-login report in which each row pairs a login record with its actor and
 * a localized access-type description. The load, count and attribute queries all select from the
 * same joined fragment produced by BuildVirtualTableQuery, which is why
 * AppendAccessTypeDescription can refer to access-type columns. Caller criteria are appended after
 * that fragment, and sorting and paging are added last. ToAttribute turns raw integer columns back
 * into actor-type and gender enum values when rows are read.
 */
using System;
using System.Collections.Generic;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataAccess
{
    #region DAUserLoginReport

    /// <summary>
    /// Report collector over logins joined to actors, using the "ulr" prefix for its column
    /// mappings.
    /// </summary>
    class DAUserLoginReport : DataAccessCollector
    {
        /// <summary>
        /// The same prefix is passed to both the base constructor and ConstructMappings, so the two
        /// stay in step.
        /// </summary>
        public const string c_Prefix = "ulr";

        #region Construtor

        public DAUserLoginReport( DbStorage storage )
            : base( storage, c_Prefix, typeof( UserLoginReportAttributes ) )
        {
            // Builds the mappings from UserLoginReportAttributes under the report prefix; the
            // Column(attribute) aliases used by the query builders come from these mappings.
            ConstructMappings( c_Prefix, typeof( UserLoginReportAttributes ) );
        }

        #endregion Construtor

        #region Build Query

        #region BuildLoadQuery

        /// <summary>
        /// Selects every report column, with each source column aliased to its report attribute.
        /// When sortDescriptor is empty, rows are ordered by actor name ascending. sortDescriptor
        /// must not be null, because its Count is read unconditionally.
        /// </summary>
        public override QueryBuilder BuildLoadQuery( ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0 )
        {
            QueryBuilder qb = Storage.CreateQueryBuilder();

            qb += "SELECT ";
            qb += Column( CoreLoginEntity.UserLogin, StandardAttributes.Id, true ) + " AS " + Column( StandardAttributes.Id ) + ", ";
            qb += Column( CoreLoginEntity.UserLogin, UserLoginAttributes.UserName, true ) + " AS " + Column( UserLoginReportAttributes.UserCode ) + ", ";
            qb += Column( CoreLoginEntity.UserLogin, UserLoginAttributes.AccessTypeCode, true ) + " AS " + Column( UserLoginReportAttributes.AccessTypeCode ) + ", ";
            // Inserts a correlated subquery rather than a plain column, so the description follows
            // the current LanguageCode.
            AppendAccessTypeDescription( qb, UserLoginReportAttributes.AccessTypeDescription );
            qb += ", ";
            qb += Column( IndexedDataEntity.Actor, StandardAttributes.Id, true ) + " AS " + Column( UserLoginReportAttributes.UserActorId ) + ", ";
            qb += Column( IndexedDataEntity.Actor, IndexedActorAttributes.Name, true ) + " AS " + Column( UserLoginReportAttributes.UserActorName ) + ", ";
            qb += Column( IndexedDataEntity.Actor, IndexedActorAttributes.Type, true ) + " AS " + Column( UserLoginReportAttributes.UserActorType ) + ", ";
            qb += Column( IndexedDataEntity.Actor, IndexedActorAttributes.Gender, true ) + " AS " + Column( UserLoginReportAttributes.UserActorGender ) + ", ";
            qb += Column( IndexedDataEntity.Actor, IndexedActorAttributes.End, true ) + " AS " + Column( UserLoginReportAttributes.UserActorEnd ) + ", ";
            // The actor's SystemRolesIds column is exposed under the UserActorProperties alias.
            qb += Column( IndexedDataEntity.Actor, IndexedActorAttributes.SystemRolesIds, true ) + " AS " + Column( UserLoginReportAttributes.UserActorProperties ) + ", ";
            qb += Column( IndexedDataEntity.Actor, IndexedActorAttributes.Address, true ) + " AS " + Column( UserLoginReportAttributes.UserActorAddress ) + ", ";
            qb += Column( IndexedDataEntity.Actor, IndexedActorAttributes.City, true ) + " AS " + Column( UserLoginReportAttributes.UserActorCity );
            qb += " FROM ";
            // The FROM target is the shared join fragment, so filters may refer to login, actor
            // and access-type columns.
            qb += BuildVirtualTableQuery();
            // Criteria are added only when present and not empty, and they are rendered against
            // this collector so they can use its mappings.
            if( criteria != null && !criteria.IsEmpty )
            {
                qb.AppendWhereOrAnd();
                qb += criteria.ToString( this );
            }

            if( sortDescriptor.Count == 0 )
                qb += "ORDER BY " + Column( IndexedDataEntity.Actor, IndexedActorAttributes.Name, true ) + " ASC ";
            else
                AppendSortExpression( qb, null, sortDescriptor );

            // Paging goes last, after ORDER BY.
            AppendOffsetLimit( qb, offset, limit );

            return qb;
        }

        #endregion BuildLoadQuery

        #region BuildCountQuery

        /// <summary>
        /// Counts rows over the same joins and filters as BuildLoadQuery but with no ordering or
        /// paging, so the count matches the unpaged load.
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
        /// Emits only the requested attributes, in the order they are enumerated. The first flag
        /// puts a comma before every item except the first. Each branch repeats the source-to-alias
        /// pairing used in BuildLoadQuery, so the two methods must be changed together.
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
                    qb += Column( CoreLoginEntity.UserLogin, StandardAttributes.Id, true ) + " AS " + Column( StandardAttributes.Id );
                else if( anAttribute.Equals( UserLoginReportAttributes.UserCode ) )
                    qb += Column( CoreLoginEntity.UserLogin, UserLoginAttributes.UserName, true ) + " AS " + Column( UserLoginReportAttributes.UserCode );
                else if( anAttribute.Equals( UserLoginReportAttributes.AccessTypeCode ) )
                    qb += Column( CoreLoginEntity.UserLogin, UserLoginAttributes.AccessTypeCode, true ) + " AS " + Column( UserLoginReportAttributes.AccessTypeCode );
                else if( anAttribute.Equals( UserLoginReportAttributes.AccessTypeDescription ) )
                {
                    // The description is written through the same subquery helper, with the alias
                    // supplied.
                    AppendAccessTypeDescription( qb, UserLoginReportAttributes.AccessTypeDescription );
                }
                else if( anAttribute.Equals( UserLoginReportAttributes.UserActorId ) )
                    qb += Column( IndexedDataEntity.Actor, StandardAttributes.Id, true ) + " AS " + Column( UserLoginReportAttributes.UserActorId );
                else if( anAttribute.Equals( UserLoginReportAttributes.UserActorName ) )
                    qb += Column( IndexedDataEntity.Actor, IndexedActorAttributes.Name, true ) + " AS " + Column( UserLoginReportAttributes.UserActorName );
                else if( anAttribute.Equals( UserLoginReportAttributes.UserActorType ) )
                    qb += Column( IndexedDataEntity.Actor, IndexedActorAttributes.Type, true ) + " AS " + Column( UserLoginReportAttributes.UserActorType );
                else if( anAttribute.Equals( UserLoginReportAttributes.UserActorGender ) )
                    qb += Column( IndexedDataEntity.Actor, IndexedActorAttributes.Gender, true ) + " AS " + Column( UserLoginReportAttributes.UserActorGender );
                else if( anAttribute.Equals( UserLoginReportAttributes.UserActorEnd ) )
                    qb += Column( IndexedDataEntity.Actor, IndexedActorAttributes.End, true ) + " AS " + Column( UserLoginReportAttributes.UserActorEnd );
                else if( anAttribute.Equals( UserLoginReportAttributes.UserActorProperties ) )
                    qb += Column( IndexedDataEntity.Actor, IndexedActorAttributes.SystemRolesIds, true ) + " AS " + Column( UserLoginReportAttributes.UserActorProperties );
                else if( anAttribute.Equals( UserLoginReportAttributes.UserActorAddress ) )
                    qb += Column( IndexedDataEntity.Actor, IndexedActorAttributes.Address, true ) + " AS " + Column( UserLoginReportAttributes.UserActorAddress );
                else if( anAttribute.Equals( UserLoginReportAttributes.UserActorCity ) )
                    qb += Column( IndexedDataEntity.Actor, IndexedActorAttributes.City, true ) + " AS " + Column( UserLoginReportAttributes.UserActorCity );
            }

            qb += " FROM ";
            qb += BuildVirtualTableQuery();
            if( criteria != null && !criteria.IsEmpty )
            {
                qb.AppendWhereOrAnd();
                qb += criteria.ToString( this );
            }

            // Uses the same default order as BuildLoadQuery, so paged attribute loads line up with
            // full loads.
            if( sortDescriptor.Count == 0 )
                qb += "ORDER BY " + Column( IndexedDataEntity.Actor, IndexedActorAttributes.Name, true ) + " ASC ";
            else
                AppendSortExpression( qb, null, sortDescriptor );

            AppendOffsetLimit( qb, offset, limit );

            return qb;
        }

        #endregion BuildAttributeQuery

        #region BuildVirtualTableQuery
        /// <summary>
        /// The inner JOIN keeps only logins whose ActorId matches an actor. The LEFT JOIN to access
        /// types keeps logins whose access type is missing, or whose only match is deleted, because
        /// the NOT Deleted test sits in the ON clause; their access-type columns are then null.
        /// Trailing semicolons are trimmed from the command text so the fragment can be embedded
        /// after FROM.
        /// </summary>
        public override string BuildVirtualTableQuery()
        {
            return ( Storage.CreateQueryBuilder() +
                TableName( CoreLoginEntity.UserLogin ) +
                " JOIN " + TableName( IndexedDataEntity.Actor ) +
                " ON " + Column( IndexedDataEntity.Actor, StandardAttributes.Id, true ) +
                " = " + Column( CoreLoginEntity.UserLogin, UserLoginAttributes.ActorId, true ) +
                "LEFT JOIN " + TableName( CoreLoginEntity.AccessType ) +
                " ON " + Column( CoreLoginEntity.AccessType, AccessTypeAttributes.Code, true ) +
                " = " + Column( CoreLoginEntity.UserLogin, UserLoginAttributes.AccessTypeCode, true ) +
                " AND NOT " + Column( CoreLoginEntity.AccessType, TrackingAttributes.Deleted, true ) )
            .CommandText.TrimEnd( ';' );
        }
        #endregion BuildVirtualTableQuery

        #endregion Build Query

        #region ToAttribute
        /// <summary>
        /// Maps the actor-type and gender integers to enums; every other attribute, and any non-int
        /// value, goes to the base conversion.
        /// </summary>
        public override object ToAttribute( Enum attribute, object value )
        {
            if( attribute.Equals( UserLoginReportAttributes.UserActorType ) & value is int )
            {
                // For example, 1 yields ActorType.Moral, while any value outside 0 to 2, such as
                // 7, falls back to ActorType.Physical.
                switch( (int)value )
                {
                    case 0: return ActorType.Physical;
                    case 1: return ActorType.Moral;
                    case 2: return ActorType.Group;
                    default: return ActorType.Physical;
                }
            }
            else if( attribute.Equals( UserLoginReportAttributes.UserActorGender ) & value is int )
            {
                // The value is already known to be an int here, so -1 can only come from the
                // stored value itself, and it means no gender.
                int val = value.CastTo( -1 );
                if( val == -1 )
                    return null;

                Gender? rv = null;
                switch( val )
                {
                    case 0: rv = Gender.Male; break;
                    case 1: rv = Gender.Female; break;
                    case 2: rv = Gender.NotGendered; break;
                }

                // Stays null for any value outside 0 to 2, for example 3.
                return rv;
            }
            return base.ToAttribute( attribute, value );
        }
        #endregion ToAttribute

        #region AppendAccessTypeDescription
        /// <summary>
        /// Appends a scalar subquery that reads the UserString value whose type is the
        /// access_type_description parameter, whose language is LanguageCode, and whose StringId
        /// equals the joined access type's Description. Both literals go in as builder parameters.
        /// It works only where the AccessType table is in scope, which means inside queries built
        /// on BuildVirtualTableQuery. The alias is written only when asAlias is given.
        /// </summary>
        private void AppendAccessTypeDescription( QueryBuilder query, Enum asAlias = null )
        {
            query += "(SELECT " + Column( ListEntity.UserString, UserStringAttributes.Value, true );
            query += " FROM " + TableName( ListEntity.UserString );
            query += " WHERE " + Column( ListEntity.UserString, UserStringAttributes.Type, true ) + " = " + query.FormatParam( "access_type_description" ); ;
            query += " AND " + Column( ListEntity.UserString, UserStringAttributes.Language, true ) + " = " + query.FormatParam( LanguageCode );
            query += " AND " + Column( ListEntity.UserString, UserStringAttributes.StringId, true ) + " = " + Column( CoreLoginEntity.AccessType, AccessTypeAttributes.Description, true ) + ")";
            if( asAlias != null )
                query += "AS " + Column( asAlias );
        }
        #endregion AppendAccessTypeDescription
    }
    #endregion DAUserLoginReport
}
