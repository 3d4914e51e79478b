using System;
using System.Linq;
using Newtonsoft.Json;
using OBVATO.Core.DataObjects;

namespace OBVATO.SYRANOR
{
    /// <summary>
    /// An address in the enterprise registry form: number, apartment, street type and name, city, province, country and postal code.
    /// </summary>
    public class REQAddress : REQObject
    {
        private string m_Number;
        private string m_App;
        private string m_Street;
        private string m_StreetType;
        private string m_City;
        private string m_Province;
        private string m_Country;
        private string m_PostalCode;
        private string m_CompletedAddress;
        private int? m_AddressActorRefId;

        protected override void InitializeValidationManager()
        {
            base.InitializeValidationManager();
            ValidationManager.Register("Number", ValidateNumber);
            ValidationManager.Register("Street", ValidateStreet);
            ValidationManager.Register("City", x => ValidationManager.ValidateStringNotEmpty(City, "City " + SYRANORStrings.IsMandatory, x));
            ValidationManager.Register("Country", x => ValidationManager.ValidateStringNotEmpty(Country, "Country " + SYRANORStrings.IsMandatory, x));
            ValidationManager.Register("PostalCode", ValidatePostalCode);
        }

        /// <summary>
        /// An address given only as one line of text (CompletedAddress) needs no street number.
        /// </summary>
        private void ValidateNumber(ValidationResult result)
        {
            if (string.IsNullOrEmpty(CompletedAddress) && string.IsNullOrEmpty(Number))
                result.ErrorMessage = "Number " + SYRANORStrings.IsMandatory;
        }

        private void ValidateStreet(ValidationResult result)
        {
            if (string.IsNullOrEmpty(CompletedAddress) && string.IsNullOrEmpty(Street))
                result.ErrorMessage = "Street " + SYRANORStrings.IsMandatory;
        }

        /// <summary>
        /// A Canadian address carries its postal code.
        /// </summary>
        private void ValidatePostalCode(ValidationResult result)
        {
            if (string.IsNullOrEmpty(PostalCode) && string.Equals(Country, "CA", StringComparison.OrdinalIgnoreCase))
                result.ErrorMessage = "Postal Code " + SYRANORStrings.IsMandatory;
        }

        /// <summary>
        /// The result of the last validation (run ValidationManager.Validate first).
        /// </summary>
        [JsonIgnore]
        public new bool IsValid
        {
            get { return ValidationManager.IsValid; }
        }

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
        /// <summary>
        /// Apartment or suite.
        /// </summary>
        public string App
        {
            get { return m_App; }
            set
            {
                if (m_App != value)
                {
                    m_App = value;
                    NotifyPropertyChanged("App");
                }
            }
        }
        public string Street
        {
            get { return m_Street; }
            set
            {
                if (m_Street != value)
                {
                    m_Street = value;
                    NotifyPropertyChanged("Street");
                }
            }
        }
        public string StreetType
        {
            get { return m_StreetType; }
            set
            {
                if (m_StreetType != value)
                {
                    m_StreetType = value;
                    NotifyPropertyChanged("StreetType");
                }
            }
        }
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
        /// <summary>
        /// Province or state code or name.
        /// </summary>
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
        /// <summary>
        /// Country code (CA, US...) or name.
        /// </summary>
        public string Country
        {
            get { return m_Country; }
            set
            {
                if (m_Country != value)
                {
                    m_Country = value;
                    NotifyPropertyChanged("Country");
                }
            }
        }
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
        /// <summary>
        /// The whole address as one text, when the registry gives it so.
        /// </summary>
        public string CompletedAddress
        {
            get { return m_CompletedAddress; }
            set
            {
                if (m_CompletedAddress != value)
                {
                    m_CompletedAddress = value;
                    NotifyPropertyChanged("CompletedAddress");
                }
            }
        }
        /// <summary>
        /// Id of the address of the actor it was taken from; null when typed in.
        /// </summary>
        public int? AddressActorRefId
        {
            get { return m_AddressActorRefId; }
            set
            {
                if (m_AddressActorRefId != value)
                {
                    m_AddressActorRefId = value;
                    NotifyPropertyChanged("AddressActorRefId");
                }
            }
        }

        /// <summary>
        /// Two addresses are equal when they give the same place (same number, apartment, street,
        /// city, province, country, postal code and full text); where they came from does not
        /// count. A filing read back from storage thus finds its address among the actor's.
        /// </summary>
        public override bool Equals(object obj)
        {
            REQAddress other = obj as REQAddress;
            if (other == null)
                return false;
            if (ReferenceEquals(this, other))
                return true;
            return Number == other.Number && App == other.App && Street == other.Street
                && StreetType == other.StreetType && City == other.City && Province == other.Province
                && Country == other.Country && PostalCode == other.PostalCode
                && CompletedAddress == other.CompletedAddress;
        }

        public override int GetHashCode()
        {
            return (Number + "|" + Street + "|" + City + "|" + PostalCode).GetHashCode();
        }

        /// <summary>
        /// The address on one line, as printed on the forms: "app-number type street, city,
        /// province, postal code, country", leaving out what is not given; the whole text when the
        /// address was given so. Empty for an empty address.
        /// </summary>
        public override string ToString()
        {
            string number = string.IsNullOrEmpty(App) ? Number : App + "-" + Number;
            string street = string.Join(" ", new[] { number, StreetType, Street }.Where(x => !string.IsNullOrWhiteSpace(x)).Select(x => x.Trim()));
            if (string.IsNullOrEmpty(street) && !string.IsNullOrWhiteSpace(CompletedAddress))
                return CompletedAddress.Trim();
            return string.Join(", ", new[] { street, City, Province, PostalCode, Country }.Where(x => !string.IsNullOrWhiteSpace(x)).Select(x => x.Trim()));
        }
    }
}
