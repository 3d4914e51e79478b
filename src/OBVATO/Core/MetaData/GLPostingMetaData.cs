/*
 * Describes one general-ledger posting by account id, optional debit and credit amounts and an
 * optional InfoBureauId. Each setter raises a change only when its value differs, and a factory
 * registers empty instances.
 */
namespace OBVATO.Core.MetaData
{
    public class GLPostingMetaData : BaseMetaData
    {
        private int m_GLAccountId;
        public int GLAccountId
        {
            get { return m_GLAccountId; }
            set
            {
                if (m_GLAccountId != value)
                {
                    m_GLAccountId = value;
                    NotifyPropertyChanged("GLAccountId");
                }
            }
        }

        /// <summary>
        /// Nothing here requires exactly one of Debit and Credit to be set, so both or neither may
        /// hold values.
        /// </summary>
        private decimal? m_Debit;
        public decimal? Debit
        {
            get { return m_Debit; }
            set
            {
                // The lifted decimal? comparison counts null versus 0 as a change and null versus
                // null as none. 5.0 and 5.00 are equal, so the first stored scale stays.
                if (m_Debit != value)
                {
                    m_Debit = value;
                    NotifyPropertyChanged("Debit");
                }
            }
        }

        private decimal? m_Credit;
        public decimal? Credit
        {
            get { return m_Credit; }
            set
            {
                if (m_Credit != value)
                {
                    m_Credit = value;
                    NotifyPropertyChanged("Credit");
                }
            }
        }

        /// <summary>
        /// Null stands for no value, unlike GLAccountId, which reads 0 when unset.
        /// </summary>
        private int? m_InfoBureauId;
        public int? InfoBureauId
        {
            get { return m_InfoBureauId; }
            set
            {
                if (m_InfoBureauId != value)
                {
                    m_InfoBureauId = value;
                    NotifyPropertyChanged("InfoBureauId");
                }
            }
        }
    }

    public class GLPostingMetaDataFactory : MetaDataFactoryRegister<GLPostingMetaData>
    {
        public GLPostingMetaDataFactory()
            : base(() => new GLPostingMetaData())
        {
        }
    }
}
