/*
 * Builds the SQL for a report over corporation other-name rows read from a single table, with two
 * derived text columns in the instance language. TypeName comes from a system-string lookup on the
 * Type column, and JurisdictionName comes from a classification lookup on JurisdictionId.
 * BuildLoadQuery and BuildAttributeQuery take those texts from the same two subquery builders,
 * AppendLocalizableStringValueQuery and AppendClassificationValueQuery, so a name reads the same
 * in both. BuildCountQuery uses the same source and criteria with no ordering or paging, so it
 * matches the unpaged load. Each method returns a QueryBuilder from the storage for the caller to
 * run.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using System;

namespace OBVATO.Core.DataAccess
{
    internal class DAOtherNameReport : DataAccessCollector
    {
        private string m_language;

        /// <summary>
        /// The language given here filters every string lookup this instance builds; the string
        /// "onr" and the attribute type go to the base collector.
        /// </summary>
        public DAOtherNameReport(DbStorage storage, string language) :
           base(storage, "onr", typeof(OtherNameReportAttributes))
        {
            m_language = language;
        }

        /// <summary>
        /// Selects the other-name columns under report aliases, then TypeName and JurisdictionName
        /// as correlated subqueries. The raw Type column is also exposed as TypeId, so both the
        /// code and its text are returned.
        /// </summary>
        public override QueryBuilder BuildLoadQuery(ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            QueryBuilder query = this.Storage.CreateQueryBuilder();
            query += "SELECT ";
            query += Column(CorporateEntities.OtherName, StandardAttributes.Id, true) + " AS " + Column(StandardAttributes.Id) + ", ";
            query += Column(CorporateEntities.OtherName, OtherNameAttributes.CorporationId, true) + " AS " + Column(OtherNameReportAttributes.CorpoId) + ", ";
            query += Column(CorporateEntities.OtherName, OtherNameAttributes.Name, true) + " AS " + Column(OtherNameReportAttributes.Name) + ", ";
            query += Column(CorporateEntities.OtherName, OtherNameAttributes.ReferenceNumber, true) + " AS " + Column(OtherNameReportAttributes.ReferenceNumber) + ", ";
            query += Column(CorporateEntities.OtherName, OtherNameAttributes.Type, true) + " AS " + Column(OtherNameReportAttributes.TypeId) + ", ";
            query += Column(CorporateEntities.OtherName, OtherNameAttributes.JurisdictionId, true) + " AS " + Column(OtherNameReportAttributes.JurisdictionId) + ", ";
            query += Column(CorporateEntities.OtherName, LifetimeAttributes.Start, true) + " AS " + Column(OtherNameReportAttributes.StartDate) + ", ";
            query += Column(CorporateEntities.OtherName, LifetimeAttributes.End, true) + " AS " + Column(OtherNameReportAttributes.EndDate) + ", ";

            AppendLocalizableStringValueQuery(query, OtherNameAttributes.Type, OtherNameReportAttributes.TypeName);
            query += ", ";
            AppendClassificationValueQuery(query, OtherNameAttributes.JurisdictionId, OtherNameReportAttributes.JurisdictionName);

            query += "FROM ";
            query += BuildVirtualTableQuery();
            // WHERE is added only for a non-null, non-empty criteria, rendered against this
            // collector's columns.
            if (criteria != null && !criteria.IsEmpty)
            {
                query += " WHERE ";
                query += criteria.ToString(this);
            }

            // sortDescriptor must be non-null; with no entries rows are ordered by the Name alias
            // ascending, otherwise AppendSortExpression writes the caller's order, and paging
            // follows.
            if (sortDescriptor.Count == 0)
                query += "ORDER BY " + Column(OtherNameReportAttributes.Name) + " ASC ";
            else
                AppendSortExpression(query, null, sortDescriptor);

            AppendOffsetLimit(query, offset, limit);

            return query;
        }

        /// <summary>
        /// Counts over the same table and WHERE clause as the load query, with no ordering or
        /// paging.
        /// </summary>
        public override QueryBuilder BuildCountQuery(ICriteria criteria)
        {
            QueryBuilder query = this.Storage.CreateQueryBuilder();

            query += "SELECT COUNT(*) FROM ";
            query += BuildVirtualTableQuery();

            if (criteria != null && !criteria.IsEmpty)
            {
                query += " WHERE ";
                query += criteria.ToString(this);
            }

            return query;
        }

        /// <summary>
        /// Selects only the requested columns, each as the load query selects it. The default
        /// ordering uses the Name alias, so it relies on the select list or the table holding that
        /// name.
        /// </summary>
        public override QueryBuilder BuildAttributeQuery(System.Collections.Generic.IEnumerable<Enum> attributes, ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            QueryBuilder query = this.Storage.CreateQueryBuilder();
            query += "SELECT ";

            // first puts the separator only between items; an attribute matching no branch still
            // takes its comma but adds no column.
            bool first = true;
            foreach (Enum attr in attributes)
            {
                if (!first)
                    query += ", ";
                else
                    first = false;

                if (attr.Equals(StandardAttributes.Id))
                    query += Column(CorporateEntities.OtherName, StandardAttributes.Id, true) + " AS " + Column(StandardAttributes.Id);

                else if (attr.Equals(OtherNameReportAttributes.Name))
                    query += Column(CorporateEntities.OtherName, OtherNameAttributes.Name, true) + " AS " + Column(OtherNameReportAttributes.Name);

                else if (attr.Equals(OtherNameReportAttributes.CorpoId))
                    query += Column(CorporateEntities.OtherName, OtherNameAttributes.CorporationId, true) + " AS " + Column(OtherNameReportAttributes.CorpoId);

                else if (attr.Equals(OtherNameReportAttributes.ReferenceNumber))
                    query += Column(CorporateEntities.OtherName, OtherNameAttributes.ReferenceNumber, true) + " AS " + Column(OtherNameReportAttributes.ReferenceNumber);

                else if (attr.Equals(OtherNameReportAttributes.TypeId))
                    query += Column(CorporateEntities.OtherName, OtherNameAttributes.Type, true) + " AS " + Column(OtherNameReportAttributes.TypeId);

                else if (attr.Equals(OtherNameReportAttributes.JurisdictionId))
                    query += Column(CorporateEntities.OtherName, OtherNameAttributes.JurisdictionId, true) + " AS " + Column(OtherNameReportAttributes.JurisdictionId);

                else if (attr.Equals(OtherNameReportAttributes.StartDate))
                    query += Column(CorporateEntities.OtherName, LifetimeAttributes.Start, true) + " AS " + Column(OtherNameReportAttributes.StartDate);

                else if (attr.Equals(OtherNameReportAttributes.EndDate))
                    query += Column(CorporateEntities.OtherName, LifetimeAttributes.End, true) + " AS " + Column(OtherNameReportAttributes.EndDate);

                else if (attr.Equals(OtherNameReportAttributes.TypeName))
                    AppendLocalizableStringValueQuery(query, OtherNameAttributes.Type, OtherNameReportAttributes.TypeName);

                else if (attr.Equals(OtherNameReportAttributes.JurisdictionName))
                    AppendClassificationValueQuery(query, OtherNameAttributes.JurisdictionId, OtherNameReportAttributes.JurisdictionName);
            }

            query += "FROM ";
            query += BuildVirtualTableQuery();
            if (criteria != null && !criteria.IsEmpty)
            {
                query += " WHERE ";
                query += criteria.ToString(this);
            }

            // The ordering and paging rules are the same as in the load query.
            if (sortDescriptor.Count == 0)
                query += "ORDER BY " + Column(OtherNameReportAttributes.Name) + " ASC ";
            else
                AppendSortExpression(query, null, sortDescriptor);

            AppendOffsetLimit(query, offset, limit);

            return query;
        }

        /// <summary>
        /// The source is the bare other-name table; trailing semicolons are trimmed so the text can
        /// follow FROM in a larger query.
        /// </summary>
        public override string BuildVirtualTableQuery()
        {
            QueryBuilder q = (this.Storage.CreateQueryBuilder()
                + TableName(CorporateEntities.OtherName));

            return q.CommandText.TrimEnd(';');
        }

        /// <summary>
        /// Appends a correlated scalar subquery returning the system string whose StringId equals
        /// the other-name column named by attribute. The other-name type and the instance language
        /// filter it, both passed through FormatParam. There is no user-string fallback, so the
        /// column is NULL if no system string matches. With asEnum null no alias is written.
        /// </summary>
        public void AppendLocalizableStringValueQuery(QueryBuilder query, OtherNameAttributes attribute, Enum asEnum = null)
        {
            query += "(SELECT " + Column(ListEntity.SystemString, SystemStringAttributes.Value, true);
            query += "FROM " + TableName(ListEntity.SystemString);
            query += "WHERE " + Column(ListEntity.SystemString, SystemStringAttributes.Type, true) + " = " + query.FormatParam("other_name_type") + " AND ";
            query += Column(ListEntity.SystemString, SystemStringAttributes.StringId, true) + " = " + Column(CorporateEntities.OtherName, attribute, true) + " AND ";
            query += Column(ListEntity.SystemString, SystemStringAttributes.Language, true) + " = " + query.FormatParam(m_language);
            query += ")";

            if (asEnum != null)
                query += As(asEnum);
        }

        /// <summary>
        /// Appends a correlated scalar subquery that finds the classification item whose Id equals
        /// the other-name column named by attribute. It yields that item's display string, or NULL
        /// when nothing matches.
        /// </summary>
        public void AppendClassificationValueQuery(QueryBuilder query, OtherNameAttributes attribute, Enum asEnum = null)
        {
            // A Value above zero takes the user string with that StringId; zero, negative or NULL
            // takes the system string, e.g. Value 4 reads user string 4 and Value 0 reads system
            // string 0.
            query += "(SELECT CASE WHEN " + Column(ListEntity.ClassificationItem, ClassificationItemAttributes.Value, true) + " > 0";
            query += "THEN " + Column(ListEntity.UserString, UserStringAttributes.Value, true);
            query += "ELSE " + Column(ListEntity.SystemString, SystemStringAttributes.Value, true) + " END";
            query += "FROM " + TableName(ListEntity.ClassificationItem);
            query += "LEFT JOIN " + TableName(ListEntity.UserString) + " ON ";
            // Each join filters on the classification type and the instance language, both passed
            // through FormatParam, and on StringId equal to the item's Value.
            query += Column(ListEntity.UserString, UserStringAttributes.Type, true) + " = " + query.FormatParam("classification_item_value") + " AND ";
            query += Column(ListEntity.UserString, UserStringAttributes.StringId, true) + " = " + Column(ListEntity.ClassificationItem, ClassificationItemAttributes.Value, true) + " AND ";
            query += Column(ListEntity.UserString, UserStringAttributes.Language, true) + " = " + query.FormatParam(m_language);
            query += "LEFT JOIN " + TableName(ListEntity.SystemString) + " ON ";
            query += Column(ListEntity.SystemString, SystemStringAttributes.Type, true) + " = " + query.FormatParam("classification_item_value") + " AND ";
            query += Column(ListEntity.SystemString, SystemStringAttributes.StringId, true) + " = " + Column(ListEntity.ClassificationItem, ClassificationItemAttributes.Value, true) + " AND ";
            query += Column(ListEntity.SystemString, SystemStringAttributes.Language, true) + " = " + query.FormatParam(m_language);
            query += "WHERE " + Column(ListEntity.ClassificationItem, StandardAttributes.Id, true) + " = " + Column(CorporateEntities.OtherName, attribute, true);
            query += ")";

            // Without asEnum the subquery is left unaliased for the caller to name.
            if (asEnum != null)
                query += As(asEnum);
        }
    }
}
