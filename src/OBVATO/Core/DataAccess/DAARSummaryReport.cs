/*
 * Builds the SQL for the receivables summary. BuildLoadQuery selects one grouped row per matter,
 * with each total as a conditional sum, and BuildCountQuery counts the distinct matters. Both take
 * their FROM and WHERE from AppendFromWhere, so load and count always filter alike. Sum and TypeIn
 * render the per-type conditions, and LimitDate must be set before a query is built to take
 * effect.
 */
using System;
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// The receivables of each matter from its client and trust transactions (ledger
    /// sub-ledger transactions, deleted ones left out, up to LimitDate when given), one row per
    /// matter. Amounts keep the ledger's signs (credits and radiations negative, payments
    /// received positive) except the returned cheques and refunds, stored as negative payments
    /// and given in other as owed (positive), so that invoiced + credit + other + radiation -
    /// payment is what the client owes, and trust fee + trust settlement the trust balance.
    /// </summary>
    internal class DAARSummaryReport : DataAccessCollector
    {
        public DAARSummaryReport(DbStorage storage)
            : base(storage, "ars", typeof(ARSummaryReportAttributes))
        {
        }

        /// <summary>
        /// Only the transactions dated on or before it count; null: all of them.
        /// </summary>
        public DateTime? LimitDate { get; set; }

        public override QueryBuilder BuildLoadQuery(ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            QueryBuilder qb = Storage.CreateQueryBuilder();
            // Each total reads one of these two amount columns according to its types: invoices,
            // credits, interest, radiations, provisions and trust advances use the trans amount,
            // while payments, returned cheques, refunds and trust withdrawals use the pay amount.
            string transAmount = Column(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TotalTransAmount);
            string payAmount = Column(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TotalPayAmount);
            string date = Column(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransDate);

            qb += "SELECT " + Column(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.MatterId) + As(ARSummaryReportAttributes.MatterId);
            qb += "," + Sum(transAmount, SubLedgerTransactionType.Invoice, SubLedgerTransactionType.ProvisionalInvoice, SubLedgerTransactionType.InvoiceAccounting) + As(ARSummaryReportAttributes.Invoiced);
            qb += "," + Sum(payAmount, SubLedgerTransactionType.Payment, SubLedgerTransactionType.MultiPayment, SubLedgerTransactionType.ExternalPayment) + As(ARSummaryReportAttributes.Payment);
            qb += "," + Sum(transAmount, SubLedgerTransactionType.Credit, SubLedgerTransactionType.CreditAccounting) + As(ARSummaryReportAttributes.Credit);
            // Other subtracts the NSF and refund pay amounts: one stored as -100 adds +100, so
            // with interest of 20 Other is 120.
            qb += "," + Sum(transAmount, SubLedgerTransactionType.Interest, SubLedgerTransactionType.Adjustment) + " - " + Sum(payAmount, SubLedgerTransactionType.NSF, SubLedgerTransactionType.Refund) + As(ARSummaryReportAttributes.Other);
            qb += "," + Sum(transAmount, SubLedgerTransactionType.Radiation) + As(ARSummaryReportAttributes.Radiation);
            qb += "," + Sum(transAmount, SubLedgerTransactionType.Provision) + As(ARSummaryReportAttributes.BadDeptProv);
            qb += "," + Sum(payAmount, SubLedgerTransactionType.TrustWithdraw, SubLedgerTransactionType.TrustMainWithdraw) + As(ARSummaryReportAttributes.TrustFee);
            qb += "," + Sum(transAmount, SubLedgerTransactionType.TrustAdvance) + As(ARSummaryReportAttributes.TrustSettlement);
            // The CASE has no ELSE, so MAX sees only the dates of these types and gives null for a
            // matter that has none.
            qb += ",MAX(CASE WHEN " + TypeIn(SubLedgerTransactionType.Invoice, SubLedgerTransactionType.ProvisionalInvoice, SubLedgerTransactionType.InvoiceAccounting) + " THEN " + date + " END)" + As(ARSummaryReportAttributes.LastInvoice);
            qb += ",MAX(CASE WHEN " + TypeIn(SubLedgerTransactionType.Payment, SubLedgerTransactionType.MultiPayment, SubLedgerTransactionType.ExternalPayment) + " THEN " + date + " END)" + As(ARSummaryReportAttributes.LastPayment);
            AppendFromWhere(qb, criteria);
            // Grouping by matter makes one row per matter, and ordering by the same column keeps
            // LIMIT and OFFSET pages in the same order across calls.
            qb += "GROUP BY " + Column(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.MatterId);
            qb += "ORDER BY " + Column(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.MatterId);
            // A limit or offset of 0 adds no clause, meaning all rows and no skip.
            if (limit > 0)
                qb += "LIMIT " + limit.ToString();
            if (offset > 0)
                qb += "OFFSET " + offset.ToString();
            return qb;
        }

        public override QueryBuilder BuildCountQuery(ICriteria criteria)
        {
            QueryBuilder qb = Storage.CreateQueryBuilder();
            // Counting distinct matters matches the one-row-per-matter load, so a pager sees the
            // same total.
            qb += "SELECT COUNT(DISTINCT " + Column(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.MatterId) + ")";
            AppendFromWhere(qb, criteria);
            return qb;
        }

        private void AppendFromWhere(QueryBuilder qb, ICriteria criteria)
        {
            qb += "FROM " + TableName(LedgerEntity.SubLedgerTransaction);
            // Deleted transactions are dropped before grouping, so they reach no total and no last
            // date.
            qb += "WHERE NOT " + Column(LedgerEntity.SubLedgerTransaction, TrackingAttributes.Deleted);
            // The bound is inclusive: a transaction dated exactly on LimitDate still counts.
            if (LimitDate.HasValue)
                qb += "AND " + Column(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransDate) + " <= " + qb.FormatParam(LimitDate.Value);
            // The criteria are wrapped in parentheses so an OR inside them cannot escape the
            // deleted and date conditions.
            if (criteria != null && !criteria.IsEmpty)
                qb += "AND (" + criteria.ToString(this) + ")";
        }

        private string TypeIn(params SubLedgerTransactionType[] types)
        {
            // Types are written as their integer enum values joined by commas, the form the
            // TransType column is compared with.
            return Column(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransType) + " IN (" + string.Join(",", types.Select(x => ((int)x).ToString())) + ")";
        }

        private string Sum(string amount, params SubLedgerTransactionType[] types)
        {
            // Rows of other types give null, which SUM skips; SUM over none is null, so COALESCE
            // turns it into 0. For example, a matter with only a payment of 50 gets Invoiced 0 and
            // Payment 50.
            return "COALESCE(SUM(CASE WHEN " + TypeIn(types) + " THEN " + amount + " END), 0)";
        }
    }
}
