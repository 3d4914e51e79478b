/*
 * Holds the values entered in the adjustment step as plain bindable state: four decimal amounts, a
 * remark for each amount, and a remark for the charge-fee percentage. Every setter compares before
 * it assigns and raises PropertyChanged only on a real change. Nothing here validates or computes
 * anything; amounts start at 0 and remarks start at null until the user sets them.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// The adjustment step of the invoice wizards: the amounts added to (or, negative, taken off)
    /// the fees and outlays, extrajudicial and judicial, each with the remark printed on the
    /// invoice beside it. The wizard turns each amount that is not zero into an adjustment
    /// activity of the invoice.
    /// </summary>
    public class InvoiceAdjustementModel : JCBaseModel
    {
        private decimal m_AdjustFee;
        private decimal m_AdjustFeeJudicial;
        private decimal m_AdjustOutlay;
        private decimal m_AdjustOutlayJudicial;
        private string m_AdjustFeeRemark;
        private string m_AdjustFeeJudicialRemark;
        private string m_AdjustOutlayRemark;
        private string m_AdjustOutlayJudicialRemark;
        /// <summary>
        /// This is the only remark with no matching amount in this model.
        /// </summary>
        private string m_ChargeFeePercentageRemark;

        public InvoiceAdjustementModel(Context context)
        {
            // Kept for the wizard to use; the model itself never reads it.
            Context = context;
        }

        public Context Context { get; private set; }

        public decimal AdjustFee
        {
            get { return m_AdjustFee; }
            // Decimals compare by value, so setting 1.00 over 1.0 counts as equal; the old value
            // stays stored and no notification is raised.
            set { if (m_AdjustFee != value) { m_AdjustFee = value; NotifyPropertyChanged("AdjustFee"); } }
        }

        public decimal AdjustFeeJudicial
        {
            get { return m_AdjustFeeJudicial; }
            set { if (m_AdjustFeeJudicial != value) { m_AdjustFeeJudicial = value; NotifyPropertyChanged("AdjustFeeJudicial"); } }
        }

        public decimal AdjustOutlay
        {
            get { return m_AdjustOutlay; }
            set { if (m_AdjustOutlay != value) { m_AdjustOutlay = value; NotifyPropertyChanged("AdjustOutlay"); } }
        }

        public decimal AdjustOutlayJudicial
        {
            get { return m_AdjustOutlayJudicial; }
            set { if (m_AdjustOutlayJudicial != value) { m_AdjustOutlayJudicial = value; NotifyPropertyChanged("AdjustOutlayJudicial"); } }
        }

        public string AdjustFeeRemark
        {
            get { return m_AdjustFeeRemark; }
            // Strings compare by value, but changing null to an empty string still counts as a
            // change and raises a notification.
            set { if (m_AdjustFeeRemark != value) { m_AdjustFeeRemark = value; NotifyPropertyChanged("AdjustFeeRemark"); } }
        }

        public string AdjustFeeJudicialRemark
        {
            get { return m_AdjustFeeJudicialRemark; }
            set { if (m_AdjustFeeJudicialRemark != value) { m_AdjustFeeJudicialRemark = value; NotifyPropertyChanged("AdjustFeeJudicialRemark"); } }
        }

        public string AdjustOutlayRemark
        {
            get { return m_AdjustOutlayRemark; }
            set { if (m_AdjustOutlayRemark != value) { m_AdjustOutlayRemark = value; NotifyPropertyChanged("AdjustOutlayRemark"); } }
        }

        public string AdjustOutlayJudicialRemark
        {
            get { return m_AdjustOutlayJudicialRemark; }
            set { if (m_AdjustOutlayJudicialRemark != value) { m_AdjustOutlayJudicialRemark = value; NotifyPropertyChanged("AdjustOutlayJudicialRemark"); } }
        }

        public string ChargeFeePercentageRemark
        {
            get { return m_ChargeFeePercentageRemark; }
            set { if (m_ChargeFeePercentageRemark != value) { m_ChargeFeePercentageRemark = value; NotifyPropertyChanged("ChargeFeePercentageRemark"); } }
        }
    }
}
