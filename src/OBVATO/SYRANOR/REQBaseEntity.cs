using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using Newtonsoft.Json;
using OBVATO.Core.DataObjects;

namespace OBVATO.SYRANOR
{
    /// <summary>
    /// A person named in a filing to the registry (director, officer, shareholder, incorporator, signatory...): a natural person or a company, with its address.
    /// </summary>
    public class REQBaseEntity : REQObject
    {
        private int m_ActorId;
        private string m_EntityType;
        private string m_FirstName;
        private string m_MiddleName;
        private string m_LastName;
        private string m_Gender;
        private string m_CorporateName;
        private string m_FirstNameSignature;
        private string m_LastNameSignature;
        private string m_IncorporationAct;
        private string m_IncorporationActFullName;
        private string m_OtherIncorporationAct;
        private bool m_IsIncorporator;
        private bool m_IncorporatorREQExclude;
        private bool m_IsPowerOfAttorney;
        private REQAddress m_Address;
        private List<REQAddress> m_AvailableAddresses;

        /// <summary>
        /// The acts of incorporation the registry knows by code, with their names.
        /// </summary>
        public static readonly Dictionary<string, string> IncorporationActList = new Dictionary<string, string>
        {
            { "024", "Loi sur les sociétés par actions (RLRQ, chapitre S-31.1)" },
            { "104", "Loi sur les compagnies (RLRQ, chapitre C-38), partie I" },
            { "400", "Loi sur les compagnies (RLRQ, chapitre C-38), partie IA" },
            { "300", "Autre loi" }
        };

        /// <summary>
        /// Re-raises a change of the address as a change of Address. Pair each call with
        /// removePropertyChanged before the address is replaced.
        /// </summary>
        public virtual void setPropertyChanged()
        {
            if (Address != null)
                Address.PropertyChanged += Address_PropertyChanged;
        }

        public virtual void removePropertyChanged()
        {
            if (Address != null)
                Address.PropertyChanged -= Address_PropertyChanged;
        }

        private void Address_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            NotifyPropertyChanged("Address");
        }

        /// <summary>
        /// A company or a partnership, as opposed to a natural person (or a person of no kind yet).
        /// </summary>
        [JsonIgnore]
        public bool IsMoralPerson
        {
            get { return !string.IsNullOrEmpty(EntityType) && EntityType != JCCRACEntityType.PHY.ToString(); }
        }

        /// <summary>
        /// The name of a company or partnership, otherwise "first name last name".
        /// </summary>
        [JsonIgnore]
        public string DisplayName
        {
            get
            {
                if (IsMoralPerson)
                    return CorporateName;
                return (FirstName + " " + LastName).Trim();
            }
        }

        /// <summary>
        /// The actor the person was taken from; 0 when typed in.
        /// </summary>
        public int ActorId
        {
            get { return m_ActorId; }
            set
            {
                if (m_ActorId != value)
                {
                    m_ActorId = value;
                    NotifyPropertyChanged("ActorId");
                }
            }
        }
        /// <summary>
        /// Kind of person, a JCCRACEntityType name: PHY (natural person), CIE (company), SOC (partnership).
        /// </summary>
        public string EntityType
        {
            get { return m_EntityType; }
            set
            {
                if (m_EntityType != value)
                {
                    m_EntityType = value;
                    NotifyPropertyChanged("EntityType");
                }
            }
        }
        public string FirstName
        {
            get { return m_FirstName; }
            set
            {
                if (m_FirstName != value)
                {
                    m_FirstName = value;
                    NotifyPropertyChanged("FirstName");
                }
            }
        }
        public string MiddleName
        {
            get { return m_MiddleName; }
            set
            {
                if (m_MiddleName != value)
                {
                    m_MiddleName = value;
                    NotifyPropertyChanged("MiddleName");
                }
            }
        }
        public string LastName
        {
            get { return m_LastName; }
            set
            {
                if (m_LastName != value)
                {
                    m_LastName = value;
                    NotifyPropertyChanged("LastName");
                }
            }
        }
        /// <summary>
        /// "M" or "F".
        /// </summary>
        public string Gender
        {
            get { return m_Gender; }
            set
            {
                if (m_Gender != value)
                {
                    m_Gender = value;
                    NotifyPropertyChanged("Gender");
                }
            }
        }
        /// <summary>
        /// Name of a company or partnership.
        /// </summary>
        public string CorporateName
        {
            get { return m_CorporateName; }
            set
            {
                if (m_CorporateName != value)
                {
                    m_CorporateName = value;
                    NotifyPropertyChanged("CorporateName");
                }
            }
        }
        /// <summary>
        /// The person who signs for a company or partnership.
        /// </summary>
        public string FirstNameSignature
        {
            get { return m_FirstNameSignature; }
            set
            {
                if (m_FirstNameSignature != value)
                {
                    m_FirstNameSignature = value;
                    NotifyPropertyChanged("FirstNameSignature");
                }
            }
        }
        public string LastNameSignature
        {
            get { return m_LastNameSignature; }
            set
            {
                if (m_LastNameSignature != value)
                {
                    m_LastNameSignature = value;
                    NotifyPropertyChanged("LastNameSignature");
                }
            }
        }
        /// <summary>
        /// The signer's name as the forms and reports write it: first name, then last name.
        /// </summary>
        public string Signature
        {
            get { return string.Join(" ", new[] { FirstNameSignature, LastNameSignature }.Where(x => !string.IsNullOrEmpty(x))); }
        }
        /// <summary>
        /// Code of the act under which a company was incorporated (see IncorporationActList; 300 for another act).
        /// </summary>
        public string IncorporationAct
        {
            get { return m_IncorporationAct; }
            set
            {
                if (m_IncorporationAct != value)
                {
                    m_IncorporationAct = value;
                    NotifyPropertyChanged("IncorporationAct");
                }
            }
        }
        public string IncorporationActFullName
        {
            get { return m_IncorporationActFullName; }
            set
            {
                if (m_IncorporationActFullName != value)
                {
                    m_IncorporationActFullName = value;
                    NotifyPropertyChanged("IncorporationActFullName");
                }
            }
        }
        /// <summary>
        /// Name of the act when the code is 300.
        /// </summary>
        public string OtherIncorporationAct
        {
            get { return m_OtherIncorporationAct; }
            set
            {
                if (m_OtherIncorporationAct != value)
                {
                    m_OtherIncorporationAct = value;
                    NotifyPropertyChanged("OtherIncorporationAct");
                }
            }
        }
        public bool IsIncorporator
        {
            get { return m_IsIncorporator; }
            set
            {
                if (m_IsIncorporator != value)
                {
                    m_IsIncorporator = value;
                    NotifyPropertyChanged("IsIncorporator");
                }
            }
        }
        /// <summary>
        /// Set when the incorporator is not to be sent to the registry.
        /// </summary>
        public bool IncorporatorREQExclude
        {
            get { return m_IncorporatorREQExclude; }
            set
            {
                if (m_IncorporatorREQExclude != value)
                {
                    m_IncorporatorREQExclude = value;
                    NotifyPropertyChanged("IncorporatorREQExclude");
                }
            }
        }
        /// <summary>
        /// Set when the person acts under a power of attorney.
        /// </summary>
        public bool IsPowerOfAttorney
        {
            get { return m_IsPowerOfAttorney; }
            set
            {
                if (m_IsPowerOfAttorney != value)
                {
                    m_IsPowerOfAttorney = value;
                    NotifyPropertyChanged("IsPowerOfAttorney");
                }
            }
        }
        /// <summary>
        /// Created empty when read before being set.
        /// </summary>
        public REQAddress Address
        {
            get
            {
                if (m_Address == null)
                    m_Address = new REQAddress();
                return m_Address;
            }
            set
            {
                if (m_Address != value)
                {
                    m_Address = value;
                    NotifyPropertyChanged("Address");
                }
            }
        }
        /// <summary>
        /// The addresses of the actor the person was taken from, to choose Address among; not
        /// stored with the filing.
        /// </summary>
        [JsonIgnore]
        public List<REQAddress> AvailableAddresses
        {
            get
            {
                if (m_AvailableAddresses == null)
                    m_AvailableAddresses = new List<REQAddress>();
                return m_AvailableAddresses;
            }
            set
            {
                if (m_AvailableAddresses != value)
                {
                    m_AvailableAddresses = value;
                    NotifyPropertyChanged("AvailableAddresses");
                }
            }
        }
    }
}
