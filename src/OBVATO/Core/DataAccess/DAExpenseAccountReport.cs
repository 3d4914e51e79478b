/*
 * Builds SQL for an expense-account transaction listing. Load, count and attribute queries all put
 * the same virtual table after FROM: indexed transactions left-joined to ledger transactions. They
 * all then call AppendWhereCriteria, which always limits rows to the expense-account and draft
 * types before adding caller criteria, so the three queries see the same rows. The load and
 * attribute queries then append an optional sort and then offset and limit. That order of FROM,
 * WHERE, ORDER BY and paging must be kept, because each step adds text to the end of the same
 * builder.
 */
using System;
using System.Collections.Generic;
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Lists expense-account transactions, draft or submitted, from the indexed transaction table
    /// joined to the ledger transaction table.
    /// </summary>
    class DAExpenseAccountReport : DataAccessCollector
    {

        /// <summary>
        /// The same prefix is passed to the base constructor and to ConstructMappings, so both are
        /// keyed to one name.
        /// </summary>
        public const string c_Prefix = "expacc";

        public DAExpenseAccountReport(DbStorage storage) : base(storage, c_Prefix, typeof(ExpenseAccountReportAttributes))
        {
            // Mappings are built from the same attribute enum given to the base, so every
            // ExpenseAccountReportAttributes member used in the queries below is covered.
            ConstructMappings(c_Prefix, typeof(ExpenseAccountReportAttributes));                    
        }


        /// <summary>
        /// sortDescriptor must be non-null because its Count is read without a check; an empty
        /// descriptor leaves rows unordered.
        /// </summary>
        public override QueryBuilder BuildLoadQuery(OBVATO.Core.Filter.ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            QueryBuilder queryBuilder = Storage.CreateQueryBuilder();
            queryBuilder += "SELECT ";
            // Each column is aliased to its report attribute name, so result rows are read by
            // attribute rather than by table column.
            queryBuilder += Column(IndexedDataEntity.SubLedgerTransaction, StandardAttributes.Id, true) + " AS " + Column(ExpenseAccountReportAttributes.TransactionId) + ", ";
            queryBuilder += Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.ActorId, true) + " AS " + Column(ExpenseAccountReportAttributes.TransactionActorId) + ", ";
            // The description comes from the ledger table, not the indexed table, so it depends on
            // the LEFT JOIN in BuildVirtualTableQuery matching a row.
            queryBuilder += Column(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.Description, true) + " AS " + Column(ExpenseAccountReportAttributes.TransactionDescription) + ", ";
            queryBuilder += Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Type, true) + " AS " + Column(ExpenseAccountReportAttributes.Type) + ", ";
            queryBuilder += Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Reference, true) + " AS " + Column(ExpenseAccountReportAttributes.Reference) + ", ";
            // Only the draft type is labelled 'Draft'; any other type becomes 'Submitted', which
            // is correct only because the WHERE clause allows just these two types.
            queryBuilder += "CASE WHEN " + Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Type, true) +
                " = " + (int)SubLedgerTransactionType.ExpenseAccountDraft + " THEN 'Draft' ELSE 'Submitted' END  AS " + Column(ExpenseAccountReportAttributes.TypeText) + ", ";
            queryBuilder += Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Date, true) + " AS " + Column(ExpenseAccountReportAttributes.TransactionDate) + ", ";
            // IsPaid is the last select item and has no trailing comma, because FROM follows
            // directly.
            queryBuilder += Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.IsPaid, true) + " AS " + Column(ExpenseAccountReportAttributes.IsPaid);
            queryBuilder += " FROM ";
            // The virtual table text has its semicolon trimmed, so the WHERE added next continues
            // the same statement.
            queryBuilder += BuildVirtualTableQuery();
            // This always writes a WHERE with the type filter, even when criteria is null, so only
            // the two expense types are listed.
            AppendWhereCriteria(queryBuilder, criteria);
            // A non-empty descriptor is passed to AppendSortExpression; with zero entries no ORDER
            // BY is written and row order is left to the database.
            if (sortDescriptor.Count != 0)
                AppendSortExpression(queryBuilder, null, sortDescriptor);
            // Paging is appended after the sort, so the offset counts rows in sorted order when a
            // sort is given.
            AppendOffsetLimit(queryBuilder, offset, limit);
            return queryBuilder;
        }


        

        /// <summary>
        /// Uses the same virtual table and WHERE as the load query, so the count matches the rows
        /// that paging walks through.
        /// </summary>
        public override QueryBuilder BuildCountQuery(OBVATO.Core.Filter.ICriteria criteria)
        {
            QueryBuilder queryBuilder = Storage.CreateQueryBuilder();
            // No sort or paging is added here, so the count covers every row the filter matches,
            // whatever page the load query asks for.
            queryBuilder += "SELECT COUNT(*) FROM ";
            queryBuilder += BuildVirtualTableQuery();
            AppendWhereCriteria(queryBuilder, criteria);
            return queryBuilder;
        }

        /// <summary>
        /// Columns come out in the order of the attributes given; attributes not handled here are
        /// skipped, but their comma separator is still written.
        /// </summary>
        public override QueryBuilder BuildAttributeQuery(IEnumerable<Enum> attributes, OBVATO.Core.Filter.ICriteria criteria, 
            SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            QueryBuilder queryBuilder = Storage.CreateQueryBuilder();
            queryBuilder += "SELECT ";            
            // The first attribute gets no leading separator; each later one is preceded by ", ",
            // whether or not it produces a column.
            bool first = true;
            foreach (Enum att in attributes)
            {
                if (!first)
                {
                    queryBuilder += ", ";
                }
                else
                {
                    first = false;
                }
                if (att.Equals(ExpenseAccountReportAttributes.TransactionDescription))
                {
                    // Unlike the load query, the description here is read from the indexed
                    // transaction table, so it does not depend on a ledger row being joined.
                    queryBuilder += Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Description, true) + " AS " + Column(ExpenseAccountReportAttributes.TransactionDescription);
                }
                else if (att.Equals(ExpenseAccountReportAttributes.TransactionId))
                {
                    queryBuilder += Column(IndexedDataEntity.SubLedgerTransaction, StandardAttributes.Id, true) + " AS " + Column(ExpenseAccountReportAttributes.TransactionId);
                }
                else if (att.Equals(ExpenseAccountReportAttributes.TransactionActorId))
                {
                    queryBuilder += Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.ActorId, true) + " AS " + Column(ExpenseAccountReportAttributes.TransactionActorId);
                }
                else if (att.Equals(ExpenseAccountReportAttributes.TransactionDate))
                {
                    queryBuilder += Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Date, true) + " AS " + Column(ExpenseAccountReportAttributes.TransactionDate);
                }
                else if (att.Equals(ExpenseAccountReportAttributes.Type))
                {
                    queryBuilder += Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Type, true) + " AS " + Column(ExpenseAccountReportAttributes.Type);
                }
                else if (att.Equals(ExpenseAccountReportAttributes.Reference))
                {
                    queryBuilder += Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Reference, true) + " AS " + Column(ExpenseAccountReportAttributes.Reference);
                }
                else if (att.Equals(ExpenseAccountReportAttributes.TypeText))
                {
                    // The draft check is the same one used in BuildLoadQuery, so TypeText is the
                    // same in both queries.
                    queryBuilder += "CASE WHEN " + Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Type, true) +
                        " = " + (int)SubLedgerTransactionType.ExpenseAccountDraft + " THEN 'Draft' ELSE 'Submitted' END  AS " + Column(ExpenseAccountReportAttributes.TypeText);
                }
                else if (att.Equals(ExpenseAccountReportAttributes.IsPaid))
                {
                    queryBuilder += Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.IsPaid, true) + " AS " + Column(ExpenseAccountReportAttributes.IsPaid);
                }
            }
            queryBuilder += "FROM ";
            queryBuilder += BuildVirtualTableQuery();
            AppendWhereCriteria(queryBuilder, criteria);
            // As in BuildLoadQuery, sortDescriptor must not be null, and an empty one leaves the
            // rows unordered.
            if (sortDescriptor.Count != 0)
                AppendSortExpression(queryBuilder, null, sortDescriptor);
            // Offset and limit apply to the filtered transaction rows, so each page holds at most
            // limit transactions.
            AppendOffsetLimit(queryBuilder, offset, limit);
            return queryBuilder;
        }

        /// <summary>
        /// The type restriction is always applied, so even with null or empty criteria only
        /// expense-account transactions are returned.
        /// </summary>
        protected override void AppendWhereCriteria(QueryBuilder queryBuilder, OBVATO.Core.Filter.ICriteria criteria)
        {
            queryBuilder += " WHERE ";
            // The two type values are written as integer literals cast from the enum, not as
            // parameters, so the SQL text changes if those enum values are renumbered.
            queryBuilder += Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Type, true) +
                " IN (" + (int)SubLedgerTransactionType.ExpenseAccount + "," + (int)SubLedgerTransactionType.ExpenseAccountDraft + ") ";
            // With null or empty criteria, only the type filter remains in the WHERE clause.
            if (criteria != null && !criteria.IsEmpty)
            {
                // The separator is left to the builder's AppendWhereOrAnd because the WHERE is
                // already open.
                queryBuilder.AppendWhereOrAnd();
                // Criteria render themselves with this collector as context, after the separator
                // that AppendWhereOrAnd has placed.
                queryBuilder += criteria.ToString(this);
            }            
        }


        /// <summary>
        /// A LEFT JOIN keeps indexed transactions that have no ledger row; their description then
        /// comes back as NULL.
        /// </summary>
        public override string BuildVirtualTableQuery()
        {            
            QueryBuilder qb = Storage.CreateQueryBuilder();
            // The indexed transaction table is the base of the join, so it supplies the id, type,
            // date, reference, actor and paid flag for every query here.
            qb += TableName(IndexedDataEntity.SubLedgerTransaction);
            qb += "LEFT JOIN " + TableName(LedgerEntity.SubLedgerTransaction) + " ON " +
                Column(LedgerEntity.SubLedgerTransaction, StandardAttributes.Id, true) + " = " +
                Column(IndexedDataEntity.SubLedgerTransaction, StandardAttributes.Id, true);
            // The trailing semicolon is removed because the returned text is placed in the middle
            // of the load, count and attribute queries.
            return qb.CommandText.TrimEnd(';');            
        }
    }
}
