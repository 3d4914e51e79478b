using System;
using System.ComponentModel;
using Newtonsoft.Json;
using OBVATO.Core.DataObjects;
using OBVATO.Core;
using OBVATO.Core.ThirdParty;

namespace OBVATO.SYRANOR
{
    /// <summary>
    /// Base of the parts of a filing sent to the enterprise registry services: a metadata object
    /// (so a filing is stored with its incorporation request) that validates itself. Each part
    /// registers its rules in InitializeValidationManager and checks its own sub-parts in
    /// ValidateDependencies.
    /// </summary>
    public class REQObject : BaseMetaData, IDataErrorInfo, IESCCRAC
    {
        private ValidationManager m_ValidationManager;

        /// <summary>
        /// Created with its rules on first use.
        /// </summary>
        [JsonIgnore]
        public ValidationManager ValidationManager
        {
            get
            {
                if (m_ValidationManager == null)
                {
                    m_ValidationManager = new ValidationManager();
                    InitializeValidationManager();
                }
                return m_ValidationManager;
            }
        }

        protected virtual void InitializeValidationManager()
        {
        }

        /// <summary>
        /// Checks the sub-parts; a part without any passes.
        /// </summary>
        protected virtual bool ValidateDependencies()
        {
            return true;
        }

        /// <summary>
        /// Runs every rule of this part, then the sub-parts, so each records its own errors.
        /// </summary>
        public bool IsValid()
        {
            bool valid = ValidationManager.Validate(true);
            bool dependenciesValid = ValidateDependencies();
            return valid && dependenciesValid;
        }

        [JsonIgnore]
        public string Error
        {
            get { return string.Join(Environment.NewLine, ValidationManager.GetErrorMessages()); }
        }

        public string this[string propertyName]
        {
            get
            {
                if (!ValidationManager.Validate(propertyName))
                    return ValidationManager.GetMessage(propertyName);
                return null;
            }
        }
    }
}
