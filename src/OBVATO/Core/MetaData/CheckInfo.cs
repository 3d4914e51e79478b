/*
 * Carries the details of one check, such as identifiers, payee, amount, date and print state, as
 * metadata. Each setter stores the value and raises a change named after its property only when
 * the new value differs, so assigning the same value again is silent. CheckInfoFactory registers a
 * constructor for empty instances, in which the value-type properties start at their defaults.
 */
using System;

namespace OBVATO.Core.MetaData
{
    public class CheckInfo : BaseMetaData
    {
        private string m_Number;
        public string Number
        {
            get { return m_Number; }
            set
            {
                // Strings are compared by value and case-sensitively, so null and empty string
                // count as different values and a change of case alone raises Number.
                if (m_Number != value)
                {
                    m_Number = value;
                    // The name is a plain string, so it must be edited by hand if the property is
                    // renamed, or listeners will watch a name that no longer exists.
                    NotifyPropertyChanged("Number");
                }
            }
        }


        private int m_EmittedToId;
        /// <summary>
        /// An int with no null state, so a check that was never assigned a payee reads as 0.
        /// </summary>
        public int EmittedToId
        {
            get { return m_EmittedToId; }
            set
            {
                if (m_EmittedToId != value)
                {
                    m_EmittedToId = value;
                    NotifyPropertyChanged("EmittedToId");
                }
            }
        }


        private string m_EmittedToName;
        public string EmittedToName
        {
            get { return m_EmittedToName; }
            set
            {
                if (m_EmittedToName != value)
                {
                    m_EmittedToName = value;
                    NotifyPropertyChanged("EmittedToName");
                }
            }
        }


        /// <summary>
        /// Like EmittedToId, this reads as 0 until it is set.
        /// </summary>
        private int m_BankId;
        public int BankId
        {
            get { return m_BankId; }
            set
            {
                if (m_BankId != value)
                {
                    m_BankId = value;
                    NotifyPropertyChanged("BankId");
                }
            }
        }

        /// <summary>
        /// Defaults to DateTime.MinValue on a new instance, so an unset date is indistinguishable
        /// from that value.
        /// </summary>
        private DateTime m_Date;
        public DateTime Date
        {
            get { return m_Date; }
            set
            {
                // DateTime equality compares ticks and ignores Kind. Assigning the same instant
                // with a different Kind counts as no change, and the stored Kind is not updated.
                if (m_Date != value)
                {
                    m_Date = value;
                    NotifyPropertyChanged("Date");
                }
            }
        }

        private string m_Comments;
        public string Comments
        {
            get { return m_Comments; }
            set
            {
                if (m_Comments != value)
                {
                    m_Comments = value;
                    NotifyPropertyChanged("Comments");
                }
            }
        }

        private decimal m_Amount;
        public decimal Amount
        {
            get { return m_Amount; }
            set
            {
                // Decimal equality is numeric, so 10.0m and 10.00m are equal. The scale stored
                // first is kept, and no change is raised.
                if (m_Amount != value)
                {
                    m_Amount = value;
                    NotifyPropertyChanged("Amount");
                }
            }
        }

        /// <summary>
        /// Starts false; only assigning true raises Printed.
        /// </summary>
        private bool m_Printed;
        public bool Printed
        {
            get { return m_Printed; }
            set
            {
                if (m_Printed != value)
                {
                    m_Printed = value;
                    NotifyPropertyChanged("Printed");
                }
            }
        }

        private string m_Address;
        public string Address
        {
            get { return m_Address; }
            set
            {
                if (m_Address != value)
                {
                    m_Address = value;
                    NotifyPropertyChanged("Address");
                }
            }
        }
    }

    /// <summary>
    /// The base class receives a lambda rather than an instance, so each call to it can produce a
    /// new, separate CheckInfo.
    /// </summary>
    public class CheckInfoFactory : MetaDataFactoryRegister<CheckInfo>
    {
        public CheckInfoFactory()
            : base(() => new CheckInfo())
        {
        }
    }
}
