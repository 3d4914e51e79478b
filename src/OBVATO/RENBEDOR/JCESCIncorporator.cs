/*
 * Holds one corporate incorporator's name, head office address and signing person, and tells
 * whether that data is complete. Each setter stores a value and calls NotifyPropertyChanged only
 * when the new value differs from the current one. Checks come in two kinds. Per-property rules
 * are registered with ValidationManager, each with its own message. ValidateDependencies asks the
 * nested address to check itself.
 */
using System;
using OBVATO.Core.DataObjects;

namespace OBVATO.RENBEDOR
{
    /// <summary>
    /// A corporation that incorporates an Ontario corporation: its name, head office and the person who signs for it.
    /// </summary>
    public class JCESCIncorporator : JCESCObject
    {
        private string m_CorporateName;
        private string m_Title;
        private string m_FirstName;
        private string m_LastName;
        private JCESCIncoAddress m_Address;

        /// <summary>
        /// Fails when there is no address at all. The null test comes first so IsValid is never
        /// called on null; otherwise the result is whatever the address's own checks give.
        /// </summary>
        protected override bool ValidateDependencies()
        {
            return Address != null && Address.IsValid();
        }

        protected override void InitializeValidationManager()
        {
            base.InitializeValidationManager();
            // Title is left out of the registered checks, so an empty title never produces a
            // message. The other three name fields each get a message built from the field's label
            // and the mandatory text.
            ValidationManager.Register("CorporateName", x => ValidationManager.ValidateStringNotEmpty(CorporateName, RENBEDORStrings.CorporateName + " " + RENBEDORStrings.IsMandatory, x));
            ValidationManager.Register("FirstName", x => ValidationManager.ValidateStringNotEmpty(FirstName, RENBEDORStrings.FirstName + " " + RENBEDORStrings.IsMandatory, x));
            ValidationManager.Register("LastName", x => ValidationManager.ValidateStringNotEmpty(LastName, RENBEDORStrings.LastName + " " + RENBEDORStrings.IsMandatory, x));
            ValidationManager.Register("Address", ValidateAddress);
        }

        /// <summary>
        /// Reports only a missing or empty address. ValidateDependencies judges its content, so an
        /// address that is present and not empty passes this check even if its own fields are
        /// wrong.
        /// </summary>
        private void ValidateAddress(ValidationResult result)
        {
            if (Address == null || Address.IsEmpty)
                result.ErrorMessage = RENBEDORStrings.TxtAddresse + " " + RENBEDORStrings.IsMandatory;
        }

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
        /// Title of the person who signs for the corporation.
        /// </summary>
        public string Title
        {
            get { return m_Title; }
            set
            {
                if (m_Title != value)
                {
                    m_Title = value;
                    NotifyPropertyChanged("Title");
                }
            }
        }
        /// <summary>
        /// The person who signs for the corporation.
        /// </summary>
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
