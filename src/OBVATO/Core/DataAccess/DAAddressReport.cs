/*
 * Builds the SQL text for the address report: one row per address with its subtype details,
 * localized country, division and type names, and one formatted address string. BuildLoadQuery,
 * BuildCountQuery and BuildAttributeQuery each wrap the same joined source from
 * BuildVirtualTableQuery and render criteria the same way, so counts and pages cover the same
 * rows. The Append helpers write SQL fragments into the caller's query builder in place. The
 * localized lookups read the language held since construction. Each builder starts from a fresh
 * query builder created by Storage and returns it.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Core.Filter;
using System;
using System.Collections.Generic;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data Accessor for the Address Report entity
    /// </summary>
    class DAAddressReport : DataAccessCollector
    {
        #region Members

        /// <summary>
        /// Language code matched by every localized string lookup built here, through
        /// AppendLocalizableStringValueQuery and AppendTypeQuery, so one instance gives names in
        /// one language.
        /// </summary>
        private string m_language;

        #endregion
        
        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="storage">Storage</param>
        public DAAddressReport(
            DbStorage storage, 
            string language)
            : base(storage, "ar", typeof(AddressReportAttributes))
        {
            // Kept for the accessor's lifetime and read by each localized lookup this class
            // builds.
            m_language = language;            
        }

        #endregion

        #region Query Builders

        /// <summary>
        /// Selects the address columns under their report aliases, then the North American city and
        /// postal code, lifetime and rank, then four computed columns, followed by the joined
        /// source, optional WHERE, ORDER BY and paging. City and PostalCode come from the LEFT
        /// JOINed North American table, so they are NULL for addresses without a row there.
        /// </summary>
        public override QueryBuilder BuildLoadQuery(
            ICriteria criteria, 
            SortDescriptor sortDescriptor, 
            int offset = 0, 
            int limit = 0)
        {
            var query = this.Storage.CreateQueryBuilder();
            query += "SELECT ";

            // Each source column is written table-qualified and renamed to the report attribute's
            // column; the trailing ", " separates it from the next one.
            query += Column(BusinessEntity.Address, StandardAttributes.Id, fullName: true) + " AS " + Column(StandardAttributes.Id) + ", ";
            query += Column(BusinessEntity.Address, AddressAttributes.Type, fullName: true) + " AS " + Column(AddressReportAttributes.TypeId) + ", ";
            query += Column(BusinessEntity.Address, AddressAttributes.ActorId, fullName: true) + " AS " + Column(AddressReportAttributes.ActorId) + ", ";
            query += Column(BusinessEntity.Address, AddressAttributes.AdditionalDeliveryInformation, fullName: true) + " AS " + Column(AddressReportAttributes.AdditionalDeliveryInformation) + ", ";
            query += Column(BusinessEntity.Address, AddressAttributes.IsConfidential, fullName: true) + " AS " + Column(AddressReportAttributes.IsConfidential) + ", ";
            query += Column(BusinessEntity.Address, AddressAttributes.Format, fullName: true) + " AS " + Column(AddressReportAttributes.Format) + ", ";

            query += Column(BusinessEntity.NorthAmericaAddress, NorthAmericaAddressAttributes.City, fullName: true) + " AS " + Column(AddressReportAttributes.City) + ", ";
            query += Column(BusinessEntity.NorthAmericaAddress, NorthAmericaAddressAttributes.PostalCode, fullName: true) + " AS " + Column(AddressReportAttributes.PostalCode) + ", ";
           
            query += Column(BusinessEntity.Address, LifetimeAttributes.Start, fullName: true) + " AS " + Column(AddressReportAttributes.StartDate) + ", ";
            query += Column(BusinessEntity.Address, LifetimeAttributes.End, fullName: true) + " AS " + Column(AddressReportAttributes.EndDate) + ", ";
            query += Column(BusinessEntity.Address, RankAttributes.Rank, fullName: true) + " AS " + Column(AddressReportAttributes.Rank) + ", ";
            // The computed columns are written in place by the helpers, which add no separator, so
            // the ", " between them is added here; the last one, the type name, gets none because
            // FROM follows.
            AppendAddressQuery(query, AddressReportAttributes.Address);
            query += ", ";
            // Country and division names are looked up by the territory's Name id in lists
            // "country_name" and "state_name"; Division is reached through the North American
            // address, so international addresses get a NULL division name.
            AppendLocalizableStringValueQuery(query, "country_name", BusinessEntity.Country, TerritoryAttributes.Name, AddressReportAttributes.Country);
            query += ", ";
            AppendLocalizableStringValueQuery(query, "state_name", BusinessEntity.Division, TerritoryAttributes.Name, AddressReportAttributes.Division);
            query += ", ";
            AppendTypeQuery(query, AddressReportAttributes.TypeName);

            query += "FROM ";
            query += BuildVirtualTableQuery();

            // Add criteria
            if (criteria != null && !criteria.IsEmpty)
            {
                // Written only when the criteria have content, so null or empty criteria select
                // every joined row.
                query += " WHERE ";
                query += criteria.ToString(this);
            }
            
            // Add sort
            if (sortDescriptor.Count == 0)
            {
                // With no requested sort, rows come back by the ascending Rank alias; a non-empty
                // descriptor replaces this default entirely.
                query += "ORDER BY " + Column(AddressReportAttributes.Rank) + " ASC ";                
            }
            else
            {
                AppendSortExpression(query, null, sortDescriptor);
            }

            // Add limit/offset
            AppendOffsetLimit(query, offset, limit);

            return query;
        }

        /// <summary>
        /// Counts over the same joined source and criteria as BuildLoadQuery, with no sort or
        /// paging, giving the total that a paged load is drawn from.
        /// </summary>
        public override QueryBuilder BuildCountQuery(ICriteria criteria)
        {
            var query = this.Storage.CreateQueryBuilder();
            query += "SELECT COUNT(*) FROM ";
            query += BuildVirtualTableQuery();
            
            // Add criteria
            if (criteria != null && !criteria.IsEmpty)
            {
                query += " WHERE ";
                query += criteria.ToString(this);
            }

            return query;
        }

        /// <summary>
        /// Selects only Id and ActorId. Any other requested attribute is skipped, with its ", ".
        /// </summary>
        public override QueryBuilder BuildAttributeQuery(
            IEnumerable<Enum> attributes, 
            
            ICriteria criteria,
            SortDescriptor sortDescriptor, 
            int offset = 0, 
            int limit = 0)
        {
            var query = this.Storage.CreateQueryBuilder();
            
            query += "SELECT ";

            // Tracks whether a column has been written yet, so ", " goes only between kept
            // columns: requesting Id, Format and ActorId gives the Id column, ", ", then the
            // ActorId column, with Format dropped.
            bool first = true;
            foreach (var attribute in attributes)
            {
                if (!attribute.Equals(StandardAttributes.Id) && !attribute.Equals(AddressReportAttributes.ActorId))
                {
                    continue;
                }

                if (!first)
                {
                    query += ", ";
                }
                else
                {
                    first = false;
                }

                // The aliases match BuildLoadQuery, so Id and ActorId read the same way from
                // either query.
                if (attribute.Equals(StandardAttributes.Id))
                {
                    query += Column(BusinessEntity.Address, StandardAttributes.Id, fullName: true) + " AS " + Column(StandardAttributes.Id);
                }
                else if (attribute.Equals(AddressReportAttributes.ActorId))
                {
                    query += Column(BusinessEntity.Address, AddressAttributes.ActorId, fullName: true) + " AS " + Column(AddressReportAttributes.ActorId);
                }
            }            

            query += "FROM ";
            query += BuildVirtualTableQuery();
                        
            // Add criteria
            if (criteria != null && !criteria.IsEmpty)
            {
                query += " WHERE ";
                query += criteria.ToString(this);
            }

            // Add sort
            if (sortDescriptor.Count == 0)
            {
                // Uses the same default order as BuildLoadQuery so both queries page identically,
                // on the rank column itself since the Rank alias is not selected here.
                query += "ORDER BY " + Column(BusinessEntity.Address, RankAttributes.Rank, fullName: true) + " ASC ";
            }
            else
            {
                AppendSortExpression(query, null, sortDescriptor);
            }

            // Add limit/offset
            AppendOffsetLimit(query, offset, limit);

            return query;
        }

        #endregion

        #region Virtual Table

        /// <summary>
        /// Builds the virtual table query
        /// </summary>
        /// <returns>Fully qualified query snippet</returns>
        public override string BuildVirtualTableQuery()
        {
            // Address is the base table and every other table is LEFT JOINed, so each address
            // yields a row even without a subtype row, division, country or actor.
            var query = this.Storage.CreateQueryBuilder();
            query += TableName(BusinessEntity.Address);

            // Both subtype tables are matched on their own Id equal to the address Id;
            // AppendAddressQuery picks which one to read from the Format column.
            query += " LEFT JOIN " + TableName(BusinessEntity.NorthAmericaAddress);
            query += " ON " + Column(BusinessEntity.NorthAmericaAddress, StandardAttributes.Id, fullName: true);
            query += " = " + Column(BusinessEntity.Address, StandardAttributes.Id, fullName: true);
            query += " LEFT JOIN " + TableName(BusinessEntity.InternationalAddress);
            query += " ON " + Column(BusinessEntity.InternationalAddress, StandardAttributes.Id, fullName: true);
            query += " = " + Column(BusinessEntity.Address, StandardAttributes.Id, fullName: true);
            // The division is found through the North American row's DivisionId, so it exists only
            // when that row does; the country uses the address's own CountryId.
            query += " LEFT JOIN " + TableName(BusinessEntity.Division);            
            query += " ON " + Column(BusinessEntity.Division, StandardAttributes.Id, fullName: true);
            query += " = " + Column(BusinessEntity.NorthAmericaAddress, NorthAmericaAddressAttributes.DivisionId, fullName: true);
            query += " LEFT JOIN " + TableName(BusinessEntity.Country);
            query += " ON " + Column(BusinessEntity.Country, StandardAttributes.Id, fullName: true);
            query += " = " + Column(BusinessEntity.Address, AddressAttributes.CountryId, fullName: true);
            query += " LEFT JOIN " + TableName(BusinessEntity.Actor);
            query += " ON " + Column(BusinessEntity.Actor, StandardAttributes.Id, fullName: true);
            query += " = " + Column(BusinessEntity.Address, AddressAttributes.ActorId, fullName: true);

            // Trailing semicolons are stripped so the snippet can sit after FROM with WHERE, ORDER
            // BY and paging appended behind it.
            return query.CommandText.TrimEnd(';');
        }

        #endregion

        #region Part Query Builders
        
        /// <summary>
        /// Appends the address query part to the query
        /// </summary>
        /// <param name="query">Query to append query to</param>
        /// <param name="asEnum">As enumeration</param>
        public void AppendAddressQuery(QueryBuilder query, Enum asEnum = null)
        {            
            // Addresses whose Format equals "northamerica" take the civic address; any other
            // Format, including NULL, falls to the ELSE branch and reads the international lines.
            query += " ( CASE WHEN " + Column(BusinessEntity.Address, AddressAttributes.Format, fullName: true) + "=" + query.FormatParam("northamerica", false);
            query += " THEN ";
            query += Column(BusinessEntity.NorthAmericaAddress, NorthAmericaAddressAttributes.CivicAddress, fullName: true);
            query += " ELSE ";
            query += Column(BusinessEntity.InternationalAddress, InternationalAddressAttributes.Line1, fullName: true);
            // Line2 is added after a space and a line break: Line1 'A' with Line2 'B' gives 'A',
            // space, break, 'B'. With Line2 NULL the inner concatenation is NULL and coalesce
            // turns it into an empty string, so the result stays 'A' instead of becoming NULL.
            query += "  || coalesce(' \r\n' || " + Column(BusinessEntity.InternationalAddress, InternationalAddressAttributes.Line2, fullName: true) + ", '')";
            query += " END ) ";

            if (asEnum != null)
            {
                query += " AS " + Column(asEnum);
            }
        }

        /// <summary>
        /// Appends the string value query part to the query
        /// </summary>
        /// <param name="query">Query to append query to</param>
        /// <param name="listTypeName">List data type name</param>
        /// <param name="entity">Source entity</param>
        /// <param name="attribute">Source attribute</param>
        /// <param name="asEnum">As enumeration</param>
        public void AppendLocalizableStringValueQuery(QueryBuilder query, string listTypeName, Enum entity, Enum attribute, Enum asEnum = null)
        {
            // Emits a correlated scalar subquery reading the system string of type listTypeName
            // whose string id equals the given entity column, in m_language; when no string
            // matches, the column is NULL.
            query += "(SELECT " + Column(ListEntity.SystemString, SystemStringAttributes.Value, fullName: true);
            query += "FROM " + TableName(ListEntity.SystemString);
            query += "WHERE " + Column(ListEntity.SystemString, SystemStringAttributes.Type, fullName: true) + " = " + query.FormatParam(listTypeName, false)
                + " AND " + Column(ListEntity.SystemString, SystemStringAttributes.StringId, fullName: true) + " = " + Column(entity, attribute, fullName: true)
                + " AND " + Column(ListEntity.SystemString, SystemStringAttributes.Language, fullName: true) + " = " + query.FormatParam(m_language, false);
            query += ")";

            if (asEnum != null)
            {
                query += As(asEnum);
            }
        }
        
        /// <summary>
        /// Appends the type query part to the query
        /// </summary>
        /// <param name="query">Query to append query to</param>
        /// <param name="asEnum">As enumeration</param>
        public void AppendTypeQuery(QueryBuilder query, Enum asEnum = null)
        {            
            // The actor's Type picks the list naming the address type: 'moral' actors read
            // "moral_address_type", and all others, including addresses with no joined actor, read
            // "physical_address_type", both keyed by the address's Type id.
            query += " ( CASE WHEN " + Column(BusinessEntity.Actor, ActorAttributes.Type, fullName: true) + " = 'moral' ";
            query += "THEN ";
            // The nested lookups get no alias because only the whole CASE is aliased below.
            AppendLocalizableStringValueQuery(query, "moral_address_type", BusinessEntity.Address, AddressAttributes.Type);
            query += "ELSE ";
            AppendLocalizableStringValueQuery(query, "physical_address_type", BusinessEntity.Address, AddressAttributes.Type);
            query += " END ) ";

            if (asEnum != null)
            {
                query += As(asEnum);
            }
        }

        #endregion
    }
}
