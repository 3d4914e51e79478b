/*
 * Builds the figures and row lists for an annual trust-account reconciliation report from one GL
 * conciliation. The constructor calls LoadData, which fills the public properties in one pass. It
 * takes the bank identity and the opening and closing book balances from the account. It splits
 * every posting up to the end date into uncleared (circulating) items and period movements. It
 * then groups non-canceled trust subledger transactions per matter and attaches them to their
 * uncleared rows. Finally it derives the bank statement balance, a conformity flag and monthly
 * buckets, and sorts Trust-category accounts into open private, closed private and closed general
 * lists.
 */
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.MetaData;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Reporting
{
    /// <summary>
    /// Traitement du bilan annuel des opérations en fidéicommis
    /// </summary>
    public class RpTrustAnnualAccounting
    {
        /// <summary>
        /// With a null conciliation nothing is loaded, so every list property stays null and every
        /// amount stays zero.
        /// </summary>
        public RpTrustAnnualAccounting(GLConciliation conciliation)
        {
            if (conciliation != null) { LoadData(conciliation); }
        }

        /// <summary>
        /// conciliation.Account must be non-null because it is dereferenced without a check. The
        /// order of the sections matters: the circulating rows must exist before the
        /// trust-transaction loop searches them, and BookFinalBalance must be set before NotConform
        /// and BankStatementBalance are derived from it.
        /// </summary>
        protected void LoadData(GLConciliation conciliation)
        {
            // A missing conciliation date becomes default(DateTime) here, while the monthly
            // section further down falls back to today instead.
            this.StartDate = conciliation.StartDate.GetValueOrDefault();
            this.EndDate = conciliation.EndDate.GetValueOrDefault();

            GLAccount glaccount = conciliation.Account;

            // Section bank
            BankAccountInfo bnkaccount = glaccount.SubCategoryMetaData as BankAccountInfo;
            // The bank fields are only filled when the account's sub-category metadata is a
            // BankAccountInfo; for any other account they stay null.
            if (bnkaccount != null)
            {
                BankNumber = BTGL.GetFolio(bnkaccount);
                BankEntitled = bnkaccount.Entitled;
                Actor bank = Singleton<ActorCreator>.Instance.Create(bnkaccount.BankActorId, conciliation.Context);
                // BankName stays null when no actor can be created for the bank id.
                if (bank != null)
                {
                    this.BankName = bank.DisplayName;
                }
            }

            // Section Trust account

            this.AccountName = glaccount.Name.ToString();
            this.AccountNumber = glaccount.Number;


            // Section Record of transactions entered in the books

            this.BookInitialBalance = glaccount.GetBalance(new DateRange(start: null, end: this.StartDate.AddDays(-1)));
            this.BookPeriodCredit = 0;
            this.BookPeriodDebit = 0;
            // Closing balance includes EndDate itself.
            this.BookFinalBalance = glaccount.GetBalance(new DateRange(start: null, end: this.EndDate));

            this.CirculatingCredit = 0;
            this.CirculatingDebit = 0;

            this.PeriodCreditRows = new List<RpPostingAndTrustTransRow>();
            this.PeriodDebitRows = new List<RpPostingAndTrustTransRow>();
            this.CirculatingCreditRows = new List<RpPostingAndTrustTransDetailRow>();
            this.CirculatingDebitRows = new List<RpPostingAndTrustTransDetailRow>();

            // Postings are loaded from the very beginning up to EndDate, not just the period, so
            // uncleared items from earlier periods and this period's movements are classified in
            // the same loop.
            GLPostingCollection postings = BTGL.GetAcountPostingForDates(new DateRange(start: null, end: this.EndDate), glaccount.Id, conciliation.Context);
            if (postings.Any())
            {
                GLConciliationCollection conciliations = new GLConciliationCollection(conciliation.Context);
                Criteria crit = new Criteria();

                // Il faut absolument filtrer par id du compte
                crit.Add(new Criterion(LedgerEntity.GLConciliation, GLConciliationAttributes.AccountId, glaccount.Id, Criterion.Operators.Equal));

                crit.Add(new Criterion(LedgerEntity.GLConciliation, GLConciliationAttributes.EndDate, this.EndDate, Criterion.Operators.LessThanOrEqual), Criteria.LogicalOperartors.And);
                conciliations.Load(crit, 0, 0);

                GLConciliationPostingCollection conciliationpostings = new GLConciliationPostingCollection(conciliation.Context);
                Criteria gcrit = new Criteria();

                // cond0 matches cleared records not yet attached to any conciliation whose cleared
                // date is on or before EndDate.
                Criteria cond0 = new Criteria();
                cond0.Add(new Criterion(LedgerEntity.GLConciliationPosting, GLConciliationPostingAttributes.ConciliationId, null, Criterion.Operators.IsNull));
                cond0.Add(new Criterion(LedgerEntity.GLConciliationPosting, GLConciliationPostingAttributes.ConciliedDate, this.EndDate, Criterion.Operators.LessThanOrEqual), Criteria.LogicalOperartors.And);

                Criteria cond1 = new Criteria();
                cond1.Add(cond0);
                // Without any earlier conciliation only cond0 applies; otherwise a record also
                // counts when it belongs to one of those conciliations.
                if (conciliations.Any())
                {
                    cond1.Add(new Criterion(LedgerEntity.GLConciliationPosting, GLConciliationPostingAttributes.ConciliationId, conciliations.Select(x => x.Id).ToArray(), Criterion.Operators.In), Criteria.LogicalOperartors.Or);
                }

                // Final filter: posting in the loaded set AND Concilied is true AND (cond0 OR
                // belongs to a loaded conciliation).
                gcrit.Add(new Criterion(LedgerEntity.GLConciliationPosting, GLConciliationPostingAttributes.PostingId, postings.Select(x => x.Id).ToArray(), Criterion.Operators.In));
                gcrit.Add(new Criterion(LedgerEntity.GLConciliationPosting, GLConciliationPostingAttributes.Concilied, true, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
                gcrit.Add(cond1, Criteria.LogicalOperartors.And);
                conciliationpostings.Load(gcrit, 0, 0);

                foreach (GLPosting posting in postings)
                {
                    // Any matching record marks the posting as cleared; a second record for the
                    // same posting changes nothing.
                    GLConciliationPosting concilpost = conciliationpostings.FirstOrDefault(x => x.PostingId == posting.Id);
                    bool issolde = false;
                    if (concilpost != null)
                    {
                        issolde = true;
                    }

                    // Uncleared postings feed the circulating totals whatever their date, so an
                    // uncleared item from a prior year still appears.
                    if (!issolde)
                    {
                        // A posting counts as a credit only when its credit is non-zero; every
                        // other posting, including one with both sides zero, goes to the debit
                        // side with its Debit amount.
                        if (posting.Credit.AmountIsNotZero())
                        {
                            this.CirculatingCredit += posting.Credit;
                            this.CirculatingCreditRows.Add(new RpPostingAndTrustTransDetailRow (posting));
                        }
                        else
                        {
                            this.CirculatingDebit += posting.Debit;
                            this.CirculatingDebitRows.Add(new RpPostingAndTrustTransDetailRow(posting));
                        }
                    }

                    // Only a lower bound is checked here, inclusive of StartDate and based on the
                    // posting's transaction date; the upper bound comes from the query range
                    // above.
                    if (posting.TransactionRef.TransDate >= this.StartDate)
                    {
                        if (posting.Credit.AmountIsNotZero())
                        {
                            this.BookPeriodCredit += posting.Credit;
                            this.PeriodCreditRows.Add(new RpPostingAndTrustTransRow(posting));
                        }
                        else
                        {
                            this.BookPeriodDebit += posting.Debit;
                            this.PeriodDebitRows.Add(new RpPostingAndTrustTransRow(posting));
                        }
                    }
                }
            }

            // Section Transaction details of the account's balance 
            Dictionary<int, RpTrustConcilDetails> rpTrustConcils = new Dictionary<int, RpTrustConcilDetails>();
            SubLedgerTransactionCollection transactions = new SubLedgerTransactionCollection(conciliation.Context);
            Criteria critTranstion = new Criteria();
            // Only trust transaction types on this main account dated on or before the
            // conciliation end date are loaded.
            critTranstion.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransType, BTSubLedgerTransaction.TrustTransactionTypes, Criterion.Operators.In));
            critTranstion.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.MainAccountId, conciliation.AccountId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            critTranstion.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransDate, conciliation.EndDate, Criterion.Operators.LessThanOrEqual), Criteria.LogicalOperartors.And);
            transactions.Load(critTranstion, 0, 0);

            RpTrustConcilDetails concil = null;
            // OfType drops loaded transactions that are not TrustTransaction, and canceled ones
            // are skipped.
            foreach (TrustTransaction transaction in transactions.OfType<TrustTransaction>().Where(x => x.IsCanceled == false))
            {
                // The first transaction of a matter seeds its aggregate; later ones add fee,
                // settlement and net amount and keep the latest date. For example, a later
                // transaction with 0 transacted and 30 paid lowers the matter Total by 30.
                if (!rpTrustConcils.TryGetValue(transaction.MatterId, out concil))
                {
                    concil = new RpTrustConcilDetails(transaction);
                    rpTrustConcils[transaction.MatterId] = concil;
                }
                else
                {
                    concil.Fee += transaction.MntFee;
                    concil.Settlement += transaction.MntSettlement;
                    concil.Total += transaction.TotalTransAmount - transaction.TotalPayAmount;
                    if (concil.LastDate < transaction.TransDate.GetValueOrDefault()) { concil.LastDate = transaction.TransDate.GetValueOrDefault(); }
                }

                // The GL transaction is resolved in priority order: the deposit, then the
                // transaction's own GL reference, then the deposit or GL reference of its main
                // transaction. mtransaction is cleared whenever a deposit is used, so a cheque
                // payee is only taken from non-deposit transactions.
                TrustTransaction mtransaction = transaction;
                GLTransaction gltransaction = null;
                if (transaction.Deposit != null)
                {
                    gltransaction = transaction.Deposit;
                    mtransaction = null;
                }
                else
                {
                    gltransaction = transaction.GLTransactionRef;
                    if (gltransaction == null && transaction.MainTransactionId != 0)
                    {
                        mtransaction = Singleton<SubLedgerTransactionCreator>.Instance.Create(transaction.MainTransactionId, conciliation.Context) as TrustTransaction;
                        if (mtransaction != null && mtransaction.Deposit != null) 
                        {
                            gltransaction = mtransaction.Deposit;
                            mtransaction = null;
                        }
                        else if (mtransaction != null && mtransaction.GLTransactionRef != null)
                            gltransaction = mtransaction.GLTransactionRef;
                    }
                }

                if (gltransaction != null)
                {
                    // Only uncleared rows receive trust details, credit rows being searched before
                    // debit rows; transactions whose GL transaction was cleared are counted per
                    // matter but attached nowhere.
                    RpPostingAndTrustTransDetailRow postrans = this.CirculatingCreditRows.FirstOrDefault(x => x.TransId == gltransaction.Id);
                    if (postrans == null) { postrans = this.CirculatingDebitRows.FirstOrDefault(x => x.TransId == gltransaction.Id); }
                    if (postrans != null)
                    {
                        // A separate detail object per transaction is attached to the row,
                        // distinct from the per-matter aggregate kept in the dictionary.
                        var rpconcil = new RpTrustConcilDetails(transaction);
                        postrans.TransactionDetails.Add(rpconcil);
                        // When several transactions map to the same row, the last one with a
                        // cheque payee name sets TransToName.
                        if (mtransaction != null && mtransaction.Check != null && !string.IsNullOrEmpty(mtransaction.Check.EmittedToName))
                        {
                            postrans.TransToName = mtransaction.Check.EmittedToName;
                        }
                    }
                }
            }

            this.AmountDetails = rpTrustConcils.Values.ToList();
            // NotConform flags a mismatch between the sum of per-matter totals and the closing
            // book balance.
            this.NotConform = this.AmountDetails.Sum(x => x.Total).AmountNotEqual(this.BookFinalBalance);

            // Bank balance equals book balance minus uncleared debits plus uncleared credits; for
            // example 1000 closing, 200 uncleared debits and 50 uncleared credits give 850.
            this.BankStatementBalance = this.BookFinalBalance - this.CirculatingDebitRows.Sum(x => x.Debit) + this.CirculatingCreditRows.Sum(x => x.Credit);

            // Section la liste monthlyData contient tous les mois qui nous intére
            List<Tuple<DateRange, RpTrustMonthly>> montlyPeriods = new List<Tuple<DateRange, RpTrustMonthly>>();
            DateTime end = conciliation.EndDate.GetValueOrDefault(DateTime.Today);
            DateTime start = conciliation.StartDate.GetValueOrDefault(DateTime.Today);

            DateTime current = end;
            // Buckets are built backwards from the end date, each running from the first of its
            // month (or the start date if later) to the current day. A start on the 15th of one
            // month and an end on the 10th two months later gives three buckets: the 1st to the
            // 10th, the whole middle month, and the 15th to the end of the first month.
            while (current >= start)
            {
                DateTime str = new DateTime(current.Year, current.Month, 1);
                if (str < start)  str = start; 
                DateRange currentdt = new DateRange(start: str, end: current);
                RpTrustMonthly trustMonthly = new RpTrustMonthly();
                trustMonthly.FirstDay = currentdt.Start.GetValueOrDefault();
                // The label is the bucket's month in MM-yyyy form.
                trustMonthly.Month = currentdt.End.Value.ToString("MM-yyyy");
                montlyPeriods.Add(new Tuple<DateRange, RpTrustMonthly>(currentdt, trustMonthly));
                // Stepping to the day before the bucket start lands on the previous month's last
                // day, so buckets neither overlap nor leave gaps.
                current = currentdt.Start.GetValueOrDefault().AddDays(-1);
            }

            // Section On ajoute les credits and les debits par mois
            // Ils seront utilisé à la page 2 du bilan
            foreach (var posting in this.PeriodCreditRows)
            {
                // Buckets do not overlap, so at most one includes a date; a posting dated outside
                // every bucket is silently left out of the monthly totals.
                var row = montlyPeriods.FirstOrDefault(x => x.Item1.Include(posting.TransDate, endInclusive: true, startInclusive: true));
                if (row != null) row.Item2.Credit += posting.Credit;
            }

            foreach (var posting in this.PeriodDebitRows)
            {
                var row = montlyPeriods.FirstOrDefault(x => x.Item1.Include(posting.TransDate, endInclusive: true, startInclusive: true));
                if (row != null) row.Item2.Debit += posting.Debit;
            }

            // Buckets were built newest first and are reordered oldest first for display.
            this.MonthlyData = montlyPeriods.Select(x => x.Item2).OrderBy(x => x.FirstDay).ToList();
            // The opening book balance is shown in the debit column and the closing balance in the
            // credit column of the monthly table.
            this.MonthlyInitialDebit = this.BookInitialBalance;
            this.MonthlyFinalCredit = this.BookFinalBalance;


            //Section Pour les compte en dehors du compte général
            this.PrivateOpenAccount = new List<RpTrustAccount>();
            this.PrivateClosedAccount = new List<RpTrustAccount>();
            this.GeneralClosedAccount = new List<RpTrustAccount>();

            GLAccountCollection privapeaccounts = new GLAccountCollection(conciliation.Context);
            // All Trust-category accounts are loaded, not only those tied to the reconciled
            // account.
            privapeaccounts.Load(new Criterion(LedgerEntity.GLAccount, GLAccountAttributes.Category, GLAccountCategory.Trust));
            foreach (GLAccount pacc in privapeaccounts)
            {
                // Each account is built against the conciliation end date, or today when that date
                // is missing.
                RpTrustAccount acc = new RpTrustAccount(pacc, end);
                bool isclosedinperiod = false;
                // An account counts as closed in the period when its closing date lies between
                // StartDate and EndDate, both inclusive.
                if (acc.Closed.HasValue && acc.Closed.Value >= this.StartDate && acc.Closed.Value <= this.EndDate)
                {
                    isclosedinperiod = true;
                }

                // General accounts are only reported when closed in the period; open general
                // accounts are not listed.
                if (acc.IsGeneral)
                {
                    if (isclosedinperiod)
                    {
                        this.GeneralClosedAccount.Add(acc);
                    }
                }
                else
                {
                    if (isclosedinperiod)
                    {
                        this.PrivateClosedAccount.Add(acc);
                    }
                    else if (acc.MainTrustAccountId.GetValueOrDefault() == conciliation.AccountId)
                    {
                        // Open private accounts are listed only when their main trust account is
                        // the reconciled one. Their initial amount is the debit of the first
                        // posting with a positive debit, ordered by transaction id then default
                        // order, or 0 when there is none.
                        acc.InitialAmount = 0;
                        GLPostingCollection accpostings = new GLPostingCollection(conciliation.Context);
                        accpostings.SortDescriptor.Add(LedgerEntity.GLPosting, GLPostingAttributes.TransactionId, SortOrder.Asc);
                        accpostings.SortDescriptor.Add(LedgerEntity.GLPosting, StandardAttributes.Default, SortOrder.Asc);
                        accpostings.MaxCount = 1;
                        Criteria accrite = new Criteria();
                        accrite.Add(new Criterion(LedgerEntity.GLPosting, GLPostingAttributes.AccountId, pacc.Id, Criterion.Operators.Equal));
                        accrite.Add(new Criterion(LedgerEntity.GLPosting, GLPostingAttributes.Debit, 0, Criterion.Operators.GreaterThan), Criteria.LogicalOperartors.And);
                        accpostings.Load(accrite);
                        if (accpostings.Any()) acc.InitialAmount = accpostings.First().Debit;
                        this.PrivateOpenAccount.Add(acc);
                    }
                }
            }
        }

        #region Properties Bank
        /// <summary>
        /// Folio of the bank account; null when the account carries no bank information.
        /// </summary>
        public string BankNumber { get; set; }
        public string BankName { get; set; }
        public string BankEntitled { get; set; }
        #endregion Properties Banks

        #region Properties Trust account
        public string AccountName { get; set; }
        public string AccountNumber { get; set; }
        #endregion Properties Trust account

        #region Properties Record of transactions entered in the books
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        /// <summary>
        /// Balance at the end of the day before StartDate.
        /// </summary>
        public decimal BookInitialBalance { get; set; }
        /// <summary>
        /// Sum of non-zero credits on postings whose transaction date falls from StartDate through
        /// the loaded end.
        /// </summary>
        public decimal BookPeriodCredit { get; set; }
        /// <summary>
        /// Sum of debits on every other period posting.
        /// </summary>
        public decimal BookPeriodDebit { get; set; }
        public decimal BookFinalBalance { get; set; }
        #endregion Properties Record of transactions entered in the books

        /// <summary>
        /// outstanding cheques for example 
        /// these rows were not posted but were considered like a posting in the result of bank tansactions
        /// </summary>
        #region Properties Circulating transactions (not entered in the books)
        public decimal CirculatingCredit { get; set; }
        /// <summary>
        /// Includes uncleared postings of any date whose credit is zero.
        /// </summary>
        public decimal CirculatingDebit { get; set; }
        #endregion Properties Circulating transactions (not entered in the books)

        #region Record of transactions entered in the pages 2
        /// <summary>
        /// One row per period posting; these rows also feed the monthly buckets.
        /// </summary>
        public List<RpPostingAndTrustTransRow> PeriodCreditRows { get; set; }

        public List<RpPostingAndTrustTransRow> PeriodDebitRows { get; set; }

        /// <summary>
        /// Uncleared rows; each can carry trust transaction details and a cheque payee name.
        /// </summary>
        public List<RpPostingAndTrustTransDetailRow> CirculatingCreditRows { get; set; }

        public List<RpPostingAndTrustTransDetailRow> CirculatingDebitRows { get; set; }

        #endregion Record of transactions entered in the pages 2

        /// <summary>
        /// Book closing balance adjusted by the uncleared items.
        /// </summary>
        public decimal BankStatementBalance { get; set; }

        #region Transaction details of the account's balance 
        // Page 6
        public bool NotConform { get; set; }

        /// <summary>
        /// One entry per matter, aggregated over all non-canceled trust transactions up to the end
        /// date.
        /// </summary>
        public List<RpTrustConcilDetails> AmountDetails { get; set; }

        #endregion Transaction details of the account's balance 

        public decimal MonthlyInitialDebit { get; set; }
        public decimal MonthlyInitialCredit { get; set; }
        public List<RpTrustMonthly> MonthlyData { get; set; }

        public decimal MonthlyFinalDebit { get; set; }
        public decimal MonthlyFinalCredit { get; set; }

        #region Pour les compte en dehors du compte général
        //Page 7
        public List<RpTrustAccount> PrivateOpenAccount { get; set; }
        /// <summary>
        /// Private accounts closed within the period, whatever their main trust account.
        /// </summary>
        public List<RpTrustAccount> PrivateClosedAccount { get; set; }
        /// <summary>
        /// General accounts closed within the period.
        /// </summary>
        public List<RpTrustAccount> GeneralClosedAccount { get; set; }
        #endregion Pour les compte en dehors du compte général
    }
}
