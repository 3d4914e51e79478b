/*
 * Holds a bank account's bank, branch and folio numbers plus the Entitled and LastCheckNumber
 * text, and each setter raises a notification only when the value differs. TryParse fills the
 * three number fields from one account string, and it either writes all three or writes none of
 * them.
 */
using System;

namespace OBVATO.Core.MetaData
{
	public class BankAccountInfo : BaseMetaData
    {
        private int m_BankActorId;
        public int BankActorId { get { return m_BankActorId; } 
            set
            {
                if (value != m_BankActorId)
                {
                    m_BankActorId = value;
					NotifyPropertyChanged("BankActorId");
				}
			} 
		}

        private string m_BankNumber;
        public string BankNumber { get { return m_BankNumber; } 
            set
            {
                if (value != m_BankNumber)
                {
                    m_BankNumber = value;
					NotifyPropertyChanged("BankNumber");
				}
			} 
		}

		private string m_SuccursalNumber;
        public string SuccursalNumber
        {
            get { return m_SuccursalNumber; } 
            set
            {
                if (m_SuccursalNumber != value)
                {
                    m_SuccursalNumber = value; 
					NotifyPropertyChanged("SuccursalNumber"); 
				} 
			} 
		}

		private string m_Folio;
        public string Folio
        {
            get { return m_Folio; } 
            set
            {
                if (m_Folio != value)
                {
                    m_Folio = value; 
					NotifyPropertyChanged("Folio"); 
				} 
			}
		} 

		private string m_Entitled;
        public string Entitled { get { return m_Entitled; } set { if (m_Entitled != value) { m_Entitled = value; NotifyPropertyChanged("Entitled"); } } }

		private string m_LastCheckNumber;
        public string LastCheckNumber { get { return m_LastCheckNumber; } set { if (m_LastCheckNumber != value) { m_LastCheckNumber = value; NotifyPropertyChanged("LastCheckNumber"); } } }

        
        /// <summary>
        /// Returns true only when the string splits into at least three parts whose first two have
        /// lengths 3 and 5. On success it sets BankNumber, SuccursalNumber and Folio through their
        /// setters, so each raises its own notification. With folioOnError, a failed parse stores
        /// the whole unsplit input in Folio.
        /// </summary>
        public bool TryParse(string accountNumber, bool folioOnError = false)
        {
            // At most three parts are kept, so the third keeps any later separators:
            // "123-45678-900 1" gives "123", "45678" and "900 1". Repeated separators produce no
            // empty parts.
            string[] numbers = accountNumber.Split(new char[] { '-', ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            // The first two parts must be a 3-character bank number and a 5-character branch
            // number, in either order. On failure, BankNumber and SuccursalNumber are left
            // untouched.
            if (numbers.Length < 3 || numbers[0].Length + numbers[1].Length != 8 || (numbers[0].Length != 3 && numbers[0].Length != 5))
            {
                if (folioOnError)
                {
                    Folio = accountNumber;
                }
                return false;
            }
            // For "45678 123 900" the 3-character part comes second, so BankNumber becomes "123"
            // and SuccursalNumber becomes "45678".
            BankNumber = numbers[0].Length == 3 ? numbers[0] : numbers[1];
            SuccursalNumber = numbers[0].Length == 5 ? numbers[0] : numbers[1];
            Folio = numbers[2];
            return true;
        }
    }
}
