/*
 * Represents a client update record as a business object whose fields live in the inherited
 * attribute collection, keyed by ClientUpdateAttributes. Property getters read and cast those
 * attributes, and setters pass the value and the property name to SetAttribute. Persistence is
 * handed to DAClientUpdate over the context's storage. The linked ProductUpdate comes through a
 * lazy holder tied to the InfoId attribute. Validation only checks that MajorVersion, when
 * present, parses as a System.Version.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Licensing.DataAccess;
using OBVATO.Core.Licensing.DataObjects;
using OBVATO.Core.Licensing.LicenseObjects;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.Licensing.DataObjects
{
    public class ClientUpdate : BusinessObject
    {
        Logger m_logger;
        /// <summary>
        /// Creates the logger on first access and reuses it afterwards.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.Licensing.DataObjects.ClientUpdate");
                return m_logger;
            }
        }

        /// <summary>
        /// Holder for the linked ProductUpdate; it is only created in Initialize, so the
        /// ProductUpdate getter and setter rely on Initialize having run.
        /// </summary>
        LazyBusinessObject<ProductUpdate> m_ProductUpdate;

        #region Constructors

        /// <summary>
        /// Chains to the id constructor with an internal id of 0.
        /// </summary>
        public ClientUpdate(Context context = null)
            : this(0, context)
        {
        }

        public ClientUpdate(int internalId, Context context = null)
            : base(internalId, context)
        {
        }

        public ClientUpdate(JCAttributeCollection attributes, Context context = null)
            : base(attributes, context)
        {
        }

        #endregion Constructors

        #region BusinessObject Overrides

        internal override DataAccessBase GetDAInstance()
        {
            return new DAClientUpdate(Context.Storage);
        }

        protected override void Initialize()
        {
            base.Initialize();
            // The ProductUpdate is identified by this object's InfoId attribute and built through
            // the singleton ProductUpdateCreator, with the same context as this object.
            m_ProductUpdate = new LazyBusinessObject<ProductUpdate>(Singleton<ProductUpdateCreator>.Instance, this, ClientUpdateAttributes.InfoId, false, Context);
        }

        #endregion BusinessObject Overrides

        #region Validation

        protected override void InitializeValidationManager()
        {
            base.InitializeValidationManager();
            // The rule reads the current MajorVersion value each time the manager runs it, not the
            // value at registration.
            ValidationManager.Register("MajorVersion", x => ValidateVersion(MajorVersion, x));
        }

        #region Validation Methods

        protected void ValidateVersion(string version, ValidationResult result)
        {
            if (!string.IsNullOrEmpty(version))
            {
                Version v;
                if (!Version.TryParse(version, out v))
                {
                    result.ErrorMessage = "Le format de version est invalide";
                }
            }
        }
        #endregion Validation Methods

        #endregion Validation

        #region Properties

        #region ProductKey

        public string ProductKey
        {
            get
            {
                return Attributes[ClientUpdateAttributes.ProductKey].CastTo<string>();
            }
            set
            {
                SetAttribute(ClientUpdateAttributes.ProductKey, value, "ProductKey");
            }
        }

        #endregion ProductKey

        #region MajorVersion

        public string MajorVersion
        {
            get
            {
                return Attributes[ClientUpdateAttributes.MajorVersion].CastTo<string>();
            }
            set
            {
                SetAttribute(ClientUpdateAttributes.MajorVersion, value, "MajorVersion");
            }
        }

        #endregion MajorVersion

        #region ExternalId

        /// <summary>
        /// Stored as its own int attribute, apart from the internal id given to the constructor.
        /// </summary>
        public int ExternalId
        {
            get
            {
                return Attributes[ClientUpdateAttributes.ExternalId].CastTo<int>();
            }
            set
            {
                SetAttribute(ClientUpdateAttributes.ExternalId, value, "ExternalId");
            }
        }

        #endregion ExternalId




        #region ProductUpdate

        public ProductUpdate ProductUpdate
        {
            get
            {
                return m_ProductUpdate.Value;
            }
            set
            {
                // Assignment goes through SetObjectProperty with the same lazy holder the getter
                // reads, rather than writing the InfoId attribute directly.
                SetObjectProperty<ProductUpdate>("ProductUpdate", m_ProductUpdate, value);
            }
        }
        #endregion ProductUpdate

        #endregion Properties

    }
}
