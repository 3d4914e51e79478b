using System;
using System.Collections.Generic;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Helpers;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// One line of a trust withdrawal: the amounts taken from a matter's trust funds for fees and
    /// for settlement (shown positive, stored negative on the trust transaction), checked against
    /// what the matter holds in trust at the withdrawal date.
    /// </summary>
    public class TrustWithdrawDetailItemModel : BusinessObjectModel
    {
        private readonly decimal m_SavedFee;
        private readonly decimal m_SavedSettlement;
        private TrustSummary m_Available;

        /// <summary>
        /// The context is that of the trust transaction.
        /// </summary>
        public TrustWithdrawDetailItemModel(TrustTransaction detail, Context context)
            : base(detail)
        {
            // A saved line already counts in the matter's trust summary: its own amounts are
            // available to it again when it is changed.
            if (!detail.IsNew)
            {
                m_SavedFee = -detail.MntFee;
                m_SavedSettlement = -detail.MntSettlement;
            }
        }

        public TrustTransaction Detail
        {
            get { return Data as TrustTransaction; }
        }

        #region Matter

        public Matter MatterRef
        {
            get { return Detail.MatterRef; }
            set
            {
                if (Detail.MatterRef != value)
                {
                    Detail.MatterRef = value;
                    OnMatterChanged();
                }
            }
        }

        public int MatterId
        {
            get { return Detail.MatterId; }
            set
            {
                if (Detail.MatterId != value)
                {
                    Detail.MatterId = value;
                    OnMatterChanged();
                }
            }
        }

        public string MatterNumber
        {
            get { return MatterRef != null ? MatterRef.Number : string.Empty; }
        }

        private void OnMatterChanged()
        {
            m_Available = null;
            NotifyPropertyChanged(nameof(MatterRef));
            NotifyPropertyChanged(nameof(MatterId));
            NotifyPropertyChanged(nameof(MatterNumber));
            NotifyAvailableChanged();
        }

        #endregion

        #region Amounts

        public int MainAccountId
        {
            get { return Detail.MainAccountId; }
            set
            {
                if (Detail.MainAccountId != value)
                {
                    Detail.MainAccountId = value;
                    NotifyPropertyChanged(nameof(MainAccountId));
                }
            }
        }

        /// <summary>
        /// The amount withdrawn for fees.
        /// </summary>
        public decimal FeeAmount
        {
            get { return -Detail.MntFee; }
            set
            {
                if (FeeAmount != value)
                {
                    Detail.MntFee = -value;
                    NotifyPropertyChanged(nameof(FeeAmount));
                    NotifyPropertyChanged(nameof(FixedTotal));
                }
            }
        }

        /// <summary>
        /// The amount withdrawn for a settlement.
        /// </summary>
        public decimal SettlementAmount
        {
            get { return -Detail.MntSettlement; }
            set
            {
                if (SettlementAmount != value)
                {
                    Detail.MntSettlement = -value;
                    NotifyPropertyChanged(nameof(SettlementAmount));
                    NotifyPropertyChanged(nameof(FixedTotal));
                }
            }
        }

        /// <summary>
        /// The whole amount withdrawn by the line.
        /// </summary>
        public decimal FixedTotal
        {
            get { return FeeAmount + SettlementAmount; }
        }

        /// <summary>
        /// The date of the withdrawal: the trust funds available are those of that date.
        /// </summary>
        public DateTime? TrustWithdrawDate
        {
            get { return Detail.TransDate; }
            set
            {
                if (Detail.TransDate != value)
                {
                    Detail.TransDate = value;
                    m_Available = null;
                    NotifyPropertyChanged(nameof(TrustWithdrawDate));
                    NotifyAvailableChanged();
                }
            }
        }

        /// <summary>
        /// The invoice withdrawal requests (InvoiceTrustWithdrawal) this line carries out: saving
        /// a new withdrawal links them to it.
        /// </summary>
        public List<int> InvoiceTrustWithdrawalIds { get; set; }

        private TrustSummary Available
        {
            get
            {
                if (m_Available == null)
                {
                    m_Available = MatterId != 0
                        ? BTFinancial.ComputeTrustSummary(new[] { MatterId }, Context, new DateRange(null, TrustWithdrawDate))
                        : new TrustSummary();
                }
                return m_Available;
            }
        }

        /// <summary>
        /// The funds held in trust for fees that the line may take.
        /// </summary>
        public decimal FeeAvailable
        {
            get { return Available.FeeAvailable + m_SavedFee; }
        }

        /// <summary>
        /// The funds held in trust for a settlement that the line may take.
        /// </summary>
        public decimal SettlementAvailable
        {
            get { return Available.SettlementAvailable + m_SavedSettlement; }
        }

        public bool FeeAllowed
        {
            get { return FeeAvailable.AmountIsPositive(false); }
        }

        public bool SettlementAllowed
        {
            get { return SettlementAvailable.AmountIsPositive(false); }
        }

        private void NotifyAvailableChanged()
        {
            NotifyPropertyChanged(nameof(FeeAvailable));
            NotifyPropertyChanged(nameof(SettlementAvailable));
            NotifyPropertyChanged(nameof(FeeAllowed));
            NotifyPropertyChanged(nameof(SettlementAllowed));
        }

        #endregion

        #region Comments

        public string Comments
        {
            get { return Detail.Description; }
            set
            {
                if (Detail.Description != value)
                {
                    Detail.Description = value;
                    NotifyPropertyChanged(nameof(Comments));
                }
            }
        }

        /// <summary>
        /// "Advance for fees (and/or settlement) to matter N / description", after the amounts of
        /// the line.
        /// </summary>
        public string GetDefaultComment()
        {
            string comment;
            if (SettlementAmount.AmountIsNotZero() && FeeAmount.AmountIsNotZero())
                comment = ModelStrings.TrustWithdrawAdvanceForFeesAndSettlement;
            else if (SettlementAmount.AmountIsNotZero())
                comment = ModelStrings.TrustWithdrawAdvanceForSettlement;
            else
                comment = ModelStrings.TrustWithdrawAdvanceForFees;
            if (MatterRef != null)
                comment += string.Format(CoreStrings.TxtToMatter, MatterRef.Number, MatterRef.Description);
            return comment;
        }

        #endregion

        #region Validation

        protected override void InitializeValidationManager()
        {
            base.InitializeValidationManager();
            ValidationManager.Register(nameof(FeeAmount), ValidateFeeAmount);
            ValidationManager.Register(nameof(SettlementAmount), ValidateSettlementAmount);
        }

        private void ValidateFeeAmount(ValidationResult result)
        {
            if (FeeAmount.AmountIsNegative(false))
            {
                result.ErrorMessage = CoreStrings.ErrLedgerTransAmountInvalid;
            }
            else if (FeeAmount + SettlementAmount > FeeAvailable + SettlementAvailable)
            {
                result.ErrorMessage = ModelStrings.TrustWithdrawHigherThanBalanceErr;
            }
            else if (FeeAmount > FeeAvailable)
            {
                // More than the fee funds: allowed, with a warning.
                result.ErrorLevel = 1;
                result.ErrorMessage = ModelStrings.TrustWithdrawalFeeAmountWarning;
            }
        }

        private void ValidateSettlementAmount(ValidationResult result)
        {
            if (SettlementAmount.AmountIsNegative(false))
            {
                result.ErrorMessage = CoreStrings.ErrLedgerTransAmountInvalid;
            }
            else if (SettlementAmount > SettlementAvailable)
            {
                result.ErrorLevel = 1;
                result.ErrorMessage = ModelStrings.TrustWithdrawalSettlementAmountWarning;
            }
        }

        #endregion
    }
}
