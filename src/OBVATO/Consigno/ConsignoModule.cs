/*
 * Ties the Consigno module to a Core context and exposes its stored settings. GetConsignoModule
 * looks for a module cached in the context under a fixed key. When none is cached,
 * CreateConsignoModule builds one, runs Initialize and caches it only if initialization succeeds.
 * Initialize defines two event hooks when they are absent and a licence right allows them, then
 * defers to the base Module. Each property and Get/Set pair reads or writes one named setting
 * through the base Settings object. Setters save the settings right away, and the per-user pairs
 * take a user login id that defaults to 0.
 */
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Licensing;
using OBVATO.Utilities;

using System;
using System.Collections.Generic;

namespace OBVATO.Consigno
{
    /// <summary>
    /// Defines the Consigno module and provides means for module initialization.
    /// </summary>
    public class ConsignoModule : Module
    {
        #region Variables

        /// <summary>
        /// ConsignoSettings1_0.CanHandle accepts only a module with this exact name, compared
        /// case-sensitively.
        /// </summary>
        private const string c_ModuleName = "Consigno";
        /// <summary>
        /// Must print the same text as ConsignoSettings1_0.c_version, or that handler's CanHandle
        /// returns false.
        /// </summary>
        private const string c_SettingVersion = "1.0";
        /// <summary>
        /// Passed unchanged to the base Module constructor by both constructors.
        /// </summary>
        private const string c_SettingKey = "A5C623A3-4D9A-4CB4-A0AA-6E3462AD8AD3";
        /// <summary>
        /// The context key used by GetConsignoModule, SetConsignoModule and CreateConsignoModule;
        /// all three must agree, or lookups miss the cached instance.
        /// </summary>
        private const string c_ConsignoModuleInstanceName = "ConsignoModuleInstance";
        #endregion


        #region Construction
        public ConsignoModule(Module module)
            : base(module, c_ModuleName, new Version(c_SettingVersion), c_SettingKey)
        {
        }

        /// <summary>
        /// CreateConsignoModule uses this constructor to build the module for a given context.
        /// </summary>
        public ConsignoModule(Context context)
            : base(context, c_ModuleName, new Version(c_SettingVersion), c_SettingKey)
        {
        }
        #endregion

        #region public methods

        /// <summary>
        /// Helper method, returns Consigno module associated to a context.
        /// </summary>
        /// <param name="coreContext">The Core API context.</param>
        /// <returns>
        /// The Consigno module associated to the context.
        /// </returns>
        public static ConsignoModule GetConsignoModule(Context coreContext)
        {
            // A null argument falls back to the current context of the Contexts singleton.
            if (coreContext is null)
            {
                coreContext = Singleton<Contexts>.Instance.CurrentContext;
            }

            // If both the given context and the current context are null, the method returns null
            // without creating anything.
            if (coreContext is not null)
            {
                ConsignoModule module = coreContext[c_ConsignoModuleInstanceName] as ConsignoModule;
                // Nothing is cached yet, so a module is created, initialized and cached. If
                // Initialize fails, this returns null, and because nothing was cached the next
                // call tries again.
                if (module is null)
                {
                    module = CreateConsignoModule(coreContext);
                }

                return module;
            }

            return null;
        }

        /// <summary>
        /// Sets the Consigno module associated to a context.
        /// </summary>
        /// <param name="coreContext">The Core API context.</param>
        /// <param name="module">The Consigno module.</param>
        public static void SetConsignoModule(Context coreContext, ConsignoModule module)
        {
            // Replaces any module already cached for this context, so later GetConsignoModule
            // calls return this instance.
            coreContext[c_ConsignoModuleInstanceName] = module;
        }

        /// <summary>
        /// Creates the Consigno module for a specific context.
        /// </summary>
        /// <param name="coreContext">The Core API context.</param>
        /// <returns>
        /// The Consigno module.
        /// </returns>
        public static ConsignoModule CreateConsignoModule(Context coreContext)
        {
            ConsignoModule module = new ConsignoModule(coreContext);
            // The module is stored in the context only after Initialize returns true, so a module
            // that failed to initialize is not cached.
            if (module.Initialize())
            {
                coreContext[c_ConsignoModuleInstanceName] = module;
            }
            else
            {
                module = null;
            }

            return module;
        }

        /// <summary>
        /// Performs the custom module initializations.
        /// </summary>
        /// <returns>
        /// True if succeeded, false otherwise.
        /// </returns>
        public override bool Initialize()
        {
            // register hooks
            EventHookDef eventHookDef = BTEventHookDef.GetFromEventName("ConsignoProjectCreation", Context);
            // The hook is defined only when no definition exists for the event name and the
            // licence check passes, so repeated initializations do not add duplicates. Because &&
            // short-circuits, IsEnabled runs only when the lookup returns null.
            if (eventHookDef is null && IsEnabled())
            {
                DefineHook("ConsignoProjectCreation");
            }

            // The lookup matches the event name exactly as spelled here, so any code that refers
            // to this event must use the same spelling.
            eventHookDef = BTEventHookDef.GetFromEventName("ConsignoSignedDocRetreived", Context);
            if (eventHookDef is null && IsEnabled())
            {
                DefineHook("ConsignoSignedDocRetreived");
            }

            // Only the base result decides success; defining the hooks above does not change the
            // return value.
            return base.Initialize();
        }

        #endregion public methods

        #region Propertys

        public string APIHostName
        {
            get
            {
                // Global setting read with user login id 0; a missing setting or a null value
                // gives an empty string.
                Setting setting = Settings.GetSetting("ConsignoAPIHostName", 0, 0);
                if (setting is not null && setting.Value is not null)
                    return (string)setting.Value;
                return string.Empty;
            }

            set
            {
                Setting setting = Settings.GetSetting("ConsignoAPIHostName", 0, 0);
                // Each assignment saves the settings immediately, and the result of SaveSettings
                // is discarded.
                setting.Value = value;
                Settings.SaveSettings();
            }
        }
        public string APIKey
        {
            get
            {
                Setting setting = Settings.GetSetting("ConsignoAPIKey", 0, 0);
                if (setting is not null && setting.Value is not null)
                    return (string)setting.Value;
                return string.Empty;
            }

            set
            {
                Setting setting = Settings.GetSetting("ConsignoAPIKey", 0, 0);
                setting.Value = value;
                Settings.SaveSettings();
            }
        }
        public bool IsBusinessAccount
        {
            get
            {
                Setting setting = Settings.GetSetting("ConsignoIsBusinessAccount", 0, 0);
                // The stored value is cast directly to bool; when nothing is stored, the result is
                // false.
                if (setting is not null && setting.Value is not null)
                    return (bool)setting.Value;
                return false;
            }

            set
            {
                Setting setting = Settings.GetSetting("ConsignoIsBusinessAccount", 0, 0);
                setting.Value = value;
                Settings.SaveSettings();
            }
        }
        public string APISecret
        {
            get
            {
                Setting setting = Settings.GetSetting("ConsignoAPISecret", 0, 0);
                if (setting is not null && setting.Value is not null)
                    return (string)setting.Value;
                return string.Empty;
            }

            set
            {
                Setting setting = Settings.GetSetting("ConsignoAPISecret", 0, 0);
                setting.Value = value;
                Settings.SaveSettings();
            }
        }
        public string TenantId
        {
            get
            {
                // The key text is ConsignoAPITenantId, the value of
                // ConsignoSettings1_0.c_ConsignoTenantId, even though the property is named
                // TenantId.
                Setting setting = Settings.GetSetting("ConsignoAPITenantId", 0, 0);
                if (setting is not null && setting.Value is not null)
                    return (string)setting.Value;
                return string.Empty;
            }

            set
            {
                Setting setting = Settings.GetSetting("ConsignoAPITenantId", 0, 0);
                setting.Value = value;
                Settings.SaveSettings();
            }
        }

        /// <summary>
        /// Per-user flag: userLoginId selects whose setting is read, and the default 0 reads the
        /// same id that the global properties use. When nothing is stored, the result is false.
        /// </summary>
        public bool GetLoginAsUser(int userLoginId = 0)
        {
            Setting setting = Settings.GetSetting("ConsignoAPILoginAsUser", userLoginId, 0);
            if (setting is not null && setting.Value is not null)
                return (bool)setting.Value;
            return false;
        }
        /// <summary>
        /// Unlike the property setters, this returns the result of SaveSettings so that callers can
        /// detect a failed save.
        /// </summary>
        public bool SetLoginAsUser(bool loginAsUser, int userLoginId = 0)
        {
            Setting setting = Settings.GetSetting("ConsignoAPILoginAsUser", userLoginId, 0);
            setting.Value = loginAsUser;

            return Settings.SaveSettings();
        }

        public string GetUsername(int userLoginId = 0)
        {
            Setting setting = Settings.GetSetting("ConsignoAPIUserName", userLoginId, 0);
            if (setting is not null && setting.Value is not null)
                return (string)setting.Value;
            return string.Empty;
        }
        public bool SetUsername(string username, int userLoginId = 0)
        {
            Setting setting = Settings.GetSetting("ConsignoAPIUserName", userLoginId, 0);
            setting.Value = username;

            return Settings.SaveSettings();
        }
        /// <summary>
        /// Returns an empty string when no password is stored for that user login id.
        /// </summary>
        public string GetPassword(int userLoginId = 0)
        {
            Setting setting = Settings.GetSetting("ConsignoAPIUserPassword", userLoginId, 0);
            if (setting is not null && setting.Value is not null)
                return (string)setting.Value;
            return string.Empty;
        }
        public bool SetPassword(string password, int userLoginId = 0)
        {
            Setting setting = Settings.GetSetting("ConsignoAPIUserPassword", userLoginId, 0);
            setting.Value = password;

            return Settings.SaveSettings();
        }

        /// <summary>
        /// The Notaire account repeats the host, key, secret and per-user login settings under
        /// separate keys; it has no tenant id or business-account flag.
        /// </summary>
        public string NotaireAPIHostName
        {
            get
            {
                Setting setting = Settings.GetSetting("ConsignoNotaireAPIHostName", 0, 0);
                if (setting is not null && setting.Value is not null)
                    return (string)setting.Value;
                return string.Empty;
            }

            set
            {
                Setting setting = Settings.GetSetting("ConsignoNotaireAPIHostName", 0, 0);
                setting.Value = value;
                Settings.SaveSettings();
            }
        }
        public string NotaireAPIKey
        {
            get
            {
                Setting setting = Settings.GetSetting("ConsignoNotaireAPIKey", 0, 0);
                if (setting is not null && setting.Value is not null)
                    return (string)setting.Value;
                return string.Empty;
            }

            set
            {
                Setting setting = Settings.GetSetting("ConsignoNotaireAPIKey", 0, 0);
                setting.Value = value;
                Settings.SaveSettings();
            }
        }
        public string NotaireAPISecret
        {
            get
            {
                Setting setting = Settings.GetSetting("ConsignoNotaireAPISecret", 0, 0);
                if (setting is not null && setting.Value is not null)
                    return (string)setting.Value;
                return string.Empty;
            }

            set
            {
                Setting setting = Settings.GetSetting("ConsignoNotaireAPISecret", 0, 0);
                setting.Value = value;
                Settings.SaveSettings();
            }
        }

        public bool GetNotaireLoginAsUser(int userLoginId = 0)
        {
            Setting setting = Settings.GetSetting("ConsignoNotaireAPILoginAsUser", userLoginId, 0);
            if (setting is not null && setting.Value is not null)
                return (bool)setting.Value;
            return false;
        }
        public bool SetNotaireLoginAsUser(bool loginAsUser, int userLoginId = 0)
        {
            Setting setting = Settings.GetSetting("ConsignoNotaireAPILoginAsUser", userLoginId, 0);
            setting.Value = loginAsUser;

            return Settings.SaveSettings();
        }

        public string GetNotaireUsername(int userLoginId = 0)
        {
            Setting setting = Settings.GetSetting("ConsignoNotaireAPIUserName", userLoginId, 0);
            if (setting is not null && setting.Value is not null)
                return (string)setting.Value;
            return string.Empty;
        }
        public bool SetNotaireUsername(string username, int userLoginId = 0)
        {
            Setting setting = Settings.GetSetting("ConsignoNotaireAPIUserName", userLoginId, 0);
            setting.Value = username;

            return Settings.SaveSettings();
        }
        public string GetNotairePassword(int userLoginId = 0)
        {
            Setting setting = Settings.GetSetting("ConsignoNotaireAPIUserPassword", userLoginId, 0);
            if (setting is not null && setting.Value is not null)
                return (string)setting.Value;
            return string.Empty;
        }
        public bool SetNotairePassword(string password, int userLoginId = 0)
        {
            Setting setting = Settings.GetSetting("ConsignoNotaireAPIUserPassword", userLoginId, 0);
            setting.Value = password;

            return Settings.SaveSettings();
        }
        #endregion

        #region private methods

        /// <summary>
        /// Caches the licence result, where null means not checked yet. Once computed, it holds for
        /// the life of this instance, so a licence change shows only in a new module.
        /// </summary>
        private bool? m_IsEnabled = null;
        private bool IsEnabled()
        {
            if (!m_IsEnabled.HasValue)
            {
                // SIGNDOC is checked first, and SIGNNOTARIALACT only when that check fails, so
                // either right enables the module. For example, SIGNDOC denied and SIGNNOTARIALACT
                // allowed gives true.
                m_IsEnabled = LicensingRights.IsAllowed("SIGNDOC", false, Context).Successful;
                if (!m_IsEnabled.Value)
                {
                    m_IsEnabled = LicensingRights.IsAllowed("SIGNNOTARIALACT", false, Context).Successful;
                }
            }

            return m_IsEnabled.GetValueOrDefault();
        }

        private void DefineHook(string eventName)
        {
            // register a new hook 
            EventHookDef hookDef = new EventHookDef(Context);
            // The new definition starts with an empty hook list and is not deleted; Save persists
            // it so that the next lookup by this event name finds it.
            hookDef.EventName = eventName;
            hookDef.HookDefinitions = new HookDefs();
            hookDef.IsDeleted = false;
            hookDef.Save();
        }
        #endregion
    }
}
