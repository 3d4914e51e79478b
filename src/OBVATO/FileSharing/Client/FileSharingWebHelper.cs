/*
 * Publishes local matters, actors, single files and document sets to a remote file-sharing service
 * through a FileSharingWeb client, and keeps remote logins, permissions and matter-type
 * classifications in line with local data. Each public wrapper builds a client for the
 * jurisdiction-zone context, opens a session from the caller's context, and then calls the
 * overload that takes an existing client. Each publish overload follows the same steps: it makes
 * sure the remote matter exists, syncs the login behind every permission, uploads the content, and
 * saves the PublishedFile. If that save fails, it deletes the remote file. RemoteBOKey and
 * RemoteFileKey on PublishedFile are the state that links a local record to its remote matter and
 * remote file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using OBVATO.Classes;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.MultiEntities;
using OBVATO.Core.MultiEntities.BusinessTools;
using OBVATO.Core.Types;
using OBVATO.Core.Utils;
using OBVATO.DataContracts;
using OBVATO.FileSharing.WebEntity;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;

namespace OBVATO.FileSharing.Client
{
    public class FileSharingWebHelper
    {
        private const int c_max_bufferSize = 65536; /* 64K */
        private const string c_LoginExternalClass = "Login";
        private const string c_FileExternalClass = "File";

        static private Logger m_logger;
        /// <summary>
        /// The logger is created on first access and then reused from the static field.
        /// </summary>
        static private Logger Log => m_logger ?? (m_logger = Logger.GetLogger("FileSharingHelper"));

        /// <summary>
        /// Both the web client and CheckUserLogin run against this jurisdiction-zone context, not
        /// against the caller's context.
        /// </summary>
        private static Context GetFileSharingContext(Context instanceContext)
        {
            var context = BTEntity.GetJurisZoneContext(instanceContext);
            return context;
        }

        /// <summary>
        /// The redirect and document URLs go to the client unchanged. DeleteMatter passes empty
        /// strings because it uploads nothing.
        /// </summary>
        private static FileSharingWeb GetFileSharingClient(Context instanceContext, string hubRedirectUrl, string documentUrl)
        {
            var webClient = new FileSharingWeb(GetFileSharingContext(instanceContext));

            webClient.RedirectUrl = hubRedirectUrl;
            webClient.DocumentUrl = documentUrl;

            return webClient;
        }

        /// <summary>
        /// The entity name is the current info bureau's actor display name, or the entity key when
        /// there is no info bureau. The user code fills both the user and the user-key fields. The
        /// wrappers call this before any other client call.
        /// </summary>
        public static void InitSession(FileSharingWeb webClient, Context context)
        {
            var sessionInfo = new SessionInfo();
            var infoBureau = context.GetCurrentInfoBureau();
            sessionInfo.EntityName = infoBureau != null ? infoBureau.ActorRef.DisplayName : context.GetEntityKey();
            sessionInfo.CurrentUser = context.CurrentUserCode;
            sessionInfo.EntityKey = context.GetEntityKey();
            sessionInfo.CurrentUserKey = context.CurrentUserCode;

            webClient.InitSession(sessionInfo);
        }

        public static void TerminateSession(FileSharingWeb webClient)
        {

        }

        /// <summary>
        /// Returns the remote id of an actor. It reuses a key recorded on an earlier PublishedFile
        /// while the server still accepts it, and otherwise creates the actor remotely.
        /// </summary>
        public static string CreateActor(FileSharingWeb webClient, Actor actor)
        {
            var actorId = "";

            // Load only published (PublishingEntity = 1) Actor, PhysicalActor or MoralActor whose LinkToObjectId column value
            // is matched with ID of the actor, to avoid confusion
            var criteria = new Criteria()
                .Add(new Criterion(PublishingEntity.PublishedFile, PublishedFileAttributes.PublishedClassId,
                    ClassIds.Get(typeof(Actor)), Criterion.Operators.IsEqualTo), Criteria.LogicalOperartors.Or)
                .Add(new Criterion(PublishingEntity.PublishedFile, PublishedFileAttributes.PublishedClassId,
                    ClassIds.Get(typeof(PhysicalActor)), Criterion.Operators.IsEqualTo), Criteria.LogicalOperartors.Or)
                .Add(new Criterion(PublishingEntity.PublishedFile, PublishedFileAttributes.PublishedClassId,
                    ClassIds.Get(typeof(MoralActor)), Criterion.Operators.IsEqualTo), Criteria.LogicalOperartors.Or);
            // The three class-id tests form one OR group, and the object id is ANDed to that
            // group. A row matches only if its class is Actor, PhysicalActor or MoralActor and its
            // ObjectId equals actor.Id.
            var criteria2 = new Criteria();
            criteria2.Add(criteria, Criteria.LogicalOperartors.And).Add(
                new Criterion(PublishingEntity.PublishedFile, PublishedFileAttributes.ObjectId, actor.Id,
                    Criterion.Operators.IsEqualTo), Criteria.LogicalOperartors.And);
            var file = new PublishedFileCollection(actor.Context);
            file.Load(criteria2, 0, 0);
            // Only the first row with a non-empty RemoteBOKey is used. Rows without a key are
            // ignored.
            var remoteFile = file.FirstOrDefault(x => !string.IsNullOrEmpty(x.RemoteBOKey));

            if (remoteFile != null)
            {
                // A stored key may no longer exist on the server, so it is reused only if
                // CheckActorId returns true.
                var checkingActorId = webClient.CheckActorId(remoteFile.RemoteBOKey);

                if (checkingActorId)
                    actorId = remoteFile.RemoteBOKey;
            }

            // This branch runs when no row matched, no row had a key, or the server rejected the
            // key. A new remote actor is then created from the exported contract.
            if (string.IsNullOrEmpty(actorId))
            {
                var content = ActorToDataContract(actor);
                actorId = webClient.CreateActor(content, actor.Id);
            }

            return actorId;
        }

        /// <summary>
        /// Uses the same reuse-or-create steps as CreateActor, but for matters. The class filter
        /// uses IsIn over the ids that ClassIds.GetDerivedClassIds returns for Matter, so a matter
        /// of any subtype in that list matches.
        /// </summary>
        public static string CreateMatter(FileSharingWeb webClient, Matter matter)
        {
            var remoteMatterId = "";

            var criteria = new Criteria()
                .Add(new Criterion(PublishingEntity.PublishedFile, PublishedFileAttributes.PublishedClassId,
                    ClassIds.GetDerivedClassIds(typeof(Matter), true), Criterion.Operators.IsIn),
                    Criteria.LogicalOperartors.And)
                .Add(new Criterion(PublishingEntity.PublishedFile, PublishedFileAttributes.ObjectId, matter.Id,
                    Criterion.Operators.IsEqualTo), Criteria.LogicalOperartors.And);
            var file = new PublishedFileCollection(matter.Context);
            file.Load(criteria, 0, 0);
            var remoteFile = file.FirstOrDefault(x => !string.IsNullOrEmpty(x.RemoteBOKey));

            if (remoteFile != null)
            {
                // The variable holds the result of CheckMatterId for the stored key.
                var checkingActorId = webClient.CheckMatterId(remoteFile.RemoteBOKey);

                if (checkingActorId)
                    remoteMatterId = remoteFile.RemoteBOKey;
            }

            if (string.IsNullOrEmpty(remoteMatterId))
            {
                var content = MatterToDataContract(matter);
                remoteMatterId = webClient.CreateMatter(content, matter.Id);
            }

            return remoteMatterId;
        }

        // As a document
        public static string UploadFile(FileSharingWeb webClient, string localFileName, string remoteFileName,
            PublishedFile publishedFile, bool showTableOfContent = false)
        {
            // Stays empty when the copy fails. In that case UploadTerminate is never called and
            // the caller receives an empty id.
            var remoteId = "";

            // Size is read from the local file, so a missing file throws before anything is sent.
            // The creation and modification stamps are the current time, not the file's own times.
            // RemoteBOKey and RemoteFileKey tell the server which matter and which existing file
            // entry the upload belongs to.
            var fileUploadInfo = new UploadedFileInfo
            {
                FileName = remoteFileName,
                Size = new FileInfo(localFileName).Length,
                FileCreation = DateTime.Now,
                FileModification = DateTime.Now,
                ObjectKey = publishedFile.RemoteBOKey,
                FileKey = publishedFile.RemoteFileKey,
                FileGroup = publishedFile.FileType.ToString(),
                ShowTableOfContent = showTableOfContent,
                Comments = publishedFile.Comments,
                ExpirationDate = publishedFile.ExpirationDate,
                FilePermissions = publishedFile.Permissions.ToList()
            };

            // Use Microsoft Streamed Image Upload
            // http://msdn.microsoft.com/en-us/library/aa717050.aspx#NET20_Streamed_Image_Upload_Overview
            var fileUploadTo = webClient.UploadStart(fileUploadInfo);

            // UploadStart returns the destination path that DoUploadFile copies to. Only after a
            // successful copy is the CRC-32 of the local file sent, and UploadTerminate's return
            // value becomes the remote id.
            if (DoUploadFile(fileUploadTo, localFileName))
            {
                var checksum = Crc32.ComputeFromFile(localFileName);
                remoteId = webClient.UploadTerminate(checksum);
            }

            return remoteId;
        }

        // As a VDR
        public static string UploadFile(FileSharingWeb webClient, Context context, int[] jaltetroDocIds, string remoteFileName,
            PublishedFile publishedFile, bool showTableOfContent = false, bool appendVdrContent = false)
        {
            // Builds a document-set upload from stored documents. The server receives entries that
            // point at each document's physical location, not a single copied file.
            JaltetroDocCollection jaltetroDocCollection = new JaltetroDocCollection(context);
            {
                Criteria criteria = new Criteria();
                // When the id array is null or empty, nothing is loaded. The upload then has no
                // entries and a Size of 0.
                if (jaltetroDocIds != null && jaltetroDocIds.Any())
                {
                    criteria.Add(new Criterion(JaltetroEntity.JaltetroDoc, StandardAttributes.Id, jaltetroDocIds, Criterion.Operators.IsIn), Criteria.LogicalOperartors.And);
                    // The two criteria are ANDed, so a requested id whose document is not in the
                    // "WEB" folder is left out without any error.
                    criteria.Add(new Criterion(JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.InFolder, "WEB", Criterion.Operators.IsEqualTo), Criteria.LogicalOperartors.And);
                    jaltetroDocCollection.Load(criteria);
                }

            }
            var jaltetroPathBuilder = new JCJaltetroPathBuilder(context);

            // Size is the sum of the loaded document sizes. For example, documents of 100 and 250
            // bytes give 350.
            var fileUploadInfo = new UploadedFileInfo
            {
                FileName = remoteFileName,
                Size = jaltetroDocCollection.Sum(x => x.Size),
                FileCreation = DateTime.Now,
                FileModification = DateTime.Now,
                ObjectKey = publishedFile.RemoteBOKey,
                FileKey = publishedFile.RemoteFileKey,
                FileGroup = publishedFile.FileType.ToString(),
                ShowTableOfContent = showTableOfContent,
                FilePermissions = publishedFile.Permissions.ToList(),
                ExpirationDate = publishedFile.ExpirationDate,
                Comments = publishedFile.Comments,
                VDRContent = jaltetroDocCollection.Select(jaltetroDoc =>
                {
                        // The path is the owning business object's path combined with the
                        // document's PhysicalKey below.
                        var jaltetroPath = jaltetroPathBuilder.GetBusinessObjectPath(jaltetroDoc.ObjectId, jaltetroDoc.ObjectClassId);
                    // Missing creation or modification times fall back to the current time. A
                    // document without a folder gets a null FolderPath here, while the newer
                    // overload uses an empty string.
                    var vdrEntry = new UploadedFileInfo
                    {
                        FileName = jaltetroDoc.Name,
                        Size = jaltetroDoc.Size,
                        FileCreation = jaltetroDoc.FileCreation ?? DateTime.Now,
                        FileModification = jaltetroDoc.FileModification ?? DateTime.Now,
                        FilePath = Path.Combine(jaltetroPath, jaltetroDoc.PhysicalKey),
                        FolderPath = jaltetroDoc.Folder?.PathValue,
                        Classifications = jaltetroDoc.Classifications.Select(x => x.ClassificationItem).ToList()
                    };
                        // ToArray runs the projection at once, so every document is prepared
                        // before UploadVDR is called.
                        BTJaltetro.PreparePhysicalDocument(jaltetroDoc);
                    return vdrEntry;
                }).ToArray()
            };

            // appendVdrContent is passed through; the other document-set overload always passes
            // false.
            return webClient.UploadVDR(fileUploadInfo, appendVdrContent);
        }

        // As a VDR - new method
        public static string UploadFile(FileSharingWeb webClient, Context context, PublishingContent[] contents,
            string remoteFileName, PublishedFile publishedFile, bool showTableOfContent = false)
        {
            // Takes typed publishing contents instead of ids, which allows both stored documents
            // and external temporary files.
            var jaltetroPathBuilder = new JCJaltetroPathBuilder(context);

            // Entries of type Created are dropped entirely. All other types go through the
            // projection below.
            var jaltetroContents = contents.Where(x => x.ContentType != PublishingContent.PublishingContentType.Created).ToArray();

            var fileUploadInfo = new UploadedFileInfo
            {
                FileName = remoteFileName,
                FileCreation = DateTime.Now,
                FileModification = DateTime.Now,
                ObjectKey = publishedFile.RemoteBOKey,
                FileKey = publishedFile.RemoteFileKey,
                FileGroup = publishedFile.FileType.ToString(),
                ShowTableOfContent = showTableOfContent,
                Comments = publishedFile.Comments,
                ExpirationDate = publishedFile.ExpirationDate,
                FilePermissions = publishedFile.Permissions.ToList()
            };

            var contentArray = new List<UploadedFileInfo>();

            if (jaltetroContents.Any())
            {
                contentArray.AddRange(jaltetroContents.Select(content =>
                {
                    // An entry that matches neither branch is still added as an empty
                    // UploadedFileInfo with Size 0. That happens for a document type without a
                    // Doc, an external file without a TempFile, or any other type.
                    var vdrEntry = new UploadedFileInfo();

                    // Stored documents, existing or new, are described exactly as in the id-based
                    // overload and are prepared during the projection.
                    if ((content.ContentType == PublishingContent.PublishingContentType.ExistingDoc ||
                         content.ContentType == PublishingContent.PublishingContentType.NewDoc) && content.Doc != null)
                    {
                        var jaltetroDoc = content.Doc;
                        var jaltetroPath = jaltetroPathBuilder.GetBusinessObjectPath(jaltetroDoc.ObjectId, jaltetroDoc.ObjectClassId);

                        vdrEntry.FileName = jaltetroDoc.Name;
                        vdrEntry.Size = jaltetroDoc.Size;
                        vdrEntry.FileCreation = jaltetroDoc.FileCreation ?? DateTime.Now;
                        vdrEntry.FileModification = jaltetroDoc.FileModification ?? DateTime.Now;
                        vdrEntry.FilePath = Path.Combine(jaltetroPath, jaltetroDoc.PhysicalKey);
                        vdrEntry.FolderPath = jaltetroDoc.Folder == null ? string.Empty : jaltetroDoc.Folder.PathValue;
                        vdrEntry.Classifications = jaltetroDoc.Classifications.Select(x => x.ClassificationItem).ToList();

                        BTJaltetro.PreparePhysicalDocument(jaltetroDoc);
                    }
                    else if (content.ContentType == PublishingContent.PublishingContentType.ExternalFile &&
                             !string.IsNullOrEmpty(content.TempFile))
                    {
                        // An external file is sent from its temporary path. Its size comes from
                        // that file, so a missing file throws.
                        var fullPath = content.TempFile;

                        vdrEntry.FileName = content.Name;
                        vdrEntry.Size = new FileInfo(fullPath).Length;
                        vdrEntry.FileCreation = DateTime.Now;
                        vdrEntry.FileModification = DateTime.Now;
                        vdrEntry.FilePath = fullPath;
                        vdrEntry.FolderPath = content.Item == null ? string.Empty : content.Item.PathValue;
                        // Only external temporary files set DeleteOnCopy. Repository documents
                        // never do.
                        vdrEntry.DeleteOnCopy = true;
                    }

                    return vdrEntry;
                }).ToArray());
            }

            fileUploadInfo.VDRContent = contentArray.ToArray();
            // Size is computed after all entries are built. For example, entries of 100, 0 and 40
            // bytes give 140.
            fileUploadInfo.Size = fileUploadInfo.VDRContent.Sum(x => x.Size);

            return webClient.UploadVDR(fileUploadInfo, false);
        }

        /// <summary>
        /// File.Copy is called without overwrite, so an existing destination file makes it fail.
        /// Any exception is logged to both the method logger and the class logger and turned into
        /// false, never rethrown.
        /// </summary>
        private static bool DoUploadFile(string fileUploadTo, string localFileName)
        {
            bool result = false;

            using (var methodLog = LoggerHelper.CreateMethodLogger(Log, "DoUploadFile"))
            {
                try
                {
                    File.Copy(localFileName, fileUploadTo);
                    result = true;
                }
                catch (Exception e)
                {
                    methodLog.Error(e.Message);
                    Log.Error(e);
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the server's answer, or false if the call throws.
        /// </summary>
        public static bool UpdateFilePermissions(FileSharingWeb webClient, PublishedFile publishedFile)
        {
            try
            {
                return webClient.ModifyAllowedUsers(publishedFile);
            }
            catch (Exception e)
            {
            }

            return false;
        }

        /// <summary>
        /// The export uses the entity key as the external id and leaves out classifications.
        /// </summary>
        public static DCJCDataContainer ActorToDataContract(Actor actor)
        {
            var exporter = new ImportExport.Exporter(actor.Context, GetExternalId(actor.Context));

            exporter.ExportClassifications = false;

            return exporter.ExportActor(actor, null);
        }
        /// <summary>
        /// Builds a new matter of the same type and copies only the id, number, description,
        /// language and selected intervenors. No other data of the original reaches the export.
        /// </summary>
        public static DCJCDataContainer MatterToDataContract(Matter matter)
        {
            var exportMatter =
                BTMatter.CreateMatter(matter.MatterTypeRef, matter.Context);

            exportMatter.Id = matter.Id;

            exportMatter.Number = matter.Number;
            exportMatter.Description = matter.Description;
            exportMatter.Language = matter.Language;

            // Only intervenors that hold the matter-responsible, client-responsible or client role
            // are exported.
            exportMatter.Intervenors.AddRange(matter.Intervenors.Where(x =>
                x.HasRole(IntervenorRoleSystemIds.MatterResponsible) ||
                x.HasRole(IntervenorRoleSystemIds.ClientResponsible) ||
                x.HasRole(IntervenorRoleSystemIds.Client)));

            // Both matters share the same type, so the corporate-book field is copied only when
            // the original is a CorporateBookMatter.
            if (matter is CorporateBookMatter originalCbMatter && exportMatter is CorporateBookMatter exportCbMatter)
            {
                exportCbMatter.ForActorId = originalCbMatter.ForActorId;
            }

            var exporter = new ImportExport.Exporter(matter.Context, GetExternalId(matter.Context))
            {
                ExportClassifications = false
            };

            return exporter.ExportMatter(exportMatter);
        }

        /// <summary>
        /// Brings file.Permissions in line with allowedActors. It makes sure each actor has a
        /// PublishedLogin with a working remote key, adds permissions for newly allowed logins, and
        /// removes permissions whose login does not belong to any listed actor. A null
        /// allowedActors removes every permission.
        /// </summary>
        public static void UpdateFilePermission(FileSharingWeb webClient, PublishedFile file, IEnumerable<Actor> allowedActors)
        {
            // All published logins of the context are loaded once and then searched in memory for
            // each actor.
            var publishedLogins = new PublishedLoginCollection(file.Context);
            publishedLogins.Load();
            // Keyed by login id, so duplicate login ids among the permissions make ToDictionary
            // throw. Whatever is still in this dictionary after the loop gets removed.
            var oldPermissions =
                file.Permissions.ToDictionary(x => x.PublishedLoginId);

            if (allowedActors != null)
                foreach (var actor in allowedActors)
                {
                    var actorClassId = actor.ClassId;
                    var actorId = actor.Id;

                    var publishedLogin = publishedLogins.FirstOrDefault(x => x.ObjectClassId == actorClassId && x.ObjectId == actorId);

                    if (publishedLogin != null)
                    {
                        // An actor that has a login but no email is skipped before its entry is
                        // taken out of oldPermissions. Its existing permission is therefore
                        // removed at the end.
                        if (actor.Emails.Count == 0)
                            continue;

                        // The actor's trimmed addresses are compared with the stored name,
                        // ignoring case.
                        var login = actor.Emails.FirstOrDefault(x => x.Address.Trim().Equals(publishedLogin.LoginName, StringComparison.OrdinalIgnoreCase));

                        if (login == null)
                        {
                            // The stored name no longer matches any of the actor's emails, so the
                            // old login row is deleted. It is replaced by a new login named after
                            // the first email. The replacement has no LoginKey, so it is looked up
                            // or created further down.
                            publishedLogin.Delete();
                            publishedLogin = new PublishedLogin(file.Context);
                            publishedLogin.ObjectClassId = actorClassId;
                            publishedLogin.ObjectId = actorId;
                            publishedLogin.LoginName = actor.Emails.First().Address.Trim();
                        }
                    }

                    if (publishedLogin != null)
                    {
                        // A stored key is kept only while the server still accepts it.
                        if (!string.IsNullOrEmpty(publishedLogin.LoginKey))
                        {
                            if (!webClient.CheckLoginId(publishedLogin.LoginKey))
                            {
                                // The login has been deleted from the Login manager, and thus must be recreated.
                                publishedLogin.LoginKey = "";
                            }
                        }
                    }
                    else
                    {
                        // A brand-new login has no name, so it skips the name lookup and goes
                        // straight to creation.
                        publishedLogin = new PublishedLogin(file.Context);
                        publishedLogin.ObjectClassId = actorClassId;
                        publishedLogin.ObjectId = actorId;
                    }

                    // Try to find login in remote FileSharing - in cases when the login was created in another jccommon instance,
                    // for example, in corporate book issuer
                    if (string.IsNullOrEmpty(publishedLogin.LoginKey) && !string.IsNullOrEmpty(publishedLogin.LoginName))
                    {
                        // A key found here belongs to a remote login that already exists under
                        // this name.
                        publishedLogin.LoginKey = webClient.GetLoginId(publishedLogin.LoginName);

                        if (string.IsNullOrEmpty(publishedLogin.LoginKey))
                        {
                            // Not found? Then reset login name too
                            publishedLogin.LoginName = "";
                        }
                    }

                    // Reached when there is no stored key and the name lookup failed or was
                    // skipped.
                    if (string.IsNullOrEmpty(publishedLogin.LoginKey))
                    {
                        // The actor is exported before the email check. An actor without email
                        // throws, which stops the whole loop; logins already saved for earlier
                        // actors stay saved.
                        var intervenorContent = ActorToDataContract(actor);

                        if (actor.Emails.Count == 0)
                            throw new Exception(string.Format(FileSharingStrings.PublishLoginNoEmailError, actor.DisplayName));
                        // The name is reset to the first email and looked up again before a new
                        // remote login is created.
                        publishedLogin.LoginName = actor.Emails.First().Address.Trim();
                        publishedLogin.LoginKey = webClient.GetLoginId(publishedLogin.LoginName);

                        if (string.IsNullOrEmpty(publishedLogin.LoginKey))
                        {
                            var sendEmail = false;

                            // The invitation email follows the Notification flag of this login's
                            // old permission. A login with no old permission, including a
                            // replacement with a new id, is created without sending an email.
                            if (oldPermissions.TryGetValue(publishedLogin.Id, out var oldPermission))
                            {
                                sendEmail = oldPermission.Notification;
                            }

                            publishedLogin.LoginKey = webClient.CreateLogin(publishedLogin.LoginName, intervenorContent, actor.Id, sendEmail);
                        }
                    }

                    // Saved only when something changed, so the permission below refers to a
                    // persisted login id.
                    if (publishedLogin.IsDirty)
                        publishedLogin.Save();

                    // The login already had a permission, so it is kept. Removing it from the
                    // dictionary protects it from the final removal loop.
                    if (oldPermissions.ContainsKey(publishedLogin.Id))
                    {
                        oldPermissions.Remove(publishedLogin.Id);
                        continue;
                    }

                    var filePermission = new FilePermission(file.Context);
                    filePermission.PublishedLoginId = publishedLogin.Id;
                    file.Permissions.Add(filePermission);
                }

            // Removes permissions whose login matched none of the allowed actors, or whose actor
            // was skipped above.
            foreach (var oldPermission in oldPermissions.Values)
            {
                file.Permissions.Remove(oldPermission);
            }
        }

        /// <summary>
        /// The entity key serves as the external id for exports and for remote matter deletion.
        /// </summary>
        private static string GetExternalId(Context context)
        {
            return context.GetEntityKey();
        }

        /// <summary>
        /// Builds the client and session, then delegates. Exceptions are logged and rethrown.
        /// </summary>
        public static Status PublishFile(PublishedFile file, string filename, string hubRedirectUrl, string documentUrl,
            bool notify = true)
        {
            try
            {
                var module = FileSharingModule.GetModule(file.Context);
                var webClient = GetFileSharingClient(module.Context, hubRedirectUrl, documentUrl);

                InitSession(webClient, file.Context);

                var result = PublishFile(webClient, file, filename, notify);

                return result;
            }
            catch (Exception e)
            {
                Log.Error(e);
                throw e;
            }
        }

        /// <summary>
        /// Same wrapper steps as the single-file variant, for a set of document ids.
        /// </summary>
        public static Status PublishFile(PublishedFile file, int[] jaltetroDocIds, string hubRedirectUrl, string documentUrl,
            bool notify = true, bool appendVdrContent = false)
        {
            try
            {
                var module = FileSharingModule.GetModule(file.Context);
                var webClient = GetFileSharingClient(module.Context, hubRedirectUrl, documentUrl);

                InitSession(webClient, file.Context);

                var result = PublishFile(webClient, file, jaltetroDocIds, notify, appendVdrContent);

                return result;
            }
            catch (Exception e)
            {
                Log.Error(e);
                throw e;
            }
        }

        /// <summary>
        /// Same wrapper steps, for typed publishing contents.
        /// </summary>
        public static Status PublishFile(PublishedFile file, PublishingContent[] contents, string hubRedirectUrl,
            string documentUrl, bool notify = true)
        {
            try
            {
                var module = FileSharingModule.GetModule(file.Context);
                var webClient = GetFileSharingClient(module.Context, hubRedirectUrl, documentUrl);

                InitSession(webClient, file.Context);

                var result = PublishFile(webClient, file, contents, notify);

                return result;
            }
            catch (Exception e)
            {
                Log.Error(e);
                throw e;
            }
        }

        public static Status PublishFile(FileSharingWeb webClient, PublishedFile file, string filename, bool notify = true)
        {
            var status = Status.NoError;
            var context = file.Context;
            // The matter is resolved from the file's LinkToObjectId, so the file must already be
            // linked to a matter.
            var matter = MatterCreator.Instance.Create(file.LinkToObjectId, context);

            // The remote matter is created when the key is empty or the server no longer knows it.
            // RemoteFileKey is cleared so that the upload creates a new file under the new matter.
            if (string.IsNullOrEmpty(file.RemoteBOKey) || !webClient.CheckMatterId(file.RemoteBOKey))
            {
                var content = MatterToDataContract(matter);
                file.RemoteBOKey = webClient.CreateMatter(content, matter.Id);
                file.RemoteFileKey = "";
            }

            if (string.IsNullOrEmpty(file.RemoteBOKey))
                throw new Exception("Le serveur a retourné une erreur");

            // The timestamp is only persisted by file.Save further down.
            file.LastPublish = DateTime.Now;

            // The first login that fails to sync ends the publish with its status. The file is not
            // saved, even though a remote matter may already have been created.
            foreach (var permission in file.Permissions)
            {
                status = SyncPublishedLogin(webClient, permission.PublishedLoginRef, permission.Notification);

                if (status != Status.NoError)
                    return status;
            }

            var logins = file.Permissions.Select(x => x.PublishedLoginRef.LoginKey).ToList();

            var notificationLogins = notify
                ? file.Permissions.Where(x => !x.Notification).Select(x => x.PublishedLoginRef.LoginKey).ToList()
                : logins;

            var remoteFileName = "";

            // The remote name is the definition's localized name for the matter's language code,
            // with "fr" as the default when the matter has no language. If there is no entry for
            // that code, the definition's plain name is used; without a definition, the file's own
            // name is used. For example, with language "en" and an "en" entry of "Minutes", the
            // result is "Minutes.pdf".
            if (file.Definition != null)
            {
                var culture = matter.Language != null ? matter.Language.Code : "fr";

                remoteFileName = file.Definition.LocalizableName != null &&
                                 file.Definition.LocalizableName.Values.ContainsKey(culture)
                    ? file.Definition.LocalizableName.Values[culture]
                    : file.Definition.Name;
            }
            else
            {
                remoteFileName = file.Name;
            }

            remoteFileName += ".pdf";

            // The table of contents is always requested for published files.
            file.RemoteFileKey = UploadFile(webClient, filename, remoteFileName, file, true);

            if (string.IsNullOrEmpty(file.RemoteFileKey))
                throw new Exception("Le serveur a retourné une erreur");

            // If the local save fails, the file just uploaded is deleted remotely, so no remote
            // file exists without a saved local record.
            status = file.Save();

            if (status != Status.NoError)
            {
                webClient.DeleteRemoteFile(file.RemoteBOKey, file.RemoteFileKey);
            }

            return status;
        }

        /// <summary>
        /// Runs the same steps as the single-file publish, but uploads a document set. The remote
        /// name is file.Name without an extension.
        /// </summary>
        public static Status PublishFile(FileSharingWeb webClient, PublishedFile file, int[] jaltetroDocIds, bool notify = true, bool appendVdrContent = false)
        {
            var status = Status.NoError;
            var context = file.Context;
            var matter = MatterCreator.Instance.Create(file.LinkToObjectId, context);

            if (string.IsNullOrEmpty(file.RemoteBOKey) || !webClient.CheckMatterId(file.RemoteBOKey))
            {
                var content = MatterToDataContract(matter);
                file.RemoteBOKey = webClient.CreateMatter(content, matter.Id);
                file.RemoteFileKey = "";
            }

            if (string.IsNullOrEmpty(file.RemoteBOKey))
                throw new Exception("Le serveur a retourné une erreur");

            file.LastPublish = DateTime.Now;

            foreach (var permission in file.Permissions)
            {
                status = SyncPublishedLogin(webClient, permission.PublishedLoginRef, permission.Notification);

                if (status != Status.NoError)
                    return status;
            }

            var logins = file.Permissions.Select(x => x.PublishedLoginRef.LoginKey).ToList();

            var notificationLogins = notify
                ? file.Permissions.Where(x => !x.Notification).Select(x => x.PublishedLoginRef.LoginKey).ToList()
                : logins;

            var remoteFileName = file.Name;

            // A server call that fails without throwing gives an empty key, which is turned into
            // an exception below.
            file.RemoteFileKey = UploadFile(webClient, context, jaltetroDocIds, remoteFileName, file, true, appendVdrContent);

            if (string.IsNullOrEmpty(file.RemoteFileKey))
                throw new Exception("Le serveur a retourné une erreur");

            status = file.Save();

            if (status != Status.NoError)
            {
                webClient.DeleteRemoteFile(file.RemoteBOKey, file.RemoteFileKey);
            }

            return status;
        }

        /// <summary>
        /// Same steps again, for typed contents. Entries of type Created are filtered out inside
        /// UploadFile.
        /// </summary>
        public static Status PublishFile(FileSharingWeb webClient, PublishedFile file, PublishingContent[] contents,
            bool notify = true)
        {
            var status = Status.NoError;
            var context = file.Context;
            var matter = MatterCreator.Instance.Create(file.LinkToObjectId, context);

            if (string.IsNullOrEmpty(file.RemoteBOKey) || !webClient.CheckMatterId(file.RemoteBOKey))
            {
                var content = MatterToDataContract(matter);
                file.RemoteBOKey = webClient.CreateMatter(content, matter.Id);
                file.RemoteFileKey = "";
            }

            if (string.IsNullOrEmpty(file.RemoteBOKey))
                throw new Exception("Le serveur a retourné une erreur");

            file.LastPublish = DateTime.Now;

            foreach (var permission in file.Permissions)
            {
                status = SyncPublishedLogin(webClient, permission.PublishedLoginRef, permission.Notification);

                if (status != Status.NoError)
                    return status;
            }

            var logins = file.Permissions.Select(x => x.PublishedLoginRef.LoginKey).ToList();

            var notificationLogins = notify
                ? file.Permissions.Where(x => !x.Notification).Select(x => x.PublishedLoginRef.LoginKey).ToList()
                : logins;

            var remoteFileName = file.Name;

            file.RemoteFileKey = UploadFile(webClient, context, contents, remoteFileName, file, true);

            if (string.IsNullOrEmpty(file.RemoteFileKey))
                throw new Exception("Le serveur a retourné une erreur");

            status = file.Save();

            if (status != Status.NoError)
            {
                webClient.DeleteRemoteFile(file.RemoteBOKey, file.RemoteFileKey);
            }

            return status;
        }

        /// <summary>
        /// Builds the client and session for a permission or deletion sync. Exceptions are logged
        /// and rethrown.
        /// </summary>
        public static Status SyncPublishedFile(PublishedFile file, string hubRedirectUrl, string documentUrl,
            bool notify = true)
        {
            try
            {
                var module = FileSharingModule.GetModule(file.Context);
                var webClient = GetFileSharingClient(module.Context, hubRedirectUrl, documentUrl);

                InitSession(webClient, file.Context);

                var result = SyncPublishedFile(webClient, file, notify);

                return result;
            }
            catch (Exception e)
            {
                Log.Error(e);
                throw e;
            }
        }

        /// <summary>
        /// Works in a fixed order: make sure the remote matter exists, handle deletion, require
        /// both remote keys, sync the logins, push the permissions, then save.
        /// </summary>
        public static Status SyncPublishedFile(FileSharingWeb webClient, PublishedFile file, bool notify = true)
        {
            var context = file.Context;
            var matter = MatterCreator.Instance.Create(file.LinkToObjectId, context);

            // When a deleted file has a stale matter key, a new matter is created and
            // RemoteFileKey is cleared. The deletion branch then sees an empty file key and
            // returns without a remote call.
            if (string.IsNullOrEmpty(file.RemoteBOKey) || !webClient.CheckMatterId(file.RemoteBOKey))
            {
                var content = MatterToDataContract(matter);
                file.RemoteBOKey = webClient.CreateMatter(content, matter.Id);
                file.RemoteFileKey = "";
            }

            // A deleted file only needs its remote copy removed. Permissions are not touched and
            // the record is not saved here.
            if (file.IsDeleted)
            {
                if (!string.IsNullOrEmpty(file.RemoteBOKey) && !string.IsNullOrEmpty(file.RemoteFileKey))
                {
                    if (!webClient.DeleteRemoteFile(file.RemoteBOKey, file.RemoteFileKey))
                        throw new Exception("Le serveur a retourné une erreur");
                }

                return Status.NoError;
            }

            // A file that was never uploaded has no RemoteFileKey and cannot be synced.
            if (string.IsNullOrEmpty(file.RemoteBOKey) || string.IsNullOrEmpty(file.RemoteFileKey))
                throw new Exception("Le fichier n'existe pas");

            file.LastPublish = DateTime.Now;

            foreach (var permission in file.Permissions)
            {
                var status = SyncPublishedLogin(webClient, permission.PublishedLoginRef, permission.Notification);

                if (status != Status.NoError)
                    return status;
            }

            var logins = file.Permissions.Select(x => x.PublishedLoginRef.LoginKey).ToArray();

            var notificationLogins = notify
                ? file.Permissions.Where(x => !x.Notification).Select(x => x.PublishedLoginRef.LoginKey).ToArray()
                : logins;

            // Sends the current permission list. A false answer is turned into an exception, and
            // the local record is not saved.
            if (!webClient.ModifyAllowedUsers(file))
                throw new Exception("Le serveur a retourné une erreur");

            return file.Save();
        }

        /// <summary>
        /// Uses empty URLs because nothing is uploaded. Any exception is logged and NoError is
        /// returned.
        /// </summary>
        public static Status DeleteMatter(Matter matter)
        {
            try
            {
                var module = FileSharingModule.GetModule(matter.Context);
                var webClient = GetFileSharingClient(module.Context, "", "");

                InitSession(webClient, matter.Context);
                var result = DeleteMatter(webClient, matter);

                return result;
            }
            catch (Exception e)
            {
                Log.Error(e);
            }

            return Status.NoError;
        }

        /// <summary>
        /// Deletes every PublishedFile whose ObjectId and exact ClassId match the matter, both
        /// locally and remotely. It stops at the first failure, before the remote matter is
        /// deleted. The class match here is exact, while CreateMatter matches any class id in its
        /// derived list.
        /// </summary>
        public static Status DeleteMatter(FileSharingWeb webClient, Matter matter)
        {
            var status = Status.NoError;

            var files = new PublishedFileCollection(matter.Context);

            var filesCriteria = new Criteria()
                .Add(new Criterion(PublishingEntity.PublishedFile, PublishedFileAttributes.ObjectId, matter.Id,
                    Criterion.Operators.IsEqualTo), Criteria.LogicalOperartors.And)
                .Add(new Criterion(PublishingEntity.PublishedFile, PublishedFileAttributes.PublishedClassId,
                    matter.ClassId, Criterion.Operators.IsEqualTo), Criteria.LogicalOperartors.And);

            files.Load(filesCriteria);

            foreach (var file in files)
            {
                // IsDeleted is set so that SyncPublishedFile takes its deletion branch.
                // Notification is off for this call.
                file.IsDeleted = true;
                status = file.Delete();

                if (status == Status.NoError)
                {
                    status = SyncPublishedFile(webClient, file, false);
                }

                if (status != Status.NoError) return status;
            }

            // The remote matter is identified by the entity key together with the local matter id.
            return webClient.DeleteMatter(GetExternalId(matter.Context), matter.Id);
        }

        /// <summary>
        /// Makes a login's name match the actor's emails, makes sure the login has a remote key
        /// that still works (recreating it if needed), and saves the login.
        /// </summary>
        public static Status SyncPublishedLogin(FileSharingWeb webClient, PublishedLogin login, bool notify)
        {
            var context = login.Context;
            // The login's ObjectId must resolve to an actor; otherwise this throws.
            var actor = ActorCreator.Instance.Create(login.ObjectId, context);

            if (actor == null)
            {
                throw new Exception($"La personne avec l'ID {login.ObjectId} n'est pas trouvable.");
            }

            if (actor.Emails.Any() && (string.IsNullOrEmpty(login.LoginName) ||
                                       !actor.Emails.Any(x => x.Address.Trim().Equals(login.LoginName.Trim(), StringComparison.OrdinalIgnoreCase))))
            {
                login.LoginName = actor.Emails.First().Address.Trim();
            }

            if (!string.IsNullOrEmpty(login.LoginKey))
            {
                if (!webClient.CheckLoginId(login.LoginKey))
                {
                    // The login has been deleted from the Login manager, and thus must be recreated.
                    login.LoginKey = "";
                }
            }

            // The name is captured before the remote lookup. If the lookup fails and clears the
            // name, this value restores it below.
            var oldLoginName = login.LoginName;

            // Try to find login in remote FileSharing - in cases when the login is created in another jccommon instance,
            // for example, in corporate book issuer
            if (string.IsNullOrEmpty(login.LoginKey) && !string.IsNullOrEmpty(login.LoginName))
            {
                login.LoginKey = webClient.GetLoginId(login.LoginName);

                if (string.IsNullOrEmpty(login.LoginKey))
                {
                    // Not found? Then reset login name too
                    login.LoginName = "";
                }
            }

            var actorContent = ActorToDataContract(actor);

            // The actor is exported before this check, and an actor without email always throws
            // here.
            if (actor.Emails.Count == 0)
                throw new Exception(string.Format(FileSharingStrings.PublishLoginNoEmailError, actor.DisplayName));
            var newEmailAddress = actor.Emails.First().Address.Trim();
            // The saved name wins, and the first email is used only when no name was saved. For
            // example, an empty saved name gives the trimmed first email.
            login.LoginName = !string.IsNullOrEmpty(oldLoginName) ? oldLoginName : newEmailAddress;
            // CreateLogin is called only when no valid key was found above, and its result then
            // becomes the stored key.
            if (string.IsNullOrEmpty(login.LoginKey))
                login.LoginKey = webClient.CreateLogin(login.LoginName, actorContent, actor.Id, notify);

            return login.Save();
        }

        /// <summary>
        /// Copies matter-type classification items from the entity context into the
        /// jurisdiction-zone context in two passes. Items with a SystemId above 0 are matched by
        /// SystemId. Items with SystemId 0 are matched through FileSharingMapping keys. The
        /// classification cache of the zone context is cleared at the end.
        /// </summary>
        public static Status SyncMatterTypes(Context entityContext, Context jzContext)
        {
            Status status = Status.NoError;

            Singleton<LocalizableStringManager>.Instance.ResetStringList("classification_item_value", entityContext);
            Singleton<LocalizableStringManager>.Instance.ResetStringList("classification_item_value", jzContext);

            var entityMatterTypes = BTClassification.GetClassificationDef(entityContext,
                ClassificationSystemIds.MatterTypes);
            var jzMatterTypes =
                BTClassification.GetClassificationDef(jzContext, ClassificationSystemIds.MatterTypes);

            bool mustSave = false;
            // GetRecursiveList flattens nested items. Items without a Value are skipped.
            foreach (ClassificationItem entityItem in entityMatterTypes.Items.GetRecursiveList().Where(x => x.SystemId > 0))
            {
                if (entityItem.Value != null)
                {
                    var jzItem = jzMatterTypes.Items.GetRecursiveList().FirstOrDefault(x => x.SystemId == entityItem.SystemId);

                    if (jzItem == null)
                    {
                        // The new item takes the entity item's SystemId, so the next run matches
                        // it instead of creating it again.
                        jzItem = BTClassification.CreateClassificationItem(jzMatterTypes, entityItem.Value.Values, jzContext, null, entityItem.SystemId);
                        mustSave = true;
                    }
                    else
                    {
                        // A true result from SetValuesFrom triggers saving the value and the
                        // definition.
                        if (jzItem.Value != null && jzItem.Value.SetValuesFrom(entityItem.Value, true))
                        {
                            jzItem.Value.Save(jzContext, "classification_item_value");
                            mustSave = true;
                        }
                    }
                }
            }

            // A failed save ends the method before the second pass runs.
            if (mustSave)
                status = jzMatterTypes.Save();

            if (status != Status.NoError)
                return status;

            mustSave = false;
            // This is a deferred query, so Any and the foreach each walk the recursive list again.
            var noSystemIdItems = entityMatterTypes.Items.GetRecursiveList().Where(x => x.SystemId == 0);

            if (noSystemIdItems.Any())
            {
                var entityMapping = new FileSharingMapping(entityContext);
                var jzMapping = new FileSharingMapping(jzContext);

                foreach (var entityItem in noSystemIdItems)
                {
                    // The entity-side mapping gives a key, and the zone-side mapping turns that
                    // key into a local item id. A value of 0 or less means the item has not been
                    // mapped yet.
                    var key = entityMapping.GetObjectKey(entityItem);
                    var jzItemId = jzMapping.GetObjectIdFromKey(key);
                    ClassificationItem jzItem = null;

                    if (jzItemId > 0)
                    {
                        jzItem = jzMatterTypes.Items.GetRecursiveList().FirstOrDefault(x => x.Id == jzItemId);
                    }

                    if (entityItem.Value != null)
                    {
                        if (jzItem == null)
                        {
                            // The new item is saved and mapped right away, so a later run finds it
                            // through the key. BasedOnSystemId is copied from the entity item.
                            jzItem = BTClassification.CreateClassificationItem(jzMatterTypes, entityItem.Value.Values, jzContext);
                            jzItem.BasedOnSystemId = entityItem.BasedOnSystemId;
                            jzItem.Save();
                            jzMapping.SetObjectKey(jzItem, key);
                        }
                        else
                        {
                            if (jzItem.Value != null && jzItem.Value.SetValuesFrom(entityItem.Value, true))
                            {
                                jzItem.Value.Save(jzContext, "classification_item_value");
                                mustSave = true;
                            }
                        }
                    }
                }
            }

            if (mustSave)
                status = jzMatterTypes.Save();

            // The cache is cleared whatever the save status was.
            ClassificationDefCollection.ClearCache(jzContext, true);

            return status;
        }

        /// <summary>
        /// Checks an email against the file-sharing context. A user-name match, ignoring case,
        /// gives NoError. An alias match in that context, or failing that in the public
        /// multi-entity context, gives UserDefined - 1 and puts the aliased user name in newEmail.
        /// No match gives UserDefined + 4. Exceptions are logged and rethrown.
        /// </summary>
        public static Status CheckUserLogin(string email, Context instanceContext, out string newEmail)
        {
            var loginStatus = Status.UserDefined + 4;
            newEmail = null;

            try
            {
                var context = GetFileSharingContext(instanceContext);
                var user = new UserLogin(context);

                var criterion = new Criterion(
                     CoreLoginEntity.UserLogin, UserLoginAttributes.UserName, email, Criterion.Operators.EqualIgnoreCase);

                if (user.Load(criterion) == Status.NoError)
                {
                    return Status.NoError;
                }
                else
                {
                    var alias = new UserAlias(context);
                    criterion = new Criterion
                        (
                         CoreLoginEntity.UserAlias, UserAliasAttributes.AliasName, email, Criterion.Operators.EqualIgnoreCase);

                    if (alias.Load(criterion) == Status.NoError)
                    {
                        newEmail = alias.UserLoginRef.UserName;
                        return Status.UserDefined - 1;
                    }
                    else
                    {
                        // The public context comes from the multi-entities configuration, so it
                        // can find an alias defined outside the zone context.
                        Context publicContext = context.GetMultiEntitiesConfig().CreateContext();
                        alias = new UserAlias(publicContext);
                        criterion = new Criterion
                        (
                         CoreLoginEntity.UserAlias, UserAliasAttributes.AliasName, email, Criterion.Operators.EqualIgnoreCase);

                        if (alias.Load(criterion) == Status.NoError)
                        {
                            newEmail = alias.UserLoginRef.UserName;
                            return Status.UserDefined - 1;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                Log.Error(ex);
                throw ex;
            }

            return loginStatus;
        }
    }
}
