/*
 * Holds a supplier's extra data as properties that notify when their value changes.
 * SupplierFactory hands its base a delegate that builds new instances. The address and email
 * references hold loaded objects and are skipped by JSON and data-contract serialization. While
 * they are set, the address id and email id getters read from them instead of the stored fields.
 * NotesRef is marked only to be skipped by data-contract serialization. TaxesAndNumbers is created
 * empty on first read.
 */
using System.Linq;

using System.Collections.ObjectModel;
using System.Collections.Generic;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace OBVATO.Core.MetaData
{
    class Supplier : BaseMetaData
    {
        /// <summary>
        /// While non-null, CorrespondingAddressId reports this object's Id instead of the stored
        /// field.
        /// </summary>
        [IgnoreDataMember] [JsonIgnore]
        public Address CorrespondingAddressRef { get; set; }
        [IgnoreDataMember] [JsonIgnore]
        public ObservableCollection<OBVATO.Core.DataObjects.Email> EmailsRef { get; set; }
        /// <summary>
        /// Unlike the address and email references, no id property here is derived from NotesRef.
        /// </summary>
        [IgnoreDataMember]
        public ObservableItemCollection<Note> NotesRef { get; set; }

        private string m_Number;
        public string Number
        {
            get { return m_Number; }
            set
            {
                if (m_Number != value)
                {
                    m_Number = value;
                    NotifyPropertyChanged("Number");
                }
            }
        }

        private int? m_ResponsibleId;
        public int? ResponsibleId
        {
            get { return m_ResponsibleId; }
            set
            {
                if (m_ResponsibleId != value)
                {
                    m_ResponsibleId = value;
                    NotifyPropertyChanged("ResponsibleId");
                }
            }
        }

        private int? m_RespondentId;
        public int? RespondentId
        {
            get { return m_RespondentId; }
            set
            {
                if (m_RespondentId != value)
                {
                    m_RespondentId = value;
                    NotifyPropertyChanged("RespondentId");
                }
            }
        }

        private int? m_CorrespondingAddressId;
        public int? CorrespondingAddressId
        {
            get
            {
                // Reference first: with CorrespondingAddressRef.Id 4 and a stored 9, the getter
                // returns 4. A set updates the field and notifies, but shows through only once the
                // reference is null.
                if (CorrespondingAddressRef != null)
                    return CorrespondingAddressRef.Id;
                return m_CorrespondingAddressId;
            }                
            set
            {
                if (m_CorrespondingAddressId != value)
                {
                    m_CorrespondingAddressId = value;
                    NotifyPropertyChanged("CorrespondingAddressId");
                }
            }
        }

        private List<int> m_EmailIds;
        public List<int> EmailIds
        {
            get
            {
                // A new list is built on each read, so edits to it are lost. An empty EmailsRef
                // gives an empty list, not the stored ids.
                if (EmailsRef != null)
                    return EmailsRef.Select(x => x.Id).ToList();
                return m_EmailIds;
            }                
            set
            {
                // Compares list references, so a different list with equal ids still notifies, and
                // edits inside the current list raise nothing.
                if (m_EmailIds != value)
                {
                    m_EmailIds = value;
                    NotifyPropertyChanged("EmailIds");
                }
            }
        }

        private int? m_TaxGroupClassificationItemId;
        public int? TaxGroupClassificationItemId
        {
            get { return m_TaxGroupClassificationItemId; }
            set
            {
                if (m_TaxGroupClassificationItemId != value)
                {
                    m_TaxGroupClassificationItemId = value;
                    NotifyPropertyChanged("TaxGroupClassificationItemId");
                }
            }
        }

        private bool m_UserOfficeTax;
        public bool UseOfficeTax
        {
            get { return m_UserOfficeTax; }
            set
            {
                if (m_UserOfficeTax != value)
                {
                    m_UserOfficeTax = value;
                    NotifyPropertyChanged("UseOfficeTax");
                }
            }
        }

        private Dictionary<int, string> m_TaxesAndNumbers;
        public Dictionary<int, string> TaxesAndNumbers
        {
            get
            {
                // Created on first read so callers can add entries without a null check. A null
                // set is stored, and the next read replaces it with a new empty dictionary without
                // a notice.
                if (m_TaxesAndNumbers == null)
                    m_TaxesAndNumbers = new Dictionary<int, string>();
                return m_TaxesAndNumbers;
            }
            set
            {
                // Only replacing the dictionary notifies; adding or removing entries in it raises
                // no change.
                if (m_TaxesAndNumbers != value)
                {
                    m_TaxesAndNumbers = value;
                    NotifyPropertyChanged("TaxesAndNumbers");
                }
            }
        }

        private int? m_CurrencyId;

        public int? CurrencyId
        {
            get { return m_CurrencyId; }
            set
            {
                // Lifted int? comparison: setting null over null raises nothing.
                if (m_CurrencyId != value)
                {
                    m_CurrencyId = value;
                    NotifyPropertyChanged("CurrencyId");
                }
            }
        }

        private string m_PaymentReference;
        public string PaymentReference
        {
            get { return m_PaymentReference; }
            set
            {
                if (m_PaymentReference != value)
                {
                    m_PaymentReference = value;
                    NotifyPropertyChanged("PaymentReference");
                }
            }
        }

        private int? m_GLAccountId;
        public int? GLAccountId
        {
            get { return m_GLAccountId; }
            set
            {
                if(m_GLAccountId != value)
                {
                    m_GLAccountId= value;
                    NotifyPropertyChanged("GLAccountId");
                }
            }
        }

        private bool m_IsOccasionnal;
        public bool IsOccasionnal
        {
            get { return m_IsOccasionnal; }
            set
            {
                if (m_IsOccasionnal != value)
                {
                    m_IsOccasionnal = value;
                    NotifyPropertyChanged("IsOccasionnal");
                }
            }
        }

    }

    /// <summary>
    /// Hands its base a delegate that builds a new, empty Supplier on each call.
    /// </summary>
    class SupplierFactory : MetaDataFactoryRegister<Supplier>
    {
        public SupplierFactory()
            : base(() => new Supplier())
        { }
    }
}
