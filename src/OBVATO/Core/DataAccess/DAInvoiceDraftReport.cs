/*
 * Builds the SQL for an invoice-draft report. Each invoice draft is joined with its matter, the
 * client record of that matter and the actor row of the client, and the columns are read out under
 * report attribute names. BuildVirtualTableQuery supplies the shared FROM source. The load, count
 * and attribute queries each append it after their select list, then add the criteria as a WHERE
 * clause; the load and attribute queries also add an ORDER BY and offset/limit. The status name
 * does not come from a join: it comes from a correlated subquery built by
 * AppendClassificationValueQuery, which reads strings in the language given to the constructor.
 */
namespace OBVATO.Core.DataAccess
{
    using System;
    using System.Collections.Generic;
    using OBVATO.Core.DataObjects;
    using OBVATO.Core.Filter;
    using OBVATO.Core.Storage;

    internal class DAInvoiceDraftReport : DataAccessCollector
    {
        /// <summary>
        /// Passed both to the base collector and to ConstructMappings, together with the report
        /// attribute enum type, so both use the same column mapping prefix.
        /// </summary>
        public const string c_Prefix = "pfr";
        /// <summary>
        /// Alias for the actor table when it is joined as the client. The select lists and the join
        /// in BuildVirtualTableQuery must use the same alias, or the SQL names an unknown table.
        /// </summary>
        public const string c_ClientActorAlias = "client_actor";

        /// <summary>
        /// Set once in the constructor and bound as a parameter in both string joins of the
        /// status-name subquery.
        /// </summary>
        private string m_language;

        public DAInvoiceDraftReport(
            DbStorage storage,
            string language)
            :
            base(storage, c_Prefix, typeof(InvoiceDraftReportAttributes))
        {
            // Uses the same prefix and attribute type as the base call, so each report attribute
            // gets a column name before any query is built.
            ConstructMappings(c_Prefix, typeof(InvoiceDraftReportAttributes));

            m_language = language;
        }

        /// <summary>
        /// Builds the full report row: fixed columns first, then the status-name subquery as the
        /// last column. When the descriptor holds no sort entries, rows are ordered by invoice date
        /// ascending.
        /// </summary>
        public override QueryBuilder BuildLoadQuery(ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            QueryBuilder query = Storage.CreateQueryBuilder();

            query += "SELECT ";
            // Columns are table-qualified because more than one joined table has an Id column. The
            // draft Id is read as Id, while the matter Id is aliased to MatterId.
            query += Column(LedgerEntity.InvoiceDraft, StandardAttributes.Id, true) + " AS " + Column(StandardAttributes.Id) + ", ";
            query += Column(LedgerEntity.InvoiceDraft, TrackingAttributes.ModifiedOn, true) + " AS " + Column(InvoiceDraftReportAttributes.ModifiedOn) + ", ";
            query += Column(LedgerEntity.InvoiceDraft, InvoiceDraftAttributes.InvoiceDate, true) + " AS " + Column(InvoiceDraftReportAttributes.InvoiceDate) + ", ";
            query += Column(LedgerEntity.InvoiceDraft, InvoiceDraftAttributes.SubTotal, true) + " AS " + Column(InvoiceDraftReportAttributes.SubTotal) + ", ";
            query += Column(LedgerEntity.InvoiceDraft, InvoiceDraftAttributes.Total, true) + " AS " + Column(InvoiceDraftReportAttributes.Total) + ", ";
            query += Column(LedgerEntity.InvoiceDraft, InvoiceDraftAttributes.StatusId, true) + " AS " + Column(InvoiceDraftReportAttributes.StatusId) + ", ";
            query += Column(IndexedDataEntity.Matter, StandardAttributes.Id, true) + " AS " + Column(InvoiceDraftReportAttributes.MatterId) + ", ";
            query += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Number, true) + " AS " + Column(InvoiceDraftReportAttributes.MatterNumber) + ", ";
            query += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Type, true) + " AS " + Column(InvoiceDraftReportAttributes.MatterType) + ", ";
            query += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ResponsibleId, true) + " AS " + Column(InvoiceDraftReportAttributes.ERDActorId) + ", ";
            query += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.PricingMode, true) + " AS " + Column(InvoiceDraftReportAttributes.PricingMode) + ", ";
            query += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Description, true) + " AS " + Column(InvoiceDraftReportAttributes.Description) + ", ";
            query += Column(c_ClientActorAlias, IndexedDataEntity.Actor, IndexedActorAttributes.Name) + " AS " + Column(InvoiceDraftReportAttributes.Client) + ", ";
            // The trailing comma is there because the status-name subquery follows as the final
            // selected column.
            query += Column(IndexedDataEntity.Client, IndexedClientAttributes.ResponsibleActorId, true) + " AS " + Column(InvoiceDraftReportAttributes.ERCActorId) + ",";

            // Passing StatusName as the alias lets the subquery result be read under that
            // attribute.
            AppendClassificationValueQuery(query, InvoiceDraftAttributes.StatusId, InvoiceDraftReportAttributes.StatusName);

            query += " FROM ";
            query += BuildVirtualTableQuery();

            // Null or empty criteria leave the query unfiltered. Otherwise the criteria are
            // rendered through this collector, so attribute names resolve to the mapped columns.
            if (criteria != null && !criteria.IsEmpty)
            {
                query.AppendWhereOrAnd();
                query += criteria.ToString(this);
            }

            // Default order used only when the caller gives no sort entries.
            if (sortDescriptor.Count == 0)
            {
                query +=
                    "ORDER BY " +
                    Column(LedgerEntity.InvoiceDraft, InvoiceDraftAttributes.InvoiceDate, true) + " ASC ";
            }
            else
            {
                AppendSortExpression(query, null, sortDescriptor);
            }

            // Paging is appended after the ORDER BY clause.
            AppendOffsetLimit(query, offset, limit);

            return query;
        }

        /// <summary>
        /// Uses the same FROM source and WHERE clause as the load and attribute queries, so the
        /// count matches their unpaged rows. No ORDER BY or paging is added.
        /// </summary>
        public override QueryBuilder BuildCountQuery(ICriteria criteria)
        {
            QueryBuilder query = Storage.CreateQueryBuilder();

            query += "SELECT COUNT(*) ";
            query += " FROM ";
            query += BuildVirtualTableQuery();

            if (criteria != null && !criteria.IsEmpty)
            {
                query.AppendWhereOrAnd();
                query += criteria.ToString(this);
            }

            return query;
        }

        /// <summary>
        /// Emits only the requested attributes, in the order the caller lists them. The first flag
        /// puts a comma before every column except the first.
        /// </summary>
        public override QueryBuilder BuildAttributeQuery(IEnumerable<Enum> attributes, ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            QueryBuilder query = Storage.CreateQueryBuilder();

            query += "SELECT ";

            bool first = true;
            foreach (Enum attribute in attributes)
            {

                if (!first)
                {
                    query += ", ";
                }
                else
                {
                    first = false;
                }

                // Each branch repeats the expression and alias that the load query uses for the
                // same attribute, so rows from either query map the same way.
                if (attribute.Equals(StandardAttributes.Id))
                {
                    query += Column(LedgerEntity.InvoiceDraft, StandardAttributes.Id, true) + " AS " + Column(StandardAttributes.Id);
                }
                else if (attribute.Equals(InvoiceDraftReportAttributes.ModifiedOn))
                {
                    query += Column(LedgerEntity.InvoiceDraft, TrackingAttributes.ModifiedOn, true) + " AS " + Column(InvoiceDraftReportAttributes.ModifiedOn);
                }
                else if (attribute.Equals(InvoiceDraftReportAttributes.InvoiceDate))
                {
                    query += Column(LedgerEntity.InvoiceDraft, InvoiceDraftAttributes.InvoiceDate, true) + " AS " + Column(InvoiceDraftReportAttributes.InvoiceDate);
                }
                else if (attribute.Equals(InvoiceDraftReportAttributes.SubTotal))
                {
                    query += Column(LedgerEntity.InvoiceDraft, InvoiceDraftAttributes.SubTotal, true) + " AS " + Column(InvoiceDraftReportAttributes.SubTotal);
                }
                else if (attribute.Equals(InvoiceDraftReportAttributes.Total))
                {
                    query += Column(LedgerEntity.InvoiceDraft, InvoiceDraftAttributes.Total, true) + " AS " + Column(InvoiceDraftReportAttributes.Total);
                }
                else if (attribute.Equals(InvoiceDraftReportAttributes.MatterId))
                {
                    query += Column(IndexedDataEntity.Matter, StandardAttributes.Id, true) + " AS " + Column(InvoiceDraftReportAttributes.MatterId);
                }
                else if (attribute.Equals(InvoiceDraftReportAttributes.MatterNumber))
                {
                    query += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Number, true) + " AS " + Column(InvoiceDraftReportAttributes.MatterNumber);
                }
                else if (attribute.Equals(InvoiceDraftReportAttributes.MatterType))
                {
                    query += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Type, true) + " AS " + Column(InvoiceDraftReportAttributes.MatterType);
                }
                else if (attribute.Equals(InvoiceDraftReportAttributes.ERDActorId))
                {
                    query += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ResponsibleId, true) + " AS " + Column(InvoiceDraftReportAttributes.ERDActorId);
                }
                else if (attribute.Equals(InvoiceDraftReportAttributes.ERCActorId))
                {
                    query += Column(IndexedDataEntity.Client, IndexedClientAttributes.ResponsibleActorId, true) + " AS " + Column(InvoiceDraftReportAttributes.ERCActorId);
                }
                else if (attribute.Equals(InvoiceDraftReportAttributes.StatusId))
                {
                    query += Column(LedgerEntity.InvoiceDraft, InvoiceDraftAttributes.StatusId, true) + " AS " + Column(InvoiceDraftReportAttributes.StatusId);
                }
                else if (attribute.Equals(InvoiceDraftReportAttributes.PricingMode))
                {
                    query += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.PricingMode, true) + " AS " + Column(InvoiceDraftReportAttributes.PricingMode);
                }
                else if (attribute.Equals(InvoiceDraftReportAttributes.Description))
                {
                    query += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Description, true) + " AS " + Column(InvoiceDraftReportAttributes.Description);
                }
                else if (attribute.Equals(InvoiceDraftReportAttributes.Client))
                {
                    query += Column(c_ClientActorAlias, IndexedDataEntity.Actor, IndexedActorAttributes.Name) + " AS " + Column(InvoiceDraftReportAttributes.Client);
                }
                else if (attribute.Equals(InvoiceDraftReportAttributes.StatusName))
                {
                    // StatusName has no column of its own. It is emitted as the correlated
                    // subquery, keyed on the draft's StatusId.
                    AppendClassificationValueQuery(query, InvoiceDraftAttributes.StatusId, InvoiceDraftReportAttributes.StatusName);
                }
            }

            // From here on the steps are the same as the load query: shared FROM source, optional
            // criteria, default or caller sort, then paging.
            query += " FROM ";
            query += BuildVirtualTableQuery();

            if (criteria != null && !criteria.IsEmpty)
            {
                query.AppendWhereOrAnd();
                query += criteria.ToString(this);
            }

            if (sortDescriptor.Count == 0)
            {
                query +=
                    "ORDER BY " +
                    Column(LedgerEntity.InvoiceDraft, InvoiceDraftAttributes.InvoiceDate, true) + " ASC ";
            }
            else
            {
                AppendSortExpression(query, null, sortDescriptor);
            }

            AppendOffsetLimit(query, offset, limit);

            return query;
        }

        /// <summary>
        /// Starts from the invoice draft table and LEFT JOINs the matter on the draft's MatterId.
        /// The client record and the actor aliased as client_actor are both joined on the matter's
        /// ClientActorId. Because the joins are LEFT, a draft with no matter still appears, with
        /// its matter and client columns NULL.
        /// </summary>
        public override string BuildVirtualTableQuery()
        {
            // TrimEnd removes trailing semicolons from the builder's command text, so the text can
            // be placed after FROM inside another statement.
            var vtq =
                (Storage.CreateQueryBuilder() +
                 TableName(LedgerEntity.InvoiceDraft) +
                 " LEFT JOIN " + TableName(IndexedDataEntity.Matter) + " ON " +
                 Column(IndexedDataEntity.Matter, StandardAttributes.Id, true) + " = " +
                 Column(LedgerEntity.InvoiceDraft, InvoiceDraftAttributes.MatterId, true) +
                 " LEFT JOIN " + TableName(IndexedDataEntity.Client) + " ON " +
                 Column(IndexedDataEntity.Client, IndexedClientAttributes.ActorId, true) + " = " +
                 Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ClientActorId, true) +
                 "LEFT JOIN " + TableName(IndexedDataEntity.Actor) + " AS " + c_ClientActorAlias + " ON " +
                 Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ClientActorId, true) + " = " +
                 Column(c_ClientActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id))
                .CommandText.TrimEnd(';');

            return vtq;
        }

        /// <summary>
        /// Appends a scalar subquery that finds the classification item whose Id equals the given
        /// draft column. When the item's Value is above 0, the subquery yields the user string
        /// whose StringId equals that Value; otherwise it yields the system string. Both string
        /// tables are matched on type and on m_language. Example: an item with Value 7 returns the
        /// user string with StringId 7, while an item with Value 0 returns the system string with
        /// StringId 0.
        /// </summary>
        public void AppendClassificationValueQuery(QueryBuilder query, InvoiceDraftAttributes attribute, Enum asEnum = null)
        {
            query += "(SELECT CASE WHEN " + Column(ListEntity.ClassificationItem, ClassificationItemAttributes.Value, true) +
                " > 0";
            query += "THEN " + Column(ListEntity.UserString, UserStringAttributes.Value, true);
            query += "ELSE " + Column(ListEntity.SystemString, SystemStringAttributes.Value, true) + " END";
            query += "FROM " + TableName(ListEntity.ClassificationItem);
            query += "LEFT JOIN " + TableName(ListEntity.UserString) + " ON " +
                     Column(ListEntity.UserString, UserStringAttributes.Type, true) + " = " +
                     query.FormatParam("classification_item_value") + " AND " + Column(ListEntity.UserString, UserStringAttributes.StringId, true) +
                     " = " + Column(ListEntity.ClassificationItem, ClassificationItemAttributes.Value, true) + " AND " +
                     Column(ListEntity.UserString, UserStringAttributes.Language, true) + " = " + query.FormatParam(m_language);
            query += "LEFT JOIN " + TableName(ListEntity.SystemString) + " ON " +
                     Column(ListEntity.SystemString, SystemStringAttributes.Type, true) + " = " +
                     query.FormatParam("classification_item_value") + " AND " + Column(ListEntity.SystemString, SystemStringAttributes.StringId, true) +
                     " = " + Column(ListEntity.ClassificationItem, ClassificationItemAttributes.Value, true) + " AND " +
                     Column(ListEntity.SystemString, SystemStringAttributes.Language, true) + " = " + query.FormatParam(m_language);
            // This outer reference correlates the subquery to each draft row, so the status name
            // is looked up per row.
            query += "WHERE " + Column(ListEntity.ClassificationItem, StandardAttributes.Id, true) + " = " + Column(LedgerEntity.InvoiceDraft, attribute, true);
            query += ")";

            // With asEnum left null, the subquery is emitted without a column alias.
            if (asEnum != null)
            {
                query += As(asEnum);
            }
        }
    }
}
