/*
 * Holds one director or incorporator of an incorporation filing, with change-notifying properties
 * and validation rules keyed by property name. The two flags IsDirector and IsIncorporator are
 * combined into the single DirectorIncorporator text, and the residency flag becomes "Y" or "N".
 * Names are length-checked, the role must resolve to one of the three constants, and dependencies
 * count as valid only while the address is present and valid.
 */
using System;
using OBVATO.Core.DataObjects;

namespace OBVATO.RENBEDOR
{
    /// <summary>
    /// An individual director or incorporator of an Ontario incorporation: name, role, Canadian residency and home address.
    /// </summary>
    public class JCESCDirector : JCESCObject
    {
        private string m_FirstName;
        private string m_MiddleName;
        private string m_LastName;
        private bool m_IsDirector;
        private bool m_IsIncorporator;
        private bool m_ISCanadianResidency;
        private JCESCIncoAddress m_Address;

        /// <summary>
        /// These are the exact texts DirectorIncorporator returns; ValidateRole relies on it
        /// returning one of them or null.
        /// </summary>
        public const string c_Director = "Director";
        public const string c_Incorporator = "Incorporator";
        public const string c_DirectorIncorporator = "Director & Incorporator";

        protected override bool ValidateDependencies()
        {
            return Address != null && Address.IsValid();
        }

        protected override void InitializeValidationManager()
        {
            base.InitializeValidationManager();
            // The arguments after the result are the maximum and then the minimum: the first name
            // takes 1 to 20 characters, the middle name up to 10 with a minimum of 0 so it may be
            // empty, and the last name 1 to 30.
            ValidationManager.Register("FirstName", x => ValidationManager.ValidateStringLength(FirstName, string.Format(RENBEDORStrings.StringLengthError, RENBEDORStrings.FirstName, 1, 20), x, 20, 1));
            ValidationManager.Register("MiddleName", x => ValidationManager.ValidateStringLength(MiddleName, string.Format(RENBEDORStrings.StringLengthError, RENBEDORStrings.MiddleName, 1, 10), x, 10, 0));
            ValidationManager.Register("LastName", x => ValidationManager.ValidateStringLength(LastName, string.Format(RENBEDORStrings.StringLengthError, RENBEDORStrings.LastName, 1, 30), x, 30, 1));
            ValidationManager.Register("Address", ValidateAddress);
            // The rule is registered under the computed DirectorIncorporator property, not under
            // either flag.
            ValidationManager.Register("DirectorIncorporator", ValidateRole);
        }

        private void ValidateAddress(ValidationResult result)
        {
            // An address with no street, city or postal code counts as missing here; the address's
            // own rules run through ValidateDependencies.
            if (Address == null || Address.IsEmpty)
                result.ErrorMessage = RENBEDORStrings.TxtAddresse + " " + RENBEDORStrings.IsMandatory;
        }

        /// <summary>
        /// A person of this list is a director, an incorporator or both.
        /// </summary>
        private void ValidateRole(ValidationResult result)
        {
            // DirectorIncorporator is null only when both flags are false, so this rejects a
            // person with no role.
            if (DirectorIncorporator == null)
                result.ErrorMessage = "Dir/Incorp " + RENBEDORStrings.IsMandatory;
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
        public bool IsDirector
        {
            get { return m_IsDirector; }
            set
            {
                if (m_IsDirector != value)
                {
                    m_IsDirector = value;
                    NotifyPropertyChanged("IsDirector");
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
        public bool ISCanadianResidency
        {
            get { return m_ISCanadianResidency; }
            set
            {
                if (m_ISCanadianResidency != value)
                {
                    m_ISCanadianResidency = value;
                    NotifyPropertyChanged("ISCanadianResidency");
                }
            }
        }
        public JCESCIncoAddress Address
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

        /// <summary>
        /// First, middle and last name; the middle name and its space are left out when empty.
        /// </summary>
        public string FullName
        {
            get
            {
                // Example: first "F", middle "", last "L" gives "F L". A null first or last name
                // concatenates as an empty string, which leaves a leading or trailing space.
                if (string.IsNullOrEmpty(MiddleName))
                    return FirstName + " " + LastName;
                return FirstName + " " + MiddleName + " " + LastName;
            }
        }

        /// <summary>
        /// The role as the service's "Dir/Incorp" field takes it; null when neither flag is set.
        /// </summary>
        public string DirectorIncorporator
        {
            get
            {
                // Both flags are tested first; if this test came after the single-flag checks, a
                // person holding both roles would come out as just Director.
                if (IsDirector && IsIncorporator)
                    return c_DirectorIncorporator;
                if (IsDirector)
                    return c_Director;
                if (IsIncorporator)
                    return c_Incorporator;
                return null;
            }
        }

        /// <summary>
        /// "Y" or "N" from the residency flag, as the service's "Canadian Resident" field takes it.
        /// </summary>
        public string CDNResidence
        {
            // A false or unset flag gives "N", so this value is never empty.
            get { return ISCanadianResidency ? "Y" : "N"; }
        }
    }
}
