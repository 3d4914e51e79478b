/*
 * Presents one applied-payment row of a client ledger by wrapping an AppliedDetail and the
 * transaction it is applied to. InitializeAmounts reads that applied-to transaction once and
 * caches its invoiced totals, remaining balances and display fields; these cached values refresh
 * only when InitializeAmounts or TransactionChanged runs again. The Applied* properties read and
 * write the detail's own amounts through Normalize with InvertAmount, so edited values and cached
 * balances share one sign convention. Registered validators compare each applied amount's sign
 * with the matching invoiced amount and its size with the matching balance. Notifications come
 * both from the setters and from OnDataPropertyChanged when the detail's amounts change.
 */
using OBVATO.Core;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Utilities.Extensions;
using System;
using System.Linq;

namespace OBVATO.Business.Model
{
    public class ClientAppliedDetailCollectionItemModel : BusinessObjectModel
    {
        #region "Constructor"

        /// <summary>
        /// Stored after InitializeAmounts runs; read only through IsFromRecoveryTransType by the
        /// two tax validators, where true skips the tax-group check.
        /// </summary>
        private bool m_IsFromRecoveryTransType = false;

        public ClientAppliedDetailCollectionItemModel(AppliedDetail detail, bool isFromRecoveryTransType = false)
            : base(detail)
        {
            // InitializeAmounts does not read the recovery flag, so running it before the flag is
            // stored does not affect its results.
            InitializeAmounts();
            m_IsFromRecoveryTransType = isFromRecoveryTransType;
        }

        #endregion

        #region "Public Methods"

        /// <summary>
        /// Reset intermediate amounts - should be performed when client transaction is changed.
        /// </summary>
        public void InitializeAmounts()
        {
            var transPayed = Detail.AppliedToRef;
            var transSource = Detail.SourceRef;
            var clientTransaction = transPayed as ClientTransaction;

            // When AppliedToRef is null the whole block is skipped and every cached value keeps
            // its previous contents, which is zero, null or false on the first call.
            if(transPayed != null)
            {
                AppliedDescription = transPayed.Description;
                AppliedReference = transPayed.Reference;
                // Only the first note is shown; a first note whose Id is 0 is handled like no note
                // and gives empty content.
                AppliedNoteId = transPayed.Notes.Any() ? transPayed.Notes.First().Id : 0;
                AppliedNoteContent = AppliedNoteId == 0 ? "" : transPayed.Notes.First().Value;

                //the Balance and invoiced amounts will affect AppliedAmount validation
                //We must use CAUTION when using the sign of AppliedAmount
                InvoicedAmount = transPayed.TotalTransAmount.Normalize(InvertAmount);
                // Falls back to the absolute pay total when the normalized transaction total is
                // zero, e.g. total 0 and pay amount -250 gives InvoicedAmount 250, which
                // ValidateAppliedAmount then uses as the reference sign.
                if (InvoicedAmount.AmountIsZero() && transPayed.TotalPayAmount.AmountIsNotZero()) InvoicedAmount = Math.Abs(transPayed.TotalPayAmount);

                // An outlay-only detail treats the whole invoiced amount as outlay and leaves the
                // invoiced fee and taxes untouched; the component breakdown needs a
                // ClientTransaction, so other transaction types get no component amounts.
                if (Detail.IsOutlayOnly())
                {
                    InvoicedOutlay = InvoicedAmount;
                }
                else if (clientTransaction != null)
                {
                    InvoicedFee    = clientTransaction.AllFees.Normalize(InvertAmount);
                    InvoicedOutlay = clientTransaction.AllDisburse.Normalize(InvertAmount);
                    InvoicedTax1   = clientTransaction.GetComputedTVQTVP().Normalize(InvertAmount);
                    InvoicedTax2   = clientTransaction.GetComputedTPSTVH().Normalize(InvertAmount);
                }

                // A saved detail (Id > 0) is already counted in the stored balance, so its own
                // applied amount is added back to get what this row may cover. Example in
                // normalized terms: invoiced 100, another payment 30, this detail 20, stored
                // balance 50 gives TransBalance 70 and InvoicedPaidAmount 30.
                if (Detail.Id > 0)
                {
                    TransBalance = transPayed.Balance.Normalize(InvertAmount) + AppliedAmount;

                    InvoicedPaidAmount = InvoicedAmount - TransBalance;
                    // Ceiling used by ValidateAppliedAmount; it is set only here and in the
                    // matching line below, so it stays zero until an applied-to transaction has
                    // been read.
                    m_MaxAppliedAmount = Math.Abs(TransBalance);

                    if (Detail.IsOutlayOnly())
                    {
                        OutlayBalance = TransBalance;
                    }
                    else if (clientTransaction != null)
                    {
                        // Passes Detail.Id to the component breakdown, unlike the unsaved branch
                        // below which calls it without an id.
                        clientTransaction.GetDetailedBalance(out var feeBalanceTmp, out var outlayBalanceTmp, out var tax1BalanceTmp, out var tax2BalanceTmp, Detail.Id);

                        FeeBalance     = feeBalanceTmp.Normalize(InvertAmount);
                        OutlayBalance  = outlayBalanceTmp.Normalize(InvertAmount);
                        Tax1Balance    = tax1BalanceTmp.Normalize(InvertAmount);
                        Tax2Balance    = tax2BalanceTmp.Normalize(InvertAmount);
                    }
                }
                else
                {
                    // An unsaved detail is not yet in the balance, so the stored balance is used
                    // as is and no prior paid amount is recorded.
                    TransBalance = transPayed.Balance.Normalize(InvertAmount);
                    InvoicedPaidAmount = 0M;
                    m_MaxAppliedAmount = Math.Abs(TransBalance);

                    if (Detail.IsOutlayOnly())
                    {
                        OutlayBalance = TransBalance;
                    }
                    else if (clientTransaction != null)
                    {
                        clientTransaction.GetDetailedBalance(out var feeBalanceTmp, out var outlayBalanceTmp, out var tax1BalanceTmp, out var tax2BalanceTmp);

                        FeeBalance     = feeBalanceTmp.Normalize(InvertAmount);
                        OutlayBalance  = outlayBalanceTmp.Normalize(InvertAmount);
                        Tax1Balance    = tax1BalanceTmp.Normalize(InvertAmount);
                        Tax2Balance    = tax2BalanceTmp.Normalize(InvertAmount);
                    }
                }

                // Payer balance, multi-payor and adjustment flags are set only when both sides are
                // client transactions; otherwise they keep earlier values.
                if ((transSource is ClientTransaction) && (transPayed is ClientTransaction))
                {                
                    if (transSource.CastTo<ClientTransaction>().ByPayor)
                    {
                        // A source without an ActorId passes 0 as the payer id.
                        PayerBalance = transPayed.CastTo<ClientTransaction>().GetPayerBalance(transSource.ActorId ?? 0,
                                                                                              transSource.Id);
                    }

                    // True only when the applied-to transaction has two or more payors.
                    IsMultiPayor = transPayed.CastTo<ClientTransaction>().Payors.Count > 1;

                    if (transPayed.TransType == SubLedgerTransactionType.TransCreditNoteClient)
                    {
                        // Set only to true here; a later call to this method does not clear it.
                        IsAdjustment = true;
                    }
                }

                AppliedToId       = Detail.AppliedToId;
                if (Detail.AppliedToRef != null)
                {
                    AppliedToClassId = Detail.AppliedToRef.ClassId;
                }
                // Holds the matter number of the applied-to transaction, so MatterRef must be
                // non-null whenever AppliedToRef is.
                SupplierName      = transPayed.MatterRef.Number;
            }
        }

        /// <summary>
        /// Refreshes the cached amounts after the applied-to transaction changes, then raises a
        /// change notification so listeners re-read the new values.
        /// </summary>
        public void TransactionChanged()
        {
            InitializeAmounts();
            NotifyPropertyChanged();
        }

        #endregion

        #region "Public Properties"

        /// <summary>
        /// False when there is no detail or the source is not a client transaction; otherwise
        /// mirrors the source's own ByPayor flag.
        /// </summary>
        public bool ByPayor
        {
            get
            {
                if (Detail != null && Detail.SourceRef is ClientTransaction)
                {
                    return Detail.SourceRef.CastTo<ClientTransaction>().ByPayor;
                }
                return false;
            }
        }

        public TaxGroup TaxGroup { get; set; }

        /// <summary>
        /// These read AppliedToRef on every access instead of using the cached values, so they need
        /// an applied-to transaction to be set.
        /// </summary>
        public string TransNumber => Detail.AppliedToRef.Number;

        public int MatterId => Detail.AppliedToRef.MatterId;

        /// <summary>
        /// GetMatterNumber return the matter number
        /// </summary>
        public string MatterNumber => Detail.AppliedToRef.MatterRef.Number;

        /// <summary>
        /// A missing transaction date yields DateTime.MinValue.
        /// </summary>
        public DateTime TransDate => Detail.AppliedToRef.TransDate.GetValueOrDefault();
        public int AppliedToId { get; private set; }

        public int AppliedToClassId { get; private set; }

        /// <summary>
        /// Balance this row may still cover, after the add-back for saved details; its absolute
        /// value is the applied-amount ceiling.
        /// </summary>
        public decimal TransBalance { get; private set; }


        public string AppliedDescription { get; private set; }

        public string AppliedReference { get; private set; }

        public int AppliedNoteId { get; private set; }

        public string AppliedNoteContent { get; private set; }

        public decimal PayerBalance { get; private set; }

        /// <summary>
        /// Indicate if the AppliedToRef contains 1 or more payor
        /// </summary>
        public bool IsMultiPayor { get; set; }

        /// <summary>
        /// Indicate if the transAppliedTo is a credit note
        /// </summary>
        public bool IsAdjustment { get; set; }

        public decimal FeeBalance { get; private set; }

        public decimal OutlayBalance { get; private set; }

        public decimal Tax1Balance { get; private set; }

        public decimal Tax2Balance { get; private set; }

        public string SupplierName { get; private set; }
        #endregion

        #region "Invoiced Amount" From the TransAppliedTo Properties 

        /// <summary>
        /// Amount paid by other applications; always zero for a detail that is not yet saved.
        /// </summary>
        public decimal InvoicedPaidAmount { get; private set; }

        public decimal InvoicedAmount { get; private set; }

        /// <summary>
        /// Fees that could be applied
        /// </summary>
        public decimal InvoicedFee { get; private set; }

        /// <summary>
        /// Outlay amount that could be applied
        /// </summary>
        public decimal InvoicedOutlay { get; private set; }

        /// <summary>
        /// GST TVQ that could be applied
        /// </summary>
        public decimal InvoicedTax1 { get; private set; }

        /// <summary>
        /// GST TPS/TVH that could be applied
        /// </summary>
        public decimal InvoicedTax2 { get; private set; }

        #endregion

        #region "Applied Amounts" User penetrated values that will update our Detail object. We must use CAUTION when using the sign of the amounts

        /// <summary>
        /// Amount applied to the Client Transaction
        /// </summary>
        public decimal AppliedAmount
        {
            get
            {
                return Detail.Amount.Normalize(InvertAmount);
            }
            set
            {
                // The incoming value is normalized before comparing, so assigning the amount
                // already shown writes nothing and raises no notification.
                if (Detail.Amount != value.Normalize(InvertAmount))
                {
                    Detail.Amount = value.Normalize(InvertAmount);
                    // The total calls SpreadAmountByRatio(true) on the detail, while the component
                    // setters below call SyncSpreadToAmount, so editing the total and editing a
                    // part go through different detail methods.
                    Detail.SpreadAmountByRatio(true);
                    NotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Fee amount applied to the Client Transaction
        /// </summary>
        public decimal AppliedFee
        {
            get
            {
                return Detail.FeeAmount.Normalize(InvertAmount);
            }
            set
            {
                // Same guard as AppliedAmount: only a real change is written to the detail and
                // announced.
                if (Detail.FeeAmount != value.Normalize(InvertAmount))
                {
                    Detail.FeeAmount = value.Normalize(InvertAmount);
                    Detail.SyncSpreadToAmount();
                    NotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Outlay amount applied to the Client Transaction
        /// </summary>
        public decimal AppliedOutlay
        {
            get
            {
                return Detail.OutlayAmount.Normalize(InvertAmount);
            }
            set
            {
                if (Detail.OutlayAmount != value.Normalize(InvertAmount))
                {
                    Detail.OutlayAmount = value.Normalize(InvertAmount);
                    Detail.SyncSpreadToAmount();
                    NotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// First tax amount applied to the Client Transaction
        /// </summary>
        public decimal AppliedTax1
        {
            get
            {
                return Detail.Tax1Amount.Normalize(InvertAmount);
            }
            set
            {
                if (Detail.Tax1Amount != value.Normalize(InvertAmount))
                {
                    Detail.Tax1Amount = value.Normalize(InvertAmount);
                    Detail.SyncSpreadToAmount();
                    NotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Second tax amount applied to the Client Transaction
        /// </summary>
        public decimal AppliedTax2
        {
            get
            {
                return Detail.Tax2Amount.Normalize(InvertAmount);
            }
            set
            {
                if (Detail.Tax2Amount != value.Normalize(InvertAmount))
                {
                    Detail.Tax2Amount = value.Normalize(InvertAmount);
                    Detail.SyncSpreadToAmount();
                    NotifyPropertyChanged();
                }
            }
        }

        #endregion

        public bool IsFromRecoveryTransType => m_IsFromRecoveryTransType;

        /// <summary>
        /// Only used in old ledger page
        /// </summary>
        public bool HasDocuments
        {
            get
            {
                // Both ids are filled by InitializeAmounts, so this stays false until an
                // applied-to transaction has been read.
                if (AppliedToId != 0 && AppliedToClassId != 0)
                {
                    // Each read builds a new collection and runs a count query.
                    var col = new IndexedJaltetroDocCollection(Context);
                    var criteria = new Criteria();
                    // AppliedToId is matched against the Actor attribute and AppliedToClassId
                    // against the document class id.
                    criteria.Add(new Criterion(IndexedJaltetroEntity.Client, IndexedJaltetroDocAttributes.Actor, AppliedToId));
                    criteria.Add(new Criterion(IndexedJaltetroEntity.Client, IndexedJaltetroDocAttributes.DocClassId, AppliedToClassId));

                    return col.QueryCount(criteria) > 0;
                }
                return false;
            }
        }


        #region "Data Related" Setter/Getter

        protected override void AttachData()
        {
            base.AttachData();
        }

        public override void OnDataPropertyChanged(string propertyName)
        {
            base.OnDataPropertyChanged(propertyName);

            // Amount changes made on the detail itself also raise a notification here, on top of
            // the one raised by the setters.
            if (propertyName == nameof(AppliedDetail.Amount)
             || propertyName == nameof(AppliedDetail.FeeAmount)
             || propertyName == nameof(AppliedDetail.OutlayAmount)
             || propertyName == nameof(AppliedDetail.Tax1Amount)
             || propertyName == nameof(AppliedDetail.Tax2Amount))
            {
                NotifyPropertyChanged();
            }
        }

        protected override void DetachData()
        {
            base.DetachData();
            // Clears the cached detail so the next Detail read casts Data again instead of
            // returning the detached object.
            m_Detail = null!;
        }

        #endregion

        #region "Validation Related"

        /// <summary>
        /// Each applied property gets its own validator keyed by its property name.
        /// </summary>
        protected override void InitializeValidationManager()
        {
            base.InitializeValidationManager();
            ValidationManager.Register(nameof(AppliedAmount), ValidateAppliedAmount);
            ValidationManager.Register(nameof(AppliedFee), ValidateAppliedFee);
            ValidationManager.Register(nameof(AppliedOutlay), ValidateAppliedOutlay);
            ValidationManager.Register(nameof(AppliedTax1), ValidateAppliedTax1);
            ValidationManager.Register(nameof(AppliedTax2), ValidateAppliedTax2);
        }

                private void ValidateAppliedAmount(ValidationResult result)
                {
                    //Recovery credit notes allow negative amounts.
                    //We also allow a null amount because the user must be able to type the remaining amount after
                    //all the other columns are filled.
                    if (m_Detail?.AppliedToRef != null && m_Detail.AppliedToRef.TransType == SubLedgerTransactionType.TransCreditNoteClient)
                        return;
                    // Sign is checked before size, so a row gets at most one message; the size
                    // limit is m_MaxAppliedAmount, e.g. a TransBalance of -70 lets magnitudes up
                    // to 70 pass.
                    if (!(AppliedAmount.AmountIsSameSign(InvoicedAmount)))
                    {
                        result.ErrorMessage = CoreStrings.ErrLedgerTransAmountInvalid;
                    }
                    else if (Math.Abs(AppliedAmount) > Math.Abs(m_MaxAppliedAmount))
                    {
                        result.ErrorMessage = CoreStrings.ErrLedgerTransAmountTooBig;
                    }
                }

                private void ValidateAppliedFee(ValidationResult result)
                {
                    // Fee, outlay and tax validators follow the same sign-then-size order against
                    // their own invoiced amount and balance, without the credit-note exemption.
                    if (!(AppliedFee.AmountIsSameSign(InvoicedFee)))
                    {
                        result.ErrorMessage = CoreStrings.ErrLedgerTransAmountInvalid;
                    }
                    else if (Math.Abs(AppliedFee) > Math.Abs(FeeBalance))
                    {
                        result.ErrorMessage = CoreStrings.ErrLedgerTransAmountTooBig;
                    }
                }

                private void ValidateAppliedOutlay(ValidationResult result)
                {
                    if (!(AppliedOutlay.AmountIsSameSign(InvoicedOutlay)))
                    {
                        result.ErrorMessage = CoreStrings.ErrLedgerTransAmountInvalid;
                    }
                    else if (Math.Abs(AppliedOutlay) > Math.Abs(OutlayBalance))
                    {
                        result.ErrorMessage = CoreStrings.ErrLedgerTransAmountTooBig;
                    }
                }

                private void ValidateAppliedTax1(ValidationResult result)
                {
                    // Unless the row comes from a recovery transaction, a nonzero first tax needs
                    // a TaxGroup holding at least one tax that is not GST or HST; a null TaxGroup
                    // fails this check.
                    if (!IsFromRecoveryTransType && AppliedTax1.AmountIsNotZero() && (TaxGroup == null || !TaxGroup.Taxes.Any(x => !BTTax.IsGSTOrHST(x.Tax.SystemId))))
                    {
                        result.ErrorMessage = CoreStrings.ErrLedgerUnavailableTaxGroup;
                    }
                    else if (!(AppliedTax1.AmountIsSameSign(InvoicedTax1)))
                    {
                        result.ErrorMessage = CoreStrings.ErrLedgerTransAmountInvalid;
                    }
                    else if (Math.Abs(AppliedTax1) > Math.Abs(Tax1Balance))
                    {
                        result.ErrorMessage = CoreStrings.ErrLedgerTransAmountTooBig;
                    }
                }

                private void ValidateAppliedTax2(ValidationResult result)
                {
                    // Mirror of the first tax: a nonzero second tax needs at least one GST or HST
                    // tax in the group.
                    if (!IsFromRecoveryTransType && AppliedTax2.AmountIsNotZero() && (TaxGroup == null || !TaxGroup.Taxes.Any(x => BTTax.IsGSTOrHST(x.Tax.SystemId))))
                    {
                        result.ErrorMessage = CoreStrings.ErrLedgerUnavailableTaxGroup;
                    }
                    else if (!(AppliedTax2.AmountIsSameSign(InvoicedTax2)))
                    {
                        result.ErrorMessage = CoreStrings.ErrLedgerTransAmountInvalid;
                    }
                    else if (Math.Abs(AppliedTax2) > Math.Abs(Tax2Balance))
                    {
                        result.ErrorMessage = CoreStrings.ErrLedgerTransAmountTooBig;
                    }
            }

        #endregion validationRelated

        #region "New Ledger Page"

        /*---------------*/
        // NEW LEDGER PAGE
        /*---------------*/
        internal AppliedDetail Detail
        {
            get
            {
                // Lazily casts Data; if Data is not an AppliedDetail the field stays null and the
                // cast is retried on the next read.
                if (m_Detail == null)
                {
                    m_Detail = Data as AppliedDetail;
                }
                return m_Detail;
            }
        }

        #endregion "New Ledger Page"

        /*--------------------*/
        // FOR NEW LEDGER PAGE
        /*--------------------*/

        internal bool InvertAmount
        {
            // True when the source is a deposit application, trust application or client
            // adjustment, or a client deposit adjustment with a negative total; false without a
            // detail or source. Every Applied* property and cached amount goes through Normalize
            // with this flag, so changing it changes how all of them are read and written.
            get
            {
                if (Detail != null && Detail.SourceRef != null)
                {
                    return !(Detail.SourceRef.TransType != SubLedgerTransactionType.TransApplyDeposit&&
                            Detail.SourceRef.TransType != SubLedgerTransactionType.TransApplyTrust &&
                            Detail.SourceRef.TransType != SubLedgerTransactionType.TransAdjustmentClient) ||
                            (Detail.SourceRef.TransType == SubLedgerTransactionType.TransAdjClientDeposit && 
                             Detail.SourceRef.TotalTransAmount.AmountIsNegative(false));
                }
                return false;
            }
        }

        #region "Private Members"

        /// <summary>
        /// Absolute TransBalance captured by InitializeAmounts; read only by ValidateAppliedAmount.
        /// </summary>
        private decimal m_MaxAppliedAmount;

        /// <summary>
        /// The null-forgiving initializer only silences the nullable warning; the Detail getter
        /// fills the field on first use.
        /// </summary>
        private AppliedDetail m_Detail = null!;

        #endregion "Private Members"
    }
}
