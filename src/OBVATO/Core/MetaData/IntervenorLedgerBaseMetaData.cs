/*
 * Holds per-intervenor invoice settings: an optional percent and amount, an inclusion flag, an
 * address id and an optional RepondantActorId. Each setter stores the value as given and raises a
 * notification named after its property only when the value changes. The class ties no rule
 * between the percent and the amount, and the factory below passes a constructor delegate to its
 * base.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using OBVATO.Utilities.DateTimeUtil;

namespace OBVATO.Core.MetaData
{
    public class IntervenorLedgerBaseMetaData : BaseMetaData
	{
		/// <summary>
		/// Null differs from zero here, so moving from 0 to null counts as a change and notifies.
		/// </summary>
		private decimal ? m_InvoicePercentValue;
		public decimal? InvoicePercentValue { get { return m_InvoicePercentValue; } set { if (m_InvoicePercentValue != value) { m_InvoicePercentValue = value; NotifyPropertyChanged("InvoicePercentValue"); } } }

		private decimal ? m_InvoiceAmountValue;
		public decimal ? InvoiceAmountValue { get { return m_InvoiceAmountValue; } set { if (m_InvoiceAmountValue != value) { m_InvoiceAmountValue = value; NotifyPropertyChanged("InvoiceAmountValue"); } } }

		private bool m_IsIncluded;
		public bool IsIncluded { get { return m_IsIncluded; } set { if (m_IsIncluded != value) { m_IsIncluded = value; NotifyPropertyChanged("IsIncluded"); } } }

		private int m_AddressId;
		public int AddressId { get { return m_AddressId; } set { if (m_AddressId != value) { m_AddressId = value; NotifyPropertyChanged("AddressId"); } } }

        private int? m_RepondantActorId;
        public int? RepondantActorId { get { return m_RepondantActorId; } set { if (m_RepondantActorId != value) { m_RepondantActorId = value; NotifyPropertyChanged("RepondantActorId"); } } }
    }

	public class IntervenorLedgerBaseMetaDataFactory : MetaDataFactoryRegister<IntervenorLedgerBaseMetaData>
	{
		public IntervenorLedgerBaseMetaDataFactory() : base(() => { return new IntervenorLedgerBaseMetaData(); })
		{}
	}
}
