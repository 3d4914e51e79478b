/*
 * Records the name of the person accepting the filing's terms and reports a missing first or last
 * name through two registered checks. Setters notify only when the value actually changes.
 */
using System;
using OBVATO.Core.DataObjects;

namespace OBVATO.RENBEDOR
{
    /// <summary>
    /// Person who accepts the terms and conditions of the filing.
    /// </summary>
    public class JCESCTermCondition : JCESCObject
    {
        private string m_FirstName;
        private string m_LastName;

        protected override void InitializeValidationManager()
        {
            base.InitializeValidationManager();
            // Each name has its own check and its own label in the message, so a missing last name
            // is reported apart from a missing first name.
            ValidationManager.Register("FirstName", x => ValidationManager.ValidateStringNotEmpty(FirstName, RENBEDORStrings.FirstName + " " + RENBEDORStrings.IsMandatory, x));
            ValidationManager.Register("LastName", x => ValidationManager.ValidateStringNotEmpty(LastName, RENBEDORStrings.LastName + " " + RENBEDORStrings.IsMandatory, x));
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
    }
}
