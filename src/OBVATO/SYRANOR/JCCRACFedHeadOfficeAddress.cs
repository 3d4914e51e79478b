/*
 * Holds an incorporation's head office address, the addresses a user can pick from, and an
 * optional designated person, and validates them in two layers. The rules registered in
 * InitializeValidationManager check this object's own values, while ValidateDependencies asks the
 * chosen address to validate itself. The setters raise change notifications so that bound views
 * and parent objects can react.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace OBVATO.SYRANOR
{
    public class JCCRACFedHeadOfficeAddress:REQObject
    {
        #region Fields

        private List<REQAddress> m_AvailableAddresses;
        private REQAddress m_Address;
        private string m_DesignatedPerson;

        #endregion

        #region Constructor

        public JCCRACFedHeadOfficeAddress()
        {
        }

        #endregion

        #region overriden methods

        /// <summary>
        /// Validates all dependencies
        /// </summary>
        protected override bool ValidateDependencies()
        {
            // A missing address passes here, because ValidateAddress is the rule that reports it
            // as mandatory; this check fails only when an address is present but itself invalid.
            bool isValid = true;
            if (Address != null)
            {
                if (!Address.IsValid())
                    isValid = false;                    
            }            
            return isValid;
        }

        /// <summary>
        /// Registers the validation rules. 
        /// </summary>
        protected override void InitializeValidationManager()
        {
            base.InitializeValidationManager();            
            ValidationManager.Register("Address", this.ValidateAddress);
            ValidationManager.Register("DesignatedPerson", this.ValidateDesignatedPerson);
        }

        private void ValidateDesignatedPerson(ValidationResult result)
        {
            if (!string.IsNullOrEmpty(DesignatedPerson))
            {
                // Null or empty passes, and only the length is checked: 40 characters are
                // accepted, while 41 produce the message formatted with the limit 40.
                if (DesignatedPerson.Length > 40)
                {
                    result.ErrorMessage = SYRANORStrings.DesignatedPerson + " " + string.Format(SYRANORStrings.CannotBeMoreThan, 40);
                }
            }
        }

        private void ValidateAddress(ValidationResult result)
        {
            if (Address == null)
            {
                result.ErrorMessage = SYRANORStrings.HeadOfficeAddress + " " + SYRANORStrings.IsMandatory;
            }            
        }

        #endregion

        #region Properties

        /// <summary>
        /// Json.NET skips this property, so the list of choices is not saved with the chosen
        /// address; the getter creates an empty list on first read, so callers never get null.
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
                // Notifies only when a different list instance is assigned; adding items to the
                // existing list raises nothing here.
                if (m_AvailableAddresses != value)
                {
                    m_AvailableAddresses = value;
                    NotifyPropertyChanged("AvailableAddresses");
                }
            }
        }

        public REQAddress Address
        {
            get
            {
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

        public string DesignatedPerson
        {
            get
            {
                return this.m_DesignatedPerson;
            }
            set
            {
                // Unlike Address, this setter notifies on every assignment, including one that
                // sets the same value again.
                m_DesignatedPerson = value;
                NotifyPropertyChanged("DesignatedPerson");
            }
        }
        
        #endregion
    }
}
