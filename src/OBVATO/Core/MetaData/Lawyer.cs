/*
 * Plain set of lawyer attributes: a BarreauId, a StartYear with no range check, and three mediator
 * flags. Each setter raises a notification named after its property only when the new value
 * differs, so assigning the same value twice notifies once.
 */
namespace OBVATO.Core.MetaData
{
    public class Lawyer : BaseMetaData
	{
		private int m_BarreauId;
		public int BarreauId { get { return m_BarreauId; } set { if (m_BarreauId != value) { m_BarreauId = value; NotifyPropertyChanged("BarreauId"); } } }

		private int m_StartYear;
		public int StartYear { get { return m_StartYear; } set { if (m_StartYear != value) { m_StartYear = value; NotifyPropertyChanged("StartYear"); } } }

		/// <summary>
		/// The three mediator flags are independent, and any combination of them may be set.
		/// </summary>
		private bool m_IsCivilMediator;
		public bool IsCivilMediator { get { return m_IsCivilMediator; } set { if (m_IsCivilMediator != value) { m_IsCivilMediator = value; NotifyPropertyChanged("IsCivilMediator"); } } }

		private bool m_IsFamilyMediator;
		public bool IsFamilyMediator { get { return m_IsFamilyMediator; } set { if (m_IsFamilyMediator != value) { m_IsFamilyMediator = value; NotifyPropertyChanged("IsFamilyMediator"); } } }

		private bool m_IsSmallClaimMediator;
		public bool IsSmallClaimMediator { get { return m_IsSmallClaimMediator; } set { if (m_IsSmallClaimMediator != value) { m_IsSmallClaimMediator = value; NotifyPropertyChanged("IsSmallClaimMediator"); } } }
	}
}
