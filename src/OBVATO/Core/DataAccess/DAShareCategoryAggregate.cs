/*
 * Builds a query that returns one row per share category: its id and a per-share amount. Each
 * category is left-joined to its share accounts, and each account to the live transactions that
 * debit or credit it. When a category has joined transactions, the amount is credits minus debits
 * of ConsiderationPerShare. Otherwise it falls back to the category's ValuePerShare.
 */
using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataTransfer;
using OBVATO.Core.Filter;
using OBVATO.Core.Models;
using OBVATO.Core.Storage;
using OBVATO.Core.SQL;

namespace OBVATO.Core.DataAccess
{
    internal class DAShareCategoryAggregate : DataAccessAggregation
    {
        public DAShareCategoryAggregate(DbStorage storage)
            : base(storage, "scag", typeof(ShareCategoryAggregateAttributes))
        {

        }

        protected override QueryBuilder BuildLoadQuery(ICriteria criteria)
        {
            QueryBuilder query = Storage.CreateQueryBuilder();

            query += "SELECT ";
            query += Column(CorporateEntities.ShareCategory, StandardAttributes.Id) + As(ShareCategoryAggregateAttributes.ShareCategoryId) + ", ";
            // COUNT of the transaction id skips the NULLs that the LEFT JOIN produces, so a
            // category without qualifying transactions counts 0 and takes the ELSE branch.
            query += "CASE WHEN " + query.AggregateFunction(AggregateFunctions.Count, Column(CorporateEntities.ShareTransaction, StandardAttributes.Id)) + " != 0 THEN ";
            // Each joined row pairs an account with a transaction. It adds ConsiderationPerShare
            // when the account is the credit side and the operation is not CompanyRedemption. It
            // subtracts that value when the account is the debit side and the operation is not
            // Cancellation. For example, a credit row at 10 and a debit row at 4 give 10 − 4 = 6.
            query += query.AggregateFunction(AggregateFunctions.Sum, "(CASE WHEN " + Column(CorporateEntities.ShareAccount, StandardAttributes.Id) + " = " + Column(CorporateEntities.ShareTransaction, ShareTransactionAttributes.CreditAccountId) + " AND " + Column(CorporateEntities.ShareTransaction, ShareTransactionAttributes.Operation) + " != " + query.FormatParam((int)Corporate.DataObjects.ShareOperations.CompanyRedemption) + " THEN " + Column(CorporateEntities.ShareTransaction, ShareTransactionAttributes.ConsiderationPerShare) + " ELSE 0 END) - (CASE WHEN " + Column(CorporateEntities.ShareAccount, StandardAttributes.Id) + " = " + Column(CorporateEntities.ShareTransaction, ShareTransactionAttributes.DebitAccountId) + " AND " + Column(CorporateEntities.ShareTransaction, ShareTransactionAttributes.Operation) + " != " + query.FormatParam((int)Corporate.DataObjects.ShareOperations.Cancellation) + " THEN " + Column(CorporateEntities.ShareTransaction, ShareTransactionAttributes.ConsiderationPerShare) + " ELSE 0 END)");
            // A category with no counted transactions reports its ValuePerShare instead of a sum.
            query += " ELSE " + Column(CorporateEntities.ShareCategory, ShareCategoryAttributes.ValuePerShare) + " END " + As(ShareCategoryAggregateAttributes.SumAmountPerAction);

            query += " FROM " + TableName(CorporateEntities.ShareCategory);
            query += "LEFT JOIN   " + TableName(CorporateEntities.ShareAccount);
            query += " ON " + Column(CorporateEntities.ShareAccount, ShareAccountAttributes.ShareCategoryId) + " = " + Column(CorporateEntities.ShareCategory, StandardAttributes.Id);
            query += "LEFT JOIN   " + TableName(CorporateEntities.ShareTransaction);
            // The transaction filter sits in the ON clause, so a category whose transactions are
            // all deleted or filtered out still appears with its ValuePerShare. A transaction
            // qualifies only when it is not deleted and either the account has a CorpoActorId or
            // the operation is Cancellation or CompanyRedemption.
            query += " ON (" + Column(CorporateEntities.ShareAccount, StandardAttributes.Id) + " = " + Column(CorporateEntities.ShareTransaction, ShareTransactionAttributes.DebitAccountId) + " OR " + Column(CorporateEntities.ShareAccount, StandardAttributes.Id) + " = " + Column(CorporateEntities.ShareTransaction, ShareTransactionAttributes.CreditAccountId) + ") AND " + Column(CorporateEntities.ShareTransaction, TrackingAttributes.Deleted) + " = " + query.FormatParam(false) + " AND (" + query.Operator(Criterion.Operators.IsNotNull, Column(CorporateEntities.ShareAccount, ShareAccountAttributes.CorpoActorId)) + " OR " + Column(CorporateEntities.ShareTransaction, ShareTransactionAttributes.Operation) + " = " + query.FormatParam((int)Corporate.DataObjects.ShareOperations.Cancellation) + " OR " + Column(CorporateEntities.ShareTransaction, ShareTransactionAttributes.Operation) + " = " + query.FormatParam((int)Corporate.DataObjects.ShareOperations.CompanyRedemption) + ") ";

            // The criteria become the WHERE clause and apply to the joined rows before grouping.
            if (criteria != null && !criteria.IsEmpty)
            {
                query += " WHERE ";
                query += criteria.ToString(this);
            }

            // Grouping by category id gives one result row per category.
            query += " GROUP BY " + Column(CorporateEntities.ShareCategory, StandardAttributes.Id);

            return query;
        }
    }
}
