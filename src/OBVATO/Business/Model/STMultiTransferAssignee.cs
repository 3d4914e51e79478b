/*
 * Holds one assignee's part of a transfer out of a certificate: who receives shares, how many, at
 * what price per share, and how much was paid. Quantity and AmountPerShare are stored, TotalAmount
 * is derived from them, and changing either of them or TotalAmount resets TotalPaidAmount to the
 * full total, so a hand-entered paid amount lasts only until the next price or quantity change.
 * The assignee record is looked up lazily through the parent certificate's transfer model and
 * cached until AssigneeId changes. Per-property validation rules require an assignee other than
 * the transferror, a non-zero quantity, and a paid amount no greater than the total.
 */
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Business.Model
{
    public class STMultiTransferAssignee : ValidableObjectModel
    {
        private int? m_AssigneeId;
        private decimal m_Quantity;
        private decimal m_AmountPerShare;
        private decimal m_TotalPaidAmount;
        private string m_NewCertificateNumber;
        /// <summary>
        /// Cache behind Assignee; cleared whenever AssigneeId changes so a stale actor is never
        /// shown.
        /// </summary>
        private CorpoActor m_Assignee;

        /// <summary>
        /// The certificate gives access to the transfer model used by validation and the assignee
        /// lookup; both paths tolerate it being null.
        /// </summary>
        public STMultiTransferAssignee(STMultiTransferCertificate certificate) 
        {
            Certificate = certificate;
        }

        public STMultiTransferCertificate Certificate
        {
            get;
            set;
        }

        public int? AssigneeId
        {
            get
            {
                return m_AssigneeId;
            }
            set
            {
                if (m_AssigneeId != value)
                {
                    m_AssigneeId = value;
                    // Dropping the cached actor makes the next Assignee read load the new id, and
                    // AssigneeName is notified because it is derived from that actor.
                    m_Assignee = null;
                    NotifyPropertyChanged("AssigneeId");
                    NotifyPropertyChanged("AssigneeName");
                }
            }
        }

        public string AssigneeName
        {
            get
            {

                // Returns an empty string, not null, when no id is set or the lookup yields no
                // actor.
                return Assignee != null && Assignee.Actor != null ? Assignee.Actor.DisplayName : string.Empty;
            }
        }

        public decimal Quantity
        {
            get
            {
                return m_Quantity;
            }
            set
            {
                if (m_Quantity != value)
                {
                    m_Quantity = value;
                    // The paid amount follows the new total before listeners are told of the
                    // change, e.g. 10 shares at 2.50 sets it to 25.
                    TotalPaidAmount = TotalAmount;
                    NotifyPropertyChanged("Quantity");
                    NotifyPropertyChanged("TotalAmount");
                }
            }
        }

        public decimal AmountPerShare
        {
            get
            {
                return m_AmountPerShare;
            }
            set
            {
                if (m_AmountPerShare != value)
                {
                    m_AmountPerShare = value;
                    // Same reset as in Quantity, so any price change overwrites a previously
                    // entered partial payment.
                    TotalPaidAmount = TotalAmount;
                    NotifyPropertyChanged("AmountPerShare");
                    NotifyPropertyChanged("TotalAmount");
                }
            }
        }

        public decimal TotalAmount
        {
            get
            {
                return Quantity * AmountPerShare;
            }
            set
            {
                if (TotalAmount != value)
                {
                    // Derives the price per share from the total, e.g. 100 over 8 shares gives
                    // 12.5. With zero quantity the price becomes 0, so TotalAmount then reads 0
                    // rather than the value given. Decimal division need not round-trip: 100 over
                    // 3 shares stores 33.33…3, so TotalAmount reads just under 100.
                    AmountPerShare = value != 0.0M && Quantity != 0.0M ? value / Quantity : 0.0M;
                    TotalPaidAmount = TotalAmount;
                }
            }
        }

        public decimal TotalPaidAmount
        {
            get
            {
                return m_TotalPaidAmount;
            }
            set
            {
                if (m_TotalPaidAmount != value)
                {
                    m_TotalPaidAmount = value;
                    NotifyPropertyChanged("TotalPaidAmount");
                }
            }
        }

        protected override void InitializeValidationManager()
        {
            // Each rule is registered under the name of the property it reports against.
            ValidationManager.Register("AssigneeId", ValidateAssigneeId);
            ValidationManager.Register("Quantity", ValidateQuantity);
            ValidationManager.Register("AmountPerShare", ValidateAmountPerShare);
            ValidationManager.Register("TotalPaidAmount", ValidateTotalPaidAmount);
        }

        private void ValidateAssigneeId(ValidationResult result)
        {
            if (AssigneeId == null)
            {
                result.ErrorMessage = CoreStrings.ShareTransactionAssigneeMustBeSpecified;
            }

            // Checked after the null test, so when both conditions hold, this message replaces the
            // first one.
            if (Certificate != null && Certificate.TranferModel != null && AssigneeId == Certificate.TranferModel.TransferrorId)
            {
                result.ErrorMessage = CoreStrings.ShareTransactionAssigneeMustNotBeSameAsTransferror;
            }

            
        }

        private void ValidateQuantity(ValidationResult result)
        {
            // Only an exact zero fails this rule; a negative quantity is not rejected here.
            if (Quantity == 0)
            {
                result.ErrorMessage = CoreStrings.ErrorShareTransactionNoShares;
            }
        }

        private void ValidateAmountPerShare(ValidationResult result)
        {
        }

        private void ValidateTotalPaidAmount(ValidationResult result)
        {
            // Paying less than the total is allowed; only overpaying fails, e.g. 30 paid against
            // 10 × 2.50 = 25.
            if (TotalPaidAmount > TotalAmount)
            {
                result.ErrorMessage = CoreStrings.ErrorShareTransactionTotalPaidAmountGreaterThan;
            }
        }

        private CorpoActor Assignee
        {
            get
            {
                // Loaded once and cached until AssigneeId changes.
                if (m_Assignee == null && AssigneeId.HasValue && Certificate != null && Certificate.TranferModel != null)
                {
                    // The lookup needs the transfer model's context. While the id, certificate or
                    // model is missing, null is returned and the lookup is retried on the next
                    // read; a null result from Create is not cached either.
                    m_Assignee = Singleton<CorpoActorCreator>.Instance.Create(AssigneeId.Value, Certificate.TranferModel.Context);
                }
                return m_Assignee;
            }
        }
    }
}
