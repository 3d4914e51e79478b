// Stand-in for the phone service's client library (its request and response types): no registry serves
// it. Written from the calls in OBVATO.Core.BusinessConnect.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;

namespace OBVATO.Core.BusinessConnect
{
    /// <summary>A request to the service: a path below the server address and its query parameters.</summary>
    public class Request
    {
        public Request(string url, IEnumerable<KeyValuePair<string, string>> queryParams = null)
        {
            Url = url;
            QueryParams = queryParams == null ? new List<KeyValuePair<string, string>>() : queryParams.ToList();
        }

        public string Url { get; private set; }

        public List<KeyValuePair<string, string>> QueryParams { get; private set; }

        /// <summary>The path with its parameters URL-encoded, e.g. "/a?syncType=FSync&amp;recordCount=250".</summary>
        public string GetUrl()
        {
            if (QueryParams.Count == 0)
                return Url;
            string query = String.Join("&", QueryParams.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value ?? String.Empty)));
            return Url + (Url.Contains("?") ? "&" : "?") + query;
        }
    }

    /// <summary>The answer of the service to one request.</summary>
    public class ApiResponse
    {
        private string m_body;

        public ApiResponse(HttpResponseMessage response, HttpRequestMessage request)
        {
            Response = response;
            Request = request;
        }

        public HttpResponseMessage Response { get; private set; }

        public HttpRequestMessage Request { get; private set; }

        public bool OK
        {
            get { return Response.IsSuccessStatusCode; }
        }

        /// <summary>The body as text, read once.</summary>
        public string Body
        {
            get
            {
                if (m_body == null)
                    m_body = Response.Content == null ? String.Empty : Response.Content.ReadAsStringAsync().Result;
                return m_body;
            }
        }

        public bool IsJson()
        {
            var contentType = Response.Content?.Headers.ContentType;
            return contentType != null && contentType.MediaType != null && contentType.MediaType.EndsWith("json", StringComparison.OrdinalIgnoreCase);
        }
    }

    /// <summary>Thrown when the service answers with an error status.</summary>
    public class ApiException : Exception
    {
        public ApiException(ApiResponse response)
            : base(String.Format("{0} {1}: {2}", (int)response.Response.StatusCode, response.Response.ReasonPhrase, response.Body))
        {
            Response = response;
        }

        public ApiResponse Response { get; private set; }
    }
}
