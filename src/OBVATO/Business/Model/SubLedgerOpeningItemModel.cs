using System;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Classes;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// One matter's opening balance of the receivables (ClientOpeningModel) or the payables
    /// (SupplierOpeningModel): a sub-ledger transaction dated before the ledger start, without
    /// general ledger entry (the general ledger's opening balance holds it already). A row whose
    /// amount stays zero is not saved.
    /// </summary>
    public class SubLedgerOpeningItemModel : BusinessObjectModel
    {
        private readonly DateTime m_OpeningDate;
        private bool? m_IsReadOnly;

        public SubLedgerOpeningItemModel(SubLedgerTransaction transaction, DateTime openingDate) : base(transaction)
        {
            m_OpeningDate = openingDate;
        }

        internal SubLedgerTransaction Transaction
        {
            get { return Data as SubLedgerTransaction; }
        }

        public string MatterNumber
        {
            get { return Transaction.MatterRef != null ? Transaction.MatterRef.Number : string.Empty; }
        }

        public string MatterDescription
        {
            get { return Transaction.MatterRef != null ? Transaction.MatterRef.Description : string.Empty; }
        }

        public string ActorName
        {
            get { return Transaction.ActorRef != null ? Transaction.ActorRef.DisplayName : string.Empty; }
        }

        public DateTime? TransDate
        {
            get { return Transaction.TransDate; }
            set
            {
                if (Transaction.TransDate != value)
                {
                    Transaction.TransDate = value;
                    NotifyPropertyChanged("TransDate");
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
                    NotifyPropertyChanged("Description");
                }
            }
        }

        /// <summary>
        /// The balance owed at the ledger start; the transaction's open balance follows it.
        /// </summary>
        public decimal Amount
        {
            get { return Transaction.TotalTransAmount; }
            set
            {
                if (Transaction.TotalTransAmount != value)
                {
                    Transaction.TotalTransAmount = value;
                    Transaction.ComputeBalance();
                    NotifyPropertyChanged("Amount");
                }
            }
        }

        /// <summary>
        /// Kept out of the save: a new row left at zero.
        /// </summary>
        public bool IsEmpty
        {
            get { return IsNew && Amount.AmountIsZero(); }
        }

        /// <summary>
        /// Read-only without the right to edit the opening balances (-1301, as the other opening
        /// screens), or when set so by the screen.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                if (m_IsReadOnly == null)
                    m_IsReadOnly = !Singleton<PermissionManager>.Instance.HasAccess(FeatureIds.LedgerTransactionTypeGLOpeningBalance, 2, Context);
                return m_IsReadOnly.Value;
            }
            set { m_IsReadOnly = value; }
        }

        protected override void InitializeValidationManager()
        {
            base.InitializeValidationManager();
            ValidationManager.Register("TransDate", (result) =>
            {
                // Opening balances come before the ledger start.
                if (TransDate >= m_OpeningDate)
                    result.ErrorMessage = ModelStrings.ErrBeforeLedgerStartupDate;
            });
        }

        /// <summary>
        /// A new row left at zero is not checked (it is not saved).
        /// </summary>
        public override bool IsValid()
        {
            return IsEmpty || base.IsValid();
        }
    }
}
