/*
 * Builds a multipart/form-data body for a file upload. Each non-empty FormBody entry becomes a
 * UTF-8 text part named by its key, and the Attachment becomes a part named qqfile. The constants
 * are form field names that callers can use as FormBody keys; this class does not read any of them
 * itself. The URL and query string come from the Request base class.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;

namespace OBVATO.WebApi.Client
{
    public class FileUploadRequest : Request
    {
        #region Fields
        /// <summary>
        /// Form field name constants for use as FormBody keys; none of them is referenced inside
        /// this class.
        /// </summary>
        public const string c_FormClassId = "classId";
        public const string c_FormObjectId = "objectId";
        public const string c_FormSavingMethod = "savingMethod";
        public const string c_FormFileFolderPath = "qqPath";
        public const string c_FormFileName = "qqFileName";
        public const string c_JaltetroImportPath = "jaltetroImportPath";
        public const string c_FakeFileName = "fakeFileName";
        public const string c_JaltetroDocId = "jaltetroDocId";
        public const string c_JaltetroDocKey = "jaltetroDocKey";
        public const string c_Comments = "comments";
        public const string c_JsonParams = "json-params";
        public const string c_FormFileDate = "fileDate";
        public const string c_TotalParts = "qqtotalparts";
        public const string c_PartIndex = "qqpartindex";
        public const string c_FileUUID = "qquuid";
        public const string c_FormDoNotValidateObjectId = "doNotValidateObjectId";
        #endregion

        #region Properties
        public Attachment File { get; set; }
        /// <summary>
        /// Optional; when null, only the file part is sent.
        /// </summary>
        public Dictionary<string, string> FormBody { get; set; }
        #endregion

        #region Construtors
        public FileUploadRequest(Attachment file)
        {
            this.File = file;
        }

        public FileUploadRequest(string url, Attachment file)
            : base(url)
        {
            this.File = file;
        }

        public FileUploadRequest(string url, List<KeyValuePair<string, string>> queryValues, Attachment file)
            : base(url, queryValues)
        {
            this.File = file;
        }
        #endregion

        #region Request class implementation
        public override HttpContent CreateHttpContent()
        {
            #region Prepare request
            MultipartFormDataContent content = new MultipartFormDataContent();
            // Changes only the media type; the boundary parameter already set by
            // MultipartFormDataContent is kept.
            content.Headers.ContentType.MediaType = "multipart/form-data";
            if (FormBody != null)
            {
                // Entries with null or empty values are skipped, so such a field is absent from
                // the body rather than sent blank.
                foreach (var item in FormBody.Where(x => !string.IsNullOrEmpty(x.Value)))
                {
                    StringContent strContent = new StringContent(item.Value, Encoding.UTF8);
                    strContent.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data")
                    {
                        Name = item.Key
                    };
                    content.Add(strContent);
                }
            }

            if (File != null)
            {
                HttpContent fileStreamContent = null;
                // Stream takes precedence when both are set; when neither is set, ByteArrayContent
                // receives null and throws ArgumentNullException.
                if (File.Stream != null)
                { 
                    fileStreamContent = new StreamContent(File.Stream);
                }
                else
                { 
                    fileStreamContent = new ByteArrayContent(File.ByteArray);
                }
                // The part is always named qqfile, whatever the field constants say; FileName
                // falls back to "file" when empty.
                fileStreamContent.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data")
                {
                    Name = "qqfile",
                    FileName = File.FileName
                };
                // Uses the attachment's content type, or application/octet-stream when none was
                // given.
                fileStreamContent.Headers.ContentType = new MediaTypeHeaderValue(File.ContentType);

                content.Add(fileStreamContent);
            }
            #endregion

            return content;
        }
        #endregion
    }
}
