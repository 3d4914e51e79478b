/*
 * Holds one courthouse's actor id and its jurisdiction codes as a comma-separated string, and
 * exposes those codes as an array cached until the string changes. The address and contact
 * properties are marked Obsolete but still store values and raise changes like the others. A
 * factory registers construction of empty instances.
 */
using OBVATO.Utilities;
using Newtonsoft.Json;
using System;

namespace OBVATO.Core.MetaData
{
    public class Courthouse : BaseMetaData
    {
        private string m_JurisdictionCodes;
        public string JurisdictionCodes
        {
            get { return m_JurisdictionCodes; }
            set
            {
                // String comparison is by value, so re-assigning the same codes keeps the cached
                // array and raises nothing.
                if (m_JurisdictionCodes != value)
                {
                    m_JurisdictionCodes = value;
                    // Clearing the cache forces the array getter to split the new string on its
                    // next read. Both names are raised because the array is derived from the
                    // string.
                    m_JurisdictionCodeArray = null;
                    NotifyPropertyChanged("JurisdictionCodes");
                    NotifyPropertyChanged("JurisdictionCodeArray");
                }
            }
        }

        /// <summary>
        /// An int with no null state, so 0 is the value until one is assigned.
        /// </summary>
        private int m_ActorId;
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

        private string[] m_JurisdictionCodeArray;
        /// <summary>
        /// JsonIgnore keeps the derived array out of Newtonsoft.Json output and input, so only
        /// JurisdictionCodes carries the codes.
        /// </summary>
        [JsonIgnore]
        public string[] JurisdictionCodeArray
        {
            get
            {
                // Splits on commas with no trimming and no removal of empties. "A,B" gives
                // ["A","B"], "A, B" gives ["A"," B"], and a null or empty string gives one empty
                // element.
                if (m_JurisdictionCodeArray == null)
                    m_JurisdictionCodeArray = (m_JurisdictionCodes ?? string.Empty).Split(',');

                // The same array instance is returned until JurisdictionCodes changes, so writing
                // into its elements alters what later readers see.
                return m_JurisdictionCodeArray;
            }
        }

        private string m_Name;
        /// <summary>
        /// Obsolete only makes the compiler warn at each use; reads and writes still work and still
        /// raise Name.
        /// </summary>
        [Obsolete]
        public string Name
        {
            get { return m_Name; }
            set
            {
                if (m_Name != value)
                {
                    m_Name = value;
                    NotifyPropertyChanged("Name");
                }
            }
        }

        private string m_CivicAddress;
        [Obsolete]
        public string CivicAddress
        {
            get { return m_CivicAddress; }
            set
            {
                if (m_CivicAddress != value)
                {
                    m_CivicAddress = value;
                    NotifyPropertyChanged("CivicAddress");
                }
            }
        }

        private string m_City;
        [Obsolete]
        public string City
        {
            get { return m_City; }
            set
            {
                if (m_City != value)
                {
                    m_City = value;
                    NotifyPropertyChanged("City");
                }
            }
        }

        private string m_Province;
        [Obsolete]
        public string Province
        {
            get { return m_Province; }
            set
            {
                if (m_Province != value)
                {
                    m_Province = value;
                    NotifyPropertyChanged("Province");
                }
            }
        }

        private string m_PostalCode;
        [Obsolete]
        public string PostalCode
        {
            get { return m_PostalCode; }
            set
            {
                if (m_PostalCode != value)
                {
                    m_PostalCode = value;
                    NotifyPropertyChanged("PostalCode");
                }
            }
        }

        private string m_PhoneNumber;
        [Obsolete]
        public string PhoneNumber
        {
            get { return m_PhoneNumber; }
            set
            {
                if (m_PhoneNumber != value)
                {
                    m_PhoneNumber = value;
                    NotifyPropertyChanged("PhoneNumber");
                }
            }
        }

        private string m_FaxNumber;
        [Obsolete]
        public string FaxNumber
        {
            get { return m_FaxNumber; }
            set
            {
                if (m_FaxNumber != value)
                {
                    m_FaxNumber = value;
                    NotifyPropertyChanged("FaxNumber");
                }
            }
        }
    }

    /// <summary>
    /// The factory supplies a fresh Courthouse on each call, with all fields null or 0 and no array
    /// cached.
    /// </summary>
    public class CourthouseFactory : MetaDataFactoryRegister<Courthouse>
    {
        public CourthouseFactory()
            : base(() => new Courthouse())
        {
        }
    }
}
