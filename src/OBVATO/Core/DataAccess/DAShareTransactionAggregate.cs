/*
 * Builds a single-row query over share transactions joined to the accounts they debit or credit.
 * It returns the net per-share consideration, credits minus debits, and the sum of
 * TotalConsideration. Only transactions that are not deleted count, and only when the account has
 * a CorpoActorId or the operation is Cancellation or CompanyRedemption. The caller's criteria
 * narrow the rows further.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataTransfer;
using OBVATO.Core.Filter;
using OBVATO.Core.Models;
using OBVATO.Core.Storage;
using OBVATO.Core.SQL;

namespace OBVATO.Core.DataAccess
{
    internal class DAShareTransactionAggregate : DataAccessAggregation
    {
        public DAShareTransactionAggregate(DbStorage storage)
            : base(storage, "stag", typeof(ShareTransactionAggregateAttributes))
        {

        }

        protected override QueryBuilder BuildLoadQuery(ICriteria criteria)
        {
            QueryBuilder query = Storage.CreateQueryBuilder();

            query += "SELECT ";
            // Same per-row rule as the share category aggregate, totalled over every joined row.
            // The credit side adds ConsiderationPerShare unless the operation is
            // CompanyRedemption. The debit side subtracts it unless the operation is Cancellation.
            query += query.AggregateFunction(AggregateFunctions.Sum, "(CASE WHEN " + Column(CorporateEntities.ShareAccount, StandardAttributes.Id) + " = " + Column(CorporateEntities.ShareTransaction, ShareTransactionAttributes.CreditAccountId) + " AND " + Column(CorporateEntities.ShareTransaction, ShareTransactionAttributes.Operation) + " != " + query.FormatParam((int)Corporate.DataObjects.ShareOperations.CompanyRedemption) + " THEN " + Column(CorporateEntities.ShareTransaction, ShareTransactionAttributes.ConsiderationPerShare) + " ELSE 0 END) - (CASE WHEN " + Column(CorporateEntities.ShareAccount, StandardAttributes.Id) + " = " + Column(CorporateEntities.ShareTransaction, ShareTransactionAttributes.DebitAccountId) + " AND " + Column(CorporateEntities.ShareTransaction, ShareTransactionAttributes.Operation) + " != " + query.FormatParam((int)Corporate.DataObjects.ShareOperations.Cancellation) + " THEN " + Column(CorporateEntities.ShareTransaction, ShareTransactionAttributes.ConsiderationPerShare) + " ELSE 0 END)", Column(ShareTransactionAggregateAttributes.SumAmountPerAction));
            // The JOIN can match a transaction to both its debit and credit account, and
            // TotalConsideration is then added once for each joined account row.
            query += ", SUM(" + Column(CorporateEntities.ShareTransaction, ShareTransactionAttributes.TotalConsideration) + ") AS " + Column(ShareTransactionAggregateAttributes.SumAction);
            query += " FROM " + TableName(CorporateEntities.ShareTransaction);
            // An inner JOIN, so a transaction whose debit and credit accounts both fail to match
            // is left out of both sums.
            query += " JOIN   " + TableName(CorporateEntities.ShareAccount) + " ON (" + Column(CorporateEntities.ShareAccount, StandardAttributes.Id) + " = " + Column(CorporateEntities.ShareTransaction, ShareTransactionAttributes.DebitAccountId) + " OR " + Column(CorporateEntities.ShareAccount, StandardAttributes.Id) + " = " + Column(CorporateEntities.ShareTransaction, ShareTransactionAttributes.CreditAccountId) + ")";
            // The deleted and account or operation conditions are always part of the WHERE clause,
            // even with no criteria.
            query += " WHERE " + Column(CorporateEntities.ShareTransaction, TrackingAttributes.Deleted) + " = " + query.FormatParam(false) + " AND (" + query.Operator(Criterion.Operators.IsNotNull, Column(CorporateEntities.ShareAccount, ShareAccountAttributes.CorpoActorId)) + " OR " + Column(CorporateEntities.ShareTransaction, ShareTransactionAttributes.Operation) + " = " + query.FormatParam((int)Corporate.DataObjects.ShareOperations.Cancellation) + " OR " + Column(CorporateEntities.ShareTransaction, ShareTransactionAttributes.Operation) + " = " + query.FormatParam((int)Corporate.DataObjects.ShareOperations.CompanyRedemption) + ")";

            // The criteria are added with AND inside parentheses, so an OR in them cannot bypass
            // the fixed conditions.
            if (criteria != null && !criteria.IsEmpty)
            {
                query += " AND ";
                query += "(" + criteria.ToString(this) + ")";
            }

            return query;
        }
    }
}
