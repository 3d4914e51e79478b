/*
 * Wraps a PPAInfo record for editing and gates every setter behind a permission check from
 * PermissionManager. A setter raises a property-change notification only when the stored value
 * actually differs. Rights are layered: edit needs read, and the direct-deposit rights need the
 * general rights plus a further key chosen by whether the record is for a supplier. Field
 * validation is delegated to methods on the PPAInfo object, which are registered with the base
 * validation manager. Confirmation emails are exposed through a collection model built on first
 * access and reused afterwards.
 */
using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.MetaData;
using OBVATO.Utilities;
using OBVATO.Core.BusinessTools;

namespace OBVATO.Business.Model
{
	public class PPAInfoModel : BusinessObjectModel
    {
        #region Constructors

        public PPAInfoModel(PPAInfo trans)
            : base(trans)
        {
        }
        #endregion


        /// <summary>
        /// Queried afresh on every access rather than cached in this model, so each setter check
        /// asks PermissionManager again.
        /// </summary>
        public bool CanRead
        {
            get { return PermissionManager.Instance.HasAccess(-1358, 1, Context); }
        }

        public bool CanEdit
        {
            // Requires CanRead as well, so holding the edit key alone without the read key still
            // yields false.
            get { return CanRead && PermissionManager.Instance.HasAccess(-1358, 2, Context); }
        }

        public bool CanReadDirectDeposit
        {
            get
            {
                // The permission key depends on PPAInfo.IsSupplier, and the general CanRead must
                // also hold.
                return CanRead && PermissionManager.Instance.HasAccess(PPAInfo.IsSupplier ? -1363 : -1359, 1, Context);
            }
        }

        public bool CanEditDirectDeposit
        {
            get
            {
                // Three conditions must all hold: direct-deposit read, general CanEdit, and the
                // supplier-dependent key at level 2 rather than 1.
                return CanReadDirectDeposit && CanEdit && PermissionManager.Instance.HasAccess(PPAInfo.IsSupplier ? -1363 : -1359, 2, Context);
            }
        }


        public PPAInfo PPAInfo
        {
            get
            {
                // Uses an "as" cast, so this is null when Data is not a PPAInfo, and the property
                // accessors below then throw NullReferenceException.
                return Data as PPAInfo;
            }
        }

        public PPAKindType PPAKind
        {
            get
            {
                return PPAInfo.PPAKind;
            }
            set
            {
                // Without edit rights the assignment is dropped silently, with no exception and no
                // notification. The other setters follow the same pattern.
                if (CanEdit && PPAInfo.PPAKind != value)
                {
                    PPAInfo.PPAKind = value;
                    NotifyPropertyChanged("PPAKind");

                }
            }
        }

        public DateTime? StartDate
        {
            get { return PPAInfo.StartDate; }
            set
            {
                // The comparison is on a nullable, so assigning null over null or the same date is
                // a no-op and raises nothing.
                if (CanEdit && PPAInfo.StartDate != value)
                {
                    PPAInfo.StartDate = value;
                    NotifyPropertyChanged("StartDate");
                }
            }
        }

        public DateTime? EndDate
        {
            get { return PPAInfo.EndDate; }
            set
            {
                if (CanEdit && PPAInfo.EndDate != value)
                {
                    PPAInfo.EndDate = value;
                    NotifyPropertyChanged("EndDate");
                }
            }
        }

        public decimal Amount
        {
            get { return PPAInfo.Amount; }
            set
            {
                if (CanEdit && PPAInfo.Amount != value)
                {
                    PPAInfo.Amount = value;
                    NotifyPropertyChanged("Amount");
                }
            }
        }

        /// <summary>
        /// LastDate and LastAmount have no setter in this model and pass straight through to the
        /// record.
        /// </summary>
        public DateTime? LastDate
        {
            get { return PPAInfo.LastDate; }
        }

        public decimal? LastAmount
        {
            get { return PPAInfo.LastAmount; }
        }

        public DateTime? NextDate
        {
            get { return PPAInfo.NextDate; }
            set
            {
                if (CanEdit && PPAInfo.NextDate != value)
                {
                    PPAInfo.NextDate = value;
                    NotifyPropertyChanged("NextDate");
                }
            }
        }

        public decimal NextAmount
        {
            get { return PPAInfo.NextAmount; }
            set
            {
                if (CanEdit && PPAInfo.NextAmount != value)
                {
                    PPAInfo.NextAmount = value;
                    NotifyPropertyChanged("NextAmount");
                }
            }
        }

        public string Remark
        {
            get { return PPAInfo.Remark; }
            set
            {
                if (CanEdit && PPAInfo.Remark != value)
                {
                    PPAInfo.Remark = value;
                    NotifyPropertyChanged("Remark");
                }
            }
        }

        public string DirectDepositFinancialInstitution
        {
            get { return PPAInfo.DirectDepositFinancialInstitution; }
            set
            {
                // The direct-deposit fields check CanEditDirectDeposit instead of CanEdit, and
                // that check already includes CanEdit.
                if (CanEditDirectDeposit && PPAInfo.DirectDepositFinancialInstitution != value)
                {
                    PPAInfo.DirectDepositFinancialInstitution = value;
                    NotifyPropertyChanged("DirectDepositFinancialInstitution");
                }
            }
        }

        public string DirectDepositAccountNo
        {
            get { return PPAInfo.DirectDepositAccountNo; }
            set
            {
                if (CanEditDirectDeposit && PPAInfo.DirectDepositAccountNo != value)
                {
                    PPAInfo.DirectDepositAccountNo = value;
                    NotifyPropertyChanged("DirectDepositAccountNo");
                }
            }
        }

        public string DirectDepositPayerName
        {
            get { return PPAInfo.DirectDepositPayerName; }
            set
            {
                if (CanEditDirectDeposit && PPAInfo.DirectDepositPayerName != value)
                {
                    PPAInfo.DirectDepositPayerName = value;
                    NotifyPropertyChanged("DirectDepositPayerName");
                }
            }
        }

        private MatterInvoiceEmailCollectionModel m_ConfirmationEmails;
        public MatterInvoiceEmailCollectionModel ConfirmationEmails
        {
            get
            {
                // Built once from the record's matter reference and its stored confirmation
                // emails, then the same instance is returned on every later read.
                if (m_ConfirmationEmails == null)
                {
                    m_ConfirmationEmails = new MatterInvoiceEmailCollectionModel(PPAInfo.MatterRef, Context, PPAInfo.ConfirmationEmails);
                }
                return m_ConfirmationEmails;
            }
        }

        #region protected methods

        protected override void InitializeValidationManager()
        {
            // Keys match the names the setters pass to NotifyPropertyChanged. PPAKind and Remark
            // get no rule.
            ValidationManager.Register("StartDate", new ValidationRuleMethod(PPAInfo.ValidateStartDate));
            ValidationManager.Register("EndDate", new ValidationRuleMethod(PPAInfo.ValidateEndDate));
            ValidationManager.Register("NextDate", new ValidationRuleMethod(PPAInfo.ValidateNextDate));
            ValidationManager.Register("Amount", new ValidationRuleMethod(PPAInfo.ValidateAmount));
            ValidationManager.Register("NextAmount", new ValidationRuleMethod(PPAInfo.ValidateNextAmount));

            ValidationManager.Register("DirectDepositFinancialInstitution", new ValidationRuleMethod(PPAInfo.ValidateDirectDepositFinanciaInstitution));
            ValidationManager.Register("DirectDepositAccountNo", new ValidationRuleMethod(PPAInfo.ValidateDirectDepositAccountNo));
            ValidationManager.Register("DirectDepositPayerName", new ValidationRuleMethod(PPAInfo.ValidateDirectDepositPayerName));
        }
        #endregion
    }
}
