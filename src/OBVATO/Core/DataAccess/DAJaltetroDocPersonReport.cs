/*
 * Builds SQL text for a report of documents attached to identification numbers, together with the
 * owning actor, that actor's matters, their info bureau and client, and localized descriptor and
 * jurisdiction names. BuildVirtualTableQuery produces the shared FROM clause. BuildLoadQuery,
 * BuildCountQuery and BuildAttributeQuery each wrap that clause with their own select list and the
 * same optional WHERE taken from the criteria. The two Append helpers emit correlated subqueries
 * whose string lookups are keyed by the language given to the constructor, so one instance
 * produces text for a single language. Sorting and paging are added only to the load and attribute
 * queries.
 */
using System;
using System.Collections.Generic;
using OBVATO.Classes;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Report variant that reaches actors through the identification number a document is attached
    /// to; helpers such as BuildDefaultSelectQuery, Column, As and AppendOffsetLimit are inherited.
    /// </summary>
    class DAJaltetroDocPersonReport : DAJaltetroDocBaseReport
    {
        /// <summary>
        /// Language passed as a query parameter to every user and system string lookup built by the
        /// two Append helpers; it is set once, in the constructor.
        /// </summary>
        private String m_language;

        /// <summary>
        /// Storage goes to the base class and is used here to create query builders; language is
        /// only stored, for the lookups.
        /// </summary>
        public DAJaltetroDocPersonReport(DbStorage storage, string language)
            : base(storage)
        {
            m_language = language;
            
        }

        /// <summary>
        /// The select list is the default columns followed by actor, descriptor, jurisdiction and
        /// validity-date columns, each aliased with its JaltetroDocReportAttributes name.
        /// BuildAttributeQuery builds several of these columns with identical expressions and
        /// aliases.
        /// </summary>
        public override DataObjects.QueryBuilder BuildLoadQuery(ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {

            QueryBuilder sb = Storage.CreateQueryBuilder();

            sb += "SELECT ";
            BuildDefaultSelectQuery(sb);
            // This comma separates the default columns from the report-specific ones; the end-date
            // column has no trailing comma because FROM follows it directly.
            sb += ",";
            sb += Column(IndexedDataEntity.Actor, StandardAttributes.Id, true) + As(JaltetroDocReportAttributes.ActorId) + ", ";
            sb += Column(IndexedDataEntity.Actor, IndexedActorAttributes.Name, true) + As(JaltetroDocReportAttributes.ActorName) + ", ";
            sb += Column(BusinessEntity.IdNumberDescriptor, StandardAttributes.Id, true) + " AS " + Column(JaltetroDocReportAttributes.NumberDescriptorId) + ", ";
            sb += Column(BusinessEntity2.IdNumberDescriptor, IdNumberDescriptorAttributes.ConfidentialFeatureId, true) + " AS " + Column(JaltetroDocReportAttributes.NumberDescriptorConfidentialId) + ", ";

            // The descriptor description holds a string id; the helper turns it into text in the
            // constructor's language, taken from user strings for positive ids and from system
            // strings otherwise.
            AppendLocalizableStringValueQuery(sb, "id_number_type", BusinessEntity.IdNumberDescriptor, IdNumberDescriptorAttributes.Description, JaltetroDocReportAttributes.NumberDescriptorName);

            sb += ",";
            // Jurisdiction is resolved through the classification item table rather than through a
            // direct string id.
            AppendClassificationValueQuery(sb, BusinessEntity.IdNumber, IdNumberAttributes.JurisdictionId, JaltetroDocReportAttributes.NumberJurisdictionName);

            sb += ",";
            sb += Column(BusinessEntity.IdNumber, LifetimeAttributes.Start, true) + " AS " + Column(JaltetroDocReportAttributes.NumberStartDate) + ", ";
            sb += Column(BusinessEntity.IdNumber, LifetimeAttributes.End, true) + " AS " + Column(JaltetroDocReportAttributes.NumberEndDate);

            sb += " FROM ";
            // The virtual table is inserted as plain text after FROM, so its joins and its
            // current-user filter are part of every query built here.
            sb += BuildVirtualTableQuery();
            
            // Null or empty criteria leave the query unfiltered; otherwise the criteria render
            // themselves against this object, which supplies the table and column names.
            if (criteria != null && !criteria.IsEmpty)
            {
                sb += " WHERE ";
                sb += criteria.ToString(this);
            }

            AppendSortExpression(sb, null, sortDescriptor);

            // Paging follows sorting, so offset and limit apply to the ordered rows.
            AppendOffsetLimit(sb, offset, limit);
            return sb;
        }

        /// <summary>
        /// Uses the same FROM and WHERE as BuildLoadQuery but no sort or paging, so the count
        /// covers every joined row the load query can page through, including repeats produced by
        /// the matter joins.
        /// </summary>
        public override DataObjects.QueryBuilder BuildCountQuery(ICriteria criteria)
        {
            QueryBuilder sb = Storage.CreateQueryBuilder();
            sb += "SELECT COUNT(*) ";
            sb += " FROM ";
            sb += BuildVirtualTableQuery();

            if (criteria != null && !criteria.IsEmpty)
            {
                sb += " WHERE ";
                sb += criteria.ToString(this);
            }

            return sb;
        }

        public override string BuildVirtualTableQuery()
        {
            QueryBuilder sb = Storage.CreateQueryBuilder();
            // Documents are the driving table; the folder LEFT JOIN keeps documents that have no
            // folder.
            sb += TableName(IndexedJaltetroEntity.Doc);

            sb += " LEFT JOIN ";
            sb += TableName(JaltetroEntity.JaltetroFolder);
            sb += " ON " +Column(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.FolderId, true) + " = " + Column(JaltetroEntity.JaltetroFolder, StandardAttributes.Id, true);

            // Inner join: only documents whose object class id equals the IdNumber class id and
            // whose object id matches an IdNumber row are kept, so documents attached to anything
            // else drop out of the report.
            sb += " JOIN ";
            sb += TableName(BusinessEntity.IdNumber);
            sb += " ON ";
            sb += Column(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.ObjectClassId, true) + " = ";
            sb += ClassIds.Get(typeof(IdNumber)).ToString() + " AND ";
            sb += Column(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.ObjectId, true) + " = " + Column(BusinessEntity.IdNumber, StandardAttributes.Id, true);

            // Also an inner join, so an identification number without a matching descriptor row
            // removes its document from the results.
            sb += " JOIN ";
            sb += TableName(BusinessEntity.IdNumberDescriptor);
            sb += " ON ";
            sb += Column(BusinessEntity.IdNumberDescriptor, StandardAttributes.Id, true) + " = " + Column(BusinessEntity.IdNumber, IdNumberAttributes.DescriptorId, true);

            // The actor is joined only when the number belongs to a MoralActor or a PhysicalActor;
            // for any other owner class the actor columns are null but the row remains.
            sb += " LEFT JOIN ";
            sb += TableName(IndexedDataEntity.Actor);
            sb += " ON ";
            sb += Column(BusinessEntity.IdNumber, IdNumberAttributes.ObjectClassId, true) + " IN (";
            sb += ClassIds.Get(typeof(MoralActor)).ToString() + "," + ClassIds.Get(typeof(PhysicalActor)).ToString() + ") AND ";
            sb += Column(BusinessEntity.IdNumber, IdNumberAttributes.ObjectId, true) + " = " + Column(IndexedDataEntity.Actor, StandardAttributes.Id, true);

            // This produces one row per matter the actor takes part in: an actor linked to three
            // matters yields three rows for the same document, and an actor with no matters yields
            // one row with null matter columns.
            sb += " LEFT JOIN ";
            sb += TableName(IndexedDataEntity.MatterActor);
            sb += " ON ";
            sb += Column(IndexedDataEntity.MatterActor, IndexedMatterActorAttributes.ActorId, true) + " = " + Column(IndexedDataEntity.Actor, StandardAttributes.Id, true);

            sb += " LEFT JOIN ";
            sb += TableName(IndexedDataEntity.Matter);
            sb += " ON ";
            sb += Column(IndexedDataEntity.Matter, StandardAttributes.Id, true) + " = " + Column(IndexedDataEntity.MatterActor, IndexedMatterActorAttributes.MatterId, true);

            sb += " LEFT JOIN ";
            sb += TableName(MatterEntity.Matter);
            sb += " ON " + Column(MatterEntity.Matter, StandardAttributes.Id, true) + " = " + Column(IndexedDataEntity.Matter, StandardAttributes.Id, true);

            sb += " LEFT JOIN ";
            sb += TableName(BusinessEntity.InfoBureau);
            sb += " ON " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.InfoBureauId, true) + " = " + Column(BusinessEntity.InfoBureau, StandardAttributes.Id, true);

            // The indexed actor table is joined a second time under the alias client_actor, so the
            // matter's client does not collide with the number's owning actor.
            sb += " LEFT JOIN " + TableName(IndexedDataEntity.Actor) + " AS client_actor ON " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ClientActorId, true) +  " = " + Column("client_actor", IndexedDataEntity.Actor, StandardAttributes.Id);
            
            sb += "LEFT JOIN " + TableName(JaltetroEntity.FileExtension) + " AS file_extension ON " + Column(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.ExtensionName, true) + " = " + Column(c_ExtensionFileAlias, JaltetroEntity.FileExtension, JaltetroDocFileExtensionAttributes.Name) + " AND " + Column(c_ExtensionFileAlias, JaltetroEntity.FileExtension, TrackingAttributes.Deleted) + " = false ";
            // Restricts the document-user row to the current login, which is passed as a
            // parameter; the LEFT JOIN still keeps documents that have no row for this user.
            sb += " LEFT JOIN " + TableName(JaltetroEntity.JaltetroDocUser);
            sb += " ON " + Column(JaltetroEntity.JaltetroDocUser, JaltetroDocUserAttributes.JaltetroDocId, true) + " = " + Column(IndexedJaltetroEntity.Doc, StandardAttributes.Id, true);
            sb += " AND " + Column(JaltetroEntity.JaltetroDocUser, JaltetroDocUserAttributes.UserLoginId, true) + " = " + sb.FormatParam(CurrentUserLoginId);

            // Only the command text is returned so it can be spliced in after FROM; trailing
            // semicolons are trimmed because they would end the statement in the middle of the
            // outer query.
            return sb.CommandText.TrimEnd(';');

         
        }


        /// <summary>
        /// Builds a select list from just the requested attributes, in the given order, over the
        /// same virtual table, filter, sort and paging as BuildLoadQuery.
        /// </summary>
        public override QueryBuilder BuildAttributeQuery(IEnumerable<Enum> attributes, ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            QueryBuilder sb = Storage.CreateQueryBuilder();

            sb += "SELECT ";
            // The flag suppresses the comma before the first expression, so n attributes produce
            // n-1 separators.
            bool first = true;
            foreach (Enum attribute in attributes)
            {
                if (!first)
                {
                    sb += ",";
                }
                else
                {
                    first = false;
                }

                // These five attributes need expressions on joined tables and are built here, each
                // with the same expression and alias as in BuildLoadQuery.
                if (attribute.Equals(JaltetroDocReportAttributes.ActorName))
                {
                    sb += Column(IndexedDataEntity.Actor, IndexedActorAttributes.Name, true) + As(JaltetroDocReportAttributes.ActorName);
                }
                else if (attribute.Equals(JaltetroDocReportAttributes.NumberDescriptorName))
                {
                    AppendLocalizableStringValueQuery(sb, "id_number_type", BusinessEntity.IdNumberDescriptor, IdNumberDescriptorAttributes.Description, JaltetroDocReportAttributes.NumberDescriptorName);
                }
                else if (attribute.Equals(JaltetroDocReportAttributes.NumberJurisdictionName))
                {
                    AppendClassificationValueQuery(sb, BusinessEntity.IdNumber, IdNumberAttributes.JurisdictionId, JaltetroDocReportAttributes.NumberJurisdictionName);
                }
                else if (attribute.Equals(JaltetroDocReportAttributes.NumberStartDate))
                {
                    sb += Column(BusinessEntity.IdNumber, LifetimeAttributes.Start, true) + " AS " + Column(JaltetroDocReportAttributes.NumberStartDate);
                }
                else if (attribute.Equals(JaltetroDocReportAttributes.NumberEndDate))
                {
                    sb += Column(BusinessEntity.IdNumber, LifetimeAttributes.End, true) + " AS " + Column(JaltetroDocReportAttributes.NumberEndDate);
                }
                else
                {
                    // Any other attribute is left to the inherited default mapping, which appends
                    // its own expression to sb.
                    GetDefaultAttributeQuery(attribute, sb);
                }
            }

            sb += " FROM ";
            sb += BuildVirtualTableQuery();

            if(criteria != null && !criteria.IsEmpty)
            {                
                sb += " WHERE ";
                sb += criteria.ToString(this);
            }

            AppendSortExpression(sb, null, sortDescriptor);

            AppendOffsetLimit(sb, offset, limit);

            return sb;
        }
        /// <summary>
        /// Emits a parenthesized CASE expression that can serve as one select column. If the id in
        /// entity.attribute is greater than zero, the text comes from the user string table;
        /// otherwise it comes from the system string table. Both lookups match on list type, string
        /// id and m_language. For id 12 and type id_number_type, the user string with StringId 12
        /// is used; for id 0 or -4, the system string with that id is used. A missing string row
        /// yields null.
        /// </summary>
        public void AppendLocalizableStringValueQuery(QueryBuilder query, String listTypeName, Enum entity, Enum attribute, Enum asEnum = null)
        {
            query += "(CASE WHEN " + Column(entity, attribute, true) + " > 0";
            query += "THEN ";
            query += "(SELECT " + Column(ListEntity.UserString, UserStringAttributes.Value, true);
            query += "FROM " + TableName(ListEntity.UserString);
            query += "WHERE " +
                        Column(ListEntity.UserString, UserStringAttributes.Type, true) + " = " + query.FormatParam(listTypeName) +
                        " AND " + Column(ListEntity.UserString, UserStringAttributes.StringId, true) + " = " + Column(entity, attribute, true) +
                        " AND " + Column(ListEntity.UserString, UserStringAttributes.Language, true) + " = " + query.FormatParam(m_language);
            query += ")";
            query += "ELSE ";
            query += "(SELECT " + Column(ListEntity.SystemString, SystemStringAttributes.Value, true);
            query += "FROM " + TableName(ListEntity.SystemString);
            query += "WHERE " +
                        Column(ListEntity.SystemString, SystemStringAttributes.Type, true) + " = " + query.FormatParam(listTypeName) +
                        " AND " + Column(ListEntity.SystemString, SystemStringAttributes.StringId, true) + " = " + Column(entity, attribute, true) +
                        " AND " + Column(ListEntity.SystemString, SystemStringAttributes.Language, true) + " = " + query.FormatParam(m_language);
            query += ")";
            query += " END)";

            // Without asEnum the expression is left unaliased.
            if (asEnum != null)
            {
                query += As(asEnum);
            }
        }

        /// <summary>
        /// Append the query to get the classification value for the value in the specified column.  This
        /// query is dependent on the language that was supplied in the constructor.  If the language is
        /// not supplied in the constructor (or is null), we will not be able to load the correct classification
        /// value and this query will fail.
        /// </summary>
        /// <param name="query">the query object on which to append the new query - this should not be null</param>
        /// <param name="entity">the table of the column that holds the classification id</param>
        /// <param name="attribute">the attribute of the column that holds the classification id</param>
        /// <param name="asEnum">the name of the attribute to create - this can be null if you want the normal column name</param>    

        public void AppendClassificationValueQuery(QueryBuilder query, Enum entity, Enum attribute, Enum asEnum = null)
        {
            // The subquery is correlated on the classification item id stored in entity.attribute,
            // and the item's Value then chooses the source. A value of 7 picks the user string
            // with StringId 7; a value of -3 picks the system string with StringId -3.
            query += "(SELECT CASE WHEN " + Column(ListEntity.ClassificationItem, ClassificationItemAttributes.Value, true) + " > 0";
            query += "THEN " + Column(ListEntity.UserString, UserStringAttributes.Value, true);
            query += "ELSE " + Column(ListEntity.SystemString, SystemStringAttributes.Value, true) + " END";
            query += "FROM " + TableName(ListEntity.ClassificationItem);
            // Both string tables are LEFT JOINed on type classification_item_value and on
            // m_language, so an item without a translation still returns one row, with null as its
            // chosen text.
            query += "LEFT JOIN " + TableName(ListEntity.UserString) + " ON " + Column(ListEntity.UserString, UserStringAttributes.Type, true) + " = " + query.FormatParam("classification_item_value") + " AND " + Column(ListEntity.UserString, UserStringAttributes.StringId, true) + " = " + Column(ListEntity.ClassificationItem, ClassificationItemAttributes.Value, true) + " AND " + Column(ListEntity.UserString, UserStringAttributes.Language, true) + " = " + query.FormatParam(m_language);
            query += "LEFT JOIN " + TableName(ListEntity.SystemString) + " ON " + Column(ListEntity.SystemString, SystemStringAttributes.Type, true) + " = " + query.FormatParam("classification_item_value") + " AND " + Column(ListEntity.SystemString, SystemStringAttributes.StringId, true) + " = " + Column(ListEntity.ClassificationItem, ClassificationItemAttributes.Value, true) + " AND " + Column(ListEntity.SystemString, SystemStringAttributes.Language, true) + " = " + query.FormatParam(m_language);
            query += "WHERE " + Column(ListEntity.ClassificationItem, StandardAttributes.Id, true) + " = " + Column(entity, attribute, true);
            query += ")";
            if (asEnum != null)
            {
                query += As(asEnum);
            }
        }
    }
}
