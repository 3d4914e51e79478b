/*
 * Couples the base web API client with an authentication client so that requests carry a refreshed
 * bearer token plus the entity and client keys. Each login variant signs in through the
 * authentication client, then stores the single sign-on logout URL and the user name. Logout and
 * the auth error handler both clear EntityKey. Requests through Send refresh the token first,
 * while UploadFiles and DownloadFile build raw HttpWebRequests and add the headers themselves. A
 * timer polls the entity's next scheduled update window and raises enter and exit callbacks when
 * that state changes; EntityKey must be set before the timer is started.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using Alphaleonis.Win32.Filesystem;
using JC;
using OBVATO.AuthenticationApi.Client;
using OBVATO.DataContracts;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;
using OBVATO.WebApi.Client;
using File = System.IO.File;
using Path = Alphaleonis.Win32.Filesystem.Path;

namespace AlvoBex.Client
{
    public class AlvoBexClient : WebAPIClient
    {
        private const string LogoutEndpoint = "api/me/logout";
        private const string AuthURLEndpoint = "api/auth-url";

        private string m_AppKey;
        private string m_EntityKey;
        private CurrentUserInfoViewModel m_CurrentUserInfo;
        private string m_AuthURL;
        private AuthenticatioAPIClient m_authenticationClientApi;
        private Timer m_CheckUpdateTimer;
        private Action m_OnEnterUpdateWindowCallback;
        private Action m_OnExitUpdateWindowCallback;
        /// <summary>
        /// Set while a check runs, so a tick that arrives during a slow server call skips its work
        /// instead of running it a second time.
        /// </summary>
        private bool m_IsCheckUpdateTimerProcessing = false;
        /// <summary>
        /// Last known window state; callbacks fire only when a check finds a different state, not
        /// on every tick.
        /// </summary>
        private bool m_IsInUpdateTimeWindow;
        /// <summary>
        /// How far before the scheduled start the window counts as open; null leaves the start as
        /// the server sends it.
        /// </summary>
        private TimeSpan? m_UpdateStartBuffer;
        private Logger m_logger;

        /// <summary>
        /// ClientKey is the text of a random double, for example "0.482913...", drawn once per
        /// instance and sent as the ClientKey header by AddHeaders.
        /// </summary>
        public AlvoBexClient(string authUrl = null, string serverUrl = null) : base(serverUrl)
        {
            m_authenticationClientApi = new AuthenticatioAPIClient(authUrl);
            ClientKey = new Random().NextDouble().ToString();
        }

        /// <summary>
        /// The timer is stopped first so no further ticks are scheduled against a client the base
        /// class is tearing down.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            StopCheckScheduledUpdateTimer();
            base.Dispose(disposing);
        }

        /// <summary>
        /// HandleOnAuthError is passed as the error handler; it clears EntityKey and throws
        /// ApiException. After sign-in the logout URL is stored, and UserName is copied from the
        /// current hub user, keeping the previous name when none is returned.
        /// </summary>
        public void Login(string username, string password)
        {
            if (m_authenticationClientApi != null)
            {
                m_authenticationClientApi.Login(username, password, HandleOnAuthError);
                SSOLogoutURL = ATHubUser.GetSSOLogoutURL(m_authenticationClientApi);
                var currentInfo = ATHubUser.GetCurrentHubUser(m_authenticationClientApi);
                if (currentInfo != null)
                {
                    UserName = currentInfo.UserName;
                }
            }
        }

        /// <summary>
        /// Same sequence as Login, signing in with a grant type and reference value instead of a
        /// password.
        /// </summary>
        public void LoginSSO(string grant_type, string ref_value)
        {
            if (m_authenticationClientApi != null)
            {
                m_authenticationClientApi.LoginSSO(grant_type, ref_value, HandleOnAuthError);
                SSOLogoutURL = ATHubUser.GetSSOLogoutURL(m_authenticationClientApi);
                var currentInfo = ATHubUser.GetCurrentHubUser(m_authenticationClientApi);
                if (currentInfo != null)
                {
                    UserName = currentInfo.UserName;
                }
            }
        }

        /// <summary>
        /// Same sequence as Login, reusing the session named by the code.
        /// </summary>
        public void LoginExistingSessionCode(string code)
        {
            if (m_authenticationClientApi != null)
            {
                m_authenticationClientApi.LoginExistingSessionCode(code, HandleOnAuthError);
                SSOLogoutURL = ATHubUser.GetSSOLogoutURL(m_authenticationClientApi);
                var currentInfo = ATHubUser.GetCurrentHubUser(m_authenticationClientApi);
                if (currentInfo != null)
                {
                    UserName = currentInfo.UserName;
                }
            }
        }

        /// <summary>
        /// Same sequence as Login with an API key and entity key; partnerEntityID defaults to an
        /// empty string and is passed through.
        /// </summary>
        public void LoginAPIKey(string apiKey, string entityKey, string partnerEntityID = "")
        {
            if (m_authenticationClientApi != null)
            {
                m_authenticationClientApi.LoginAPIKey(apiKey, entityKey, partnerEntityID, HandleOnAuthError);
                SSOLogoutURL = ATHubUser.GetSSOLogoutURL(m_authenticationClientApi);
                var currentInfo = ATHubUser.GetCurrentHubUser(m_authenticationClientApi);
                if (currentInfo != null)
                {
                    UserName = currentInfo.UserName;
                }
            }
        }

        /// <summary>
        /// Stops the update timer, sends the server logout request, then logs the authentication
        /// client out and clears EntityKey, so StartCheckScheduledUpdateTimer returns at once until
        /// a new key is set. The server's response is returned.
        /// </summary>
        public ApiResponse Logout()
        {
            StopCheckScheduledUpdateTimer();
            Request request = new Request(LogoutEndpoint);
            ApiResponse response = Get(request, false);

            if (m_authenticationClientApi != null)
            {
                m_authenticationClientApi.Logout();
            }
            EntityKey = null;
            return response;
        }

        public override bool IsConnected()
        {
            return m_authenticationClientApi != null
                    && m_authenticationClientApi.AuthInfo != null
                    && m_authenticationClientApi.AuthInfo.IsConnected();
        }

        /// <summary>
        /// Builds the whole multipart/form-data body in memory, posts it and returns the response
        /// body as text. The body is each form field, then each file part, then the closing
        /// trailer; a field k with value v becomes CRLF, --boundary, CRLF, its Content-Disposition
        /// line, two CRLFs and v.
        /// </summary>
        public string UploadFiles(
            string url, 
            string[] files, 
            NameValueCollection formFields = null)
        {
            // Refresh Token if needed
            RefreshToken();

            // The boundary is a run of dashes followed by the current tick count in lowercase hex,
            // so it depends on the time of the call.
            string boundary = ("----------------------------" + DateTime.Now.Ticks.ToString("x"));

            HttpWebRequest request =
                (HttpWebRequest)WebRequest.Create(ServerURL + url);
            
            request.Proxy = this.Proxy;
            request.ContentType = "multipart/form-data; boundary=" + boundary;
            request.Method = "POST";
            request.KeepAlive = true;

            if (m_authenticationClientApi != null)
                request.Headers.Add(HttpRequestHeader.Authorization, "Bearer " + m_authenticationClientApi.AuthInfo.AccessToken);

            if (!String.IsNullOrWhiteSpace(EntityKey))
                request.Headers.Add("Entity", EntityKey);
            if (!String.IsNullOrWhiteSpace(EntityKey))
                request.Headers.Add("AppKey", AppKey);

            // Buffering the body lets ContentLength be set before GetRequestStream is called,
            // which HttpWebRequest needs when a length is given.
            System.IO.MemoryStream memStream = new System.IO.MemoryStream();

            byte[] boundarybytes =
                System.Text.Encoding.ASCII.GetBytes("\r\n--" + boundary + "\r\n");

            byte[] endTrailerBuffer = 
                System.Text.Encoding.ASCII.GetBytes("\r\n--" + boundary + "--");

            // Field parts carry their own leading boundary, so unlike files they need no separate
            // boundarybytes write; values are UTF-8 encoded.
            string formdataTemplate = "\r\n--" + boundary + "\r\nContent-Disposition: form-data; name=\"{0}\";\r\n\r\n{1}";

            if (formFields != null)
            {
                foreach (string key in formFields.Keys)
                {
                    string formitem = string.Format(formdataTemplate, key, formFields[key]);
                    byte[] formitembytes = System.Text.Encoding.UTF8.GetBytes(formitem);
                    memStream.Write(formitembytes, 0, formitembytes.Length);
                }
            }

            // UploadFile fills in the part name and only the last path segment as file name; every
            // file is labelled application/octet-stream.
            const string headerTemplate =
                "Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"\r\n" +
                "Content-Type: application/octet-stream\r\n\r\n";

            for (int i = 0; i < files.Length; i++)
            {
                UploadFile(files[i], memStream, boundarybytes, headerTemplate);
            }

            memStream.Write(endTrailerBuffer, 0, endTrailerBuffer.Length);

            request.ContentLength = memStream.Length;

            // The buffer is copied out whole and closed before the bytes go to the network, so
            // memory use grows with the total size of all files.
            using (Stream requestStream = request.GetRequestStream())
            {
                memStream.Position = 0;
                var tempBuffer = new byte[memStream.Length];
                memStream.Read(tempBuffer, 0, tempBuffer.Length);
                memStream.Close();
                requestStream.Write(tempBuffer, 0, tempBuffer.Length);
            }

            using (var response = request.GetResponse())
                return new StreamReader(response.GetResponseStream()).ReadToEnd();
        }

        /// <summary>
        /// Sends a GET with the same headers as UploadFiles and streams the response into location;
        /// FileMode.Create replaces any existing file there.
        /// </summary>
        public void DownloadFile(string url, string location)
        {
            // Refresh Token if needed
            RefreshToken();

            HttpWebRequest request =
                (HttpWebRequest)WebRequest.Create(ServerURL + url);

            request.Proxy = this.Proxy;
            request.Method = "GET";
            request.KeepAlive = true;

            if (m_authenticationClientApi != null)
                request.Headers.Add(HttpRequestHeader.Authorization, "Bearer " + m_authenticationClientApi.AuthInfo.AccessToken);

            if (!String.IsNullOrWhiteSpace(EntityKey))
                request.Headers.Add("Entity", EntityKey);
            if (!String.IsNullOrWhiteSpace(EntityKey))
                request.Headers.Add("AppKey", AppKey);

            using (var response = request.GetResponse())
            using (var stream = response.GetResponseStream())
            using (var file = new FileStream(location, System.IO.FileMode.Create))
                stream.CopyTo(file);
        }

        /// <summary>
        /// Returns at once without an EntityKey. A running timer is replaced; one check runs
        /// immediately on the calling thread, so the enter callback may fire before this returns,
        /// and thread-pool ticks follow every interval. With a 15-minute buffer, a window starting
        /// at 10:00 UTC counts as open from 9:45.
        /// </summary>
        public void StartCheckScheduledUpdateTimer(Action enterUpdateWindowCallback, Action exitUpdateWindowCallback, TimeSpan interval, TimeSpan? buffer = null)
        {
            if (String.IsNullOrWhiteSpace(EntityKey))
                return;

            if (m_CheckUpdateTimer != null)
                StopCheckScheduledUpdateTimer();

            m_UpdateStartBuffer = buffer;
            m_OnEnterUpdateWindowCallback = enterUpdateWindowCallback;
            m_OnExitUpdateWindowCallback = exitUpdateWindowCallback;
            CheckUpdateTimer(null);
            m_CheckUpdateTimer = new Timer(CheckUpdateTimer, null, interval, interval);
        }

        /// <summary>
        /// Resetting the window flag means no exit callback is raised for a window open when the
        /// timer stopped, and the next start raises enter again if the window is still open.
        /// </summary>
        public void StopCheckScheduledUpdateTimer()
        {
            if (m_CheckUpdateTimer != null)
            {
                m_IsInUpdateTimeWindow = false;
                m_IsCheckUpdateTimerProcessing = false;
                m_CheckUpdateTimer.Dispose();
                m_CheckUpdateTimer = null;
            }
        }

        /// <summary>
        /// Each tick fetches the entity from the server and tests its next window against the
        /// current UTC time: leaving the window raises the exit callback, entering raises enter,
        /// and an unchanged state raises nothing. Exceptions, including those from callbacks, are
        /// swallowed and the busy flag is cleared afterwards.
        /// </summary>
        private void CheckUpdateTimer(object state)
        {
            if (!m_IsCheckUpdateTimerProcessing)
            {
                m_IsCheckUpdateTimerProcessing = true;
                try
                {
                    // These early returns clear the busy flag themselves, since returning skips
                    // the reset after the catch; the window flag is left as is, so no exit
                    // callback fires while disconnected.
                    if (String.IsNullOrWhiteSpace(EntityKey) || m_authenticationClientApi == null || !m_authenticationClientApi.IsConnected())
                    {
                        m_IsCheckUpdateTimerProcessing = false;
                        return;
                    }

                    // retrieve UpdateScheduler entity
                    var entity = ATEntity.GetEntity(m_authenticationClientApi, EntityKey);
                    if (entity == null)
                    {
                        m_IsCheckUpdateTimerProcessing = false;
                        return;
                    }

                    // The buffer is subtracted from Start on the fetched object only, before the
                    // window test below uses it.
                    if (entity.NextScheduledUpdateWindow != null && m_UpdateStartBuffer != null)
                        entity.NextScheduledUpdateWindow.Start = entity.NextScheduledUpdateWindow.Start.Value.Subtract(m_UpdateStartBuffer.Value);

                    if (entity.NextScheduledUpdateWindow == null || !entity.NextScheduledUpdateWindow.Include(DateTime.UtcNow, true, true))
                    {
                        if (m_IsInUpdateTimeWindow)
                        {
                            m_IsInUpdateTimeWindow = false;
                            if (m_OnExitUpdateWindowCallback != null)
                                m_OnExitUpdateWindowCallback();
                        }
                    }
                    else if (entity.NextScheduledUpdateWindow.Include(DateTime.UtcNow, true, true) && !m_IsInUpdateTimeWindow)
                    {
                        m_IsInUpdateTimeWindow = true;
                        if (m_OnEnterUpdateWindowCallback != null)
                            m_OnEnterUpdateWindowCallback();
                    }
                }
                catch
                {
                }

                m_IsCheckUpdateTimerProcessing = false;
            }
        }

        /// <summary>
        /// Sends the logout request and pauses the base client, but unlike Logout it leaves the
        /// authentication session, EntityKey and the update timer untouched.
        /// </summary>
        public void PauseForUpdate()
        {
            Log.Info("Pause for update...");
            Request request = new Request(LogoutEndpoint);
            Get(request);
            DoPause();
        }

        /// <summary>
        /// The caller supplies the login step; if it throws, DoResume is not called.
        /// </summary>
        public void Resume(Action login)
        {
            Log.Info("Resuming...");
            login();
            DoResume();
        }

        public string SSOLogoutURL { get; set; }

        #region Properties

        public override string AppKey
        {
            get { return m_AppKey; }
            set
            {
                if(m_AppKey != value)
                {
                    m_AppKey = value;
                    if (m_authenticationClientApi != null)
                        m_authenticationClientApi.AppKey = value;
                }
            }
        }

        /// <summary>
        /// Same change check and mirroring as AppKey; a null or blank key turns off the Entity
        /// header and the update-window checks.
        /// </summary>
        public string EntityKey
        {
            get { return m_EntityKey; }
            set
            {
                if (m_EntityKey != value)
                {
                    m_EntityKey = value;
                    if (m_authenticationClientApi != null)
                        m_authenticationClientApi.EntityKey = value;
                }
            }
        }

        public string ClientKey { get; set; }
        public string UserName { get; set; }

        public AuthenticatioAPIClient AuthenticationAPI => m_authenticationClientApi;

        /// <summary>
        /// Fetched on first read and cached for the life of the client; a null result is not
        /// cached, so the next read asks again. Logout does not clear it.
        /// </summary>
        public CurrentUserInfoViewModel CurrentUserInfo
        {
            get
            {
                if (m_CurrentUserInfo == null)
                    m_CurrentUserInfo = ATCurrentUser.GetCurrentUserInfo(this);
                return m_CurrentUserInfo;
            }
        }

        #endregion

        protected override ApiResponse Send(HttpMethod httpMethod, Request request, bool isForStreamResponse = false)
        {
            RefreshToken();
            return base.Send(httpMethod, request, isForStreamResponse);
        }

        protected override void AddHeaders(HttpRequestHeaders headers)
        {
            base.AddHeaders(headers);
            if (!string.IsNullOrEmpty(EntityKey))
                headers.Add("Entity", EntityKey);
            if (!string.IsNullOrEmpty(ClientKey))
                headers.Add("ClientKey", ClientKey);
            if (!string.IsNullOrEmpty(m_authenticationClientApi.AuthInfo.AccessToken))
                headers.Add("Authorization", "Bearer " + m_authenticationClientApi.AuthInfo.AccessToken);
        }

        public void RefreshToken(List<KeyValuePair<string, string>> queryParams = null)
        {
            if (m_authenticationClientApi != null)
                m_authenticationClientApi.RefreshToken(HandleOnAuthError, queryParams);
        }

        /// <summary>
        /// EntityKey is cleared before throwing, so after an auth failure the update-window checks
        /// return early until a key is set again.
        /// </summary>
        private void HandleOnAuthError(object sender, ApiEventArgs e)
        {
            EntityKey = null;
            throw new ApiException(e.Response.Error, e.Response);
        }

        /// <summary>
        /// Appends one file part: boundary, part header with field name qqfile, then the file bytes
        /// in 1024-byte chunks. Paths of 258 characters or more are first copied with the long-path
        /// file API to a temp file, which is read instead and deleted afterwards; the header keeps
        /// the original file name.
        /// </summary>
        private static void UploadFile(string fileName, Stream memStream, byte[] boundarybytes, string headerTemplate)
        {
            var cleanTempFile = false;

            memStream.Write(boundarybytes, 0, boundarybytes.Length);

            // For C:\docs\report.pdf the header names the file report.pdf; the directory is not
            // sent.
            var header = string.Format(headerTemplate, "qqfile", Path.GetFileName(fileName));
            var headerbytes = Encoding.UTF8.GetBytes(header);

            memStream.Write(headerbytes, 0, headerbytes.Length);

            if (fileName.Length >= 258)
            {
                var newTempFileName = Singleton<TempFileManager>.Instance.GetTempFileName();
                Alphaleonis.Win32.Filesystem.File.Copy(fileName, newTempFileName, true);
                fileName = newTempFileName;
                cleanTempFile = true;
            }

            using (var fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                var buffer = new byte[1024];
                var bytesRead = 0;
                while ((bytesRead = fileStream.Read(buffer, 0, buffer.Length)) != 0)
                {
                    memStream.Write(buffer, 0, bytesRead);
                }
            }

            if (cleanTempFile)
                File.Delete(fileName);
        }

        /// <summary>
        /// Created on first use under the name AlvoBexClient and reused after that.
        /// </summary>
        private Logger Log => m_logger ?? (m_logger = Logger.GetLogger("AlvoBexClient"));
    }
}
