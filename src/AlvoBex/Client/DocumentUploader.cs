/*
 * Sends a file stream to api/documents/upload in parts cut by ChunkedStream. Each public Upload
 * overload builds a form-parameter dictionary and passes it to the private Upload, which posts the
 * parts in order. One overload names the target object by class and id; the other names an
 * existing document by id and key. If the client is disconnected, either overload returns null
 * without sending anything.
 */
using OBVATO.Utilities;
using OBVATO.WebApi.Client;
using OBVATO.Core.BusinessTools;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Globalization;

namespace AlvoBex.Client
{
    public class DocumentUploader
    {
        /// <summary>
        /// Default part size of 8,388,608, which is 8 × 1024 × 1024; the constructor accepts any
        /// other value and passes it unchanged to ChunkedStream.
        /// </summary>
        private const int c_defaultChunkSize = 8388608;

        private int _ChunkSize;

        public DocumentUploader(int chunkSize = c_defaultChunkSize)
        {
            _ChunkSize = chunkSize;
        }

        /// <summary>
        /// Optional keys are added only when set: a blank import path or fake file name, no date, a
        /// false validation flag or empty comments leave that key out of the form entirely.
        /// </summary>
        public UploadResultViewModel Upload(AlvoBexClient api, string fileName, int objectClassId, int objectId, Stream fileStream, string folder, JaltetroDocSavingMethod savingMethod = JaltetroDocSavingMethod.Auto, string jaltetroImportPath = null, DateTime? fileDate = null, string fakeFileName = null, bool doNotValidateObjectId = false, string comments = null)
        {
            UploadResultViewModel result = null;
            if (api.IsConnected())
            {
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("classId", objectClassId.ToString());
                parameters.Add("objectId", objectId.ToString());
                parameters.Add("qqPath", folder);
                parameters.Add("savingMethod", savingMethod.ToString());
                parameters.Add("qqFileName", fileName);
                if ( !String.IsNullOrWhiteSpace(jaltetroImportPath) )
                    parameters.Add("jaltetroImportPath", jaltetroImportPath);
                if (!String.IsNullOrWhiteSpace(fakeFileName))
                    parameters.Add("fakeFileName", fakeFileName);
                if (fileDate.HasValue)
                {
                    // Reading .DateTime back from a DateTimeOffset gives a value of unspecified
                    // kind, so the round-trip "O" string has seven fractional digits but no Z or
                    // offset suffix.
                    DateTimeOffset dto = new DateTimeOffset(fileDate.Value);
                    string fileDateString = dto.DateTime.ToString("O", CultureInfo.InvariantCulture); // O or o : round-trip pattern
                    parameters.Add("fileDate", fileDateString);
                }
                if (doNotValidateObjectId)
                    parameters.Add("doNotValidateObjectId", "1");

                if (!string.IsNullOrEmpty(comments))
                    parameters.Add("comments", comments);

                result = Upload(api, parameters, fileStream, fileName);
            }
            return result;
        }

        /// <summary>
        /// No file name is passed here, so the attachment goes out with a null name; any failure
        /// ends as null.
        /// </summary>
        public UploadResultViewModel Upload(AlvoBexClient api, string jaltetroDocId, string jaltetroKey, Stream fileStream)
        {
            UploadResultViewModel result = null;
            if (api.IsConnected())
            {
                try
                {
                    Dictionary<string, string> parameters = new Dictionary<string, string>();
                    parameters.Add("jaltetroDocId", jaltetroDocId);
                    parameters.Add("jaltetroDocKey", jaltetroKey);
                    result = Upload(api, parameters, fileStream);
                }
                catch { }
            }
            return result;
        }

        /// <summary>
        /// Every exception, whether network, stream or JSON, ends as a null return.
        /// </summary>
        private UploadResultViewModel Upload(AlvoBexClient api, Dictionary<string, string> parameters, Stream fileStream, string fileName = null)
        {
            UploadResultViewModel result = null;
            try
            {
                var chunkedStream = new ChunkedStream(fileStream, _ChunkSize);
                int numberOfParts = chunkedStream.GetNumberOfChunks();
                // A single GUID is made for a multi-part upload so that every part carries the
                // same qquuid; a one-part upload sends no part keys at all.
                string uuid = numberOfParts > 1 ? Guid.NewGuid().ToString() : string.Empty;
                int index = 0;
                Stream stream = null;
                // chunk stream
                do
                {
                    stream = chunkedStream.GetNextChunk();
                    if (stream != null)
                    {
                        var uploadAuth = new Attachment(fileName, null, stream);
                        if (numberOfParts > 1)
                        {
                            // Example: with three chunks, the requests carry qqtotalparts 3,
                            // qqpartindex 0, then 1, then 2, and one shared qquuid; the indexer
                            // overwrites these keys on the same dictionary for each part.
                            parameters["qqtotalparts"] = numberOfParts.ToString();
                            parameters["qqpartindex"] = index.ToString();
                            parameters["qquuid"] = uuid;
                        }
                        var request = new FileUploadRequest("api/documents/upload", uploadAuth)
                        {
                            FormBody = parameters
                        };
                        // Chunks go out one by one in order; a part that the server does not
                        // accept ends the upload with its reply.
                        var webResult = api.Post(request, false);

                        // The result is the reply to the last part sent; if the first GetNextChunk
                        // gives null, nothing is posted and null is returned.
                        result = Newtonsoft.Json.JsonConvert.DeserializeObject<UploadResultViewModel>(webResult.Body);
                        if (result?.Success != true) break;
                        index++;
                    }
                } while (stream != null);
            }
            catch { result = null; }
            return result;
        }
    }
}
