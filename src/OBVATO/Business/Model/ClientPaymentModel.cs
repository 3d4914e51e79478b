/*
 * Wraps a client payment sub-ledger transaction for editing and keeps its general-ledger
 * transaction, an optional interest transaction and its applied details in step. A new payment
 * that has a matter gets an interest transaction computed from the matter's account statement
 * template. That interest is linked to the payment through a zero-amount applied detail, and it is
 * recomputed whenever the transaction date changes. Save rebuilds or resynchronizes the
 * general-ledger transaction and merges the user description before validating and persisting.
 * Validation adds matter, cash-warning and applied-amount rules to the base payment rules. The
 * description properties split the general-ledger description around a delimiter chosen from the
 * reference or check data.
 */
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Core.MetaData;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Classes;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// Provides a model for the <see cref="ClientPayment" /> business object.
    /// </summary>
    public class ClientPaymentModel : PaymentModel
    {


        /// <summary>
        /// After base setup, a payment with no general-ledger transaction gets a new one of type
        /// Rider, so Description and the other members that read GLTransaction have an object to
        /// work on.
        /// </summary>
        public ClientPaymentModel(SubLedgerTransaction payment)
            : base(payment)
        {
            if (GLTransaction == null)
            {
                Payment.GLTransactionRef = new GLTransaction(Context);
                Payment.GLTransactionRef.TransType = GLTransactionType.Rider;
            }
        }

        #region Protected Member

        /// <summary>
        /// When data is attached to a new payment that already has a matter, this builds the
        /// interest transaction and links it through an applied detail. In every other case
        /// Interest is cleared. OnDataPropertyChanged repeats this logic when MatterId changes.
        /// </summary>
        protected override void AttachData()
        {
            base.AttachData();
            if (Payment != null && Payment.IsNew && Payment.MatterId > 0)
            {
                Interest = CreateInterestTransaction();
                if (Interest != null)
                {
                    // The zero amount lists the interest as an item the payment can be applied to
                    // without assigning any of the payment to it yet.
                    AppliedDetail details = new AppliedDetail(Context);
                    details.AppliedToRef = Interest;
                    details.Amount = 0.0M;
                    details.SourceRef = Payment;
                    Payment.AppliedDetails.Add(details);
                }
            }
            else
                Interest = null;
        }

        /// <summary>
        /// Specific rule of prompting on save
        /// </summary>
        public override Status Save()
        {
            // With no data attached, nothing is saved and ObjectDeleted is returned.
            if (Data != null)
            {
                if (IsNew)
                {
                    // A new payment opens with the negated total as its balance, so a 500.00
                    // payment starts at -500.00.
                    Payment.Balance = -Payment.TotalPayAmount;
                    // The text is read before the general-ledger transaction is replaced, because
                    // Description reads from the current one. It is then copied onto the rebuilt
                    // transaction.
                    string userDescription = Description;
                    Payment.GLTransactionRef = BTSubLedgerTransaction.CreateGLTransaction(Payment);
                    Payment.GLTransactionRef.Description = userDescription;
                    // The synced description is the user text, then " / ", then the generated
                    // general-ledger entry description.
                    SyncDescriptionBeforeSave(UserDescription, UseUserDescription, Description + " / " + BTSubLedgerTransaction.GetGLEntryDescription(Payment), null);
                }
                else if (GLTransaction != null)
                {
                    // For a saved payment, the stored version is reloaded by Id. Postings are
                    // rebuilt and the balance recomputed only when the mode or total amount
                    // differs, so edits to other fields leave the postings alone.
                    SyncDescriptionBeforeSave(UserDescription, UseUserDescription, null);
                    SubLedgerTransaction before = Singleton<SubLedgerTransactionCreator>.Instance.Create(Id, Context);
                    if (before.TransMode != Payment.TransMode || before.TotalPayAmount.AmountNotEqual(Payment.TotalPayAmount))
                    {
                        GLTransaction originalGlTrans = BTSubLedgerTransaction.CreateGLTransaction(Payment);
                        // Postings computed from the current payment are merged into the existing
                        // general-ledger transaction instead of replacing it.
                        BTSubLedgerTransaction.SyncGLTransaction(Payment.GLTransactionRef, originalGlTrans.Postings);
                        Payment.ComputeBalance();
                    }

                    // A change made only to the general-ledger transaction marks the payment data
                    // dirty so that Data.Save persists it.
                    if (GLTransaction.IsDirty) Data.Tracker.IsDirty = true;
                }
                // Both model and data validation must pass, or ObjectSavingError is returned with
                // nothing saved. After saving, GLTransactionNumber is announced so bound views can
                // refresh it.
                if (IsValid() && Data.IsValid())
                {
                    Status rt = Data.Save();
                    NotifyPropertyChanged("GLTransactionNumber");
                    return rt;
                }
                return Status.ObjectSavingError;
            }
            return Status.ObjectDeleted;
        }

        /// <summary>
        /// A MatterId change redoes the interest setup from AttachData. A TransDate change
        /// recomputes interest and merges it into the existing interest. Base handling runs last in
        /// both cases.
        /// </summary>
        public override void OnDataPropertyChanged(string propertyName)
        {
            if (propertyName == "MatterId")
            {
                if (Payment != null && Payment.IsNew && Payment.MatterId > 0)
                {
                    Interest = CreateInterestTransaction();
                    if (Interest != null)
                    {
                        AppliedDetail details = new AppliedDetail(Context);
                        details.AppliedToRef = Interest;
                        details.Amount = 0.0M;
                        details.SourceRef = Payment;
                        Payment.AppliedDetails.Add(details);
                    }
                }
                else
                    Interest = null;
            }
            if (propertyName == "TransDate")
            {
                // CreateInterestTransaction reads PaymentDate, so the result reflects the date
                // just changed.
                ClientTransaction newInterest = CreateInterestTransaction();
                SynInterestTransaction(newInterest);
            }
            base.OnDataPropertyChanged(propertyName);
        }

        /// <summary>
        /// Beyond the base rule, editing the header also requires that no numbered receipt exists
        /// and that the user has access level 2 on the AR payment feature.
        /// </summary>
        protected override bool ComputeCanEditHeader
        {
            get { return base.ComputeCanEditHeader && (Payment.Receipt == null || string.IsNullOrEmpty(Payment.Receipt.Number)) && Singleton<PermissionManager>.Instance.HasAccess(FeatureIds.LedgerTransactionTypeARPayment, 2, Context); }
        }

        #region Validation

        protected override void InitializeValidationManager()
        {
            base.InitializeValidationManager();
            ValidationManager.Register("MatterId", ValidateMatterId);
            ValidationManager.Register("CashRule70", ValidateCashRule70);
            ValidationManager.Register("CashRule71", ValidateCashRule71);
            ValidationManager.Register("Summary", ValidateSummary);
            // The system-accounts check is registered as a business rule with an empty property
            // name and is checked against the ClientPayment transaction type.
            ValidationManager.RegisterBR("", "SystemAccounts", (x) => ValidateSystemAccountsRule(x, Context, SubLedgerTransactionType.ClientPayment));
        }

        public void ValidateMatterId(ValidationResult result)
        {
            if (MatterRef == null)
            {
                result.ErrorMessage = ModelStrings.PaymentMatterMandatory;
            }
        }

        /// <summary>
        /// Applies only to a new cash payment that is not set to produce a receipt on save, and
        /// reports at warning level rather than as an error.
        /// </summary>
        public void ValidateCashRule70(ValidationResult result)
        {
            if (PaymentMode == SubLedgerTransactionMode.Cash)
            {
                if (IsNew && !ProduceReceiptOnSave)
                {
                    result.ErrorLevel = (int)ValidationErrorLevel.Warning;
                    result.ErrorMessage = ModelStrings.CashAmountRule70;
                }
            }
        }

        /// <summary>
        /// Adds this payment's amount to the cash already received for the matter and warns when
        /// the sum reaches 7500. For example, 7000 received plus 600 gives 7600 and warns, while
        /// 7000 plus 499.99 does not.
        /// </summary>
        public void ValidateCashRule71(ValidationResult result)
        {
            if (PaymentMode == SubLedgerTransactionMode.Cash && IsNew)
            {
                decimal totalCash = BTFinancial.ComputeReceivedCash(new[] { Payment.MatterId }, Context) + Amount;
                if (totalCash >= 7500)
                {
                    result.ErrorLevel = (int)ValidationErrorLevel.Warning;
                    result.ErrorMessage = string.Format(ModelStrings.CashAmountRule71, totalCash.AmountToString(false));
                }
            }
        }

        /// <summary>
        /// Runs only if the base check left no message. The applied total is the sum of applied
        /// detail amounts plus AppliedToAmount, plus AdjustmentAmount when TypeId is nonzero. For
        /// example, an amount of 1000 with 800 applied warns, while 1000 or more applied passes.
        /// </summary>
        protected override void ValidateAmount(ValidationResult result)
        {
            base.ValidateAmount(result);
            if (string.IsNullOrEmpty(result.ErrorMessage))
            {
                decimal applied = AppliedDetails.Sum(x => x.AppliedAmount) + AppliedToAmount + (TypeId != 0 ? AdjustmentAmount : 0.0M);
                if (applied < Amount)
                {
                    result.ErrorLevel = (int)ValidationErrorLevel.Warning;
                    result.ErrorMessage = string.Format(ModelStrings.ClientPaymentAppliedAmountDontMatchAmount);
                }
            }
        }
        #endregion


        #endregion

        #region Public Members

        #region Interest

        /// <summary>
        /// Create the interest transaction, based on <see cref="TransDate"/>
        /// </summary>
        /// <returns>The interest transaction</returns>
        public ClientTransaction CreateInterestTransaction()
        {
            // Null is also returned when the statement parameters or template are missing, when
            // the template does not calculate interest due to seizure, or when the computed
            // interest is negative.
            if (MatterId == 0) return null;

            AccountStatementWizardModel asWizmdl = new AccountStatementWizardModel(Context, new[] { MatterId });
            if (asWizmdl.ParametersData != null && asWizmdl.ParametersData.TemplateModelRef != null)
            {
                if (asWizmdl.ParametersData.TemplateModelRef.CalculateAmountOfInterestDueToSeizure)
                {
                    // The interest transaction is built in memory only. Its actor is the first
                    // intervenor in a client role, and First throws if the matter has none.
                    ClientTransaction interest = new ClientTransaction(Context);
                    interest.MatterRef = Singleton<MatterCreator>.Instance.Create(MatterId, Context);
                    IList<Intervenor> intervenants = BTMatter.GetIntervenorFromMatterBySystemId(interest.MatterRef, IntervenorRoleSystemIds.ClientsRoleIds);
                    interest.ActorRef = intervenants.First().Actor;
                    interest.TransType = SubLedgerTransactionType.Interest;
                    interest.TransDate = PaymentDate ?? DateTime.Today;
                    interest.Number = ModelStrings.Interest;
                    AccountStatementParametersStepModel parameters = asWizmdl.ParametersData;
                    // The statement is computed as of the payment date, while the transaction date
                    // falls back to today when there is no payment date.
                    parameters.StatementDate = PaymentDate;
                    AccountStatementMatterModel asItem = new AccountStatementMatterModel(interest.MatterRef, parameters, Context);

                    interest.TotalTransAmount = asItem.CalculatedInterest;
                    interest.Balance = interest.TotalTransAmount;
                    interest.Description = ModelStrings.AccStatementInterestsGenerated;
                    // Negative interest is rejected before any general-ledger transaction is
                    // built, while zero interest still passes.
                    if (interest.TotalTransAmount.AmountIsNegative()) return null;
                    interest.GLTransactionRef = BTSubLedgerTransaction.CreateGLTransaction(interest);
                    return interest;
                }
                return null;
            }
            return null;
        }

        /// <summary>
        /// Attach or detach the existing interest transaction from the applied details.
        /// </summary>
        private void SynInterestTransaction(ClientTransaction newInterest)
        {
            // With both an old and a new interest, the new values are copied into the old object
            // so its applied detail keeps pointing at it. With only an old one, its detail is
            // removed. With only a new one, it is adopted and linked with a zero-amount detail.
            // With neither, nothing happens.
            if (Interest != null)
            {
                if (newInterest != null)
                {
                    Interest.TransDate = newInterest.TransDate;
                    Interest.TotalTransAmount = newInterest.TotalTransAmount;
                    Interest.Balance = newInterest.Balance;
                    Interest.GLTransactionRef = BTSubLedgerTransaction.CreateGLTransaction(Interest);
                    var interestDetail = AppliedDetails.FirstOrDefault(x => x.Detail.AppliedToRef == Interest);

                    if (interestDetail != null)
                    {
                        // Lets the applied detail wrapper refresh from the interest values just
                        // updated.
                        interestDetail.TransactionChanged();
                    }
                }
                else
                {
                    var interestDetail = AppliedDetails.FirstOrDefault(x => x.Detail.AppliedToRef == Interest);
                    if (interestDetail != null)
                    {
                        AppliedDetails.Remove(interestDetail);
                        // Interest is cleared only when its applied detail was found. Otherwise it
                        // stays set.
                        Interest = null;
                    }
                }
            }
            else if (newInterest != null)
            {
                Interest = newInterest;
                AppliedDetail details = new AppliedDetail(Context);
                details.AppliedToRef = Interest;
                details.Amount = 0.0M;
                details.SourceRef = Payment;
                Payment.AppliedDetails.Add(details);
            }
        }

        private ClientTransaction m_Interest;

        /// <summary>
        /// The interest transaction
        /// </summary>
        public ClientTransaction Interest
        {
            get { return m_Interest; }
            set
            {
                if (m_Interest != value)
                {
                    m_Interest = value;
                    NotifyPropertyChanged("Interest");
                }
            }
        }
        #endregion

        #region Commons



        /// <summary>
        /// Read by ValidateCashRule70 to decide whether the cash warning applies.
        /// </summary>
        bool m_ProduceReceiptOnSave;
        public bool ProduceReceiptOnSave
        {
            get { return m_ProduceReceiptOnSave; }
            set
            {
                if (m_ProduceReceiptOnSave != value)
                {
                    m_ProduceReceiptOnSave = value;
                    NotifyPropertyChanged("ProduceReceiptOnSave");
                }
            }
        }

        /// <summary>
        /// Producing a receipt on save is offered only for new payments, and producing one
        /// immediately only for saved ones.
        /// </summary>
        public bool CanProduceReceiptOnSave
        {
            get { return IsNew; }
        }

        public bool CanProduceReceiptNow
        {
            get { return !IsNew; }
        }

        /// <summary>
        /// A new payment gets an empty label. A saved one gets a create label, or the receipt
        /// number once a receipt exists.
        /// </summary>
        public string PrintReceiptLabel
        {
            get
            {
                if (CanProduceReceiptNow)
                {
                    if (Payment.Receipt == null)
                    {
                        return "Créer un reçu";
                    }
                    return "Reçu #" + Payment.Receipt.Number;
                }
                else
                    return "";
            }
        }

        /// <summary>
        /// New payments can always edit applied amounts, while saved ones need access level 2 on
        /// the AR payment feature.
        /// </summary>
        public override bool CanEditApplied
        {
            get
            {
                return IsNew || Singleton<PermissionManager>.Instance.HasAccess(FeatureIds.LedgerTransactionTypeARPayment, 2, Context);
            }
        }

        /// <summary>
        /// Create a receipt for this transactions.
        /// </summary>
        /// <remarks>The operation is not persisted if not IsFromDB</remarks>
        public ReceiptModel GetReceipt()
        {
            // Reuses any ReceiptInfo metadata already on the payment. Otherwise it builds one from
            // the transaction date (today if none), description, current user's display name,
            // amount and mode, and ties it to the payment.
            MetaData meta = Payment.MetaDataCollection.GetMetaData<ReceiptInfo>();
            if (meta == null)
            {
                ReceiptInfo info = new ReceiptInfo();
                info.Date = Payment.TransDate.GetValueOrDefault(DateTime.Today);
                info.Comments = Payment.Description;
                info.EmittedBy = Context.GetCurrentUser() != null ? Context.GetCurrentUser().DisplayName : "";
                info.ReceiptTo = "";
                info.Amount = Amount;
                info.TransactionMode = (int)Payment.TransMode;

                meta = new MetaData(Context);
                meta.MetaDataObject = info;
                meta.SyncWithRelatedObject(Payment);
            }
            return new SubLedgerTransactionReceiptModel(Payment, meta, Context);
        }

        /// <summary>
        /// Runs only the two cash rules in a separate validation manager and joins their warnings
        /// with a blank line between them. The result is an empty string when validation passes.
        /// </summary>
        public string GetWarningMsg()
        {
            ValidationManager result = new ValidationManager();
            result.RegisterBR("CashRule70", "CashRule70", ValidateCashRule70);
            result.RegisterBR("CashRule71", "CashRule71", ValidateCashRule71);

            if (!result.Validate(true))
            {
                return string.Join(Environment.NewLine + Environment.NewLine, result.GetWarningMessages());
            }
            return "";
        }
        #endregion

        #region Description

        /// <summary>
        /// With a reference, the delimiter is "/ " plus the reference marker, in its French text if
        /// that appears in the description, otherwise in English. Without a reference but with a
        /// check already produced, the check-number label is used the same way. Otherwise the
        /// delimiter is null.
        /// </summary>
        protected override string UserDescriptionDelimeter
        {
            get
            {
                if (!string.IsNullOrEmpty(Reference) )
                {
                    string delimReference = CoreStrings.ResourceManager.GetString("ReferenceDescriptionDelimeter", System.Globalization.CultureInfo.GetCultureInfo("fr-FR"));
                    // IndexOf greater than zero means a marker at the very start of the
                    // description does not count as a match.
                    if (Description.IndexOf("/ " + delimReference) > 0)
                    {
                        return "/ " + delimReference;
                    }
                    else
                    {
                        return "/ " + CoreStrings.ResourceManager.GetString("ReferenceDescriptionDelimeter", System.Globalization.CultureInfo.GetCultureInfo("en-US"));
                    }
                }
                else if (CheckAlreadyProduced)
                {
                    string delimCheck = CoreStrings.ResourceManager.GetString("NoCheck", System.Globalization.CultureInfo.GetCultureInfo("fr-FR")) + " : ";
                    if (Description.IndexOf("/ " + delimCheck) > 0)
                    {
                        return "/ " + delimCheck;
                    }
                    else
                        return "/ " + CoreStrings.ResourceManager.GetString("NoCheck", System.Globalization.CultureInfo.GetCultureInfo("en-US")) + " :";
                }
                return null;
            }
        }

        /// <summary>
        /// Stored on the general-ledger transaction. Without one, the getter returns empty and the
        /// setter does nothing.
        /// </summary>
        public string Description
        {
            get
            {
                if (GLTransaction == null) return string.Empty;
                return GLTransaction.Description;
            }
            set
            {
                if (GLTransaction == null) return;
                if (GLTransaction.Description != value)
                {
                    GLTransaction.Description = value;
                    NotifyPropertyChanged("Description");
                }
            }
        }

        /// <summary>
        /// The user description.
        /// </summary>
        public string UserDescription
        {
            // Returns the text before the first delimiter, trimmed, and is empty when user
            // descriptions are off.
            get
            {
                if (!UseUserDescription)
                {
                    return string.Empty;
                }

                string desc = Description;
                if (!string.IsNullOrEmpty(desc))
                {
                    return desc.Split(new[] { UserDescriptionDelimeter }, StringSplitOptions.None).First().Trim();
                }
                return string.Empty;
            }
            // For a description of the form A + delimiter + B, setting C gives "C " + delimiter +
            // B. Only the last segment after a delimiter is kept, and a description with no
            // delimiter becomes C followed by a space.
            set
            {
                if (UseUserDescription && !string.IsNullOrEmpty(UserDescriptionDelimeter))
                {
                    string rest = string.Empty;
                    if (!string.IsNullOrEmpty(Description))
                    {
                        string[] res = Description.Split(new[] { UserDescriptionDelimeter }, StringSplitOptions.None);
                        if (res.Length > 1)
                        {
                            rest = UserDescriptionDelimeter + res.Last();
                        }
                    }

                    Description = string.Format("{0} {1}", string.IsNullOrEmpty(value) ? string.Empty : value, rest);
                }
            }
        }


        #endregion

        #region Payment specyfics
        /// <summary>
        /// Casts the payment's GLTransactionRef, which the constructor ensures is set when it was
        /// missing.
        /// </summary>
        internal GLTransaction GLTransaction
        {
            get { return (GLTransaction)Payment.GLTransactionRef; }
        }

        #endregion
        #endregion
    }
}
