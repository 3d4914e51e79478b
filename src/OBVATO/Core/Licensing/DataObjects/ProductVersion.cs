/*
 * Records a version of a product: its external id, product key, version string and an optional
 * first-use date, stored under ProductVersionAttributes keys in the inherited attribute
 * collection. Unlike the other licensing objects here, it adds validation.
 * InitializeValidationManager registers checks for the Version and FirstUseDate fields, and
 * ValidateVersion writes an error into the supplied ValidationResult when the version string
 * cannot be parsed. Data access goes through DAProductVersion, built on the context's storage.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.Licensing.DataObjects
{
    public class ProductVersion : BusinessObject
    {
        private Logger m_logger;

        public ProductVersion(Context context = null) : this(0, context)
        { }
        public ProductVersion(int internalId, Context context = null) : base(internalId, context)
        { }
        public ProductVersion(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        { }
 
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.Licensing.DataObjects.ProductVersion");
                return m_logger;
            }
        }
 
        internal override DataAccessBase GetDAInstance()
        {
            return new OBVATO.Core.Licensing.DataAccess.DAProductVersion(Context.Storage);
        }
 
        protected override void Initialize()
        {
            base.Initialize();
        }
 
        /// <summary>
        /// Base registrations run first, then the two field checks. The lambdas read Version and
        /// FirstUseDate when validation runs, not when they are registered, so later property
        /// changes are seen.
        /// </summary>
        protected override void InitializeValidationManager()
        {
            base.InitializeValidationManager();
            ValidationManager.Register("Version", x => ValidateVersion(Version, x));
            ValidationManager.Register("FirstUseDate", x => ValidationManager.ValidateDateNotEmpty(FirstUseDate, "La date ne peut pas être vide", x));
        }
 
        /// <summary>
        /// Null or empty input and input that System.Version.TryParse rejects get the same error
        /// message. For example "2.1.0" passes, while "2" or "v2.1" fail because Version needs two
        /// to four numeric parts. A valid version leaves result untouched.
        /// </summary>
        protected void ValidateVersion(string version, ValidationResult result)
        {
            if (!string.IsNullOrEmpty(version))
            {
                System.Version v;
                if (!System.Version.TryParse(version, out v))
                {
                    result.ErrorMessage = "Le format de version est invalide";
                }
            }
            else
                result.ErrorMessage = "Le format de version est invalide";
        }
 
        public int ExternalId
        {
            get { return Attributes[ProductVersionAttributes.ExternalId].CastTo<int>(); }
            set { SetAttribute(ProductVersionAttributes.ExternalId, value); }
        }
        public string ProductKey
        {
            get { return Attributes[ProductVersionAttributes.ProductKey].CastTo<string>(); }
            set { SetAttribute(ProductVersionAttributes.ProductKey, value); }
        }
        public string Version
        {
            get { return Attributes[ProductVersionAttributes.Version].CastTo<string>(); }
            set { SetAttribute(ProductVersionAttributes.Version, value); }
        }
        /// <summary>
        /// Declared as DateTime?, so the value can hold null rather than a default DateTime.
        /// </summary>
        public DateTime? FirstUseDate
        {
            get { return Attributes[ProductVersionAttributes.FirstUseDate].CastTo<DateTime?>(); }
            set { SetAttribute(ProductVersionAttributes.FirstUseDate, value); }
        }
    }
}
