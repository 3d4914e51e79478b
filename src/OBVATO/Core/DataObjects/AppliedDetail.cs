using System;
using System.Linq;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// An amount of a sub-ledger transaction (the source: a payment, a credit, a trust withdrawal)
    /// applied to another one (an invoice...), split into its fee, outlay and tax parts (Tax1: the
    /// provincial taxes, Tax2: GST/HST), with the payors it is applied for.
    /// </summary>
    public class AppliedDetail : BusinessObject
    {
        private LazyBusinessObject<SubLedgerTransaction> m_SourceRef;
        private LazyBusinessObject<SubLedgerTransaction> m_AppliedToRef;
        private LazyBusinessObjectCollection<AppliedDetailPayorCollection> m_Payors;

        public AppliedDetail(Context context = null) : base(context)
        {
        }

        public AppliedDetail(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public AppliedDetail(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            m_SourceRef = new LazyBusinessObject<SubLedgerTransaction>(Singleton<SubLedgerTransactionCreator>.Instance, this, AppliedDetailAttributes.SourceId, false, Context);
            m_AppliedToRef = new LazyBusinessObject<SubLedgerTransaction>(Singleton<SubLedgerTransactionCreator>.Instance, this, AppliedDetailAttributes.AppliedToId, false, Context);
            m_Payors = CreateLazyDependency(Singleton<AppliedDetailPayorCollectionCreator>.Instance, AppliedDetailPayorAttributes.AppliedDetailId);
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAAppliedDetail(Context.Storage);
        }

        /// <summary>
        /// Keeps the date of the source with the detail, so the details can be read by date
        /// without their source. What the save changes in the amount applied is taken off the
        /// balance of the transaction it is applied to and put on that of its source.
        /// </summary>
        public override Status DoSave()
        {
            if (IsDeleted)
                return base.DoSave();
            if (SourceRef != null && SourceRef.TransDate.HasValue)
                SourceTransDate = SourceRef.TransDate;
            decimal applied = Amount - (IsNew ? decimal.Zero : Convert.ToDecimal(OriginalAttributeValue(AppliedDetailAttributes.Amount)));
            Status status = base.DoSave();
            return status == Status.Success ? MoveBalances(applied) : status;
        }

        /// <summary>
        /// A deleted detail gives its amount back to the transaction it was applied to.
        /// </summary>
        public override Status DoDelete()
        {
            decimal applied = -Convert.ToDecimal(OriginalAttributeValue(AppliedDetailAttributes.Amount));
            Status status = base.DoDelete();
            return status == Status.Success ? MoveBalances(applied) : status;
        }

        private Status MoveBalances(decimal applied)
        {
            Status status = AppliedToRef != null ? AppliedToRef.MoveBalance(-applied) : Status.Success;
            if (status == Status.Success && SourceRef != null)
                status = SourceRef.MoveBalance(applied);
            return status;
        }

        /// <summary>
        /// Splits Amount into fees, outlays and the two taxes in the proportions of the
        /// transaction it is applied to: of what remains open on it (its detailed balance, this
        /// detail left out) with useBalance, else of its full amounts. The rounding difference
        /// goes to the last non-zero part, so the parts always add up to Amount. A detail applied to
        /// anything but a client transaction (a supplier's purchase...) has no parts: such a
        /// transaction has no fees, outlays or taxes to pay apart (the applied lines' model gives
        /// it no balance of each).
        /// </summary>
        public void SpreadAmountByRatio(bool useBalance)
        {
            decimal fee, outlay, tax1, tax2;
            ClientTransaction target = AppliedToRef as ClientTransaction;
            if (target == null)
            {
                FeeAmount = decimal.Zero;
                OutlayAmount = decimal.Zero;
                Tax1Amount = decimal.Zero;
                Tax2Amount = decimal.Zero;
                return;
            }

            if (useBalance)
                target.GetDetailedBalance(out fee, out outlay, out tax1, out tax2, Id);
            else
            {
                fee = target.AllFees;
                outlay = target.AllDisburse;
                tax1 = target.GetComputedTVQTVP();
                tax2 = target.GetComputedTPSTVH();
            }

            decimal[] parts = { fee, outlay, tax1, tax2 };
            decimal total = parts.Sum();
            decimal[] spread = new decimal[4];
            if (total.AmountIsZero())
            {
                spread[0] = Amount;
            }
            else
            {
                int last = Array.FindLastIndex(parts, x => x.AmountIsNotZero());
                decimal rest = Amount;
                for (int i = 0; i < 4; i++)
                {
                    if (i == last)
                        continue;
                    spread[i] = (Amount * parts[i] / total).AsAmount();
                    rest -= spread[i];
                }
                spread[last] = rest;
            }

            FeeAmount = spread[0];
            OutlayAmount = spread[1];
            Tax1Amount = spread[2];
            Tax2Amount = spread[3];
        }

        /// <summary>
        /// Takes as Amount the sum of the parts (after a part was changed).
        /// </summary>
        public void SyncSpreadToAmount()
        {
            Amount = FeeAmount + OutlayAmount + Tax1Amount + Tax2Amount;
        }

        /// <summary>
        /// The transaction the detail is applied to bills outlays only: no fees and no taxes.
        /// </summary>
        public bool IsOutlayOnly()
        {
            ClientTransaction target = AppliedToRef as ClientTransaction;
            return target != null && target.AllFees.AmountIsZero() && target.GetComputedTVQTVP().AmountIsZero()
                && target.GetComputedTPSTVH().AmountIsZero() && target.AllDisburse.AmountIsNotZero();
        }

        public int SourceId
        {
            get { return Convert.ToInt32(Attributes[AppliedDetailAttributes.SourceId]); }
            set
            {
                if (SetAttribute(AppliedDetailAttributes.SourceId, value))
                {
                    m_SourceRef.Reset();
                    NotifyPropertyChanged(nameof(SourceRef));
                }
            }
        }

        /// <summary>
        /// The transaction whose amount is applied.
        /// </summary>
        public SubLedgerTransaction SourceRef
        {
            get { return m_SourceRef.Value; }
            set { SetObjectProperty(nameof(SourceRef), m_SourceRef, value); }
        }

        public int AppliedToId
        {
            get { return Convert.ToInt32(Attributes[AppliedDetailAttributes.AppliedToId]); }
            set
            {
                if (SetAttribute(AppliedDetailAttributes.AppliedToId, value))
                {
                    m_AppliedToRef.Reset();
                    NotifyPropertyChanged(nameof(AppliedToRef));
                }
            }
        }

        /// <summary>
        /// The transaction the amount is applied to.
        /// </summary>
        public SubLedgerTransaction AppliedToRef
        {
            get { return m_AppliedToRef.Value; }
            set { SetObjectProperty(nameof(AppliedToRef), m_AppliedToRef, value); }
        }

        public decimal Amount
        {
            get { return Convert.ToDecimal(Attributes[AppliedDetailAttributes.Amount]); }
            set { SetAttribute(AppliedDetailAttributes.Amount, value.AsAmount()); }
        }

        /// <summary>
        /// A detail that may not be changed any more (a payment cancelled by an NSF).
        /// </summary>
        public bool Immutable
        {
            get { return Convert.ToBoolean(Attributes[AppliedDetailAttributes.Immutable]); }
            set { SetAttribute(AppliedDetailAttributes.Immutable, value); }
        }

        public DateTime? SourceTransDate
        {
            get { return Attributes[AppliedDetailAttributes.SourceTransDate] as DateTime?; }
            set { SetNullableAttribute(AppliedDetailAttributes.SourceTransDate, value); }
        }

        public decimal FeeAmount
        {
            get { return Convert.ToDecimal(Attributes[AppliedDetailAttributes.FeeAmount]); }
            set { SetAttribute(AppliedDetailAttributes.FeeAmount, value.AsAmount()); }
        }

        public decimal OutlayAmount
        {
            get { return Convert.ToDecimal(Attributes[AppliedDetailAttributes.OutlayAmount]); }
            set { SetAttribute(AppliedDetailAttributes.OutlayAmount, value.AsAmount()); }
        }

        /// <summary>
        /// The provincial taxes (TVQ/TVP) of the amount.
        /// </summary>
        public decimal Tax1Amount
        {
            get { return Convert.ToDecimal(Attributes[AppliedDetailAttributes.Tax1Amount]); }
            set { SetAttribute(AppliedDetailAttributes.Tax1Amount, value.AsAmount()); }
        }

        /// <summary>
        /// The federal taxes (TPS/TVH) of the amount.
        /// </summary>
        public decimal Tax2Amount
        {
            get { return Convert.ToDecimal(Attributes[AppliedDetailAttributes.Tax2Amount]); }
            set { SetAttribute(AppliedDetailAttributes.Tax2Amount, value.AsAmount()); }
        }

        public AppliedDetailPayorCollection Payors
        {
            get { return m_Payors.Value; }
        }
    }
}
