/*
 * Builds the SQL used to list, count and project fee report rows. Every query reads from one
 * derived table, aliased fees, built by BuildVirtualTableQuery. That table flattens each
 * non-deleted fee with its level text, owner name, info bureau and classification ids. Load, count
 * and attribute queries add the caller's criteria to it, and load and attribute queries also add a
 * sort and paging. BuildFeeLevelQuery reads Language while the text is built, so set it beforehand
 * to choose the language of the level text.
 */
using OBVATO.Classes;
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using System;
using System.Collections.Generic;
using System.Collections;

namespace OBVATO.Core.DataAccess
{
    class DAFeeReport : DataAccessCollector
    {
        /// <summary>
        /// The same key and attribute enum go to both the base constructor and ConstructMappings,
        /// so keep the two calls in step if either changes.
        /// </summary>
        public DAFeeReport(DbStorage storage) : base(storage, "fr", typeof(FeeReportAttributes))
        {
            ConstructMappings("fr", typeof(FeeReportAttributes));
        }

        /// <summary>
        /// Read by BuildFeeLevelQuery at build time, compared against the language column of both
        /// string tables to pick which translation of a fee's level name the report returns.
        /// </summary>
        public string Language { get; set; }

        /// <summary>
        /// Full rows: SELECT * over the fees derived table, then filter, sort and paging, appended
        /// in the clause order SQL requires.
        /// </summary>
        public override QueryBuilder BuildLoadQuery(ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            QueryBuilder qb = Storage.CreateQueryBuilder();

            qb += "SELECT * ";
            qb += " FROM ";
            qb += BuildVirtualTableQuery();
            AppendWhereCriteria(qb, criteria);

            // With no sort requested, rows fall back to ascending fee code, so paged results still
            // come in a defined order.
            if (sortDescriptor.Count == 0)
            {
                qb += "ORDER BY " + Column(FeeReportAttributes.Code) + " ASC ";
            }
            else
            {
                AppendSortExpression(qb, null, sortDescriptor);
            }

            // Paging goes last because it must follow ORDER BY.
            AppendOffsetLimit(qb, offset, limit);

            return qb;
        }

        /// <summary>
        /// Counts the same filtered rows as BuildLoadQuery but without sort or paging, so totals
        /// line up with loaded pages for the same criteria.
        /// </summary>
        public override QueryBuilder BuildCountQuery(ICriteria criteria)
        {
            QueryBuilder qb = Storage.CreateQueryBuilder();
            qb += "SELECT COUNT(*) FROM ";
            qb += BuildVirtualTableQuery();
            AppendWhereCriteria(qb, criteria);
            return qb;
        }

        /// <summary>
        /// Same as BuildLoadQuery, but selects only the given attributes, each resolved through
        /// Column; the default sort and paging are identical.
        /// </summary>
        public override QueryBuilder BuildAttributeQuery(IEnumerable<Enum> attributes, ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            QueryBuilder qb = Storage.CreateQueryBuilder();
            qb += "SELECT ";
            bool first = true;
            foreach (Enum attribute in attributes)
            {
                // The first flag puts a comma before every attribute except the first, e.g. Code,
                // Amount gives "code, amount".
                if (first == false) qb += ", "; else first = false;
                qb += Column(attribute);
            }
            qb += "FROM ";
            qb += BuildVirtualTableQuery();
            AppendWhereCriteria(qb, criteria);

            if (sortDescriptor.Count == 0)
            {
                qb += "ORDER BY " + Column(FeeReportAttributes.Code) + " ASC ";
            }
            else
            {
                AppendSortExpression(qb, null, sortDescriptor);
            }

            AppendOffsetLimit(qb, offset, limit);

            return qb;
        }

        protected override void AppendWhereCriteria(QueryBuilder queryBuilder, ICriteria criteria)
        {
            // Null or empty criteria add no WHERE clause, so every row of the derived table is
            // returned.
            if (criteria != null && !criteria.IsEmpty)
            {
                queryBuilder += " WHERE ";
                // Criteria are rendered with this data access, so their attribute references use
                // this class's column mappings over the fees table.
                queryBuilder += criteria.ToString(this as IDataAccess);
            }
        }

        /// <summary>
        /// Returns a parenthesised SELECT aliased fees that callers place directly after FROM;
        /// trailing semicolons are trimmed from the command text so it can be embedded.
        /// </summary>
        public override string BuildVirtualTableQuery()
        {
            QueryBuilder fq = Storage.CreateQueryBuilder();

            fq += "(SELECT ";
            // Fee columns are renamed to report attribute names, so outer queries and criteria
            // address them through FeeReportAttributes.
            fq += Column(BusinessEntity.Fee, StandardAttributes.Id, true) + As(StandardAttributes.Id) + ", ";
            fq += Column(BusinessEntity.Fee, FeeAttributes.Amount, true) + As(FeeReportAttributes.Amount) + ", ";
            fq += Column(BusinessEntity.Fee, FeeAttributes.Code, true) + As(FeeReportAttributes.Code) + ", ";
            fq += Column(BusinessEntity.Fee, FeeAttributes.Description, true) + As(FeeReportAttributes.Description) + ", ";
            fq += Column(BusinessEntity.Fee, LifetimeAttributes.End, true) + As(FeeReportAttributes.End) + ", ";
            fq += Column(BusinessEntity.InfoBureau, StandardAttributes.Id, true) + As(FeeReportAttributes.InfoBureauId) + ", ";
            fq += Column(BusinessEntity.InfoBureau, InfoBureauAttributes.Identifiant, true) + As(FeeReportAttributes.InfoBureauName) + ", ";
            fq += Column(BusinessEntity.Fee, FeeAttributes.LevelId, true) + As(FeeReportAttributes.LevelId) + ", ";
            // Level text comes from a subquery over the classification item joined below as f; the
            // select list and that join must keep the same alias.
            BuildFeeLevelQuery(fq); fq += ", ";
            fq += Column(BusinessEntity.Fee, RankAttributes.Rank, true) + As(FeeReportAttributes.Rank) + ", ";
            fq += Column(BusinessEntity.Fee, FeeAttributes.ObjectClassId, true) + As(FeeReportAttributes.ObjectClassId) + ", ";
            // The object class name is derived from the fee's object class id by
            // BuildSourceNameQuery.
            BuildSourceNameQuery(fq, Column(BusinessEntity.Fee, FeeAttributes.ObjectClassId, true), FeeReportAttributes.ObjectClassName); fq += ", ";
            fq += Column(BusinessEntity.Fee, FeeAttributes.ObjectId, true) + As(FeeReportAttributes.ObjectId) + ", ";
            // Display name of the fee's owner, chosen by its class in BuildObjectSelectQuery.
            BuildObjectSelectQuery(fq); fq += ", ";
            fq += Column(BusinessEntity.Fee, LifetimeAttributes.Start, true) + As(FeeReportAttributes.Start) + ", ";
            fq += Column(BusinessEntity.Fee, FeeAttributes.Operation, true) + As(FeeReportAttributes.Operation) + ", ";
            fq += Column(BusinessEntity.Fee, FeeAttributes.EmployeeIds, true) + As(FeeReportAttributes.EmployeeIds) + ", ";
            fq += Column(BusinessEntity.Fee, FeeAttributes.MatterTypeIds, true) + As(FeeReportAttributes.MatterTypeIds) + ", ";
            // The last select item has no trailing comma, so a new column must go before it or add
            // one.
            fq += BuildClassificationsQuery() + " ";

            fq += " FROM ";
            fq += TableName(BusinessEntity.Fee);
            fq += " LEFT JOIN ";
            fq += TableName(IndexedDataEntity.Client);
            // A fee names its owner by object class id plus object id; each owner table joins only
            // when the class id matches, so a client and an employee sharing an id number are not
            // confused.
            fq += " ON " + Column(BusinessEntity.Fee, FeeAttributes.ObjectClassId, true) + " = " + ClassIds.Get(typeof(ClientBO)) + " AND " + Column(BusinessEntity.Fee, FeeAttributes.ObjectId, true) + " = " + Column(IndexedDataEntity.Client, StandardAttributes.Id, true);
            fq += " LEFT JOIN ";
            fq += TableName(BusinessEntity.Employee);
            fq += " ON " + Column(BusinessEntity.Fee, FeeAttributes.ObjectClassId, true) + " = " + ClassIds.Get(typeof(Employee)) + " AND " + Column(BusinessEntity.Fee, FeeAttributes.ObjectId, true) + " = " + Column(BusinessEntity.Employee, StandardAttributes.Id, true);
            fq += " LEFT JOIN ";
            fq += TableName(IndexedDataEntity.Actor);
            // Actor joins to either the client's actor or the employee's actor, giving one name
            // column for both kinds of owner.
            fq += " ON " + Column(IndexedDataEntity.Actor, StandardAttributes.Id, true) + " = " + Column(IndexedDataEntity.Client, IndexedClientAttributes.ActorId, true) + " OR " + Column(IndexedDataEntity.Actor, StandardAttributes.Id, true) + " = " + Column(BusinessEntity.Employee, EmployeeAttributes.ActorId, true);
            fq += " LEFT JOIN ";
            fq += TableName(IndexedDataEntity.Matter);
            // Matter joins in two ways. One is a fee on Matter or a class derived from it, with a
            // matching id. The other is a fee whose object id equals the matter's client actor id,
            // where the matter's type system id is 23.
            fq += " ON (" + Column(BusinessEntity.Fee, FeeAttributes.ObjectClassId, true) + " IN " + fq.FormatParam(ClassIds.GetDerivedClassIds(typeof(Matter), true), true);
            fq += " AND " + Column(BusinessEntity.Fee, FeeAttributes.ObjectId, true) + " = " + Column(IndexedDataEntity.Matter, StandardAttributes.Id, true) + ")";
            fq += " OR (" + Column(BusinessEntity.Fee, FeeAttributes.ObjectId, true) + " = " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ClientActorId, true);
            fq += " AND " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.TypeSystemId, true) + " = " + 23 + ")";
            fq += " LEFT JOIN ";
            fq += TableName(BusinessEntity.InfoBureau);
            fq += " ON (" + Column(BusinessEntity.Fee, FeeAttributes.ObjectClassId, true) + " = " + ClassIds.Get(typeof(InfoBureau)) + " AND " + Column(BusinessEntity.Fee, FeeAttributes.ObjectId, true) + " = " + Column(BusinessEntity.InfoBureau, StandardAttributes.Id, true) + ")";
            // The info bureau joins directly for bureau fees, or through the joined employee or
            // matter, so its id and name are filled for those owners too.
            fq += " OR " + Column(BusinessEntity.Employee, EmployeeAttributes.InfoBureauId, true) + " = " + Column(BusinessEntity.InfoBureau, StandardAttributes.Id, true);
            fq += " OR " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.InfoBureauId, true) + " = " + Column(BusinessEntity.InfoBureau, StandardAttributes.Id, true);
            // Alias f is the fee's level item, read by the level subquery in the select list.
            fq += " LEFT JOIN " + TableName(ListEntity.ClassificationItem) + " f";
            fq += "   ON " + Column("f", ListEntity.ClassificationItem, StandardAttributes.Id);
            fq += "       = " + Column(BusinessEntity.Fee, FeeAttributes.LevelId, true);
            fq += " WHERE ";
            // Deleted fees are removed inside the derived table, so no outer criteria can bring
            // them back.
            fq += Column(BusinessEntity.Fee, TrackingAttributes.Deleted, true) + " = FALSE ) fees";

            return fq.CommandText.TrimEnd(';');
        }

        /// <summary>
        /// This will be a sub-query to select the LevelId's value depends on the Language.
        /// </summary>
        private void BuildFeeLevelQuery(QueryBuilder queryBuilder)
        {
            // Negative item values are looked up in the system strings and all others in the user
            // strings. Each lookup matches type, a string id equal to the value, Language, and not
            // deleted. For example, value -3 reads system string -3 and value 12 reads user string
            // 12. With no matching level item, the value is NULL and the comparison is unknown.
            // The ELSE lookup then matches nothing, so the column is NULL.
            queryBuilder += "(SELECT CASE WHEN " + Column("f", ListEntity.ClassificationItem, ClassificationItemAttributes.Value) + " < 0";
            queryBuilder += "THEN (SELECT ";
            queryBuilder += "      " + Column("sst", ListEntity.SystemString, SystemStringAttributes.Value);
            queryBuilder += "        FROM " + TableName(ListEntity.SystemString) + " sst";
            queryBuilder += "       WHERE " + Column("sst", ListEntity.SystemString, SystemStringAttributes.Type) + " = " + queryBuilder.FormatParam("classification_item_value", false);
            queryBuilder += "         AND " + Column("sst", ListEntity.SystemString, SystemStringAttributes.StringId) + " = " + Column("f", ListEntity.ClassificationItem, ClassificationItemAttributes.Value);
            queryBuilder += "         AND " + Column("sst", ListEntity.SystemString, SystemStringAttributes.Language) + " = " + queryBuilder.FormatParam(Language, false);
            queryBuilder += "         AND " + Column("sst", ListEntity.SystemString, TrackingAttributes.Deleted) + " = " + queryBuilder.FormatParam(false, false) + " )";
            queryBuilder += "ELSE (SELECT ";
            queryBuilder += "      " + Column("ust", ListEntity.UserString, UserStringAttributes.Value);
            queryBuilder += "        FROM " + TableName(ListEntity.UserString) + " ust";
            queryBuilder += "       WHERE " + Column("ust", ListEntity.UserString, UserStringAttributes.Type) + " = " + queryBuilder.FormatParam("classification_item_value", false);
            queryBuilder += "         AND " + Column("ust", ListEntity.UserString, UserStringAttributes.StringId) + " = " + Column("f", ListEntity.ClassificationItem, ClassificationItemAttributes.Value);
            queryBuilder += "         AND " + Column("ust", ListEntity.UserString, UserStringAttributes.Language) + " = " + queryBuilder.FormatParam(Language, false);
            queryBuilder += "         AND " + Column("ust", ListEntity.UserString, TrackingAttributes.Deleted) + " = " + queryBuilder.FormatParam(false, false) + " )";
            // The whole CASE is wrapped in parentheses and aliased as the level value column.
            queryBuilder += "END)" + As(FeeReportAttributes.LevelValue);
        }

        private void BuildObjectSelectQuery(QueryBuilder queryBuilder)
        {
            // Chooses the owner name by class: the matter number for Matter or derived classes,
            // and the actor's name for clients and employees, since both reach Actor. Bureaus get
            // the bureau identifier; any other class gets an empty string.
            queryBuilder += "CASE";
            queryBuilder += "   WHEN " + Column(BusinessEntity.Fee, FeeAttributes.ObjectClassId, true) + " IN " + queryBuilder.FormatParam(ClassIds.GetDerivedClassIds(typeof(Matter), true), true) + " THEN " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Number, true);
            queryBuilder += "   WHEN " + Column(BusinessEntity.Fee, FeeAttributes.ObjectClassId, true) + " = " + ClassIds.Get(typeof(ClientBO)) + " THEN " + Column(IndexedDataEntity.Actor, IndexedActorAttributes.Name, true);
            queryBuilder += "   WHEN " + Column(BusinessEntity.Fee, FeeAttributes.ObjectClassId, true) + " = " + ClassIds.Get(typeof(InfoBureau)) + " THEN " + Column(BusinessEntity.InfoBureau, InfoBureauAttributes.Identifiant, true);
            queryBuilder += "   WHEN " + Column(BusinessEntity.Fee, FeeAttributes.ObjectClassId, true) + " = " + ClassIds.Get(typeof(Employee)) + " THEN " + Column(IndexedDataEntity.Actor, IndexedActorAttributes.Name, true);
            queryBuilder += " ELSE ''";
            queryBuilder += " END " + As(FeeReportAttributes.ObjectName);
        }

        private string BuildClassificationsQuery()
        {
            // Two correlated ARRAY subqueries keyed on the current fee's id and Fee's class id.
            // The first gathers the ids of classification items linked to the fee. The second
            // joins those links to their items and gathers each item's definition id.
            string query = (Storage.CreateQueryBuilder()

            // build item ids subquery
                  + $"ARRAY(SELECT {Column("item_link", ListEntity.ClassificationItemLink, ClassificationItemLinkAttributes.ClassificationItemId)}"
                  + $"      FROM {TableName(ListEntity.ClassificationItemLink)} item_link"
                  + $"      WHERE {Column("item_link", ListEntity.ClassificationItemLink, ClassificationItemLinkAttributes.ObjectClassId)} = {ClassIds.Get(typeof(Fee))}"
                  + $"      AND {Column("item_link", ListEntity.ClassificationItemLink, ClassificationItemLinkAttributes.ObjectId)} = {Column(BusinessEntity.Fee, StandardAttributes.Id, true)}"
                  + $"){As(FeeReportAttributes.ClassificationItemIds)}, "
              // build def ids subquery
                  + $"ARRAY(SELECT {Column("classif", ListEntity.ClassificationItem, ClassificationItemAttributes.ClassificationDefId)}"
                  + $"      FROM {TableName(ListEntity.ClassificationItemLink)} item_link"
                  + $"LEFT JOIN {TableName(ListEntity.ClassificationItem)} classif ON {Column("classif", ListEntity.ClassificationItem, StandardAttributes.Id)} = {Column("item_link", ListEntity.ClassificationItemLink, ClassificationItemLinkAttributes.ClassificationItemId)}"
                  + $"      WHERE {Column("item_link", ListEntity.ClassificationItemLink, ClassificationItemLinkAttributes.ObjectClassId)} = {ClassIds.Get(typeof(Fee))}"
                  + $"      AND {Column("item_link", ListEntity.ClassificationItemLink, ClassificationItemLinkAttributes.ObjectId)} = {Column(BusinessEntity.Fee, StandardAttributes.Id, true)}"
                  + $"){As(FeeReportAttributes.ClassificationDefIds)}"
            ).CommandText.TrimEnd(';');

            // A fee with no classification links gets empty arrays here rather than NULL, since an
            // ARRAY subquery over no rows yields an empty array.
            return query;
        }
    }
}
