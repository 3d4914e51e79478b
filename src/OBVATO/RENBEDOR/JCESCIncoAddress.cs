/*
 * Holds one postal address of a filing as change-notifying properties, with validation rules keyed
 * by property name. Street number, street name and city are length-checked and a country code is
 * required. A province code is required only when the owner sets ProvinceMandatory. IsEmpty lets
 * owning objects tell a blank address from an incomplete one, and ToString joins the filled parts
 * into one line.
 */
using System;
using System.Linq;
using OBVATO.Core.DataObjects;

namespace OBVATO.RENBEDOR
{
    /// <summary>
    /// An address of a filing in the registry service's form: street number and name, suite, city, province and country (name and code), postal code and phone.
    /// </summary>
    public class JCESCIncoAddress : JCESCObject
    {
        private string m_StreetNumber;
        private string m_StreetName;
        private string m_SuiteNumber;
        /// <summary>
        /// SuiteNumber, AdditionalInformation, PostalCode and PhoneNumber have no rule registered
        /// here, so any value, including none, passes.
        /// </summary>
        private string m_AdditionalInformation;
        private string m_City;
        /// <summary>
        /// Province is the name ToString prints, while ProvinceCode is what validation checks;
        /// nothing here keeps the two in step.
        /// </summary>
        private string m_Province;
        private string m_ProvinceCode;
        private string m_PostalCode;
        private string m_Country;
        private string m_CountryCode;
        private string m_PhoneNumber;
        /// <summary>
        /// False by default, so an address needs no province unless its owner sets this flag before
        /// validating.
        /// </summary>
        private bool m_ProvinceMandatory;

        protected override void InitializeValidationManager()
        {
            base.InitializeValidationManager();
            // The arguments after the result are the maximum and then the minimum: the street
            // number takes 1 to 10 characters, the street name 1 to 50 and the city 1 to 30.
            ValidationManager.Register("StreetNumber", x => ValidationManager.ValidateStringLength(StreetNumber, string.Format(RENBEDORStrings.StringLengthError, "Street Number", 1, 10), x, 10, 1));
            ValidationManager.Register("StreetName", x => ValidationManager.ValidateStringLength(StreetName, string.Format(RENBEDORStrings.StringLengthError, "Street Name", 1, 50), x, 50, 1));
            ValidationManager.Register("City", x => ValidationManager.ValidateStringLength(City, string.Format(RENBEDORStrings.StringLengthError, "City", 1, 30), x, 30, 1));
            // The rule is keyed to ProvinceCode, but its outcome also depends on
            // ProvinceMandatory.
            ValidationManager.Register("ProvinceCode", ValidateProvince);
            // Only the code is checked, so a Country name without a code fails, and a code without
            // a name passes.
            ValidationManager.Register("CountryCode", x => ValidationManager.ValidateStringNotEmpty(CountryCode, "Country " + RENBEDORStrings.IsMandatory, x));
        }

        /// <summary>
        /// The province or state is required only where the filing asks for it (ProvinceMandatory,
        /// as for Ontario directors and incorporators).
        /// </summary>
        private void ValidateProvince(ValidationResult result)
        {
            // Both null and empty codes fail when the flag is set; a code made only of spaces
            // passes, since IsNullOrEmpty is used.
            if (ProvinceMandatory && string.IsNullOrEmpty(ProvinceCode))
                result.ErrorMessage = "Province " + RENBEDORStrings.IsMandatory;
        }

        public string StreetNumber
        {
            get { return m_StreetNumber; }
            set
            {
                if (m_StreetNumber != value)
                {
                    m_StreetNumber = value;
                    NotifyPropertyChanged("StreetNumber");
                }
            }
        }
        public string StreetName
        {
            get { return m_StreetName; }
            set
            {
                if (m_StreetName != value)
                {
                    m_StreetName = value;
                    NotifyPropertyChanged("StreetName");
                }
            }
        }
        public string SuiteNumber
        {
            get { return m_SuiteNumber; }
            set
            {
                if (m_SuiteNumber != value)
                {
                    m_SuiteNumber = value;
                    NotifyPropertyChanged("SuiteNumber");
                }
            }
        }
        public string AdditionalInformation
        {
            get { return m_AdditionalInformation; }
            set
            {
                if (m_AdditionalInformation != value)
                {
                    m_AdditionalInformation = value;
                    NotifyPropertyChanged("AdditionalInformation");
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
        public string ProvinceCode
        {
            get { return m_ProvinceCode; }
            set
            {
                if (m_ProvinceCode != value)
                {
                    m_ProvinceCode = value;
                    NotifyPropertyChanged("ProvinceCode");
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
        public string CountryCode
        {
            get { return m_CountryCode; }
            set
            {
                if (m_CountryCode != value)
                {
                    m_CountryCode = value;
                    NotifyPropertyChanged("CountryCode");
                }
            }
        }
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
        public bool ProvinceMandatory
        {
            get { return m_ProvinceMandatory; }
            set
            {
                if (m_ProvinceMandatory != value)
                {
                    m_ProvinceMandatory = value;
                    NotifyPropertyChanged("ProvinceMandatory");
                }
            }
        }

        /// <summary>
        /// True when no street, city or postal code is given.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                // Province, country, suite and phone are not looked at, so an address holding only
                // a country still counts as empty, and the owners' ValidateAddress reports it as
                // missing.
                return string.IsNullOrEmpty(StreetNumber) && string.IsNullOrEmpty(StreetName)
                    && string.IsNullOrEmpty(City) && string.IsNullOrEmpty(PostalCode);
            }
        }

        /// <summary>
        /// The address on one line, as the other filing addresses show it: "suite-number street,
        /// city, province, postal code, country", leaving out what is not given; empty for an empty
        /// address.
        /// </summary>
        public override string ToString()
        {
            // The suite is placed before the number with a dash: suite " 4" and number "12" give
            // "4-12". A suite with no street number gives "4-", and a blank suite leaves the
            // number as it is.
            string number = string.IsNullOrWhiteSpace(SuiteNumber) ? StreetNumber : SuiteNumber.Trim() + "-" + StreetNumber;
            // Blank parts are dropped and the rest trimmed before joining, so "4-12" and street
            // name "Main St" give "4-12 Main St" with no stray spaces.
            string street = string.Join(" ", new[] { number, StreetName }.Where(x => !string.IsNullOrWhiteSpace(x)).Select(x => x.Trim()));
            // Example: that street, city "Ottawa", no province, postal code "A1B 2C3" and country
            // "Canada" give "4-12 Main St, Ottawa, A1B 2C3, Canada"; when every part is blank the
            // result is an empty string.
            return string.Join(", ", new[] { street, City, Province, PostalCode, Country }.Where(x => !string.IsNullOrWhiteSpace(x)).Select(x => x.Trim()));
        }
    }
}
