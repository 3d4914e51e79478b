/*
 * Holds a mailing address block made of an enterprise name, a designated person and a chosen
 * address, and validates it through the REQObject validation manager. Checks for the two names are
 * registered by property name in InitializeValidationManager. The chosen address is checked as a
 * nested object in ValidateDependencies. Each setter raises a property-changed notification so
 * bound views refresh.
 */
using System.Collections.Generic;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Enums;
using Newtonsoft.Json;

namespace OBVATO.SYRANOR
{
    public class JCCRACFedMailingAddress : REQObject
    {
        #region Fields

        private string m_EntrepriseName;
        private string m_DesignatedPerson;
        /// <summary>
        /// Candidate addresses offered for selection. The property creates an empty list on first
        /// read, so callers reading AvailableAddresses never get null.
        /// </summary>
        private List<REQAddress> m_AvailableAddresses;
        private REQAddress m_Address;

        #endregion

        #region Validation

        /// <summary>
        /// A missing address counts as valid here. Only an address that is present and fails its
        /// own IsValid check makes this object invalid.
        /// </summary>
        protected override bool ValidateDependencies()
        {
            bool result = true;

            if (Address != null)
            {
                if (!Address.IsValid())
                {
                    result = false;
                }
            }

            return result;
        }

        protected override void InitializeValidationManager()
        {
            base.InitializeValidationManager();

            // Each key is the property name whose check runs in the matching method. Both checks
            // leave the result untouched when the value passes.
            ValidationManager.Register("DesignatedPerson", ValidateDesignatedPerson);
            ValidationManager.Register("EntrepriseName", ValidateEntrepriseName);

        }

        private void ValidateDesignatedPerson(ValidationResult result)
        {
            // Null or empty is reported as mandatory before the length test, so an empty name gets
            // the mandatory message rather than the length one. An 81-character name fails the 80
            // limit, while exactly 80 passes.
            if (string.IsNullOrEmpty(DesignatedPerson))
            {
                result.ErrorMessage = SYRANORStrings.DesignatedPerson + " " + SYRANORStrings.IsMandatory;
            }
            else if (DesignatedPerson.Length > 80)
            {
                result.ErrorMessage = SYRANORStrings.DesignatedPerson + " " + string.Format(SYRANORStrings.CannotBeMoreThan, 80);
            }
        }

        private void ValidateEntrepriseName(ValidationResult result)
        {
            if (string.IsNullOrEmpty(EntrepriseName))
            {
                result.ErrorMessage = SYRANORStrings.EntrepriseName + " " + SYRANORStrings.IsMandatory;
            }
            else if (EntrepriseName.Length > 80)
            {
                result.ErrorMessage = SYRANORStrings.EntrepriseName + " " + string.Format(SYRANORStrings.CannotBeMoreThan, 80);
            }
        }

        #endregion
        #region Properties

        public string EntrepriseName
        {
            get { return m_EntrepriseName; }
            set
            {
                m_EntrepriseName = value;
                NotifyPropertyChanged(nameof(EntrepriseName));
            }
        }
        public string DesignatedPerson
        {
            get { return m_DesignatedPerson; }
            set
            {
                m_DesignatedPerson = value;
                NotifyPropertyChanged(nameof(DesignatedPerson));
            }
        }
        /// <summary>
        /// Excluded from JSON, so the list of choices is left out of serialized output.
        /// </summary>
        [JsonIgnore]
        public List<REQAddress> AvailableAddresses
        {
            get
            {
                if (m_AvailableAddresses == null)
                {
                    m_AvailableAddresses = new List<REQAddress>();
                }

                return m_AvailableAddresses;
            }
            set
            {
                // This is a reference comparison. Assigning the same list instance raises no
                // notification, while a different instance raises one even if its contents are
                // equal.
                if (m_AvailableAddresses != value)
                {
                    m_AvailableAddresses = value;
                    NotifyPropertyChanged(nameof(AvailableAddresses));
                }
            }
        }
        public REQAddress Address
        {
            get { return m_Address; }
            set
            {
                m_Address = value;
                NotifyPropertyChanged(nameof(Address));
            }
        }
        #endregion
    }
}
