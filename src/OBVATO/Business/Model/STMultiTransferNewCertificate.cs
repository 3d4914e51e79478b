/*
 * Holds one certificate produced by a multi-share transfer as a bindable, validatable model: its
 * operation, rank, debit and credit shareholder ids, three stored totals, and the new certificate
 * and transfer numbers. Each setter writes its field only when the value differs and then raises a
 * change notification. The two id setters also drop their cached actor and notify the matching
 * name property, so bound names refresh. Names come from actors loaded lazily through
 * CorpoActorCreator with the Context given at construction. Validation covers only the two
 * numbers, both reported as level 1 messages.
 */
using System;
using OBVATO.Core;
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// A certificate resulting from the transfer, moving shares from a debit shareholder to a
    /// credit shareholder.
    /// </summary>
    public class STMultiTransferNewCertificate : ValidableObjectModel
    {
        private ShareOperations m_Operation;
        private int? m_DebitShareholderId;
        private int? m_CreditShareholderId;
        private decimal m_TotalQuantity;
        private decimal m_TotalAmount;
        private decimal m_TotalPaidAmount;
        private string m_NewCertificateNumber;
        private string m_NewTransferNumber;
        /// <summary>
        /// Cached actor for DebitShareholderId; null means not loaded yet or no id set.
        /// </summary>
        private CorpoActor m_DebitShareholder;
        private CorpoActor m_CreditShareholder;
        private int m_Rank;
        /// <summary>
        /// Context is passed to every actor lookup, so it should be set before any name is read.
        /// </summary>
        public STMultiTransferNewCertificate(Context context)
        {
            Context = context;
        }

        /// <summary>
        /// Changing Context later raises no notification and does not clear cached actors, so names
        /// already loaded keep coming from the earlier context.
        /// </summary>
        public Context Context
        {
            get;
            set;
        }

        public int Rank
        {
            get { return m_Rank; }
            set
            {
                // The equality guard keeps repeated assignments of the same rank from raising
                // redundant notifications.
                if (m_Rank != value)
                {
                    m_Rank = value;
                    NotifyPropertyChanged("Rank");
                }
            }
        }

        public ShareOperations Operation
        {
            get
            {
                return m_Operation;
            }
            set
            {
                if (m_Operation != value)
                {
                    m_Operation = value;
                    NotifyPropertyChanged("Operation");
                }
            }
        }

        public int? DebitShareholderId
        {
            get
            {
                return m_DebitShareholderId;
            }
            set
            {
                if (m_DebitShareholderId != value)
                {
                    m_DebitShareholderId = value;
                    // The cache is cleared before the notifications so a handler that reads
                    // DebitShareholderName sees the new actor and not the previous one.
                    m_DebitShareholder = null;
                    NotifyPropertyChanged("DebitShareholderId");
                    NotifyPropertyChanged("DebitShareholderName");
                }
            }
        }

        /// <summary>
        /// Reading this triggers the lazy load; it yields an empty string when the id is null, the
        /// lookup returns null, or the actor has no Actor.
        /// </summary>
        public string DebitShareholderName
        {
            get
            {
                return DebitShareholder != null && DebitShareholder.Actor != null ? DebitShareholder.Actor.DisplayName : String.Empty;
            }
        }

        public int? CreditShareholderId
        {
            get
            {
                return m_CreditShareholderId;
            }
            set
            {
                if (m_CreditShareholderId != value)
                {
                    m_CreditShareholderId = value;
                    // Same ordering as the debit side: clear the cached actor first, then notify,
                    // so CreditShareholderName is re-resolved.
                    m_CreditShareholder = null;
                    NotifyPropertyChanged("CreditShareholderId");
                    NotifyPropertyChanged("CreditShareholderName");
                }
            }
        }

        public string CreditShareholderName
        {
            get
            {
                return CreditShareholder != null && CreditShareholder.Actor != null ? CreditShareholder.Actor.DisplayName : String.Empty;
            }
        }

        public decimal TotalQuantity
        {
            get
            {
                // Unlike the assignee, the totals here are stored separately and not derived from
                // each other.
                return m_TotalQuantity;
            }
            set
            {
                if (m_TotalQuantity != value)
                {
                    m_TotalQuantity = value;
                    NotifyPropertyChanged("TotalQuantity");
                }
            }
        }

        /// <summary>
        /// Independent of TotalQuantity and TotalPaidAmount: setting a quantity does not recompute
        /// this, and nothing here keeps paid amount at or below total.
        /// </summary>
        public decimal TotalAmount
        {
            get
            {
                return m_TotalAmount;
            }
            set
            {
                if (m_TotalAmount != value)
                {
                    m_TotalAmount = value;
                    NotifyPropertyChanged("TotalAmount");
                }
            }
        }

        /// <summary>
        /// No check ties this to TotalAmount; for example, 300 paid against 250 total is accepted
        /// by this class.
        /// </summary>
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

        public string NewCertificateNumber
        {
            get
            {
                return m_NewCertificateNumber;
            }
            set
            {
                if (m_NewCertificateNumber != value)
                {
                    m_NewCertificateNumber = value;
                    NotifyPropertyChanged("NewCertificateNumber");
                }
            }
        }

        public string NewTransferNumber
        {
            get
            {
                return m_NewTransferNumber;
            }
            set
            {
                if (m_NewTransferNumber != value)
                {
                    m_NewTransferNumber = value;
                    NotifyPropertyChanged("NewTransferNumber");
                }
            }
        }

        /// <summary>
        /// Raises no change notification; it only decides whether ValidateNewCertificateNumber
        /// reports a missing number.
        /// </summary>
        public bool UseCertificate { get; set; }

        /// <summary>
        /// Difference from  TotalAmount and TotalPaidAmount in order to set balance
        /// </summary>
        public decimal DiffAmount { get; set; }

        /// <summary>
        /// Only the two numbers are registered; shareholders, operation, rank and amounts have no
        /// validators in this class.
        /// </summary>
        protected override void InitializeValidationManager()
        {
            ValidationManager.Register("NewCertificateNumber", ValidateNewCertificateNumber);
            ValidationManager.Register("NewTransferNumber", ValidateNewTransferNumber);
        }

        private void ValidateNewCertificateNumber(ValidationResult result)
        {
            // Certificate number is required only when a certificate is used, and missing it is
            // level 1.
            if (UseCertificate && string.IsNullOrWhiteSpace(NewCertificateNumber))
            {
                // Level 1 marks this as a warning, so it is left out when messages are gathered at
                // level 0.
                result.ErrorLevel = 1;
                result.ErrorMessage = CoreStrings.ShareTransactionNewCertificateNumberWarning;
            }
        }

        private void ValidateNewTransferNumber(ValidationResult result)
        {
            // Transfer number is checked always, as a level 1 warning.
            if (string.IsNullOrWhiteSpace(NewTransferNumber))
            {
                // Both validators set ErrorLevel before ErrorMessage and leave the result
                // untouched when the number is present.
                result.ErrorLevel = 1;
                result.ErrorMessage = CoreStrings.ShareTransactionNewTransferNumberWarning;
            }
        }

        private CorpoActor DebitShareholder
        {
            get
            {
                // Resolved on first use and cached until DebitShareholderId changes.
                if (m_DebitShareholder == null && DebitShareholderId != null)
                {
                    // If Create returns null, the cache stays null and the next read calls Create
                    // again.
                    m_DebitShareholder = Singleton<CorpoActorCreator>.Instance.Create(DebitShareholderId.Value, Context);
                }
                return m_DebitShareholder;
            }
        }

        private CorpoActor CreditShareholder
        {
            get
            {
                // Cached the same way as the debit shareholder; changing the id reloads the actor
                // on next use.
                if (m_CreditShareholder == null && CreditShareholderId != null)
                {
                    // The credit actor is also resolved with the shared Context, so both sides of
                    // the certificate come from the same context.
                    m_CreditShareholder = Singleton<CorpoActorCreator>.Instance.Create(CreditShareholderId.Value, Context);
                }
                return m_CreditShareholder;
            }
        }
    }
}
