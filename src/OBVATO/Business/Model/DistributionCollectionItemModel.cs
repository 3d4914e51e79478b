/*
 * Wraps one SubLedgerDistribution row, an actor's share of a transaction's fee, for editing. The
 * fee total is supplied by the owning collection and kept on the model, and both percentages are
 * computed against it. For credit transactions every amount is shown with its sign reversed and
 * reversed again when stored, so users always enter positive shares. The display name and credit
 * flag are fixed when the model is constructed.
 */
using System;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;

using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Business.Model
{
    public class DistributionCollectionItemModel : BusinessObjectModel
    {

        #region Fields
        /// <summary>
        /// Copied from the actor at construction; not tracked against later actor changes.
        /// </summary>
        string m_Name;
        /// <summary>
        /// Fee total used as the denominator of both ratios.
        /// </summary>
        decimal m_TransactionFee;
        /// <summary>
        /// Cached cast of Data, filled on first use of Detail and cleared on detach.
        /// </summary>
        SubLedgerDistribution m_Detail;
        
        #endregion

        public DistributionCollectionItemModel(SubLedgerDistribution detail, decimal transFee)
            : base(detail)
        {
            // Requires the detail to have both ActorRef and TransactionRef set when the model is
            // constructed.
            this.Name = detail.ActorRef.DisplayName;
            this.TransactionFee = transFee;
            // Every transaction type other than Debit is treated as a credit.
            this.IsCredit = detail.TransactionRef.TransType != SubLedgerTransactionType.Debit;
        }

        #region Properties

        public int ActorId => Detail.ActorId;

        public string Name
        {
            get
            {
                return m_Name;
            }
            set
            {
                if (m_Name != value)
                {
                    m_Name = value;
                    this.NotifyPropertyChanged("Name");
                }
            }
        }
        public decimal BilledHour
        {
            get
            {
                return Detail.BilledHour;
            }
            set
            {
                if (Detail.BilledHour != value)
                {
                    Detail.BilledHour = value;
                    this.NotifyPropertyChanged("BilledHour");
                }
            }
        }

        /// <summary>
        /// Not stored on the distribution and raises no change notification.
        /// </summary>
        public decimal TransactionFee
        {
            get
            {
                return m_TransactionFee;
            }
            set
            {
                m_TransactionFee = value;
            }
        }

        /// <summary>
        /// Returns true when the TransactionFee amount is zero.
        /// </summary>
        public bool IsVoid
        {
            get
            {
                return TransactionFee.AmountIsZero();
            }
        }

        /// <summary>
        /// Pourcentage = (BilledMnt + BilledAdjMnt) / TransactionFee * 100 
        /// </summary>
        public decimal BilledRatio
        {
            get
            { 
                // Example: fee 200, BilledHourMnt 30, BilledAjustementMnt 10 gives (30 + 10) * 100
                // / 200 = 20. A zero fee yields 0 instead of dividing.
                return TransactionFee.AmountIsNotZero() ? (BilledHourMnt + BilledAjustementMnt) * 100 / TransactionFee : Decimal.Zero;
            }
            set
            { 
               
            }
        }
            
        /// <summary>
        /// Encasissement d'honoraire.
        /// </summary>
        public decimal BilledHourMnt
        {
            get
            {
                // With IsCredit set, a stored 50 reads as -50.
                return AdjustSignAmount(Detail.BilledHourMnt);
            }
            set
            {
                // Sign reversal is its own inverse, so setting -50 on a credit stores 50 and reads
                // back -50.
                if (Detail.BilledHourMnt != AdjustSignAmount(value))
                {
                    Detail.BilledHourMnt = AdjustSignAmount(value);
                    this.NotifyPropertyChanged("BilledHourMnt");
                    // BilledRatio is derived from this amount, so its binding is refreshed too.
                    this.NotifyPropertyChanged("BilledRatio");
                }
            }
        }
        /// <summary>
        /// Ajustement règlement des intervenants.
        /// </summary>
        public decimal BilledAjustementMnt
        {
            get
            {
                return AdjustSignAmount(Detail.BilledAjustementMnt);
            }
            set
            {
                if (Detail.BilledAjustementMnt != AdjustSignAmount(value))
                {
                    Detail.BilledAjustementMnt = AdjustSignAmount(value);
                    this.NotifyPropertyChanged("BilledAjustementMnt");
                    this.NotifyPropertyChanged("BilledRatio");
                }
            }
        }
        /// <summary>
        /// Net à distribuer.
        /// </summary>
        public decimal NetMnt
        {
            get
            {
                // Shown with the same credit sign reversal as the other amounts.
                return AdjustSignAmount(Detail.TotalMnt);
            }
            set
            {
                if (Detail.TotalMnt != AdjustSignAmount(value))
                {
                    Detail.TotalMnt = AdjustSignAmount(value);
                    this.NotifyPropertyChanged("NetMnt");
                    // NetRatio depends on NetMnt and is refreshed with it.
                    this.NotifyPropertyChanged("NetRatio");
                }
            }
        }

        /// <summary>
        /// Pourcentage = NetMnt / TransactionFee * 100 
        /// </summary>        
        public decimal NetRatio
        {
            get
            {
                // Example: NetMnt 50 with fee 200 gives 25. A zero fee yields 0.
                return TransactionFee.AmountIsNotZero() ? NetMnt * 100 / TransactionFee : Decimal.Zero;
            }

            set
            {
                if (TransactionFee.AmountIsNotZero())
                {
                    // Converts the percentage back to an amount: 25 with fee 200 gives 50, passed
                    // through AsAmount and then the NetMnt setter, which applies the credit sign
                    // and raises both notifications. With a zero fee the value is ignored.
                    NetMnt = (value * TransactionFee / 100).AsAmount();
                }
            }
        }

        #endregion

        #region BusinessObjectModel Members


        protected override void AttachData()
        {
            base.AttachData();
        }

        public override void OnDataPropertyChanged(string propertyName)
        {
            base.OnDataPropertyChanged(propertyName);
        }

        protected override void DetachData()
        {
            base.DetachData();
            m_Detail = null;
        }

        internal SubLedgerDistribution Detail
        {
            get
            {
                if (m_Detail == null)
                {
                    // Cast once from Data and reused until DetachData resets it.
                    m_Detail = this.Data as SubLedgerDistribution;
                }
                return m_Detail;
            }
        }

        #endregion

        #region Local Function
        /// <summary>
        /// Changing it later flips the sign of every amount read or written.
        /// </summary>
        public bool IsCredit { get; set; }

        private decimal AdjustSignAmount(decimal mnt)
        {
            return IsCredit ? -mnt : mnt;
        }

        #endregion

    }
}
