/*
 * Holds how a trust transaction is split: a fee amount, a settlement amount, an optional fee date,
 * ReceivedFrom and ReceivedBy text, and comments. Each setter raises a notification named after
 * its property only when the value changes. The class keeps no rule linking fee and settlement,
 * such as a total, and the factory hands its base a delegate that builds an empty split.
 */
using System;

namespace OBVATO.Core.MetaData
{
	public class TrustTransactionSplit : BaseMetaData
    {
        private decimal m_Fee;
        public decimal Fee { get { return m_Fee; } set { if (value != m_Fee) { m_Fee = value; NotifyPropertyChanged("Fee"); } } }

		private decimal m_Settlement;
		public decimal Settlement { get { return m_Settlement; } set { if (value != m_Settlement) { m_Settlement = value; NotifyPropertyChanged("Settlement"); } } }

        /// <summary>
        /// A null FeeAvailability is distinct from any date, so clearing it notifies.
        /// </summary>
        private DateTime ? m_FeeAvailability;
        public DateTime? FeeAvailability { get { return m_FeeAvailability; } set { if (m_FeeAvailability != value) { m_FeeAvailability = value; NotifyPropertyChanged("FeeAvailability"); } } }

        private string m_ReceivedFrom;
        public string ReceivedFrom { get { return m_ReceivedFrom; } set { if (m_ReceivedFrom != value) { m_ReceivedFrom = value; NotifyPropertyChanged("ReceivedFrom"); } } }

		private string m_ReceivedBy;
		public string ReceivedBy { get { return m_ReceivedBy; } set { if (m_ReceivedBy != value) { m_ReceivedBy = value; NotifyPropertyChanged("ReceivedBy"); } } }

        private string m_Comments;
        public string Comments { get { return m_Comments; } set { if (m_Comments != value) { m_Comments = value; NotifyPropertyChanged("Comments"); } } }
    }

    public class TrustTransactionSplitFactory : MetaDataFactoryRegister<TrustTransactionSplit>
    {
        public TrustTransactionSplitFactory() : base(() => { return new TrustTransactionSplit(); })
        {}
    }
}
