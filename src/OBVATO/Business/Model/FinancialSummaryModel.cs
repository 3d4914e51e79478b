using System;
using System.Linq;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using OBVATO.Utilities.Helpers;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// Financial summary of a set of matters (of the whole firm when no matter is given): work in
    /// progress (TEC), receivable, billed, trust and supplier totals, computed by BTFinancial.
    /// UpdateAmount computes the client side (the supplier side for a summary made for a supplier),
    /// UpdateSupplierAmount the supplier side; with SummaryToday only the transactions up to today
    /// are counted.
    /// </summary>
    public class FinancialSummaryModel : JCBaseModel
    {
        private readonly int[] m_MatterIds;
        private bool m_SummaryToday;
        private bool m_IsExpanded;
        private readonly bool m_ForSupplier;
        private bool m_IsSupplier;
        private TecSummary m_TEC = new TecSummary();
        private BilledSummary m_Billed = new BilledSummary();
        private TrustSummary m_Trust = new TrustSummary();
        private decimal m_IncomesTotal;
        private FinancialStatusModel m_CreditStatus;

        public FinancialSummaryModel(Context context) : this(context, null)
        {
        }

        /// <summary>
        /// forSupplier: the matters are those of a supplier (a payment of a remuneration or by
        /// credit card), so UpdateAmount computes the supplier side.
        /// </summary>
        public FinancialSummaryModel(Context context, int[] matterIds, bool forSupplier = false)
        {
            Context = context;
            m_MatterIds = matterIds ?? new int[0];
            m_ForSupplier = forSupplier;
        }

        public Context Context { get; private set; }

        public int[] MatterIds
        {
            get { return m_MatterIds; }
        }

        /// <summary>
        /// The feature that guards the ledger transactions: updating the amounts needs the right to modify them.
        /// </summary>
        public int PermissionId
        {
            get { return Singleton<PermissionManager>.Instance.GetClassIdForPermission(typeof(SubLedgerTransaction)); }
        }

        /// <summary>
        /// Counts only the transactions up to today; changing it computes the amounts again.
        /// </summary>
        public bool SummaryToday
        {
            get { return m_SummaryToday; }
            set
            {
                if (m_SummaryToday != value)
                {
                    m_SummaryToday = value;
                    NotifyPropertyChanged(nameof(SummaryToday));
                    if (m_IsSupplier || m_ForSupplier)
                        UpdateSupplierAmount();
                    else
                        UpdateAmount();
                }
            }
        }

        public bool IsExpanded
        {
            get { return m_IsExpanded; }
            set
            {
                if (m_IsExpanded != value)
                {
                    m_IsExpanded = value;
                    NotifyPropertyChanged(nameof(IsExpanded));
                }
            }
        }

        /// <summary>
        /// The last date counted: today with SummaryToday, else none (every transaction).
        /// </summary>
        public DateTime? SummaryDate
        {
            get { return m_SummaryToday ? DateTime.Today : (DateTime?)null; }
        }

        public TecSummary TEC { get { return m_TEC; } }

        public BilledSummary Billed { get { return m_Billed; } }

        public TrustSummary Trust { get { return m_Trust; } }

        /// <summary>
        /// Work in progress: time and expenses not billed yet.
        /// </summary>
        public decimal TECTotal { get { return m_TEC.Total; } }

        /// <summary>
        /// The balance owed: receivable from the clients, or payable to the suppliers after UpdateSupplierAmount.
        /// </summary>
        public decimal IncomesTotal { get { return m_IncomesTotal; } }

        /// <summary>
        /// Funds held in trust.
        /// </summary>
        public decimal TrustTotal { get { return m_Trust.Amount; } }

        /// <summary>
        /// Credit limit status of the matter (of its client's matters), when the summary is of one matter.
        /// </summary>
        public FinancialStatusModel CreditStatus { get { return m_CreditStatus; } }

        /// <summary>
        /// Whether there is something to sum: a matter summary without a matter has nothing.
        /// </summary>
        protected virtual bool HasMatters
        {
            get { return true; }
        }

        public void UpdateAmount()
        {
            if (m_ForSupplier)
            {
                UpdateSupplierAmount();
                return;
            }
            m_IsSupplier = false;
            if (!HasMatters)
            {
                ClearAmounts();
                return;
            }
            DateTime? date = SummaryDate;
            DateRange dates = date.HasValue ? new DateRange(null, date) : null;
            m_TEC = BTFinancial.ComputeTEC(m_MatterIds, Context, date) ?? new TecSummary();
            m_IncomesTotal = BTFinancial.ComputeReceivable(m_MatterIds, Context, date);
            m_Billed = BTFinancial.ComputeClientBilledSummary(m_MatterIds, Context, dates) ?? new BilledSummary();
            m_Trust = BTFinancial.ComputeTrustSummary(m_MatterIds, Context, dates) ?? new TrustSummary();
            UpdateCreditSection();
            NotifyPropertyChanged(null);
        }

        public void UpdateSupplierAmount()
        {
            m_IsSupplier = true;
            if (!HasMatters)
            {
                ClearAmounts();
                return;
            }
            DateTime? date = SummaryDate;
            DateRange dates = date.HasValue ? new DateRange(null, date) : null;
            m_TEC = new TecSummary();
            m_IncomesTotal = BTFinancial.ComputePayable(m_MatterIds, Context, date);
            m_Billed = BTFinancial.ComputeSupplierBilledSummary(m_MatterIds, Context, dates) ?? new BilledSummary();
            m_Trust = new TrustSummary();
            NotifyPropertyChanged(null);
        }

        private void ClearAmounts()
        {
            m_TEC = new TecSummary();
            m_IncomesTotal = decimal.Zero;
            m_Billed = new BilledSummary();
            m_Trust = new TrustSummary();
            NotifyPropertyChanged(null);
        }

        /// <summary>
        /// Reads the credit limit status again (the matter or its client changed).
        /// </summary>
        public void UpdateCreditSection()
        {
            Matter matter = m_MatterIds.Length == 1 ? Singleton<MatterCreator>.Instance.Create(m_MatterIds[0], Context) : null;
            m_CreditStatus = FinancialStatusHelper.GetFinancialStatus(matter);
            NotifyPropertyChanged(nameof(CreditStatus));
        }
    }

    /// <summary>
    /// Financial summary of one matter.
    /// </summary>
    public class MatterFinancialSummaryModel : FinancialSummaryModel
    {
        public MatterFinancialSummaryModel(Context context, int? matterId, bool forSupplier = false)
            : base(context, matterId.HasValue ? new int[] { matterId.Value } : new int[0], forSupplier)
        {
        }

        public int? MatterId
        {
            get { return MatterIds.Length > 0 ? MatterIds[0] : (int?)null; }
        }

        protected override bool HasMatters
        {
            get { return MatterId.HasValue; }
        }
    }
}
