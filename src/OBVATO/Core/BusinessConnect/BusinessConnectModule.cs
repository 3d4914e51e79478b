/*
 * Connects the application to a telephony REST API. It builds a Platform client, logs in with
 * credentials kept in module settings, and writes refreshed tokens back to those settings through
 * the AuthDataRefreshed event. GetBusinessConnectModule and CreateBusinessConnectModule cache one
 * instance per Context under a context key. Call logs and messages are pulled with sync requests,
 * and their tokens are stored in BCSyncInfo rows keyed by account, extension and object class;
 * each record is saved as a BCCall or BCMessage. The sync and fetch methods do nothing, or return
 * null, unless the Platform reports a login, so Login must come first.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Utils;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using OBVATO.Core.BusinessTools;
using System.Security.Cryptography;
using System.Reflection;
using Module = OBVATO.Core.DataObjects.Module;
using OBVATO.Utilities.Helpers;
using OBVATO.Classes;

namespace OBVATO.Core.BusinessConnect
{
    /// <summary>
    /// Derives from Module and uses its Settings, Context and IsInitialized members throughout.
    /// </summary>
    public class BusinessConnectModule : OBVATO.Core.DataObjects.Module
    {
        #region const
        private const string c_ModuleName = "BusinessConnect";
        private const string c_SettingVersion = "1.0";
        private const double c_cacheExpirationDays = 30;

        /// <summary>
        /// GetSettingsKey hashes this base string into the settings key passed to every base
        /// constructor.
        /// </summary>
        private const string c_SettingKey = "SETTING_KEY_PLACEHOLDER";
        private const string c_SandboxApplicationKey = "SANDBOX_APP_KEY_PLACEHOLDER";
        private const string c_SandboxApplicationSecret = "SANDBOX_APP_SECRET_PLACEHOLDER";
        public const string c_SandboxServerUrl = "https://platform.devtest.ringcentral.com";

        private const string c_ProductionApplicationKey = "PRODUCTION_APP_KEY_PLACEHOLDER";
        private const string c_ProductionApplicationSecret = "PRODUCTION_APP_SECRET_PLACEHOLDER";
        /// <summary>
        /// Initialize builds the Platform from the production key, the production secret and this
        /// URL.
        /// </summary>
        public const string c_ProductionServerUrl = "https://platform.ringcentral.com";

        // Get Account Info
        public const string c_AccountSettingsURL = "/restapi/v1.0/account/{0}";

        // Get User Settings
        public const string c_UserSettingsURL = "/restapi/v1.0/account/{0}/extension/{1}";

        // Do RingOut URL - POST
        public const string c_RingOutURL = "/restapi/v1.0/account/~/extension/~/ringout";

        // Get Call Log URL - GET  /account/{accountId}/extension/{extensionId}/call-log
        public const string c_CallLogURL = "/restapi/v1.0/account/~/extension/~/call-log";

        // Get Message List URL - GET  /account/{accountId}/extension/{extensionId}/message-store
        public const string c_MessageListURL = "/restapi/v1.0/account/~/extension/~/message-store";

        // Get Recorded Call Content URL - GET  /account/~/recording/{recordingId}/content
        public const string c_CallRecordingContentURL = "/restapi/v1.0/account/~/recording/{0}/content";

        /// <summary>
        /// Presence paths for the logged-in extension; the detailed form adds the
        /// detailedTelephonyState query.
        /// </summary>
        public const string c_PresenceFilterURL = "/restapi/v1.0/account/~/extension/~/presence";
        public const string c_DetailedPresenceFilterURL = "/restapi/v1.0/account/~/extension/~/presence?detailedTelephonyState=true";

        /// <summary>
        /// Equal to the trailing text of the two presence paths above; "presence" does not end the
        /// detailed path, which ends in "=true", so the two suffixes tell the paths apart.
        /// </summary>
        public const string c_PresenceFilterEndsWith = "presence";
        public const string c_DetailedPresenceFilterEndsWith = "presence?detailedTelephonyState=true";

        /// <summary>
        /// Unlike the ~ paths above, these three take the account id as {0} and the extension id as
        /// {1}, and the sync methods fill both in.
        /// </summary>
        public const string c_CallLogSyncURL = "/restapi/v1.0/account/{0}/extension/{1}/call-log-sync";

        public const string c_MessageSyncURL = "/restapi/v1.0/account/{0}/extension/{1}/message-sync";

        public const string c_ActiveCallsURL = "/restapi/v1.0/account/{0}/extension/{1}/active-calls";
        #endregion const
        #region data
        /// <summary>
        /// Caches for CurrentAccountId and CurrentExtensionId; a null or empty value means the API
        /// is asked again on the next read, and both Login and LogOut reset them.
        /// </summary>
        private string m_CurrentAccountId = null;
        private string m_CurrentExtensionId = null;
        #endregion data
        /// <summary>
        /// Each constructor passes the GetSettingsKey result to the base and then runs Initialize,
        /// which creates Platform only if the base initializes.
        /// </summary>
        public BusinessConnectModule(Context context, string configurationFile, string configurationKey)
                : base(c_ModuleName, new Version(c_SettingVersion), BusinessConnectModule.GetSettingsKey(c_SettingKey), configurationFile, configurationKey, context)
        {
            Initialize();
        }

        public BusinessConnectModule(Module module)
            : base(module, c_ModuleName, new Version(c_SettingVersion), BusinessConnectModule.GetSettingsKey(c_SettingKey))
        {
            Initialize();
        }

        public BusinessConnectModule(Context context)
            : base(context, c_ModuleName, new Version(c_SettingVersion), BusinessConnectModule.GetSettingsKey(c_SettingKey))
        {
            Initialize();
        }

        /// <summary>
        /// Returns the instance cached in the context under BusinessConnectModuleInstance and
        /// creates one when none is cached; a null context falls back to the current context of the
        /// Contexts singleton. The result is null when there is no context at all or when creation
        /// fails.
        /// </summary>
        public static BusinessConnectModule GetBusinessConnectModule(Context coreContext)
        {
            if (coreContext == null)
                coreContext = Singleton<Contexts>.Instance.CurrentContext;

            if (coreContext != null)
            {

                BusinessConnectModule bc = coreContext["BusinessConnectModuleInstance"] as BusinessConnectModule;
                if (bc == null)
                {
                    // When creation fails, nothing is cached and null is returned, so the next
                    // call tries creation again.
                    bc = CreateBusinessConnectModule(coreContext, coreContext);
                }

                return bc;
            }

            return null;
        }

        /// <summary>
        /// Replaces the cached instance; a null module makes the next GetBusinessConnectModule
        /// create a fresh one.
        /// </summary>
        public static void SetBusinessConnectModule(Context coreContext, BusinessConnectModule module)
        {
            coreContext["BusinessConnectModuleInstance"] = module;
        }

        public static BusinessConnectModule CreateBusinessConnectModule(Context coreContext, Context licensingContext)
        {

            BusinessConnectModule bc = new BusinessConnectModule(coreContext);
            // The constructor already ran Initialize, so this call only reports IsInitialized,
            // unless that first attempt failed and this call retries it.
            if (bc.Initialize())
            {
                coreContext["BusinessConnectModuleInstance"] = bc;
            }
            else
            {
                bc = null;
            }

            return bc;
        }

        /// <summary>
        /// Once IsInitialized is true, repeat calls go straight to the return, so Platform is not
        /// rebuilt and the handler is not attached twice. When base initialization fails, the
        /// result is false and Platform stays unset.
        /// </summary>
        public override bool Initialize()
        {
            if (!this.IsInitialized)
            {
                if (base.Initialize())
                {
                    // The client gets its application name from the ProductID singleton and its
                    // version string from the database version.
                    Platform = new Platform(
                        c_ProductionApplicationKey,
                        c_ProductionApplicationSecret,
                        c_ProductionServerUrl,
                        Singleton<ProductID>.Instance.Name(),
                        JCVersionHelper.GetDatabaseVersion(Context).ToString(true)
                        );
                    // Each refresh is written to the BusinessConnectToken setting through SetAuth,
                    // so a later Login restores the newest tokens.
                    Platform.AuthDataRefreshed += Platform_AuthDataRefreshed;
                }
            }
            return this.IsInitialized;
        }

        /// <summary>
        /// Every member that checks Platform.LoggedIn needs Initialize to have succeeded first.
        /// </summary>
        public Platform Platform { get; private set; }

        /// <summary>
        /// Resolved lazily from the account endpoint for the ~ account. While logged out the lookup
        /// returns null, so the cache stays empty and the next read asks again.
        /// </summary>
        public string CurrentAccountId
        {
            get
            {
                if (String.IsNullOrEmpty(m_CurrentAccountId))
                {
                    AccountSetting accountSetting = GetAccountSetting();
                    if (accountSetting != null)
                        m_CurrentAccountId = accountSetting.Id;
                }
                return m_CurrentAccountId;
            }
        }

        /// <summary>
        /// Uses the same lazy pattern as CurrentAccountId, but reads the user settings for the ~
        /// account and extension.
        /// </summary>
        public string CurrentExtensionId
        {
            get
            {
                if (String.IsNullOrEmpty(m_CurrentExtensionId))
                {
                    UserSetting userSettings = GetUserSettings();
                    if (userSettings != null)
                        m_CurrentExtensionId = userSettings.Id;
                }
                return m_CurrentExtensionId;
            }
        }

        /// <summary>
        /// True whenever a BusinessConnect username is stored; otherwise the result comes from the
        /// PermissionManager check for this context.
        /// </summary>
        public bool CanAccessModule()
        {
            string username = Settings.GetSetting("BusinessConnectUsername").Value as string;
            if (!String.IsNullOrEmpty(username))
                return true;

            return Singleton<PermissionManager>.Instance.HasAccess(-204, 2, Context);
        }

        /// <summary>
        /// Does nothing while already logged in. Otherwise it clears the cached ids and first tries
        /// the tokens stored by SetAuth. Only if the Platform still reports no login with those
        /// tokens does it log in with the stored username, extension and password.
        /// </summary>
        public void Login(bool remember = false)
        {
            if (!Platform.LoggedIn())
            {
                // Cleared before any login, because the new session may belong to a different
                // account or extension.
                m_CurrentAccountId = null;
                m_CurrentExtensionId = null;
                string username = Settings.GetSetting("BusinessConnectUsername").Value as string;
                string extension = Settings.GetSetting("BusinessConnectExtension").Value as string;
                string password = Settings.GetSetting("BusinessConnectUserPassword").Value as string;

                Auth oldAut = GetAuth();
                if (oldAut != null)
                {
                    Platform.Auth = oldAut;
                    if (Platform.LoggedIn())
                    {
                        return;
                    }
                }
                // Each credential is read with an as-string cast, so a setting holding no string
                // arrives here as null.
                Platform.Login(username, extension, password, remember);
            }
        }

        public bool LoggedIn()
        {
            return Platform.LoggedIn();
        }

        /// <summary>
        /// Acts only while logged in, and clears the cached ids after Platform.Logout; this method
        /// itself leaves the BusinessConnectToken setting unchanged.
        /// </summary>
        public void LogOut()
        {
            if (Platform.LoggedIn())
            {
                Platform.Logout();
                m_CurrentAccountId = null;
                m_CurrentExtensionId = null;
            }
        }

        /// <summary>
        /// Runs one call log sync for an account and extension, defaulting to the current ones. The
        /// BCSyncInfo row is looked up by account id, extension id and the BCCall class id. If Id
        /// stays 0, the row is prepared as new, and its empty token makes DoSyncCallLogs run a full
        /// sync.
        /// </summary>
        public Status SyncCallLogs(out bool dataChanged, string accountId = null, string extensionId = null)
        {
            Status status = Status.Success;
            dataChanged = false;

            if (Platform.LoggedIn())
            {

                if (String.IsNullOrEmpty(accountId))
                    accountId = CurrentAccountId;

                if (String.IsNullOrEmpty(extensionId))
                    extensionId = CurrentExtensionId;

                BCSyncInfo syncinfo = new BCSyncInfo(Context);
                Criteria criteria = new Criteria();
                criteria.Add(new Criterion(BusinessConnectEntity.SyncInfo, BusinessConnectAttributes.BusinessConnectAccountId, accountId));
                criteria.Add(new Criterion(BusinessConnectEntity.SyncInfo, BusinessConnectAttributes.BusinessConnectExtensionId, extensionId));
                criteria.Add(new Criterion(BusinessConnectEntity.SyncInfo, BCSyncInfoAttributes.ObjectClassId, ClassIds.Get(typeof(BCCall))));

                syncinfo.Load(criteria);
                if (syncinfo.Id == 0)
                {
                    syncinfo.ObjectClassId = ClassIds.Get(typeof(BCCall));
                    syncinfo.BusinessConnectAccountId = accountId;
                    syncinfo.BusinessConnectExtensionId = extensionId;
                }

                try
                {
                    status = DoSyncCallLogs(syncinfo, out dataChanged, accountId, extensionId);
                }
                catch (ApiException e)
                {
                    // If a JSON error names syncToken as the bad parameter, the sync is retried
                    // once with the token cleared, which makes it a full sync; an exception thrown
                    // by that retry reaches the caller.
                    if (e.Response.IsJson())
                    {
                        ErrorResponse error = JsonConvert.DeserializeObject<ErrorResponse>(e.Response.Body);
                        if (error.ParameterName == "syncToken")
                        {
                            // Out of range. Need to reset.
                            syncinfo.SyncToken = null;
                            status = DoSyncCallLogs(syncinfo, out dataChanged, accountId, extensionId);
                        }
                    }

                }
            }
            return status;
        }

        /// <summary>
        /// Follows the same flow as SyncCallLogs, but is keyed by the BCMessage class id and
        /// delegates to DoSyncMessages.
        /// </summary>
        public Status SyncMessages(out bool dataChanged, string accountId = null, string extensionId = null)
        {
            Status status = Status.Success;
            dataChanged = false;

            if (Platform.LoggedIn())
            {

                if (String.IsNullOrEmpty(accountId))
                    accountId = CurrentAccountId;

                if (String.IsNullOrEmpty(extensionId))
                    extensionId = CurrentExtensionId;

                BCSyncInfo syncinfo = new BCSyncInfo(Context);
                Criteria criteria = new Criteria();
                criteria.Add(new Criterion(BusinessConnectEntity.SyncInfo, BusinessConnectAttributes.BusinessConnectAccountId, accountId));
                criteria.Add(new Criterion(BusinessConnectEntity.SyncInfo, BusinessConnectAttributes.BusinessConnectExtensionId, extensionId));
                criteria.Add(new Criterion(BusinessConnectEntity.SyncInfo, BCSyncInfoAttributes.ObjectClassId, ClassIds.Get(typeof(BCMessage))));

                syncinfo.Load(criteria);
                if (syncinfo.Id == 0)
                {
                    syncinfo.ObjectClassId = ClassIds.Get(typeof(BCMessage));
                    syncinfo.BusinessConnectAccountId = accountId;
                    syncinfo.BusinessConnectExtensionId = extensionId;
                }
                try
                {
                    status = DoSyncMessages(syncinfo, out dataChanged, accountId, extensionId);
                }
                catch (ApiException e)
                {
                    if (e.Response.IsJson())
                    {
                        ErrorResponse error = JsonConvert.DeserializeObject<ErrorResponse>(e.Response.Body);
                        if (error.ParameterName == "syncToken")
                        {
                            // Out of range. Need to reset.
                            syncinfo.SyncToken = null;
                            status = DoSyncMessages(syncinfo, out dataChanged, accountId, extensionId);
                        }
                    }

                }
            }
            return status;
        }

        /// <summary>
        /// Downloads a recording's content by id and reads the whole body into a byte array;
        /// returns null while logged out.
        /// </summary>
        public byte[] GetRecordedCallContentData(string recordingId)
        {
            if (Platform.LoggedIn())
            {
                string uri = String.Format(c_CallRecordingContentURL, recordingId);
                Request callRecordingContentRequest = new Request(uri);
                ApiResponse apiResponse = Platform.Get(callRecordingContentRequest);

                // Wait blocks the calling thread until the body is read, and a failed read
                // surfaces from Wait as an AggregateException.
                var readTask = apiResponse.Response.Content.ReadAsByteArrayAsync();
                readTask.Wait();
                return readTask.Result;
            }
            return null;
        }

        /// <summary>
        /// A null or empty id is replaced by ~, which the REST API takes as the logged-in account
        /// or extension; with no arguments, the request goes to
        /// /restapi/v1.0/account/~/extension/~.
        /// </summary>
        public UserSetting GetUserSettings(string accountId = null, string extensionId = null)
        {
            if (Platform.LoggedIn())
            {
                string url = String.Format(c_UserSettingsURL, String.IsNullOrEmpty(accountId) ? "~" : accountId, String.IsNullOrEmpty(extensionId) ? "~" : extensionId);
                Request userSettingsRequest = new Request(url);
                ApiResponse apiResponse = Platform.Get(userSettingsRequest);
                UserSetting userSettings = JsonConvert.DeserializeObject<UserSetting>(apiResponse.Body);
                return userSettings;
            }
            return null;
        }

        /// <summary>
        /// Same pattern for the account; CurrentAccountId reads it.
        /// </summary>
        private AccountSetting GetAccountSetting(string accountId = null)
        {
            if (Platform.LoggedIn())
            {
                string url = String.Format(c_AccountSettingsURL, String.IsNullOrEmpty(accountId) ? "~" : accountId);
                Request accountSettingsRequest = new Request(url);
                ApiResponse apiResponse = Platform.Get(accountSettingsRequest);
                AccountSetting accountSettings = JsonConvert.DeserializeObject<AccountSetting>(apiResponse.Body);
                return accountSettings;
            }
            return null;
        }

        /// <summary>
        /// Rebuilds an Auth from the BusinessConnectToken setting; returns null when that setting
        /// holds no BusinessConnectAuth, as before the first SetAuth.
        /// </summary>
        public Auth GetAuth()
        {
            Setting st = Settings.GetSetting("BusinessConnectToken");
            BusinessConnectAuth auth = st.Value as BusinessConnectAuth;
            if (auth != null)
            {
                return new Auth
                {
                    AccessToken = auth.AccessToken,
                    AccessTokenExpiresIn = auth.AccessTokenExpiresIn,
                    AccessTokenExpireTime = auth.AccessTokenExpireTime,
                    RefreshTokenExpiresIn = auth.RefreshTokenExpiresIn,
                    RefreshTokenExpireTime = auth.RefreshTokenExpireTime,
                    TokenType = auth.TokenType,
                    OwnerId = auth.OwnerId,
                    Scope = auth.Scope,
                    RefreshToken = auth.RefreshToken,
                    Remember = auth.Remember
                };
            }
            return null;
        }

        /// <summary>
        /// Wraps the Auth in a BusinessConnectAuth and saves all module settings; returns false
        /// when the token setting is missing, otherwise the result of SaveSettings.
        /// </summary>
        public bool SetAuth(Auth auth)
        {
            Setting st = Settings.GetSetting("BusinessConnectToken");
            if (st != null)
            {
                st.Value = new BusinessConnectAuth(auth);
                return Settings.SaveSettings();
            }
            return false;
        }

        /// <summary>
        /// Sends one sync request. With no stored token it asks for a full sync (FSync) with
        /// recordCount 250; with a token it asks for changes since that token (ISync). The records
        /// are saved first, and then the response's new token and time are stored on syncInfo and
        /// saved.
        /// </summary>
        private Status DoSyncCallLogs(BCSyncInfo syncInfo, out bool dataChanged, string accountId, string extensionId)
        {
            Status status = Status.Success;
            dataChanged = false;
            bool needsInitialSync = String.IsNullOrEmpty(syncInfo.SyncToken);
            var parameters = new List<KeyValuePair<string, string>>();
            parameters.Add(new KeyValuePair<string, string>("syncType", needsInitialSync ? "FSync" : "ISync"));
            if (needsInitialSync)
            {
                parameters.Add(new KeyValuePair<string, string>("recordCount", "250"));
            }
            else
            {
                parameters.Add(new KeyValuePair<string, string>("syncToken", syncInfo.SyncToken));
            }
          
            string uri = String.Format(c_CallLogSyncURL, accountId, extensionId);
            Request callLogSyncRequest = new Request(uri, parameters);  
            ApiResponse apiResponse = Platform.Get(callLogSyncRequest);
            CallLogSyncResponse callLogSyncResponse = JsonConvert.DeserializeObject<CallLogSyncResponse>(apiResponse.Body);
            if (callLogSyncResponse.Records != null && callLogSyncResponse.Records.Any())
            {
                // Set as soon as records arrive, even if saving them then fails.
                dataChanged = true;
                status = SaveCallLogRecords(accountId, extensionId, callLogSyncResponse.Records);
            }

            // A failed record save leaves the old token in place, so the next run fetches the same
            // records again; SaveCallLogRecords reloads the matching rows before saving, so
            // nothing is duplicated.
            if (status == Status.Success && callLogSyncResponse.SyncInfo != null)
            {
                syncInfo.SyncToken = callLogSyncResponse.SyncInfo.SyncToken;
                syncInfo.SyncTime = callLogSyncResponse.SyncInfo.SyncTime;
                status = syncInfo.Save();
            }

            return status;
        }

        /// <summary>
        /// Upserts each record as a BCCall and stops at the first failed save, returning that
        /// status; records saved before the failure stay saved.
        /// </summary>
        private Status SaveCallLogRecords(string accountId, string extensionId, IEnumerable<CallLogRecord> records)
        {
            Status status = Status.Success;         
            foreach (CallLogRecord record in records)
            {
                BCCall call = new BCCall(Context);

                Criteria criteria = new Criteria();
                // The first lookup matches a call with this session id that is not yet linked to
                // any API id, so such a row gets linked rather than duplicated.
                criteria.Add(new Criterion(BusinessConnectEntity.Call, BCCallAttributes.SessionId, record.SessionId));
                criteria.Add(new Criterion(BusinessConnectEntity.Call, BusinessConnectAttributes.BusinessConnectId, null, Criterion.Operators.IsNull));
                
                // Check If exist
                if (call.Load(criteria) != Status.Success)
                {
                    // If Insert we need to load data from record.Id
                    call.Load(new Criterion(BusinessConnectEntity.Call, BusinessConnectAttributes.BusinessConnectId, record.Id));
                }

                // Overwrites the id, account, session and record data on whichever row was loaded;
                // only the extension list is merged.
                call.BusinessConnectId = record.Id;
                call.BusinessConnectAccountId = accountId;
                // Appends this extension and drops duplicates: ["101"] plus "102" gives
                // ["101","102"], and syncing "101" again leaves the list unchanged.
                call.BusinessConnectExtensionIds = (call.BusinessConnectExtensionIds ?? new string[0]).Concat(new string[] { extensionId }).Distinct().ToArray();
                call.SessionId = record.SessionId;
                call.BusinessConnectData = record;
                status = call.Save();
                if (status != Status.Success)
                {
                    return status;
                }
            }
            return status;
        }

        /// <summary>
        /// Same as DoSyncCallLogs, except that a full sync sends only the sync type and no
        /// recordCount.
        /// </summary>
        private Status DoSyncMessages(BCSyncInfo syncInfo, out bool dataChanged, string accountId, string extensionId)
        {
            Status status = Status.Success;
            dataChanged = false;

            bool needsInitialSync = String.IsNullOrEmpty(syncInfo.SyncToken);

            var parameters = new List<KeyValuePair<string, string>>();
            parameters.Add(new KeyValuePair<string, string>("syncType", needsInitialSync ? "FSync" : "ISync"));
            if (!needsInitialSync)
            {
                parameters.Add(new KeyValuePair<string, string>("syncToken", syncInfo.SyncToken));
            }

            string uri = String.Format(c_MessageSyncURL, accountId, extensionId);
            Request MessageSyncRequest = new Request(uri, parameters); 
            ApiResponse apiResponse = Platform.Get(MessageSyncRequest);

            MessageSyncResponse messageSyncResponse = JsonConvert.DeserializeObject<MessageSyncResponse>(apiResponse.Body);
           
            if (messageSyncResponse.Records != null && messageSyncResponse.Records.Any())
            {
                dataChanged = true;
                status = SaveMessages(accountId, extensionId, messageSyncResponse.Records);
            }


            // As with call logs, the token advances only after every message saved, so a failed
            // save repeats the same range next time.
            if (status == Status.Success && messageSyncResponse.SyncInfo != null)
            {
                syncInfo.SyncToken = messageSyncResponse.SyncInfo.SyncToken;
                syncInfo.SyncTime = messageSyncResponse.SyncInfo.SyncTime;
                status = syncInfo.Save();
            }

            return status;
        }

        /// <summary>
        /// Upserts each message by BusinessConnectId alone, with no session-id match. Extension ids
        /// are merged as for calls, and the loop stops at the first failed save.
        /// </summary>
        private Status SaveMessages(string accountId, string extensionId, IEnumerable<GetMessageInfoResponse> records)
        {
            Status status = Status.Success;
            foreach (GetMessageInfoResponse record in records)
            {
                BCMessage call = new BCMessage(Context);
                call.Load(new Criterion(BusinessConnectEntity.Message, BusinessConnectAttributes.BusinessConnectId, record.Id));

                call.BusinessConnectId = record.Id;
                call.BusinessConnectAccountId = accountId;
                call.BusinessConnectExtensionIds = (call.BusinessConnectExtensionIds ?? new string[0]).Concat(new string[] { extensionId }).Distinct().ToArray();
                call.BusinessConnectData = record;
                status = call.Save();
                if (status != Status.Success)
                {
                    return status;
                }
            }
            return status;
        }

        /// <summary>
        /// Saves the tokens each time the Platform refreshes them; the bool returned by SetAuth is
        /// not checked here.
        /// </summary>
        private void Platform_AuthDataRefreshed(object sender, AuthEventArgs e)
        {
            SetAuth(Platform.Auth);
        }

        #region settings key

        /// <summary>
        /// Derives the settings key for the base constructor by hashing key, the calling assembly's
        /// name and its Guid attribute together. ComputeKey then turns 12-bit positions taken from
        /// the hash into characters. When called from another assembly, the result is an empty
        /// string.
        /// </summary>
        private static string GetSettingsKey(string key)
        {
            if (Assembly.GetCallingAssembly() != Assembly.GetExecutingAssembly())
                return String.Empty;

            Assembly ass = Assembly.GetCallingAssembly();
            // Takes the first GuidAttribute, so an assembly without one makes this index throw.
            GuidAttribute a = (GuidAttribute)ass.GetCustomAttributes(typeof(GuidAttribute), true)[0];

            string kst = key + ass.GetName().Name + a.Value;
            byte[] bkst = Encryptor.GenerateHash(kst, 20);

            // Reads overlapping 16-bit values at each byte offset i; a 20-byte hash gives 18
            // positions and so an 18-character key.
            uint[] positions = new uint[bkst.Length - 2];
            for (int i = 0; i < bkst.Length - 2; i++)
            {
                positions[i] = BitConverter.ToUInt16(bkst, i);
                // Keeps the low 12 bits, a range of 0 to 4095. On a little-endian machine, bytes
                // 0x34,0x12 read as 0x1234 (4660) and become 0x234 (564).
                positions[i] &= 4095u;
            }

            return ComputeKey(positions);
        }

        /// <summary>
        /// Appends one UTF-16 char per position, read from PrivateResources.data at byte offset
        /// index*2+2. For example, position 564 reads bytes 1130 and 1131, and covering position
        /// 4095 needs at least 8194 bytes.
        /// </summary>
        private static string ComputeKey(uint[] positions)
        {
            if (Assembly.GetCallingAssembly() != Assembly.GetExecutingAssembly())
                return String.Empty;

            var builder = new StringBuilder();
            byte[] bigkey = PrivateResources.data;
            foreach (uint position in positions)
            {
                int index = (int)position;
                builder.Append(BitConverter.ToChar(bigkey, index * 2 + 2));
            }
            return builder.ToString();
        }
        #endregion settings key
    }
}
