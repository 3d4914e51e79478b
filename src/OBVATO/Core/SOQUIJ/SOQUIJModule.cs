/*
 * Provides a module object that keeps its configuration and credentials in named module settings
 * and is cached on a context under "SOQUIJModuleInstance". The string properties read settings and
 * return an empty string when a setting or its value is missing, while the IsDevMode setter
 * rewrites the whole set of endpoint settings to either the stage or the production constants and
 * then saves. The username is stored per actor and profile, but the password and last import date
 * live in a single login-list setting. Their accessors find or create the entry for the current
 * username and write the whole list back. Auth-token helpers store UTC creation and last-access
 * times next to the token. The settings key given to the base constructor is computed once per
 * construction from a hash of c_SettingKey, the assembly name and the assembly GUID.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using Module = OBVATO.Core.DataObjects.Module;

namespace OBVATO.Core.SOQUIJ
{
    /// <summary>
    /// Both constructors pass c_ModuleName, a Version parsed from c_moduleVersion and the key
    /// produced by GetSettingsKey to Module, so every instance gets the same settings key.
    /// </summary>
    public class SOQUIJModule : Module, IEditableModule
    {
        #region Members

        public const string c_ModuleName = "Soquij";
        private const string c_SettingVersion = "1.0";
        /// <summary>
        /// Feeds the hash in GetSettingsKey, so any change to this string changes the derived
        /// settings key passed to the base class.
        /// </summary>
        private const string c_SettingKey = "<SETTINGS_KEY>";

        //NOTE: if the settings change this version should be modified for module update
        public const string c_moduleVersion = "1.0";

        /// <summary>
        /// Written to the SOQUIJSupportedVersion setting each time IsDevMode is set, whichever mode
        /// is chosen.
        /// </summary>
        public const string c_supportedSoquibrataBex = "1.0";
        /// <summary>
        /// These production values are copied into settings by the IsDevMode setter when it is set
        /// to false.
        /// </summary>
        public const string c_organismId = "<ORGANISM_ID>";
        public const string c_getConsultationServiceUrl = "https://soquij.qc.ca/identification/4789552Asdc1453/5997fd5f1a514d1b8847d2c228d59c3d.asmx";
        public const string c_operationMessageUrl = "http://soquij.qc.ca/fr/composante/zone/1";
        public const string c_getVersionUrl = "http://soquij.qc.ca/identification/4789552Asdc1453/version.asmx";
        public const string c_plumitifMunicipalServiceUrl = "https://soquij.qc.ca/swPlumitifs/V4/Municipaux/DossierMunicipaux";
        public const string c_plumitifProvincialServiceUrl = "https://soquij.qc.ca/swPlumitifs/v4";
        public const string c_authenticationBaseUrl = "https://api-aristote.soquij.qc.ca";


        // STAGES SERVICES
        public const string c_stageOrganismId = "Organismetest";
        /// <summary>
        /// The stage counterparts of the production constants are copied into the same settings
        /// when IsDevMode is set to true.
        /// </summary>
        public const string c_stageGetConsultationServiceUrl = "https://stage.soquij.qc.ca/identification/4789552Asdc1453/5997fd5f1a514d1b8847d2c228d59c3d.asmx";
        public const string c_stageOperationMessageUrl = "http://stage.soquij.qc.ca/fr/composante/zone/1";
        public const string c_stageGetVersionUrl = "http://stage.soquij.qc.ca/identification/4789552Asdc1453/version.asmx";
        public const string c_stagePlumitifMunicipalServiceUrl = "https://stg.soquij.qc.ca/swPlumitifs/V4/Municipaux/DossierMunicipaux";
        public const string c_stagePlumitifProvincialServiceUrl = "https://stg.soquij.qc.ca/swPlumitifs/v4";
        public const string c_stageAuthenticationBaseUrl = "https://api-aristote-stg.soquij.qc.ca";

        /// <summary>
        /// Created lazily by the Log property on first use and then reused by all instances.
        /// </summary>
        private static Logger s_logger;
        #endregion

        #region Constructor

        /// <summary>
        /// Builds from an existing Module rather than a context; the settings key is still derived
        /// here.
        /// </summary>
        public SOQUIJModule(Module module)
            : base(module, c_ModuleName, new Version(c_moduleVersion), GetSettingsKey(c_SettingKey))
        {
        }

        /// <summary>
        /// Used by CreateSOQUIJModule, which must call Initialize before the instance is cached.
        /// </summary>
        public SOQUIJModule(Context context)
            : base(context, c_ModuleName, new Version(c_moduleVersion), GetSettingsKey(c_SettingKey))
        {
        }

        #endregion

        #region public static methods

        /// <summary>
        /// Gets the soquij module from the environment
        /// </summary>
        /// <param name="coreContext"></param>
        /// <returns></returns>
        public static SOQUIJModule GetSOQUIJModule(Context coreContext)
        {
            //Load the object from the context
            if (coreContext == null)
                coreContext = Singleton<Contexts>.Instance.CurrentContext;
            // A null argument falls back to the current context; if that is also null, the method
            // returns null without creating anything.
            if (coreContext != null)
            {
                //Check if the object is in the context
                SOQUIJModule module = coreContext["SOQUIJModuleInstance"] as SOQUIJModule;
                //Create new instance
                if (module == null)
                {
                    // CreateSOQUIJModule returns null when Initialize fails and caches nothing, so
                    // the next call tries again.
                    module = CreateSOQUIJModule(coreContext);
                }

                return module;
            }
            return null;
        }

        #endregion
        #region public properties

        /// <summary>
        /// Uses actor 0 and profile 0, the defaults of GetUsername and SetUsername.
        /// </summary>
        public string Username
        {
            get { return GetUsername(); }
            set { SetUsername(value); }
        }

        /// <summary>
        /// Goes through the login list, so the getter may add an entry for the current username as
        /// a side effect.
        /// </summary>
        public string Password
        {
            get { return GetPassword(); }
            set { SetPassword(value); }
        }

        /// <summary>
        /// Module-wide value; GetOrAddToSoquijList copies it into each newly created login entry.
        /// </summary>
        public DateTime? LastStatementImport
        {
            get
            {
                var setting = Settings.GetSetting("SOQUIJImportStatementStartDate");
                if (setting != null && setting.Value != null)
                    return (DateTime?)setting.Value;
                else
                    return default(DateTime?);
            }
            set
            {
                Settings.SetSettingValue("SOQUIJImportStatementStartDate", value);
            }
        }

        /// <summary>
        /// This setter and the other string setters below change only the in-memory setting value
        /// and never call SaveSettings, whereas IsDevMode saves after writing.
        /// </summary>
        public string SupportedSOQUIBrataBex
        {
            get
            {
                var setting = Settings.GetSetting("SOQUIJSupportedVersion");
                if (setting != null && setting.Value != null)
                    return (string)setting.Value;
                else
                    return string.Empty;
            }
            set
            {
                var setting = Settings.GetSetting("SOQUIJSupportedVersion");
                setting.Value = value;
            }
        }

        public string OrganismId
        {
            get
            {
                var setting = Settings.GetSetting("SOQUIJOrganismID");
                if (setting != null && setting.Value != null)
                    return (string)setting.Value;
                else
                    return string.Empty;
            }
            set
            {
                var setting = Settings.GetSetting("SOQUIJOrganismID");
                setting.Value = value;
            }
        }

        public string LoginServiceURL
        {
            get
            {
                var setting = Settings.GetSetting("SOQUIJLoginServiceUrl");
                if (setting != null && setting.Value != null)
                    return (string)setting.Value;
                else
                    return string.Empty;
            }
            set
            {
                var setting = Settings.GetSetting("SOQUIJLoginServiceUrl");
                setting.Value = value;
            }
        }

        public string ConsultationServiceURL
        {
            get
            {
                var setting = Settings.GetSetting("SOQUIJConsultationServiceUrl");
                if (setting != null && setting.Value != null)
                    return (string)setting.Value;
                else
                    return string.Empty;
            }
            set
            {
                var setting = Settings.GetSetting("SOQUIJConsultationServiceUrl");
                setting.Value = value;
            }
        }

        public string VersionServiceURL
        {
            get
            {
                // The backing setting name differs in form from the other URL settings and is the
                // same name the IsDevMode setter writes.
                var setting = Settings.GetSetting("SOQUIBrataBexServiceUrl");
                if (setting != null && setting.Value != null)
                    return (string)setting.Value;
                else
                    return string.Empty;
            }
            set
            {
                var setting = Settings.GetSetting("SOQUIBrataBexServiceUrl");
                setting.Value = value;
            }
        }

        /// <summary>
        /// Still written by the IsDevMode setter, so it stays in step with the chosen mode.
        /// </summary>
        [Obsolete("This property is obsolete. Use PlumitifURL instead", false)]
        public string PlumitifMunicipalURL
        {
            get
            {
                var setting = Settings.GetSetting("SOQUIJPlumitifMunicipalServiceUrl");
                if (setting != null && setting.Value != null)
                    return (string)setting.Value;
                else
                    return string.Empty;
            }
            set
            {
                var setting = Settings.GetSetting("SOQUIJPlumitifMunicipalServiceUrl");
                setting.Value = value;
            }
        }

        public string PlumitifURL
        {
            get
            {
                // Reads the provincial service setting.
                var setting = Settings.GetSetting("SOQUIJPlumitifProvincialServiceUrl");
                if (setting != null && setting.Value != null)
                    return (string)setting.Value;
                else
                    return string.Empty;
            }
            set
            {
                var setting = Settings.GetSetting("SOQUIJPlumitifProvincialServiceUrl");
                setting.Value = value;
            }
        }

        private static Logger Log
        {
            get
            {
                if (s_logger == null)
                    s_logger = Logger.GetLogger($"{nameof(SOQUIJModule)}");

                return s_logger;
            }
        }

        /// <summary>
        /// A missing or non-boolean value, turned into null by CastTo&lt;bool?&gt;, reads as false.
        /// </summary>
        public bool IsDevMode
        {
            get
            {
                return Settings.GetSetting("SOQUIJIsStageMode").Value.CastTo<bool?>() ?? default(bool);
            }
            set
            {
                // Order of writes: the stage flag, the supported version, then six endpoint
                // settings, followed by a single SaveSettings, so all of them are saved together.
                Settings.GetSetting("SOQUIJIsStageMode").Value = value;
                Settings.GetSetting("SOQUIJSupportedVersion").Value = c_supportedSoquibrataBex;
                // For example, true puts c_stageOrganismId and the stage URLs in place, and false
                // restores c_organismId and the production URLs.
                if (value)
                {
                    Settings.GetSetting("SOQUIJOrganismID").Value = c_stageOrganismId;
                    Settings.GetSetting("SOQUIJLoginServiceUrl").Value = c_stageAuthenticationBaseUrl;
                    Settings.GetSetting("SOQUIJConsultationServiceUrl").Value = c_stageGetConsultationServiceUrl;
                    Settings.GetSetting("SOQUIBrataBexServiceUrl").Value = c_stageGetVersionUrl;
                    Settings.GetSetting("SOQUIJPlumitifMunicipalServiceUrl").Value = c_stagePlumitifMunicipalServiceUrl;
                    Settings.GetSetting("SOQUIJPlumitifProvincialServiceUrl").Value = c_stagePlumitifProvincialServiceUrl;
                }
                else
                {
                    Settings.GetSetting("SOQUIJOrganismID").Value = c_organismId;
                    Settings.GetSetting("SOQUIJLoginServiceUrl").Value = c_authenticationBaseUrl;
                    Settings.GetSetting("SOQUIJConsultationServiceUrl").Value = c_getConsultationServiceUrl;
                    Settings.GetSetting("SOQUIBrataBexServiceUrl").Value = c_getVersionUrl;
                    Settings.GetSetting("SOQUIJPlumitifMunicipalServiceUrl").Value = c_plumitifMunicipalServiceUrl;
                    Settings.GetSetting("SOQUIJPlumitifProvincialServiceUrl").Value = c_plumitifProvincialServiceUrl;
                }

                Settings.SaveSettings();
            }
        }

        #endregion

        #region public methods

        /// <summary>
        /// Verify in db if username already exist
        /// </summary>
        /// <returns></returns>
        public bool IsUsernameAlreadyTaken(string username)
        {
            string result = null;
            // Runs the query inside a storage transaction and stores the scalar in result, because
            // the lambda must return a Status.
            Context.Storage.Transaction(() =>
            {
                DbStorage storage = Context.Storage;
                using (var dbCommand = storage.CreateCommand())
                {
                    dbCommand.CommandType = System.Data.CommandType.Text;
                    // The module Id is placed in the text and the username is bound as a
                    // parameter; the query matches only rows of this module's SOQUIJUserName
                    // setting.
                    dbCommand.CommandText = $"SELECT text_value FROM base.\"settings\" WHERE module_id = '{Id}' AND name = 'SOQUIJUserName' AND text_value = @username";
                    var usernameParameter = dbCommand.CreateParameter();
                    usernameParameter.ParameterName = "@username";
                    // A null username is sent as DBNull.
                    usernameParameter.Value = (object)username ?? DBNull.Value;
                    dbCommand.Parameters.Add(usernameParameter);
                    result = (string)dbCommand.ExecuteScalar();
                }
                return Status.Ok;
            }, true, false);

            // ExecuteScalar gives null when no row matches, so the result is true only when at
            // least one row has a non-empty value.
            return !string.IsNullOrEmpty(result);
        }

        /// <summary>
        /// Return the list of SOQUIJ logins
        /// </summary>
        public List<JCSoquijLogin> GetSoquijLoginList()
        {
            Setting setting = Settings.GetSetting("SOQUIJLogins");
            // Any value that is not a SoquijLoginList, including null, leads to a new empty list.
            // Changes to that empty list are stored only if it is passed to SetSoquijLoginList.
            var soquijLoginList = setting.Value as SoquijLoginList;
            if (soquijLoginList != null)
            {
                return soquijLoginList.Data;
            }

            return new List<JCSoquijLogin>();
        }

        /// <summary>
        /// Set list of soquij logins
        /// </summary>
        /// <param name="soquijLogins">JCSoquijLogin list to save</param>
        public bool SetSoquijLoginList(List<JCSoquijLogin> soquijLogins)
        {
            Setting setting = Settings.GetSetting("SOQUIJLogins");
            if (setting != null)
            {
                // Wraps the whole list in a new SoquijLoginList and saves every module setting;
                // returns false when the setting does not exist.
                setting.Value = new SoquijLoginList(soquijLogins);
                return Settings.SaveSettings();
            }

            return false;
        }

        public string GetUsername(int actorId = 0, int profileId = 0)
        {
            // actorId and profileId choose the scope of the setting; 0 is the default scope used
            // by the Username property.
            Setting setting = Settings.GetSetting("SOQUIJUserName", actorId, profileId);
            if (setting != null && setting.Value != null)
                return (string)setting.Value;

            return null;
        }

        public bool SetUsername(string username, int actorId = 0, int profileId = 0)
        {
            return Settings.SetSettingValue("SOQUIJUserName", username, actorId: actorId, profileId: profileId);
        }

        /// <summary>
        /// This method returns the password from the JArchiPlus global app settings
        /// This is to be used for migration of the password to the global list only
        /// </summary>
        /// <param name="actorId"></param>
        /// <param name="profileId"></param>
        /// <returns></returns>
        public string GetOldPassword(int actorId = 0, int profileId = 0)
        {
            // Reads the older per-user password setting, which is used only to seed new login-list
            // entries in GetOrAddToSoquijList.
            Setting setting = Settings.GetSetting("SOQUIJPassword", actorId, profileId);
            if (setting != null && setting.Value != null)
                return (string)setting.Value;

            return null;
        }

        public string GetPassword(int actorId = 0, int profileId = 0)
        {
            List<JCSoquijLogin> soquijLoginList = GetSoquijLoginList();
            string username = GetUsername(actorId, profileId);
            // Without a username there is no entry and the result is null. An entry added here is
            // not saved by this method; it is saved only when a setter later writes the list.
            JCSoquijLogin jc = !string.IsNullOrEmpty(username) && soquijLoginList != null
                ? GetOrAddToSoquijList(actorId, profileId, username, soquijLoginList)
                : null;
            return jc?.Password;
        }

        public bool SetPassword(string password, int actorId = 0, int profileId = 0)
        {
            List<JCSoquijLogin> soquijLogins = GetSoquijLoginList();
            string username = GetUsername(actorId, profileId);
            JCSoquijLogin jCSoquijLogin =
                !string.IsNullOrEmpty(username) && soquijLogins != null
                ? GetOrAddToSoquijList(actorId, profileId, username, soquijLogins)
                : null;

            // Saves only on a real change: when the stored password already equals the new one, or
            // there is no username, the method returns false and writes nothing.
            if (jCSoquijLogin != null && jCSoquijLogin.Password != password)
            {
                jCSoquijLogin.Password = password;
                return SetSoquijLoginList(soquijLogins);
            }

            return false;
        }

        public DateTime? GetLastStatementImport(int actorId = 0, int profileId = 0)
        {
            List<JCSoquijLogin> soquijLoginList = GetSoquijLoginList();
            string username = GetUsername(actorId, profileId);
            JCSoquijLogin jc = !string.IsNullOrEmpty(username) && soquijLoginList != null
                ? GetOrAddToSoquijList(actorId, profileId, username, soquijLoginList)
                : null;
            return jc?.LastStatementImport;
        }

        public bool SetLastStatementImport(DateTime? date, int actorId = 0, int profileId = 0)
        {
            List<JCSoquijLogin> soquijLogins = GetSoquijLoginList();
            string username = GetUsername(actorId, profileId);
            JCSoquijLogin jCSoquijLogin =
                !string.IsNullOrEmpty(username) && soquijLogins != null
                ? GetOrAddToSoquijList(actorId, profileId, username, soquijLogins)
                : null;

            // Same rule as SetPassword: an unchanged date or a missing username gives false
            // without saving.
            if (jCSoquijLogin != null && jCSoquijLogin.LastStatementImport != date)
            {
                jCSoquijLogin.LastStatementImport = date;
                return SetSoquijLoginList(soquijLogins);
            }

            return false;
        }

        public string GetAuthToken(bool setLastAccess = true)
        {
            Setting setting = Settings.GetSetting("SOQUIJAuthToken");
            if (setting != null && setting.Value != null)
            {
                // By default, reading a non-blank token also writes the current UTC time as the
                // last access; pass false to read without that write.
                if (setLastAccess && !string.IsNullOrWhiteSpace((string)setting.Value))
                {
                    SetAuthTokenLastAccess(DateTime.UtcNow);
                }
               
                return (string)setting.Value;
            }

            return null;
        }

        public bool SetAuthToken(string token)
        {
            // A blank token leaves both timestamps as they were; ResetAuthToken clears them itself
            // after storing an empty token.
            if(!string.IsNullOrWhiteSpace(token))
            {
                // Each call reads DateTime.UtcNow on its own, so the two stamps can differ
                // slightly.
                SetAuthTokenCreatedOn(DateTime.UtcNow);
                SetAuthTokenLastAccess(DateTime.UtcNow);
            }
           
            return Settings.SetSettingValue("SOQUIJAuthToken", token);
        }

        public void ResetAuthToken()
        {
            // The empty token is stored first, and then both timestamps are set to null.
            SetAuthToken(string.Empty);
            SetAuthTokenCreatedOn(null);
            SetAuthTokenLastAccess(null);
        }

        public DateTime? GetAuthTokenCreatedOn()
        {
            Setting setting = Settings.GetSetting("SOQUIJAuthTokenCreatedOn");
            if (setting != null && setting.Value != null)
                return setting.Value.CastTo<DateTime?>();

            return default(DateTime?);
        }

        public bool SetAuthTokenCreatedOn(DateTime? tokenCreatedOn)
        {
            return Settings.SetSettingValue("SOQUIJAuthTokenCreatedOn", tokenCreatedOn);
        }

        public DateTime? GetAuthTokenLastAccess()
        {
            Setting setting = Settings.GetSetting("SOQUIJAuthTokenLastAccess");
            if (setting != null && setting.Value != null)
                return setting.Value.CastTo<DateTime?>();

            return default(DateTime?);
        }

        public bool SetAuthTokenLastAccess(DateTime? tokenCreatedOn)
        {
            return Settings.SetSettingValue("SOQUIJAuthTokenLastAccess", tokenCreatedOn);
        }

        public void SetNavigatorToken(string navToken)
        {
            // Unlike SetAuthToken, this stores no timestamps.
            Settings.SetSettingValue("SOQUIJNavToken", navToken);
        }

        public string GetNavigatorToken()
        {
            Setting setting = Settings.GetSetting("SOQUIJNavToken");
            if (setting != null && setting.Value != null)
            {
                return (string)setting.Value;
            }
            return null;
        }

        #endregion

        /// <summary>
        /// The creation rule the Soquij module
        /// </summary>
        /// <param name="coreContext">The context</param>
        /// <returns>The SOQUIJ module</returns>
        private static SOQUIJModule CreateSOQUIJModule(Context coreContext)
        {
            SOQUIJModule module = new SOQUIJModule(coreContext);
            // The module is cached on the context only after Initialize succeeds; otherwise the
            // caller gets null.
            if (module.Initialize())
            {
                //Set the module in the Core
                coreContext["SOQUIJModuleInstance"] = module;
            }
            else
            {
                module = null;
            }
            return module;
        }

        /// <summary>
        /// Gets the settings key of the module
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        private static string GetSettingsKey(string key)
        {
            //Check that this method is called from this assembly
            if (Assembly.GetCallingAssembly() != Assembly.GetExecutingAssembly())
            {
                // Returns an empty key when it is called from another assembly; the constructors
                // in this assembly get the computed key.
                return string.Empty;
            }

            //Produce the key based on calling assembly
            var assembly = Assembly.GetCallingAssembly();
            // Takes the first GuidAttribute of the assembly; an assembly without one makes the
            // index throw.
            var guid = (GuidAttribute)assembly.GetCustomAttributes(typeof(GuidAttribute), true)[0];
            //Make a hash from the key and the name and type of the ExecutingAssembly
            byte[] resources = Encryptor.GenerateHash(key + assembly.GetName().Name + guid.Value,20);
            // There is one position per overlapping byte pair i and i+1; for a 20-byte hash that
            // gives 18 positions, and the last byte only serves as the high half of the final
            // pair.
            uint[] positions = new uint[resources.Length - 2];
            // we want the pronounced letters to be in below specific length
            for (var i = 0; i < resources.Length - 2; i++)
            {
                // Reads two bytes starting at i in the platform's byte order; for example, bytes
                // 0x34 and 0x12 on a little-endian machine give 0x1234.
                positions[i] = BitConverter.ToUInt16(resources, i);
                // Keeps the low 12 bits, so each position is in the range 0 to 4095; the earlier
                // example becomes 0x234, which is 564.
                positions[i] &= 0xFFF;
            }
            // The key has one character per position.
            return ComputeKey(positions);
        }

        /// <summary>
        /// Computes the license key
        /// </summary>
        /// <param name="positions"></param>
        /// <returns></returns>
        private static string ComputeKey(uint[] positions)
        {
            //Check that this method is called from this assembly
            if (Assembly.GetCallingAssembly() != Assembly.GetExecutingAssembly())
            {
                return string.Empty;
            }

            StringBuilder builder = new StringBuilder();
            // Takes the byte array from the data member of the Settings.PrivateResources resource
            // class in this assembly.
            byte[] privateResources = global::OBVATO.Core.SOQUIJ.Settings.PrivateResources.data;
            foreach (uint pos in positions)
            {
                int pass = (int) pos;
                // Position p reads a UTF-16 char from bytes 2p+2 and 2p+3, so 564 reads offset
                // 1130. Position 4095 reads bytes 8192 and 8193, so the array needs at least 8194
                // bytes.
                builder.Append(BitConverter.ToChar(privateResources, pass * 2 + 2));
            }
            return builder.ToString();
        }

        /// <summary>
        /// get or add soquij login in soquijloginlist
        /// </summary>
        /// <param name="actorId"></param>
        /// <param name="profileId"></param>
        /// <returns></returns>
        private JCSoquijLogin GetOrAddToSoquijList(int actorId, int profileId, string username, List<JCSoquijLogin> list)
        {
            if (!string.IsNullOrEmpty(username))
            {
                // Matching is exact and case-sensitive on UserName, and the first match wins.
                JCSoquijLogin jcsl = list.FirstOrDefault(x => x.UserName == username);
                if (jcsl == null)
                {
                    // A new entry takes the older per-user password and the module-wide
                    // LastStatementImport, so values stored before the list existed carry over.
                    jcsl = new JCSoquijLogin
                    {
                        UserName = username,
                        Password = GetOldPassword(actorId, profileId),
                        LastStatementImport = LastStatementImport
                    };
                    // Adds the entry only to the list passed in; the caller decides whether it is
                    // stored.
                    list.Add(jcsl);
                }

                return jcsl;
            }

            return null;
        }

        /// <summary>
        /// Read-only; returns an empty string when the setting or its value is missing.
        /// </summary>
        public string FirstSectionURL
        {
            get
            {
                var setting = Settings.GetSetting("SOQUIJFirstSectionURL");
                if (setting != null && setting.Value != null)
                    return (string)setting.Value;
                else
                    return string.Empty;
            }
        }

        public string LastSectionURL
        {
            get
            {
                var setting = Settings.GetSetting("SOQUIJLastSectionURL");
                if (setting != null && setting.Value != null)
                    return (string)setting.Value;
                else
                    return string.Empty;
            }
        }

        public string OperationMessageURL
        {
            get
            {
                var setting = Settings.GetSetting("SOQUIJOperationMessageURL");
                if (setting != null && setting.Value != null)
                {
                    // When the stored value equals c_operationMessageUrl, the getter replaces it
                    // both in memory and in the stored setting, so later reads return the
                    // replacement value.
                    if (setting.Value.CastTo<string>().Equals(c_operationMessageUrl))
                    {
                        setting.Value = " https://soquij.qc.ca/a/rss/fr/messagesoperationnels/";
                        Settings.SetSettingValue("SOQUIJOperationMessageURL", " https://soquij.qc.ca/a/rss/fr/messagesoperationnels/");
                    }
                    
                    return (string)setting.Value;
                }
                else
                    return string.Empty;
            }
        }
    }
}
