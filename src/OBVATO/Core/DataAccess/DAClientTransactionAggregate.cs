/*
 * Builds a single-row SQL query that totals sub-ledger transactions for a client: billing, payment
 * and provision amounts, their combined balance, and trust deposits, withdrawals and trust
 * balance. The constructor sorts every SubLedgerTransactionType value into billing, payment and
 * provision lists once. BuildLoadQuery turns each list into an IN test inside a SUM(CASE …)
 * column. Deleted rows are always left out, and the caller's criteria narrow the rows further.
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
    internal class DAClientTransactionAggregate : DataAccessAggregation
    {
        Int32[] m_TransationTypes;
        Int32[] m_EncaissementTypes;
        Int32[] m_ProvisionTypes;

        public DAClientTransactionAggregate(DbStorage storage)
            : base(storage, "sag", typeof(ClientTransactionAggregateAttributes))
        {
            // The same billing, payment and provision types as the indexed aggregate
            // (DAIndexedSubLedgerTransactionAggregate), as IndexedSubLedgerTransaction.SetAmounts
            // fills its columns: billing kinds (neither trust, provision nor payment), payment
            // kinds, and provisions.
            m_TransationTypes = Enum.GetValues(typeof(SubLedgerTransactionType)).Cast<SubLedgerTransactionType>().Where(t => t != SubLedgerTransactionType.Provision && !BTSubLedgerTransaction.IsTrustTransaction(t) && !BTSubLedgerTransaction.TransactionTypeIsPayment(t)).Select(t => (Int32)t).Distinct().ToArray();
            // Enum.GetValues yields one entry per enum name, so two names sharing a value would
            // give that value twice; Distinct leaves each value once in the IN list.
            m_EncaissementTypes = Enum.GetValues(typeof(SubLedgerTransactionType)).Cast<SubLedgerTransactionType>().Where(t => !BTSubLedgerTransaction.IsTrustTransaction(t) && BTSubLedgerTransaction.TransactionTypeIsPayment(t)).Select(t => (Int32)t).Distinct().ToArray();
            // A one-element array, so the provision column can use the same IN criterion form as
            // the other two lists.
            m_ProvisionTypes = new Int32[] { (Int32)SubLedgerTransactionType.Provision };
        }

        protected override QueryBuilder BuildLoadQuery(ICriteria criteria)
        {
            QueryBuilder query = Storage.CreateQueryBuilder();

            query += "SELECT ";
            // A row of any other type makes the CASE yield NULL, which SUM skips. If no row
            // matches, the column is NULL rather than 0.
            query += query.AggregateFunction(AggregateFunctions.Sum, " CASE WHEN " + new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransType, m_TransationTypes, Criterion.Operators.In).ToString(this) + " THEN " + Column(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TotalTransAmount) + " END ", Column(ClientTransactionAggregateAttributes.SumFacturation));
            query += ",";
            // Payments are summed from TotalPayAmount, while billing and provisions use
            // TotalTransAmount.
            query += query.AggregateFunction(AggregateFunctions.Sum, " CASE WHEN " + new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransType, m_EncaissementTypes, Criterion.Operators.In).ToString(this) + " THEN " + Column(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TotalPayAmount) + " END ", Column(ClientTransactionAggregateAttributes.SumEncaissements));
            query += ",";
            query += query.AggregateFunction(AggregateFunctions.Sum, " CASE WHEN " + new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransType, m_ProvisionTypes, Criterion.Operators.In).ToString(this) + " THEN " + Column(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TotalTransAmount) + " END ", Column(ClientTransactionAggregateAttributes.SumProvision));
            query += ",";
            // The balance covers only billing and payment rows, so provision and trust rows never
            // reach it. For example, billing Balance 100, payment Balance 30 and provision Balance
            // 50 give 130.
            query += query.AggregateFunction(AggregateFunctions.Sum, " CASE WHEN " + new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransType, m_TransationTypes, Criterion.Operators.In).ToString(this) + " OR " + new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransType, m_EncaissementTypes, Criterion.Operators.In).ToString(this) + " THEN " + Column(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.Balance) + " END ", Column(ClientTransactionAggregateAttributes.SumSolde));
            query += ",";
            // The trust columns test one type each by equality: Deposit sums TotalTransAmount,
            // TrustWithdraw sums TotalPayAmount, and both together sum Balance.
            query += query.AggregateFunction(AggregateFunctions.Sum, " CASE WHEN " + new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransType, (int)SubLedgerTransactionType.Deposit, Criterion.Operators.Equal).ToString(this) + " THEN " + Column(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TotalTransAmount) + " END ", Column(ClientTransactionAggregateAttributes.SumDepotsFideicomi));
            query += ",";
            query += query.AggregateFunction(AggregateFunctions.Sum, " CASE WHEN " + new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransType, (int)SubLedgerTransactionType.TrustWithdraw, Criterion.Operators.Equal).ToString(this) + " THEN " + Column(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TotalPayAmount) + " END ", Column(ClientTransactionAggregateAttributes.SumRetraitFideicomi));
            query += ",";
            query += query.AggregateFunction(AggregateFunctions.Sum, " CASE WHEN " + new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransType, (int)SubLedgerTransactionType.Deposit, Criterion.Operators.Equal).ToString(this) + " OR " + new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransType, (int)SubLedgerTransactionType.TrustWithdraw, Criterion.Operators.Equal).ToString(this) + " THEN " + Column(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.Balance) + " END ", Column(ClientTransactionAggregateAttributes.SumSoldeFideicomi));
            query += "FROM " + TableName(LedgerEntity.SubLedgerTransaction);
            query += "WHERE ";
            // Rows flagged as deleted are excluded whether or not criteria are given.
            query += "NOT " + Column(LedgerEntity.SubLedgerTransaction, TrackingAttributes.Deleted);

            // The criteria are wrapped in parentheses, so an OR inside them cannot get around the
            // deleted test. Null or empty criteria total every non-deleted row.
            if (criteria != null && !criteria.IsEmpty)
            {
                query += "AND ";
                query += "(" + criteria.ToString(this) + ")";
            }

            return query;
        }
    }
}
