/*
 * Holds a person's first, middle and last names for a filing, raises change notifications when a
 * name changes, and registers one validation rule requiring first and last names. FullName
 * assembles the names, and Title always reports the fixed value Other.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using System;

namespace OBVATO.RENBEDOR
{
	public class JCESCIRPersonFilings : JCESCObject
	{
        #region Const
        private const string c_OtherTitle = "Other";
        #endregion
        #region Attribute
        private string m_FirstName;
		private string m_MiddleName;
		private string m_LastName;
        #endregion

        protected override void InitializeValidationManager()
        {
            base.InitializeValidationManager();
            ValidationManager.Register("FullName", ValidateName);
        }

        /// <summary>
        /// Checks the first name before the last name, so when both are missing only the first-name
        /// message is set.
        /// </summary>
        public void ValidateName(ValidationResult result)
        {
            if(string.IsNullOrEmpty(FirstName))
            {
                result.ErrorMessage = RENBEDORStrings.FirstName + " " + RENBEDORStrings.IsMandatory;
            }
            else if(string.IsNullOrEmpty(LastName))
            {
                result.ErrorMessage = RENBEDORStrings.LastName + " " + RENBEDORStrings.IsMandatory;
            }
        }

        public string FirstName
		{
			set
			{
				// Assigning an unchanged value raises no notification; the other name setters
				// follow the same pattern.
				if (m_FirstName != value)
				{
					m_FirstName = value;
					NotifyPropertyChanged("FirstName");
				}
			}
			get
			{
				return m_FirstName;
			}
		}
		public string MiddleName
		{
			set
			{
				if (m_MiddleName != value)
				{
					m_MiddleName = value;
					NotifyPropertyChanged("MiddleName");
				}
			}
			get
			{
				return m_MiddleName;
			}
		}
		public string LastName
		{
			set
			{
				if (m_LastName != value)
				{
					m_LastName = value;
					NotifyPropertyChanged("LastName");
				}
			}
			get
			{
				return m_LastName;
			}
		}
        public string FullName
        {
            
            get
            {
                // Returns an empty string rather than a partial name when the first or last name
                // is missing, unlike the director-officer FullName, which concatenates whatever is
                // present.
                if(string.IsNullOrEmpty(FirstName) || string.IsNullOrEmpty(LastName))
                    return string.Empty;
                if (string.IsNullOrEmpty(MiddleName))
                    return FirstName + " " + LastName;                

                return FirstName + " " + MiddleName + " " + LastName;
            }
        }
        
		/// <summary>
		/// Read-only constant: always returns c_OtherTitle, with no backing field and no
		/// notification.
		/// </summary>
		public string Title 
        { 
            get 
            { 
                return c_OtherTitle; 
            } 
        }

    }
}
