/*
 * Ties a reserved trust amount to two sub-ledger transactions: the invoice, through InvoiceId (an
 * int, never null), and the withdrawal, through the nullable WithdrawalId. Each transaction has a
 * LazyBusinessObject built with the same SubLedgerTransactionCreator. Changing an id resets its
 * reference and announces the matching object property. Amount goes through AsAmount on write, and
 * IsActive is a plain flag. Initialize must have run before either reference is read.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// An amount of trust funds reserved to pay an invoice. Active while the amount is still to be
    /// withdrawn; once the trust withdrawal is made it refers to it.
    /// </summary>
    public class InvoiceTrustWithdrawal : BusinessObject
    {
        private LazyBusinessObject<SubLedgerTransaction> m_InvoiceRef;
        private LazyBusinessObject<SubLedgerTransaction> m_WithdrawalRef;

        public InvoiceTrustWithdrawal(Context context = null) : base(context)
        {
        }

        public InvoiceTrustWithdrawal(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public InvoiceTrustWithdrawal(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            // Both references use the transaction creator; the invoice and the withdrawal are told
            // apart only by the attribute whose id each one follows.
            m_InvoiceRef = new LazyBusinessObject<SubLedgerTransaction>(Singleton<SubLedgerTransactionCreator>.Instance, this, InvoiceTrustWithdrawalAttributes.InvoiceId, false, Context);
            m_WithdrawalRef = new LazyBusinessObject<SubLedgerTransaction>(Singleton<SubLedgerTransactionCreator>.Instance, this, InvoiceTrustWithdrawalAttributes.WithdrawalId, false, Context);
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAInvoiceTrustWithdrawal(Context.Storage);
        }

        public int InvoiceId
        {
            // Convert.ToInt32 gives 0 for an unset InvoiceId, since the property type cannot hold
            // null.
            get { return Convert.ToInt32(Attributes[InvoiceTrustWithdrawalAttributes.InvoiceId]); }
            set
            {
                if (SetAttribute(InvoiceTrustWithdrawalAttributes.InvoiceId, value))
                {
                    m_InvoiceRef.Reset();
                    NotifyPropertyChanged(nameof(InvoiceRef));
                }
            }
        }

        public SubLedgerTransaction InvoiceRef
        {
            get { return m_InvoiceRef.Value; }
            set { SetObjectProperty(nameof(InvoiceRef), m_InvoiceRef, value); }
        }

        public int? WithdrawalId
        {
            // Nullable, unlike InvoiceId, because a reservation that has not been withdrawn has no
            // WithdrawalId.
            get { return Attributes[InvoiceTrustWithdrawalAttributes.WithdrawalId] as int?; }
            set
            {
                // A changed WithdrawalId resets the withdrawal reference and raises WithdrawalRef;
                // an unchanged one keeps the transaction already resolved.
                if (SetNullableAttribute(InvoiceTrustWithdrawalAttributes.WithdrawalId, value))
                {
                    m_WithdrawalRef.Reset();
                    NotifyPropertyChanged(nameof(WithdrawalRef));
                }
            }
        }

        public SubLedgerTransaction WithdrawalRef
        {
            get { return m_WithdrawalRef.Value; }
            set { SetObjectProperty(nameof(WithdrawalRef), m_WithdrawalRef, value); }
        }

        public decimal Amount
        {
            get { return Convert.ToDecimal(Attributes[InvoiceTrustWithdrawalAttributes.Amount]); }
            set { SetAttribute(InvoiceTrustWithdrawalAttributes.Amount, value.AsAmount()); }
        }

        public bool IsActive
        {
            // Convert.ToBoolean turns a missing value into false, so an unset row reads as not
            // active.
            get { return Convert.ToBoolean(Attributes[InvoiceTrustWithdrawalAttributes.IsActive]); }
            set { SetAttribute(InvoiceTrustWithdrawalAttributes.IsActive, value); }
        }
    }
}
