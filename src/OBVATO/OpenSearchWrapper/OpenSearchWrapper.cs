/*
 * Sends AWS Signature Version 4 signed HTTP requests to an OpenSearch domain for bulk and
 * single-document indexing, SQL queries and a cluster health check. The constructor fixes the base
 * URL and reads credentials and region from app settings. Each call builds a request against that
 * base, signs it for the "es" service and sends it through one static HttpClient shared by every
 * instance. The synchronous methods go through Post, which waits on the async calls and reduces
 * the outcome to a success flag and a body. Failures are logged and not thrown.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

using Aws4RequestSigner;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;
using static System.Configuration.ConfigurationManager;


namespace OBVATO.OpenSearchWrapper
{
    public class OpenSearchWrapper
    {
        /// <summary>
        /// The service name that each request signature is scoped to, together with the region.
        /// </summary>
        private const string c_ServiceName = "es";
        private const  string c_BulkUrl = "_bulk";
        private const string c_SQLUrl = "_plugins/_sql";
        private const string c_DocUrl = "_doc";
        /// <summary>
        /// These values are checked only by the Debug.Assert in ProcessSQLQuery.
        /// </summary>
        private static readonly string[] c_SQLSupportedFormats = new string[] { "json", "csv", "raw" };

        /// <summary>
        /// Shared by all instances and calls; each request is signed on its own, so no per-client
        /// headers are set.
        /// </summary>
        private static readonly  HttpClient m_HttpClient = new HttpClient();

        private string m_domainUrl;
        private string m_AccessKey;
        private string m_SecretKey;
        private string m_region;

        private Logger m_logger;
        /// <summary>
        /// Creates the logger on first use and reuses it afterwards.
        /// </summary>
        private Logger Log => m_logger ?? (m_logger = Logger.GetLogger("OpenSearchWrapper"));

        public OpenSearchWrapper(string domainUrl)
        {
            Preconditions.Create()
                .Requires(!string.IsNullOrWhiteSpace(domainUrl), "The OpenSearch domain is undefined")
                .Check();

            m_domainUrl = domainUrl;
            if (m_domainUrl.EndsWith("/"))
            {
                m_domainUrl = m_domainUrl.RemoveTrailingChars('/');
            }

            // These values are read once at construction, and a missing key yields null.
            m_AccessKey = AppSettings["AWSAccessKey"];
            m_SecretKey = AppSettings["AWSSecretKey"];
            m_region = AppSettings["AWSRegion"]; // For example, "us-west-1";
        }


        /// <summary>
        /// The data is posted as-is to _bulk, so it must already be in newline-delimited bulk form.
        /// True reflects only the HTTP status, and response is null on failure.
        /// </summary>
        public bool AddDocuments(string data, out string response)
        {
            var tuple = Post(c_BulkUrl, data);
            response = tuple.Item2;
            return tuple.Item1;
        }

        public bool AddDocument(string indexName, string data)
        {
            // Posting to {index}/_doc lets OpenSearch assign the document id, and the response
            // body is discarded.
            var tuple = Post($"{indexName}/{c_DocUrl}", data);
            return tuple.Item1;
        }

        public bool AddDocument<T>(string indexName, T document)
        {
            // Default serializer settings keep the C# property casing, unlike the camel-cased SQL
            // body.
            return AddDocument(indexName, JsonConvert.SerializeObject(document));
        }

        public string ProcessSQLQuery(string query, string format = "json")
        {
            // The assert fires only in debug builds; release builds pass any format into the query
            // string.
            Debug.Assert(c_SQLSupportedFormats.Contains(format), $"Unsupported format: {format}");

            var postData = new SQLPostData { Query = query };
            // The camel-case resolver turns Query into "query", so the body reads {"query":"SELECT
            // ..."}.
            var tuple = Post($"{c_SQLUrl}?format={format}",
                JsonConvert.SerializeObject(postData, 
                    new JsonSerializerSettings() { ContractResolver = new CamelCasePropertyNamesContractResolver() }));
            // Returns null when the request fails or throws.
            return tuple.Item2;
        }

        // https://opensearch.org/docs/latest/api-reference/cluster-api/cluster-health
        public async Task<HealthResult> GetHealthAsync()
        {
            try
            {
                var getRequest = new HttpRequestMessage();
                getRequest.Method = HttpMethod.Get;
                getRequest.RequestUri = new Uri($"{m_domainUrl}/_cluster/health");

                var signer = new AWS4RequestSigner(m_AccessKey, m_SecretKey);
                // Unlike Post, this method awaits the signing and the send.
                getRequest = await signer.Sign(getRequest, c_ServiceName, m_region);

                var response = await m_HttpClient.SendAsync(getRequest);

                if (response.IsSuccessStatusCode)
                {
                    var result = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                    var healthResult = JsonConvert.DeserializeObject<HealthResult>(result);
                    return healthResult;
                }
                else
                {
                    Log.Error(response.ReasonPhrase);
                }
            }
            catch (Exception e)
            {
                Log.Error(e);
                // Do nothing; returned status will just indicate no success.
            }

            // Both the non-success branch and the exception path reach this line, so callers see a
            // failure as a "red" status with all counters at zero.
            return new HealthResult() { Status = "red" };
        }

        /// <summary>
        /// Item1 is true only for a 2xx status, and Item2 holds the body in that case and null
        /// otherwise.
        /// </summary>
        private Tuple<bool, string> Post(string relativeUrl, string data)
        {
            string responseData = null;
            bool status = false;

            try
            {
                var postRequest = new HttpRequestMessage();
                postRequest.Method = HttpMethod.Post;
                // The content is attached before signing because the signature covers the request
                // as it stands at Sign.
                postRequest.Content = new StringContent(data, Encoding.UTF8, "application/json");
                postRequest.RequestUri = new Uri($"{m_domainUrl}/{relativeUrl}");

                // A new signer is built for each call from the stored key pair.
                var signer = new AWS4RequestSigner(m_AccessKey, m_SecretKey);

                // Now we need to sign the request using the signature: which is based on all your aws details…
                postRequest = signer.Sign(postRequest, c_ServiceName, m_region).GetAwaiter().GetResult();

                // Blocks the calling thread until the response arrives.
                var response = m_HttpClient.SendAsync(postRequest).GetAwaiter().GetResult();

                if (response.IsSuccessStatusCode)
                {
                    status = true;
                    responseData = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                }
                else
                {
                    Log.Error(response.ReasonPhrase);
                }
            }
            catch (Exception e)
            {
                // Exceptions are logged here, including a malformed URL thrown by new Uri, and
                // status stays false.
                Log.Error(e);
                // Do nothing; returned status will just indicate no success.
            }

            return new Tuple<bool, string>(status, responseData);
        }

    }
}
