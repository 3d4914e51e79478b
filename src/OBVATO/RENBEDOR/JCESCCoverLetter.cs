/*
 * Holds the contact person of a filing as a change-notifying data object with validation rules
 * keyed by property name. The first name, last name and address are checked, and
 * ValidateDependencies counts the object's dependencies valid only while its address is present
 * and valid in its own right.
 */
using System;
using OBVATO.Core.DataObjects;

namespace OBVATO.RENBEDOR
{
    /// <summary>
    /// Contact person of a filing (the cover letter of the articles): name, law firm, address and phone.
    /// </summary>
    public class JCESCCoverLetter : JCESCObject
    {
        private int m_ActorId;
        private string m_FirstName;
        private string m_LastName;
        private string m_LawFirmName;
        private JCESCIncoAddress m_Address;

        protected override bool ValidateDependencies()
        {
            // A null address makes this check return false rather than throw.
            return Address != null && Address.IsValid();
        }

        protected override void InitializeValidationManager()
        {
            base.InitializeValidationManager();
            // Each rule receives the message to show and the result x to fill. LawFirmName and
            // ActorId have no rule registered here.
            ValidationManager.Register("FirstName", x => ValidationManager.ValidateStringNotEmpty(FirstName, RENBEDORStrings.FirstName + " " + RENBEDORStrings.IsMandatory, x));
            ValidationManager.Register("LastName", x => ValidationManager.ValidateStringNotEmpty(LastName, RENBEDORStrings.LastName + " " + RENBEDORStrings.IsMandatory, x));
            ValidationManager.Register("Address", ValidateAddress);
        }

        private void ValidateAddress(ValidationResult result)
        {
            // An address object that exists but has no street, city or postal code counts as
            // missing; the address's own field rules run through ValidateDependencies instead.
            if (Address == null || Address.IsEmpty)
                result.ErrorMessage = RENBEDORStrings.TxtAddresse + " " + RENBEDORStrings.IsMandatory;
        }

        /// <summary>
        /// The actor the letter was filled from; 0 when none.
        /// </summary>
        public int ActorId
        {
            get { return m_ActorId; }
            set
            {
                // Comparing first means that assigning the same value again raises no change
                // notification; every setter below follows this pattern.
                if (m_ActorId != value)
                {
                    m_ActorId = value;
                    NotifyPropertyChanged("ActorId");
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
        public string LawFirmName
        {
            get { return m_LawFirmName; }
            set
            {
                if (m_LawFirmName != value)
                {
                    m_LawFirmName = value;
                    NotifyPropertyChanged("LawFirmName");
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
    }
}
