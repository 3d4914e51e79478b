/*
 * Keeps one logged-in AlvoBexClient per server, entity and user, and hands it back ready for
 * calls. GetLoggedAPIClient reuses a cached client or creates one, then refreshes its token. If
 * that does not connect it, it tries an existing session code and then an interactive login
 * dialog. Once connected, SetEntity picks the entity, and DoSetEntity runs the MFA or
 * extended-claims check before pointing the client at the entity's Web API URL. The shared
 * Connections dictionary is the cache that Logout iterates to log each client out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.AuthenticationApi.Client;
using OBVATO.Business.UI;
using OBVATO.Core.UI;
using OBVATO.WebApi.Client;
using AlvoBex.Client;

namespace JEWebClient
{
    /// <summary>
    /// Summary description for BTWebApiClient.
    /// </summary>
    public static class BTWebApiClient
    {
        /// <summary>
        /// Dictionary key architecture as "serverurl|entity|username".ToUpper()
        /// </summary>
        public static readonly Dictionary<string, AlvoBexClient> Connections = new Dictionary<string, AlvoBexClient>();

        /// <summary>
        /// Returns null when no login path connects the client; any exception is shown in an error
        /// box and also yields null.
        /// </summary>
        public static AlvoBexClient GetLoggedAPIClient(string authUrl, string entity, string userName, string appKey, string existingSessionCode = null)
        {
            // Example: "srv", "ent1" and "bob" give the key "SRV|ENT1|BOB", so cache lookups
            // ignore case.
            string key = (authUrl + "|" + entity + "|" + userName).ToUpper();
            AlvoBexClient apiClient = null;
            try
            {
                if (!Connections.TryGetValue(key, out apiClient))
                {
                    // A cache miss builds a fresh client that carries only the app key; it is
                    // cached later only if login succeeds.
                    apiClient = new AlvoBexClient(authUrl, null) { AppKey = appKey };
                }

                try
                {
                    // Refresh failures are swallowed; the IsConnected check below decides whether
                    // a new login is needed.
                    apiClient.RefreshToken();
                }
                catch { }

                if (!apiClient.IsConnected())
                {
                    // Set only when the dialog is shown, and passed on as the flag that makes
                    // DoSetEntity validate the chosen entity.
                    bool dialog = false;

                    // try existing session code, if we have it.
                    if (!string.IsNullOrEmpty(existingSessionCode))
                    {
                        // Clears the client's previous auth info before logging in with the
                        // supplied code; a failing code is ignored and the dialog path follows.
                        apiClient.AuthenticationAPI.AuthInfo.Reset();
                        try
                        {
                            apiClient.LoginExistingSessionCode(existingSessionCode);
                        }
                        catch { }
                    }

                    if (!apiClient.IsConnected())
                    {
                        dialog = true;
                        var dlgLogin = new WebLoginView(apiClient);
                        if (!string.IsNullOrEmpty(authUrl))
                        {
                            // A given URL is added if missing, preselected and hidden so the user
                            // cannot pick another server; without one, the first listed server is
                            // preselected.
                            if (!dlgLogin.Servers.ContainsValue(authUrl))
                            {
                                dlgLogin.Servers.Add(authUrl, authUrl);
                            }
                            dlgLogin.SelectedServer = authUrl;
                            dlgLogin.DisplayServer = false;
                        }
                        else
                        {
                            dlgLogin.SelectedServer = dlgLogin.Servers.Values.FirstOrDefault();
                        }
                        dlgLogin.UserName = userName;
                        // The dialog's result is not read; the connection state after it closes
                        // decides success.
                        dlgLogin.ShowDialog();
                    }
                    if (apiClient.IsConnected())
                    {
                        SetEntity(apiClient, entity, dialog);
                        // Rebuilt from the client's own server URL, entity key and user name after
                        // SetEntity, so it can differ from the key built from the arguments.
                        key = (apiClient.AuthenticationAPI.ServerURL + "|" + apiClient.EntityKey + "|" + apiClient.UserName).ToUpper();
                        Connections[key] = apiClient;
                    }
                    else
                    {
                        apiClient = null;
                    }
                }
            }
            catch (Exception ex)
            {
                JCMsgBox.ShowError(ex.Message);
                apiClient = null;
            }
            return apiClient;
        }

        /// <summary>
        /// Support users type an entity key. Everyone else is matched against their entity list:
        /// none throws, one is used directly, and several try defaultEntity case-insensitively
        /// before a selection dialog. Cancelling the input or the dialog leaves EntityKey unset
        /// without an error.
        /// </summary>
        private static void SetEntity(AlvoBexClient api, string defaultEntity, bool validateEntity)
        {
            // First check to see if this user is assigned to support for this entity
            var currentHubUser = ATHubUser.GetCurrentHubUser(api.AuthenticationAPI);
            if (currentHubUser != null && currentHubUser.ConnectedAsSupport)
            {
                string entity = defaultEntity;
                if (JCInputDialog.AskInput(ref entity, BUIStrings.SelectEntity))
                {
                    var entityModel = ATEntity.GetEntity(api.AuthenticationAPI, entity);
                    if (entityModel != null)
                    {
                        DoSetEntity(api, entityModel, validateEntity);
                    }
                    else
                    {
                        throw new Exception(BUIStrings.ErrorUserHasNoAccesToThisEntity);
                    }
                }
            }
            else
            {
                var entities = ATList.GetList<EntityViewModel>(api.AuthenticationAPI, "api/entities/list");
                if (entities.Count == 0)
                {
                    throw new Exception(BUIStrings.ErrorUserHasNoEntity);
                }
                else if (entities.Count == 1)
                {
                    var entity = entities.First();
                    DoSetEntity(api, entity, validateEntity);
                }
                else
                {
                    if (!string.IsNullOrEmpty(defaultEntity))
                    {
                        var entity = ATList.GetList<EntityViewModel>(api.AuthenticationAPI, "api/entities/list").FirstOrDefault(x => string.Equals(x.Key, defaultEntity, StringComparison.InvariantCultureIgnoreCase));
                        if (entity != null)
                        {
                            DoSetEntity(api, entity, validateEntity);
                        }
                    }
                    // Reached when no default was given or it matched no listed entity.
                    if (string.IsNullOrEmpty(api.EntityKey))
                    {
                        var entityView = new WebEntityCollectionView(api.AuthenticationAPI);
                        entityView.InitializeAsync();
                        if (entityView.ShowDialog())
                        {
                            var entity = entityView.GetSelectedVirtualObject();
                            if (entity != null)
                            {
                                DoSetEntity(api, entity, validateEntity);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// With validation on, a null result means no access. An MFA requirement opens the MFA
        /// dialog, and cancelling it throws. An extended claims key triggers a token refresh that
        /// carries it. A 404 from the validation call is ignored and the entity is still set; other
        /// API errors propagate.
        /// </summary>
        private static void DoSetEntity(AlvoBexClient api, EntityViewModel entity, bool validateEntity)
        {
            if (validateEntity)
            {
                try
                {
                    var validation = ATMFA.ValidateEntityMFA(api.AuthenticationAPI, entity.Key);
                    if (validation == null)
                    {
                        throw new Exception(BUIStrings.ErrorUserHasNoAccesToThisEntity);
                    }
                    else if (validation.IsMFA)
                    {
                        if (!new WebMFAView(api, entity.Key).ShowDialog())
                        {
                            throw new Exception(BUIStrings.ErrorMFAProcessCancelled);
                        }
                    }
                    else if (!string.IsNullOrEmpty(validation.ExtendedClaimsKey))
                    {
                        api.RefreshToken(new List<KeyValuePair<string, string>>() { new KeyValuePair<string, string>("extendedClaimsKey", validation.ExtendedClaimsKey) });
                    }
                }
                catch (OBVATO.WebApi.Client.ApiException ex)
                {
                    if (ex.Response.Status != 404)
                    {
                        throw ex;
                    }
                }
            }
            // Switches the client from the auth server to the entity's Web API, which is why the
            // cache key is rebuilt after SetEntity.
            api.ServerURL = entity.WebApiUrl;
            api.EntityKey = entity.Key;
        }

        /// <summary>
        /// A failure while logging out one client is swallowed so the remaining clients are still
        /// processed.
        /// </summary>
        public static void Logout()
        {
            if (Connections.Count > 0)
            {
                foreach (var api in Connections.Values)
                {
                    try
                    {
                        api.Logout();
                        if (!string.IsNullOrEmpty(api.SSOLogoutURL))
                        {
                            WebBrowserWebSsoRequest.PingFederateSLO(api.SSOLogoutURL);
                        }
                    }
                    catch { }
                }
            }
        }
    }
}
