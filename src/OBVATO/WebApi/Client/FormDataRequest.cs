/*
 * Sends a dictionary as an application/x-www-form-urlencoded body; the URL and query string come
 * from the Request base class.
 */
using System.Collections.Generic;
using System.Net.Http;

namespace OBVATO.WebApi.Client
{
    public class FormDataRequest : Request
    {
        #region Properties
        public Dictionary<string, string> FormBody { get; set; }
        #endregion

        #region Construtors
        public FormDataRequest(Dictionary<string, string> form)
        {
            FormBody = form;
        }
        public FormDataRequest(string url, Dictionary<string, string> form)
            : base(url)
        {
            FormBody = form;
        }
        public FormDataRequest(string url, List<KeyValuePair<string, string>> queryValues, Dictionary<string, string> form)
            : base(url, queryValues)
        {
            FormBody = form;
        }
        #endregion

        #region Request class implementation
        public override HttpContent CreateHttpContent()
        {
            // Unlike the multipart upload, empty values are kept and sent as "key="; a null
            // FormBody makes FormUrlEncodedContent throw.
            return new FormUrlEncodedContent(FormBody);
        }
        #endregion
    }
}
