/*
 * Extends WebAPIClient with bearer-token authentication for the authentication service. The Login
 * methods build form bodies with different grant types, post them to the token endpoint through
 * CallAuthentication, and store the returned tokens in AuthInfo. After that, every Send first
 * calls RefreshToken, and AddHeaders attaches the Entity and Authorization headers. UploadFiles
 * and DownloadFile use HttpWebRequest instead of the base client, but refresh and authorize the
 * same way. AuthInfo is the shared state: login and refresh write it, headers read it, and logout
 * or an authentication error resets it.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using OBVATO.WebApi.Client;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Http;

namespace OBVATO.AuthenticationApi.Client
{
    public class AuthenticatioAPIClient : WebAPIClient
    {
        /// <summary>
        /// Serializes RefreshToken so that concurrent callers never refresh at the same time.
        /// </summary>
        private object refreshLock = new object();
        private const string TokenEndpoint = "token";
        private const string LogoutEndpoint = "api/logout/{0}";
        /// <summary>
        /// When set, it is sent as the Entity header on requests.
        /// </summary>
        public String EntityKey { get; set; }

        public AuthenticatioAPIClient(string serverUrl = null) : base(serverUrl)
        {
            AuthInfo = new Auth();
        }

        /// <summary>
        /// Password grant: the username and password are posted as form fields with grant_type
        /// password.
        /// </summary>
        public ApiResponse Login(string username, string password, EventHandler<ApiEventArgs> OnApiError)
        {
            var body = new Dictionary<string, string>() { { "username", username }, { "password", password }, { "grant_type", "password" } };

            return DoLogin(body, OnApiError);        
        }
        
        public ApiResponse LoginSSO(string grant_type, string ref_value, EventHandler<ApiEventArgs> OnApiError)
        {
            var body = new Dictionary<string, string>() { { "ref", ref_value }, { "grant_type", grant_type } };

            return DoLogin(body, OnApiError);
        }

        public ApiResponse LoginExistingSessionCode(string code, EventHandler<ApiEventArgs> OnApiError = null)
        {
            var body = new Dictionary<string, string>() { { "code", code }, { "grant_type", "existing_session_code" } };

            return DoLogin(body, OnApiError);
        }

        /// <summary>
        /// API-key grant. partnerEntityID defaults to an empty string, so the partner_entity_id
        /// field is always present in the form.
        /// </summary>
        public ApiResponse LoginAPIKey(string apiKey, string entityKey, string partnerEntityID = "", EventHandler<ApiEventArgs> OnApiError = null)
        {
            var body = new Dictionary<string, string>() { { "entity_key", entityKey }, { "api_key", apiKey }, { "partner_entity_id", partnerEntityID }, { "grant_type", "api_key" } };

            return DoLogin(body, OnApiError);
        }

        /// <summary>
        /// Lets a caller install an access token it already has, without a login round trip.
        /// </summary>
        public void SetAccessToken(string accessToken)
        {
            AuthInfo.SetData(accessToken);
        }

        /// <summary>
        /// Shared by every Login variant. It posts the form body to the token endpoint and hands
        /// the response JSON to AuthInfo.SetData, so later requests carry the stored token.
        /// </summary>
        private ApiResponse DoLogin(Dictionary<string, string> body, EventHandler<ApiEventArgs> OnApiError)
        {
            // Create the request
            FormDataRequest request = new FormDataRequest(TokenEndpoint, body);

            ApiResponse rep = CallAuthentication(request, OnApiError);

            if (rep == null)
            {
                throw new Exception(string.Format("The request to {0} returned null", request.URL));
            }

            // Returned refresh & access tokens
            AuthInfo.SetData(rep.Json);

            return rep;
        }
        /// <summary>
        /// Refreshes only when logged in, the token is about to expire and a refresh token exists;
        /// otherwise it does nothing. The check runs inside the lock, so a thread that waited while
        /// another refreshed checks again against the updated AuthInfo. The token request goes
        /// through CallAuthentication rather than Send, which keeps it from calling RefreshToken
        /// again.
        /// </summary>
        public void RefreshToken(EventHandler<ApiEventArgs> OnApiError, List<KeyValuePair<string,string>> queryParams = null)
        {
            lock(refreshLock)
            { 
                if (AuthInfo.IsConnected() && AuthInfo.IsTokenAboutToExpire() && AuthInfo.RefreshToken != null)
                {
                    var body = new Dictionary<string, string>() 
                        { 
                            {"grant_type", "refresh_token"}, 
                            {"refresh_token", AuthInfo.RefreshToken }
                        };

                    // Create the request
                    FormDataRequest request = new FormDataRequest(TokenEndpoint, queryParams, body);

                    ApiResponse rep = CallAuthentication(request, OnApiError);

                    // Returned refresh & access tokens
                    AuthInfo.SetData(rep.Json);
                }
            }
        }

        /// <summary>
        /// The refresh token is read before the GET. Once the GET returns, AuthInfo is reset
        /// whatever the response status.
        /// </summary>
        public void Logout()
        {
            string refreshToken = AuthInfo.RefreshToken;
            string url = string.Format(LogoutEndpoint, refreshToken);
            ApiResponse log = Get(new Request(url));
            AuthInfo.Reset();
        }
        
        /// <summary>
        /// Builds the whole multipart body in memory, then sends it with ContentLength set. The
        /// boundary is a run of dashes plus the current tick count in hex. Each form field becomes
        /// a boundary line, a Content-Disposition header naming the key, a blank line and the
        /// value. UploadFile adds each file under the part name qqfile, and a closing boundary
        /// ending in two dashes finishes the body. Returns the raw response body.
        /// </summary>
        public string UploadFiles(string url, string[] files, NameValueCollection formFields = null)
        {
            RefreshToken(null);
            string boundary = "----------------------------" + DateTime.Now.Ticks.ToString("x");

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(ServerURL + url);
            request.Proxy = Proxy;
            request.ContentType = "multipart/form-data; boundary=" + boundary;
            request.Method = "POST";
            request.KeepAlive = true;
            request.Headers.Add(HttpRequestHeader.Authorization, "Bearer " + AuthInfo.AccessToken);
            // The Entity and AppKey headers are both added only when EntityKey is non-blank.
            if (!string.IsNullOrWhiteSpace(EntityKey))
                request.Headers.Add("Entity", EntityKey);
            if (!string.IsNullOrWhiteSpace(EntityKey))
                request.Headers.Add("AppKey", AppKey);
            var memStream = new System.IO.MemoryStream();
            var boundarybytes = System.Text.Encoding.ASCII.GetBytes("\r\n--" + boundary + "\r\n");
            var endBoundaryBytes = System.Text.Encoding.ASCII.GetBytes("\r\n--" + boundary + "--");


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

            string headerTemplate = "Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"\r\nContent-Type: application/octet-stream\r\n\r\n";
            for (int i = 0; i < files.Length; i++)
            {
                UploadFile(files[i], memStream, boundarybytes, headerTemplate);
            }

            memStream.Write(endBoundaryBytes, 0, endBoundaryBytes.Length);
            // The length is known only after every part is written, which is why the body is
            // buffered instead of streamed.
            request.ContentLength = memStream.Length;

            using (Stream requestStream = request.GetRequestStream())
            {
                memStream.Position = 0;
                byte[] tempBuffer = new byte[memStream.Length];
                memStream.Read(tempBuffer, 0, tempBuffer.Length);
                memStream.Close();
                requestStream.Write(tempBuffer, 0, tempBuffer.Length);
            }

            using (var response = request.GetResponse())
            {
                Stream stream2 = response.GetResponseStream();
                StreamReader reader2 = new StreamReader(stream2);
                return reader2.ReadToEnd();
            }

        }

        /// <summary>
        /// Writes one file part: the boundary, a header carrying just the file name, then the
        /// content copied in 1 KB chunks.
        /// </summary>
        private static void UploadFile(string fileName, Stream memStream, byte[] boundarybytes, string headerTemplate)
        {
			bool temp = false;

			string headerfile = fileName;
            memStream.Write(boundarybytes, 0, boundarybytes.Length);
            string header = string.Format(headerTemplate, "qqfile", Alphaleonis.Win32.Filesystem.Path.GetFileName(headerfile));
            byte[] headerbytes = System.Text.Encoding.UTF8.GetBytes(header);
            memStream.Write(headerbytes, 0, headerbytes.Length);

			// Paths of 258 characters or more are first copied to a temporary file; that copy is
			// read and then deleted.
			if (fileName.Length >= 258)
			{
				string tempFile = Singleton<TempFileManager>.Instance.GetTempFileName();

				Alphaleonis.Win32.Filesystem.File.Copy(fileName, tempFile, true);
				fileName = tempFile;
				temp = true;
			}


			using (var fileStream = new System.IO.FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read))
            {
                byte[] buffer = new byte[1024];
                int bytesRead = 0;
                while ((bytesRead = fileStream.Read(buffer, 0, buffer.Length)) != 0)
                {
                    memStream.Write(buffer, 0, bytesRead);
                }
            }

			if (temp)
			{
				File.Delete(fileName);
			}
		}

        /// <summary>
        /// Streams the response body to location, creating or overwriting the file. Token refresh
        /// and headers are handled as in UploadFiles.
        /// </summary>
        public void DownloadFile(string url, string location)
        {
            RefreshToken(null);
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(ServerURL + url);
            request.Proxy = Proxy;
            request.Method = "GET";
            request.KeepAlive = true;
            request.Headers.Add(HttpRequestHeader.Authorization, "Bearer " + AuthInfo.AccessToken);
            if (!string.IsNullOrWhiteSpace(EntityKey))
                request.Headers.Add("Entity", EntityKey);
            if (!string.IsNullOrWhiteSpace(EntityKey))
                request.Headers.Add("AppKey", AppKey);
            using (var response = request.GetResponse())
            {
                Stream stream = response.GetResponseStream();
                using (FileStream writeStream = new FileStream(location, FileMode.Create))
                {
                    stream.CopyTo(writeStream);
                }
            }
        }

        /// <summary>
        /// Every base request passes through here, so the token is refreshed, when needed, before
        /// each call.
        /// </summary>
        protected override ApiResponse Send(HttpMethod httpMethod, Request request, bool isForStreamResponse = false)
        {
            RefreshToken(null);

            return base.Send(httpMethod, request, isForStreamResponse);
        }

        public Auth AuthInfo { get; private set; }

        /// <summary>
        /// Adds Entity only for a non-empty EntityKey, and Authorization only when an access token
        /// is stored, so requests made before login carry no bearer header.
        /// </summary>
        protected override void AddHeaders(System.Net.Http.Headers.HttpRequestHeaders headers)
        {
            base.AddHeaders(headers);

            if (!string.IsNullOrEmpty(EntityKey))
            {
                headers.Add("Entity", EntityKey);
            }

            if (!string.IsNullOrEmpty(AuthInfo.AccessToken))
            {
                headers.Add("Authorization", "Bearer " + AuthInfo.AccessToken);
            }
        }
        /// <summary>
        /// Sends a POST with the client's headers directly on WebClient and blocks on the result.
        /// The error callback given to ApiResponse resets AuthInfo first, then forwards to
        /// OnApiError if one was given.
        /// </summary>
        private ApiResponse CallAuthentication(Request request, EventHandler<ApiEventArgs> OnApiError)
        {
            HttpResponseMessage rep = null;
            using (var content = request.CreateHttpContent())
            {
                using (HttpRequestMessage msg = new HttpRequestMessage())
                {
                    msg.Content = content;
                    msg.Method = HttpMethod.Post;
                    msg.RequestUri = request.ComputedURI;

                    AddHeaders(msg.Headers);

                    rep = WebClient.SendAsync(msg).Result;
                    if (rep == null)
                    {
                        throw new Exception(string.Format("The request to {0} returned null", request.URL));
                    }
                }
            }

            return new ApiResponse(rep,
                (x, y) =>
                {
                    if (AuthInfo != null)
                    {
                        AuthInfo.Reset();
                    }

                    if (OnApiError != null)
                    {
                        OnApiError(x, y);
                    }
                }
            );
        }

        private void HandleOnAuthError(object sender, ApiEventArgs e)
        {
            AuthInfo.Reset();
        }
    }
}
