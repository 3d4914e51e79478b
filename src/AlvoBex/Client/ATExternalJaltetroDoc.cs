/*
 * Sends external documents to the server in two ways. One call uploads the file plus its settings
 * as a multipart form and reads back an integer. The other asks the server to import a document by
 * id and ignores the reply.
 */
using OBVATO.WebApi.Client;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.IO;

namespace AlvoBex.Client
{
    public class ATExternalJaltetroDoc
    {
        #region URL's

        public const string c_SynchronizeExternalJaltetroDocURL = "api/externalgdedoc/synchronize";
        public const string c_TryImportExternalJaltetroDocURL = "api/externalgdedoc/try-import-gdedoc/{0}";

        #endregion

        #region Methods

        /// <summary>
        /// Upload an external document with its settings
        /// </summary>
        /// <param name="api"></param>
        /// <param name="jaltetroDoc"></param>
        /// <param name="filedata"></param>
        /// <returns></returns>
        public static int SynchronizeExternalJaltetroDoc(AlvoBexClient api, ExternalJaltetroDocViewModel jaltetroDoc, Stream filedata)
        {
            if (api.IsConnected())
            {
                // The file part is named with the view model's FileName, and the whole view model
                // also travels as JSON in the json-params form field.
                Attachment attach = new Attachment(jaltetroDoc.FileName, null, filedata);
                Dictionary<string, string> requestFormBody = new Dictionary<string, string>();

                requestFormBody.Add("json-params", JsonConvert.SerializeObject(jaltetroDoc));

                FileUploadRequest request = new FileUploadRequest(c_SynchronizeExternalJaltetroDocURL , attach);
                request.FormBody = requestFormBody;
                var response = api.Post(request);
                // No try surrounds the upload, so errors propagate; 0 is returned only when not
                // connected.
                return JsonConvert.DeserializeObject<int>(response.Body);
            }

            return 0;
        }

        /// <summary>
        /// Ask the server to try importing an external document
        /// </summary>
        /// <param name="api"></param>
        /// <param name="externalJaltetroDocId"></param>
        public static void TryImportJaltetroDoc(AlvoBexClient api, int externalJaltetroDocId)
        {
            // The try also covers the connection check, so any failure, including one inside
            // IsConnected, is silently ignored.
            try
            {
                if (api.IsConnected())
                {
                    // Posted with no body; the id is carried only in the route.
                    Request request = new Request(string.Format(c_TryImportExternalJaltetroDocURL,externalJaltetroDocId));
                    api.Post(request);
                }
            }
            catch
            {
            }
        }
        #endregion
    }
}
