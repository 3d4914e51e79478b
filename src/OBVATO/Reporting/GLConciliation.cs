/*
 * Builds the figures for a bank or trust account reconciliation report from a GLConciliation
 * record. The base class reads the account's book balances and every posting dated up to the
 * reconciliation end date. It sorts them into period credits and debits, and into circulating
 * items not yet matched by a reconciliation. The trust subclass runs that same load, then totals
 * trust sub-ledger transactions per matter and checks the sum against the final book balance.
 * Loading happens once, from the constructor, and the per-matter rows read their matter data
 * through a cached lookup.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using OBVATO.Core.DataObjects;
using OBVATO.Core.MetaData;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Utilities;
using OBVATO.Utilities.Helpers;
using OBVATO.Utilities.Extensions;
using OBVATO.Core.Filter;

namespace OBVATO.Reporting
{
    /// <summary>
    /// Report model filled in a single pass by LoadData; every amount and row list keeps its
    /// default when the reconciliation has no start or end date.
    /// </summary>
    public class RpGLConciliation
    {
        #region Constructor / Destructor / Initialization
        /// <summary>
        /// A null reconciliation leaves every property unset, including the four row lists, which
        /// stay null. LoadData is virtual, so a subclass override runs from here, before the
        /// subclass constructor body.
        /// </summary>
        public RpGLConciliation(GLConciliation conciliation)
        {
            if (conciliation != null)
                LoadData(conciliation);
        }
        #endregion Constructor / Destructor / Initialization

        #region Properties

        public bool IsClosed { get; set; }

        public string BankNumber { get; set; }

        public string BankName { get; set; }

        public string BankEntitled { get; set; }

        public string AccountName { get; set; }

        public string AccountNumber { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }

        public decimal BookInitialBalance { get; set; }

        public decimal BookPeriodCredit { get; set; }

        public decimal BookPeriodDebit { get; set; }

        public decimal BookFinalBalance { get; set; }

        /// <summary>
        /// Sum of credit postings this reconciliation has not matched, whether they fall in the
        /// period or are earlier ones not cleared by a previous reconciliation.
        /// </summary>
        public decimal CirculatingCredit { get; set; }

        public decimal CirculatingDebit { get; set; }

        public decimal BankStatementBalance { get; set; }

        public List<RpPostingAndTransRow> PeriodCreditRows { get; set; }

        public List<RpPostingAndTransRow> PeriodDebitRows { get; set; }

        public List<RpPostingAndTransRow> CirculatingCreditRows { get; set; }

        public List<RpPostingAndTransRow> CirculatingDebitRows { get; set; }

        #endregion

        #region Methods
        protected virtual void LoadData(GLConciliation conciliation)
        {
            // Both bounds are needed for the balance ranges and the period test below; without
            // them nothing is loaded and the row lists stay null.
            if (conciliation.StartDate == null || conciliation.EndDate == null)
                return;

            IsClosed = conciliation.Closed;
            StartDate = conciliation.StartDate.Value;
            EndDate = conciliation.EndDate.Value;

            GLAccount account = conciliation.Account;

            // Bank fields are filled only when the account's sub-category metadata is a
            // BankAccountInfo; for other accounts they stay null.
            BankAccountInfo bankInfo = account.SubCategoryMetaData as BankAccountInfo;

            if (bankInfo != null)
            {
                BankNumber = BTGL.GetFolio(bankInfo);
                BankEntitled = bankInfo.Entitled;

                Actor bank = Singleton<ActorCreator>.Instance.Create(bankInfo.BankActorId, conciliation.Context);
                if (bank != null)
                    BankName = bank.DisplayName;
            }

            AccountName = account.Name.ToString();
            AccountNumber = account.Number;

            // The initial balance stops the day before the period: for a StartDate of 1 March it
            // covers everything up to 28 February, while the final balance includes EndDate
            // itself.
            BookInitialBalance = account.GetBalance(new DateRange(null, StartDate.AddDays(-1)));
            BookPeriodCredit = decimal.Zero;
            BookPeriodDebit = decimal.Zero;
            BookFinalBalance = account.GetBalance(new DateRange(null, EndDate));

            CirculatingCredit = decimal.Zero;
            CirculatingDebit = decimal.Zero;

            BankStatementBalance = conciliation.StatementBalance;

            PeriodCreditRows = new List<RpPostingAndTransRow>();
            PeriodDebitRows = new List<RpPostingAndTransRow>();
            CirculatingCreditRows = new List<RpPostingAndTransRow>();
            CirculatingDebitRows = new List<RpPostingAndTransRow>();

            GLPostingCollection postings = new GLPostingCollection(conciliation.Context);
            // With IncludeFakePostings set, the loaded collection also holds fake postings, and
            // they count in every total below.
            postings.IncludeFakePostings = true;

            Criteria critPostings = new Criteria();
            // There is no lower bound, so earlier postings are loaded too, because an old posting
            // that was never reconciled still counts as circulating.
            critPostings.AddDateRangeCriteria(LedgerEntity.GLPosting, GLPostingAttributes.TransactionDate, new DateRange(null, EndDate));//dates <= EndDate
            critPostings.Add(new Criterion(LedgerEntity.GLPosting, GLPostingAttributes.AccountId, account.Id, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            postings.Load(critPostings);

            if (postings.Any())
            {
                foreach (GLPosting posting in postings)
                {
                    // A posting with no transaction falls to the older-posting branch, where its
                    // null check skips it.
                    if (posting.TransactionRef != null && posting.TransactionRef.TransDate >= StartDate)
                    {
                        // A posting counts as a credit whenever its credit is non-zero; anything
                        // else, including a posting with both sides zero, goes to the debit side.
                        if (posting.Credit.AmountIsNotZero())
                        {
                            BookPeriodCredit += posting.Credit;
                            PeriodCreditRows.Add(new RpPostingAndTransRow(posting));

                            // Being absent from this reconciliation's own postings is what makes a
                            // period posting outstanding; matched ones appear only in the period
                            // rows.
                            if (!conciliation.Postings.Any(x => x.PostingId == posting.Id))
                            {
                                CirculatingCredit += posting.Credit;
                                CirculatingCreditRows.Add(new RpPostingAndTransRow(posting));
                            }
                        }
                        else
                        {
                            BookPeriodDebit += posting.Debit;
                            PeriodDebitRows.Add(new RpPostingAndTransRow(posting));

                            if (!conciliation.Postings.Any(x => x.PostingId == posting.Id))
                            {
                                CirculatingDebit += posting.Debit;
                                CirculatingDebitRows.Add(new RpPostingAndTransRow(posting));
                            }
                        }
                    }
                    else
                    {
                        // Older postings are considered only when this reconciliation has not
                        // matched them and their transaction is not an opening in-transit entry.
                        if (!conciliation.Postings.Any(x => x.PostingId == posting.Id) 
                            && posting.TransactionRef != null
                            && posting.TransactionRef.TransType != GLTransactionType.OpeningInTransit)
                        {
                            GLConciliationPosting compostings = new GLConciliationPosting(conciliation.Context);
                            Criteria critPostingCon = new Criteria();
                            critPostingCon.Add(new Criterion(LedgerEntity.GLConciliationPosting, GLConciliationPostingAttributes.PostingId, posting.Id, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
                            critPostingCon.Add(new Criterion(LedgerEntity.GLConciliationPosting, GLConciliationPostingAttributes.Concilied, true, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
                            bool cont = false;
                            // Looks for a record marking this posting as reconciled; if one loads
                            // and its reconciliation is missing or ended before this period began,
                            // the posting was cleared earlier and is skipped.
                            if (compostings.Load(critPostingCon) == Status.Ready)
                            {
                                // A linked reconciliation with no end date does not count as
                                // ended before this one.
                                if (compostings.ConciliationRef == null || (compostings.ConciliationRef.EndDate.HasValue && compostings.ConciliationRef.EndDate.Value < conciliation.StartDate.Value))
                                {
                                    cont = true;
                                }
                            }

                            // Otherwise, including when no reconciled record loads, the older
                            // posting is still outstanding and adds to the circulating totals
                            // only, never to the period totals. Example: an unmatched 50 credit
                            // dated in February, not reconciled elsewhere, adds 50 to
                            // CirculatingCredit for a March reconciliation.
                            if (!cont)
                            {
                                if (posting.Credit.AmountIsNotZero())
                                {
                                    CirculatingCredit += posting.Credit;
                                    CirculatingCreditRows.Add(new RpPostingAndTransRow(posting));
                                }
                                else
                                {
                                    CirculatingDebit += posting.Debit;
                                    CirculatingDebitRows.Add(new RpPostingAndTransRow(posting));
                                }
                            }
                        }
                    }
                }
            }

        }
        #endregion Methods
    }

    /// <summary>
    /// Trust variant that adds per-matter trust totals and a conformity flag on top of the base
    /// figures.
    /// </summary>
    public class RpTrustConciliation : RpGLConciliation
    {
        #region Constructor / Destructor / Initialization
        public RpTrustConciliation(GLConciliation conciliation)
            : base(conciliation)
        {
        }

        /// <summary>
        /// The base load runs first so that BookFinalBalance is set before the comparison at the
        /// end.
        /// </summary>
        protected override void LoadData(GLConciliation conciliation)
        {
            base.LoadData(conciliation);

            Dictionary<int, RpTrustConcilDetails> sumAmount = new Dictionary<int, RpTrustConcilDetails>();

            SubLedgerTransactionCollection colTransAmts = new SubLedgerTransactionCollection(conciliation.Context);
            Criteria critTransAmts = new Criteria();
            // Selects trust-type sub-ledger transactions whose main account is the reconciled
            // account and whose date is on or before EndDate, with no lower date bound, so each
            // matter's total is a cumulative balance.
            critTransAmts.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransType, BTSubLedgerTransaction.TrustTransactionTypes, Criterion.Operators.In), Criteria.LogicalOperartors.And);
            critTransAmts.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.MainAccountId, conciliation.AccountId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            critTransAmts.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransDate, conciliation.EndDate, Criterion.Operators.LessThanOrEqual), Criteria.LogicalOperartors.And);
            colTransAmts.Load(critTransAmts);

            RpTrustConcilDetails saDetails = null;
            // OfType keeps only TrustTransaction instances. A matter's first transaction seeds its
            // row, and later ones add their amounts and move LastDate forward. Example: net
            // amounts of 100 and then -40 for one matter (TotalTransAmount minus TotalPayAmount)
            // give a Total of 60.
            foreach(TrustTransaction trans in colTransAmts.OfType<TrustTransaction>())
            {
                if (!sumAmount.TryGetValue(trans.MatterId, out saDetails))
                {
                    saDetails = new RpTrustConcilDetails(trans);
                    sumAmount[trans.MatterId] = saDetails;
                }
                else
                {
                    saDetails.Fee += trans.MntFee;
                    saDetails.Settlement += trans.MntSettlement;
                    saDetails.Total += trans.TotalTransAmount - trans.TotalPayAmount;
                    // A missing transaction date counts as DateTime.MinValue, so it never moves
                    // LastDate later.
                    if (saDetails.LastDate < trans.TransDate.GetValueOrDefault())
                        saDetails.LastDate = trans.TransDate.GetValueOrDefault();
                }
            }

            AmountDetails = sumAmount.Values.ToList();

            // True when the sum of the matter totals differs from the final book balance by
            // AmountNotEqual; with no trust transactions the sum is zero.
            NotConform = AmountDetails.Sum(x => x.Total).AmountNotEqual(BookFinalBalance);
        }

        #endregion Constructor / Destructor / Initialization
        #region Properties

        public bool NotConform { get; set; }

        public List<RpTrustConcilDetails> AmountDetails { get; set; }


        #endregion
    }

    /// <summary>
    /// One row per matter in the trust report, holding running fee, settlement and net amounts plus
    /// matter details exposed through forwarding properties.
    /// </summary>
    public class RpTrustConcilDetails
    {
        #region Constructor / Destructor / Initialization
        public RpTrustConcilDetails(TrustTransaction data)
        {
            // Matter details come from the cached lookup, which is passed both the transaction's
            // context and an unrestricted context obtained from the permission manager.
            Matter = RpMatterInfos.CreateWithCache(data.MatterId, data.Context, Singleton<PermissionManager>.Instance.GetUnrestrictedContext(data.Context));
            Fee = data.MntFee;
            Settlement = data.MntSettlement;
            // Net trust amount: the transaction total minus the payment total; RpTrustConciliation
            // adds later transactions for the same matter the same way.
            Total = data.TotalTransAmount - data.TotalPayAmount;
            LastDate = data.TransDate.GetValueOrDefault();
        }
        #endregion Constructor / Destructor / Initialization

        #region Properties
        public RpMatterInfos Matter { get; set; }
        /// <summary>
        /// These Matter-prefixed properties read the current Matter object on every access rather
        /// than copying its values at construction.
        /// </summary>
        public int MatterMatterId
        {
            get { return Matter.MatterId; }
        }

        public string MatterMatterNumber
        {
            get { return Matter.MatterNumber; }
        }

        public DateTime? MatterOpenDate
        {
            get { return Matter.OpenDate; }
        }

        public DateTime? MatterEndDate
        {
            get { return Matter.EndDate; }
        }

        public int MatterClientId
        {
            get { return Matter.ClientId; }
        }

        public string MatterClientName
        {
            get { return Matter.ClientName; }
        }

        public string MatterClientNumber
        {
            get { return Matter.ClientNumber; }
        }

        public string MatterClientPhone
        {
            get { return Matter.ClientPhone; }
        }

        public int MatterERDId
        {
            get { return Matter.ERDId; }
        }

        public string MatterERDName
        {
            get { return Matter.ERDName; }
        }

        public int MatterERCId
        {
            get { return Matter.ERCId; }
        }
        public string MatterERCName
        {
            get { return Matter.ERCName; }
        }

        public string MatterMatterDescription
        {
            get { return Matter.MatterDescription; }
        }

        public string MatterMatterType
        {
            get { return Matter.MatterType; }
        }

        public string MatterPriceMode
        {
            get { return Matter.PriceMode; }
        }

        public int MatterPriceModeSystemId
        {
            get { return Matter.PriceModeSystemId; }
        }

        public decimal MatterFlatRateAmount
        {
            get { return Matter.FlatRateAmount; }
        }

        public List<RpNoteRow> MatterNotes
        {
            get { return Matter.Notes; }
        }

        public string MatterMatterState
        {
            get { return Matter.MatterState; }
        }

        public int MatterInfoBureauId
        {
            get { return Matter.InfoBureauId; }
        }

        public string MatterInfoBureauIdentifiant
        {
            get { return Matter.InfoBureauIdentifiant; }
        }

        public decimal Fee { get; set; }

        public decimal Settlement { get; set; }

        public decimal Total { get; set; }

        public DateTime LastDate { get; set; }

        #endregion
    }

}
