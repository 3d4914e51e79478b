/*
 * Exposes the document-generation back end as static methods. Each method builds a Request,
 * JsonRequest or FileUploadRequest for one URL constant, sends it through AlvoBexClient, and
 * deserializes the body with Newtonsoft. Templates and plural forms are read, saved and deleted by
 * id. ParseBlocFiles collects file paths from nested content trees, and DownloadBloc fetches those
 * files into a local cache. Object text values and merge-field lookup lists go through the
 * fusion-word endpoints. The only shared state is the lazily created logger, used by DownloadBloc
 * and the three object text value methods. Error handling differs: most methods swallow
 * exceptions, while the template and plural form save and delete calls let them propagate.
 */
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;
using OBVATO.WebApi.Client;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Response = OBVATO.WebApi.Client.ApiResponse;

namespace AlvoBex.Client
{
    /// <summary>
    /// Static wrappers over the back-end template, plural form, merge-field and object text value
    /// endpoints. Every call first checks api.IsConnected() and returns a default (null, false,
    /// empty string or empty list) when disconnected.
    /// </summary>
    public static class ATDocGenerator
    {
        #region URLs

        /// <summary>
        /// GetAvailablePapers passes the list URL to ATList.GetList together with a
        /// DocContentListForm.
        /// </summary>
        public const string c_IndexedDocContentListURL = "api/templates/list";
        public const string c_IndexedDocContentFiltersURL = "api/templates/filters";

        /// <summary>
        /// {0} takes the template id. SaveTemplate posts to this path and DeleteTemplate sends
        /// DELETE to it, so id 5 gives "api/templates/5" for both.
        /// </summary>
        public const string c_EditTemplateURL = "api/templates/{0}";
        /// <summary>
        /// Target of the multipart upload in SaveTemplateFile. The template id travels in the form
        /// body here, not in the path.
        /// </summary>
        public const string c_EditTemplateFileURL = "api/templates/update-file";

        /// <summary>
        /// GetConfig reads this with a plain GET and no parameters.
        /// </summary>
        public const string c_ValriRioConfigURL = "api/templates/config";

        /// <summary>
        /// Both tutorial endpoints receive a POSTed ContentBaseForm, filled with different fields
        /// by GetTutorialURL and GetIsAllowedTutorial.
        /// </summary>
        public const string c_DocContentTutorialURL = "api/templates/tutorial-url";
        public const string c_DocContentIsAllowedTutorialURL = "api/templates/is-allowed-tutorial-url";

        public const string c_PluralFormListURL = "api/pluralforms/list";
        public const string c_PluralFormFiltersURL = "api/pluralforms/filters";
        /// <summary>
        /// GetPluralForm, SavePluralForm and DeletePluralForm share this path. Only the HTTP verb
        /// differs: GET, POST and DELETE.
        /// </summary>
        public const string c_PluralFormURL = "api/pluralforms/{0}";

        /// <summary>
        /// GetTemplate reaches this endpoint with a POST that carries a DetailsForm, not with a
        /// GET.
        /// </summary>
        public const string c_DocContentDetailURL = "api/fusion-word/get-template";

        public const string c_GetFieldsUrl = "api/fusion-word/get-fields";
        public const string c_GetQuestionsUrl = "api/fusion-word/get-questions";
        public const string c_GetBlocsUrl = "api/fusion-word/get-blocs";
        public const string c_GetAccordsUrl = "api/fusion-word/get-accords";
        public const string c_GetFusionRepeatersUrl = "api/fusion-word/get-repeaters";
        /// <summary>
        /// DownloadBloc reads this endpoint's reply as a raw stream and does not deserialize it as
        /// JSON.
        /// </summary>
        public const string c_DownloadBlocsUrl = "api/fusion-word/download-bloc-file";
        public const string c_FusionFlowDocumentUrl = "api/fusion-word/fuse-flow-document";
        public const string c_FusionTextUrl = "api/fusion-word/fuse-text";

        /// <summary>
        /// All three object text value endpoints take an ObjectTextValueForm keyed by content text
        /// id, object class id and object id. Only the save request also fills Value.
        /// </summary>
        public const string c_LoadObjectTextValueUrl = "api/fusion-word/object-text-value/load";
        public const string c_SaveObjectTextValueUrl = "api/fusion-word/object-text-value/save";
        public const string c_DeleteObjectTextValueUrl = "api/fusion-word/object-text-value/delete";

        /// <summary>
        /// The list loaders near the end read these lookup endpoints with GET. Text-accord,
        /// corpo-function and accord-exist receive one query parameter; the others receive none.
        /// </summary>
        public const string c_GetListFieldsUrl = "api/fusion-word/list-fields";
        public const string c_GetListIdnumbersUrl = "api/fusion-word/list-idnumbers";
        public const string c_GetListIntervenorsUrl = "api/fusion-word/list-intervenors";
        public const string c_GetListIntervenorRelationsUrl = "api/fusion-word/list-intervenor-relations";
        public const string c_GetListContactsUrl = "api/fusion-word/list-contacts";
        public const string c_GetListTextAccordUrl = "api/fusion-word/list-text-accords";
        public const string c_AccordExistsUrl = "api/fusion-word/accord-exist";
        public const string c_GetListFieldsAccordUrl = "api/fusion-word/list-fields-accord";
        public const string c_GetListCorpoActorTitleUrl = "api/fusion-word/list-corpo-title";
        public const string c_GetListCorpoActorFunctionUrl = "api/fusion-word/list-corpo-function";
        public const string c_GetListMatterCustomKeyUrl = "api/fusion-word/list-matter-custom-key";
        public const string c_GetListMatterCustomTableKeyUrl = "api/fusion-word/list-matter-custom-table-key";


        #endregion

        /// <summary>
        /// Backing field for Log. It stays null until a logging method first reads Log.
        /// </summary>
        static Logger m_logger;

        /// <summary>
        /// API Get
        /// </summary>
        public static ValriRioConfigViewModel GetConfig(AlvoBexClient api)
        {
            // Returned unchanged when disconnected, or when the request or the deserialization
            // throws.
            ValriRioConfigViewModel aConfig = null;

            if (api.IsConnected())
            {
                try
                {
                    Request aRequest = new Request(c_ValriRioConfigURL);

                    Response aResponse = api.Get(aRequest);

                    aConfig = JsonConvert.DeserializeObject<ValriRioConfigViewModel>(aResponse.Body);
                }
                catch
                {
                }
            }

            return aConfig;
        }

        /// <summary>
        /// API Post
        /// </summary>
        public static string GetTutorialURL(AlvoBexClient api, int templateId, string library, string tutorialHelpId)
        {
            string aResponse = null;

            if (api.IsConnected())
            {
                try
                {
                    // Only Id, Library and TutorialHelpId are set. Every other ContentBaseForm
                    // member is serialized with its default value.
                    ContentBaseForm aRequestForm = new ContentBaseForm();
                    aRequestForm.Id = templateId;
                    aRequestForm.Library = library;
                    aRequestForm.TutorialHelpId = tutorialHelpId;

                    JsonRequest aRequest = new JsonRequest(c_DocContentTutorialURL, JsonConvert.SerializeObject(aRequestForm));

                    Response aApiResponse = api.Post(aRequest);

                    // The body is read as a JSON string value. If this line or the Post throws,
                    // aResponse keeps its initial null.
                    aResponse = JsonConvert.DeserializeObject<string>(aApiResponse.Body);
                }
                catch
                {
                }
            }

            return aResponse;
        }

        /// <summary>
        /// API Post
        /// </summary>
        public static bool GetIsAllowedTutorial(AlvoBexClient api, string licenseCode, string tutorialHelpId)
        {
            bool aResponse = false;

            if (api.IsConnected())
            {
                try
                {
                    // Only LicenseCode and TutorialHelpId are set here, so the form's Id stays at
                    // its default. GetTutorialURL does the reverse and sends the template id
                    // instead of the license code.
                    ContentBaseForm aRequestForm = new ContentBaseForm();
                    aRequestForm.LicenseCode = licenseCode;
                    aRequestForm.TutorialHelpId = tutorialHelpId;

                    JsonRequest aRequest = new JsonRequest(c_DocContentIsAllowedTutorialURL, JsonConvert.SerializeObject(aRequestForm));

                    Response aApiResponse = api.Post(aRequest);

                    // The result is false both when the server answers false and when
                    // disconnection or an exception stops the call, so callers cannot tell a
                    // denial from a failure.
                    aResponse = JsonConvert.DeserializeObject<bool>(aApiResponse.Body);
                }
                catch
                {
                }
            }

            return aResponse;
        }

        /// <summary>
        /// API Post
        /// </summary>
        public static ContentBaseViewModel GetTemplate(this AlvoBexClient api, int templateId)
        {
            // GetTemplate is declared as an extension method on AlvoBexClient, unlike the other
            // methods here, so it can also be called as api.GetTemplate(id).
            ContentBaseViewModel aResponse = null;

            if (api.IsConnected())
            {
                try
                {
                    DetailsForm aRequestForm = new DetailsForm();
                    // The template id goes into a POSTed DetailsForm body, not into the URL as in
                    // SaveTemplate and DeleteTemplate.
                    aRequestForm.Id = templateId;

                    JsonRequest aRequest = new JsonRequest(c_DocContentDetailURL, JsonConvert.SerializeObject(aRequestForm));

                    Response aApiResponse = api.Post(aRequest);

                    // The custom converter is needed because ContentBaseViewModel is polymorphic.
                    // ParseBlocFiles casts on ElemType to the chain, doc, group, paper and
                    // template subtypes, so a plain deserialization would break those casts.
                    aResponse = JsonConvert.DeserializeObject<ContentBaseViewModel>(aApiResponse.Body, new ContentBaseViewModelConverter());
                }
                catch
                {
                }
            }

            return aResponse;
        }

        /// <summary>
        /// API Post
        /// </summary>
        public static ContentBaseViewModel SaveTemplate(AlvoBexClient api, int templateId, ContentBaseForm form)
        {
            // Unlike GetTemplate, this method has no try/catch, so network and deserialization
            // exceptions reach the caller. Null is returned only when disconnected.
            ContentBaseViewModel aResponse = null;

            if (api.IsConnected())
            {
                // The same "api/templates/{id}" path serves both this POST and the HTTP DELETE in
                // DeleteTemplate.
                JsonRequest aRequest = new JsonRequest(string.Format(c_EditTemplateURL, templateId), JsonConvert.SerializeObject(form));

                Response aApiResponse = api.Post(aRequest);

                // ContentBaseViewModelConverter is used again, so the saved template comes back as
                // its concrete subtype.
                aResponse = JsonConvert.DeserializeObject<ContentBaseViewModel>(aApiResponse.Body, new ContentBaseViewModelConverter());
            }

            return aResponse;
        }

        /// <summary>
        /// API Post
        /// </summary>
        public static bool SaveTemplateFile(AlvoBexClient api, int templateId, Stream fileStream)
        {
            bool aResponse = false;

            if (api.IsConnected())
            {
                try
                {
                    // The attachment name is a fresh GUID on every call. The template is
                    // identified only by the objectId form field.
                    Attachment aFile = new Attachment(Guid.NewGuid().ToString(), null, fileStream);

                    Dictionary<string, string> aRequestData = new Dictionary<string, string>();
                    // The id is converted with ToString, so template 42 is sent as the form field
                    // objectId with the value "42".
                    aRequestData.Add("objectId", templateId.ToString());

                    FileUploadRequest aRequest = new FileUploadRequest(c_EditTemplateFileURL, aFile) { FormBody = aRequestData };

                    Response aApiResponse = api.Post(aRequest);

                    // Reads a JSON boolean. False covers disconnection, a negative answer and any
                    // exception raised while building or sending the upload.
                    aResponse = JsonConvert.DeserializeObject<bool>(aApiResponse.Body);
                }
                catch
                {
                }
            }

            return aResponse;
        }

        /// <summary>
        /// API Delete
        /// </summary>
        public static ContentBaseViewModel DeleteTemplate(AlvoBexClient api, int templateId)
        {
            // Exceptions propagate here too, as in SaveTemplate. Null means the client was not
            // connected.
            ContentBaseViewModel aResponse = null;

            if (api.IsConnected())
            {
                Request aRequest = new Request(string.Format(c_EditTemplateURL, templateId));

                Response aApiResponse = api.Delete(aRequest);

                // The deleted template comes back through the polymorphic converter, like the
                // results of GetTemplate and SaveTemplate.
                aResponse = JsonConvert.DeserializeObject<ContentBaseViewModel>(aApiResponse.Body, new ContentBaseViewModelConverter());
            }

            return aResponse;
        }

        /// <summary>
        /// API Get
        /// </summary>
        public static PluralFormViewModel GetPluralForm(AlvoBexClient api, int templateId)
        {
            PluralFormViewModel aResponse = null;

            if (api.IsConnected())
            {
                try
                {
                    Request aRequest = new Request(string.Format(c_PluralFormURL, templateId));

                    Response aApiResponse = api.Get(aRequest);

                    // Null when disconnected or when the request or the parse throws. A plain
                    // deserializer is enough here because PluralFormViewModel is not read through
                    // a converter.
                    aResponse = JsonConvert.DeserializeObject<PluralFormViewModel>(aApiResponse.Body);
                }
                catch
                {
                }
            }

            return aResponse;
        }

        /// <summary>
        /// API Post
        /// </summary>
        public static PluralFormViewModel SavePluralForm(AlvoBexClient api, int templateId, PluralFormViewModel form)
        {
            // Save and delete of plural forms let exceptions through, while GetPluralForm swallows
            // them and returns null.
            PluralFormViewModel aResponse = null;

            if (api.IsConnected())
            {
                // The id goes into the path and the whole view model becomes the JSON body, so the
                // body and the path each carry data.
                JsonRequest aRequest = new JsonRequest(string.Format(c_PluralFormURL, templateId), JsonConvert.SerializeObject(form));

                Response aApiResponse = api.Post(aRequest);

                aResponse = JsonConvert.DeserializeObject<PluralFormViewModel>(aApiResponse.Body);
            }

            return aResponse;
        }

        /// <summary>
        /// API Delete
        /// </summary>
        public static PluralFormViewModel DeletePluralForm(AlvoBexClient api, int templateId)
        {
            PluralFormViewModel aResponse = null;

            if (api.IsConnected())
            {
                Request aRequest = new Request(string.Format(c_PluralFormURL, templateId));

                Response aApiResponse = api.Delete(aRequest);

                // Returns the server's view of the deleted plural form. Any HTTP or parse
                // exception reaches the caller.
                aResponse = JsonConvert.DeserializeObject<PluralFormViewModel>(aApiResponse.Body);
            }

            return aResponse;
        }

        /// <summary>
        /// API List
        /// </summary>
        public static List<ContentPaperViewModel> GetAvailablePapers(AlvoBexClient api)
        {
            List<ContentPaperViewModel> aResult = new List<ContentPaperViewModel>();

            // Only PAPER contents are listed. The false flag is passed straight to ATList.GetList.
            // A null result yields an empty list, not null.
            var aContents = ATList.GetList<IndexedDocContentViewModel>(api, c_IndexedDocContentListURL, new DocContentListForm { ContentTypeId = (int)ContentType.Paper }, false);

            if (aContents != null)
            {
                // Only Id and Name are copied, so Path stays unset on the returned papers.
                aResult = aContents.Select(x => new ContentPaperViewModel { Id = x.Id, Name = x.Name }).ToList();
            }

            return aResult;
        }

        /// <summary>
        /// Bloc file paths
        /// </summary>
        public static IEnumerable<string> ParseBlocFiles(IEnumerable<ContentBaseViewModel> blocs)
        {
            // A HashSet drops duplicates, so two parts that point at the same file produce one
            // entry. The order of the returned paths is not guaranteed.
            HashSet<string> aResult = new HashSet<string>();

            // A null blocs argument makes foreach throw. An ElemType outside the five cases below
            // is skipped and adds nothing.
            foreach (var aBloc in blocs)
            {
                switch (aBloc.ElemType)
                {
                    case ContentType.Chain:
                        // Chains and groups recurse into their Parts, which flattens any depth of
                        // nesting. For example, a group with doc "a.docx" and a chain of "b.docx"
                        // and "a.docx" yields {"a.docx", "b.docx"}.
                        aResult.AddRange(ParseBlocFiles(((ContentChainViewModel)aBloc).Parts));
                        break;
                    case ContentType.Doc:
                        // Doc, paper and template nodes are leaves. Each adds its own Path and is
                        // not searched further.
                        aResult.Add(((ContentDocViewModel)aBloc).Path);
                        break;
                    case ContentType.Group:
                        aResult.AddRange(ParseBlocFiles(((ContentGroupViewModel)aBloc).Parts));
                        break;
                    case ContentType.Paper:
                        aResult.Add(((ContentPaperViewModel)aBloc).Path);
                        break;
                    case ContentType.Template:
                        aResult.Add(((ContentTemplateViewModel)aBloc).Path);
                        break;
                }
            }

            return aResult;
        }

        /// <summary>
        /// Bloc file paths
        /// </summary>
        public static IEnumerable<string> ParseBlocFiles(ContentBaseViewModel bloc)
        {
            // The single-node overload runs the same switch for one bloc. Its container cases hand
            // Parts to the list overload, so both overloads recurse into each other.
            HashSet<string> aResult = new HashSet<string>();

            switch (bloc.ElemType)
            {
                case ContentType.Chain:
                    aResult.AddRange(ParseBlocFiles(((ContentChainViewModel)bloc).Parts));
                    break;
                case ContentType.Doc:
                    aResult.Add(((ContentDocViewModel)bloc).Path);
                    break;
                case ContentType.Group:
                    aResult.AddRange(ParseBlocFiles(((ContentGroupViewModel)bloc).Parts));
                    break;
                case ContentType.Paper:
                    aResult.Add(((ContentPaperViewModel)bloc).Path);
                    break;
                case ContentType.Template:
                    aResult.Add(((ContentTemplateViewModel)bloc).Path);
                    break;
            }

            return aResult;
        }

        /// <summary>
        /// Bloc file dwonload
        /// </summary>
        public static string DownloadBloc(AlvoBexClient api, string basePath, string fileName, bool downLoadIfExist = false)
        {
            // The method logger covers the whole call and is disposed on every exit, because the
            // single return sits inside the using block.
            using (MethodLogger aMethodLogger = LoggerHelper.CreateMethodLogger(Log, "DownloadBloc"))
            {
                // fileName is passed both to Path.Combine and to the server. A rooted fileName
                // makes Path.Combine ignore basePath.
                var aFullPath = Path.Combine(basePath, fileName);

                // The file is treated as cached: it is fetched only when it is missing or
                // downLoadIfExist is true. With false, a stale local copy is never refreshed.
                if (downLoadIfExist || !File.Exists(aFullPath))
                {
                    if (api.IsConnected())
                    {
                        try
                        {
                            // Only the bare file name is sent to the server, never basePath, so
                            // the local cache folder does not affect the request.
                            var aForm = new DownloadBlocForm() { FileName = fileName };

                            // The JSON body holds only FileName. The same name also fixes where
                            // the file is stored locally.
                            var aRequest = new JsonRequest(c_DownloadBlocsUrl, JsonConvert.SerializeObject(aForm));

                            // The second argument to Post is passed as true here only, and the raw
                            // HTTP content is read as a stream instead of through Body, so binary
                            // file bytes are copied unchanged to disk.
                            using (var aFileResp = api.Post(aRequest, true).Response.Content.ReadAsStreamAsync().Result)
                            {
                                // FileMode.Create truncates an existing file, so a forced download
                                // replaces the cached copy. A failure partway through can leave a
                                // partial file at this path.
                                using (Stream output = new FileStream(aFullPath, FileMode.Create))
                                {
                                    // CopyTo streams the response straight to disk, so a large
                                    // file is not held in memory as a string.
                                    aFileResp.CopyTo(output);
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            // Each failure writes two log entries: the exception message, then the
                            // full local path that was being written.
                            aMethodLogger.Error(e.Message);
                            aMethodLogger.Error("file not found: " + aFullPath);
                            // Null tells the caller the download failed. When the file already
                            // exists and no download is forced, or the client is disconnected, the
                            // path is returned even if no file is there.
                            aFullPath = null;
                        }
                    }
                }
                // On success, or when the cached copy is reused, the combined path comes back. For
                // example, basePath "C:\cache" and fileName "x.docx" give "C:\cache\x.docx".
                return aFullPath;
            }
        }

        /// <summary>
        /// Get object text value
        /// </summary>
        public static string LoadObjectTextValue(AlvoBexClient api, int contentTextId, int objectClassId, int objectId)
        {
            using (MethodLogger aMethodLogger = LoggerHelper.CreateMethodLogger(Log, "LoadObjectTextValue"))
            {
                if (api.IsConnected())
                {
                    try
                    {
                        // The three ids together identify one stored value. Save and delete send
                        // the same three ids, so all three calls address the same record.
                        ObjectTextValueForm aRequestForm = new ObjectTextValueForm();
                        aRequestForm.ContentTextId = contentTextId;
                        aRequestForm.ObjectClassId = objectClassId;
                        aRequestForm.ObjectId = objectId;

                        JsonRequest aRequest = new JsonRequest(c_LoadObjectTextValueUrl, JsonConvert.SerializeObject(aRequestForm));

                        Response aApiResponse = api.Post(aRequest);

                        // The reply is read as a JSON string. A JSON null body yields null here,
                        // while disconnection and exceptions yield string.Empty below.
                        return JsonConvert.DeserializeObject<string>(aApiResponse.Body);
                    }
                    catch (Exception e)
                    {
                        aMethodLogger.Error(e.Message);
                    }
                }

                // string.Empty, not null, marks a disconnection or failure. An empty stored value
                // and a failed load therefore look the same to the caller.
                return string.Empty;
            }
        }

        /// <summary>
        /// Save object text value
        /// </summary>
        public static string SaveObjectTextValue(AlvoBexClient api, int contentTextId, int objectClassId, int objectId, string value)
        {
            using (MethodLogger aMethodLogger = LoggerHelper.CreateMethodLogger(Log, "SaveObjectTextValue"))
            {
                if (api.IsConnected())
                {
                    try
                    {
                        ObjectTextValueForm aRequestForm = new ObjectTextValueForm();
                        aRequestForm.ContentTextId = contentTextId;
                        aRequestForm.ObjectClassId = objectClassId;
                        aRequestForm.ObjectId = objectId;
                        // Value is the only field this request sends beyond those used by load and
                        // delete.
                        aRequestForm.Value = value;

                        JsonRequest aRequest = new JsonRequest(c_SaveObjectTextValueUrl, JsonConvert.SerializeObject(aRequestForm));

                        Response aApiResponse = api.Post(aRequest);

                        // The server's reply is read as a string and returned. Any failure falls
                        // through to string.Empty, with the message logged.
                        return JsonConvert.DeserializeObject<string>(aApiResponse.Body);
                    }
                    catch (Exception e)
                    {
                        aMethodLogger.Error(e.Message);
                    }
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Delete object text value
        /// </summary>
        public static bool DeleteObjectTextValue(AlvoBexClient api, int contentTextId, int objectClassId, int objectId)
        {
            using (MethodLogger aMethodLogger = LoggerHelper.CreateMethodLogger(Log, "DeleteObjectTextValue"))
            {
                if (api.IsConnected())
                {
                    try
                    {
                        ObjectTextValueForm aRequestForm = new ObjectTextValueForm();
                        aRequestForm.ContentTextId = contentTextId;
                        aRequestForm.ObjectClassId = objectClassId;
                        aRequestForm.ObjectId = objectId;

                        JsonRequest aRequest = new JsonRequest(c_DeleteObjectTextValueUrl, JsonConvert.SerializeObject(aRequestForm));

                        // Deletion goes through POST to a dedicated delete endpoint, not HTTP
                        // DELETE. False covers both a refusal and any failure.
                        Response aApiResponse = api.Post(aRequest);

                        // Reads a JSON boolean from the reply body.
                        return JsonConvert.DeserializeObject<bool>(aApiResponse.Body);
                    }
                    catch (Exception e)
                    {
                        // The logged message is the only trace of the failure; the caller simply
                        // receives false.
                        aMethodLogger.Error(e.Message);
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// The list loaders below return null on disconnect or any error, so callers must check for
        /// null and not expect an empty list.
        /// </summary>
        public static List<JDFieldViewModel> GetFieldsList(AlvoBexClient api)
        {
            // Unlike the methods above, the try also wraps the IsConnected check, so an exception
            // thrown by the check itself also yields null.
            try
            {
                if (api.IsConnected())
                {
                    Request aRequest = new Request(c_GetListFieldsUrl);

                    Response aApiResponse = api.Get(aRequest);

                    // An empty JSON array gives an empty list, which callers can tell apart from
                    // the null that signals failure.
                    return JsonConvert.DeserializeObject<List<JDFieldViewModel>>(aApiResponse.Body);
                }
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// Same flow as GetFieldsList, pointed at the accord field list endpoint.
        /// </summary>
        public static List<JDFieldViewModel> GetFieldsAccordList(AlvoBexClient api)
        {
            try
            {
                if (api.IsConnected())
                {
                    Request aRequest = new Request(c_GetListFieldsAccordUrl);

                    Response aApiResponse = api.Get(aRequest);

                    return JsonConvert.DeserializeObject<List<JDFieldViewModel>>(aApiResponse.Body);
                }
            }
            catch
            {
            }

            return null;
        }

        public static List<Tuple<string, string>> GetIdNumbersList(AlvoBexClient api)
        {
            try
            {
                if (api.IsConnected())
                {
                    Request aRequest = new Request(c_GetListIdnumbersUrl);

                    Response aApiResponse = api.Get(aRequest);

                    // Each entry is read through Newtonsoft's Tuple mapping, which uses the Item1
                    // and Item2 property names.
                    return JsonConvert.DeserializeObject<List<Tuple<string, string>>>(aApiResponse.Body);
                }
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// Same flow as GetIdNumbersList, against the intervenor endpoint, with an inline empty
        /// catch.
        /// </summary>
        public static List<Tuple<string, string>> GetIntervenorList(AlvoBexClient api)
        {
            try
            {
                if (api.IsConnected())
                {
                    Request aRequest = new Request(c_GetListIntervenorsUrl);

                    Response aApiResponse = api.Get(aRequest);

                    return JsonConvert.DeserializeObject<List<Tuple<string, string>>>(aApiResponse.Body);
                }
            }
            catch { }

            return null;
        }

        /// <summary>
        /// Same flow as the other pair lists, pointed at the intervenor relation endpoint.
        /// </summary>
        public static List<Tuple<string, string>> GetIntervenorRelationsList(AlvoBexClient api)
        {
            try
            {
                if (api.IsConnected())
                {
                    Request aRequest = new Request(c_GetListIntervenorRelationsUrl);

                    Response aApiResponse = api.Get(aRequest);

                    return JsonConvert.DeserializeObject<List<Tuple<string, string>>>(aApiResponse.Body);
                }
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// Same flow as the other pair lists, pointed at the contact endpoint.
        /// </summary>
        public static List<Tuple<string, string>> GetContactsList(AlvoBexClient api)
        {
            try
            {
                if (api.IsConnected())
                {
                    Request aRequest = new Request(c_GetListContactsUrl);

                    Response aApiResponse = api.Get(aRequest);

                    return JsonConvert.DeserializeObject<List<Tuple<string, string>>>(aApiResponse.Body);
                }
            }
            catch
            {
            }

            return null;
        }

        public static List<Tuple<string, string>> GetTextAccordList(AlvoBexClient api, string text)
        {
            try
            {
                if (api.IsConnected())
                {
                    var aParameters = new List<KeyValuePair<string, string>>();

                    // The search text travels as a single key/value pair named "text" and is
                    // handed to Request as its parameter list.
                    aParameters.Add(new KeyValuePair<string, string>("text", text));

                    // text is sent as a query parameter on a GET, unlike the POST-with-JSON-body
                    // calls above.
                    Request aRequest = new Request(c_GetListTextAccordUrl, aParameters);

                    Response aApiResponse = api.Get(aRequest);

                    return JsonConvert.DeserializeObject<List<Tuple<string, string>>>(aApiResponse.Body);
                }
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// Titles from this list can be passed as the title argument of GetCorpoActorFunctionList.
        /// </summary>
        public static List<Tuple<string, string>> GetCorpoActorTitleList(AlvoBexClient api)
        {
            try
            {
                if (api.IsConnected())
                {
                    Request aRequest = new Request(c_GetListCorpoActorTitleUrl);

                    Response aApiResponse = api.Get(aRequest);

                    return JsonConvert.DeserializeObject<List<Tuple<string, string>>>(aApiResponse.Body);
                }
            }
            catch
            {
            }

            return null;
        }

        public static List<Tuple<string, string>> GetCorpoActorFunctionList(AlvoBexClient api, string title)
        {
            try
            {
                if (api.IsConnected())
                {
                    var aParameters = new List<KeyValuePair<string, string>>();

                    // The chosen title narrows the function list. It goes out as the "title" query
                    // parameter, the same way GetTextAccordList sends "text".
                    aParameters.Add(new KeyValuePair<string, string>("title", title));

                    Request aRequest = new Request(c_GetListCorpoActorFunctionUrl, aParameters);

                    Response aApiResponse = api.Get(aRequest);

                    return JsonConvert.DeserializeObject<List<Tuple<string, string>>>(aApiResponse.Body);
                }
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// Same flow as the other pair lists, pointed at the matter custom key endpoint.
        /// </summary>
        public static List<Tuple<string, string>> GetMatterCustomKeysList(AlvoBexClient api)
        {
            try
            {
                if (api.IsConnected())
                {
                    Request aRequest = new Request(c_GetListMatterCustomKeyUrl);

                    Response aApiResponse = api.Get(aRequest);

                    return JsonConvert.DeserializeObject<List<Tuple<string, string>>>(aApiResponse.Body);
                }
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// Same flow as GetMatterCustomKeysList, pointed at the custom table key endpoint.
        /// </summary>
        public static List<Tuple<string, string>> GetMatterCustomTableKeysList(AlvoBexClient api)
        {
            try
            {
                if (api.IsConnected())
                {
                    Request aRequest = new Request(c_GetListMatterCustomTableKeyUrl);

                    Response aApiResponse = api.Get(aRequest);

                    return JsonConvert.DeserializeObject<List<Tuple<string, string>>>(aApiResponse.Body);
                }
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// Sends the same "text" parameter as GetTextAccordList but to accord-exist, and reads a
        /// boolean. False also covers disconnection and any exception, including one from
        /// IsConnected.
        /// </summary>
        public static bool AccordExists(AlvoBexClient api, string text)
        {
            try
            {
                if (api.IsConnected())
                {
                    var aParameters = new List<KeyValuePair<string, string>>();

                    aParameters.Add(new KeyValuePair<string, string>("text", text));

                    Request aRequest = new Request(c_AccordExistsUrl, aParameters);

                    Response aApiResponse = api.Get(aRequest);

                    return JsonConvert.DeserializeObject<bool>(aApiResponse.Body);
                }
            }
            catch
            {
            }

            return false;
        }


        /// <summary>
        /// Created lazily on first use. The check is not locked, so concurrent first calls may each
        /// create a logger.
        /// </summary>
        static Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    // The logger name is a fixed string literal, not derived from the type, so
                    // renaming or moving the class leaves it unchanged.
                    m_logger = Logger.GetLogger("AlvoBex.Client.ATDocGenerator");
                }
                return m_logger;
            }
        }
    }
}
