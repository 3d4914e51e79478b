/*
 * Base request that holds a URL and an optional ordered list of query pairs. ComputedURL and
 * ComputedURI append the built query string. Subclasses override CreateHttpContent to supply a
 * body.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;

namespace OBVATO.WebApi.Client
{
    public class Request
    {
        #region Properties
        public List<KeyValuePair<string, string>> QueryValues { get; set; }
        public string URL { get; set; }
        #endregion

        #region Construtors
        public Request() { }

        public Request(string url)
        {
            this.URL = url;
        }

        public Request(string url, List<KeyValuePair<string, string>> queryValues)
        {
            this.URL = url;
            this.QueryValues = queryValues;
        }
        #endregion

        public string ComputedURL
        {
            get { return URL + Querystring; }
        }

        public Uri ComputedURI
        {
            // UriKind.Relative makes the constructor throw if URL plus the query string forms an
            // absolute URI.
            get { return new Uri(URL + Querystring, UriKind.Relative); }
        }

        #region Methods
        /// <summary>
        /// The base implementation returns null, meaning the request has no body.
        /// </summary>
        public virtual HttpContent CreateHttpContent()
        {
            return null;
        }
        #endregion

        public string Querystring
        {
            get 
            {
                // A null or empty list yields an empty string, with no question mark.
                if (QueryValues == null || !QueryValues.Any())
                    return "";

                string querystring = "?";
                KeyValuePair<string, string> last = QueryValues.Last();
                foreach (KeyValuePair<string, string> item in QueryValues)
                {
                    // Only values are escaped; keys are inserted as given, and a null value
                    // becomes an empty value.
                    querystring += item.Key + "=" + System.Uri.EscapeDataString(item.Value ?? "");
                    // Adds "&" between pairs. Example: [(a,"1"), (b,"x y")] gives "?a=1&b=x%20y".
                    if (!item.Equals(last))
                    {
                        querystring += "&";
                    }
                }
                return querystring;
            }
        }
    }
}
