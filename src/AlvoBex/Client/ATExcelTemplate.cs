/*
 * Wraps the server calls for one Excel template. It reads, saves and deletes the template's
 * settings through one id-formatted route that differs only by HTTP verb. It also uploads the
 * content file as a multipart form and downloads a file by name to disk. Read, upload and download
 * catch their exceptions and return null, false or the path, while save and delete let exceptions
 * reach the caller. A lazily created logger records download failures only.
 */
using OBVATO.AuthenticationApi.Client;
using OBVATO.WebApi.Client;
using Newtonsoft.Json;
using System;
using OBVATO.Utilities.Logging;
using System.Collections.Generic;
using System.IO;
using OBVATO.Core.DataObjects;

namespace AlvoBex.Client
{
    public static class ATExcelTemplate
    {
        #region URLs constants

        public const string c_IndexedExcelTemplateListURL = "api/excel-template/list";
        public const string c_IndexedExcelTemplateFiltersURL = "api/excel-template/filters";
        public const string c_EditExcelTemplateURL = "api/excel-template/{0}";
        public const string c_EditExcelTemplateFileURL = "api/excel-template/update-file";
        public const string c_DownloadExcelTemplateUrl = "api/excel-template/download-file";

        #endregion

        #region Logs
        /// <summary>
        /// Backing field for Log; the logger is created on first access and reused after that.
        /// </summary>
        private static Logger m_logger;
        /// <summary>
        /// Default logger
        /// </summary>
        private static Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("AlvoBex.Client" + ".ATExcelTemplate");
                }
                return m_logger;
            }
        }
        #endregion

        /// <summary>
        /// Server call to get the template settings form (without the template content file)
        /// </summary>
        /// <param name="api"></param>
        /// <param name="templateId"></param>
        /// <returns></returns>
        public static ExcelTemplateViewModel GetTemplate(AlvoBexClient api, int templateId)
        {
            ExcelTemplateViewModel template = null;
            if (api.IsConnected())
            {
                try
                {
                    var detailsForm = new DetailsForm();
                    detailsForm.Id = templateId;
                    Request request = new Request(string.Format(c_EditExcelTemplateURL, templateId));

                    // A GET on the id route returns the settings, and any exception leaves
                    // template null.
                    var response = api.Get(request);
                    template = JsonConvert.DeserializeObject<ExcelTemplateViewModel>(response.Body);
                }
                catch { }
            }
            return template;

        }

        /// <summary>
        /// Server call to save the template settings
        /// </summary>
        /// <param name="api"></param>
        /// <param name="templateId"></param>
        /// <param name="form"></param>
        /// <returns></returns>
        public static ExcelTemplateViewModel SaveTemplate(AlvoBexClient api, int templateId, ExcelTemplateForm form)
        {
            ExcelTemplateViewModel template = null;
            // There is no try here, so a failed post or an unparsable body throws to the caller
            // instead of returning null.
            if (api.IsConnected())
            {
                // Uses the same id route as GetTemplate, but posts the form as JSON, and the
                // response body is read back as the template view model.
                JsonRequest request = new JsonRequest(string.Format(c_EditExcelTemplateURL, templateId), JsonConvert.SerializeObject(form));
                var response = api.Post(request);
                template = JsonConvert.DeserializeObject<ExcelTemplateViewModel>(response.Body);
            }
            return template;

        }

        /// <summary>
        /// Download an excel file
        /// </summary>
        /// <param name="api"></param>
        /// <param name="basePath"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static string DownloadExcelTemplateFile(AlvoBexClient api, string basePath, string fileName)
        {
            using (var methodLog = LoggerHelper.CreateMethodLogger(Log, "DownloadExcelTemplateFile"))
            {
                // The target path is computed first because it is returned whether or not a
                // download took place, including when not connected.
                var path = Path.Combine(basePath, fileName);
                if (api.IsConnected())
                {
                    try
                    {
                        DownloadBlocForm form = new DownloadBlocForm();
                        form.FileName = fileName;
                        var request = new JsonRequest(c_DownloadExcelTemplateUrl, JsonConvert.SerializeObject(form));
                        // The response content is read as a stream and blocked on with Result, so
                        // this call waits synchronously for the body.
                        using (Stream content = api.Post(request, true).Response.Content.ReadAsStreamAsync().Result)
                        {
                            // FileMode.Create overwrites any existing file at the path, so an
                            // earlier copy is replaced by the download.
                            using (Stream fStream = new FileStream(path, FileMode.Create))
                            {
                                content.CopyTo(fStream);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // The error message and target path are logged and then swallowed, and the
                        // caller still receives the path.
                        methodLog.Error(ex.Message);
                        methodLog.Error("file not found: " + path);
                    }

                }
                return path;
            }
        }

        /// <summary>
        /// Upload the template content file
        /// </summary>
        /// <param name="api"></param>
        /// <param name="templateId"></param>
        /// <param name="fileStream"></param>
        public static bool SaveExcelTemplateFile(this AlvoBexClient api, int templateId, Stream fileStream)
        {
            bool result = false;
            if (api.IsConnected())
            {
                try
                {
                    // The attachment is named with a fresh GUID string; the template id travels
                    // separately in the objectId form field.
                    Attachment attachment = new Attachment(Guid.NewGuid().ToString(), null, fileStream);
                    Dictionary<string, string> requestFormBody = new Dictionary<string, string>();
                    requestFormBody.Add("objectId", templateId.ToString());

                    FileUploadRequest request = new FileUploadRequest(c_EditExcelTemplateFileURL, attachment);
                    request.FormBody = requestFormBody;
                    var response = api.Post(request);
                    // The body is parsed as a JSON bool, and any exception, or no connection,
                    // leaves the result false.
                    result = JsonConvert.DeserializeObject<bool>(response.Body);
                }
                catch { }
            }
            return result;
        }

        /// <summary>
        /// Server call to delete the template
        /// </summary>
        /// <param name="api"></param>
        /// <param name="templateId"></param>
        /// <returns></returns>
        public static ExcelTemplateViewModel DeleteTemplate(AlvoBexClient api, int templateId)
        {
            ExcelTemplateViewModel template = null;
            if (api.IsConnected())
            {
                Request request = new Request(string.Format(c_EditExcelTemplateURL, templateId));
                // Same id route with the DELETE verb; with no catch, failures throw to the caller,
                // and the response is still parsed as a template view model.
                var response = api.Delete(request);
                template = JsonConvert.DeserializeObject<ExcelTemplateViewModel>(response.Body);

            }
            return template;
        }
    }
}
