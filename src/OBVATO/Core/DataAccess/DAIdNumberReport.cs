/*
 * Builds the SQL text for the id number report: each id number with its descriptor's
 * confidentiality link, lifetime, a localized descriptor name and a localized jurisdiction name.
 * BuildLoadQuery, BuildCountQuery and BuildAttributeQuery share the source from
 * BuildVirtualTableQuery and render criteria the same way, so counts and pages cover the same
 * rows. The two Append helpers write subqueries into the caller's builder in place. They choose
 * between user-defined and system strings by whether a key is positive, in the language held since
 * construction.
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
    /// Data Accessor for the Id Number Report entity
    /// </summary>
    class DAIdNumberReport : DataAccessCollector
    {
        #region Members

        /// <summary>
        /// Language code matched by every user and system string lookup in this class.
        /// </summary>
        private string m_language;

        #endregion
        
        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="storage">Storage</param>
        public DAIdNumberReport(
            DbStorage storage, 
            string language)
            : base(storage, "ar", typeof(IdNumberReportAttributes))
        {
            m_language = language;
        }

        #endregion

        #region Query Builders

        /// <summary>
        /// Selects the id number columns under their report aliases, then the descriptor name and
        /// jurisdiction name as computed columns; DescriptorConfidential comes from the LEFT JOINed
        /// descriptor, so it is NULL when DescriptorId matches no descriptor.
        /// </summary>
        public override QueryBuilder BuildLoadQuery(
            ICriteria criteria, 
            SortDescriptor sortDescriptor, 
            int offset = 0, 
            int limit = 0)
        {
            var query = this.Storage.CreateQueryBuilder();
            query += "SELECT ";

            query += Column(BusinessEntity.IdNumber, StandardAttributes.Id, fullName: true) + " AS " + Column(StandardAttributes.Id) + ", ";
            query += Column(BusinessEntity.IdNumber, IdNumberAttributes.ObjectId, fullName: true) + " AS " + Column(IdNumberReportAttributes.ObjectId) + ", ";
            query += Column(BusinessEntity.IdNumber, IdNumberAttributes.ObjectClassId, fullName: true) + " AS " + Column(IdNumberReportAttributes.ObjectClassId) + ", ";
            query += Column(BusinessEntity.IdNumber, IdNumberAttributes.DescriptorId, fullName: true) + " AS " + Column(IdNumberReportAttributes.DescriptorId) + ", ";
            query += Column(BusinessEntity2.IdNumberDescriptor, IdNumberDescriptorAttributes.ConfidentialFeatureId, fullName: true) + " AS " + Column(IdNumberReportAttributes.DescriptorConfidential) + ", ";
            query += Column(BusinessEntity.IdNumber, IdNumberAttributes.JurisdictionId, fullName: true) + " AS " + Column(IdNumberReportAttributes.JurisdictionId) + ", ";
            query += Column(BusinessEntity.IdNumber, IdNumberAttributes.Value, fullName: true) + " AS " + Column(IdNumberReportAttributes.Value) + ", ";
            query += Column(BusinessEntity.IdNumber, LifetimeAttributes.Start, fullName: true) + " AS " + Column(IdNumberReportAttributes.StartDate) + ", ";
            query += Column(BusinessEntity.IdNumber, LifetimeAttributes.End, fullName: true) + " AS " + Column(IdNumberReportAttributes.EndDate) + ", ";
            // The descriptor name is looked up in list "id_number_type" by the descriptor's
            // Description id, and the jurisdiction name through the classification item named by
            // JurisdictionId; the ", " between them is written here since the helpers add none.
            AppendLocalizableStringValueQuery(query, "id_number_type", BusinessEntity.IdNumberDescriptor, IdNumberDescriptorAttributes.Description, IdNumberReportAttributes.DescriptorName);
            query += ", ";
            AppendClassificationValueQuery(query, BusinessEntity.IdNumber, IdNumberAttributes.JurisdictionId, IdNumberReportAttributes.JurisdictionName);
            query += "FROM ";
            query += BuildVirtualTableQuery();
            
            // Add criteria
            if (criteria != null && !criteria.IsEmpty)
            {
                // Skipped for null or empty criteria, in which case every id number row is
                // selected.
                query += " WHERE ";                
                query += criteria.ToString(this);
            }
            
            // Add sort
            if (sortDescriptor.Count == 0)
            {
                // The default order is the ascending Id alias; a non-empty descriptor replaces it.
                query += "ORDER BY " + Column(StandardAttributes.Id) + " ASC ";                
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
        /// Same source and criteria as BuildLoadQuery without sort or paging, giving the row total
        /// behind a paged load.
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
        /// Selects only the requested attributes. Only Id and Value map to a column here; any other
        /// attribute is skipped, with its ", ".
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

            // Writes ", " only before the second and later kept columns: asking for Value,
            // DescriptorId, Id gives the Value column, ", ", then the Id column.
            bool first = true;
            foreach (var attribute in attributes)
            {
                if (!attribute.Equals(StandardAttributes.Id) && !attribute.Equals(IdNumberReportAttributes.Value))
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

                // The aliases match BuildLoadQuery, so Id and Value read the same way from either
                // query.
                if (attribute.Equals(StandardAttributes.Id))
                {
                    query += Column(BusinessEntity.IdNumber, StandardAttributes.Id, fullName: true) + " AS " + Column(StandardAttributes.Id);
                }
                else if (attribute.Equals(IdNumberReportAttributes.Value))
                {
                    query += Column(BusinessEntity.IdNumber, IdNumberAttributes.Value, fullName: true) + " AS " + Column(IdNumberReportAttributes.Value);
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
                // on the id column itself since the Id alias may not be selected here.
                query += "ORDER BY " + Column(BusinessEntity.IdNumber, StandardAttributes.Id, fullName: true) + " ASC ";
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
            var query = this.Storage.CreateQueryBuilder();
            // The descriptor is LEFT JOINed on DescriptorId, so id numbers without a matching
            // descriptor still appear, with NULL descriptor columns.
            query += TableName(BusinessEntity.IdNumber);

            query += " LEFT JOIN " + TableName(BusinessEntity.IdNumberDescriptor);
            query += " ON " + Column(BusinessEntity.IdNumberDescriptor, StandardAttributes.Id, fullName: true);
            query += " = " + Column(BusinessEntity.IdNumber, IdNumberAttributes.DescriptorId, fullName: true);

            // Trailing semicolons are removed so the text can be embedded after FROM with clauses
            // appended behind it.
            return query.CommandText.TrimEnd(';');
        }

        #endregion

        #region Part Query Builders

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
            // A positive key selects a user-defined string and any other value a system string,
            // both filtered by the same list type and language. For example, Description 5 reads
            // user string 5 of the list, and Description -3 reads system string -3. A NULL key
            // fails the test, and the system lookup then matches nothing, giving NULL.
            query += "(CASE WHEN " + Column(entity, attribute, fullName: true) + " > 0";
            query += "THEN ";
            query += "(SELECT " + Column(ListEntity.UserString, UserStringAttributes.Value, fullName: true);
            query += "FROM " + TableName(ListEntity.UserString);
            query += "WHERE " + Column(ListEntity.UserString, UserStringAttributes.Type, fullName: true) + " = " + query.FormatParam(listTypeName, false)
                + " AND " + Column(ListEntity.UserString, UserStringAttributes.StringId, fullName: true) + " = " + Column(entity, attribute, fullName: true)
                + " AND " + Column(ListEntity.UserString, UserStringAttributes.Language, fullName: true) + " = " + query.FormatParam(m_language, false);
            query += ")";
            query += "ELSE ";
            query += "(SELECT " + Column(ListEntity.SystemString, SystemStringAttributes.Value, fullName: true);
            query += "FROM " + TableName(ListEntity.SystemString);
            query += "WHERE " + Column(ListEntity.SystemString, SystemStringAttributes.Type, fullName: true) + " = " + query.FormatParam(listTypeName, false)
                + " AND " + Column(ListEntity.SystemString, SystemStringAttributes.StringId, fullName: true) + " = " + Column(entity, attribute, fullName: true)
                + " AND " + Column(ListEntity.SystemString, SystemStringAttributes.Language, fullName: true) + " = " + query.FormatParam(m_language, false);
            query += ")";
            query += " END)";

            if (asEnum != null)
            {
                query += As(asEnum);
            }
        }

        public void AppendClassificationValueQuery(QueryBuilder query, Enum entity, Enum attribute, Enum asEnum = null)
        {
            // Correlated subquery over the classification item whose Id equals the given column;
            // that item's Value keys both string tables, and a positive Value picks the user
            // string while zero, negative or NULL picks the system string.
            query += "(SELECT CASE WHEN " + Column(ListEntity.ClassificationItem, ClassificationItemAttributes.Value, fullName: true) + " > 0";
            query += "THEN " + Column(ListEntity.UserString, UserStringAttributes.Value, fullName: true);
            query += "ELSE " + Column(ListEntity.SystemString, SystemStringAttributes.Value, fullName: true) + " END";
            query += "FROM " + TableName(ListEntity.ClassificationItem);
            // Both string tables are LEFT JOINed so the item row survives when only one of them
            // holds a string, and the CASE reads whichever side applies; with JurisdictionId 12
            // naming an item whose Value is 40, the result is user string 40 of
            // "classification_item_value" in m_language.
            query += "LEFT JOIN " + TableName(ListEntity.UserString) + " ON " + Column(ListEntity.UserString, UserStringAttributes.Type, fullName: true) + " = " + query.FormatParam("classification_item_value", false)
                + " AND " + Column(ListEntity.UserString, UserStringAttributes.StringId, fullName: true) + " = " + Column(ListEntity.ClassificationItem, ClassificationItemAttributes.Value, fullName: true)
                + " AND " + Column(ListEntity.UserString, UserStringAttributes.Language, fullName: true) + " = " + query.FormatParam(m_language, false);
            query += "LEFT JOIN " + TableName(ListEntity.SystemString) + " ON " + Column(ListEntity.SystemString, SystemStringAttributes.Type, fullName: true) + " = " + query.FormatParam("classification_item_value", false)
                + " AND " + Column(ListEntity.SystemString, SystemStringAttributes.StringId, fullName: true) + " = " + Column(ListEntity.ClassificationItem, ClassificationItemAttributes.Value, fullName: true)
                + " AND " + Column(ListEntity.SystemString, SystemStringAttributes.Language, fullName: true) + " = " + query.FormatParam(m_language, false);
            // When no classification item has that Id, the subquery returns no row and the column
            // is NULL.
            query += "WHERE " + Column(ListEntity.ClassificationItem, StandardAttributes.Id, fullName: true) + " = " + Column(entity, attribute, fullName: true);
            query += ")";

            if (asEnum != null)
            {
                query += As(asEnum);
            }
        }

        #endregion
    }
}
