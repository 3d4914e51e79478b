using System;
using OBVATO.Core.DataObjects;

namespace OBVATO.RENBEDOR
{
    /// <summary>
    /// Restrictions on the business or powers of the corporation: none, or a text.
    /// </summary>
    public class JCESCRestrictions : JCESCObject
    {
        private bool m_None = true;
        private string m_Restrictions;

        protected override void InitializeValidationManager()
        {
            base.InitializeValidationManager();
            ValidationManager.Register("Restrictions", ValidateRestrictions);
        }

        /// <summary>
        /// A text is required once "no restrictions" is cleared.
        /// </summary>
        private void ValidateRestrictions(ValidationResult result)
        {
            if (!None && string.IsNullOrEmpty(Restrictions))
                result.ErrorMessage = "Restrictions " + RENBEDORStrings.IsMandatory;
        }

        /// <summary>
        /// True when the business and powers of the corporation have no restrictions (the default).
        /// </summary>
        public bool None
        {
            get { return m_None; }
            set
            {
                if (m_None != value)
                {
                    m_None = value;
                    NotifyPropertyChanged("None");
                }
            }
        }
        public string Restrictions
        {
            get { return m_Restrictions; }
            set
            {
                if (m_Restrictions != value)
                {
                    m_Restrictions = value;
                    NotifyPropertyChanged("Restrictions");
                }
            }
        }
    }
}
