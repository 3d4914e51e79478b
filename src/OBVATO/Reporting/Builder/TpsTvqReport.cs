/*
 * Builds a TPS and TVQ remittance report for a date range. FetchData reads the balances of each
 * tax's paid and received GL accounts over Dates, then corrects them against the latest tax rebate
 * transaction, reversing rebate postings inside the period and adding earlier postings up to the
 * last rebate posting. It then sums revenue into a sales figure and fills an RpTpsTvq with per-tax
 * collected, credited and payable amounts and posting details for all four accounts. LastPostingId
 * must be set before the adjustments and GetDetails run.
 */
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Types;
using OBVATO.Utilities.Helpers;
using System;
using System.Linq;
using System.Threading;

namespace OBVATO.Reporting.Builder
{
    public class TpsTvqReport : BaseReport, IReportBuilder
    {
        private Tax m_TPSTax;
        private Tax m_TVQTax;

        private decimal m_TPSReceivedBalance;
        private decimal m_TPSPaidBalance;
        private decimal m_TVQPaidBalance;
        private decimal m_TVQReceivedBalance;

        /// <summary>
        /// Highest posting Id among all tax rebate transactions, whatever their date; it stays null
        /// when there are none with postings, which turns off both balance adjustments and the
        /// pre-period detail rows.
        /// </summary>
        private int? LastPostingId;

        public TpsTvqReport(Context context)
            : this(context, null)
        {
        }

        /// <summary>
        /// range becomes Dates, which bounds every balance and posting query below; the
        /// one-argument constructor leaves it null.
        /// </summary>
        public TpsTvqReport(Context context, DateRange range)
            : base(context)
        {
            Dates = range;

            Title = "Remise de taxes TPS et TVQ";
            SubTitle = "";
        }


        public override int GetReportSystemId()
        {
            return 217;
        }

        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            m_TPSTax = BTTax.GetBySystemId(TaxSystemId.GST, Context);
            m_TVQTax = BTTax.GetBySystemId(TaxSystemId.QcPST, Context);

            SubTitle = GetDatesString();

            RpTpsTvq rp = new RpTpsTvq();

            // Every later step reads the accounts of both taxes, so the report is not built if
            // either tax is missing.
            if (m_TPSTax is null || m_TVQTax is null)
            {
                throw new Exception("TPS/TVQ Tax are not defined");
            }

            // Paid accounts are read as debit balances and received accounts as credit balances
            // over Dates; these are the starting figures the two adjustment methods then correct.
            m_TPSPaidBalance = m_TPSTax.PaidGLAccount.GetBalance(Dates, GLBalanceKind.Debit, 0, null);
            m_TPSReceivedBalance = m_TPSTax.ReceivedGLAccount.GetBalance(Dates, GLBalanceKind.Credit, 0, null);

            m_TVQPaidBalance = m_TVQTax.PaidGLAccount.GetBalance(Dates, GLBalanceKind.Debit, 0, null);
            m_TVQReceivedBalance = m_TVQTax.ReceivedGLAccount.GetBalance(Dates, GLBalanceKind.Credit, 0, null);

            GLTransactionCollection trans = new GLTransactionCollection(Context);
            Criteria crit = new Criteria();
            crit.Add(new Criterion(LedgerEntity.GLTransaction, GLTransactionAttributes.TransTypeId, GLTransactionType.GL_TaxRebate));
            trans.Load(crit);

            // Keeps the largest posting Id across all rebate transactions, so rebates whose
            // postings top out at Ids 120 and 345 leave LastPostingId at 345; transactions with no
            // postings are skipped so Max never sees an empty sequence.
            foreach (var t in trans) 
            {
                if (t.Postings.Any())
                {
                    int lid = t.Postings.Max(x => x.Id);
                    LastPostingId = Math.Max(LastPostingId ?? 0, lid);
                }
            } 
            
            // Both adjustments need LastPostingId from the loop above and return early without it;
            // each only adds to the balance fields, so their relative order does not change the
            // totals.
            AdjustBalanceExcludingRefund();
            AdjustBalanceAfterLastRefund();


            rp.SalesFigure = 0.0M;
            var accountCrit = new Criteria();
            accountCrit.Add(new Criterion(LedgerEntity.GLAccount, GLAccountAttributes.Category, GLAccountCategory.Revenue));

            // An account counts toward sales if it is in the Revenue category or appears in either
            // system account id list; the id criterion is ORed in only when that union has
            // entries.
            var ids = BTGL.GetAllSystemAccountIds(Context, 500).Union(BTGL.GetAllSystemAccountIds(Context, 501));
            if (ids.Any())
                accountCrit.Add(new Criterion(LedgerEntity.GLAccount, StandardAttributes.Id, ids.ToArray(), Criterion.Operators.InList), Criteria.LogicalOperartors.Or);

            GLAccountCollection accounts = new GLAccountCollection(Context);
            accounts.Load(accountCrit);

            foreach (var a in accounts)
            {
                // Every included account is summed with the balance kind the ledger assigns to the
                // Revenue category, even one that qualified only through the id list.
                rp.SalesFigure += a.GetBalance(Dates, BTGL.GetCategoryBalanceKind(GLAccountCategory.Revenue));
            }

            rp.TPS.Name = m_TPSTax.Name.ToString();
            rp.TPS.RegisteredNumber = BTTax.GetTaxRegisteredNumber(m_TPSTax.SystemId, Context);
            rp.TPS.Collectible = m_TPSReceivedBalance;
            rp.TPS.InputCredit = m_TPSPaidBalance;
            // Payable is collected minus input credit: 1000 collected and 300 credited gives 700,
            // and a negative result means more tax was paid than collected.
            rp.TPS.Payable = rp.TPS.Collectible - rp.TPS.InputCredit;
            

            rp.TVQ.Name = m_TVQTax.Name.ToString();
            rp.TVQ.RegisteredNumber = BTTax.GetTaxRegisteredNumber(m_TVQTax.SystemId, Context);
            rp.TVQ.Collectible = m_TVQReceivedBalance;
            rp.TVQ.InputCredit = m_TVQPaidBalance;
            rp.TVQ.Payable = rp.TVQ.Collectible - rp.TVQ.InputCredit;

            // Detail groups come out in this order: TPS received, TPS paid, TVQ received, TVQ
            // paid.
            rp.Taxes.Add(GetDetails(m_TPSTax.ReceivedGLAccount));
            rp.Taxes.Add(GetDetails(m_TPSTax.PaidGLAccount));
            rp.Taxes.Add(GetDetails(m_TVQTax.ReceivedGLAccount));
            rp.Taxes.Add(GetDetails(m_TVQTax.PaidGLAccount));

            return rp;
        }

        public override long GetCount()
        {
            return 0;
        }

        /// <summary>
        /// Lists one account's postings: when a rebate exists and Dates has a start, first the
        /// pre-period postings up to LastPostingId, which match what AdjustBalanceAfterLastRefund
        /// adds, then the in-period postings minus those of rebate transactions, which
        /// AdjustBalanceExcludingRefund cancels from the totals.
        /// </summary>
        RpGLAccountDetails GetDetails(GLAccount account)
        {
            RpGLAccountDetails result = new RpGLAccountDetails(account);

            if (LastPostingId.HasValue && Dates.Start.HasValue)
            { 
                GLPostingCollection posts = new GLPostingCollection(Context);
                Criteria crit = new Criteria();
                crit.Add(new Criterion(LedgerEntity.GLPosting, GLPostingAttributes.AccountId, account.Id));
                crit.Add(new Criterion(LedgerEntity.GLPosting, GLPostingAttributes.TransactionDate, Dates.Start, Criterion.Operators.LessThan));
                crit.Add(new Criterion(LedgerEntity.GLPosting, StandardAttributes.Id, LastPostingId, Criterion.Operators.LessThanOrEqual));
                posts.Load(crit);

                foreach (var p in posts)
                {
                    result.Details.Add(new RpPostingAndTransRow(p));
                }
            }

            GLPostingCollection postings = new GLPostingCollection(Context);
            Criteria criteria = new Criteria();
            criteria.Add(new Criterion(LedgerEntity.GLPosting, GLPostingAttributes.AccountId, account.Id));
            // With no Dates, every posting of the account is loaded.
            if (Dates is not null) 
            {
                BTCriteria.AddDateRangeCriteria(criteria, LedgerEntity.GLPosting, GLPostingAttributes.TransactionDate, Dates);
            }
            postings.Load(criteria);

            foreach (var p in postings) 
            {
                RpPostingAndTransRow detail = new RpPostingAndTransRow(p);
                if (detail.InternalTransType != GLTransactionType.GL_TaxRebate)
                {
                    result.Details.Add(new RpPostingAndTransRow(p));
                }
            }

            return result;
        }

        private void AdjustBalanceExcludingRefund()
        {
            // Adjustement:
            // Balance started from the beginning, received/paid transactions for the period must be removed.
            // Refund/audit transaction for the period must be counted in the balance.

            if (!LastPostingId.HasValue)
                return;

            // Only rebate transactions dated within Dates are reversed here; a rebate outside the
            // period has no effect on the balances.
            GLTransactionCollection trans = new GLTransactionCollection(Context);
            Criteria crit = new Criteria();
            BTCriteria.AddDateRangeCriteria(crit, LedgerEntity.GLTransaction, GLTransactionAttributes.TransDate, Dates);
            crit.Add(new Criterion(LedgerEntity.GLTransaction, GLTransactionAttributes.TransTypeId, GLTransactionType.GL_TaxRebate));
            trans.Load(crit);

            foreach (var t in trans)
            {
                foreach (var p in t.Postings)
                {
                    // Each rebate posting is applied against its account's reporting side: a
                    // rebate debiting 800 to the TPS received account adds 800 back to collected,
                    // and one crediting 250 to the TPS paid account adds 250 back to input credit.
                    // Postings on any other account are ignored.
                    if (p.AccountId == m_TPSTax.ReceivedGLAccountId)
                    {
                        m_TPSReceivedBalance += p.Debit - p.Credit;
                    }
                    else if (p.AccountId == m_TPSTax.PaidGLAccountId) 
                    { 
                        m_TPSPaidBalance += p.Credit - p.Debit;
                    }
                    else if (p.AccountId == m_TVQTax.ReceivedGLAccountId)
                    {
                        m_TVQReceivedBalance += p.Debit - p.Credit;
                    }
                    else if (p.AccountId == m_TVQTax.PaidGLAccountId)
                    {
                        m_TVQPaidBalance += p.Credit - p.Debit;
                    }
                }
            }
        }

        private void AdjustBalanceAfterLastRefund()
        {
            // Adjust balance from last audit transaction to the start of this period

            if (!LastPostingId.HasValue || !Dates.Start.HasValue) 
                return;

            GLPostingCollection posts = new GLPostingCollection(Context);
            Criteria crit = new Criteria();
            // Null account ids become 0 so the InList criterion gets a plain int array, and
            // postings are matched below against the same 0 substitutes.
            int[] accountIds = new int[] { m_TPSTax.PaidGLAccountId ?? 0, m_TPSTax.ReceivedGLAccountId ?? 0, m_TVQTax.PaidGLAccountId ?? 0, m_TVQTax.ReceivedGLAccountId ?? 0 };
            crit.Add(new Criterion(LedgerEntity.GLPosting, GLPostingAttributes.AccountId, accountIds, Criterion.Operators.InList));
            // Selects postings dated before the period whose Id is at most the last rebate
            // posting's Id.
            crit.Add(new Criterion(LedgerEntity.GLPosting, GLPostingAttributes.TransactionDate, Dates.Start, Criterion.Operators.LessThan));
            crit.Add(new Criterion(LedgerEntity.GLPosting, StandardAttributes.Id, LastPostingId , Criterion.Operators.LessThanOrEqual));
            posts.Load(crit);

            foreach (var p in posts) 
            {
                // These postings add on the account's reporting side, unlike the rebate reversal:
                // a 50 debit to the TPS paid account before the start date raises TPS input credit
                // by 50.
                if (p.AccountId == (m_TPSTax.PaidGLAccountId ?? 0))
                {
                    m_TPSPaidBalance += p.Debit - p.Credit;
                }
                else if (p.AccountId == (m_TPSTax.ReceivedGLAccountId ?? 0))
                {
                    m_TPSReceivedBalance += p.Credit - p.Debit;
                }
                else if (p.AccountId == (m_TVQTax.PaidGLAccountId ?? 0))
                {
                    m_TVQPaidBalance += p.Debit - p.Credit;
                }
                else if (p.AccountId == (m_TVQTax.ReceivedGLAccountId ?? 0))
                {
                    m_TVQReceivedBalance += p.Credit - p.Debit;
                }
            }
        }

        public override string DataName
        {
            get { return "Tax"; }
        }

        /// <summary>
        /// The four balance properties expose the adjusted figures once FetchData has run; before
        /// that they hold the default of zero.
        /// </summary>
        public decimal TPSReceivedBalance 
        {
            get 
            {
                return m_TPSReceivedBalance;
            }
        }

        public decimal TPSPaidBalance 
        {
            get 
            { 
                return m_TPSPaidBalance;
            }
        }

        public decimal TVQPaidBalance
        {
            get
            {
                return m_TVQPaidBalance;
            }
        }
        public decimal TVQReceivedBalance
        {
            get
            {
                return m_TVQReceivedBalance;
            }
        }
    }
}
