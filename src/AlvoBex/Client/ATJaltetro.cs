using System;
using System.Collections.Generic;
using System.IO;
using OBVATO.Core.BusinessTools;
using OBVATO.Utilities.Logging;
using OBVATO.WebApi.Client;
using Newtonsoft.Json;

namespace AlvoBex.Client
{
    /// <summary>
    /// Static helpers for the document endpoints. Each call checks the connection first, logs any
    /// exception, and returns null or false instead of throwing.
    /// </summary>
    public static class ATJaltetro
    {
        public const string c_JaltetroDocListURL = "api/documents/indexed";
        public const string c_JaltetroDocFiltersURL = "api/documents/indexed/filters";
        public const string c_JaltetroDocUploadURL = "api/documents/upload";
        public const string c_jaltetroDocDownloadURL = "api/documents/download-jaltetro-file/{0}";
        /// <summary>
        /// The same address serves both reading (GET in GetJaltetroDoc) and updating (POST in
        /// UpdateJaltetroDoc); {0} is the document id.
        /// </summary>
        public const string c_jaltetroDocEditURL = "api/document/{0}";
        public const string c_jaltetroFolderFlatList = "api/gdefolder/flat-list";
        /// <summary>
        /// {0} is the server-side public path and {1} is the file name part of the local
        /// destination path.
        /// </summary>
        public const string c_PublicDocDownloadURL = "api/documents/download/{0}/{1}/";
        public const string c_JaltetroDocSaveFilterURL = "api/documents/save-filters";

        private static Logger m_logger;

        /// <summary>
        /// The logger is created on first use, not when the type loads.
        /// </summary>
        private static Logger Log
        {
            get
            {
                if (m_logger == null) m_logger = Logger.GetLogger("AlvoBex.Client.ATJaltetro");
                return m_logger;
            }
        }

        /// <summary>
        /// Returns null when not connected or when the request or deserialization throws; the
        /// exception is logged.
        /// </summary>
        public static JaltetroDocViewModel GetJaltetroDoc(this AlvoBexClient api, int docId)
        {
            JaltetroDocViewModel doc = null;
            if (api.IsConnected())
            {
                try
                {
                    var req = new Request(string.Format(c_jaltetroDocEditURL, docId));
                    var result = api.Get(req);
                    doc = Newtonsoft.Json.JsonConvert.DeserializeObject<JaltetroDocViewModel>(result.Body);
                }
                catch (Exception e)
                {
                    Log.Exception(e);
                }
            }

            return doc;
        }

        /// <summary>
        /// Posts the whole form to the address built from form.Id. Returns the server's view of the
        /// document, or null on no connection or failure.
        /// </summary>
        public static JaltetroDocViewModel UpdateJaltetroDoc(this AlvoBexClient api, JaltetroDocForm form)
        {
            JaltetroDocViewModel doc = null;
            if (api.IsConnected())
            {
                try
                {
                    var req = new JsonRequest(string.Format(c_jaltetroDocEditURL, form.Id), JsonConvert.SerializeObject(form));
                    var result = api.Post(req);
                    doc = Newtonsoft.Json.JsonConvert.DeserializeObject<JaltetroDocViewModel>(result.Body);
                }
                catch (Exception e)
                {
                    Log.Exception(e);
                }
            }

            return doc;
        }

        /// <summary>
        /// Uploads the file stream to JALTETRO in chunks and links it to the given object.
        /// </summary>
        /// <param name="fileName">Name of the file to upload</param>
        /// <param name="objectClassId">Object class the file must be linked to</param>
        /// <param name="objectId">Object Id the file must be link to</param>
        /// <param name="fileStream">Content of the file to upload</param>
        /// <param name="savingMethod">How should the uploaded file be saved (new step or new version)</param>
        public static UploadResultViewModel UploadJaltetroDoc(this AlvoBexClient api, string fileName, int objectClassId, int objectId, Stream fileStream,
            string folder, JaltetroDocSavingMethod savingMethod = default(JaltetroDocSavingMethod), string jaltetroImportPath = null,
            DateTime? fileDate = default, string fakeFileName = null,
            bool doNotCheckObjectId = false, string comments = null)
        {
            // Chunk size is 1024 * 1024 * 8 = 8,388,608 bytes (8 MiB).
            var uploader = new DocumentUploader(1024 * 1024 * 8);
            return uploader.Upload(api, fileName, objectClassId, objectId, fileStream, folder, savingMethod, jaltetroImportPath, fileDate, fakeFileName,
                doNotCheckObjectId, comments);
        }

        /// <summary>
        /// This overload sends content for a document identified by id and key, using the same 8
        /// MiB chunk size.
        /// </summary>
        public static UploadResultViewModel UploadJaltetroDoc(this AlvoBexClient api, string jaltetroDocId, string jaltetroKey,
            Stream fileStream)
        {
            var uploader = new DocumentUploader(1024 * 1024 * 8);
            return uploader.Upload(api, jaltetroDocId, jaltetroKey, fileStream);
        }

        /// <summary>
        /// The result is File.Exists on the destination, so when not connected a file already at that
        /// path yields true; a failed request yields false.
        /// </summary>
        public static bool DownloadJaltetroDoc(this AlvoBexClient api, int jaltetroDocId, string destinationPath)
        {
            if (api.IsConnected())
            {
                try
                {
                    var req = new Request(string.Format(c_jaltetroDocDownloadURL, jaltetroDocId));
                    // Blocks on .Result. Any exception here is logged and the method returns
                    // false.
                    using (var readStream = api.Get(req, true).Response.Content.ReadAsStreamAsync().Result)
                    {
                        // FileMode.Create truncates any existing file at destinationPath.
                        using (Stream writeStream = new FileStream(destinationPath, FileMode.Create))
                        {
                            readStream.CopyTo(writeStream);
                        }
                    }
                }
                catch (Exception e)
                {
                    Log.Exception(e);
                    return false;
                }
            }

            return File.Exists(destinationPath);
        }

        /// <summary>
        /// Returns null, not an empty sequence, when not connected or on error.
        /// </summary>
        public static IEnumerable<FlatJaltetroFolderViewModel> GetAvailableFolders(AlvoBexClient api, JaltetroFolderListForm form)
        {
            IEnumerable<FlatJaltetroFolderViewModel> folders = null;
            if (api.IsConnected())
            {
                try
                {
                    var req = new JsonRequest(c_jaltetroFolderFlatList, JsonConvert.SerializeObject(form));
                    var result = api.Post(req);
                    folders = JsonConvert.DeserializeObject<IEnumerable<FlatJaltetroFolderViewModel>>(result.Body);
                }
                catch (Exception e)
                {
                    Log.Exception(e);
                }
            }

            return folders;
        }

        /// <summary>
        /// Only Path.GetFileName(destinationPath) goes into the URL. The result depends on file
        /// existence, as in DownloadJaltetroDoc.
        /// </summary>
        public static bool DownloadPublicDoc(AlvoBexClient api, string publicPath, string destinationPath)
        {
            if (api.IsConnected())
            {
                try
                {
                    var req = new Request(string.Format(c_PublicDocDownloadURL, publicPath, Path.GetFileName(destinationPath)));
                    using (var readStream = api.Get(req, true).Response.Content.ReadAsStreamAsync().Result)
                    {
                        using (Stream writeStream = new FileStream(destinationPath, FileMode.Create))
                        {
                            readStream.CopyTo(writeStream);
                        }
                    }
                }
                catch (Exception e)
                {
                    Log.Exception(e);
                    return false;
                }
            }

            return File.Exists(destinationPath);
        }


    }
}
