/*
 * Holds the licence data for one context: a list of licensed module entries, each with a code, a
 * count, a mode and an expiration. Static accessors keep one initialized instance per context
 * under the key "LicensingModuleInstance". Initialize calls UpdateLicensingData, which takes the
 * data from memory, from a local package file, from the licensing service or from an XML cache
 * kept in the settings. The query methods (IsRegistered, GetLicensedUsers, GetAllowedCount,
 * GetLicenseWarning) only read that in-memory data. Most properties read and write global
 * settings, using scope 0,0. Access types are fetched from the service, synced into the local
 * database inside a transaction, and memoized in JCCache.
 */
#region Includes

using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Licensing.DataObjects;
using OBVATO.Core.Licensing.MetaData;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Core.UserManagement.DataObjects;
using OBVATO.Core.Utils;
using OBVATO.Licensing.LicensingSvc;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Helpers;
using OBVATO.Utilities.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Text;
using System.Xml.Serialization;
using Module = OBVATO.Core.DataObjects.Module;
using AccessType = OBVATO.Core.DataObjects.AccessType;
using static OBVATO.Core.Licensing.DataObjects.ITemplateCategories;
using static OBVATO.Core.Licensing.DataObjects.ITemplateCategories.Category;

#endregion Includes

namespace OBVATO.Licensing
{
    /// <summary>
    /// Every query reads m_licensingData, so an instance should pass through Initialize, and with
    /// it UpdateLicensingData, before use. CreateLicensingModule and GetLicensingModule take care
    /// of this.
    /// </summary>
    public class LicensingModule : Module, ILicencingValidator
    {
        private const string c_ModuleName = "Licensing";
        /// <summary>
        /// Passed to the base constructor as a Version, for example "1.6" becomes Version 1.6.
        /// </summary>
        private const string c_SettingVersion = "1.6";
        /// <summary>
        /// Passed through GetSettingsKey by the Module and Context constructors, but handed to the
        /// base unchanged by the first constructor.
        /// </summary>
        private const string c_SettingKey = "SETTINGS_KEY_PLACEHOLDER";
        /// <summary>
        /// Returned by SessionExpiration, and written back to its setting, whenever that setting
        /// has no value.
        /// </summary>
        private const int c_DefaultSessionExpiration = 900;
        /// <summary>
        /// Server-loaded data is given an expiry of the storage's current time plus this many days.
        /// That expiry ends up in the LICCacheExpire setting.
        /// </summary>
        private const double c_cacheExpirationDays = 30;


        /// <summary>
        /// When true, UpdateLicensingData no longer calls the server just because nothing is in
        /// memory. It still calls it when the cache is missing, stale or expired.
        /// </summary>
        private bool m_ContactServerOnlyIfNeeded;
        /// <summary>
        /// Null until UpdateLicensingData runs. At the end of that method it is always non-null,
        /// because an empty LicensingData1_0 is created when neither the server nor the cache
        /// supplies data.
        /// </summary>
        private LicensingData1_0 m_licensingData;
        private Logger m_logger;
        /// <summary>
        /// Copied from the configuration's database name during Initialize.
        /// </summary>
        private string CurrentDatabase;
        #region Constructors

        #region LicensingModule

        /// <summary>
        /// Builds a fresh Context that carries only the current user code, and passes c_SettingKey
        /// to the base as it is.
        /// </summary>
        public LicensingModule(string currentUser, string currentDatabase, string configurationFile, string configurationKey, IntPtr parentWindowHandle)
            : base(c_ModuleName, new Version(c_SettingVersion), c_SettingKey, configurationFile, configurationKey, new Context { CurrentUserCode = currentUser })
        {
            
        }

        #endregion LicensingModule

        #region LicensingModule

        /// <summary>
        /// Constructeur avec le module de base
        /// </summary>
        /// <param name="module">Le module de base</param>
        public LicensingModule(Module module)
            : base(module, c_ModuleName, new Version(c_SettingVersion), GetSettingsKey(c_SettingKey))
        {
            
        }

        #endregion LicensingModule

        #region LicensingModule

        /// <summary>
        /// Constructor with a context
        /// </summary>
        /// <param name="context">The context to use</param>
        public LicensingModule(Context context)
            : base(context, c_ModuleName, new Version(c_SettingVersion), GetSettingsKey(c_SettingKey))
        {
            
        }

        #endregion LicensingModule

        #region GetLicensingModule

        /// <summary>
        /// A null context falls back to the current context from the Contexts singleton. Returns
        /// null only when there is still no context, or when a new instance fails to initialize.
        /// </summary>
        public static LicensingModule GetLicensingModule(Context coreContext)
        {
            if (coreContext == null)
            {
                coreContext = Singleton<Contexts>.Instance.CurrentContext;
            }

            if (coreContext != null)
            {
                // get the licensing module saved in the core context
                LicensingModule licensingModule = coreContext["LicensingModuleInstance"] as LicensingModule;
                // With no stored instance, one is created and initialized. Because a failed
                // creation stores nothing, the next call tries again.
                if (licensingModule == null)
                {
                    licensingModule = CreateLicensingModule(coreContext, coreContext);
                }

                return licensingModule;
            }

            return null;
        }

        /// <summary>
        /// Replaces whatever instance GetLicensingModule would return for this context, without
        /// initializing the new one.
        /// </summary>
        public static void SetLicensingModule(Context coreContext , LicensingModule module)
        {
            coreContext["LicensingModuleInstance"] = module;
        }

        #endregion GetLicensingModule

        #region CreateLicensingModule

        /// <summary>
        /// An instance is stored in coreContext only when Initialize succeeds. On failure the
        /// method returns null and leaves the context unchanged.
        /// </summary>
        public static LicensingModule CreateLicensingModule(Context coreContext, Context licensingContext)
        {
            LicensingModule licensingModule = new LicensingModule(coreContext);
            if (licensingModule.Initialize())
            {
                coreContext["LicensingModuleInstance"] = licensingModule;
            }
            else
            {
                licensingModule = null;
            }

            return licensingModule;
        }

        #endregion CreateLicensingModule

        #endregion Constructors

        #region Properties

        #region ContactServerOnlyIfNeeded

        /// <summary>
        /// Read only by UpdateLicensingData, so a change here matters only for the next refresh.
        /// </summary>
        public bool ContactServerOnlyIfNeeded
        {
            get { return m_ContactServerOnlyIfNeeded; }

            set
            {
                if (m_ContactServerOnlyIfNeeded != value)
                {
                    m_ContactServerOnlyIfNeeded = value;
                }
            }
        }

        #endregion ContactServerOnlyIfNeeded

        #region KeepSessionAlivePing

        public int KeepSessionAlivePing
        {
            get
            {
                // Falls back to 60 when the setting is missing or has no value.
                Setting clientSetting = Settings.GetSetting(Setting.SettingKey.LICKeepSessionAlivePing, 0, 0);
                if (clientSetting != null && clientSetting.Value != null)
                    return (int)clientSetting.Value;
                return 60;
            }
        }
        #endregion KeepSessionAlivePing 
        #endregion Properties

        #region Initialize
        /// <summary>
        /// Runs only once per instance. The return value is IsInitialized, not the result of the
        /// licence refresh, so a failed server call does not fail initialization.
        /// </summary>
        public override bool Initialize()
        {
            if (!IsInitialized)
            {
                if (Context.Configuration != null)
                {
                    // Read before base.Initialize, so it depends on Context.Configuration already
                    // being set by the constructor.
                    CurrentDatabase = Context.Configuration.DatabaseName;
                }

                bool result = base.Initialize();

                // For this one user code, when both registration credentials are empty, default
                // client credentials are written and saved. This has to happen before
                // UpdateLicensingData, which needs both credentials to reach the server.
                if(result && Context.CurrentUserCode == "JCSUPPORT" && string.IsNullOrEmpty(this.RegClientAccess ) && string.IsNullOrEmpty(this.RegClientNo))
                {

                    Settings.GetSetting(Setting.SettingKey.LICRegClientNo, 0, 0).Value = "CLIENT_NO_PLACEHOLDER";
                    Settings.GetSetting(Setting.SettingKey.LICRegClientAccess, 0, 0).Value = "CLIENT_ACCESS_PLACEHOLDER";
                       
                    this.Settings.SaveSettings();
                }
                if (result)
                {
                    // The refresh is not forced, so the server is contacted only under the
                    // conditions in UpdateLicensingData. Its return value is ignored here.
                    UpdateLicensingData(false);
                }
            }

            return IsInitialized;
        }

        #endregion Initialize

        #region Service

        public LicensingData1_0 GetDataFromServer(string clientNo, string password, string productKey, bool activate)
        {
            // A new helper is built on each call, so it always uses the current value of
            // LicensingSvcUrl.
            LicensingData1_0 lic = new LicensingSvcHelper(LicensingSvcUrl, Context).GetDataFromServer(clientNo, password, productKey, activate);

            return lic;
        }

        #endregion Service

        #region Code Validation

        /// <summary>
        /// Resolves the module through GetLicensingModule, so a null context means the current
        /// context. Successful is set only when a module exists. The error text is added only when
        /// displayWarning is true.
        /// </summary>
        internal static LicensingResult IsAllowed(string code, bool displayWarning, Context context)
        {
            LicensingResult result = new LicensingResult();

            LicensingModule licModule = LicensingModule.GetLicensingModule(context);
            if (licModule != null)
            {
                // Registered means that some entry with this code passes IsValid(false).
                result.Successful = licModule.IsRegistered(code);
                if (!result.Successful && displayWarning)
                    result.AddError(LicensingStrings.Txt_UnauthorisedModule, LicensingStrings.Txt_CSRentExpiredCaption);

                return result;
            }
            else
            {
                if (displayWarning)
                    result.AddError("impossible de determiner le niveau d'accès", LicensingStrings.Txt_CSRentExpiredCaption);
                return result;
            }
        }
        /// <summary>
        /// Get the number of allowed users/services based on the module type
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        internal static int AllowedCount(string code , bool CS, Context context = null)
        {
            // Returns 0 when no licensing module can be obtained, which a caller cannot tell apart
            // from a zero count.
            LicensingModule licModule = GetLicensingModule(context);
            if (licModule != null)
            {
                int mc = licModule.GetAllowedCount(code, CS);

                return mc;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Check is there is a valid module registration
        /// </summary>
        /// <param name="code">Le code du module valide</param>
        /// <returns></returns>
        public bool IsRegistered(string code)
        {
            // The code is upper-cased while the stored codes are compared with ==, so an entry
            // matches only when its code is stored in upper case. For example, "jecs" becomes
            // "JECS" and matches only an entry stored as "JECS".
            code = code.ToUpper();
            return LicensingData.Modules.Any(x => x.Code == code && x.IsValid(false));
        }

        public bool HasRegistered(string code)
        {
            code = code.ToUpper();
            // Unlike IsRegistered, this does not check validity. Any non-Demo entry with the code
            // counts, even one that IsValid would reject.
            return LicensingData.Modules.Any(x => x.Code == code && x.Mode != LicensingMode1_0.Demo);
        }

        /// <summary>
        /// Returns null when no entry with the code passes IsValid(false). Otherwise it returns the
        /// latest expiration among those entries, but never a date earlier than today.
        /// </summary>
        public DateTime? GetCodeExpiration(string code)
        {
            DateTime? expire = null;

            code = code.ToUpper();

            var codes = LicensingData.Modules.Where(x => x.Code == code && x.IsValid(false));

            if (codes.Any())
            {
                // Seeding with today sets the lower bound. For example, valid entries expiring
                // yesterday and in 5 days give today + 5. Entries that all end before today give
                // today.
                expire = DateTime.Today;
                foreach (var cm in codes)
                {
                    if (cm.Expiration > expire.Value)
                        expire = cm.Expiration;
                }
            }

            return expire;
        }
        /// <summary>
        /// Gets the maximum user number allowed 
        /// Permanent licences have priority over Rent or Demo.
        /// JEMOD allow to determine the total sum of subscribed users, either client/server or not, except for services license
        /// </summary>
        /// <param name="userTypeCode">User type code, use USER for subscribed to regular user type, same for services</param>
        /// <returns>Returns the maximum user number allowed.</returns>
        /// usage: auth plugin
        public int GetLicensedUsers(string userTypeCode = "USER")
        {
            // JECS is tested first and excludes Demo entries; JEMOD excludes Service entries. For
            // example, USER entries Rent 5 and Demo 3 give 5 under JECS and 8 under JEMOD. With
            // neither code registered, the result is 0.
            int result = 0;
            if (IsRegistered("JECS"))
            {
                // The user type code is compared case-insensitively, unlike IsRegistered. Counts
                // from every matching entry are added together.
                result = LicensingData.Modules.Where(x => x.Code.Equals(userTypeCode, StringComparison.InvariantCultureIgnoreCase)
                                                        && x.IsValid(true) && x.Mode != LicensingMode1_0.Demo).Sum(x => x.Count);
            }
            else if (IsRegistered("JEMOD"))
            {
                result = LicensingData.Modules.Where(x => x.Code.Equals(userTypeCode, StringComparison.InvariantCultureIgnoreCase)
                                                        && x.IsValid(true) && x.Mode != LicensingMode1_0.Service).Sum(x => x.Count);
            }

            // A total of exactly -1 is turned into Int32.MaxValue. For example, a single matching
            // entry with Count -1 gives Int32.MaxValue, but -1 together with another entry of 5
            // gives 4.
            return result == -1 ? Int32.MaxValue : result;
        }

        /// <summary>
        /// Uses the same filters as GetLicensedUsers, but without the JECS/JEMOD check and without
        /// the -1 mapping. CS true excludes Demo entries and false excludes Service entries. For
        /// example, entries Rent 2, Demo 1 and Service 4 give 6 with CS true and 3 with false.
        /// </summary>
        public int GetAllowedCount(string code, bool CS = true)
        {
            int result = 0;
            if (CS)
            {
                result = LicensingData.Modules.Where(x => x.Code.Equals(code, StringComparison.InvariantCultureIgnoreCase)
                                                        && x.IsValid(true) && x.Mode != LicensingMode1_0.Demo).Sum(x => x.Count);
            }
            else
            {
                result = LicensingData.Modules.Where(x => x.Code.Equals(code, StringComparison.InvariantCultureIgnoreCase)
                                                        && x.IsValid(true) && x.Mode != LicensingMode1_0.Service).Sum(x => x.Count);
            }

            return result;
        }
       

        /// <summary>
        /// Force a refresh.
        /// </summary>
        public bool ForceRefreshFromServer()
        {
            // The return value is whether the server load succeeded. A non-forced
            // UpdateLicensingData would return true anyway.
            return UpdateLicensingData(true);
        }

        /// <summary>
        /// Vérifie si un avertissement de licence doit être affiché
        /// </summary>
        /// <param name="latermsg">Texte du bouton de rappel</param>
        /// <param name="nextLater">Délai du prochain rappel</param>
        /// <returns>Valide</returns>
        public LicensingResult GetLicenseWarning(out string latermsg, out int? nextLater)
        {
            // Checks run in this order: is data loaded, is JEOP valid, is the cache expiry close,
            // and is JECS close to expiry. Any non-empty warning ends as a failed result that
            // carries the warning and a caption. latermsg and nextLater tell the caller which
            // reminder button to offer.
            LicensingResult result = new LicensingResult();
            result.Successful = true;
            string warning = "";
            string caption = LicensingStrings.Txt_CSCaption;
            latermsg = String.Empty;
            nextLater = null;

            if (LicensingData == null)
            {
                warning = LicensingStrings.Err_CSNotActivated;
                result.Successful = false;
            }
            else
            {
                // Without a valid JEOP entry the application cannot open. This sets a failure, but
                // later checks may still replace the warning text.
                if (!m_licensingData.Modules.Any(x => x.Code == "JEOP" && x.IsValid(false)))
                {
                    warning = LicensingStrings.Err_CSCannotOpen;
                    result.Successful = false;
                }

                // Days left until the cached data's expiry (LICCacheExpire). The value must be
                // present here. For example, an expiry 3 days away gives remain = 3, and the
                // message shows 4 because today is counted.
                int remain = (Expiration.Value - DateTime.Today).Days;
                // Applies only when some entry is not Demo, so a demo-only licence is never warned
                // about verification. A negative remain means the cache has lapsed, which is a
                // hard failure.
                if (remain < 10 && m_licensingData.Modules.Any(x => x.Mode != LicensingMode1_0.Demo))
                {
                    if (remain >= 0)
                        warning = String.Format(LicensingStrings.Txt_CSCannotVerify, remain + 1);
                    else
                    {
                        warning = LicensingStrings.Err_CSCannotVerify;
                        result.Successful = false;
                    }
                }

                // JECS expiry is examined only when the earlier checks left the result successful,
                // so their messages are not overwritten.
                if (result.Successful)
                {
                    var levels = m_licensingData.Modules.Where(x => x.Code == "JECS");

                    DateTime fullExpire = DateTime.MinValue;
                    // With no JECS entry, fullExpire stays DateTime.MinValue. remainJECS is then
                    // hugely negative, and the expired branch is taken.
                    if (levels.Any())
                    {
                        fullExpire = levels.Max(x => x.Expiration);
                    }

                    bool rentMode = levels.Any(x => x.Mode == LicensingMode1_0.Rent);

                    // Element 0 is the number of days before expiry at which warnings begin: 10
                    // for rent, 20 otherwise.
                    int[] warnLimitUser = rentMode ? new[] { 10, 2 } : new[] { 20, 10, 5, 2 };

                    int remainJECS = (fullExpire.Date - DateTime.Today).Days;

                    if (remainJECS < 0)
                    {
                        // After expiry the rent wording is used unless a JEMOD Demo entry exists.
                        // The rent case gives nextLater null, meaning no reminder option; the
                        // other case gives -1, meaning "never remind".
                        rentMode = !m_licensingData.Modules.Any(x => x.Mode == LicensingMode1_0.Demo && x.Code == "JEMOD");

                        result.Successful = false;
                        if (rentMode)
                        {
                            nextLater = null;
                            warning = LicensingStrings.Txt_CSRentExpired;
                            caption = LicensingStrings.Txt_CSRentExpiredCaption;
                        }
                        else
                        {
                            nextLater = -1;
                            warning = LicensingStrings.Txt_CSExpired;
                        }

                        // A stored NextWarning of -1 means the user chose never to be reminded, so
                        // the text is cleared. Successful still stays false.
                        if (NextWarning == -1)
                            warning = "";
                    }
                    else if (remainJECS <= warnLimitUser[0])
                    {
                        if (rentMode)
                        {
                            warning = String.Format(LicensingStrings.Txt_CSRentExpireSoon, fullExpire);
                            caption = LicensingStrings.Txt_CSRentCaption;

                            // In rent mode the last 2 days become a "last call" that cannot be
                            // postponed. Before that, the user is reminded again 2 days out.
                            if (remainJECS <= 2)
                            {
                                warning = String.Format(LicensingStrings.Txt_LastCall, warning);
                                nextLater = null;
                            }
                            else
                                nextLater = 2;
                        }
                        else
                        {
                            warning = String.Format(LicensingStrings.Txt_CSExpireSoon, fullExpire);
                            // The next reminder steps down with the days left. For example, 15
                            // days gives 10, 7 gives 5, 4 gives 2, and 2 or fewer gives null,
                            // which offers no postponement.
                            if (remainJECS <= 2)
                                nextLater = null;
                            else if (remainJECS <= 5)
                                nextLater = 2;
                            else if (remainJECS <= 10)
                                nextLater = 5;
                            else
                                nextLater = 10;

                            // Entering the warning window cancels an earlier "never" choice, so
                            // reminders start again.
                            if (NextWarning == -1)
                                NextWarning = null;
                        }

                        if (nextLater != null)
                        {
                            // The warning is hidden until the days left fall to the stored
                            // threshold. For example, NextWarning 5 with 7 days left hides it,
                            // while 5 days left shows it. A null NextWarning compares against
                            // warnLimitUser[0], which this branch never exceeds, so the warning
                            // shows.
                            if (remainJECS > (NextWarning ?? warnLimitUser[0]))
                            {
                                warning = "";
                            }
                        }
                    }
                    else
                    {
                        // Outside the warning window any stored reminder threshold is cleared, so
                        // the next expiry cycle starts fresh.
                        if (NextWarning != null)
                            NextWarning = null;
                    }
                }
            }

            // Any warning text, even a mere notice, turns the result into a failure, and callers
            // use that to show the message.
            if (!String.IsNullOrEmpty(warning))
            {
                if (result.Successful)
                {
                    result.Successful = false;
                }

                if (!result.Successful)
                {
                    // nextLater 0 or more offers "remind me later", -1 offers "remind me never",
                    // and null offers no reminder button.
                    if (nextLater != null)
                    {
                        if (nextLater.Value >= 0)
                        {
                            latermsg = LicensingStrings.Txt_RemindMeLater;
                        }
                        else
                        {
                            latermsg = LicensingStrings.Txt_RemindMeNever;
                        }
                    }
                    result.AddError(warning, caption);
                }
            }

            return result;
        }
        
        /// <summary>
        /// Determines when the user should log in the next time or unsubscribe the warning
        /// </summary>
        /// <param name="nextLater">The new value : if null, resets the <see cref="NextWarning"/> pointer, otherwise it indicates the next day when the warning should be raised if the license is expiring soon, '-1' resets the pointer</param>
        public void SetNextLicenseWarning(int? nextLater)
        {
            // Saved at once through the NextWarning setter. GetLicenseWarning reads it back to
            // hide warnings or reset the threshold.
            NextWarning = nextLater;
        }
        
        public string GetUpdateUrl()
        {
            // Returns empty when the PermissionManager check for this context fails, before any
            // service call.
            if(!Singleton<PermissionManager>.Instance.HasAccess(-217, 1, Context))
            {
                return string.Empty;
            }

            // Uses the fixed product key "JUEV".
            return GetUpdateUrl("JUEV");
        }

        public string GetUpdateUrl(string productKey)
        {
            // Both stored credentials must be non-empty, otherwise the service is not called and
            // the result is empty.
            if (!String.IsNullOrEmpty(RegClientNo) && !String.IsNullOrEmpty(RegClientAccess))
            {
                return GetUpdateUrl(RegClientNo, RegClientAccess, productKey);
            }

            return String.Empty;
        }

        public string GetUpdateUrl(string clientNo, string password, string productKey)
        {
            // Each call builds a new helper from the current LicensingSvcUrl.
            return new LicensingSvcHelper(LicensingSvcUrl, Context).GetUpdateUrl(clientNo, password, productKey);            
        }

        /// <summary>
        /// Returns true with an empty updateUrl when the executable version is lower than the
        /// database version. Otherwise it returns true only when GetUpdateUrl yields a non-empty
        /// URL, so a missing permission or missing credentials give false.
        /// </summary>
        public bool CheckForUpdate(string config, out string updateUrl)
        {
            updateUrl = string.Empty;
            string dbInstance = JCPathHelper.GetInstanceFromConfig(config);
            Version dbVersion = JCVersionHelper.GetDatabaseVersion(Context);
            Version exeVersion = JCVersionHelper.GetExeVersion();
            
            if (dbVersion != null && exeVersion != null)
            {
                if (exeVersion < dbVersion)
                {
                    return true;
                }
            }

            // aller get l'url de dl normal
            updateUrl = GetUpdateUrl();

            return !string.IsNullOrEmpty(updateUrl);
        }

        /// <summary>
        /// Returns an empty list when data is not loaded, when either credential is empty, or when
        /// the service returns no libraries. Each library entry is copied into a
        /// RemoteTemplateData.
        /// </summary>
        public List<RemoteTemplateData> GetLibraryData(TemplateLibraryType type)
        {
            List<RemoteTemplateData> templates = new List<RemoteTemplateData>();

            string clientNo = RegClientNo;
            string clientPassword = RegClientAccess;
            if (LicensingData != null && !string.IsNullOrEmpty(clientNo) && !string.IsNullOrEmpty(clientPassword))
            {
                DCTemplateLibraryData libraryData = new LicensingSvcHelper(LicensingSvcUrl, Context).GetLibraryData(clientNo, clientPassword, "JUEV", type);
                if (libraryData != null && libraryData.Libraries != null)
                {
                    foreach (var template in libraryData.Libraries)
                    {
                        bool add = true;

                        if (add)
                        {
                            RemoteTemplateData remoteData = new RemoteTemplateData();
                            remoteData.Url = template.Url;
                            remoteData.License = template.License;
                            remoteData.Info.Name = template.Name;
                            remoteData.Info.Version = template.Version.ToString() ;
                            templates.Add(remoteData);
                        }
                    }
                }
            }

            return templates;
        }

        public void UpdateCurrentTemplate(TemplateLibraryType type, List<TemplateInfo> templates)
        {
            // Merges the given templates into the JSON list stored in the setting for this library
            // type, keeping the highest version for each name. The setting is saved only when the
            // serialized list changes. Any exception, such as a version string that cannot be
            // parsed, is logged as a warning.
            using (LoggerHelper.CreateMethodLogger(Log, "UpdateCurrentTemplate"))
            {
                try
                {
                    string key = "";

                    switch (type)
                    {
                        case TemplateLibraryType.DocTemplate:
                            key = Setting.SettingKey.LICDownloadedDocTemplate;
                            break;
                        case TemplateLibraryType.ActivityTemplate:
                            key = Setting.SettingKey.LICDownloadedActivityTemplate;
                            break;
                        case TemplateLibraryType.ReportTemplate:
                            key = Setting.SettingKey.LICDownloadedReportTemplate;
                            break;
                    }

                    Setting setting = Settings.GetSetting(key);
                    // A type with no configured setting leaves nothing to update, so the method
                    // exits quietly.
                    if (setting == null)
                        return;

                    List<TemplateInfo> currentTemplates = null;
                    if (setting.Value != null)
                    {
                        // is the current setting a json one?
                        try
                        {
                            // A value that is not valid JSON is ignored here, so the stored list
                            // starts empty and is then replaced by the merged incoming templates.
                            currentTemplates = JsonConvert.DeserializeObject<List<TemplateInfo>>(setting.Value.ToString());
                        }
                        catch { }
                    }

                    if (currentTemplates == null)
                        currentTemplates = new List<TemplateInfo>();

                    foreach (var templateInfo in templates)
                    {
                        Version version = new Version(templateInfo.Version);
                        TemplateInfo currentTemplate = currentTemplates.FirstOrDefault(x => x.Name == templateInfo.Name);
                        // Versions are compared numerically. For example, a stored 1.2 is replaced
                        // by an incoming 1.10, while an incoming 1.1 leaves 1.2 in place. A name
                        // that is not yet stored is always added.
                        if (currentTemplate == null || new Version(currentTemplate.Version) < version)
                        {
                            if (currentTemplate != null)
                                currentTemplates.Remove(currentTemplate);

                            currentTemplates.Add(templateInfo);
                        }
                    }

                    string listAsString = JsonConvert.SerializeObject(currentTemplates);
                    // Compares against the raw setting value, so the save is skipped only when it
                    // already holds exactly this JSON.
                    if (!listAsString.Equals(setting.Value))
                    {
                        setting.Value = listAsString;
                        this.Settings.SaveSettings();
                    }

                }
                catch (Exception ex)
                {
                    LoggerHelper.Exception(Log, ex, Logger.Level.Warning);
                }
            }
        }
        #endregion Code Validation

        #region Setting

        /// <summary>
        /// Time of the data now in memory. UpdateLicensingData compares it with the cache timestamp
        /// setting to decide whether the cache holds newer data.
        /// </summary>
        DateTime DataTimeStamp { get; set; }
        /// <summary>
        /// Expiry of the data in memory. SaveToCache writes it to LICCacheExpire, which the
        /// Expiration property then returns.
        /// </summary>
        DateTime DataExpiration { get; set; }
        /// <summary>
        /// True only while UpdateLicensingData is running.
        /// </summary>
        bool DataIsUpdating { get; set; }

        private LicensingData1_0 LicensingData
        {
            get { return m_licensingData; }
            set { m_licensingData = value; }
        }

        /// <summary>
        /// Cache expiry from the settings. It is null when unset, in which case UpdateLicensingData
        /// treats the cache as incoherent.
        /// </summary>
        protected DateTime? Expiration
        {
            get
            {
                Setting clientSetting = Settings.GetSetting(Setting.SettingKey.LICCacheExpire, 0, 0);
                if (clientSetting != null && clientSetting.Value != null)
                    return (DateTime?)clientSetting.Value;
                return null;
            }
        }

        /// <summary>
        /// % nombre de secondes avant un prochain appel au serveur au démarrage
        /// </summary>
        protected int ServerPing
        {
            get
            {
                // Minimum number of seconds between server attempts triggered only by empty
                // memory. Defaults to 300.
                Setting clientSetting = Settings.GetSetting(Setting.SettingKey.LICServerPing, 0, 0);
                if (clientSetting != null && clientSetting.Value != null)
                    return (int)clientSetting.Value;
                return 300;
            }
        }

        /// <summary>
        /// Dernier timestamp
        /// </summary>
        protected DateTime? LastRefresh
        {
            get
            {
                // Time of the cached data as last written by SaveToCache.
                Setting clientSetting = Settings.GetSetting(Setting.SettingKey.LICCacheTimeStamp, 0, 0);
                if (clientSetting != null && clientSetting.Value != null)
                    return (DateTime?)clientSetting.Value;
                return null;
            }
        }

        /// <summary>
        /// Dernier appel au serveur
        /// </summary>
        protected DateTime? LastServerTry
        {
            get
            {
                Setting clientSetting = Settings.GetSetting(Setting.SettingKey.LICLastTry, 0, 0);
                if (clientSetting != null && clientSetting.Value != null)
                    return (DateTime?)clientSetting.Value;
                return null;
            }
            // Written through SetSettingValue, and only when the value changes.
            set
            {
                Setting clientSetting = Settings.GetSetting(Setting.SettingKey.LICLastTry, 0, 0);
                if (clientSetting != null && !Equals(clientSetting.Value, value))
                {
                    clientSetting.Value = value;
                    Settings.SetSettingValue(Setting.SettingKey.LICLastTry, value, 0, 0);
                }
            }
        }

        /// <summary>
        /// Stored reminder threshold: null means none, a positive number is the days-left value at
        /// which to warn again, and -1 means never.
        /// </summary>
        protected int? NextWarning
        {
            get
            {
                Setting clientSetting = Settings.GetSetting(Setting.SettingKey.LICNextWarning, 0, 0);
                if (clientSetting != null && clientSetting.Value != null)
                    return (int?)clientSetting.Value;
                return null;
            }
            set
            {
                Setting clientSetting = Settings.GetSetting(Setting.SettingKey.LICNextWarning, 0, 0);
                if (clientSetting != null)
                {
                    clientSetting.Value = value;
                    Settings.SaveSettings();
                }
            }
        }
        /// <summary>
        /// Numéro de compte
        /// </summary>
        public string RegClientNo
        {
            // Client number sent with every service call. Both it and RegClientAccess must be set
            // for server loads.
            get
            {
                Setting clientSetting = Settings.GetSetting(Setting.SettingKey.LICRegClientNo, 0, 0);
                if (clientSetting != null && clientSetting.Value != null)
                    return (string)clientSetting.Value;
                return null;
            }
            // Like the other setters here, assigning saves all settings at once.
            set
            {
                Setting clientSetting = Settings.GetSetting(Setting.SettingKey.LICRegClientNo, 0, 0);
                if (clientSetting != null)
                {
                    clientSetting.Value = value;
                    Settings.SaveSettings();
                }
            }
        }

        /// <summary>
        /// Numéro de compte
        /// </summary>
        public string RegClientAccess
        {
            get
            {
                Setting clientSetting = Settings.GetSetting(Setting.SettingKey.LICRegClientAccess, 0, 0);
                if (clientSetting != null && clientSetting.Value != null)
                    return (string)clientSetting.Value;
                return null;
            }
            set
            {
                Setting clientSetting = Settings.GetSetting(Setting.SettingKey.LICRegClientAccess, 0, 0);
                if (clientSetting != null)
                {
                    clientSetting.Value = value;
                    Settings.SaveSettings();
                }
            }
        }

        /// <summary>
        /// Base address for every LicensingSvcHelper built by this class. It is read afresh on each
        /// call.
        /// </summary>
        public string LicensingSvcUrl
        {
            set
            {
                Setting clientSetting = Settings.GetSetting(Setting.SettingKey.LicSvcUrl, 0, 0);
                if (clientSetting != null)
                {
                    clientSetting.Value = value;
                    Settings.SaveSettings();
                }
            }

            get
            {
                Setting clientSetting = Settings.GetSetting(Setting.SettingKey.LicSvcUrl, 0, 0);
                if (clientSetting != null && clientSetting.Value != null)
                    return (string)clientSetting.Value;
                return null;
            }
        }
        
        /// <summary>
        /// Product key that UpdateLicensingData passes to LoadFromServer.
        /// </summary>
        public string LicensingProductKey
        {
            set
            {
                Setting clientSetting = Settings.GetSetting(Setting.SettingKey.LicProductKey, 0, 0);
                if (clientSetting != null)
                {
                    clientSetting.Value = value;
                    Settings.SaveSettings();
                }
            }

            get
            {
                Setting clientSetting = Settings.GetSetting(Setting.SettingKey.LicProductKey, 0, 0);
                if (clientSetting != null && clientSetting.Value != null)
                    return (string)clientSetting.Value;
                return null;
            }
        }

        public int SessionExpiration
        {
            get
            {
                // Convert.ToInt32 accepts the value whether it was stored as a number or, as the
                // setter writes it, as a string.
                Setting clientSetting = Settings.GetSetting(Setting.SettingKey.LICSessionExpiration, 0, 0);
                if (clientSetting != null && clientSetting.Value != null)
                    return Convert.ToInt32(clientSetting.Value);
                else
                {
                    // A missing value is filled with the default, stored as a string, and saved,
                    // so the next read finds it.
                    if (clientSetting != null)
                    {
                        clientSetting.Value = c_DefaultSessionExpiration.ToString();
                        Settings.SaveSettings();
                    }
                    return c_DefaultSessionExpiration;
                }
            }
            set
            {
                Setting clientSetting = Settings.GetSetting(Setting.SettingKey.LICSessionExpiration, 0, 0);
                if (clientSetting != null)
                {
                    clientSetting.Value = value.ToString();
                    Settings.SaveSettings();
                }
            }
        }

        public DateTime? AgreedTermsVersion
        {
            get
            {
                Setting clientSetting = Settings.GetSetting(Setting.SettingKey.LICAgreedTermsVersion, 0, 0);
                if (clientSetting != null && clientSetting.Value != null)
                    return (DateTime?)clientSetting.Value;
                return null;
            }
            // Like LastServerTry, written through SetSettingValue only when the value changes.
            set
            {
                Setting clientSetting = Settings.GetSetting(Setting.SettingKey.LICAgreedTermsVersion, 0, 0);
                if (clientSetting != null && !Equals(clientSetting.Value, value))
                {

                    clientSetting.Value = value;

                    Settings.SetSettingValue(Setting.SettingKey.LICAgreedTermsVersion, value, 0, 0);
                }
            }
        }


        public string LicenseFileDepositURL
        {
            get
            {
                Setting clientSetting = Settings.GetSetting(Setting.SettingKey.LICFileDepositURL, 0, 0);
                if (clientSetting != null && clientSetting.Value != null)
                    return (string)clientSetting.Value;
                return null;
            }
            set
            {
                Setting clientSetting = Settings.GetSetting(Setting.SettingKey.LICFileDepositURL, 0, 0);
                if (clientSetting != null)
                {
                    clientSetting.Value = value;
                    Settings.SaveSettings();
                }
            }
        }

        protected string LICCache
        {
            get
            {
                // Whitespace-only content counts as no cache, so LoadFromCache and
                // UpdateLicensingData treat it as missing.
                Setting clientSetting = Settings.GetSetting(Setting.SettingKey.LICCache, 0, 0);
                if (clientSetting != null && !String.IsNullOrWhiteSpace((string)clientSetting.Value))
                    return (string)clientSetting.Value;
                return null;
            }
        }






        public string WhatsNewJEWebURL
        {
            get
            {
                // Returns an empty string rather than null when the setting is missing.
                Setting setting = Settings.GetSetting(Setting.SettingKey.LICWhatsNewJEWebURL, 0, 0);
                if (setting != null && setting.Value != null)
                    return setting.Value.ToString();
                return String.Empty;

            }
            set
            {
                Settings.SetSettingValue(Setting.SettingKey.LICWhatsNewJEWebURL, value);
            }
        }


        /// <summary>
        /// Local time (DateTime.Now) of the last successful access-type sync. GetAccessTypes
        /// compares it with AccessTypeCacheExpirationDelay.
        /// </summary>
        protected DateTime? AccessTypeCacheTimestamp
        {
            get
            {
                Setting setting = Settings.GetSetting(Setting.SettingKey.LICAccessTypeCacheTimestamp, 0, 0);
                if (setting != null && setting.Value != null)
                    return (DateTime?)setting.Value;
                return null;
            }
            set
            {
                Settings.SetSettingValue(Setting.SettingKey.LICAccessTypeCacheTimestamp, value);
            }
        }

        /// <summary>
        /// Delay in minutes, because GetAccessTypes passes it to TimeSpan.FromMinutes.
        /// </summary>
        protected int AccessTypeCacheExpirationDelay
        {
            get
            {
                Setting clientSetting = Settings.GetSetting(Setting.SettingKey.LICAccessTypeCacheExiprationTime, 0, 0);
                if (clientSetting != null && clientSetting.Value != null)
                    return (int)clientSetting.Value;
                return 240; // 4hrs
            }
        }
        #endregion Setting

        #region Cache
        
        private void InitializeGlobalSettings()
        {
            //save settings AND update the client database version
            this.Settings.SaveSettings();
        }

        /// <summary>
        /// Deserializes the XML in LICCache. Any failure returns false and leaves m_licensingData
        /// unchanged. On success it also sets DataTimeStamp to the cache timestamp, so a later
        /// refresh does not reload the same cache.
        /// </summary>
        private bool LoadFromCache()
        {
            bool result = false;

            string cache = LICCache;
            if (cache != null)
            {
                try
                {
                    MemoryStream mstream = new MemoryStream(UTF8Encoding.UTF8.GetBytes(cache));

                    // Read XML stream from memory
                    XmlSerializer xmlSerializer1 = new XmlSerializer(typeof(LicensingData1_0));

                    object licensingData = xmlSerializer1.Deserialize(mstream);
                    if (licensingData is LicensingData1_0)
                    {
                        m_licensingData = licensingData as LicensingData1_0;
                        result = true;

                        Setting clientSetting = Settings.GetSetting(Setting.SettingKey.LICCacheTimeStamp, 0, 0);
                        if (clientSetting != null && clientSetting.Value != null)
                            DataTimeStamp = (DateTime)clientSetting.Value;
                    }
                }
                catch (Exception) { }
            }

            return result;
        }

        /// <summary>
        /// Writes the timestamp, the expiry and the XML of the in-memory data, then saves once.
        /// Does nothing when no data is loaded, and returns true in every case.
        /// </summary>
        private bool SaveToCache()
        {
            if (m_licensingData != null)
            {
                Setting clientSetting = Settings.GetSetting(Setting.SettingKey.LICCacheTimeStamp, 0, 0);
                if (clientSetting != null)
                    clientSetting.Value = DataTimeStamp;
                clientSetting = Settings.GetSetting(Setting.SettingKey.LICCacheExpire, 0, 0);
                if (clientSetting != null)
                    clientSetting.Value = DataExpiration;
                clientSetting = Settings.GetSetting(Setting.SettingKey.LICCache, 0, 0);
                if (clientSetting != null)
                {
                    MemoryStream mstream = new MemoryStream();

                    XmlSerializer xmlSerializer = new XmlSerializer(typeof(LicensingData1_0));
                    xmlSerializer.Serialize(mstream, m_licensingData);

                    // The serialized bytes are read back as UTF-8, the same encoding LoadFromCache
                    // uses to turn the text into a stream.
                    clientSetting.Value = UTF8Encoding.UTF8.GetString(mstream.ToArray());
                }

                Settings.SaveSettings();
            }

            return true;
        }

        /// <summary>
        /// Order of sources: a local package file if it is current, then the licensing service,
        /// then the package again if its data has not expired. DataTimeStamp is set only on
        /// success. Missing credentials return false before any source is tried.
        /// </summary>
        private bool LoadFromServer(string productKey, bool activate)
        {
            bool result = false;

            using (LoggerHelper.CreateMethodLogger(Log, "LoadFromServer"))
            {

            
            try
            {
                string sClietNo = RegClientNo;
                string sClietAccess = RegClientAccess;
                if (String.IsNullOrEmpty(sClietNo) || string.IsNullOrEmpty(sClietAccess))
                {
                    //reference not define
                    return result;
                }
                
                LicensingPackageFile1_0 licensingPackage = null;

                if (Context.Configuration != null)
                {
                    string path = Context.Configuration.FileName;
                    // The package sits beside the configuration file, named by the product ID,
                    // then the client number, then ".lic".
                    path = Path.Combine(Path.GetDirectoryName(path), Singleton<ProductID>.Instance.ID(null) + sClietNo + ".lic");

                    licensingPackage = LicensingPackageFile1_0.Load(path);
                    if (licensingPackage != null)
                    {
                        // A package for another client is renamed with ".bad", and one past its
                        // package expiration with ".expired". Neither is used. A failed rename is
                        // ignored.
                        if (licensingPackage.ClientNumber != sClietNo || licensingPackage.PackageExpiration < DateTime.Today)
                        {
                            string ext = licensingPackage.ClientNumber != sClietNo ? ".bad" : ".expired";
                            licensingPackage = null;
                            try
                            {
                                File.Move(path, path + ext);
                            }
                            catch { }
                        }
                    }
                    else
                    {
                        try
                        {
                            // A file that exists but cannot be loaded is renamed with ".bad", so
                            // it is not reloaded next time.
                            if (File.Exists(path)) File.Move(path, path + ".bad");
                        }
                        catch { }
                    }

                    if (licensingPackage != null)
                    {
                        // The package is taken without a server call only when its data timestamp
                        // is after today and its data has not yet expired.
                        if (licensingPackage.PackageDataTimeStamp > DateTime.Today && licensingPackage.PackageDataExpiration > DateTime.Today)
                        {
                            m_licensingData = licensingPackage.PackageData;
                            DataExpiration = licensingPackage.PackageDataExpiration;
                            result = true;
                        }
                    }
                }

                // U: Si le package n est pas a jour, on essaye de le mettre a jour, et on sauvegarde le resultat.
                if (!result)
                {
                    try
                    {
                        m_licensingData = GetDataFromServer(sClietNo, sClietAccess, productKey, activate);
                        if (m_licensingData != null)
                        {
                            // Server data is set to expire c_cacheExpirationDays after the
                            // storage's current time.
                            DataExpiration = Context.Storage.GetCurrentTime().AddDays(c_cacheExpirationDays);

                            result = true;
                        }
                    }
                    catch (FaultException fe)
                    {
                        // Service faults are logged as warnings with their type, message and fault
                        // code. Other exceptions are logged as well, and the method then falls
                        // back to the package.
                        string msgSvcEx = String.Format("{0}\n\r\t{1}", fe.GetType().Name, fe.Message);
                        if (fe.Code != null && !String.IsNullOrEmpty(fe.Code.Name))
                            msgSvcEx += Environment.NewLine + "FaultException.Code = " + fe.Code.Name;
                        Log.Warn(msgSvcEx);
                    }
                    catch (Exception ex)
                    {
                        LoggerHelper.Exception(Log, ex , Logger.Level.Warning);
                    }
                }

                // Falls back to a package whose data is still valid, even though it was not
                // current enough to skip the server.
                if (!result && licensingPackage != null && licensingPackage.PackageDataExpiration > DateTime.Today)
                {
                    m_licensingData = licensingPackage.PackageData;
                    DataExpiration = licensingPackage.PackageDataExpiration;
                    result = true;
                }
            }
            catch (Exception ex)
            {
                LoggerHelper.Exception(Log, ex , Logger.Level.Warning);
            }
	              // Runs only when the try block completes. The early return for missing
	              // credentials leaves before this line.
	              if (result)
                    DataTimeStamp = Context.Storage.GetCurrentTime();
            }
            return result;
        }
        
        #endregion Cache

        #region UpdateLicensingData
        /// <summary>
        /// Decides whether to contact the server, then falls back to the cache, and finally to
        /// empty data. Non-forced calls always return true; forced calls return whether the server
        /// load worked.
        /// </summary>
        private bool UpdateLicensingData(bool forceServerRefresh = false)
        {
            DataIsUpdating = true;

            bool refreshFromServer = forceServerRefresh;
            bool result = false;

            // Obtenir dernier timestamp et cache en cache      
            DateTime? cacheTimeStamp = LastRefresh;
            DateTime? cacheExpire = Expiration;

            DateTime now = Context.Storage.GetCurrentTime();
            // A missing LastServerTry defaults to DateTime.MinValue, which makes the gap huge and
            // allows a server call. Duration() makes a clock set backwards count as elapsed time
            // too.
            var timeSinceTry = (now - LastServerTry.GetValueOrDefault());

            //si les donnees ne sont pas deja en memoire et que la duree est suffisante ou que contact au démarrage suffit pas
            if (m_licensingData == null && ((!ContactServerOnlyIfNeeded) && (timeSinceTry.Duration().TotalSeconds) >= ServerPing))
            {
                refreshFromServer = true;
            }

            // if cache exists
            if (cacheTimeStamp != null && cacheExpire != null && LICCache != null)
            {
                // local update is probably needed if server version is > then cache version
                if (DataTimeStamp < cacheTimeStamp)
                {
                    // The cache is newer than memory, so it is loaded. If that load fails, the
                    // server is asked instead.
                    refreshFromServer |= LoadFromCache() == false; // will continue until the cache is valid
                }

                // if the cache is expired => reload from server
                if (cacheExpire.Value.AddDays(1).AddSeconds(-1) < now.Date) // A: vaut jusqu'a minuit le 23h59:59 et pas 00h01 le lendemain.
                {
                    refreshFromServer = true;
                }
            }
            else
            {
                // cache is incoherent, request server
                refreshFromServer = true;
            }

            if (refreshFromServer)
            {
                // Memory is cleared before the server call, so a failed call falls through to the
                // cache load below.
                m_licensingData = null;

                string productKey = LicensingProductKey;
                bool activate = true;
                if(LoadFromServer(productKey , activate))
                {
                    result = true;
                    SaveToCache();
                }

                // Recorded whether or not the load worked, so ServerPing throttles retries after
                // failures too.
                LastServerTry = now;
            }

            #region Load cache
            if (LicensingData == null)
            {

                // Fallback to the cache when the server was skipped or failed. A failed read
                // leaves the data null.
                LoadFromCache();// will continue if cache missing or bloc

                //If the cached license is far beyond expiration date, display active modules license with expire date for today
                if (m_licensingData != null && cacheExpire != null && cacheExpire.Value.AddDays(1).AddSeconds(-1) < DateTime.Today)
                {
                    foreach (var cm in m_licensingData.Modules.Where(x => x.Mode != LicensingMode1_0.Demo && x.Code != "JEOP"))
                    {
                        cm.Expiration = DateTime.Today.AddDays(-1);
                    }
                }

                // process only if cache is not available
                if (m_licensingData == null)
                {
                    // Empty data makes the queries answer false or 0 instead of failing on null.
                    m_licensingData = new LicensingData1_0();
                }
            }
            #endregion Load cache

            DataIsUpdating = false;
            return forceServerRefresh ? result : true;
        }
        #endregion UpdateLicensingData

        #region Private

        /// <summary>
        /// Returns an empty string unless it is called from this assembly. It hashes the key
        /// together with the assembly name and GUID, turns the hash into indexes, and ComputeKey
        /// maps those indexes to characters.
        /// </summary>
        private static string GetSettingsKey(string key)
        {
            if (Assembly.GetCallingAssembly() != Assembly.GetExecutingAssembly())
            {
                return String.Empty;
            }

            Assembly assembly = Assembly.GetCallingAssembly();
            GuidAttribute guidAttribute = (GuidAttribute)assembly.GetCustomAttributes(typeof(GuidAttribute), true)[0];

            byte[] hash = Encryptor.GenerateHash(key + assembly.GetName().Name + guidAttribute.Value, 20);

            // One index for each overlapping pair of bytes: hash.Length - 2 of them, so the last
            // byte is never the start of a pair.
            uint[] positions = new uint[hash.Length - 2];

            for (int j = 0; j < (hash.Length - 2); j++)
            {
                // Get first two bytes of hash as unsigned int
                positions[j] = BitConverter.ToUInt16(hash, j);

                // Truncate the int to 12 bits i.e. value between 0-4095
                positions[j] &= 0xFFF;
            }

            return ComputeKey(positions);
        }

        /// <summary>
        /// Like GetSettingsKey, it returns an empty string when called from another assembly.
        /// </summary>
        private static string ComputeKey(uint[] positions)
        {
            if (Assembly.GetCallingAssembly() != Assembly.GetExecutingAssembly())
            {
                return String.Empty;
            }

            StringBuilder key = new StringBuilder();
            byte[] data = PrivateResources.data;

            // Convert the positions to Integers to index into the byte array
            foreach (uint position in positions)
            {
                int pos = (int)position;
                // Each index selects one 2-byte char at offset index * 2 + 2. For example, index
                // 564 reads bytes 1130 and 1131, so index 4095 needs the data to hold at least
                // 8194 bytes.
                key.Append(BitConverter.ToChar(data, pos * 2 + 2));
            }

            return key.ToString();
        }

        /// <summary>
        /// Writes the URL to filename + ".meta" so NeedsToDownloadUpdate can later compare against
        /// it. Any error is ignored and no metadata is written.
        /// </summary>
        public void CreateUpdateMetadata(string url , string filename)
        {
            try
            {
                using (StreamWriter file = File.CreateText(GetUpdateMetadataFilename(filename)))
                {
                    file.Write(url);
                }
            }
            catch
            { }
        }

        /// <summary>
        /// A download is needed when the file or its ".meta" is missing, or when the stored URL
        /// differs. The comparison ignores case. An exception from reading the metadata is not
        /// caught here.
        /// </summary>
        public bool NeedsToDownloadUpdate(string url , string filename)
        {
            string metafilename = GetUpdateMetadataFilename(filename);

            if (!File.Exists(filename))
                return true;//no file , need download

            if (!File.Exists(metafilename))
                return true;// no metadata , need to update as we do not know where the last update got downloaded

            try
            {
                string urlfromfile = File.ReadAllText(metafilename);

                //if the url is the same , we do not need to download any update
                if (urlfromfile.Equals(url, StringComparison.InvariantCultureIgnoreCase))
                    return false;

            }
            finally
            {
                
            }
            return true;//url differs , need to DL
        }

        private string GetUpdateMetadataFilename(string filename)
        {
            return filename + ".meta";
        }

        public DateTime? GetServerTime()
        {
            return new LicensingSvcHelper(LicensingSvcUrl, Context).GetServerTime();
        }

        public TimeSpan? GetTempPasswordLifeSpan()
        {
            return new LicensingSvcHelper(LicensingSvcUrl, Context).GetTempPasswordLifeSpan();
        }

        public IEnumerable<AccessType> GetAccessTypeDefinitions()
        {
            // Returns null when GetAccessTypes returns null, and otherwise the collection as an
            // enumerable.
            AccessTypeCollection at = GetAccessTypes();
            if(at == null)
            {
                return null;
            }

            return at;
        }

        /// <summary>
        /// A blank access type code is always allowed. An unknown collection, code, definition or
        /// permission list is denied and logged.
        /// </summary>
        public bool HasAccess(string accessTypeCode, int systemFeatureId, int actionId)
        {
            if (string.IsNullOrWhiteSpace(accessTypeCode))
            {
                //nothing to prevent?
                return true;
            }

            AccessTypeCollection accessTypes = GetAccessTypes();
            if (accessTypes == null)
            {
                Log.Error("No access types defined in the license server!");
                return false;
            }

            // Codes are compared with string.Equals, which is ordinal and case-sensitive.
            AccessType accessType = accessTypes.FirstOrDefault(x => accessTypeCode.Equals(x.Code));
            if (accessType == null)
            {
                Log.Error("{0} access type code not defined in the license server!", accessTypeCode);
                return false;
            }



            if (accessType.Definition == null ||
                accessType.Definition.Permissions == null)
            {
                Log.Error("{0} access type code does not contains permissions!", accessTypeCode);
                return false;
            }

            // Access requires a permission for this feature whose allowed actions include this
            // action.
            return accessType.Definition.Permissions.Any(x => x.FeatureSystemId == systemFeatureId && x.AllowedActionIds.Contains(actionId));
        }


        /// <summary>
        /// JCCache runs the factory only when it has no entry for the key, so the collection is
        /// rebuilt only after the cache entry lapses or RefreshAccessTypes removes it.
        /// </summary>
        public AccessTypeCollection GetAccessTypes()
        {
            string cacheKey = Singleton<JCCache>.Instance.ComputeKey(typeof(AccessTypeCollection), "1", Context, "");
            AccessTypeCollection accessTypes = Singleton<JCCache>.Instance.AddOrGetExisting(cacheKey, 120, false, () =>
            {
                // A missing sync timestamp, or one older than AccessTypeCacheExpirationDelay
                // minutes, triggers a server sync before the database is read.
                if (!AccessTypeCacheTimestamp.HasValue || DateTime.Now > AccessTypeCacheTimestamp.Value + TimeSpan.FromMinutes(AccessTypeCacheExpirationDelay))
                {
                    //data are outdated, force a reload
                    FetchAccesssTypeFromLicServer();
                }

                //At this point we have local database
                AccessTypeCollection cache = new AccessTypeCollection(Context);
                // The load status is not checked, so a collection that failed to load is still
                // cached and returned.
                Status loadStatus = cache.Load();
                return cache;
            });

            return accessTypes;
        }

        /// <summary>
        /// Force un refresh des info en cache
        /// </summary>
        public void RefreshAccessTypes()
        {
            // The sync runs before the cache entry is removed, so the next GetAccessTypes rebuilds
            // from the refreshed database.
            FetchAccesssTypeFromLicServer();

            //clear cache
            string cacheKey = Singleton<JCCache>.Instance.ComputeKey(typeof(AccessTypeCollection), "1", Context, "");
            Singleton<JCCache>.Instance.Remove(cacheKey);
        }

        /// <summary>
        /// An empty answer from the server returns Success without touching the database or the
        /// timestamp. The next GetAccessTypes rebuild therefore tries the server again.
        /// </summary>
        public Status FetchAccesssTypeFromLicServer()
        {
            Status status = Status.Success;

            //Contact licenced server 
            LicensingSvcHelper licModule = new LicensingSvcHelper(LicensingSvcUrl, Context);
            DCLicensingItemDescription[] accessTypes = licModule.GetAccessTypes(RegClientNo, RegClientAccess);

            if (accessTypes == null || accessTypes.Length == 0)
            {
                return status;
            }

            //save into local database
            AccessTypeCollection localAccessTypes = new AccessTypeCollection(Context);
            status = localAccessTypes.Load();
            if (status != Status.Success)
            {
                // A database load failure is logged, but the method reports Success and leaves the
                // timestamp unchanged.
                Log.Error("Unable to load access type from the database");
                return Status.Success;
            }

            status = Context.Storage.Transaction(() =>
            {
                // Server items are matched to local rows by Id == LicensingId and updated through
                // SyncAccessType. Items with no match get a new AccessType before being synced.
                localAccessTypes.SyncFrom(accessTypes,
                                            (DCLicensingItemDescription dcItem, AccessType accessType) =>
                                            {
                                                return dcItem.Id == accessType.LicensingId;
                                            },
                                            (DCLicensingItemDescription dcItem, AccessType accessType) =>
                                            {
                                                SyncAccessType(accessType, dcItem);
                                            },
                                            (DCLicensingItemDescription dcItem) => { return new AccessType(Context); });
                return localAccessTypes.Save();

            }, false);
            if (status == Status.Success)
            {
                //local data are refreshed
                AccessTypeCacheTimestamp = DateTime.Now;
            }

            return status;
        }

        /// <summary>
        /// Copies the identifying fields and the flags every time. The definition and the
        /// description are replaced only when they differ or are absent.
        /// </summary>
        private void SyncAccessType(AccessType accessType, DCLicensingItemDescription accessTypeFromLicServer)
        {
            accessType.LicensingId = accessTypeFromLicServer.Id;
            accessType.Code = accessTypeFromLicServer.Code;
            accessType.IsEnabled = accessTypeFromLicServer.IsEnabled;
            accessType.LimitAccessCreation = accessTypeFromLicServer.LimitAccessCreation;

            if (!string.IsNullOrWhiteSpace(accessTypeFromLicServer.AccessTypeDefinition))
            {
                //deserialize from licensing server
                if (accessType.Definition == null)
                {
                    accessType.Definition = JsonConvert.DeserializeObject<AccessTypeDefinition>(accessTypeFromLicServer.AccessTypeDefinition);
                }
                else
                {
                    // Re-serializing the current definition and comparing the JSON text avoids
                    // replacing an unchanged definition with a new object.
                    string json = JsonConvert.SerializeObject(accessType.Definition);
                    if (!json.Equals(accessTypeFromLicServer.AccessTypeDefinition))
                    {
                        accessType.Definition = JsonConvert.DeserializeObject<AccessTypeDefinition>(accessTypeFromLicServer.AccessTypeDefinition);
                    }
                }
            }
            else if (accessType.Definition != null)
            {
                accessType.Definition = null;
            }

            // A description is created only when none exists and the server gives some text. An
            // existing description is overwritten with both languages, even when the server values
            // are empty.
            if (accessType.Description == null && (!string.IsNullOrWhiteSpace(accessTypeFromLicServer.Description_French) || !string.IsNullOrWhiteSpace(accessTypeFromLicServer.Description_English)))
            {
                accessType.Description = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("access_type_description", 
                    new Dictionary<string, string>() { { "fr", accessTypeFromLicServer.Description_French }, { "en", accessTypeFromLicServer.Description_English } }, Context);
            }
            else if (accessType.Description != null)
            {
                accessType.Description["fr"] = accessTypeFromLicServer.Description_French;
                accessType.Description["en"] = accessTypeFromLicServer.Description_English;
            }
        }
        #endregion Private

        #region Logging

        public Logger Log
        {
            get
            {
                // Created on first use and reused for the lifetime of the instance.
                if (m_logger == null)
                    m_logger = Logger.GetLogger("LicensingModule");
                return m_logger;
            }
        }

        #endregion Logging
    }
}
