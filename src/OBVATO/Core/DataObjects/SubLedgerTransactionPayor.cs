/*
 * Records that one actor pays a share of a sub-ledger transaction: the row holds the transaction
 * id, the actor id and the amount owed. Both ends are read lazily, through
 * SubLedgerTransactionCreator and ActorCreator. Setting an id drops the matching loaded object, so
 * it is read again for the new id. Amounts pass through AsAmount before they are stored.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A payor of a sub-ledger transaction and the part of its amount that the payor owes.
    /// </summary>
    public class SubLedgerTransactionPayor : BusinessObject
    {
        private LazyBusinessObject<SubLedgerTransaction> m_TransactionRef;
        private LazyBusinessObject<Actor> m_ActorRef;

        public SubLedgerTransactionPayor(Context context = null) : base(context)
        {
        }

        public SubLedgerTransactionPayor(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public SubLedgerTransactionPayor(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            // Neither reference is read here; each is read on its first access from its id
            // attribute.
            m_TransactionRef = new LazyBusinessObject<SubLedgerTransaction>(Singleton<SubLedgerTransactionCreator>.Instance, this, SubLedgerTransactionPayorAttributes.TransactionId, false, Context);
            m_ActorRef = new LazyBusinessObject<Actor>(Singleton<ActorCreator>.Instance, this, SubLedgerTransactionPayorAttributes.ActorId, false, Context);
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DASubLedgerTransactionPayor(Context.Storage);
        }

        public int TransactionId
        {
            get { return Convert.ToInt32(Attributes[SubLedgerTransactionPayorAttributes.TransactionId]); }
            set
            {
                if (SetAttribute(SubLedgerTransactionPayorAttributes.TransactionId, value))
                {
                    // The reset happens only on a real change, so a loaded transaction that is
                    // still the right one is kept.
                    m_TransactionRef.Reset();
                    NotifyPropertyChanged(nameof(TransactionRef));
                }
            }
        }

        public SubLedgerTransaction TransactionRef
        {
            get { return m_TransactionRef.Value; }
            set { SetObjectProperty(nameof(TransactionRef), m_TransactionRef, value); }
        }

        public int ActorId
        {
            get { return Convert.ToInt32(Attributes[SubLedgerTransactionPayorAttributes.ActorId]); }
            set
            {
                if (SetAttribute(SubLedgerTransactionPayorAttributes.ActorId, value))
                {
                    m_ActorRef.Reset();
                    NotifyPropertyChanged(nameof(ActorRef));
                }
            }
        }

        public Actor ActorRef
        {
            get { return m_ActorRef.Value; }
            set { SetObjectProperty(nameof(ActorRef), m_ActorRef, value); }
        }

        public decimal Amount
        {
            // An unset amount reads as 0 through Convert.ToDecimal.
            get { return Convert.ToDecimal(Attributes[SubLedgerTransactionPayorAttributes.Amount]); }
            // The stored value is the result of AsAmount, not the value given, and Amount reads
            // that stored value back.
            set { SetAttribute(SubLedgerTransactionPayorAttributes.Amount, value.AsAmount()); }
        }
    }
}
