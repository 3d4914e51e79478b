/*
 * Holds a federal corporate name along with its NUANS numbers, dates and request ids. Every
 * property setter raises NotifyPropertyChanged, some only when the value actually changes.
 * Validation rules are attached per property name through the inherited ValidationManager. Each
 * rule reads the current property values and sets ErrorMessage on the ValidationResult it
 * receives. The rules depend on one another, for example through IsNumericName.
 */
using System;
using OBVATO.Classes;
using OBVATO.Core.DataObjects;
using OBVATO.Core;

namespace OBVATO.SYRANOR
{
    /// <summary>
    /// EN : Represent a federal SYRANOR corporate name.
    /// </summary>
    public class JCCRACFedCorporateName : REQObject
    {

        /// <summary>
        /// The main NUANS date and number. The date is required by validation in every case. The
        /// number is required only for non-numeric names.
        /// </summary>
        private DateTime? m_NuansDate;
        private string m_NuansNumber;
        /// <summary>
        /// NUANS date and number for the alternative name. The date becomes required once the
        /// number is filled.
        /// </summary>
        private DateTime? m_OtherNameNuansDate;
        private string m_OtherNameNuansNumber;

        /// <summary>
        /// Request ids for the first and second NUANS documents. They default to 0 and are not
        /// validated.
        /// </summary>
        private Int32 m_FirstNUANSCorpoRequestId;
        private Int32 m_SecondNUANSCorpoRequestId;
        /// <summary>
        /// When true, the name and the NUANS number become optional in validation.
        /// </summary>
        private bool m_IsNumericName = false;
        private string m_Name;
        private string m_NameOrigin;
        private string m_NameOtherVersion;
        private string m_NameReceived;
        private string m_NEQReceived;

        #region CONSTRUCTORS

        /// <summary>
        /// EN : Class constructor
        /// </summary>
        public JCCRACFedCorporateName()
        {
        }
        #endregion

        /// <summary>
        /// Each rule is registered under a property name string. The string must match the name
        /// raised by NotifyPropertyChanged and by the property itself.
        /// </summary>
        protected override void InitializeValidationManager()
        {
            // EN : Call the Base Method (MANDATORY)
            base.InitializeValidationManager();

            this.ValidationManager.Register("Name", ValidateName);
            this.ValidationManager.Register("NuansNumber", ValidateNuans);
            this.ValidationManager.Register("NuansDate", ValidateNuansDate);
            this.ValidationManager.Register("OtherNameNuansDate", ValidateOtherNameNuansDate);
            this.ValidationManager.Register("NameOtherVersion", ValidateNameOtherVersion);
        }
        /// <summary>
        /// An empty name is an error unless the name is numeric. A name longer than 500 characters
        /// is always an error, numeric or not. For example, 501 characters fails while 500 passes.
        /// </summary>
        private void ValidateName(ValidationResult result)
        {
            if (!this.IsNumericName && string.IsNullOrEmpty(this.Name))
            {
                result.ErrorMessage = SYRANORStrings.NameTxt + " " + SYRANORStrings.IsMandatory;
            }
            else if (!string.IsNullOrEmpty(this.Name) && this.Name.Length > 500)
            {
                // The limit of 500 is passed into the IsCharacterMax format string, so the message
                // shows the same number the check uses.
                result.ErrorMessage = SYRANORStrings.NameTxt + " " + string.Format(SYRANORStrings.IsCharacterMax, 500);
            }
        }
        private void ValidateNameOtherVersion(ValidationResult result)
        {
            // The alternative version is optional. Only its length is checked, against the same
            // 500-character limit as Name.
            if (!string.IsNullOrEmpty(this.NameOtherVersion) && this.NameOtherVersion.Length > 500)
            {
                result.ErrorMessage = SYRANORStrings.NameOtherVersion + " " + string.Format(SYRANORStrings.IsCharacterMax, 500);
            }
        }

        private void ValidateNuans(ValidationResult result)
        {
            // The NUANS number is mandatory only for non-numeric names. Its length is not checked.
            if ( !this.IsNumericName && string.IsNullOrEmpty(this.NuansNumber))
            {
                result.ErrorMessage = SYRANORStrings.NuansNumber + " " + SYRANORStrings.IsMandatory;
            }
        }

        private void ValidateNuansDate(ValidationResult result)
        {
            // The NUANS date is mandatory even for numeric names, unlike the NUANS number.
            if (!this.NuansDate.HasValue )
            {
                result.ErrorMessage = SYRANORStrings.NuansDate + " " + SYRANORStrings.IsMandatory;
            }

        }
        private void ValidateOtherNameNuansDate(ValidationResult result)
        {
            // The alternative-name date is required only when an alternative NUANS number is
            // present. An empty number with a date passes.
            if ( !string.IsNullOrEmpty(this.OtherNameNuansNumber ) && !this.OtherNameNuansDate.HasValue)
            {
                result.ErrorMessage = SYRANORStrings.OtherNuansDate + " " + SYRANORStrings.IsMandatory;
            }
        }

        /// <summary>
        /// EN: Gets or sets the nuans date.
        /// </summary>
        public DateTime? NuansDate
        {
            get { return this.m_NuansDate; }
            set
            {
                // This setter notifies on every assignment, even when the value is unchanged.
                this.m_NuansDate = value;
                this.NotifyPropertyChanged("NuansDate");
            }
        }

        /// <summary>
        /// EN: Gets or sets the nuans number.
        /// </summary>
        public string NuansNumber
        {
            get { return this.m_NuansNumber; }
            set
            {
                this.m_NuansNumber = value;
                this.NotifyPropertyChanged("NuansNumber");
            }
        }

        /// <summary>
        /// EN: Gets or sets the alternative nuans date
        /// </summary>
        public DateTime? OtherNameNuansDate
        {
            get { return this.m_OtherNameNuansDate; }
            set
            {
                this.m_OtherNameNuansDate = value;
                this.NotifyPropertyChanged("OtherNameNuansDate");
            }
        }

        /// <summary>
        /// EN: Gets or sets the alternative nuans number
        /// </summary>
        public string OtherNameNuansNumber
        {
            get { return this.m_OtherNameNuansNumber; }
            set
            {
                this.m_OtherNameNuansNumber = value;
                this.NotifyPropertyChanged("OtherNameNuansNumber");
            }
        }

        /// <summary>
        /// Id of the document sent to corporation
        /// </summary>
        public Int32 FirstNUANSCorpoRequestId
        {
            get { return this.m_FirstNUANSCorpoRequestId; }
            set
            {
                this.m_FirstNUANSCorpoRequestId = value;
                this.NotifyPropertyChanged("FirstNUANSCorpoRequestId");
            }
        }
        /// <summary>
        /// Id of the second document
        /// </summary>
        public Int32 SecondNUANSCorpoRequestId
        {
            get { return this.m_SecondNUANSCorpoRequestId; }
            set
            {
                this.m_SecondNUANSCorpoRequestId = value;
                this.NotifyPropertyChanged("SecondNUANSCorpoRequestId");
            }
        }
        /// <summary>
        /// Gets the numeric name.
        /// </summary>
        public bool IsNumericName
        {
            get { return this.m_IsNumericName; }
            set
            {
                // Notifies only when the flag actually changes. Name, NameReceived and NEQReceived
                // follow the same rule, while the other setters always notify.
                if (m_IsNumericName != value)
                {
                    this.m_IsNumericName = value;
                    this.NotifyPropertyChanged("IsNumericName");
                }
            }
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        public string Name
        {
            get { return this.m_Name; }
            set
            {
                // String inequality here compares values, so assigning equal text raises no
                // notification.
                if (this.m_Name != value)
                {
                    this.m_Name = value;
                    this.NotifyPropertyChanged("Name");
                }
            }
        }

        /// <summary>
        /// Gets the name origin.
        /// </summary>
        public string NameOrigin
        {
            get { return this.m_NameOrigin; }
            set
            {
                this.m_NameOrigin = value;
                this.NotifyPropertyChanged("NameOrigin");
            }
        }

        /// <summary>
        /// Gets the name other version.
        /// </summary>
        public string NameOtherVersion
        {
            get { return this.m_NameOtherVersion; }
            set
            {
                this.m_NameOtherVersion = value;
                this.NotifyPropertyChanged("NameOtherVersion");
            }
        }

        /// <summary>
        /// Gets the name received.
        /// </summary>
        public string NameReceived
        {
            get { return this.m_NameReceived; }
            set
            {
                // Stored and notified like Name. It takes part in no validation rule.
                if (this.m_NameReceived != value)
                {
                    this.m_NameReceived = value;
                    this.NotifyPropertyChanged("NameReceived");
                }
            }
        }

        /// <summary>
        /// Gets the NEQ rec.
        /// </summary>
        public string NEQReceived
        {
            get { return this.m_NEQReceived; }
            set
            {
                if (this.m_NEQReceived != value)
                {
                    this.m_NEQReceived = value;
                    this.NotifyPropertyChanged("NEQReceived");
                }
            }
        }
    }

}
