/*
 * Wraps an HttpResponseMessage and, during construction, decides whether the status is a success.
 * On failure it either reports to an optional handler or throws ApiException. Body, Json and
 * ErrorModel read the content on each access: every Body read calls ReadAsStringAsync again, and
 * Json reparses Body. Attachment holds a file for upload as either a byte array or a stream, with
 * a fallback name and content type.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;

using Newtonsoft.Json.Linq;

namespace OBVATO.WebApi.Client
{
    public class ApiResponse : HttpHeaders
    {
        /// <summary>
        /// Status is set before the OK check because OK derives from it. A 2xx status returns at
        /// once. On failure with a handler, the handler is raised with the request message as
        /// sender and nothing is thrown. With no handler, ApiException is thrown from the
        /// constructor, so the caller never receives the object.
        /// </summary>
        public ApiResponse(HttpResponseMessage response, EventHandler<ApiEventArgs> OnApiError)
        {
            Response = response;
            Status = Convert.ToInt32(response.StatusCode);

            if (OK) return;

            if (OnApiError != null) { OnApiError(Request, new ApiEventArgs(this)); return; }

            throw new ApiException(Error, this);
        }

        public HttpContentHeaders Headers
        {
            get { return Response.Content != null ? Response.Content.Headers : null; }
        }

        #region Properties
        public HttpResponseMessage Response { get; private set; }
        public HttpRequestMessage Request { get { return Response.RequestMessage; } }
        #endregion

        #region Body
        public string Body
        {
            // Blocks on ReadAsStringAsync through .Result; returns null when the response has no
            // content.
            get { return Response.Content != null ? Response.Content.ReadAsStringAsync().Result : null;  }
        }
        #endregion

        #region OK
        public bool OK
        {
            // Example: 200 and 204 count as OK; 301 and 404 do not.
            get { return Status >= 200 && Status < 300; }
        }
        #endregion

        #region Json

        public JObject Json
        {
            // Parsed only when the content media type is exactly application/json; JObject.Parse
            // throws if the body is JSON but not an object, for example an array.
            get { return !IsJson() ? null : JObject.Parse(Body); }
        }

        public bool IsJson()
        {
            return IsContentType(@"application/json");
        }
        #endregion

        #region Status
        public int Status { get; private set; }
        #endregion

        #region Error
        public string Error
        {
            // The status enum is formatted by name, so a 404 gives "HTTP Status Code: NotFound".
            get { return OK ? null : string.Format("HTTP Status Code: {0}", Response.StatusCode); }
        }
        #endregion

        #region ErrorModel
        public ErrorViewModel ErrorModel
        {
            get
            {
                // Json is evaluated twice here, so for a failed JSON response the body is read and
                // parsed twice.
                if (!OK && Json != null)
                {
                    return Json.ToObject<ErrorViewModel>();
                }
                return null;
            }
        }
        #endregion

        private bool IsContentType(string contentType)
        {
            if (Headers.ContentType == null) return false;
            // Compares only the media type, so parameters such as charset do not affect the match.
            return Headers.ContentType.MediaType == contentType;
        }
    }

    /// <summary>
    /// Only one of Stream or ByteArray is set, depending on which constructor was used; the other
    /// stays null.
    /// </summary>
    public class Attachment
    {
        private string fileName;
        private string contentType;

        public System.IO.Stream Stream { get; private set; }
        public byte[] ByteArray { get; private set; }


        public Attachment(string fileName, string contentType, byte[] byteArray)
        {
            this.fileName = fileName;
            this.contentType = contentType;
            this.ByteArray = byteArray;
        }

        public Attachment(string fileName, string contentType, System.IO.Stream stream)
        {
            this.fileName = fileName;
            this.contentType = contentType;
            this.Stream = stream;
        }

        public string FileName { 
            get
            {
                // A null or empty name falls back to "file".
                if (string.IsNullOrEmpty(fileName)) return "file";
                return fileName;
            }
        }

        public string ContentType
        {
            get
            {
                // Falls back to the generic binary type when no content type was given.
                if (string.IsNullOrEmpty(contentType)) return "application/octet-stream";
                return contentType;
            }
        }
    }
}
