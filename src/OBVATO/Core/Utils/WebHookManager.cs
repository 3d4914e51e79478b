/*
 * Posts an object as camel-case JSON to a web-hook URL, optionally signed with an HMAC-SHA256 of
 * the body. Without a background queue the call is made at once on the caller's thread. With one,
 * each call is queued as a job whose cancellation source is kept under a fresh GUID key in a
 * static dictionary shared by all instances. When the queue's token fires, CancelJob removes and
 * cancels that source, and a finished job removes its own entry. Errors are logged, not rethrown.
 */
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;
using System;
using System.Collections.Concurrent;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace OBVATO.Core.Utils
{
    public class WebHookManager : IWebHookManager
    {
        private const string c_SignatureHeaderName = "X-Webhook-Signature";
        /// <summary>
        /// Keyed by job GUID; entries live only while a queued job is pending or running.
        /// </summary>
        private static ConcurrentDictionary<string, CancellationTokenSource> m_CancellationTokenSources = new ConcurrentDictionary<string, CancellationTokenSource>();

        /// <summary>
        /// Created on first send and then reused for every request this instance makes.
        /// </summary>
        private Lazy<HttpClient> m_HttpClient = new Lazy<HttpClient>();
        private IBackgroundTaskQueue m_BackgoundTaskQueue;
        private Logger m_logger;

        public WebHookManager(IBackgroundTaskQueue backgroundTaskQueue = null)
        {
            m_BackgoundTaskQueue = backgroundTaskQueue;
        }

        public void SendWebHook(string Url, object data, string secretKey, string entityKey)
        {
            if (m_BackgoundTaskQueue == null)
            {
                // DoSendWebHook must manage its errors by itself
                DoSendWebHook(Url, data, secretKey, entityKey);
                return;
            }

            string jobKey = Guid.NewGuid().ToString();
            // Stored before queuing so that a cancellation arriving as soon as the job starts can
            // already find it.
            var cts = new CancellationTokenSource();
            m_CancellationTokenSources[jobKey] = cts;

            var jobToken = cts.Token;
            m_BackgoundTaskQueue.QueueBackgroundWorkItem(token =>
            {
                // Links the queue's token to this job, so cancelling it runs CancelJob. The
                // registration is disposed in finally so that it does not outlive the job.
                var registration = token.Register(() => CancelJob(jobKey));
                try
                {
                    // DoSendWebHook must manage its errors by itself
                    DoSendWebHook(Url, data, secretKey, entityKey, jobToken);
                    m_CancellationTokenSources.TryRemove(jobKey, out _);
                }
                finally
                {
                    registration.Dispose();
                }
            });
        }

        private void DoSendWebHook(string Url, object data, string secretKey, string entityKey, CancellationToken? cancellationToken = null)
        {
            using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, Url))
            {
                try
                {
                    // Default values are omitted and names are camel-cased, so a property named Id
                    // is sent as id.
                    string serializeObject = JsonConvert.SerializeObject(data,
                            new JsonSerializerSettings
                            {
                                DefaultValueHandling = DefaultValueHandling.Ignore,
                                Formatting = Formatting.None,
                                ContractResolver = new CamelCasePropertyNamesContractResolver()
                            }
                        );

                    FillRequest(request, serializeObject, secretKey);
                    // Blocks until the response arrives; a non-success status is logged together
                    // with the response body.
                    HttpResponseMessage responseMessage = m_HttpClient.Value.SendAsync(request).GetAwaiter().GetResult();
                    if (!responseMessage.IsSuccessStatusCode)
                    {
                        Log.Error($"Entity {entityKey}: Error while calling web hook {Url}. {responseMessage.StatusCode} {responseMessage.Content.ReadAsStringAsync().Result}");
                    }
                }
                catch (Exception ex)
                {
                    Log.Error(ex, $"Entity {entityKey}: Error while calling web hook {Url}. {ex.Message}");
                }
            }
        }

        /// <summary>
        /// Set HttpContent with serializedBody JSON.
        /// Optionnally puts X-Webhook-Signature header if secret is filled.
        /// </summary>
        /// <param name="request">Send headers and attach body to this HttpRequest</param>
        /// <param name="serializedBody"></param>
        /// <param name="secret"></param>
        private void FillRequest(HttpRequestMessage request, string serializedBody, string secret)
        {
            // An empty body leaves the request without content or signature, and the request is
            // still sent.
            if (string.IsNullOrWhiteSpace(serializedBody))
            {
                return;
            }

            request.Content = new StringContent(serializedBody, Encoding.UTF8, "application/json");
            // The signature is an HMAC-SHA256 keyed by the UTF-8 secret over the exact UTF-8 body
            // bytes sent. It is Base64-encoded into the header so the receiver can recompute it.
            if (!string.IsNullOrWhiteSpace(secret))
            {
                var secretBytes = Encoding.UTF8.GetBytes(secret);
                var company_ValueBytes = Encoding.UTF8.GetBytes(serializedBody);

                using (var hasher = new HMACSHA256(secretBytes))
                {
                    var hash = hasher.ComputeHash(company_ValueBytes);

                    var signature = Convert.ToBase64String(hash);
                    request.Headers.Add(c_SignatureHeaderName, signature);
                }
            }
        }

        private void CancelJob(string jobKey)
        {
            // Does nothing if the job has already finished and removed its entry.
            if(m_CancellationTokenSources.TryRemove(jobKey, out CancellationTokenSource cts))
            {
                cts.Cancel();
            }
        }

        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("WebHookManager");
                }
                return m_logger;
            }
        }
    }
}
