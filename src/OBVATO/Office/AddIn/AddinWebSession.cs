/*
 * Manages web API login sessions for the add-in's documents. AddinWebSession carries one
 * document's client, credentials, entity, matter and save-state flags. WebAddinHelper keeps a
 * static map of sessions keyed by document id: ConnectSession reuses a connected entry or calls
 * DoLogin, which tries a token refresh, an existing session code, the remembered user and
 * password, and then a login dialog. SetEntity and DoSetEntity then choose the entity, with MFA
 * validation when asked. The last session can be written to and read from a current-user registry
 * key, with the password protected by ProtectedData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.WebApi.Client;
using OBVATO.AuthenticationApi.Client;
using OBVATO.Utilities.Logging;
using AlvoBex.Client;
using System.Security;
using System.Diagnostics;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Business.UI;
using OBVATO.Utilities.Helpers;
using OBVATO.Core.UI.Behaviors;
using Microsoft.Win32;
using OBVATO.Office.Addin.Properties;
using OBVATO.Office.Addin;
using OBVATO.Core.DocGenerator.BusinessTools;
using System.Reflection;
using System.Security.Cryptography;

namespace OBVATO.Office.AddIn
{
    public class AddinWebSession
    {
        public AddinWebSession() {}
        /// <summary>
        /// Copies connection, credentials, template, matter, entity and editing data from another
        /// session. CurrentDocName, DocId, the save and closing flags and IsLoginVisible start at
        /// their defaults.
        /// </summary>
        public AddinWebSession(AddinWebSession clone)
        {
            this.DefaultUserName = clone.DefaultUserName;
            this.LastValidPassword = clone.LastValidPassword;
            this.AuthentificationURL = clone.AuthentificationURL;
            this.ExistingSessionCode = clone.ExistingSessionCode;
            this.TemplateId = clone.TemplateId;
            this.MatterId = clone.MatterId;
            this.MatterDescription = clone.MatterDescription;
            this.DefaultEntity = clone.DefaultEntity;
            this.EntityName = clone.EntityName;
            this.Api = clone.Api;
            this.IsEditingModel = clone.IsEditingModel;
            this.TemplateLastModifiedDate = clone.TemplateLastModifiedDate;
            this.JaltetroDocId = clone.JaltetroDocId;
        }
        public string CurrentDocName { get; set; }
        public string DocId { get; set; }

        public string DefaultUserName { get; set; }
        public SecureString LastValidPassword { get; set; }
        public string AuthentificationURL { get; set; }
        public string ExistingSessionCode { get; set; }

        public int JaltetroDocId { get; set; }
        public int TemplateId { get; set; }
        public int MatterId { get; set; }
        public string MatterDescription { get; set; }
        public string DefaultEntity { get; set; }
        public string EntityName { get; set; }
        public AlvoBexClient Api { get; set; }
        public bool IsEditingModel { get; set; }
        public DateTime? TemplateLastModifiedDate { get; set; }
        public bool DocSaved { get; set; }
        public int SaveFormat { get; set; }
        public bool Saving { get; set; }
        public bool Closing { get; set; }
        public bool OverrideSave { get; set; }
        /// <summary>
        /// True only when a client exists, reports itself connected and has an entity key, so a
        /// login without a chosen entity still counts as not connected.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                return Api != null && Api.IsConnected() && !string.IsNullOrEmpty(Api.EntityKey) ;
            }
        }
        public bool IsLoginVisible { get; set; }

        /// <summary>
        /// Decides whether the add-in takes over saving for the document named currentName. It
        /// requires OverrideSave, no save or close in progress, and a connection. For example, with
        /// JaltetroDocId 12, no template editing and CurrentDocName "Draft.docx", a currentName of
        /// "draft.DOCX" gives true and "Other.docx" gives false. An empty currentName skips the
        /// name check.
        /// </summary>
        public bool OverrideSaveEnabled(string currentName)
        {
            bool result = OverrideSave && !Saving && !Closing && IsConnected;

            if (result)
            {
                // A linked document (JaltetroDocId above 0) qualifies in any mode; without one,
                // only template editing with a positive TemplateId qualifies.
                result = JaltetroDocId > 0 || (TemplateId > 0 && IsEditingModel);
            }

            if (result && !IsEditingModel && !string.IsNullOrEmpty(currentName))
            {
                result = currentName.Equals(CurrentDocName, StringComparison.OrdinalIgnoreCase);
            }

            return result;
        }
    }
    /// <summary>
    /// Static helpers for add-in classes. Their state lives in static fields, so the session map,
    /// logger and encryptor are shared by every caller.
    /// </summary>
    public class WebAddinHelper
    {
        /// <summary>
        /// Document id to session. ConnectSession reuses a connected entry's client,
        /// DisconnectSession removes the entry, and UpdateSessionsApi repoints matching entries to
        /// a new client.
        /// </summary>
        protected static Dictionary<string, AddinWebSession> m_Sessions = new Dictionary<string, AddinWebSession>();
        /// <summary>
        /// Returns true when wc ends up connected, then loads the matter and entity names into wc.
        /// When onModlessMFAComplete is given, it is wrapped so the descriptions are loaded again
        /// before the caller's callback runs. With a modeless MFA window the entity may only be set
        /// after this method has returned.
        /// </summary>
        protected static bool ConnectSession(AddinWebSession wc, string appKey, string regKey, bool displayUI, Action onModlessMFAComplete = null)
        {
            Log.Debug("Connect session : " + wc.DocId);
            bool result = false;
            AddinWebSession currentSession = null;
            if (wc != null)
            {
                // A stored session is reused only while it is still connected. A stale entry falls
                // through to a new login.
                if (!string.IsNullOrEmpty(wc.DocId) && m_Sessions.TryGetValue(wc.DocId, out currentSession) && currentSession.IsConnected)
                {
                    wc.Api = currentSession.Api;
                    wc.AuthentificationURL = currentSession.AuthentificationURL;
                    wc.DefaultUserName = currentSession.DefaultUserName;
                    wc.LastValidPassword = currentSession.LastValidPassword;
                    wc.DefaultEntity = currentSession.DefaultEntity;
                    wc.EntityName = currentSession.EntityName;
                    result = true;
                }
                else if (onModlessMFAComplete != null)
                {
                    result = DoLogin(wc, appKey, regKey, displayUI, () =>
                    {
                        LoadDataDescriptions(wc);

                        onModlessMFAComplete();
                    });
                }
                else
                {
                    result = DoLogin(wc, appKey, regKey, displayUI, null);
                }
            }

            if (result)
            {
                LoadDataDescriptions(wc);
            }

            return result;
        }
        /// <summary>
        /// Logs out a connected session and, when the client has a single-sign-on logout URL, also
        /// calls it. Errors from either call are swallowed, and the finally block still removes the
        /// document's map entry. A session that is not connected is left untouched, including its
        /// entry.
        /// </summary>
        public static void DisconnectSession(AddinWebSession wc)
        {
            if (wc != null )
            {
                if(wc.IsConnected )
                {
                    try
                    {
                        wc.Api.Logout();
                        if (!string.IsNullOrEmpty(wc.Api.SSOLogoutURL))
                        {
                            WebBrowserWebSsoRequest.PingFederateSLO(wc.Api.SSOLogoutURL, null);
                        }
                    }
                    catch
                    {
                    }
                    finally
                    { 
                        if (!string.IsNullOrEmpty(wc.DocId))
                        {
                            m_Sessions.Remove(wc.DocId);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Deletes the remembered password, entity, URLs and entity name from the current-user key,
        /// creating the key if it is missing. default_user and override_save are kept, so
        /// GetLastSession still returns the user name. DeleteValue is given false, so absent values
        /// are skipped; other failures are logged and shown to the user.
        /// </summary>
        protected static void ResetLastSession(AddinWebSession currentSession, string regKey)
        {
            using (var log = LoggerHelper.CreateMethodLogger(Log, "ResetLastSession"))
            {
                try
                {
                    RegistryKey valdera = Registry.CurrentUser.OpenSubKey(regKey, true);
                    if (valdera == null)
                    {
                        valdera = Registry.CurrentUser.CreateSubKey(regKey);
                    }

                    valdera.DeleteValue("last_valid_password", false);
                    valdera.DeleteValue("default_entity", false);
                    valdera.DeleteValue("auth_url", false);
                    valdera.DeleteValue("api_url", false);
                    valdera.DeleteValue("entity_name", false);

                    valdera.Close();
                }
                catch (Exception e)
                {
                    log.Error(e.Message);
                    JCMsgBox.ShowError(e.Message);
                }
            }
        }
        /// <summary>
        /// Reads the remembered session into a new AddinWebSession, and every field keeps its
        /// default when the key is missing. The stored text is turned back into a SecureString
        /// through UnprotectPassword. override_save counts as on only when it is an integer equal
        /// to 1, so a missing or string value gives false. After an error the partly filled result
        /// is still returned.
        /// </summary>
        protected static AddinWebSession GetLastSession(string regKey)
        {
            AddinWebSession result = new AddinWebSession();
            using (var log = LoggerHelper.CreateMethodLogger(Log, "GetLastCurrentUser"))
            {
                try
                {

                    // Opened read-only; unlike the writers, this method does not create a missing
                    // key.
                    RegistryKey valdera = Registry.CurrentUser.OpenSubKey(regKey);
                    if (valdera != null)
                    {
                        result.DefaultUserName = valdera.GetValue("default_user") as string;
                        string rawPassword = valdera.GetValue("last_valid_password") as string;

                        if (!string.IsNullOrEmpty(rawPassword))
                        {
                            result.LastValidPassword = UnprotectPassword(rawPassword).ToSecureString();
                        }
                        result.AuthentificationURL = valdera.GetValue("auth_url") as string;
                        result.DefaultEntity = valdera.GetValue("default_entity") as string;
                        result.EntityName = valdera.GetValue("entity_name") as string;
                        result.OverrideSave = valdera.GetValue("override_save") as int? == 1;
                        valdera.Close();
                    }
                }
                catch (Exception e)
                {
                    log.Error(e.Message);
                    JCMsgBox.ShowError(e.Message);
                }

                return result;
            }
        }
        /// <summary>
        /// Reads only the override_save flag with the same rule as GetLastSession, leaving every
        /// credential field unset.
        /// </summary>
        protected static AddinWebSession GetAddinSettings(string regKey)
        {
            AddinWebSession result = new AddinWebSession();
            using (var log = LoggerHelper.CreateMethodLogger(Log, "GetAddinSettings"))
            {
                try
                {

                    RegistryKey valdera = Registry.CurrentUser.OpenSubKey(regKey);
                    if (valdera != null)
                    {
                        result.OverrideSave = valdera.GetValue("override_save") as int? == 1;
                        valdera.Close();
                    }
                }
                catch (Exception e)
                {
                    log.Error(e.Message);
                    JCMsgBox.ShowError(e.Message);
                }

                return result;
            }
        }
        /// <summary>
        /// Fills display text for the session. A non-zero MatterId is looked up and its Number
        /// stored as MatterDescription, or MatterId is reset to 0 when the matter is not found.
        /// With an entity key set, the user's entities are fetched and the matching one's name
        /// becomes EntityName. An unmatched key leaves EntityName as it was, and without a client
        /// nothing changes.
        /// </summary>
        protected static void LoadDataDescriptions(AddinWebSession wc)
        {
            if (wc.Api != null)
            {
                if (wc.MatterId != 0)
                {
                    MatterViewModel matter = ATMatter.GetMatter(wc.Api, wc.MatterId);
                    if (matter != null)
                    {
                        wc.MatterDescription = matter.Number;
                    }
                    else
                    {
                        wc.MatterId = 0;
                    }
                }

                if (!string.IsNullOrEmpty(wc.Api.EntityKey))
                {
                    EntityViewModel[] entities = ATEntity.GetUserEntities(wc.Api.AuthenticationAPI);
                    if (entities != null && entities.Length>0)
                    {
                        EntityViewModel current = entities.FirstOrDefault(x => x.Key == wc.Api.EntityKey);
                        if (current != null)
                        {
                            wc.EntityName = current.Name;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Tries each way of connecting in turn, and each later step checks IsConnected first, so
        /// one success skips the rest. The result is wc.IsConnected, which also needs an entity
        /// key. A login that never sets an entity therefore returns false.
        /// </summary>
        private static bool DoLogin(AddinWebSession wc, string appKey, string regKey, bool displayUI, Action onModlessMFAComplete)
        {
            // While a login dialog is open for this session, further calls return false instead of
            // opening a second dialog.
            if (wc.IsLoginVisible)
            {
                return false;
            }

            // A new client is built on each attempt. UpdateSessionsApi compares stored sessions
            // against this client's values as they are now, before EntityKey is assigned on the
            // next line.
            wc.Api = new AlvoBexClient(wc.AuthentificationURL) { AppKey = appKey };
            UpdateSessionsApi(wc);
            wc.Api.EntityKey = wc.DefaultEntity;
            // A failed refresh is ignored and leaves the client unconnected, so the next way is
            // tried.
            try
            {
                wc.Api.RefreshToken();
            }
            catch
            {

            }
            // The existing session code is cleared once LoginExistingSessionCode returns, even if
            // that did not connect; if the call throws, the code stays. The entity is then set
            // without MFA validation and without the single-entity message.
            if (!wc.Api.IsConnected() && !string.IsNullOrEmpty(wc.ExistingSessionCode))
            {
                try
                {
                    wc.Api.AuthenticationAPI.AuthInfo.Reset();
                    wc.Api.AuthenticationAPI.LoginExistingSessionCode(wc.ExistingSessionCode);
                    wc.ExistingSessionCode = null;
                    if (wc.Api.IsConnected())
                    {
                        SetEntity(wc, wc.DefaultEntity, displayUI, false, onModlessMFAComplete, false);
                    }
                }
                catch
                {

                }
            }
            // Silent login needs a user name, password, default entity and authentication URL. A
            // failed login clears the remembered password, so later calls skip this step.
            if (!wc.Api.IsConnected() && !string.IsNullOrEmpty(wc.DefaultUserName) && wc.LastValidPassword != null && !string.IsNullOrEmpty(wc.DefaultEntity) && !string.IsNullOrEmpty(wc.AuthentificationURL))
            {
                try
                {
                    wc.Api.Login(wc.DefaultUserName, wc.LastValidPassword.ToPlainTextString());
                    SetEntity(wc, wc.DefaultEntity, displayUI, false, onModlessMFAComplete, false);
                }
                catch
                {
                    wc.LastValidPassword = null;
                }
            }
            // In the dialog, a known authentication URL becomes the fixed server and the server
            // picker is hidden. Otherwise the first configured server is preselected, and the
            // picker appears only when more than one server is configured.
            if (!wc.Api.IsConnected() & displayUI)
            {
                var login = new OBVATO.Business.UI.WebLoginView(wc.Api) { DisplayKeepLoggedIn = true };
                if (!string.IsNullOrEmpty(wc.AuthentificationURL))
                {
                    if(!login.Servers.ContainsValue(wc.AuthentificationURL))
                    {
                        login.Servers.Add(wc.AuthentificationURL, wc.AuthentificationURL);
                    }
                    login.SelectedServer = wc.AuthentificationURL;
                    login.DisplayServer = false;
                }
                else
                {
                    login.SelectedServer = login.Servers.Values.FirstOrDefault();
                    login.DisplayServer = login.Servers.Count > 1;
                }
                login.UserName = wc.DefaultUserName;

                // Set around ShowDialog so that calls made for this session while the dialog is
                // open stop at the top of this method.
                wc.IsLoginVisible = true;
                // After a successful dialog, the server URL comes from the client and the user
                // name and password from the dialog. SetEntity then validates the entity with MFA
                // and may show the single-entity message. DefaultEntity is copied from the client
                // after that, and the registry is written only when the user chose to stay logged
                // in. With a modeless callback these last steps run inside it.
                if (login.ShowDialog() && wc.Api.IsConnected())
                {
                    wc.AuthentificationURL = wc.Api.AuthenticationAPI.ServerURL;
                    wc.DefaultUserName = login.UserName;
                    wc.LastValidPassword = login.ValidPassword;

                    if (onModlessMFAComplete != null)
                    {
                        SetEntity(wc, wc.Api.EntityKey, true, true, () =>
                        {
                            wc.DefaultEntity = wc.Api.EntityKey;
                            if (login.KeepLoggedIn)
                            {
                                SetLastSession(wc, regKey);
                            }

                            onModlessMFAComplete();
                        }, false);
                    }
                    else
                    {
                        SetEntity(wc, wc.Api.EntityKey, true, true, null, false);
                        wc.DefaultEntity = wc.Api.EntityKey;
                        if (login.KeepLoggedIn)
                        {
                            SetLastSession(wc, regKey);
                        }
                    }
                }
                wc.IsLoginVisible = false;
            }
            return wc.IsConnected;
        }
        /// <summary>
        /// Chooses the entity the client works in. A key that resolves to an entity is used
        /// directly. Each return after DoSetEntity skips the closing callback, since DoSetEntity
        /// invokes it itself. Paths that fall through run it at the end, including errors and
        /// cancelled choices. Exceptions are shown to the user only with displayUI.
        /// </summary>
        public static void SetEntity(AddinWebSession wc, string entityKey = null, bool displayUI = true, bool validateEntity = true, Action onModlessMFAComplete = null, bool displaySingleEntityMessage = true)
        {
            try
            {
                if (!string.IsNullOrEmpty(entityKey))
                {
                    EntityViewModel entity = ATEntity.GetEntity(wc.Api.AuthenticationAPI, entityKey);
                    if (entity != null)
                    {
                        DoSetEntity(wc, entity, displayUI, validateEntity, onModlessMFAComplete);
                        return;
                    }
                }

                UserLoginViewModel hubUser = ATHubUser.GetCurrentHubUser(wc.Api.AuthenticationAPI);
                // A support user must type an entity key. An unknown key throws, and without
                // displayUI or on cancel nothing is set.
                if (hubUser != null && hubUser.ConnectedAsSupport)
                {
                    entityKey = "";
                    if (displayUI && JCInputDialog.AskInput(ref entityKey, BUIStrings.SelectEntity))
                    {
                        EntityViewModel entity = ATEntity.GetEntity(wc.Api.AuthenticationAPI, entityKey);
                        if( entity != null )
                        {
                            DoSetEntity(wc, entity, displayUI, validateEntity, onModlessMFAComplete);
                            return;
                        }
                        else
                        {
                            throw new Exception(BUIStrings.ErrorUserHasNoAccesToThisEntity);
                        }
                    }
                }
                else
                {
                    // A limit of 2 is enough to tell no entity, one entity and several entities
                    // apart without fetching the whole list.
                    IList<EntityViewModel> entities = ATList.GetList<EntityViewModel>(wc.Api.AuthenticationAPI, "api/entities/list",new ListForm() {Limit = 2u}, false);
                    if (entities == null || entities.Count == 0 )
                    {
                        // An empty URL makes the next login dialog show the server picker again
                        // when more than one server is configured.
                        wc.AuthentificationURL = null;
                        throw new Exception(BUIStrings.ErrorUserHasNoEntity);
                    }
                    else if(entities.Count == 1)
                    {
                        EntityViewModel firstEntity = entities.First();
                        DoSetEntity(wc, firstEntity, displayUI, validateEntity, onModlessMFAComplete);
                        if (displaySingleEntityMessage)
                        {
                            JCMsgBox.ShowInfo(Resources.TxtSingleEntityWarning);
                        }
                        return;
                    }
                    else
                    {
                        if (displayUI)
                        {
                            // With several entities and UI, a selection view is opened, filtered
                            // to Office-type entities; closing it without a choice sets nothing.
                            var listForm = new EntitiesListForm();
                            listForm.AllowedType = (int)OBVATO.AuthenticationApi.Client.EntityViewType.Office;

                            WebEntityCollectionView view = new WebEntityCollectionView(wc.Api.AuthenticationAPI, listForm);
                            view.SelectedFilters = "type:Office";
                            view.InitializeAsync();

                            if (view.ShowDialog())
                            {
                                EntityViewModel entity = view.GetSelectedVirtualObject();
                                if( entity != null)
                                {
                                    DoSetEntity(wc, entity, displayUI, validateEntity, onModlessMFAComplete);
                                    return;
                                }
                            }
                        }
                        else
                        {
                            EntityViewModel entity = null;
                            // Without UI, the full list is fetched, because the two-item probe may
                            // not contain the remembered name. A matching EntityName selects that
                            // entity; otherwise the session is disconnected.
                            entities = ATList.GetList<EntityViewModel>(wc.Api.AuthenticationAPI, "api/entities/list", new ListForm(), false);
                            if ( !string.IsNullOrEmpty(wc.EntityName) )
                            {
                                entity = entities.FirstOrDefault(x => x.Name == wc.EntityName);
                            }
                            if( entity != null)
                            {
                                DoSetEntity(wc, entity, displayUI, validateEntity, onModlessMFAComplete);
                            }
                            else
                            {
                                DisconnectSession(wc);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                if( displayUI )
                {
                    JCMsgBox.ShowInfo(e.Message);
                }
            }

            if(onModlessMFAComplete != null)
            {
                onModlessMFAComplete();
            }
        }
        /// <summary>
        /// Switches the client only when the entity's key or web API URL differs from the current
        /// ones. With validateEntity, a null MFA status means no access and throws. An MFA entity
        /// needs the MFA view when displayUI is set. Otherwise a returned extended-claims key is
        /// sent with a token refresh.
        /// </summary>
        private static void DoSetEntity(AddinWebSession wc, EntityViewModel entity, bool displayUI, bool validateEntity, Action onModlessMFAComplete)
        {
            if (wc.Api.EntityKey != entity.Key || wc.Api.ServerURL != entity.WebApiUrl)
            {
                if (validateEntity)
                {
                    try
                    {
                        var mfaStatus = ATMFA.ValidateEntityMFA(wc.Api.AuthenticationAPI, entity.Key);
                        if (mfaStatus == null)
                        {
                            throw new Exception(BUIStrings.ErrorUserHasNoAccesToThisEntity);
                        }
                        else if (mfaStatus.IsMFA && displayUI)
                        {
                            WebMFAView mfaView = new WebMFAView(wc.Api, entity.Key);
                            // With a callback the MFA view is modeless. This method returns at
                            // once, and on success the view's handler switches the entity and runs
                            // the callback. A cancelled view only shows a message. Without a
                            // callback the view is modal, and cancelling throws.
                            if (onModlessMFAComplete != null)
                            {
                                mfaView.ShowModless((x) =>
                                {
                                    if (x)
                                    {
                                        wc.Api.ServerURL = entity.WebApiUrl;
                                        wc.Api.EntityKey = entity.Key;
                                        wc.EntityName = entity.Name;

                                        // In the modeless path the matter is cleared after every
                                        // successful MFA. The Jaltetro document id is cleared only
                                        // when the new key differs from a non-empty DefaultEntity.
                                        wc.MatterDescription = string.Empty;
                                        wc.MatterId = 0;
                                        if (!string.IsNullOrEmpty(entity.Key) && !string.IsNullOrEmpty(wc.DefaultEntity) && entity.Key != wc.DefaultEntity)
                                        {
                                            wc.JaltetroDocId = 0;
                                        }

                                        onModlessMFAComplete();
                                    }
                                    else
                                    {
                                        if (displayUI)
                                        {
                                            JCMsgBox.ShowInfo(BUIStrings.ErrorMFAProcessCancelled);
                                        }
                                    }
                                });
                                return;
                            }
                            else
                            {
                                if (!mfaView.ShowDialog())
                                {
                                    throw new Exception(BUIStrings.ErrorMFAProcessCancelled);
                                }
                            }
                        }
                        else if (!string.IsNullOrEmpty(mfaStatus.ExtendedClaimsKey))
                        {
                            wc.Api.RefreshToken(new List<KeyValuePair<string, string>>()
                            {
                                new KeyValuePair<string, string>("extendedClaimsKey", mfaStatus.ExtendedClaimsKey)
                            });
                        }
                    }
                    catch (ApiException e)
                    {
                        // A 404 from the MFA check is ignored and the switch goes ahead; any other
                        // status is rethrown.
                        if (e.Response.Status != 404)
                        {
                            throw e;
                        }
                    }
                }

                // Moving to a key other than a non-empty DefaultEntity clears the matter and the
                // Jaltetro document id; with an empty DefaultEntity they are kept.
                if (!string.IsNullOrEmpty(entity.Key) && !string.IsNullOrEmpty(wc.DefaultEntity) && entity.Key != wc.DefaultEntity)
                {
                    wc.MatterId = 0;
                    wc.MatterDescription = "";
                    wc.JaltetroDocId = 0;
                }
                // Each entity carries its own WebApiUrl, so the server URL is changed together
                // with the key.
                wc.Api.ServerURL = entity.WebApiUrl;
                wc.Api.EntityKey = entity.Key;
                wc.EntityName = entity.Name;
            }
            // Also reached when the entity is unchanged, so the callback runs even when nothing is
            // switched.
            if(onModlessMFAComplete != null)
            {
                onModlessMFAComplete();
            }
        }
        /// <summary>
        /// Sets every stored session whose client has the same server URL, user name and entity key
        /// as wc's client to use wc's client.
        /// </summary>
        private static void UpdateSessionsApi(AddinWebSession wc)
        {
            foreach(AddinWebSession session in m_Sessions.Values.Where(x=> x.Api != null && x.Api.ServerURL == wc.Api.ServerURL && x.Api.UserName == wc.Api.UserName && x.Api.EntityKey == wc.Api.EntityKey))
            {
                session.Api = wc.Api;
            }
        }
        /// <summary>
        /// Writes the remembered session to the current-user key, creating it if needed. Only
        /// non-empty strings and a non-null password are written, so an empty field leaves any
        /// stored value in place. override_save is always written as a DWORD 0 or 1. Errors are
        /// logged and shown to the user.
        /// </summary>
        private static void SetLastSession(AddinWebSession currentSession, string regKey)
        {
            using (var log = LoggerHelper.CreateMethodLogger(Log, "SetLastCurrentUser"))
            {
                try
                {
                    RegistryKey valdera = Registry.CurrentUser.OpenSubKey(regKey, true);
                    if (valdera == null)
                    {
                        valdera = Registry.CurrentUser.CreateSubKey(regKey);
                    }

                    if (!string.IsNullOrEmpty(currentSession.DefaultUserName))
                    {
                        valdera.SetValue("default_user", currentSession.DefaultUserName, RegistryValueKind.String);
                    }
                    if (currentSession.LastValidPassword != null)
                    {
                        // The password is protected for the current Windows user and stored as
                        // Base64 text; UnprotectPassword reverses it.
                        string rawPassword = ProtectPassword(currentSession.LastValidPassword.ToPlainTextString());
                        valdera.SetValue("last_valid_password", rawPassword, RegistryValueKind.String);
                    }
                    if (!string.IsNullOrEmpty(currentSession.AuthentificationURL))
                    {
                        valdera.SetValue("auth_url", currentSession.AuthentificationURL, RegistryValueKind.String);
                    }
                    if (!string.IsNullOrEmpty(currentSession.DefaultEntity))
                    {
                        valdera.SetValue("default_entity", currentSession.DefaultEntity, RegistryValueKind.String);
                    }
                    if (!string.IsNullOrEmpty(currentSession.EntityName))
                    {
                        valdera.SetValue("entity_name", currentSession.EntityName, RegistryValueKind.String);
                    }
                    valdera.SetValue("override_save", currentSession.OverrideSave ? 1 : 0, RegistryValueKind.DWord);

                    valdera.Close();
                }
                catch (Exception e)
                {
                    log.Error(e.Message);
                    JCMsgBox.ShowError(e.Message);
                }
            }
        }
        /// <summary>
        /// Writes only the override_save flag, leaving remembered credentials untouched;
        /// GetAddinSettings reads it back.
        /// </summary>
        protected static void SetAddinSettings(AddinWebSession currentSession, string regKey)
        {
            using (var log = LoggerHelper.CreateMethodLogger(Log, "SetAddinSettings"))
            {
                try
                {
                    RegistryKey valdera = Registry.CurrentUser.OpenSubKey(regKey, true);
                    if (valdera == null)
                    {
                        valdera = Registry.CurrentUser.CreateSubKey(regKey);
                    }

                    valdera.SetValue("override_save", currentSession.OverrideSave ? 1 : 0, RegistryValueKind.DWord);

                    valdera.Close();
                }
                catch (Exception e)
                {
                    log.Error(e.Message);
                    JCMsgBox.ShowError(e.Message);
                }
            }
        }
        /// <summary>
        /// Encodes the password as UTF-8, protects it with ProtectedData in the current-user scope
        /// and returns Base64 text. Only the same Windows user can unprotect it.
        /// </summary>
        private static string ProtectPassword(string password)
        {
            byte[] data = Encoding.UTF8.GetBytes(password);
            byte[] protectedData = ProtectedData.Protect(data, null, DataProtectionScope.CurrentUser);
            return Convert.ToBase64String(protectedData);
        }
        /// <summary>
        /// Reverses ProtectPassword. Text that is not valid Base64 or cannot be unprotected is
        /// decrypted with the Encryptor from GetEncryptor instead. Other exception types reach the
        /// caller, where GetLastSession logs and shows them.
        /// </summary>
        private static string UnprotectPassword(string rawPassword)
        {
            try
            {
                byte[] data = ProtectedData.Unprotect(Convert.FromBase64String(rawPassword), null, DataProtectionScope.CurrentUser);
                return Encoding.UTF8.GetString(data);
            }
            catch (Exception e) when (e is CryptographicException || e is FormatException)
            {
                // values stored by earlier versions
                return GetEncryptor().Decrypt(rawPassword);
            }
        }
        private static Encryptor m_encryptor;
        /// <summary>
        /// Builds the Encryptor once and caches it in m_encryptor. Encryptor.GenerateKey derives
        /// the key from a fixed string and the computed vector, and the same vector is also passed
        /// as the IV.
        /// </summary>
        private static Encryptor GetEncryptor()
        {
            if (m_encryptor == null)
            {
                var iv = ComputeInitializationVector();
                m_encryptor = new Encryptor(Encryptor.GenerateKey("ENCRYPTION_KEY_PLACEHOLDER", iv), iv);
            }
            return m_encryptor;
        }
        /// <summary>
        /// Hashes the name returned by GetCallingAssembly, followed by this type's full name, so
        /// the same inputs always give the same vector.
        /// </summary>
        private static byte[] ComputeInitializationVector()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(Assembly.GetCallingAssembly().GetName().Name);
            sb.Append(typeof(WebAddinHelper).FullName);

            // returns 16 bytes because Rijndael-128
            return Encryptor.GenerateHash(sb.ToString(), 16);
        }
        private static Logger m_logger;
        /// <summary>
        /// Created on first use under a fixed logger name and cached.
        /// </summary>
        private static Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Office.AddIn.Word.Web.WebAddinHelper");
                }
                return m_logger;
            }
        }

    }
    /// <summary>
    /// List query with an optional entity type; SetEntity sets it to the Office type before opening
    /// the entity selection view.
    /// </summary>
    public class EntitiesListForm : OBVATO.WebApi.Client.ListForm
    {
        public int? AllowedType { get; set; }
    }
}
