/*
 * Edits a supplier payment and keeps its general-ledger transaction in step on Save. A new payment
 * gets its balance and a GL transaction built from the payment. An existing one is compared with a
 * freshly loaded copy, and its GL postings are rebuilt only when the main account or the total
 * changed. The GL description is split into a user part and a suffix after a delimiter, and the
 * delimiter is derived from the reference or a produced check. Several check-related flags depend
 * on whether the payment is new and on its mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Business.Model
{
    public class SupplierPaymentModel : PaymentModel
    {

        /// <summary>
        /// Built on the first read. EBilling is included only if the payment was in that mode at
        /// that moment, and the list is not rebuilt afterwards.
        /// </summary>
        private List<SubLedgerTransactionMode> m_AvailableModes;
        private bool m_ProduceCheckOnSave = true;
        private SupplierTransaction m_ClientTransaction;

        public SupplierPaymentModel(SubLedgerTransaction payment)
            : base(payment)
        {
        }

        #region Properties

        public override List<SubLedgerTransactionMode> AvailableModes
        {
            get
            {
                if (m_AvailableModes == null)
                {
                    m_AvailableModes = new List<SubLedgerTransactionMode>();
                    m_AvailableModes.Add(SubLedgerTransactionMode.Check);
                    m_AvailableModes.Add(SubLedgerTransactionMode.Cash);
                    m_AvailableModes.Add(SubLedgerTransactionMode.Direct);
                    m_AvailableModes.Add(SubLedgerTransactionMode.APPreAuthPayment);
                    m_AvailableModes.Add(SubLedgerTransactionMode.APPreAuthPaymentTrust);
                    m_AvailableModes.Add(SubLedgerTransactionMode.CreditCard);
                    m_AvailableModes.Add(SubLedgerTransactionMode.Debit);
                    if (PaymentMode == SubLedgerTransactionMode.EBilling)
                        m_AvailableModes.Add(SubLedgerTransactionMode.EBilling);
                }
                return m_AvailableModes;
            }
        }

        public override Status Save()
        {
            if (Data != null)
            {
                if (IsNew)
                {
                    // A new payment's balance is the negated total. For example, a total of 250
                    // gives -250. The GL description is read before GLTransactionRef is replaced,
                    // then written onto the new GL transaction.
                    Payment.Balance = -Payment.TotalPayAmount;
                    var desc = GLDescription;
                    Payment.GLTransactionRef = BTSubLedgerTransaction.CreateGLTransaction_FromSupplierPayment(Payment.MainAccountRef, Payment);
                    Payment.GLTransactionRef.Description = desc;
                    Payment.Description = UserDescription;
                }
                else if (GLTransaction != null)
                {
                    // For an existing payment, the stored copy is loaded by Id and compared with
                    // the edited one. Only a changed main account or total rebuilds the postings,
                    // syncs them into the existing GL transaction and recomputes the balance.
                    SyncDescriptionBeforeSave(UserDescription, UseUserDescription);
                    var trans = ((PaymentModel)this).Payment;
                    var beforeSave = Singleton<SubLedgerTransactionCreator>.Instance.Create(Id, Context);
                    if (beforeSave.MainAccountId != trans.MainAccountId ||
                        beforeSave.TotalPayAmount.AmountNotEqual(trans.TotalPayAmount))
                    {
                        var glTrans = BTSubLedgerTransaction.CreateGLTransaction_FromSupplierPayment(Payment.MainAccountRef, Payment);
                        BTSubLedgerTransaction.SyncGLTransaction(((PaymentModel)this).Payment.GLTransactionRef, glTrans.Postings);
                        Payment.ComputeBalance();
                    }
                    // A changed GL transaction marks the payment itself as changed.
                    if (GLTransaction.IsDirty)
                    {
                        Data.Tracker.IsDirty = true;
                    }

                }
                // Both the model and its data must be valid. Otherwise nothing is saved. The null
                // name in the notice signals that every property may have changed.
                if (IsValid() && Data.IsValid())
                {
                    var s = Data.Save();
                    NotifyPropertyChanged(null);
                    return s;
                }
                return Status.CantSaveBecauseInvalid;
            }
            return Status.ItemDataIsMissing;

        }

        public bool IsCheckMode
        {
            get { return ((PaymentModel)this).PaymentMode == SubLedgerTransactionMode.Check; }
        }

        /// <summary>
        /// The getter returns the stored choice, and only while CanProduceCheckOnSave holds.
        /// </summary>
        public bool ProduceCheckOnSave
        {
            get { return CanProduceCheckOnSave && m_ProduceCheckOnSave; }
            set
            {
                // The stored choice is kept even while the getter hides it.
                if (!m_ProduceCheckOnSave.Equals(value))
                {
                    m_ProduceCheckOnSave = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public bool CanProduceCheckOnSave
        {
            get
            {
                // For check mode, this and CanPrintCheckNow are complementary: a new payment can
                // produce its check on save, and an existing one can print it now. For other
                // modes, both are false.
                return IsNew && ((PaymentModel)this).PaymentMode == SubLedgerTransactionMode.Check;
            }
        }

        public bool CanPrintCheckNow
        {
            get
            {
                return !IsNew && ((PaymentModel)this).PaymentMode == SubLedgerTransactionMode.Check;
            }
        }

        public string PrintCheckLabel
        {
            get
            {
                // An existing payment shows "#" and its check number, or the assign-number text
                // when there is no check or no number. A new payment shows nothing.
                if (!IsNew)
                {
                    if (((PaymentModel)this).Payment.Check == null || string.IsNullOrEmpty(((PaymentModel)this).Payment.Check.Number))
                        return ModelStrings.TxtAssignNumber;
                    return "#" + ((PaymentModel)this).Payment.Check.Number;
                }
                return "";
            }
        }

        public override bool UseUserDescription
        {
            get
            {
                return true;
            }
        }

        internal SupplierTransaction Transaction
        {
            get
            {
                if (m_ClientTransaction == null)
                {
                    m_ClientTransaction = Data as SupplierTransaction;
                }

                return m_ClientTransaction;
            }
        }

        public override bool CanEditApplied
        {
            get
            {
                // New payments are always editable. Otherwise the permission manager decides,
                // using the arguments as given.
                return IsNew || Singleton<PermissionManager>.Instance.HasAccess(-1314, 2, Context);
            }
        }

        protected override bool ComputeCanEditHeader
        {
            get
            {
                // The header is editable only if the base allows it, no check number has been
                // assigned and the mode is not EBilling.
                return base.ComputeCanEditHeader && (((PaymentModel)this).Payment.Check == null || string.IsNullOrEmpty(((PaymentModel)this).Payment.Check.Number)) && ((PaymentModel)this).Payment.TransMode != SubLedgerTransactionMode.EBilling;
            }
        }

        internal GLTransaction GLTransaction
        {
            get
            {
                return ((SubLedgerTransaction)Transaction).GLTransactionRef;
            }
        }

        #endregion

        #region Functions

        protected override void InitializeValidationManager()
        {
            base.InitializeValidationManager();
            // The system-accounts rule is checked for the AP payment type in this Context, and the
            // selected bank is validated separately.
            ValidationManager.RegisterBR("", "SystemAccounts", x => ValidateSystemAccountsRule(x, Context, SubLedgerTransactionType.APPayment));
            ValidationManager.Register("SelectedBank", ValidateSelectedBank);
        }

        public string GLDescription
        {
            get { return GLTransaction != null ? GLTransaction.Description : string.Empty; }
            set
            {
                // Without a GL transaction the setter does nothing and the getter returns an empty
                // string.
                if (GLTransaction == null) return;
                if (GLTransaction.Description == value) return;
                GLTransaction.Description = value;
                NotifyPropertyChanged();
            }
        }

        public string UserDescription
        {
            get
            {
                // The user part is the text before the first delimiter, trimmed. For a delimiter
                // d, "Rent d 42" gives "Rent". Without a delimiter, the whole trimmed description
                // is returned.
                if (!UseUserDescription) return string.Empty;
                var curDesc = GLDescription;
                if (string.IsNullOrEmpty(curDesc)) return string.Empty;
                var delimiter = UserDescriptionDelimeter;
                if (string.IsNullOrEmpty(delimiter)) return curDesc.Trim();
                return curDesc.Split(new[] { delimiter }, StringSplitOptions.None).First().Trim();
            }
            set
            {
                // The text after the last delimiter is kept, with the delimiter in front, and the
                // new value is joined to it with a space. For example, "Old d 42" set to "New"
                // becomes "New d 42". Without a delimiter occurrence, the result is the value
                // followed by a space. Without any delimiter, the value replaces the description
                // as is.
                if (UseUserDescription && !string.IsNullOrEmpty(UserDescriptionDelimeter))
                {
                    var rightPart = string.Empty;
                    if (!string.IsNullOrEmpty(GLDescription))
                    {
                        var splittedValue = GLDescription.Split(new[] { UserDescriptionDelimeter }, StringSplitOptions.None);
                        if (splittedValue.Length > 1)
                        {
                            rightPart = UserDescriptionDelimeter + splittedValue.Last();
                        }
                    }
                    GLDescription = string.Format("{0} {1}", string.IsNullOrEmpty(value) ? string.Empty : value, rightPart);
                }
                else if (string.IsNullOrEmpty(UserDescriptionDelimeter))
                {
                    GLDescription = value;
                }
            }
        }

        protected override string UserDescriptionDelimeter
        {
            get
            {
                // With a reference, the French delimiter is used when the description already
                // contains it after position 0, and the English one otherwise. A match at position
                // 0 does not count.
                if (!string.IsNullOrEmpty(Reference))
                {
                    var frStr = CoreStrings.ResourceManager.GetString("ReferenceDescriptionDelimeter",
                        System.Globalization.CultureInfo.GetCultureInfo("fr-FR"));
                    if (!string.IsNullOrEmpty(GLDescription) && GLDescription.IndexOf("/ " + frStr) > 0)
                    {
                        return "/ " + frStr;
                    }

                    return "/ " + CoreStrings.ResourceManager.GetString("ReferenceDescriptionDelimeter",
                        System.Globalization.CultureInfo.GetCultureInfo("en-US"));
                }

                // With a produced check, the choice between the French and English forms of the
                // check label works the same way.
                if (CheckAlreadyProduced)
                {
                    var frStr = CoreStrings.ResourceManager.GetString("NoCheck", System.Globalization.CultureInfo.GetCultureInfo("fr-FR")) + " : ";
                    if (!string.IsNullOrEmpty(GLDescription) && GLDescription.IndexOf("/ " + frStr) > 0)
                    {
                        return "/ " + frStr;
                    }

                    return "/ " + CoreStrings.ResourceManager.GetString("NoCheck",
                        System.Globalization.CultureInfo.GetCultureInfo("en-US")) + " :";
                }

                // A null delimiter makes the whole description the user part.
                return null;
            }
        }
        #endregion
    }
}
