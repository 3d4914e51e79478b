// Stand-in for the phone service's client library (its Platform class): no registry serves it. A small
// working client of the service's REST API, written from the calls in OBVATO.Core.BusinessConnect:
// password sign-in, token refresh and revoke, GET requests with the bearer token; push-notification
// subscriptions are made by the plain stand-in SubscriptionService (no notification channel).
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;

namespace OBVATO.Core.BusinessConnect
{
    /// <summary>
    /// Connection to the phone service: holds the application key, the server address and the
    /// current token, and sends the requests of the module with it.
    /// </summary>
    public class Platform
    {
        private const string c_TokenUrl = "/restapi/oauth/token";
        private const string c_RevokeUrl = "/restapi/oauth/revoke";

        private readonly string m_appKey;
        private readonly string m_appSecret;
        private readonly HttpClient m_client;

        public Platform(string appKey, string appSecret, string serverUrl, string appName = "", string appVersion = "")
        {
            m_appKey = appKey;
            m_appSecret = appSecret;
            ServerUrl = serverUrl;
            m_client = new HttpClient { BaseAddress = new Uri(serverUrl) };
            string agent = (appName ?? String.Empty).Replace(" ", "") + "/" + (appVersion ?? String.Empty);
            m_client.DefaultRequestHeaders.TryAddWithoutValidation("User-Agent", agent);
            Auth = new Auth();
        }

        /// <summary>Raised after the token was refreshed, so that it can be stored again.</summary>
        public event EventHandler<AuthEventArgs> AuthDataRefreshed;

        public string ServerUrl { get; private set; }

        /// <summary>The current token; set from a stored one to sign in again without a password.</summary>
        public Auth Auth { get; set; }

        /// <summary>
        /// True while the access token is valid; an expired access token is refreshed first when
        /// the refresh token is still valid.
        /// </summary>
        public bool LoggedIn()
        {
            if (Auth == null)
                return false;
            if (Auth.AccessTokenValid())
                return true;
            if (!Auth.RefreshTokenValid())
                return false;
            try
            {
                Refresh();
                return Auth.AccessTokenValid();
            }
            catch (ApiException)
            {
                return false;
            }
        }

        /// <summary>Signs in with the user's phone number (or name), extension and password.</summary>
        public ApiResponse Login(string username, string extension, string password, bool remember)
        {
            var form = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("grant_type", "password"),
                new KeyValuePair<string, string>("username", username ?? String.Empty),
                new KeyValuePair<string, string>("password", password ?? String.Empty)
            };
            if (!String.IsNullOrEmpty(extension))
                form.Add(new KeyValuePair<string, string>("extension", extension));

            ApiResponse response = SendAuthRequest(c_TokenUrl, form);
            var auth = new Auth { Remember = remember };
            auth.SetData(response.Body);
            Auth = auth;
            return response;
        }

        /// <summary>Gets a new access token with the refresh token and raises AuthDataRefreshed.</summary>
        public ApiResponse Refresh()
        {
            var form = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("grant_type", "refresh_token"),
                new KeyValuePair<string, string>("refresh_token", Auth.RefreshToken ?? String.Empty)
            };
            ApiResponse response = SendAuthRequest(c_TokenUrl, form);
            Auth.SetData(response.Body);
            AuthDataRefreshed?.Invoke(this, new AuthEventArgs(response));
            return response;
        }

        /// <summary>Revokes the access token on the server and forgets it here.</summary>
        public void Logout()
        {
            try
            {
                SendAuthRequest(c_RevokeUrl, new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("token", Auth.AccessToken ?? String.Empty)
                });
            }
            finally
            {
                Auth = new Auth();
            }
        }

        /// <summary>
        /// A new subscription to push notifications (SubscriptionService), registered at once when
        /// register is true; the caller adds its event filters and registers it again.
        /// </summary>
        public SubscriptionService CreateSubscription(bool rateLimited = false, bool register = false)
        {
            var subscription = new SubscriptionService(rateLimited);
            if (register)
                subscription.Register();
            return subscription;
        }

        /// <summary>Sends a GET request signed with the access token; an error status throws ApiException.</summary>
        public ApiResponse Get(Request request)
        {
            var message = new HttpRequestMessage(HttpMethod.Get, request.GetUrl());
            message.Headers.Authorization = new AuthenticationHeaderValue(String.IsNullOrEmpty(Auth.TokenType) ? "Bearer" : Auth.TokenType, Auth.AccessToken);
            return Send(message);
        }

        private ApiResponse SendAuthRequest(string url, IEnumerable<KeyValuePair<string, string>> form)
        {
            var message = new HttpRequestMessage(HttpMethod.Post, url) { Content = new FormUrlEncodedContent(form) };
            string basic = Convert.ToBase64String(Encoding.UTF8.GetBytes(m_appKey + ":" + m_appSecret));
            message.Headers.Authorization = new AuthenticationHeaderValue("Basic", basic);
            return Send(message);
        }

        private ApiResponse Send(HttpRequestMessage message)
        {
            message.ApplyHttpMethodTunneling();
            HttpResponseMessage httpResponse = m_client.SendAsync(message).Result;
            var response = new ApiResponse(httpResponse, message);
            if (!response.OK)
                throw new ApiException(response);
            return response;
        }
    }
}
