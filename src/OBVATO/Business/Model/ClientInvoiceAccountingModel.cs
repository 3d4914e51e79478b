/*
 * Presents a client invoice, held as a ClientTransaction with a linked GLTransaction, as an
 * editable list of credit lines plus two tax amounts, and rebuilds the accounting entry from them
 * on validation. When a stored transaction is attached, StripPostings takes the receivable debit
 * and the tax credits out of the visible lines and keeps the tax credits as the TPS and TVQ
 * amounts. The before-tax total and both tax amounts are cached in nullable fields that posting
 * edits reset, so the next read recomputes them from the client's tax group. Save calls SetTaxes
 * and IsValid. IsValid stores the taxes and fees, then calls AccountingFromTheInvoice, which
 * clears the GL postings and writes a receivable debit for the taxed total, one credit per
 * non-zero line and one credit per non-zero tax amount.
 */
using OBVATO.Classes;
using OBVATO.Classes.Extensions;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Core.MetaData;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace OBVATO.Business.Model
{
    public class ClientInvoiceAccountingModel : BusinessObjectModel
    {
        #region Fields

        /// <summary>
        /// Built once on the first read of ClientCard and reused afterwards.
        /// </summary>
        private ClientModel m_ClientCard;
        private FinancialSummaryModel m_Summary;

        /// <summary>
        /// Null means not yet known, and the getters then compute the amount with CalculateTaxes.
        /// TPS holds the GST or HST amount; TVQ holds the other tax.
        /// </summary>
        private decimal? m_TPSTaxAmount;
        private decimal? m_TVQTaxAmount;
        private decimal? m_TotalBeforeTax;

        /// <summary>
        /// Chosen by IntitializeTaxes from the client's tax group: the first GST or HST tax and the
        /// first other tax. Both stay null for tax rebate entries or when no group applies.
        /// </summary>
        private Tax m_TPSTax;
        private Tax m_TVQTax;
        private ClientTransaction m_ClientTransaction;
        private GLTransaction m_GLTransaction;

        /// <summary>
        /// Wraps the GL postings. Its event handlers are attached on creation, removed in
        /// DetachData, and removed for a while in StripPostings.
        /// </summary>
        private PostingCollectionModel m_Postings;

        /// <summary>
        /// When set, AccountingFromTheInvoice books the invoice as fully paid with a zero balance.
        /// </summary>
        private bool m_IncludePayment;

        #endregion

        #region Constructor

        public ClientInvoiceAccountingModel(SubLedgerTransaction transaction) : base(transaction)
        {
            // Defaults apply only to new transactions, and tracking is paused so they don't mark
            // the record dirty.
            if (transaction.IsNew)
            {
                transaction.Tracker.Pause();
                TransMode = SubLedgerTransactionMode.Billing;
                if (!transaction.TransDate.HasValue)
                    transaction.TransDate = DateTime.Today;

                if (transaction.ActorRef == null)
                {
                    // With no actor given, the matter's client or supplier becomes the actor; with
                    // no matter, the actor stays null.
                    var intervenor = transaction.MatterRef != null ? BTIntervenor.GetClientOrSupplier(transaction.MatterRef) : null;
                    if (intervenor != null)
                    {
                        transaction.ActorRef = intervenor.Actor;
                    }
                }
                transaction.Tracker.Resume();
            }

            // Runs for new and stored transactions alike. It reads GLTransactionRef, which creates
            // a GL transaction when none is linked yet.
            IntitializeTaxes();
        }
        #endregion

        #region Public Properties
        public override bool IsDirty
        {
            get
            {
                // The GL transaction counts only when both its own flag and its tracker report
                // changes; the tax amount setters raise the flag.
                return base.IsDirty ||
                    this.GLTransactionRef != null && this.GLTransactionRef.IsDirty && this.GLTransactionRef.Tracker.IsDirty;
            }
        }
        public TaxGroup ClientTaxGroup
        {
            get
            {
                // Each read with a client classification resolves the matter again when MatterId
                // is not 0 and looks the group up anew, so the result follows the current matter
                // and classification.
                if (this.ClientCard == null || this.ClientCard.TaxGroupClassificationSelected == null)
                    return null;

                var matter = MatterId != 0 ? Singleton<MatterCreator>.Instance.Create(MatterId, Context) : null;
                return BTTax.GetTaxGroup(matter, this.ClientCard.TaxGroupClassificationId);
            }
        }

        /// <summary>
        /// True when the client's tax group supplied at least one of the two taxes.
        /// </summary>
        public bool AllowAnyTaxes
        {
            get { return this.AllowTPSTaxes || this.AllowTVQTaxes; }
        }

        public bool AllowTPSTaxes
        {
            get { return this.TPSTax != null; }
        }

        public Tax TPSTax { get { return this.m_TPSTax; } }

        public bool AllowTVQTaxes
        {
            get { return this.TVQTax != null; }
        }

        public Tax TVQTax { get { return this.m_TVQTax; } }
        public string ClientName
        {
            // Returns the client's Number, or an empty string when there is no client.
            get { return this.ClientCard == null ? string.Empty : this.ClientCard.Number; }
        }

        private ClientModel ClientCard
        {
            get
            {
                if (this.m_ClientCard == null)
                {
                    // The transaction's actor comes first; otherwise the matter's client is used.
                    // The result is cached even when the actor stays null.
                    var actor = Transaction.ActorRef;
                    if (actor == null && this.MatterRef != null)
                    {
                        Intervenor intervenor = BTIntervenor.GetClient(this.MatterRef);
                        if (intervenor != null)
                            actor = intervenor.Actor;
                    }
                    this.m_ClientCard = new ClientModel(BTActor.GetClientBO(actor, false), actor);
                }
                return this.m_ClientCard;
            }
        }

        public FinancialSummaryModel Summary
        {
            get
            {
                if (this.m_Summary == null)
                {
                    // Created and filled once per model, for the matter id current at the first
                    // read.
                    this.m_Summary = new MatterFinancialSummaryModel(Context, MatterId, false);
                    this.m_Summary.UpdateAmount();
                }
                return this.m_Summary;
            }
        }

        /// <summary>
        /// Like the other pass-through properties below, it writes to the transaction and raises a
        /// change notice only when the value differs.
        /// </summary>
        public DateTime? TransDate
        {
            get { return Transaction.TransDate; }
            set
            {
                if (Transaction.TransDate != value)
                {
                    Transaction.TransDate = value;
                    NotifyPropertyChanged(nameof(TransDate));
                }
            }
        }

        public string InvoiceNumber
        {
            get { return Transaction.Number; }
            set
            {
                if (Transaction.Number != value)
                {
                    Transaction.Number = value;
                    NotifyPropertyChanged(nameof(InvoiceNumber));
                }
            }
        }

        public string Description
        {
            get { return Transaction.Description; }
            set
            {
                if (Transaction.Description != value)
                {
                    Transaction.Description = value;
                    NotifyPropertyChanged(nameof(Description));
                }
            }
        }

        public string Reference
        {
            // Reading GLTransactionRef creates and links a GL transaction when the invoice has
            // none.
            get { return GLTransactionRef == null ? string.Empty : GLTransactionRef.Reference; }
            set
            {
                if (GLTransactionRef == null)
                    return;

                if (GLTransactionRef.Reference != value)
                {
                    GLTransactionRef.Reference = value;
                    NotifyPropertyChanged(nameof(Reference));
                }
            }
        }

        public SubLedgerTransactionMode TransMode
        {
            get
            {
                return Transaction.TransMode;
            }
            set
            {
                if (Transaction.TransMode != value)
                {
                    Transaction.TransMode = value;
                    NotifyPropertyChanged(nameof(TransMode));
                }
            }
        }

        public int MatterId
        {
            get { return Transaction.MatterId; }
            set
            {
                if (Transaction.MatterId != value)
                {
                    Transaction.MatterId = value;
                    NotifyPropertyChanged(nameof(MatterId));
                }
            }
        }

        public Matter MatterRef
        {
            get { return Transaction.MatterRef; }
        }

        public PostingCollectionModel Postings
        {
            get
            {
                // Built on the first read once a GL transaction exists; the handlers keep the
                // cached totals in step with line edits.
                if (this.m_Postings == null && GLTransactionRef != null)
                {
                    this.m_Postings = new PostingCollectionModel(GLTransactionRef.Postings, GLTransactionRef.Id);
                    this.m_Postings.CollectionItemModified += new CollectionItemModifiedEventHandler(m_Postings_CollectionItemModified);
                    this.m_Postings.CollectionChanged += Postings_CollectionChanged;
                }

                return this.m_Postings;
            }
        }

        public decimal? TPSTaxAmount
        {
            get
            {
                // A null cache means the amount must be recomputed from the tax group. A stored or
                // manually set value is kept until posting changes reset it.
                if (!this.m_TPSTaxAmount.HasValue)
                    this.m_TPSTaxAmount = CalculateTaxes();

                return this.m_TPSTaxAmount;
            }
            set
            {
                if (this.m_TPSTaxAmount != value)
                {
                    this.m_TPSTaxAmount = value;
                    // Marks the GL transaction changed so that IsDirty can report a manual tax
                    // edit.
                    GLTransactionRef.IsDirty = true;
                    NotifyPropertyChanged(nameof(TPSTaxAmount));
                    NotifyPropertyChanged(nameof(TotalWithTax));
                }
            }
        }

        public decimal? TVQTaxAmount
        {
            get
            {
                if (!this.m_TVQTaxAmount.HasValue)
                    this.m_TVQTaxAmount = CalculateTaxes(false);

                return this.m_TVQTaxAmount;
            }
            set
            {
                if (this.m_TVQTaxAmount != value)
                {
                    this.m_TVQTaxAmount = value;
                    GLTransactionRef.IsDirty = true;
                    NotifyPropertyChanged(nameof(TVQTaxAmount));
                    NotifyPropertyChanged(nameof(TotalWithTax));
                }
            }
        }

        public decimal TotalWithTax
        {
            // Both tax getters fill their caches first, so Value is set by the time it is read.
            // Example: lines of 200 and 300 with TPS 25 and TVQ 49.88 give 574.88.
            get { return this.TotalBeforeTax + this.TPSTaxAmount.Value + this.TVQTaxAmount.Value; }
        }

        public decimal TotalBeforeTax
        {
            get
            {
                if (!this.m_TotalBeforeTax.HasValue)
                    this.m_TotalBeforeTax = this.Postings != null ? this.Postings.Sum(x => x.AsCredit) : 0;
                return this.m_TotalBeforeTax.Value;
            }
        }

        public decimal CustomersReturn
        {
            // Always equals TotalBeforeTax.
            get { return this.TotalBeforeTax; }
        }

        void m_Postings_CollectionItemModified(object sender, CollectionItemModifiedEventArgs e)
        {
            // Only amount changes matter here; other edits, such as an account or a description,
            // keep the caches.
            if (e.PropertyName == "Debit" || e.PropertyName == "AsDebit" || e.PropertyName == "Credit" || e.PropertyName == "AsCredit")
            {
                // Resetting all three forces the next read to recompute the total and then both
                // taxes from it, which replaces any manual tax amount.
                this.m_TPSTaxAmount = null;
                this.m_TVQTaxAmount = null;
                this.m_TotalBeforeTax = null;

                NotifyPropertyChanged(nameof(TPSTaxAmount));
                NotifyPropertyChanged(nameof(TVQTaxAmount));
                NotifyPropertyChanged(nameof(TotalBeforeTax));
                NotifyPropertyChanged(nameof(TotalWithTax));
                NotifyPropertyChanged(nameof(CustomersReturn));
                NotifyPropertyChanged("UnallocatedValue");
            }
        }

        void Postings_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Adding or removing lines clears the total. Removing a line that has an amount
            // clears the cached tax amounts too; an empty line removed, or a line added (then
            // given its amount), keeps them.
            if (e.Action != NotifyCollectionChangedAction.Move && e.OldItems != null && e.OldItems.Cast<PostingCollectionItemModel>().Any(x => x.AsCredit.AmountIsNotZero()))
            {
                this.m_TPSTaxAmount = null;
                this.m_TVQTaxAmount = null;
            }
            this.m_TotalBeforeTax = null;

            // Notices go out even when the tax caches are kept, so bound views reread every total.
            NotifyPropertyChanged(nameof(TPSTaxAmount));
            NotifyPropertyChanged(nameof(TVQTaxAmount));
            NotifyPropertyChanged(nameof(TotalBeforeTax));
            NotifyPropertyChanged(nameof(TotalWithTax));
            NotifyPropertyChanged(nameof(CustomersReturn));
            NotifyPropertyChanged("UnallocatedValue");
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns the linked GL transaction, creating one through GLTransactionRef if needed.
        /// </summary>
        public GLTransaction GetTransaction()
        {
            return this.GLTransactionRef;
        }

        /// <summary>
        /// Tells whether the transaction number can be modified from standard processes.
        /// <para>When allowed, the transaction number must be assigned manually.</para>
        /// </summary>
        public bool CanEditTransaction
        {
            // && binds tighter than ||. A new invoice is always editable; otherwise it needs no
            // check number and BTSubLedgerTransaction's approval.
            get { return this.IsNew || (Transaction.Check == null || string.IsNullOrEmpty(Transaction.Check.Number)) && BTSubLedgerTransaction.CanEditTransaction(Transaction); }
        }

        public string GLTransactionNumber
        {
            get { return this.GLTransactionRef != null ? this.GLTransactionRef.Number : string.Empty; }
        }

        #endregion

        #region Overrides
        protected override void AttachData()
        {
            base.AttachData();

            // Only stored transactions have a rebuilt entry whose receivable and tax lines must be
            // taken out of the editable list.
            if (!IsNew && Transaction != null)
            {
                StripPostings();
            }
            NotifyPropertyChanged();
        }

        /// <summary>
        /// Turns a saved entry back into editable lines. The receivable debit and the tax credits
        /// leave the list, and the tax credits become the cached TPS and TVQ amounts.
        /// </summary>
        public void StripPostings()
        {
            if (this.Postings.Count() == 0)
                return;

            var arAccountID = GetReceivableSystemAccountId(); // Might not exist

            // The handlers are removed so the removals below don't reset the tax amounts being
            // read from the tax lines. The GL tracker is paused so stripping doesn't count as a
            // change.
            GLTransactionRef.Tracker.Pause();
            Postings.CollectionItemModified -= new CollectionItemModifiedEventHandler(m_Postings_CollectionItemModified);
            Postings.CollectionChanged -= Postings_CollectionChanged;

            // Only the first line is tested for the receivable account, because
            // AccountingFromTheInvoice applies the receivable debit before any credit. When that
            // account doesn't exist, the id compared is 0.
            var postingReceivable = this.Postings.First();
            if (postingReceivable.AccountId == arAccountID.GetValueOrDefault())
            {
                this.Postings.Remove(postingReceivable);
            }
            if (Transaction.Taxes != null)
            {
                // Iterates a copy because lines are removed during the loop. A line is a tax line
                // when its account is the received account of one of the stored taxes, other than
                // a no-tax one.
                foreach (var posting in this.Postings.ToList())
                {
                    var taxDetails = Transaction.Taxes.Taxes.FirstOrDefault(x =>
                    {
                        var tax = x.GetTax(this.Context);
                        return tax?.ReceivedGLAccountId == posting.AccountId && tax.SystemId != TaxSystemId.NoTax;
                    });
                    if (taxDetails != null)
                    {
                        this.Postings.Remove(posting);
                        // GST or HST credits become the TPS amount and the rest become the TVQ
                        // amount; with several lines of one kind, the last one read wins.
                        if (BTTax.IsGSTOrHST(taxDetails.GetTax(this.Context).SystemId))
                        {
                            this.m_TPSTaxAmount = posting.AsCredit;
                        }
                        else
                        {
                            this.m_TVQTaxAmount = posting.AsCredit;
                        }
                    }
                }
            }

            Postings.CollectionItemModified += new CollectionItemModifiedEventHandler(m_Postings_CollectionItemModified);
            Postings.CollectionChanged += Postings_CollectionChanged;
            GLTransactionRef.Tracker.Resume();
        }

        protected override void DetachData()
        {
            base.DetachData();
            // Clearing these makes the next read pick up the newly attached data and its GL
            // transaction.
            m_ClientTransaction = null;
            m_GLTransaction = null;

            if (this.m_Postings != null)
            {
                // The handlers are removed before the model is dropped, so the old collection
                // stops resetting this model's caches.
                this.m_Postings.CollectionItemModified -= new CollectionItemModifiedEventHandler(m_Postings_CollectionItemModified);
                this.m_Postings.CollectionChanged -= Postings_CollectionChanged;
            }
            m_Postings = null;
        }

        public override Status Save()
        {
            // Empty lines are dropped before taxes and totals are taken from the list.
            Postings.ClearEmptyItems();
            SetTaxes();

            // IsValid also rebuilds the GL postings and fee totals, so a failed validation still
            // leaves the entry rebuilt; Save then returns Warning without saving.
            if (!IsValid())
                return Status.Warning;

            GLTransactionRef.Description = BTSubLedgerTransaction.GetGLEntryDescription(Transaction, false);
            // The main account is taken from the first GL posting, which is the receivable debit
            // that AccountingFromTheInvoice applies first.
            Transaction.MainAccountId = GLTransactionRef.Postings.First().AccountId;
            Status Result = base.Save();

            NotifyPropertyChanged();

            return Result;
        }

        public override bool IsValid()
        {
            // Trackers are paused while the date, taxes, fees and postings are recalculated, so
            // these derived updates don't count as edits.
            GLTransactionRef.Tracker.Pause();
            Transaction.Tracker.Pause();

            GLTransactionRef.TransDate = Transaction.TransDate;

            // Update client taxes
            SetTaxes();

            // Compute the overall expenses sum but ignore tax reimbursement.
            // We need the previous overall expenses invoiced minus BTR.
            InfoBureau currentIB = this.Context.GetCurrentInfoBureau();
            int? currentIBID = null;
            if (currentIB != null)
            {
                currentIBID = currentIB.Id;
            }
            // Lines on these two system accounts of the current info bureau count as outlays.
            int[] outlaySystemAccountsIds = {
                BTGL.GetSystemAccountId(Context, 404, currentIBID),
                BTGL.GetSystemAccountId(Context, 405, currentIBID),
            };
            var outlaySum = this.Postings.Where(x => outlaySystemAccountsIds.Any(y => y == x.AccountId)).Sum(x => x.AsCredit);
            // Example: lines totalling 1000 with 150 on outlay accounts give 850 in fees and 150
            // in outlays.
            decimal totalHT = this.TotalBeforeTax - outlaySum;

            // Transaction.Taxes is set by SetTaxes above; with no client tax group it can stay
            // null here, and no tax details are passed.
            Transaction.SetFees(totalHT, outlaySum, Transaction.Taxes?.Taxes, null);

            // Update postings
            AccountingFromTheInvoice();

            GLTransactionRef.Tracker.Resume();
            Transaction.Tracker.Resume();

            // Both the base rules and the posting collection must pass.
            bool Result = base.IsValid();

            if (!Postings.IsValid())
            {
                Result = false;
            }
            
            return Result;
        }

        protected override void FillErrorMsg(List<string> errors, int errorLevel = 0)
        {
            // Posting errors are listed under the base messages with this indent and bullet.
            const string prefix = "      • ";
            base.FillErrorMsg(errors, errorLevel);
            // Validate postings
            errors.Add(Postings.GetCollectionErrorMsg(Postings.Name, prefix, errorLevel));
        }

        public void ValidatePostings(ValidationResult result)
        {
            // Validate that a reserved account is not present
            var carAccount = BTGL.GetSystemAccount(Context, 103);
            // A line on the receivable system account is refused outright, since the rebuilt entry
            // adds that account itself, and no further checks run.
            if (carAccount != null && this.Postings.Any(x => x.AccountId == carAccount.Id))
            {
                result.ErrorMessage = string.Format(ModelStrings.ErrAccountingInvoiceCAR, carAccount.Number);
                return;
            }

            var reservedAccounts = BTGL.GetReservedAccountIds(Context);
            // Only changed lines are checked, so reserved accounts already saved on the entry
            // pass.
            var invalidAccounts = Postings.Where(x => x.IsDirty && reservedAccounts.Contains(x.AccountId));

            if (invalidAccounts.Any())
            {
                result.ErrorMessage = string.Format(ModelStrings.ErrTransReservedAccount, string.Join(", ", invalidAccounts.Select(x => x.AccountNumber)));

                // With the reserved-account permission the message gets level 1 instead of 0.
                if (Singleton<PermissionManager>.Instance.HasAccess(FeatureIds.LedgerUseReservedAccount, 1, Context))
                {
                    result.ErrorLevel = 1;
                }
                else
                {
                    result.ErrorLevel = 0;
                }
            }

            // Validate the postings through the entity itself
            GLTransactionRef.ValidatePostings(result);
        }
        #endregion

        #region Internal Properties

        internal ClientTransaction Transaction
        {
            get
            {
                if (this.m_ClientTransaction == null)
                {
                    // Null when the attached data isn't a ClientTransaction.
                    this.m_ClientTransaction = Data as ClientTransaction;
                }
                return this.m_ClientTransaction;
            }
        }
        internal GLTransaction GLTransactionRef
        {
            get
            {
                if (this.m_GLTransaction == null)
                {
                    // A missing GL transaction is created with the transaction's tracker paused
                    // and its own tracker cleared, so linking it doesn't make either one look
                    // edited.
                    if (Transaction.GLTransactionRef == null)
                    {
                        // No tracking yet
                        Transaction.Tracker.Pause();

                        // Let's create a new one
                        Transaction.GLTransactionRef = new GLTransaction(this.Context);
                        Transaction.GLTransactionRef.TransType = GLTransactionType.ClientInvoice;

                        Transaction.GLTransactionRef.Tracker.Clear();
                        Transaction.Tracker.Resume();
                    }
                    // Cached until DetachData clears it.
                    this.m_GLTransaction = Transaction.GLTransactionRef;
                }
                return this.m_GLTransaction;
            }
        }

        #endregion

        #region Public Methods

        public decimal CalculateTaxes(bool isTPS = true)
        {
            // Returns 0 when there is nothing to tax, no client or tax group, a group of no-tax
            // type, no date, or a tax rebate entry.
            if (this.TotalBeforeTax == 0 || this.ClientCard == null || this.ClientTaxGroup == null || this.ClientTaxGroup.Type == null || this.ClientTaxGroup.Type.SystemId == TaxGroupTypeId.NoTax || !TransDate.HasValue || (GLTransactionRef != null && GLTransactionRef.TransType == GLTransactionType.TaxRebateAmount))
                return 0;

            var taxGroup = this.ClientTaxGroup;
            // The group computes every tax at once; only the first detail of the requested kind is
            // used.
            var taxes = taxGroup.Compute(this.TotalBeforeTax, TransDate.Value);
            TaxDetails computedTax = null;
            if (isTPS)
                computedTax = taxes.FirstOrDefault(x => BTTax.IsGSTOrHST(x.GetTax(this.Context).SystemId));
            else
                computedTax = taxes.FirstOrDefault(x => !BTTax.IsGSTOrHST(x.GetTax(this.Context).SystemId));

            if (computedTax == null)
                return 0;

            return computedTax.ComputedTax.AsAmount();
        }

        private void AccountingFromTheInvoice()
        {
            // The entry is rebuilt from scratch on each call, so earlier postings, including the
            // receivable and tax lines, are replaced.
            GLTransactionRef.Postings.Clear();

            // Debit the receivable account, client account
            GLTransactionRef.ApplyAmount(103, this.Transaction.MatterRef.InfoBureauId, this.TotalWithTax, GLBalanceKind.Debit);

            // Credit the normal postings
            foreach (PostingCollectionItemModel postingItemModel in this.Postings.Where(x => x.AsCredit.AmountIsNotZero()))
            {
                GLTransactionRef.ApplyAmount(postingItemModel.Posting.AccountRef,
                  postingItemModel.AsCredit,
                  GLBalanceKind.Credit);
            }

            // If we have a specific description, attach it back to the GLEntry since
            // the entry is rebuilt each time
            foreach (PostingCollectionItemModel postingItemModel in this.Postings)
            {
                if (!string.IsNullOrEmpty(postingItemModel.Posting.EditedAccountDescription))
                {
                    // Matches by account and amounts; with several identical lines, only the first
                    // GL posting found gets a description.
                    var glPosting = this.GLTransactionRef.Postings.FirstOrDefault(x => x.Debit == postingItemModel.Debit
                    && x.Credit == postingItemModel.Credit
                    && x.AccountId == postingItemModel.AccountId);
                    if (glPosting != null)
                    {
                        glPosting.EditedAccountDescription = postingItemModel.AccountDescription;
                    }
                }
            }


            // Each non-zero tax amount is credited to its tax's received account.
            if (this.m_TPSTax != null && this.m_TPSTax.ReceivedGLAccount != null && this.TPSTaxAmount.GetValueOrDefault().AmountIsNotZero())
                GLTransactionRef.ApplyAmount(this.m_TPSTax.ReceivedGLAccount, TPSTaxAmount.Value, GLBalanceKind.Credit);

            if (this.m_TVQTax != null && this.m_TVQTax.ReceivedGLAccount != null && this.TVQTaxAmount.GetValueOrDefault().AmountIsNotZero())
                GLTransactionRef.ApplyAmount(this.m_TVQTax.ReceivedGLAccount, TVQTaxAmount.Value, GLBalanceKind.Credit);

            // Update the transaction balance
            Transaction.TotalTransAmount = this.TotalWithTax;
            if (m_IncludePayment)
            {
                Transaction.TotalPayAmount = this.TotalWithTax;
                Transaction.Balance = 0;
            }
            else
                Transaction.Balance = this.TotalWithTax;
        }

        private void ValidateTaxSystemAccount(ValidationResult result)
        {
            // Applies only to new invoices with a client tax group; an invalid group configuration
            // sets the error message.
            if (IsNew && this.ClientCard != null && this.ClientTaxGroup != null)
            {
                if (!this.ClientTaxGroup.ConfigIsValid())
                {
                    result.ErrorMessage = ModelStrings.ErrNeedConfigSystemTaxAccount;
                }
            }
        }

        private void SetTaxes()
        {
            // With no client tax group, the stored taxes are left unchanged.
            if (this.ClientTaxGroup != null)
            {
                var taxGroup = this.ClientTaxGroup;
                // TransDate.Value requires a date to be set at this point.
                var taxes = taxGroup.Compute(this.TotalBeforeTax, TransDate.Value);
                if (taxes != null)
                {
                    foreach(var tax in taxes)
                    {
                        // The computed amounts are overwritten with the model's current TPS and
                        // TVQ amounts, so manual tax edits are saved rather than the group's
                        // computation; a missing amount is recomputed first.
                        tax.ComputedTax = BTTax.IsGSTOrHST(tax.GetTax(Context).SystemId) ? this.TPSTaxAmount.GetValueOrDefault() : this.TVQTaxAmount.GetValueOrDefault();
                    }

                    // Tax rebate entries keep Transaction.Taxes as SetTaxRebateGLTransactionType
                    // left it.
                    if (this.GLTransactionRef.TransType != GLTransactionType.TaxRebateAmount)
                        Transaction.Taxes = new TaxDetailsList
                        {
                            Taxes = taxes.ToObservableItemCollection()
                        };
                }
            }
        }

        private int? GetReceivableSystemAccountId()
        {
            // System account 103 is looked up for the matter's info bureau, so a matter is
            // required.
            var account = BTGL.GetSystemAccount(Context, 103, Transaction.MatterRef.InfoBureauId);
            if (account == null)
                return null;
            return account.Id;
        }

        #endregion

        #region Private Methods

        private void IntitializeTaxes()
        {
            this.m_TPSTax = null;
            this.m_TVQTax = null;

            // Tax rebate posting won't contain any taxes
            if (this.GLTransactionRef != null && this.GLTransactionRef.TransType == GLTransactionType.TaxRebateAmount)
                return;

            // Only the first GST or HST tax and the first other tax in the group are kept, so a
            // group with more taxes of one kind posts only those two.
            if (this.ClientCard != null && this.ClientTaxGroup != null)
            {
                var taxGroup = this.ClientTaxGroup;

                var tpsGroupItem = taxGroup.Taxes.FirstOrDefault(x => BTTax.IsGSTOrHST(x.Tax.SystemId));
                if (tpsGroupItem != null)
                {
                    this.m_TPSTax = tpsGroupItem.Tax;
                }

                var tvqGroupItem = taxGroup.Taxes.FirstOrDefault(x => !BTTax.IsGSTOrHST(x.Tax.SystemId));
                if (tvqGroupItem != null)
                {
                    this.m_TVQTax = tvqGroupItem.Tax;
                }
            }
            // Stored invoices seed the cached amounts from their saved tax details, so reads
            // return the saved amounts instead of recomputing. A kind with no saved detail stays
            // null and is computed on read.
            if (!((BusinessObject)Transaction).IsNew)
            {
                if (this.Transaction.Taxes == null || this.Transaction.Taxes.Taxes == null) return;

                var taxTPS = this.Transaction.Taxes.Taxes.FirstOrDefault(x => BTTax.IsGSTOrHST(x.GetTax(Context).SystemId));
                if (taxTPS != null) m_TPSTaxAmount = taxTPS.ComputedTax;

                var taxTVQ = this.Transaction.Taxes.Taxes.FirstOrDefault(x => !BTTax.IsGSTOrHST(x.GetTax(Context).SystemId));
                if (taxTVQ != null) m_TVQTaxAmount = taxTVQ.ComputedTax;
            }
        }

        public void SetTaxRebateGLTransactionType()
        {
            // Switches the entry to the tax rebate type with tracking paused and drops the stored
            // taxes. Cached tax amounts remain until posting changes reset them; after that,
            // CalculateTaxes gives 0.
            GLTransactionRef.Tracker.Pause();
            Transaction.Tracker.Pause();

            GLTransactionRef.TransType = GLTransactionType.TaxRebateAmount;
            Transaction.Taxes = null;

            GLTransactionRef.Tracker.Resume();
            Transaction.Tracker.Resume();
        }
        #endregion
    }
}
