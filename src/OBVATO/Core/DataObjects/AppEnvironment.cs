using OBVATO.Core.ComponentModel;
using OBVATO.Core.DataAccess;
using OBVATO.Core.MultiEntities;
using OBVATO.Core.Strings.MultiEntities;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Environment managed entity used to register web applications.
    /// </summary>
    public class AppEnvironment : BusinessObject
    {
        private OBVATO.Utilities.Logging.Logger m_logger;
        private LocalizableString m_Name;

        private LazyBusinessObject<Infra> m_InfraRef;
        /// <summary>
        /// Initializes a new instance of <see cref="AppEnvironment">AppEnvironment</see> class.
        /// </summary>
        /// <remarks>Use this constructor to create new instances to be persisted.</remarks>
        public AppEnvironment(Context context = null)
            : this(0, context)
        {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="AppEnvironment">AppEnvironment</see> class by internalId.
        /// </summary>
        /// <remarks>Use this constructor to create instances to represent existing records.</remarks>
        public AppEnvironment(int internalId, Context context = null)
            : base(internalId, context)
        {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="AppEnvironment">AppEnvironment</see> class from attributes.
        /// </summary>
        /// <remarks>Use this constructor to create instances to represent existing records.</remarks>
        public AppEnvironment(DataAccess.JCAttributeCollection attributes, Context context = null)
            : base(attributes, context)
        {
        }

        /// <summary>
        /// Gets service/API URL from current App root URL
        /// </summary>
        public string GetApiUrl()
        {
           // The suffix is appended as is, with no separator handling. Ex: ApiRootUrl "R" gives
           // "R/AlvoBexNet/". A null root gives just "/AlvoBexNet/".
           return this.ApiRootUrl + c_AlvoBex;
        }

        /// <summary>
        /// Gets Web application URL from current App root URL
        /// </summary>
        public string GetAppUrl()
        {
            // Ex: AppRootUrl "X" gives "X/app/#/". A null root gives "/app/#/".
            return AppRootUrl + c_JEWebApp;
        }

        /// <summary>
        /// Gets redirect URL from current App root URL
        /// </summary>
        public string GetRedirectUrl()
        {
            // The result keeps the "{0}" placeholder unfilled, so callers must format it. Ex:
            // AppRootUrl "X" gives "X/app/#/redirect/{0}".
            return GetAppUrl() + c_redirect;
        }

        /// <summary>
        /// Gets a dependent app URL
        /// </summary>
        public string GetDependentUrl(string urlKey)
        {
            // Returns null both when no dependent map is stored and when the key is absent, so
            // callers cannot tell the two apart. When a map exists, a null key makes the
            // dictionary lookup throw.
            if (this.DependentUrls == null)
            {
                return null;
            }
            string result = null;
            if (!this.DependentUrls.TryGetValue(urlKey, out result))
            {
                return null;
            }
            return result;
        }

        OBVATO.Utilities.Logging.Logger Log
        {
            get
            {
                // The logger is created on first use and reused afterwards.
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.MultiEntities.DataObjects.AppEnvironment");
                return m_logger;
            }
        }
        internal override DataAccess.DataAccessBase GetDAInstance()
        {
            // A new data-access object is created on each call, always over the current context's
            // storage.
            return new DataAccess.DAAppEnvironment(Context.Storage);
        }


        protected override void Initialize()
        {
            base.Initialize();
            // The lazy Infra reference is bound to the InfraId attribute and is built after base
            // initialization. InfraId's setter calls Reset on it, so it must exist before any
            // InfraId assignment.
            m_InfraRef = new LazyBusinessObject<Infra>(OBVATO.Utilities.Singleton<InfraCreator>.Instance, this, AppEnvironmentAttributes.InfraId, false, this.Context);
        }


        protected override void InitializeValidationManager()
        {
            base.InitializeValidationManager();
            // The new-record rule is registered under "Id" because ValidateNew decides from Id
            // whether this is a creation.
            this.ValidationManager.Register("Id", ValidateNew);
        }

        /// <summary>
        /// Gets or sets the name of the environment.
        /// </summary>
        /// <returns>The name (AKA "Code"). Ex: "DEV1", "COMPTALDRH"</returns>
        public LocalizableString Name
        {
            get
            {
                // The localized name is cached only once NameId is present. While NameId is null
                // this returns null and retries on the next read. The setter refreshes the cache
                // through the ref argument.
                if (m_Name == null && this.Attributes[AppEnvironmentAttributes.NameId] != null)
                {
                    m_Name = OBVATO.Utilities.Singleton<LocalizableStringManager>.Instance.GetLocalizableString(MultiEntitiesListTypeNames.AppEnvName, (int)this.Attributes[AppEnvironmentAttributes.NameId], this.Context, false);
                }
                return m_Name;
            }
            set
            {
                SetAttribute(AppEnvironmentAttributes.NameId, value, ref m_Name);
            }
        }

        /// <summary>
        /// Gets or sets the AppEnvKey of the instance to be used as a foreign key.
        /// </summary>
        public string AppEnvKey
        {
            get
            {
                return ObjectExtension.CastTo<string>(this.Attributes[AppEnvironmentAttributes.AppEnvKey]);
            }
            set
            {
                SetAttribute(AppEnvironmentAttributes.AppEnvKey, value);
            }
        }
        /// <summary>
        /// Gets or sets the application URL.
        /// </summary>
        public string AppRootUrl
        {
            get
            {
                return ObjectExtension.CastTo<string>(this.Attributes[AppEnvironmentAttributes.AppRootUrl]);
            }
            set
            {
                SetAttribute(AppEnvironmentAttributes.AppRootUrl, value);
            }
        }

        /// <summary>
        /// Gets or sets the web service URL.
        /// </summary>
        public string ApiRootUrl
        {
            get
            {
                return ObjectExtension.CastTo<string>(this.Attributes[AppEnvironmentAttributes.ApiRootUrl]);
            }
            set
            {
                SetAttribute(AppEnvironmentAttributes.ApiRootUrl, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating the current running state of the application.
        /// </summary>
        public OBVATO.Core.DataObjects.AppEnvState RunningState
        {
            get
            {
                return ObjectExtension.CastTo<OBVATO.Core.DataObjects.AppEnvState>(this.Attributes[AppEnvironmentAttributes.AppEnvState]);
            }
            set
            {
                SetAttribute(AppEnvironmentAttributes.AppEnvState, value);
            }
        }


        public string GedRootPath
        {
            get
            {
                return ObjectExtension.CastTo<string>(this.Attributes[AppEnvironmentAttributes.GedRootPath]);
            }
            set
            {
                SetAttribute(AppEnvironmentAttributes.GedRootPath, value);
            }
        }
        [Obsolete]
        public string ServiceDatabaseName
        {
            get
            {
                return ObjectExtension.CastTo<string>(this.Attributes[AppEnvironmentAttributes.ServiceDatabaseName]);
            }
            set
            {
                SetAttribute(AppEnvironmentAttributes.ServiceDatabaseName, value);
            }
        }

        public string ConfigRootPath
        {
            get
            {
                return ObjectExtension.CastTo<string>(this.Attributes[AppEnvironmentAttributes.ConfigRootPath]);
            }
            set
            {
                SetAttribute(AppEnvironmentAttributes.ConfigRootPath, value);
            }
        }

        public Dictionary<string, string> DependentUrls
        {
            get
            {
                return ObjectExtension.CastTo<Dictionary<string, string>>(base.Attributes[AppEnvironmentAttributes.DependentUrls]);
            }
            set
            {
                SetAttribute(AppEnvironmentAttributes.DependentUrls, value);
            }
        }

        public Version AppVersion
        {
            get
            {
                return ObjectExtension.CastTo<Version>(base.Attributes[AppEnvironmentAttributes.AppVersion]);
            }
            set
            {
                SetAttribute(AppEnvironmentAttributes.AppVersion, value);
            }
        }

        public bool SupportScheduledUpdates
        {
            get
            {
                return ObjectExtension.CastTo<bool>(base.Attributes[AppEnvironmentAttributes.SupportScheduledUpdates]);
            }
            set
            {
                SetAttribute(AppEnvironmentAttributes.SupportScheduledUpdates, value);
            }
        }
        /// <summary>
        /// Lazy BusinessObject property
        /// </summary>
        public OBVATO.Core.DataObjects.Infra InfraRef
        {
            get
            {
                return m_InfraRef.Value;
            }
            set
            {
                SetObjectProperty<Infra>("InfraRef", m_InfraRef, value);
            }
        }

        /// <summary>
        /// Internal foreign key property
        /// </summary>
        public int InfraId
        {
            get
            {
                return ObjectExtension.CastTo<int>(this.Attributes[AppEnvironmentAttributes.InfraId]);
            }
            set
            {
                // SetAttribute reports whether the value changed. Only then is the cached Infra
                // dropped, so the next InfraRef read loads the record for the new id. InfraRef
                // listeners are also notified, since that property derives from this key.
                if (SetAttribute(AppEnvironmentAttributes.InfraId, value))
                {
                    m_InfraRef.Reset();
                    NotifyPropertyChanged("InfraRef");
                }
            }
        }

        private const string c_AlvoBex = "/AlvoBexNet/";
        private const string c_JEWebApp = "/app/#/";
        /// <summary>
        /// Format placeholder, filled by whoever consumes GetRedirectUrl.
        /// </summary>
        private const string c_redirect = "redirect/{0}";

        public const string c_MobileAppUrlKey = "mobileAppUrl";
        #region "Validate rules"
        private void ValidateNew(ValidationResult result)
        {
            // Only a record not yet saved (Id 0) is refused, and only when the context reports a
            // remote infrastructure. An unknown remote state (null) counts as not remote, so
            // creation is then allowed, and existing records on remote infrastructure still
            // validate.
            if (this.Context.GetIsRemoteInfra().GetValueOrDefault() && this.Id == 0)
            {
                result.ErrorMessage = MutliEntitiesCoreStrings.ErrCannotCreateAppEnvOnRemoteInfra;
            }
        }

        #endregion

    }
}
