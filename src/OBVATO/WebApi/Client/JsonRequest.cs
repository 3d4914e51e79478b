/*
 * Sends a caller-supplied JSON string as the request body with content type application/json. The
 * string is neither validated nor serialized here. The URL and query string come from the Request
 * base class.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Text;

namespace OBVATO.WebApi.Client
{
    public class JsonRequest : Request
    {
        public const string c_JsonContentType = "application/json";

        #region Properties
        public string JsonBody { get; set; }
        #endregion

        #region Construtors
        public JsonRequest(string json)
        {
            this.JsonBody = json;
        }

        public JsonRequest(string url, string json)
            : base(url)
        {
            this.JsonBody = json;
        }

        public JsonRequest(string url, List<KeyValuePair<string, string>> queryValues, string json)
            : base(url, queryValues)
        {
            this.JsonBody = json;
        }
        #endregion

        #region Request class implementation
        public override HttpContent CreateHttpContent()
        {
            // StringContent adds a charset=utf-8 parameter to the content type; a null JsonBody
            // makes StringContent throw.
            return new StringContent(JsonBody, Encoding.UTF8, c_JsonContentType);
        }
        #endregion
    }
}
