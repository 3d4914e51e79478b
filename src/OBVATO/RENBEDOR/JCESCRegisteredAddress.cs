using System;
using OBVATO.Core.DataObjects;

namespace OBVATO.RENBEDOR
{
    /// <summary>
    /// Registered office of a corporation in a filing: the address and an optional care-of line.
    /// </summary>
    public class JCESCRegisteredAddress : JCESCObject
    {
        private string m_CareOf;
        private JCESCIncoAddress m_Address;

        /// <summary>
        /// A registered office without an address is refused; an address is checked by its own
        /// rules.
        /// </summary>
        protected override bool ValidateDependencies()
        {
            return Address != null && Address.IsValid();
        }

        protected override void InitializeValidationManager()
        {
            base.InitializeValidationManager();
            ValidationManager.Register("Address", ValidateAddress);
        }

        private void ValidateAddress(ValidationResult result)
        {
            if (Address == null || Address.IsEmpty)
                result.ErrorMessage = RENBEDORStrings.TxtAddresse + " " + RENBEDORStrings.IsMandatory;
        }

        public string CareOf
        {
            get { return m_CareOf; }
            set
            {
                if (m_CareOf != value)
                {
                    m_CareOf = value;
                    NotifyPropertyChanged("CareOf");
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
