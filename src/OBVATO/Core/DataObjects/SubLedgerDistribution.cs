using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A line of the distribution of an invoice or a provision among the firm's members: the hours
    /// billed for one actor, their amount and its adjustment, and the line's total.
    /// </summary>
    public class SubLedgerDistribution : BusinessObject
    {
        private LazyBusinessObject<SubLedgerTransaction> m_TransactionRef;
        private LazyBusinessObject<Actor> m_ActorRef;

        public SubLedgerDistribution(Context context = null) : base(context)
        {
        }

        public SubLedgerDistribution(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public SubLedgerDistribution(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            m_TransactionRef = new LazyBusinessObject<SubLedgerTransaction>(Singleton<SubLedgerTransactionCreator>.Instance, this, SubLedgerDistributionAttributes.TransactionId, false, Context);
            m_ActorRef = new LazyBusinessObject<Actor>(Singleton<ActorCreator>.Instance, this, SubLedgerDistributionAttributes.ActorId, false, Context);
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DASubLedgerDistribution(Context.Storage);
        }

        public int TransactionId
        {
            get { return Convert.ToInt32(Attributes[SubLedgerDistributionAttributes.TransactionId]); }
            set
            {
                if (SetAttribute(SubLedgerDistributionAttributes.TransactionId, value))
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
            get { return Convert.ToInt32(Attributes[SubLedgerDistributionAttributes.ActorId]); }
            set
            {
                if (SetAttribute(SubLedgerDistributionAttributes.ActorId, value))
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

        public decimal BilledHour
        {
            get { return Convert.ToDecimal(Attributes[SubLedgerDistributionAttributes.BilledHour]); }
            set { SetAttribute(SubLedgerDistributionAttributes.BilledHour, value); }
        }

        /// <summary>
        /// The value of the billed hours at the actors' rates; kept unrounded while it is summed.
        /// </summary>
        public decimal BilledHourMnt
        {
            get { return Convert.ToDecimal(Attributes[SubLedgerDistributionAttributes.BilledHourMnt]); }
            set
            {
                if (SetAttribute(SubLedgerDistributionAttributes.BilledHourMnt, value))
                    UpdateTotal();
            }
        }

        /// <summary>
        /// What the invoice billed above (or below) the value of the hours, for this actor.
        /// </summary>
        public decimal BilledAjustementMnt
        {
            get { return Convert.ToDecimal(Attributes[SubLedgerDistributionAttributes.BilledAjustementMnt]); }
            set
            {
                if (SetAttribute(SubLedgerDistributionAttributes.BilledAjustementMnt, value))
                    UpdateTotal();
            }
        }

        /// <summary>
        /// The actor's share of the fees: the hours' value plus the adjustment, as an amount.
        /// </summary>
        public decimal TotalMnt
        {
            get { return Convert.ToDecimal(Attributes[SubLedgerDistributionAttributes.TotalMnt]); }
            // Set directly when the net amount is edited; a later change of the hours or of the
            // adjustment computes it again.
            set { SetAttribute(SubLedgerDistributionAttributes.TotalMnt, value.AsAmount(), nameof(TotalMnt)); }
        }

        private void UpdateTotal()
        {
            SetAttribute(SubLedgerDistributionAttributes.TotalMnt, (BilledHourMnt + BilledAjustementMnt).AsAmount(), nameof(TotalMnt));
        }
    }
}
