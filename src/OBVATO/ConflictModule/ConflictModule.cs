/*
 * Exposes the conflict module of a context. A static accessor returns the instance cached in the
 * context, or builds, initializes and caches a new one. The instance properties read and write the
 * module's settings under the key names defined in ConflictSettings1_0. Most getters fall back to
 * a fixed value (null, empty string, false, or the current actor's display name) when the setting
 * is missing or holds null. GetDefaultCustomViewParams chains several JSON deserializations of a
 * per-user UI setting to recover the filters of the admin-chosen default view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;
using Newtonsoft.Json;

namespace OBVATO.ConflictModule
{
    public class ConflictModule : Module, IEditableModule
    {
        private Logger m_logger;

        public const string c_ModuleName                    = "Conflict";
        /// <summary>
        /// Kept equal to ConflictSettings1_0.c_version because CanHandle compares the Version's
        /// string form. "1.0" matches, but a value such as "1.0.0" would not.
        /// </summary>
        private const string c_SettingVersion               = "1.0";
        private const string c_SettingKey                   = "00000000-0000-0000-0000-000000000000"; // used to salt the settings of this module and differentiate them from another module settings
        public bool IsDevMode { get; set; }

        /// <summary>
        /// Entity key that SourceEntityKey returns whenever the context is not a multi-database
        /// environment.
        /// </summary>
        public const string c_LocalEntity               = "local";

        #region Constructor

        public ConflictModule(Module module)
            : base(module, c_ModuleName, new Version(c_SettingVersion), c_SettingKey)
        {
        }

        public ConflictModule(Context context)
            : base(context, c_ModuleName, new Version(c_SettingVersion), c_SettingKey)
        {

        }

        
        #endregion Constructor

        #region Static Public Members

        /// <summary>
        /// A null context falls back to the current context of the Contexts singleton. Null is
        /// returned when no context is available or when a new instance fails to initialize.
        /// </summary>
        public static ConflictModule GetConflictModule(Context coreContext)
        {
            if (coreContext == null)
                coreContext = Singleton<Contexts>.Instance.CurrentContext;

            if (coreContext != null)
            {
                // CreateConflictModule caches instances in the context under this same key, so
                // later calls on that context reuse the cached module.
                ConflictModule conflictModule = coreContext["ConflictModuleInstance"] as ConflictModule;
                if (conflictModule == null)
                    conflictModule = CreateConflictModule(coreContext);
                return conflictModule;
            }

            return null;
        }

        #endregion Static Public Members

        # region Public Members

        /// <summary>
        /// The last synchronization time/date
        /// </summary>
        public DateTime? LastSynch
        {
            get
            {
                // A missing setting or a null value yields null; otherwise the stored value is
                // cast to a nullable DateTime.
                Setting lastSynchSetting = Settings.GetSetting(ConflictSettings1_0.c_LastSynch);
                if (lastSynchSetting != null && lastSynchSetting.Value != null)
                    return lastSynchSetting.Value.CastTo<DateTime?>();
                return null;
            }
            set
            {
                Settings.SetSettingValue(ConflictSettings1_0.c_LastSynch, value);
            }
        }

        public string SourceEntityKey
        {
            get
            {
                // Computed from the context on every read rather than stored in the settings.
                return GetDefaultEntityKey();
            }
        }


        /// <summary>
        /// The name of the entity; when not set, the display name of the current actor is used
        /// </summary>
        public string EntityName
        {
            get
            {
                Setting entityNameSetting = Settings.GetSetting(ConflictSettings1_0.c_ConflictEntityName);
                if (entityNameSetting != null && entityNameSetting.Value != null)
                    return (string)entityNameSetting.Value;
                // With no stored name, the display name of the actor of the context's current info
                // bureau is returned instead.
                return Context.GetCurrentInfoBureau().ActorRef.DisplayName;
            }
            set
            {
                Settings.SetSettingValue(ConflictSettings1_0.c_ConflictEntityName, value);
            }
        }

        /// <summary>
        /// This method gets the name of the Conflict default custom view that was set on the admin
        /// </summary>
        public string GetDefaultCustomView()
        {
            // Reads the same setting as DefaultCustomView, but through GetSettingValue with a cast
            // to string.
            return Settings.GetSettingValue(ConflictSettings1_0.c_ConflictDefaultCustomView).CastTo<string>();
        }

        /// <summary>
        /// This method gets the Conflict default custom view that was set on the admin
        /// It gets the Filters on the view and maps it to our filter definition using GenericFilterForm as definition class
        /// </summary>
        public List<GenericFilterForm> GetDefaultCustomViewParams()
        {
            // Stays an empty list unless every step below succeeds. A blank default view name, an
            // absent or empty user setting, a missing WebSettings entry or no matching view all
            // leave it empty.
            List<GenericFilterForm> response = new List<GenericFilterForm>();
            var customView = GetDefaultCustomView();
            if (!string.IsNullOrWhiteSpace(customView))
            {
                var KEY = "customViews/ConflictOfInterest";
                UISettingsList settings = null;
                // Loads the stored UI settings for the conflict custom views under a fixed key and
                // parses them with JsonUISettingsConverter.
                var owner = BTUserSettings.GetByKey(KEY, Context, true);
                if (owner != null && !string.IsNullOrWhiteSpace(owner.Value))
                {
                    settings = JsonConvert.DeserializeObject<UISettingsList>(owner.Value, new JsonUISettingsConverter() as JsonConverter);
                }

                if (settings != null)
                {
                    var conflictWebSetting = settings.Get<WebSettings>("WebSettings");
                    if (conflictWebSetting != null)
                    {
                        // The WebSettings entry's JsonValue is itself JSON: a list of saved views
                        // in the CustomViewSetting shape.
                        var settingViews = JsonConvert.DeserializeObject<List<CustomViewSetting>>(conflictWebSetting.JsonValue);
                        if (settingViews != null)
                        {
                            // Only a system view whose name equals the configured default is used.
                            // For example, with default "Open" and the views {Open, user} and
                            // {Open, system}, the second is chosen; among several matching system
                            // views, the first wins.
                            var cv = settingViews.Where(x => x.viewName == customView && x.IsSystem == true).FirstOrDefault();
                            if (cv != null && cv.filters != null)
                            {
                                // Filters is held as an untyped object, so it is turned back into
                                // text with ToString and parsed again into GenericFilterForm
                                // entries.
                                response = JsonConvert.DeserializeObject<List<GenericFilterForm>>(cv.filters.ToString(), new JsonUISettingsConverter() as JsonConverter);
                            }
                        }
                    }
                }
            }
            return response;
        }

        /// <summary>
        /// Are we enabled to perform conflict searches?
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                Setting isEnabledSetting = Settings.GetSetting(ConflictSettings1_0.c_IsEnabled);
                // False unless the setting exists, has a value, and that value casts to true.
                return isEnabledSetting != null && isEnabledSetting.Value != null && isEnabledSetting.Value.CastTo<bool>();
            }
            set
            {
                Settings.SetSettingValue(ConflictSettings1_0.c_IsEnabled, value);
            }
        }

        /// <summary>
        /// The registration key.
        /// </summary>
        public string ConflictRegistrationKey
        {
            get
            {
                Setting userSetting = Settings.GetSetting(ConflictSettings1_0.c_ConflictRegistrationKey);
                // An unset or null-valued key gives an empty string, which IsPrivate treats as
                // private mode.
                if (userSetting != null && userSetting.Value != null)
                    return userSetting.Value.CastTo<string>(string.Empty);
                return string.Empty;
            }
            set
            {
                // When SetSettingValue returns true, LastSynch is also set to null.
                if (Settings.SetSettingValue(ConflictSettings1_0.c_ConflictRegistrationKey, value))
                    LastSynch = null;
            }
        }

        /// <summary>
        /// The url to the remote API server.
        /// </summary>
        public string ConflictRemoteApiUrl
        {
            get
            {
                Setting remoteApiUrlSetting = Settings.GetSetting(ConflictSettings1_0.c_ConflictRemoteApiUrl);
                if (remoteApiUrlSetting != null && remoteApiUrlSetting.Value != null)
                    return (string)remoteApiUrlSetting.Value;
                // Unlike the other string settings, a missing URL yields null rather than an empty
                // string.
                return null;
            }
            set
            {
                Settings.SetSettingValue(ConflictSettings1_0.c_ConflictRemoteApiUrl, value);
            }
        }

        /// <summary>
        /// The management key.
        /// </summary>
        public string ConflictManagementKey
        {
            get
            {
                Setting passwordSetting = Settings.GetSetting(ConflictSettings1_0.c_ConflictManagementKey);
                if (passwordSetting != null && passwordSetting.Value != null)
                    return passwordSetting.Value.CastTo<string>();
                return string.Empty;
            }
            set
            {
                Settings.SetSettingValue(ConflictSettings1_0.c_ConflictManagementKey, value);
            }
        }

        /// <summary>
        /// Are we up to date?
        /// </summary>
        public bool ConflictIsUpToDate
        {
            get
            {
                Setting isUpToDateSetting = Settings.GetSetting(ConflictSettings1_0.c_ConflictIsUpToDate);
                return isUpToDateSetting != null && isUpToDateSetting.Value != null && isUpToDateSetting.Value.CastTo<bool>();
            }
            set
            {
                Settings.SetSettingValue(ConflictSettings1_0.c_ConflictIsUpToDate, value);
            }
        }

        /// <summary>
        /// The name of the default custom view.
        /// </summary>
        public string DefaultCustomView
        {
            get
            {
                Setting remoteApiUrlSetting = Settings.GetSetting(ConflictSettings1_0.c_ConflictDefaultCustomView);
                if (remoteApiUrlSetting != null && remoteApiUrlSetting.Value != null)
                    return remoteApiUrlSetting.Value.CastTo<string>();
                return string.Empty;
            }
            set
            {
                Settings.SetSettingValue(ConflictSettings1_0.c_ConflictDefaultCustomView, value);
            }
        }

        /// <summary>
        /// Is private mode. 
        /// </summary>
        public bool IsPrivate()
        {
            // True when the registration key is unset or empty, since the getter maps an unset key
            // to an empty string.
            return string.IsNullOrEmpty(ConflictRegistrationKey);
        }
        #endregion Public Members

        #region Private Members

        /// <summary>
        /// The module is cached only when Initialize returns true. Otherwise null is returned and
        /// nothing is cached, so the next GetConflictModule call tries again.
        /// </summary>
        private static ConflictModule CreateConflictModule(Context coreContext)
        {
            ConflictModule conflictModule = new ConflictModule(coreContext);
            if (conflictModule.Initialize())
                coreContext["ConflictModuleInstance"] = conflictModule;
            else
                conflictModule = null;
            return conflictModule;
        }

        private string GetDefaultEntityKey()
        {
            if (!Context.IsMultiDBEnvironment())
                return c_LocalEntity;
            return this.Context.GetEntityKey();
        }

        #endregion Private Members

        #region Logging
        /// <summary>
        /// Created on first access and kept in m_logger for the life of the instance.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("ConflictModule");
                return m_logger;
            }
        }
        #endregion Logging
    }
}
