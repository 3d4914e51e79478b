/*
 * Carries the details of one receipt, such as identifiers, issuer, recipient, amount, date and
 * descriptive fields, as metadata. Each setter raises a change named after its property only when
 * the value differs. A factory registers construction of empty instances.
 */
using System;

namespace OBVATO.Core.MetaData
{
    public class ReceiptInfo : BaseMetaData
    {
        private string m_Number;
        public string Number
        {
            get { return m_Number; }
            set
            {
                // Strings are compared by value and case-sensitively, so null and empty string
                // count as different.
                if (m_Number != value)
                {
                    m_Number = value;
                    NotifyPropertyChanged("Number");
                }
            }
        }


        /// <summary>
        /// Kept separate from the EmittedBy name; setting one never updates the other, so they can
        /// disagree.
        /// </summary>
        private int m_EmittedById;
        public int EmittedById
        {
            get { return m_EmittedById; }
            set
            {
                if (m_EmittedById != value)
                {
                    m_EmittedById = value;
                    NotifyPropertyChanged("EmittedById");
                }
            }
        }


        private string m_EmittedBy;
        public string EmittedBy
        {
            get { return m_EmittedBy; }
            set
            {
                if (m_EmittedBy != value)
                {
                    m_EmittedBy = value;
                    NotifyPropertyChanged("EmittedBy");
                }
            }
        }

        private string m_ReceiptTo;
        public string ReceiptTo
        {
            get { return m_ReceiptTo; }
            set
            {
                if (m_ReceiptTo != value)
                {
                    m_ReceiptTo = value;
                    NotifyPropertyChanged("ReceiptTo");
                }
            }
        }

        /// <summary>
        /// Defaults to DateTime.MinValue on a new instance.
        /// </summary>
        private DateTime m_Date;
        public DateTime Date
        {
            get { return m_Date; }
            set
            {
                // DateTime equality ignores Kind, so the same instant with a different Kind raises
                // nothing and keeps the old Kind.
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
                // Decimal equality is numeric: 25.0m and 25.00m are equal, so no change is raised
                // and the first scale is kept.
                if (m_Amount != value)
                {
                    m_Amount = value;
                    NotifyPropertyChanged("Amount");
                }
            }
        }

        /// <summary>
        /// A plain int with no range check, so any integer is accepted and 0 is the unset value.
        /// </summary>
        private int m_TransactionMode;
        public int TransactionMode
        {
            get { return m_TransactionMode; }
            set
            {
                if (m_TransactionMode != value)
                {
                    m_TransactionMode = value;
                    NotifyPropertyChanged("TransactionMode");
                }
            }
        }

        /// <summary>
        /// Free text with no check against a fixed set of values, as is Reason below.
        /// </summary>
        private string m_Kind;
        public string Kind
        {
            get { return m_Kind; }
            set
            {
                if (m_Kind != value)
                {
                    m_Kind = value;
                    NotifyPropertyChanged("Kind");
                }
            }
        }

        private string m_Reason;
        public string Reason
        {
            get { return m_Reason; }
            set
            {
                if (m_Reason != value)
                {
                    m_Reason = value;
                    NotifyPropertyChanged("Reason");
                }
            }
        }
    }

    public class ReceiptInfoFactory : MetaDataFactoryRegister<ReceiptInfo>
    {
        public ReceiptInfoFactory()
            : base(() => new ReceiptInfo())
        {
        }
    }
}
