/*
 * Builds a single-row query that totals indexed sub-ledger transactions: billing, cashing and
 * provision sums, their balance, and trust deposit, withdrawal and balance sums. The constructor
 * groups every SubLedgerTransactionType value into three lists. BuildLoadQuery uses each list as
 * an IN test inside a SUM(CASE …) column, and each kind reads its own amount column. The query
 * joins the matter and actor tables, and the caller's criteria form the whole WHERE clause.
 */
using System;
using System.Linq;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataTransfer;
using OBVATO.Core.Filter;
using OBVATO.Core.Models;
using OBVATO.Core.Storage;
using OBVATO.Core.SQL;

namespace OBVATO.Core.DataAccess
{
    internal class DAIndexedSubLedgerTransactionAggregate : DataAccessAggregation
    {
        /// <summary>
        /// Integer type values for the billing, payment and provision lists, filled once in the
        /// constructor and reused by every query.
        /// </summary>
        int[] m_TransationTypes;
        int[] m_EncaissementTypes;
        int[] m_ProvisionTypes;

        public DAIndexedSubLedgerTransactionAggregate(DbStorage storage)
            : base(storage, "islt", typeof(IndexedSubLedgerTransactionAggregateAttributes))
        {
            // The types of each column, as IndexedSubLedgerTransaction.SetAmounts fills the columns:
            // billing kinds (neither trust, provision nor payment), payment kinds, and provisions.
            m_TransationTypes = Enum.GetValues(typeof(SubLedgerTransactionType)).Cast<SubLedgerTransactionType>().Where(t => t != SubLedgerTransactionType.Provision && !BTSubLedgerTransaction.IsTrustTransaction(t) && !BTSubLedgerTransaction.TransactionTypeIsPayment(t)).Select(t => (int)t).ToArray();
            // There is no Distinct here. A repeated value in an IN list matches the same rows, so
            // the sums do not change.
            m_EncaissementTypes = Enum.GetValues(typeof(SubLedgerTransactionType)).Cast<SubLedgerTransactionType>().Where(t => !BTSubLedgerTransaction.IsTrustTransaction(t) && BTSubLedgerTransaction.TransactionTypeIsPayment(t)).Select(t => (int)t).ToArray();
            m_ProvisionTypes = new int[] { (int)SubLedgerTransactionType.Provision };
        }

        protected override QueryBuilder BuildLoadQuery(ICriteria criteria)
        {
            QueryBuilder query = Storage.CreateQueryBuilder();

            query += "SELECT ";
            // Each kind reads its own column: billing rows sum Billing, payment rows sum Cashing,
            // and provision rows sum Provision. Rows of other types give NULL, which SUM ignores.
            query += query.AggregateFunction(AggregateFunctions.Sum, " CASE WHEN " + new Criterion(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Type, m_TransationTypes, Criterion.Operators.In).ToString(this) + " THEN " + Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Billing) + " END ", Column(IndexedSubLedgerTransactionAggregateAttributes.SumBillable));
            query += ",";
            query += query.AggregateFunction(AggregateFunctions.Sum, " CASE WHEN " + new Criterion(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Type, m_EncaissementTypes, Criterion.Operators.In).ToString(this) + " THEN " + Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Cashing) + " END ", Column(IndexedSubLedgerTransactionAggregateAttributes.SumCashing));
            query += ",";
            query += query.AggregateFunction(AggregateFunctions.Sum, " CASE WHEN " + new Criterion(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Type, m_ProvisionTypes, Criterion.Operators.In).ToString(this) + " THEN " + Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Provision) + " END ", Column(IndexedSubLedgerTransactionAggregateAttributes.SumProvision));
            query += ",";
            // The balance adds Balance for billing and payment rows only. For example, billing
            // Balance 80 plus payment Balance 20 gives 100, and a provision row adds nothing.
            query += query.AggregateFunction(AggregateFunctions.Sum, " CASE WHEN " + new Criterion(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Type, m_TransationTypes, Criterion.Operators.In).ToString(this) + " OR " + new Criterion(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Type, m_EncaissementTypes, Criterion.Operators.In).ToString(this) + " THEN " + Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Balance) + " END ", Column(IndexedSubLedgerTransactionAggregateAttributes.SumBalance));
            query += ",";
            // The trust columns compare Type for equality with one integer value each, rather than
            // using an IN list. Each then sums the matching trust column.
            query += query.AggregateFunction(AggregateFunctions.Sum, " CASE WHEN " + new Criterion(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Type, (int)IndexedSubLedgerTransactionAttributes.ThrustDeposit, Criterion.Operators.Equal).ToString(this) + " THEN " + Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.ThrustDeposit) + " END ", Column(IndexedSubLedgerTransactionAggregateAttributes.SumThrustDeposit));
            query += ",";
            query += query.AggregateFunction(AggregateFunctions.Sum, " CASE WHEN " + new Criterion(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Type, (int)IndexedSubLedgerTransactionAttributes.ThrustWithdrawal, Criterion.Operators.Equal).ToString(this) + " THEN " + Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.ThrustWithdrawal) + " END ", Column(IndexedSubLedgerTransactionAggregateAttributes.SumThrustWithdrawal));
            query += ",";
            // The trust balance sums ThrustBalance over rows that match either trust value.
            query += query.AggregateFunction(AggregateFunctions.Sum, " CASE WHEN " + new Criterion(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Type, (int)IndexedSubLedgerTransactionAttributes.ThrustDeposit, Criterion.Operators.Equal).ToString(this) + " OR " + new Criterion(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Type, (int)IndexedSubLedgerTransactionAttributes.ThrustWithdrawal, Criterion.Operators.Equal).ToString(this) + " THEN " + Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.ThrustBalance) + " END ", Column(IndexedSubLedgerTransactionAggregateAttributes.SumThrustBalance));
            query += " FROM " + TableName(IndexedDataEntity.SubLedgerTransaction);
            // These LEFT JOINs let the criteria refer to Matter and Actor columns. A transaction
            // whose matter or actor id has no match is still counted, with NULLs for those
            // columns.
            query += " LEFT JOIN " + TableName(IndexedDataEntity.Matter) + " ON " + Column(IndexedDataEntity.Matter, StandardAttributes.Id) + " = " + Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.MatterId);
            query += " LEFT JOIN   " + TableName(IndexedDataEntity.Actor) + " ON " + Column(IndexedDataEntity.Actor, StandardAttributes.Id) + " = " + Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.ActorId);

            // Without criteria there is no WHERE clause, and unlike the client aggregate there is
            // no deleted filter, so every row is totalled.
            if (criteria != null && !criteria.IsEmpty)
            {
                query += " WHERE ";
                query += criteria.ToString(this);
            }

            return query;
        }
    }
}
