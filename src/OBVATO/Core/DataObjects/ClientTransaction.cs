/*
 * Models a client fee and disbursement sub-ledger transaction that stores regular and judicial fee
 * and outlay amounts, tax details, a payor list and lazily loaded distribution and
 * trust-withdrawal collections. SetFees is the single path that derives the before-tax amount, tax
 * total, transaction total, balance and paid flag from the raw amounts, and Void zeroes everything
 * through it. Balance queries start from these stored amounts and subtract or add applied details
 * loaded through the data layer, optionally narrowed to one payer. DoSave fills in a default payor
 * for invoice-like types before the base save, and ValidateAmount checks that the derived totals
 * still agree with their parts.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Filter;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// This class allow modelling of client transaction. Primarily fees and disbursement.  This class is highly specialized, and is directly linked to access layer to
    /// provide high performance.
    /// </summary>
    public class ClientTransaction : SubLedgerTransaction
    {
        #region Fields
        /// <summary>
        /// Filled on the first read of Log and reused afterwards.
        /// </summary>
        Logger m_logger = null;

        /// <summary>
        /// Distribution rows keyed by this transaction's TransactionId; created in Initialize, so
        /// Distribution cannot be read before Initialize has run.
        /// </summary>
        LazyBusinessObjectCollection<SubLedgerDistributionCollection> m_Distribution;
        /// <summary>
        /// Invoice trust withdrawals keyed by InvoiceId; created in Initialize alongside
        /// m_Distribution.
        /// </summary>
        LazyBusinessObjectCollection<InvoiceTrustWithdrawalCollection> m_InvoiceTrustWithdrawals;

        #endregion

        #region Constructor / Destructor

        /// <summary>
        /// Chains to the id constructor with an internal id of 0.
        /// </summary>
        public ClientTransaction(Context context = null) : this(0, context) { }
        public ClientTransaction(int internalId, Context context = null) : base(internalId, context) { }

        /// <summary>
        /// Builds the transaction from an existing attribute collection, handing it to the base
        /// class.
        /// </summary>
        public ClientTransaction(OBVATO.Core.DataAccess.JCAttributeCollection attributes, Context context = null) : base(attributes, context) { }

        #endregion

        #region Properties

        private Logger Log
        {
            get
            {
                if (m_logger == null)
                { m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.ClientTransaction"); }
                return m_logger;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Splits the outstanding balance into fees, outlays, non-GST/HST taxes (tax1) and GST/HST
        /// taxes (tax2). Each part starts at the gross amount, then every stored applied detail
        /// touching this transaction adjusts it. Example: fees 100, a detail applied to this
        /// transaction with fee 40 and one sourced from it with fee 10 gives feeBalance 100 - 40 +
        /// 10 = 70. A detail whose Id equals excludeDetailId is left out.
        /// </summary>
        public void GetDetailedBalance(out decimal feeBalance, out decimal outlayBalance, out decimal tax1Balance, out decimal tax2Balance, int excludeDetailId = 0)
        {
            feeBalance = this.AllFees;
            outlayBalance = this.AllDisburse;
            tax1Balance = this.GetComputedTVQTVP();
            tax2Balance = this.GetComputedTPSTVH();
            // A new transaction has no stored id to match, so it returns the gross amounts
            // unchanged.
            if (!this.IsNew)
            {
                AppliedDetailCollection coll = new AppliedDetailCollection(this.Context);
                Criteria crit = new Criteria();
                crit.Add(new Criterion(LedgerEntity.AppliedDetail, AppliedDetailAttributes.SourceId, this.Id, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
                // The Or on this criterion makes the filter match details where this transaction
                // is either the source or the target.
                crit.Add(new Criterion(LedgerEntity.AppliedDetail, AppliedDetailAttributes.AppliedToId, this.Id, Criterion.Operators.Equal), Criteria.LogicalOperartors.Or);
                coll.Load(crit);
                foreach (AppliedDetail ad in coll)
                {
                    if (ad.Id != excludeDetailId)
                    {
                        // A detail whose target is this transaction reduces the balance; one that
                        // matched only through SourceId adds back. A detail with both ids equal to
                        // this Id is subtracted once.
                        if (ad.AppliedToId == this.Id)
                        {
                            feeBalance -= ad.FeeAmount;
                            outlayBalance -= ad.OutlayAmount;
                            tax1Balance -= ad.Tax1Amount;
                            tax2Balance -= ad.Tax2Amount;
                        }
                        else
                        {
                            feeBalance += ad.FeeAmount;
                            outlayBalance += ad.OutlayAmount;
                            tax1Balance += ad.Tax1Amount;
                            tax2Balance += ad.Tax2Amount;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Calcule du solde du payeur
        /// </summary>
        /// <param name="payerId">The payeur id.</param>
        /// <param name="excludeTransId"></param>
        /// <returns></returns>
        public decimal GetPayerBalance(int payerId, int excludeTransId = 0)
        {
            // Stays zero when payerId is not among Payors.
            decimal outstanding = new decimal();
            // The payor's Amount is this payer's full share of the transaction before any payment.
            var actor = this.Payors.FirstOrDefault(x => x.ActorId == payerId);
            if (actor != null)
            {
                outstanding = actor.Amount;

                Criteria crit;
                AppliedDetailCollection allc = new AppliedDetailCollection(this.Context);
                crit = new Criteria();
                // Loads applied details targeting this transaction; when excludeTransId is
                // positive, details sourced from that transaction are dropped.
                crit.Add(new Criterion(LedgerEntity.AppliedDetail, AppliedDetailAttributes.AppliedToId, Id, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
                if (excludeTransId > 0)
                {
                    crit.Add(new Criterion(LedgerEntity.AppliedDetail, AppliedDetailAttributes.SourceId, excludeTransId, Criterion.Operators.NotEqual), Criteria.LogicalOperartors.And);
                }
                allc.Load(crit);
                // With no applied details the second query is skipped and the payer's full Amount
                // is returned.
                if (allc.Any())
                {
                    // Loads the per-payer splits of those applied details for this payer on this
                    // transaction. Example: payor Amount 500 with splits of 200 and 50 returns
                    // 250.
                    AppliedDetailPayorCollection colc = new AppliedDetailPayorCollection(this.Context);
                    crit = new Criteria();
                    crit.Add(new Criterion(LedgerEntity.AppliedDetailPayor, AppliedDetailPayorAttributes.ActorId, payerId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
                    crit.Add(new Criterion(LedgerEntity.AppliedDetailPayor, AppliedDetailPayorAttributes.TransactionId, Id, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
                    crit.Add(new Criterion(LedgerEntity.AppliedDetailPayor, AppliedDetailPayorAttributes.AppliedDetailId, allc.Select(x => x.Id).ToArray(), Criterion.Operators.In), Criteria.LogicalOperartors.And);
                    colc.Load(crit);
                    foreach (AppliedDetailPayor item in colc)
                    {
                        outstanding -= item.Amount;
                    }
                }
            }
            return outstanding;
        }

        /// <summary>
        /// Provide a mechanism to set fees and outlay. This will recompute total transaction, balance and taxes.
        /// </summary>
        /// <param name="fee"></param>
        /// <param name="outlay"></param>
        /// <param name="taxes"></param>
        public void SetFees(decimal fee, decimal outlay, IEnumerable<OBVATO.Core.MetaData.TaxDetails> taxes, List<Tuple<int, decimal>> taxesAdjustment = null)
        {
            // Passes zero judicial amounts to the full overload.
            SetFees(fee, outlay, decimal.Zero, decimal.Zero, taxes, taxesAdjustment);
        }

        /// <summary>
        /// Rebuilds every derived amount. MntBeforeTax is the sum of the four stored amounts;
        /// MntTotalTax is the sum of ComputedTax plus all adjustments; TotalTransAmount is their
        /// sum. Example: fee 100, outlay 20, computed taxes 6 and 12, one adjustment of 0.05 gives
        /// MntBeforeTax 120, MntTotalTax 18.05 and TotalTransAmount 138.05.
        /// </summary>
        public void SetFees(decimal fee, decimal outlay, decimal fee_judical, decimal outlay_judicial, IEnumerable<OBVATO.Core.MetaData.TaxDetails> taxes, List<Tuple<int, decimal>> taxesAdjustment = null)
        {
            MntFee = fee;
            MntFeeJudicial = fee_judical;
            MntOutlay = outlay;
            MntOutlayJudicial = outlay_judicial;
            MntBeforeTax = MntFee + MntFeeJudicial + MntOutlay + MntOutlayJudicial;

            if (taxes != null)
            {
                MntTotalTax = taxes.Sum(x => x.ComputedTax);
                // Assigning through the Taxes setter moves the change handlers onto the new list.
                this.Taxes = new OBVATO.Core.MetaData.TaxDetailsList
                {
                    Taxes = taxes.ToObservableItemCollection()
                };

                if (taxesAdjustment != null && taxesAdjustment.Any())
                {
                    //Les ajustements de taxes
                    foreach(var tax in this.Taxes.Taxes)
                    {
                        // With no matching TaxId this yields 0, and a zero leaves the tax's
                        // existing Adjustment as it is.
                        decimal adj = taxesAdjustment.Where(x => x.Item1 == tax.TaxId).Select(x => x.Item2).FirstOrDefault();
                        if (adj != 0)
                        {
                            tax.Adjustment = adj;
                        }
                    }
                }
            }
            else
            {
                // Initialization (by default, there are no taxes)
                MntTotalTax = decimal.Zero;
                Taxes = null;
            }

            //Calcul du total
            TotalTransAmount = MntBeforeTax + MntTotalTax;
            
            //Ajustement du total
            if (taxesAdjustment != null && taxesAdjustment.Any())
            {
                // Every adjustment entry is summed, including those whose TaxId matches no tax in
                // the list, and this runs even when taxes is null. Adding the same sum to both
                // amounts keeps TotalTransAmount equal to MntBeforeTax + MntTotalTax for
                // ValidateAmount.
                TotalTransAmount += taxesAdjustment.Sum(x => x.Item2);
                MntTotalTax += taxesAdjustment.Sum(x => x.Item2);
            }
            // The balance is reset to the full total, replacing any earlier reduction; IsPaid is
            // true only when that total is zero.
            this.Balance = this.TotalTransAmount;
            this.IsPaid = this.Balance.AmountIsZero();
        }

        /// <summary>
        /// Zeroes all amounts through SetFees, marks the transaction paid and empties its
        /// distribution before the base void runs.
        /// </summary>
        public override void Void(bool ignoreGLTrans = false)
        {
            this.SetFees(decimal.Zero, decimal.Zero, null, null);
            this.Taxes = null;
            this.IsPaid = true;
            this.Distribution.Clear();
            base.Void(ignoreGLTrans);
        }

        /// <summary>
        /// Sums ComputedTax plus Adjustment over taxes that IsGSTOrHST rejects; returns 0 when
        /// there is no tax list. GetDetailedBalance uses it as tax1.
        /// </summary>
        public decimal GetComputedTVQTVP()
        {
            decimal total = decimal.Zero;
            if (this.Taxes != null && this.Taxes.Taxes != null)
            {
                foreach (var tax in this.Taxes.Taxes.Where(x => !BusinessTools.Ledger.BTTax.IsGSTOrHST(x, this.Context)))
                {
                    total += tax.ComputedTax + tax.Adjustment;
                }
            }
            return total;
        }

        /// <summary>
        /// Uses the same predicate without negation, so together with GetComputedTVQTVP each tax in
        /// the list is counted exactly once.
        /// </summary>
        public decimal GetComputedTPSTVH()
        {
            decimal total = decimal.Zero;
            if (this.Taxes != null && this.Taxes.Taxes != null)
            {
                foreach (var tax in this.Taxes.Taxes.Where(x => BusinessTools.Ledger.BTTax.IsGSTOrHST(x, this.Context)))
                {
                    total += tax.ComputedTax + tax.Adjustment;
                }
            }
            return total;
        }
        #endregion

        #region Event Handlers

        #endregion

        #region Protected methods

        /// <summary>
        /// The base initialization runs first, then the two lazy collections are created with this
        /// transaction's key attributes.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            m_Distribution = CreateLazyDependency<SubLedgerDistributionCollection>(Singleton<SubLedgerDistributionCollectionCreator>.Instance, SubLedgerDistributionAttributes.TransactionId, null);
            m_InvoiceTrustWithdrawals = CreateLazyDependency<InvoiceTrustWithdrawalCollection>(Singleton<InvoiceTrustWithdrawalCollectionCreator>.Instance, InvoiceTrustWithdrawalAttributes.InvoiceId, null);
        }

        protected override void InitializeValidationManager()
        {
            base.InitializeValidationManager();
        }

        /// <summary>
        /// Only Id and delta are passed, so the payment is applied through the data access object
        /// rather than through this object's properties.
        /// </summary>
        internal Status ApplyPaymentAmount(decimal delta)
        {
            var dao = GetDAInstance().CastTo<DASubLedgerTransaction>();
            return dao.ApplyPaymentAmount(this.Id, delta);
        }

        /// <summary>
        /// Attaches only the collection handler for taxes loaded from storage; the Taxes setter
        /// attaches both handlers.
        /// </summary>
        internal override void FinishLoad()
        {
            base.FinishLoad();
            if (this.Taxes != null)
            {
                AddHandler<EventArgs>(this.Taxes.Taxes, "Changed", TaxesPropertyChanged);
            }
        }

        /// <summary>
        /// Override to insert debit / credit entry for invoices and interest accounting transactions
        /// </summary>
        /// <returns></returns>
        public override Status DoSave()
        {
            // Invoice-like types saved with no payor get the matter's client as sole payor for the
            // whole TotalTransAmount. If no client is found, the save goes ahead without a payor.
            if (TransType == SubLedgerTransactionType.Invoice ||
                TransType == SubLedgerTransactionType.Credit ||
                TransType == SubLedgerTransactionType.Interest ||
                TransType == SubLedgerTransactionType.ProvisionalInvoice ||
                TransType == SubLedgerTransactionType.InvoiceAccounting ||
                TransType == SubLedgerTransactionType.CreditAccounting)
            {
                if (!Payors.Any())
                {
                    //On ajoute le 1er client
                    Intervenor client = BusinessTools.BTIntervenor.GetClient(this.MatterRef);
                    if (client != null)
                    {
                        SubLedgerTransactionPayor p = new SubLedgerTransactionPayor(this.Context);
                        p.ActorId = client.ActorId;
                        p.TransactionRef = this;
                        p.Amount = TotalTransAmount;
                        this.Payors.Add(p);
                    }
                }
            }
            return base.DoSave();
        }

        /// <summary>
        /// Runs after the base checks and stops if they failed. Import and migration skip these
        /// rules. If both rules fail, the tax message replaces the fee message.
        /// </summary>
        public override void ValidateAmount(ValidationResult result)
        {
            //On rajoute une validation specifique pour les factures client:
            // (MntFee + MntFeeJudicial + MntOutlay + MntOutlayJudicial)  = AllFeesAndDisburse
            // (MntBeforeTax + TotalTaxe) = TransTotalAmount
            base.ValidateAmount(result);
            if (result.HasError) { return; }

            if (!Context.IsImportOrMigration())
            {
                if (BusinessTools.Ledger.BTSubLedgerTransaction.InvoiceTransactionTypes.Contains(this.TransType))
                {
                    // MntBeforeTax is stored rather than computed, so it must still equal the sum
                    // of the four fee and outlay amounts.
                    if (this.MntBeforeTax != this.AllFeesAndDisburse)
                    {
                        result.ErrorMessage = CoreStrings.ErrLedgerTransBalanceFee;
                    }

                    if (this.TotalTransAmount != this.MntBeforeTax + this.MntTotalTax)
                    {
                        result.ErrorMessage = CoreStrings.ErrLedgerTransBalanceTax;
                    }
                }
            }
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Honoraires sans les taxes
        /// </summary>
        /// <value>The MNT fee.</value>
        public decimal MntFee
        {
            get { return Attributes[ClientTransactionAttributes.MntFee].CastTo<decimal>(); }
            // Values go through AsAmount before being stored; the other amount setters below do
            // the same.
            set { SetAttribute(ClientTransactionAttributes.MntFee, value.AsAmount(), "MntFee"); }
        }

        /// <summary>
        /// Honoraires judiciaires sans les taxes
        /// </summary>
        /// <value>The MNT fee judicial</value>
        public decimal MntFeeJudicial
        {
            get { return Attributes[ClientTransactionAttributes.MntFeeJudicial].CastTo<decimal>(); }
            set { SetAttribute(ClientTransactionAttributes.MntFeeJudicial, value.AsAmount(), "MntFeeJudicial"); }
        }

        /// <summary>
        /// Débours sans les taxes
        /// </summary>
        /// <value>The MNT outlay.</value>
        public decimal MntOutlay
        {
            get { return Attributes[ClientTransactionAttributes.MntOutlay].CastTo<decimal>(); }
            set { SetAttribute(ClientTransactionAttributes.MntOutlay, value.AsAmount(), "MntOutlay"); }
        }

        /// <summary>
        /// Débours judiciaires sans les taxes
        /// </summary>
        /// <value>The MNT outlay judicial.</value>
        public decimal MntOutlayJudicial
        {
            get { return Attributes[ClientTransactionAttributes.MntOutlayJudicial].CastTo<decimal>(); }
            set { SetAttribute(ClientTransactionAttributes.MntOutlayJudicial, value.AsAmount(), "MntOutlayJudicial"); }
        }

        /// <summary>
        /// Total sans les taxes
        /// </summary>
        /// <value>The before tax amount.</value>
        public decimal MntBeforeTax
        {
            // Set by SetFees and checked against AllFeesAndDisburse in ValidateAmount.
            get { return Attributes[ClientTransactionAttributes.MntBeforeTax].CastTo<decimal>(); }
            set { SetAttribute(ClientTransactionAttributes.MntBeforeTax, value.AsAmount(), "MntBeforeTax"); }
        }

        /// <summary>
        /// Différence entre "TotalTransAmount" et "MntBeforeTax". Il s'agit du montant des taxes.
        /// </summary>
        /// <value>The before tax amount.</value>
        public decimal MntTotalTax
        {
            // After SetFees this includes the tax adjustments as well as the computed taxes.
            get { return Attributes[ClientTransactionAttributes.MntTotalTax].CastTo<decimal>(); }
            set { SetAttribute(ClientTransactionAttributes.MntTotalTax, value.AsAmount(), "MntTotalTax"); }
        }

        /// <summary>
        /// Différence entre "TotalTransAmount" et "MntBeforeTaxTotal". Il s'agit du montant des taxes additonnelles.
        /// </summary>
        /// <value>The before tax amount.</value>
        public decimal AdditionalMntTotal
        {
            // Taken from the linked GL transaction rather than from stored attributes: credits
            // minus debits of postings whose tax metadata marks an adjustment. Example: credit 5
            // and debit 2 give 3. Returns 0 without a GL transaction or adjustment postings.
            get
            {
                if (GLTransactionRef != null &&
                    GLTransactionRef.Postings.Any(x => x.TaxMetaData != null && x.TaxMetaData.IsAdjustment))
                {
                    var credit = GLTransactionRef.Postings.Where(x => x.TaxMetaData != null && x.TaxMetaData.IsAdjustment).Sum(x => x.Credit);
                    var debit = GLTransactionRef.Postings.Where(x => x.TaxMetaData != null && x.TaxMetaData.IsAdjustment).Sum(x => -x.Debit);
                    return credit + debit;
                }
                return decimal.Zero;
            }
        }

        /// <summary>
        /// Total des honoraires et debours
        /// </summary>
        public decimal AllFeesAndDisburse
        {
            get
            {
                // Same sum SetFees stores in MntBeforeTax.
                return MntFee + MntFeeJudicial + MntOutlay + MntOutlayJudicial;
            }
        }

        /// <summary>
        /// Regular plus judicial fees; GetDetailedBalance starts feeBalance from it.
        /// </summary>
        public decimal AllFees
        {
            get
            {
                return MntFee + MntFeeJudicial;
            }
        }

        /// <summary>
        /// Regular plus judicial outlays; GetDetailedBalance starts outlayBalance from it.
        /// </summary>
        public decimal AllDisburse
        {
            get
            {
                return MntOutlay + MntOutlayJudicial;
            }
        }

        public OBVATO.Core.MetaData.TaxDetailsList Taxes
        {
            get { return Attributes[ClientTransactionAttributes.Taxes].CastTo<OBVATO.Core.MetaData.TaxDetailsList>(); }
            // When the value differs, both handlers are detached from the old list before storing
            // and attached to the new one, so a replaced list no longer raises notifications.
            // Setting null only detaches.
            set
            {
                if (value != this.Taxes)
                {
                    if (this.Taxes != null)
                    {
                        this.RemoveHandler(this.Taxes, new EventHandler<System.ComponentModel.PropertyChangedEventArgs>(MetaDataPropertyChanged));
                        this.RemoveHandler<EventArgs>(this.Taxes.Taxes, "Changed", TaxesPropertyChanged);
                    }
                    SetAttribute(ClientTransactionAttributes.Taxes, value, "Taxes");
                    if (this.Taxes != null)
                    {
                        AddHandler(this.Taxes, new EventHandler<System.ComponentModel.PropertyChangedEventArgs>(MetaDataPropertyChanged));
                        AddHandler<EventArgs>(this.Taxes.Taxes, "Changed", TaxesPropertyChanged);
                    }
                }
            }
        }

        public bool ByPayor
        {
            get { return Attributes[ClientTransactionAttributes.ByPayor].CastTo<bool>(); }
            set { SetAttribute(ClientTransactionAttributes.ByPayor, value, "ByPayor"); }
        }

        /// <summary>
        /// Returns the lazy dependency's value created in Initialize.
        /// </summary>
        public SubLedgerDistributionCollection Distribution
        {
            get { return m_Distribution.Value; }
        }

        public InvoiceTrustWithdrawalCollection InvoiceTrustWithdrawals
        {
            get { return m_InvoiceTrustWithdrawals.Value; }
        }
		
        #endregion

        #region Private Methods

        /// <summary>
        /// Changes on the tax list object are reported as a change of the Taxes property.
        /// </summary>
        void MetaDataPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            const string TaxesName = "Taxes";
            NotifyPropertyChanged(TaxesName);
        }

        /// <summary>
        /// Changes inside the tax collection are reported under the same Taxes name, so listeners
        /// watch a single property.
        /// </summary>
        void TaxesPropertyChanged(object sender, EventArgs e)
        {
            NotifyPropertyChanged("Taxes");            
        }
        #endregion
    }
}
