/*
 * Holds the Core module's settings and exposes typed getters and setters over them. GetCoreModule
 * looks up an instance cached in the Context under a fixed key and otherwise calls
 * CreateCoreModule, which initializes the module, caches it, and pushes two storage options (work
 * memory and CTE use) onto the context's storage. Most getters fetch a Setting by name and fall
 * back to a hard-coded default when it is missing or empty. Most setters change the Setting's
 * Value, persist the whole settings set with SaveSettings and return false when the setting does
 * not exist. API keys are kept as one JSON-serialized dictionary from user login id to key inside
 * a single setting.
 */
using System;
using System.Collections.Generic;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities;
using Newtonsoft.Json;
using System.Linq;

namespace OBVATO.Core
{
    /// <summary>
    /// This is the Core module that define settings in the system
    /// </summary>
    public class CoreModule : Module
    {
        /// <summary>
        /// Name, settings version and key are passed together to the base Module constructor by
        /// both constructors.
        /// </summary>
        private const string c_ModuleName = "Core";
        private const string c_SettingVersion = "1.0";
        private const string c_SettingKey = "B6124827-94FF-417B-A493-7A3FD0CE1828";


        /// <summary>
        /// Key under which the initialized instance is cached in the Context; GetCoreModule,
        /// SetCoreModule and CreateCoreModule all use it.
        /// </summary>
        private const string c_CoreModuleInstanceName = "CoreModuleInstance";

        //chat notification delay, default to 30 minutes
        private const int c_DefaultChatNotificationDelay = 30;
        /// <summary>
        /// Created lazily by the Log property on first use.
        /// </summary>
        private Logger m_logger;


		#region Constructor

		/// <summary>
		/// Copy constructor
		/// </summary>
		/// <param name="module"></param>
		public CoreModule(Module module) :
            base(module, c_ModuleName, new Version(c_SettingVersion), c_SettingKey)
		{
		}

		/// <summary>
		/// Constructor without any settings
		/// </summary>
		/// <param name="context"></param>
		public CoreModule(Context context) :
			base(context, c_ModuleName, new Version(c_SettingVersion), c_SettingKey)
		{
        }
        #endregion

        /// <summary>
        /// Get the Core module instance
        /// Call this method instead of the constructor as this might return a cached instance
        /// </summary>
        /// <param name="coreContext"></param>
        /// <returns></returns>
        static public CoreModule GetCoreModule(Context coreContext)
        {
            // A null context falls back to the current context held by the Contexts singleton; if
            // that is also null the method returns null.
            if (coreContext == null)
            {
                coreContext = Singleton<Contexts>.Instance.CurrentContext;
            }
            if (coreContext != null)
            {
                // A value under this key that is not a CoreModule is treated as absent, so a new
                // module is created and, on success, replaces it.
                var module = coreContext[c_CoreModuleInstanceName] as CoreModule;

                if (module == null)
                {
                    // Returns null when Initialize fails; nothing is cached in that case, so the
                    // next call tries again.
                    module = CreateCoreModule(coreContext);
                }

                return module;
            }
            return null;
        }

        /// <summary>
        /// Explicitly set CoreModule on context instead of calling GetCoreModule()
        /// </summary>
        /// <param name="coreContext"></param>
        /// <param name="module"></param>
        static public void SetCoreModule(Context coreContext, CoreModule module)
        {
            // The module is stored as given, without calling Initialize and without applying the
            // storage options that CreateCoreModule sets; storing null makes the next
            // GetCoreModule create a new instance.
            coreContext[c_CoreModuleInstanceName] = module;
        }

        /// <summary>
        /// Creates a new instance of the Core module
        /// </summary>
        /// <param name="coreContext"></param>
        /// <returns></returns>
        static public CoreModule CreateCoreModule(Context coreContext)
        {
            // Initialize must succeed before Settings is read; on failure the method returns null
            // and the context is left untouched.
            CoreModule coreModule = new CoreModule(coreContext);
            if (coreModule.Initialize() == true)
            {
                // Save the coreModule instance in the context so we don't need to retrieve it
                coreContext[c_CoreModuleInstanceName] = coreModule;

                // Work memory is configured in megabytes but storage takes kilobytes, e.g. 64
                // becomes 64 * 1024 = 65536; zero or a negative value leaves the storage's current
                // value as is.
                int sizeInMB = coreModule.Settings.GetSettingValue("CoreStorageWorkMemInMB", 0, 0).CastTo<int>();
                if (sizeInMB > 0)
                {
                    coreContext.Storage.WorkMemInKB = sizeInMB * 1024;
                }

                // Unlike work memory, this is assigned on every successful creation, so whatever
                // CastTo<bool> yields for the stored value replaces the storage's previous flag.
                bool canUseCTE = coreModule.Settings.GetSettingValue("CoreCanUseCTE", 0, 0).CastTo<bool>();
                coreContext.Storage.CanUseCTE = canUseCTE;
            }
            else
            {
                coreModule = null;
            }

            return coreModule;
        }

        /// <summary>
        /// Get the Application Version
        /// </summary>
        public Version GetAppVersion()
        {
            // Stays null when the setting is missing, its value is not a non-empty string, or
            // TryParse cannot parse it.
            Version appVersion = null;
            var setting = Settings.GetSetting("CoreAppVersion", 0, 0);
            if (setting != null)
            {
                string versionString = setting.Value as string;
                if (!string.IsNullOrEmpty(versionString))
                {
                    Version.TryParse(versionString, out appVersion);
                }
            }
            return appVersion;
        }

        /// <summary>
        /// Set the Application Version
        /// </summary>
        /// <param name="version"></param>
        /// <returns></returns>
        public bool SetAppVersion(Version version)
        {
            var setting = Settings.GetSetting("CoreAppVersion", 0, 0);
            if (setting != null)
            {
                // A null version stores null instead of a string.
                setting.Value = (version != null) ? version.ToString(true) : null;
                return Settings.SaveSettings();
            }
            return false;
        }

        /// <summary>
        /// Gets the type of data used by this application
        /// </summary>
        /// <returns></returns>
        public string GetDataKind()
        {
            string dataKind = "";
            var setting = Settings.GetSetting("CoreDataKind", 0, 0);
            if (setting != null)
            {
                dataKind = setting.Value as string;
            }

            // A missing setting and a null, empty or non-string value all resolve to the default
            // kind "JCDb".
            if (string.IsNullOrEmpty(dataKind))
            {
                dataKind = "JCDb";
            }
            return dataKind;
        }

        /// <summary>
        /// Sets the type of data used by this application
        /// </summary>
        /// <returns></returns>
        public bool SetDataKind(string kind)
        {
            var setting = Settings.GetSetting("CoreDataKind", 0, 0);
            if (setting != null)
            {
                setting.Value = kind;
                return Settings.SaveSettings();
            }
            return false;
        }

        /// <summary>
        /// Create a database descriptor for accessing the current database kind
        /// </summary>
        /// <returns></returns>
        public DatabaseDescriptor CreateDatabaseDescriptor(string name)
        {
            // Uses the kind from GetDataKind, so the "JCDb" default applies when none is
            // configured.
            return DatabaseDescriptor.CreateDatabaseDescriptor(GetDataKind(), name, true);
        }

        /// <summary>
        /// Gets the OBVATO document file path
        /// </summary>
        /// <returns></returns>
        public string GetJCDocumentPath()
        {
            Setting setting = Settings.GetSetting("CoreJCDocumentPath", 0, 0);
            if (setting != null)
            {
                // A value that is not a string is returned as an empty string rather than null.
                return setting.Value as string ?? string.Empty;
            }

            return string.Empty;
        }


        /// <summary>
        /// Sets the OBVATO document file path
        /// </summary>
        /// <returns></returns>
        public bool SetJCDocumentPath(string path)
        {
            Setting setting = Settings.GetSetting("CoreJCDocumentPath", 0, 0);
            if (setting != null)
            {
                setting.Value = path;
                return Settings.SaveSettings();
            }
            return false;
        }

        /// <summary>
        /// Gets the Bureau actor reference
        /// </summary>
        /// <returns></returns>
        public Actor GetBureauActorRef()
        {
            Actor actor = null;
            Setting setting = Settings.GetSetting("CoreBureauActorId", 0, 0);
            // Only a value boxed as int is accepted; a missing setting or any other type returns
            // null without creating an actor.
            if (setting != null && setting.Value is int)
            {
                int actorId = (((int)setting.Value));

                actor = Singleton<ActorCreator>.Instance.Create(actorId, Context);
            }
            return actor;
        }

        /// <summary>
        /// Sets the Bureau actor id
        /// </summary>
        /// <param name="actorId"></param>
        /// <returns></returns>
        public bool SetBureauActorId(int actorId)
        {
            Setting setting = Settings.GetSetting("CoreBureauActorId", 0, 0);
            if (setting != null)
            {
                setting.Value = actorId;
                return Settings.SaveSettings();
            }
            return false;
        }

        /// <summary>
        /// Gets the time quantity format 
        /// </summary>
        /// <param name="userLoginId">The user login id if the time format is per user, default is to query a global setting</param>
        /// <returns></returns>
        public TimeUnits GetTimeQuantityFormat(int userLoginId = 0)
        {
            // userLoginId 0 reads the global setting; a non-zero id reads that user's entry.
            Setting setting = Settings.GetSetting("CoreTimeQuantityFormat", userLoginId, 0);
            if (setting != null)
            {
                TimeUnits tu = TimeUnits.Hours;
                // The raw value is converted to int and checked with Enum.IsDefined, so a stored
                // number that names no TimeUnits member yields Hours instead of an undefined enum
                // value.
                int intTu = setting.Value.CastTo<int>();
                if (Enum.IsDefined(typeof(TimeUnits), intTu))
                {
                    tu = (TimeUnits)intTu;
                }
                return tu;
            }
            return TimeUnits.Hours;
        }

        /// <summary>
        /// Sets the time quantity format 
        /// </summary>
        /// <param name="timeUnit"></param>
        /// <param name="userLoginId">The user login id if the time format is per user, default is to query a global setting</param>
        /// <returns></returns>
        public bool SetTimeQuantityFormat(TimeUnits timeUnit, int userLoginId = 0)
        {
            Setting setting = Settings.GetSetting("CoreTimeQuantityFormat", userLoginId, 0);
            if (setting != null)
            {
                // Stored as the enum's int value, matching the int conversion in
                // GetTimeQuantityFormat.
                setting.Value = (int)timeUnit;
                return Settings.SaveSettings();
            }
            return false;
        }


        /// <summary>
        /// Gets the time rounding format 
        /// </summary>
        /// <returns></returns>
        public int GetTimeRoundingFormat()
        {
            var setting = Settings.GetSetting("CoreTimeRoundingFormat", 0, 0);
            if (setting != null && setting.Value != null)
            {
                // The direct cast requires the stored value to be boxed as int; a missing setting
                // or null value gives 15.
                return (int)setting.Value;
            }
            else
            {
                // Default to 15 minutes interval
                return 15;
            }
        }

        /// <summary>
        /// Sets the time rounding format 
        /// </summary>
        /// <param name="roundingFormat"></param>
        /// <returns></returns>
        public bool SetTimeRoundingFormat(int roundingFormat)
        {
            var setting = Settings.GetSetting("CoreTimeRoundingFormat", 0, 0);
            if (setting != null)
            {
                setting.Value = roundingFormat;
                return Settings.SaveSettings();
            }
            return false;
        }



        public string GetNumberFormat()
        {
            var setting = Settings.GetSetting("CoreNumberFormat", 0, 0);
            if (setting != null && setting.Value != null)
            {
                // The direct cast requires the stored value to be a string; a missing setting or
                // null value gives ",/1".
                return (String)setting.Value;
            }
            else
            {
                return ",/1";
            }
        }

        public bool SetNumberFormat(String numberFormat, int userLoginId = 0)
        {
            var setting = Settings.GetSetting("CoreNumberFormat", userLoginId, 0);
            if (setting != null)
            {
                setting.Value = numberFormat;
                return Settings.SaveSettings();
            }
            return false;
        }

        public int GetMaxLoginAttempts()
        {
            var setting = Settings.GetSetting("MaxLoginAttempts", 0, 0);
            if (setting != null)
            {
                // 4 is both the fallback handed to CastTo and the result when the setting is
                // missing.
                return setting.Value.CastTo<int>(4);
            }
            return 4;
        }

        public int GetLoginLockSpan()
        {
            var setting = Settings.GetSetting("LoginLockSpanInMinutes", 0, 0);
            if (setting != null)
            {
                // 15 is both the fallback handed to CastTo and the result when the setting is
                // missing.
                return setting.Value.CastTo<int>(15);
            }
            return 15;
        }

        public string GetCustomModules()
        {
            var setting = Settings.GetSetting("CustomNodules", 0, 0);
            if (setting != null)
            {
                // Returns null when the setting is missing.
                return setting.Value.CastTo<string>();
            }
            return null;
        }

        public int GetTransferAssigneeActivitiesLimit()
        {
            var setting = Settings.GetSetting("CoreTransferAssigneeLimit", 0, 0);
            if (setting != null)
            {
                // A missing setting gives 100; an existing one is converted without an explicit
                // fallback.
                return setting.Value.CastTo<int>();
            }

            return 100;
        }

        public double GetContentSize(int userLoginId = 0)
        {
            var setting = Settings.GetSetting("CoreUIContentSize", userLoginId, 0);
            if (setting != null)
            {
                // 100 is both the CastTo fallback and the result when the setting is missing.
                return setting.Value.CastTo<double>(100);
            }
            return 100;
        }

        public bool SetContentSize(double size, int userLoginId = 0)
        {
            var setting = Settings.GetSetting("CoreUIContentSize", userLoginId, 0);
            if (setting != null)
            {
                setting.Value = size;
                return Settings.SaveSettings();
            }
            return false;
        }

        public Dictionary<string, string> GetDateFormatDictionary()
        {
            // A value of any type other than DateFormatDictionary, including null, gives a new
            // empty dictionary.
            var setting = Settings.GetSetting("CoreDateFormatDictionary", 0, 0).Value as DateFormatDictionary;

            if (setting != null)
            {
                // Returns the stored Data instance itself.
                return setting.Data;
            }

            return new Dictionary<string, string>();
        }


        public bool SetDateFormatDictionary(Dictionary<string, string> dateFormatDictionary)
        {
            Setting setting = Settings.GetSetting("CoreDateFormatDictionary", 0, 0);
            if (setting != null)
            {
                // The DateFormatDictionary constructor keeps the caller's dictionary as its Data
                // rather than copying it.
                setting.Value = new DateFormatDictionary(dateFormatDictionary);
                return Settings.SaveSettings();
            }
            return false;
        }


        public List<string> GetAvailableDateFormats()
        {
            var setting = Settings.GetSetting("CoreAvailableDateFormats", 0, 0).Value as AvailableDateFormatList;

            if (setting != null)
            {
                return setting.Data;
            }

            // Without a stored list the default list from CoreSettings1_0 is returned.
            return CoreSettings1_0.GetDefaultAvailableDateFormatList().Data;
        }

        public bool SetAvailableDateFormats(List<string> availableDateFormats)
        {
            var setting = Settings.GetSetting("CoreAvailableDateFormats", 0, 0);
            if (setting != null)
            {
                setting.Value = new AvailableDateFormatList(availableDateFormats);
                return Settings.SaveSettings();
            }
            return false;
        }


        public ActivitiesCalendarSettings GetActivitiesCalendarSettings(int userLoginId)
        {
            var setting = Settings.GetSetting("CoreActivitiesCalendarSettings", userLoginId, 0).Value as ActivitiesCalendarSettings;

            if (setting != null)
            {
                // Returns Clone() of the stored object rather than the object itself; a missing or
                // differently typed value gives a new ActivitiesCalendarSettings.
                return setting.Clone();
            }

            return new ActivitiesCalendarSettings();
        }


        public bool SetActivitiesCalendarSettings(ActivitiesCalendarSettings settingMD, int userLoginId)
        {
            Setting setting = Settings.GetSetting("CoreActivitiesCalendarSettings", userLoginId, 0);
            if (setting != null)
            {
                bool ret = false;
                // Any exception while assigning or saving is logged and reported as false.
                try
                {
                    setting.Value = settingMD;
                    ret = Settings.SaveSettings();
                }
                catch (Exception ex)
                {
                    Log.Error(ex);
                }
                return ret;
            }
            return false;
        }

        /// <summary>
        /// Gets the value for the manage Clients
        /// </summary>
        /// <returns></returns>
        public bool GetManageClients()
        {
            var setting = Settings.GetSetting("CoreManageClients", 0, 0);
            // A missing setting or null value defaults to true; otherwise the value must be boxed
            // as bool.
            return setting != null && setting.Value != null ?  (bool)setting.Value : true;
        }

        /// <summary>
        /// Sets the value for the Bureau can manage Clients
        /// </summary>
        /// <returns></returns>
        public bool SetManageClients(bool canManageClient)
        {
            var setting = Settings.GetSetting("CoreManageClients", 0, 0);
            if (setting != null)
            {
                setting.Value = canManageClient;
                return Settings.SaveSettings();
            }
            return false;
        }

        /// <summary>
        /// Gets the value for the manage Suppliers
        /// </summary>
        /// <returns></returns>
        public bool GetManageSuppliers()
        {
            var setting = Settings.GetSetting("CoreManageSuppliers", 0, 0);
            // Same default of true as GetManageClients.
            return setting != null && setting.Value != null ? (bool)setting.Value : true;
        }

        /// <summary>
        /// Sets the value for the Bureau can manage Suppliers
        /// </summary>
        /// <returns></returns>
        public bool SetManageSuppliers(bool canManageSupplier)
        {
            var setting = Settings.GetSetting("CoreManageSuppliers", 0, 0);
            if (setting != null)
            {
                setting.Value = canManageSupplier;
                return Settings.SaveSettings();
            }
            return false;
        }

        public int GetExternalValidatorCacheExpiration()
        {
            Setting setting = Settings.GetSetting("ExternalValidatorCacheExpiration", 0, 0);
            if (setting != null && setting.Value != null)
            {
                return (int)setting.Value;
            }
            else
            {
                // Default of 60 when the setting or its value is missing; a stored value must be
                // boxed as int.
                return 60;
            }
        }


        public bool GetIsSupport()
        {
            var setting = Settings.GetSetting("CoreIsSupport", 0, 0);
            // The && short-circuits, so a missing setting returns false without reading Value.
            return setting != null && setting.Value.CastTo<bool>(false);
        }

        public CoreHelpDictionary GetCoreHelp()
        {
            var setting = Settings.GetSetting("CoreHelp", 0, 0);
            // Any value that is not a CoreHelpDictionary, including null, yields the default help
            // from CoreSettings1_0.
            if(setting.Value is CoreHelpDictionary coreHelpDict)
            {
                return coreHelpDict;
            }
            return CoreSettings1_0.GetDefaultCoreHelp();
        }

        public bool SetCoreHelp(CoreHelpDictionary coreHelp)
        {
            Setting setting = Settings.GetSetting("CoreHelp", 0, 0);
            if (setting != null)
            {
                setting.Value = coreHelp;
                return Settings.SaveSettings();
            }

            return false;
        }

        [Obsolete]
        public string GetHelpURL()
        {
            Setting setting = Settings.GetSetting("CoreHelpURL", 0, 0);
            if (setting != null)
            {
                return setting.Value as string ?? string.Empty;
            }

            return string.Empty;
        }

        [Obsolete]
        public bool SetHelpURL(string url)
        {
            Setting setting = Settings.GetSetting("CoreHelpURL", 0, 0);
            if (setting != null)
            {
                setting.Value = url;
                return Settings.SaveSettings();
            }

            return false;
        }

        [Obsolete]
        public string GetHelpTokenURL()
        {
            Setting setting = Settings.GetSetting("CoreHelpTokenURL", 0, 0);
            if (setting != null)
            {
                return setting.Value as string ?? string.Empty;
            }

            return string.Empty;
        }

        [Obsolete]
        public bool SetHelpTokenURL(string url)
        {
            Setting setting = Settings.GetSetting("CoreHelpTokenURL", 0, 0);
            if (setting != null)
            {
                setting.Value = url;
                return Settings.SaveSettings();
            }

            return false;
        }

        public StimulsoftRenderMethod GetStimulsoftRenderMethod()
        {
            var setting = Settings.GetSetting("CoreStimulsoftRenderMethod", 0, 0);
            if (setting != null)
            {
                StimulsoftRenderMethod tu = StimulsoftRenderMethod.Default;
                // Same pattern as GetTimeQuantityFormat: an int that names no
                // StimulsoftRenderMethod member falls back to Default.
                int intTu = setting.Value.CastTo<int>();
                if (Enum.IsDefined(typeof(StimulsoftRenderMethod), intTu))
                {
                    tu = (StimulsoftRenderMethod)intTu;
                }
                return tu;
            }
            return StimulsoftRenderMethod.Default;
        }


        public bool GetCanDisableCourtNumberValidation()
        {
            var setting = Settings.GetSetting("CoreCanDisableCourtNumberValidation", 0, 0);
            // A missing setting gives false without reading Value.
            return setting != null && setting.Value.CastTo<bool>(false);
        }

        public Dictionary<int, string> GetAllApiKeys()
        {
            var apiKeys = new Dictionary<int, string>();

            var setting = Settings.GetSetting("CoreApiKey", 0, 0);
            // A blank stored string means no keys have been set yet, giving an empty dictionary.
            if (string.IsNullOrWhiteSpace(setting.Value.CastTo<string>()))
            {
                return apiKeys;
            }

            var x = JsonConvert.DeserializeObject<ApiKeyDictionary>(setting.Value.CastTo<string>());
            if (x == null)
            {
                return apiKeys;
            }

            // Keys of the returned dictionary are user login ids and values are their API keys, as
            // written by SetApiKey.
            return x.Data;
        }

        public string GetApiKey(int userId = 0)
        {
            var setting = Settings.GetSetting("CoreApiKey", 0, 0);
            if (string.IsNullOrWhiteSpace(setting.Value.CastTo<string>()))
            {
                return null;
            }

            var x = JsonConvert.DeserializeObject<ApiKeyDictionary>(setting.Value.CastTo<string>());
            if (x != null)
            {
                // 0 stands for the currently logged-in user of this module's Context.
                if (userId == 0)
                {
                    userId = Context.CurrentLoginId;
                }

                string rv = null;
                // A user without a key leaves rv null.
                x.Data.TryGetValue(userId, out rv);

                return rv;
            }

            return null;
        }

        public bool SetApiKey(string apiKey, int userId = 0)
        {
            var setting = Settings.GetSetting("CoreApiKey", 0, 0);
            ApiKeyDictionary dictionary = null;
            // A blank setting starts a fresh dictionary; otherwise the stored JSON is read,
            // changed and written back whole.
            if (string.IsNullOrWhiteSpace(setting.Value.CastTo<string>()))
            {
                dictionary = new ApiKeyDictionary();
            }
            else
            {
                dictionary = JsonConvert.DeserializeObject<ApiKeyDictionary>(setting.Value.CastTo<string>());
            }

            if(dictionary != null)
            {
                if (userId == 0)
                {
                    userId = Context.CurrentLoginId;
                }
                // A key already held by any user, including the same user, is rejected and nothing
                // is saved; e.g. setting key K for user 5 fails if user 7 already has K.
                if (dictionary.Data.ContainsValue(apiKey))
                {
                    return false;
                }
                else
                {
                    // Replaces any previous key of this user, so each user holds at most one key.
                    dictionary.Data[userId] = apiKey;
                }
            
                setting.Value = JsonConvert.SerializeObject(dictionary);
                return Settings.SaveSettings();
            }

            return false;
        }

        public bool RemoveApiKey(int userLoginId)
        {
            var setting = Settings.GetSetting("CoreApiKey", 0, 0);
            // Works on the dictionary returned by GetAllApiKeys and re-serializes the whole
            // remainder into the setting.
            var keys = GetAllApiKeys();

            // Returns false without saving when the user has no key.
            if (keys.Any(x => x.Key == userLoginId))
            {
                keys.Remove(userLoginId);
                var newDict = new ApiKeyDictionary(keys);
                setting.Value = JsonConvert.SerializeObject(newDict);
                return Settings.SaveSettings();
            }

            return false;
        }

        public string GetUserNameFromApiKey(string apiKey)
        {
            var setting = Settings.GetSetting("CoreApiKey", 0, 0);
            if (string.IsNullOrWhiteSpace(setting.Value.CastTo<string>()))
            {
                return null;
            }

            var x = JsonConvert.DeserializeObject<ApiKeyDictionary>(setting.Value.CastTo<string>());
            // Proceeds only if some user holds this exact key; the first matching pair supplies
            // the user login id.
            if (x != null && x.Data.ContainsValue(apiKey))
            {
                var kp = x.Data.FirstOrDefault(pair => pair.Value.Equals(apiKey));
                var userLogin = Singleton<UserLoginCreator>.Instance.Create(kp.Key, Context);
                // A login that cannot be created or is disabled gives null, so keys of disabled
                // users stop resolving without being removed.
                if (userLogin == null || !userLogin.IsEnabled)
                {
                    return null;
                }

                return userLogin.UserName;
            }

            return null;
        }


        public int GetShareholdersVotePercentageDecimals()
        {
            var setting = Settings.GetSetting("CoreShareholdersVotePercentageDecimals", 0, 0);
            if (setting != null)
            {
                // 2 is both the CastTo fallback and the result when the setting is missing.
                return setting.Value.CastTo<int>(2);
            }
            return 2;
        }

        public bool GetIsNewEntity()
        {
            var setting = Settings.GetSetting("CoreIsNewEntity", 0, 0);
            // A missing setting or null value defaults to true; otherwise the value must be boxed
            // as bool.
            return setting != null && setting.Value != null ?  (bool)setting.Value : true;
        }

        public bool SetIsNewEntity(bool isNewEntity)
        {
            var setting = Settings.GetSetting("CoreIsNewEntity", 0, 0);

            if (setting != null)
            {
                setting.Value = isNewEntity;
                return Settings.SaveSettings();
            }

            return false;
        }

        public string GetInitializeEntityWizardData()
        {
            Setting setting = Settings.GetSetting("CoreInitializeEntityWizardData", 0, 0);
            if (setting != null && setting.Value != null)
            {
                return (String)setting.Value;
            }
            else
            {
                // A missing setting or null value gives an empty string; a stored value must be a
                // string.
                return String.Empty;
            }
        }

        public bool SetInitializeEntityWizardData(string data)
        {
            Setting setting = Settings.GetSetting("CoreInitializeEntityWizardData", 0, 0);
            if (setting != null)
            {
                setting.Value = data;
                return Settings.SaveSettings();
            }
            return false;
        }

        public int GetChatNotificationDelayInMinutes()
        {
            Setting setting = Settings.GetSetting("CoreChatNotificationDelayInMinutes", 0, 0);
            // A missing setting or a stored 0 counts as unset; when the setting exists, the
            // computed default is written and saved before being returned.
            if (setting == null || setting.Value.CastTo<int>() == 0)
            {
                if (setting != null)
                {
                    int delay = GetDefaultChatNotificationDelay();
                    // A stored -1 (chat not active) is non-zero, so later calls return it without
                    // querying the database again.
                    setting.Value = delay;
                    Settings.SaveSettings();
                }
            }
            if (setting != null)
            {
                // The result of SaveSettings is not checked; the in-memory value is returned
                // either way.
                return setting.Value.CastTo<int>(c_DefaultChatNotificationDelay);
            }

            return c_DefaultChatNotificationDelay;
        }

        public bool GetAuditSyncNoDetails()
        {
            Setting setting = Settings.GetSetting("CoreAuditSyncNoDetails", 0, 0);
            // A missing setting gives false without reading Value.
            return setting != null && setting.Value.CastTo<bool>(false);
        }

        private int GetDefaultChatNotificationDelay()
        {
            // Starts at 30 minutes, which is kept when there is no Context.
            int delays = c_DefaultChatNotificationDelay;

            // Should look in database if chat is used instead of the table ChatNotificationIsActive, which will not exists
            // for all clients.

            if (Context == null)
            {
                // Return default 30 minutes
                return delays;
            }

            // Opens a storage reference for the two scalar queries and closes it after them.
            DbStorageRef dbRef = Context.Storage.NewReference();

            try
            {
                dbRef.Open(true);

                // First asks whether the boolean setting named ChatJSModuleIsActive is true.
                QueryBuilder qry = this.Settings.DataAccessInstance.BuildLoadSettingValueByName(SettingAttributes.BooleanValue, "ChatJSModuleIsActive");
                object scalar = null;
                this.DataAccessInstance.ExecuteScalar(qry, out scalar);
                if (scalar.CastTo<bool>() == true)
                {
                    qry = this.Settings.DataAccessInstance.BuildLoadSettingValueByName(SettingAttributes.IntegerValue, "ReadDelayInMinutes");
                    scalar = null;
                    this.DataAccessInstance.ExecuteScalar(qry, out scalar);
                    // When chat is active, the integer ReadDelayInMinutes setting supplies the
                    // delay, with 30 when it cannot be converted.
                    delays = scalar.CastTo<int>(c_DefaultChatNotificationDelay);
                }
                else
                {
                    // -1 marks chat as not active.
                    delays = -1;
                }

                dbRef.Close();
            }
            catch
            {

            }

            // An exception anywhere in the try block is swallowed, and delays keeps whatever it
            // held when the exception was thrown.
            return delays;
        }

        private Logger Log
        {
            get
            {
                // Created on first access and reused afterwards.
                return m_logger ?? (m_logger = Logger.GetLogger("OBVATO.CoreCoreModule"));
            }
        }
    }
}
