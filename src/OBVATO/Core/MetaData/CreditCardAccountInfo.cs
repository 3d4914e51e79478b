/*
 * Stores a credit card account record made of a bank actor id, a card number and a label. Each
 * property calls NotifyPropertyChanged with its name only when the value actually changes, and a
 * factory supplies a delegate that creates empty instances.
 */
namespace OBVATO.Core.MetaData
{
    public class CreditCardAccountInfo : BaseMetaData
    {
        private int m_BankActorId;
        private string m_CreditCardNumber;
        private string m_Entitled;

        public int BankActorId
        {
            get { return m_BankActorId; }
            set
            {
                if (value != m_BankActorId)
                {
                    m_BankActorId = value;
                    NotifyPropertyChanged("BankActorId");
                }
            }
        }

        public string CreditCardNumber
        {
            get { return m_CreditCardNumber; }
            set
            {
                // String != compares contents, so reassigning the same card number raises nothing,
                // while a value that differs only in spacing or case counts as a change.
                if (value != m_CreditCardNumber)
                {
                    m_CreditCardNumber = value;
                    NotifyPropertyChanged("CreditCardNumber");
                }
            }
        }

        public string Entitled
        {
            get { return m_Entitled; }
            set
            {
                if (m_Entitled != value)
                {
                    m_Entitled = value;
                    NotifyPropertyChanged("Entitled");
                }
            }
        }
    }

    public class CreditCardAccountInfoFactory : MetaDataFactoryRegister<CreditCardAccountInfo>
    {
        public CreditCardAccountInfoFactory() : base(() => new CreditCardAccountInfo()) { }
    }
}
