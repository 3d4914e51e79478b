using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using Newtonsoft.Json;

namespace OBVATO.WebApi.Client
{
    /// <summary>
    /// Wraps an HttpClient that is rebuilt whenever ServerURL or Proxy changes. Dispose releases
    /// the current client.
    /// </summary>
    public class WebAPIClient : IDisposable
    {
        #region Local data
        private bool _disposed = false;
        private string m_ServerURL;
        private IWebProxy m_Proxy;
        private ManualResetEvent m_PauseResumeEvent = null;
        #endregion

        #region Constructor & Destructor
        public WebAPIClient(string serverUrl = null)
        {
            // Taken from the UI culture at construction, e.g. "en"; it can be changed or cleared
            // afterwards.
            this.LanguageCode = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
            // With no URL no client is created and IsConnected returns false until ServerURL is
            // set.
            if (!string.IsNullOrEmpty(serverUrl))
            {
                this.ServerURL = serverUrl;
            }
        }

        ~WebAPIClient()
        {
            this.Dispose(false);
        }
        #endregion

        #region Public methods
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
                return;
            if (WebClient != null)
                WebClient.Dispose();
            if (m_PauseResumeEvent != null)
                m_PauseResumeEvent.Dispose();
            _disposed = true;
        }

        public virtual bool IsConnected()
        {
            return WebClient != null;
        }

        public ApiResponse Get(Request request, bool isForStreamResponse = false)
        {
            return Send(HttpMethod.Get, request, isForStreamResponse);
        }

        public ApiResponse Post(Request request, bool isForStreamResponse = false)
        {
            return Send(HttpMethod.Post, request, isForStreamResponse);
        }

        public ApiResponse Delete(Request request)
        {
            return Send(HttpMethod.Delete, request);
        }

        public ApiResponse Put(Request request)
        {
            return Send(HttpMethod.Put, request);
        }

        public ApiResponse Patch(Request request)
        {
            return Send(new HttpMethod("PATCH"), request);
        }

        public void DownloadFile(Request request, string location)
        {
            // The request must be a HttpWebRequest, not HttpClient | WebClient
            // HttpClient doesn't return the ResponseStream on its response object (!?)
            // and WebClient returns the entire response instead of the result as a stream!
            string url = this.ServerURL + request.ComputedURL;
            // The URL is ServerURL and ComputedURL joined as text. The proxy and the Language and
            // AppKey headers are applied here; AddHeaders is not called.
            HttpWebRequest req = HttpWebRequest.Create(url) as HttpWebRequest;
            req.Proxy = this.Proxy;
            req.Method = "GET";
            req.KeepAlive = true;
            if (!string.IsNullOrEmpty(this.LanguageCode))
            {
                req.Headers.Add("Language", this.LanguageCode);
            }
            if (!string.IsNullOrEmpty(this.AppKey))
            {
                req.Headers.Add("AppKey", this.AppKey);
            }
            
            using (WebResponse response = req.GetResponse())
            {
                Stream source = response.GetResponseStream();
                // FileMode.Create overwrites an existing file at location.
                using (FileStream fDest = new FileStream(location, FileMode.Create))
                {
                    source.CopyTo(fDest);
                }
            }
        }

        public void DownloadFileUsingPost(JsonRequest request, string location)
        {
            // The request must be a HttpWebRequest, not HttpClient | WebClient.
            // HttpClient doesn't return the ResponseStream on its response object (!?)
            // and WebClient returns the entire response instead of the result as a stream!
            string url = this.ServerURL + request.ComputedURL;
            HttpWebRequest req = HttpWebRequest.Create(url) as HttpWebRequest;
            req.Proxy = this.Proxy;
            req.Method = "POST";
            req.KeepAlive = true;
            req.ContentType = "application/json";
            if (!string.IsNullOrEmpty(this.LanguageCode))
            {
                req.Headers.Add("Language", this.LanguageCode);
            }
            if (!string.IsNullOrEmpty(this.AppKey))
            {
                req.Headers.Add("AppKey", this.AppKey);
            }

            byte[] rawBody = System.Text.Encoding.UTF8.GetBytes(request.JsonBody);
            // ContentLength is the UTF-8 byte count, not the character count: "é" is one character
            // but two bytes.
            req.ContentLength = rawBody.Length;

            using (Stream reqStream = req.GetRequestStream())
            {
                reqStream.Write(rawBody, 0, rawBody.Length);
                
                using (WebResponse response = req.GetResponse())
                {
                    Stream source = response.GetResponseStream();
                    using (FileStream fDest = new FileStream(location, FileMode.Create))
                    {
                        source.CopyTo(fDest);
                    }
                }
            }
        }
        #endregion

        #region Events raising & handling
        public event EventHandler<ApiEventArgs> OnApiError;
        #endregion

        #region Properties
        public string ServerURL
        {
            get { return m_ServerURL; }
            set
            {
                if (m_ServerURL != value)
                {
                    m_ServerURL = value;
                    // The client is rebuilt only on an actual change; assigning the same URL keeps
                    // the existing client.
                    CreateWebClient();
                }
            }
        }

        /// <summary>
        /// When the API response depends on the desired language of a user or it's useful for
        /// logging purposes, LanguageCode defines the desired language of responses.
        /// If it's defined it will be added as value of the HTTP header of each request.
        /// </summary>
        public string LanguageCode { get; set; }
        
        /// <summary>
        /// When AppKey has a value, it will always be added for each request as the value of
        /// the 'AppKey' HTTP header. In other words, each API call will be made on behalf of
        /// an application.
        /// </summary>
        public virtual string AppKey { get; set; }

        public IWebProxy Proxy
        {
            get
            {
                // Assigning null makes the next read fall back to the system proxy again, with the
                // default network credentials.
                if (m_Proxy == null)
                {
                    // We want a non-null value for the proxy
                    m_Proxy = WebRequest.GetSystemWebProxy();
                    if (m_Proxy != null)
                    {
                        m_Proxy.Credentials = CredentialCache.DefaultNetworkCredentials;
                    }
                }

                return m_Proxy;
            }
            set
            {
                if (m_Proxy != value)
                {
                    m_Proxy = value;
                    // Without a client there is nothing to rebuild; the next CreateWebClient picks
                    // up the new proxy.
                    if (WebClient != null) // means it's pointing to a valid enpoint
                    {
                        CreateWebClient();
                    }
                }
            }
        }
        #endregion

        #region Protected methods
        /// <summary>
        /// Waits first if a pause is pending, then sends with the headers from AddHeaders.
        /// </summary>
        protected virtual ApiResponse Send(HttpMethod httpMethod, Request request, bool isForStreamResponse = false)
        {
            if (NeedToPause)
            {
                WaitForResume();
            }

            HttpResponseMessage response = null;
            using (HttpContent content = request.CreateHttpContent())
            {
                using (HttpRequestMessage req = new HttpRequestMessage())
                {
                    req.Content = content;
                    req.Method = httpMethod;
                    req.RequestUri = request.ComputedURI;

                    AddHeaders(req.Headers);
                    
                    // Blocks until the response arrives. With ResponseHeadersRead the body is left
                    // unread for the caller to stream; otherwise the whole body is buffered before
                    // returning.
                    response = WebClient.SendAsync(req, isForStreamResponse ? HttpCompletionOption.ResponseHeadersRead : HttpCompletionOption.ResponseContentRead).Result;
                    if (response == null)
                    {
                        // A null response is turned into an exception naming the request URL.
                        throw new Exception(string.Format("The request to {0} returned null", request.URL));
                    }
                }
            }

            return new ApiResponse(response, HandleOnApiError);
        }

        /// <summary>
        /// Descendant classes could override this method in case they need different handling of errors
        /// </summary>
        protected virtual void HandleOnApiError(object sender, ApiEventArgs e)
        {
            if (this.OnApiError != null)
            {
                this.OnApiError(sender, e);
            }

            //Ensure the stream is fully read
            var result = ((e.Response.Response != null) && (e.Response.Response.Content != null)) ? e.Response.Response.Content.ReadAsByteArrayAsync().Result : null;

            // Always throws after subscribers have run, so an OnApiError handler is notified but
            // cannot stop the exception.
            throw new ApiException(e.Response.Error, e.Response);
        }

        /// <summary>
        /// Descendant classes could override this method when they need to add different headers
        /// For example: for web sites, an Authorization Base-64 encoded string
        /// </summary>
        protected virtual void AddHeaders(HttpRequestHeaders headers)
        {
            if (!string.IsNullOrEmpty(this.LanguageCode))
            {
                headers.Add("Language", this.LanguageCode);
            }
            if (!string.IsNullOrEmpty(this.AppKey))
            {
                headers.Add("AppKey", this.AppKey);
            }
        }

        /// <summary>
        /// Creates WebClient for each ServerURL change
        /// </summary>
        protected virtual void CreateWebClient()
        {
            if (WebClient != null)
            {
                WebClient.Dispose();
            }
            var handler = new HttpClientHandler
            {
                Proxy = this.Proxy,
                AllowAutoRedirect = false
            };
            // Passing true makes the handler get disposed along with the client.
            this.WebClient = new HttpClient(handler, true);

            //Set enpoint if required
            if (!string.IsNullOrEmpty(m_ServerURL))
            {
                this.WebClient.BaseAddress = new Uri(m_ServerURL);
            }            
            this.WebClient.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));            
            // The timeout is read only when the client is built, so a changed setting applies
            // after the next ServerURL or Proxy change.
            this.WebClient.Timeout = this.GetTimeOut();
        }

        protected void DoPause()
        {
            // A fresh unsignalled event per pause. Only Send checks it, before sending, so
            // requests already in flight and the file downloads are not held.
            m_PauseResumeEvent = new ManualResetEvent(false);
            NeedToPause = true;
        }

        protected void DoResume()
        {
            // Resume without a prior pause does nothing.
            if (m_PauseResumeEvent != null)
            {
                NeedToPause = false;
                m_PauseResumeEvent.Set();
            }
        }
        #endregion

        #region Protected properties
        protected HttpClient WebClient { get; set; }
        #endregion

        #region Private methods
        protected TimeSpan GetTimeOut()

        {
            // Default when the setting is absent or unusable. "WebClientTimeOut" is in seconds:
            // "30" gives 30 s, "-1" gives no timeout, and "0", "-5" or "abc" fall back to 10
            // minutes.
            TimeSpan infiniteTimeOut = TimeSpan.FromMinutes(10);

            string appTimeOut = System.Configuration.ConfigurationManager.AppSettings["WebClientTimeOut"];
            if (!string.IsNullOrEmpty(appTimeOut))
            {
                if (appTimeOut == "-1")
                {
                    return Timeout.InfiniteTimeSpan;
                }

                int iAppTimeOut;
                if (int.TryParse(appTimeOut, out iAppTimeOut) && iAppTimeOut > 0)
                {
                    infiniteTimeOut = TimeSpan.FromSeconds(iAppTimeOut);
                }
            }

            return infiniteTimeOut;
        }

        protected bool NeedToPause { get; private set; }

        private void WaitForResume()
        {
            ManualResetEvent pauseEvent = m_PauseResumeEvent;
            if (pauseEvent != null)
            {
                pauseEvent.WaitOne();
                // After the wait the event is dropped, so a later DoPause starts from a new one.
                Interlocked.CompareExchange(ref m_PauseResumeEvent, null, pauseEvent);
            }
        }
        #endregion

    }
}
