/*
 * Records one payor's amount within an applied detail. It holds three ids: the applied detail, the
 * transaction, and the actor. Each id has a matching reference property that is read lazily
 * through the shared creator of that type. Setting an id changes the stored attribute. When that
 * attribute really changes, the matching lazy reference is reset and a change of the reference
 * property is announced, so the id and the object it points to stay in step. Setting a reference
 * property goes through SetObjectProperty.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The part of an applied detail paid for one payor of the transaction it is applied to.
    /// </summary>
    public class AppliedDetailPayor : BusinessObject
    {
        private LazyBusinessObject<AppliedDetail> m_AppliedDetailRef;
        private LazyBusinessObject<SubLedgerTransaction> m_TransactionRef;
        private LazyBusinessObject<Actor> m_ActorRef;

        public AppliedDetailPayor(Context context = null) : base(context)
        {
        }

        public AppliedDetailPayor(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public AppliedDetailPayor(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            // Each lazy reference is tied to this object and to the id attribute it follows. The
            // references are built after base.Initialize, and every id and reference property
            // relies on them.
            m_AppliedDetailRef = new LazyBusinessObject<AppliedDetail>(Singleton<AppliedDetailCreator>.Instance, this, AppliedDetailPayorAttributes.AppliedDetailId, false, Context);
            m_TransactionRef = new LazyBusinessObject<SubLedgerTransaction>(Singleton<SubLedgerTransactionCreator>.Instance, this, AppliedDetailPayorAttributes.TransactionId, false, Context);
            m_ActorRef = new LazyBusinessObject<Actor>(Singleton<ActorCreator>.Instance, this, AppliedDetailPayorAttributes.ActorId, false, Context);
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAAppliedDetailPayor(Context.Storage);
        }

        public int AppliedDetailId
        {
            get { return Convert.ToInt32(Attributes[AppliedDetailPayorAttributes.AppliedDetailId]); }
            set
            {
                // The reset and the notice happen only when SetAttribute returns true. Setting the
                // same id again leaves the already fetched detail in place and raises no change
                // event.
                if (SetAttribute(AppliedDetailPayorAttributes.AppliedDetailId, value))
                {
                    m_AppliedDetailRef.Reset();
                    NotifyPropertyChanged(nameof(AppliedDetailRef));
                }
            }
        }

        public AppliedDetail AppliedDetailRef
        {
            get { return m_AppliedDetailRef.Value; }
            // Assigning an object goes through SetObjectProperty, which also takes the property
            // name, so the object and its AppliedDetailId attribute are kept together by the base
            // class.
            set { SetObjectProperty(nameof(AppliedDetailRef), m_AppliedDetailRef, value); }
        }

        /// <summary>
        /// The transaction the detail is applied to, whose payor this is.
        /// </summary>
        public int TransactionId
        {
            get { return Convert.ToInt32(Attributes[AppliedDetailPayorAttributes.TransactionId]); }
            set
            {
                // This follows the same rule as AppliedDetailId: the transaction reference is
                // dropped only on a real change of id.
                if (SetAttribute(AppliedDetailPayorAttributes.TransactionId, value))
                {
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
            get { return Convert.ToInt32(Attributes[AppliedDetailPayorAttributes.ActorId]); }
            set
            {
                // This follows the same rule as AppliedDetailId: the actor reference is dropped
                // only on a real change of id.
                if (SetAttribute(AppliedDetailPayorAttributes.ActorId, value))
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
            get { return Convert.ToDecimal(Attributes[AppliedDetailPayorAttributes.Amount]); }
            // The value is passed through AsAmount before it is stored, so what is read back may
            // differ from what was assigned.
            set { SetAttribute(AppliedDetailPayorAttributes.Amount, value.AsAmount()); }
        }
    }
}
