/*
 * Publishes local files and their access rights to a remote file-sharing web service over WCF, and
 * keeps the local publishing records in step with that service. The public entry points
 * PublishFile and SyncPublishedFile open a client for the configured service URL and start a
 * session from the licensing and user context. They then run the work with the returned session
 * key and, once it returns, end the session; the overloads that take a client and key work inside
 * a session the caller already holds. Before a file is sent, its linked matter must exist
 * remotely, and every permitted login must resolve to a remote login key through
 * SyncPublishedLogin, which checks, looks up or creates that key. Remote keys returned by the
 * service are written back onto the local records, which are saved last.
 */
using System;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Logging;
using System.ServiceModel;
using OBVATO.ImportExport;
using OBVATO.DataContracts;
using System.IO;
using System.Collections.Generic;
using OBVATO.Core.Filter;
using OBVATO.Licensing;
using System.Linq;
using OBVATO.Utilities;
using OBVATO.FileSharing.Client.WebFileSharing;
using OBVATO.FileSharing.WebEntity;
using System.ServiceModel.Channels;
using System.Net;
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using System.Threading;

namespace OBVATO.FileSharing.Client
{
    public class FileSharingHelper
    {        
        /// <summary>
        /// Maximum array length in the reader quotas, 65536 bytes; the MaxReceivedMessageSize set
        /// below is exactly ten times this.
        /// </summary>
        private const int c_max_bufferSize = 1024 * 64;
        const string c_LoginExternalClass = "Login";
        const string c_FileExternalClass = "File";
        /// <summary>
        /// Backing field for Log, filled on its first read.
        /// </summary>
        private static Logger m_logger;

        /// <summary>
        /// Builds the binding with 15 seconds to open and 3 minutes per send. Transport security
        /// without client credentials is chosen only when the URL begins with https, in any letter
        /// case; every other URL gets no security at all.
        /// </summary>
        private static Binding GetBinding(string url)
        {
            WSHttpBinding binding = new WSHttpBinding();
            binding.OpenTimeout = new TimeSpan(0, 0, 15);
            binding.SendTimeout = new TimeSpan(0, 3, 0);
            binding.ReaderQuotas.MaxArrayLength = c_max_bufferSize;
            binding.MaxReceivedMessageSize = 655360;
            if (url.StartsWith("https", StringComparison.OrdinalIgnoreCase))
            {
                binding.Security.Mode = SecurityMode.Transport;
                binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.None;
            }
            else
            {
                binding.Security.Mode = SecurityMode.None;
            }
            return binding;
        }

        public static FileSharingClient GetFileSharingClient(string url)
        {
            // The client is opened before it is returned, so callers can call InitSession on it at
            // once; the using blocks below dispose it, which closes it.
            FileSharingClient webClient = new FileSharingClient(GetBinding(url), new EndpointAddress(url));
            webClient.Open();
            return webClient;
        }

        /// <summary>
        /// Starts a remote session and returns the session key that every other service call in
        /// this class takes.
        /// </summary>
        public static string InitSession(FileSharingClient webClient, Context context)
        {
            SessionInfo info = new SessionInfo();
            LicensingModule licModule = LicensingModule.GetLicensingModule(context);
            //Si c'est un caseworks, le nom doit être celui du bureau
            //S'il n'y a pas de bureau, le nom doit être le nom du client
            InfoBureau concernedBureau = context.GetCurrentInfoBureau();
            info.EntityName = (concernedBureau != null ? concernedBureau.ActorRef.DisplayName : licModule.RegClientNo);            
            info.CurrentUser = context.CurrentUserCode;
            // Unlike EntityName, EntityKey is the registration client number whether or not an
            // office exists, and the current user code fills both user fields.
            info.EntityKey = licModule.RegClientNo;
            info.CurrentUserKey = context.CurrentUserCode;
            return webClient.InitSession(info);
        }

        public static void TerminateSession(FileSharingClient webClient, string sessionKey)
        {
            webClient.TerminatesSession(sessionKey);
        }

        /// <summary>
        /// Returns the remote key for an actor. It reuses a key stored on a local published-file
        /// record linked to this actor, and creates the actor remotely only when no key is stored
        /// or the server no longer confirms it.
        /// </summary>
        public static string CreateActor(FileSharingClient webClient, Actor actor, string sessionKey)
        {
            string remoteActorKey = "";
            Criteria fileCritPhysicalActor = new Criteria();
            Criteria subCrit1 = new Criteria();
            // The three class-id terms are ORed and then ANDed with the actor id, so records saved
            // under Actor or either subtype id all match.
            subCrit1.Add(new Criterion(PublishingEntity.File, PublishedFileAttributes.LinkTo, ClassIds.Get(typeof(Actor)), Criterion.Operators.Is), Criteria.LogicalOperartors.OR);
            subCrit1.Add(new Criterion(PublishingEntity.File, PublishedFileAttributes.LinkTo, ClassIds.Get(typeof(PhysicalActor)), Criterion.Operators.Is), Criteria.LogicalOperartors.OR);
            subCrit1.Add(new Criterion(PublishingEntity.File, PublishedFileAttributes.LinkTo, ClassIds.Get(typeof(MoralActor)), Criterion.Operators.Is), Criteria.LogicalOperartors.OR);
            fileCritPhysicalActor.Add(subCrit1, Criteria.LogicalOperartors.AND);
            fileCritPhysicalActor.Add(new Criterion(PublishingEntity.File, PublishedFileAttributes.LinkIdTo, actor.Id, Criterion.Operators.Is), Criteria.LogicalOperartors.AND);
            PublishedFileCollection thisPublishedFileColl = new PublishedFileCollection(actor.Context);
            thisPublishedFileColl.Load(fileCritPhysicalActor);
            // Only the first record that carries a remote key is checked; if the server rejects
            // that key, the other records are not tried and a new remote actor is created.
            PublishedFile thisPublishedFile = thisPublishedFileColl.FirstOrDefault(x => !string.IsNullOrEmpty(x.RemoteBOKey));
            if (thisPublishedFile != null)
            {
                if (webClient.CheckActorId(sessionKey, thisPublishedFile.RemoteBOKey)) remoteActorKey = thisPublishedFile.RemoteBOKey;
            }            
            if (string.IsNullOrEmpty(remoteActorKey))
            {
                DCJCDataContainer contract = ActorToDataContract(actor);
                remoteActorKey = webClient.CreateActor(sessionKey, contract, actor.Id);
            }
            return remoteActorKey;
        }
        /// <summary>
        /// Same reuse-or-create flow as CreateActor, applied to a matter; despite its name,
        /// remoteActorKey holds the matter's remote key here.
        /// </summary>
        public static string CreateMatter(FileSharingClient webClient, Matter matter, string sessionKey)
        {
            string remoteActorKey = "";
            Criteria fileCritPhysicalActor = new Criteria();
            // Accepts any class id returned by GetDerivedClassIds for Matter, matched with an In
            // criterion instead of ORed Is terms.
            fileCritPhysicalActor.Add(new Criterion(PublishingEntity.File, PublishedFileAttributes.LinkTo, ClassIds.GetDerivedClassIds(typeof(Matter), true), Criterion.Operators.In), Criteria.LogicalOperartors.AND);
            fileCritPhysicalActor.Add(new Criterion(PublishingEntity.File, PublishedFileAttributes.LinkIdTo, matter.Id, Criterion.Operators.Is), Criteria.LogicalOperartors.AND);
            PublishedFileCollection thisPublishedFileColl = new PublishedFileCollection(matter.Context);
            thisPublishedFileColl.Load(fileCritPhysicalActor);
            PublishedFile thisPublishedFile = thisPublishedFileColl.FirstOrDefault(x => !string.IsNullOrEmpty(x.RemoteBOKey));
            if (thisPublishedFile != null)
            {
                if (webClient.CheckMatterId(sessionKey, thisPublishedFile.RemoteBOKey)) remoteActorKey = thisPublishedFile.RemoteBOKey;
            }
            if (string.IsNullOrEmpty(remoteActorKey))
            {
                DCJCDataContainer contract = MatterToDataContract(matter);
                remoteActorKey = webClient.CreateMatter(sessionKey, contract, matter.Id);
            }
            return remoteActorKey;
        }

        /// <summary>
        /// Sends a local file and returns its remote key, or an empty string when the HTTP post
        /// fails. allowedLoginKey must not be null, while excludedNotifyKey is sent only when it is
        /// given.
        /// </summary>
        public static string UploadFile(FileSharingClient webClient, string localFileName, string remoteFileName, string remoteFileKey, string remoteObjectKey, string group, List<string> allowedLoginKey, string sessionKey,
            List<string> excludedNotifyKey = null, bool showTableOfContent = false)
        {
            string remoteFileKeyAns = "";
            UploadedFileInfo info = new UploadedFileInfo();
            info.FileName = remoteFileName;
            // FileInfo.Length throws when the local file does not exist, and this happens before
            // any service call is made.
            info.Size = new FileInfo(localFileName).Length;
            // The creation and modification times sent are both the current time, not the file's
            // own timestamps.
            info.FileCreation = DateTime.Now;
            info.FileModification = DateTime.Now;            
            info.ObjectKey = remoteObjectKey;            
            info.AllowedUsers = allowedLoginKey.ToArray();
            info.FileKey = remoteFileKey;
            info.FileGroup = group;
            info.ShowTableOfContent = showTableOfContent;
            if (excludedNotifyKey != null) info.ExcludedNotifyUsers = excludedNotifyKey.ToArray();
            // UploadStart registers the metadata and returns the URL that the raw bytes must be
            // posted to.
            string uploadUrl = webClient.UploadStart(sessionKey, info);
            if (DoUploadFile(uploadUrl, localFileName))
            {
                // The CRC32 is computed from the same local file after the post and handed to
                // UploadTerminate, whose return value becomes the remote file key.
                remoteFileKeyAns = webClient.UploadTerminate(sessionKey, Crc32.ComputeFromFile(localFileName));
            }
            return remoteFileKeyAns;
        }

        /// <summary>
        /// Posts the file to the given URL with WebClient. Any exception, for example from a
        /// malformed URL or an HTTP error status, is logged and turned into false instead of being
        /// thrown.
        /// </summary>
        private static bool DoUploadFile(string fileUploadUrl, string localFileName)
        {
            bool res = false;
            using (MethodLogger ml = LoggerHelper.CreateMethodLogger(Log, "DoUploadFile"))
            {                
                try
                {
                    using (WebClient webClient = new WebClient())
                    {
                        AutoResetEvent doneEvent = new AutoResetEvent(false);
                        Uri targetUrl = new Uri(fileUploadUrl);
                        string method = "POST";
                        webClient.UploadFile(targetUrl, method, localFileName);
                        res = true;
                    }
                }
                catch (Exception ex)
                {
                    ml.Error(ex.Message);
                    Log.Error(ex);
                }
            }
            return res;
        }

        /// <summary>
        /// Replaces the allowed users of a remote file. The exclusion variant is used whenever an
        /// exclusion list is passed, even an empty one. Any exception is caught and reported as
        /// false, just like a refusal from the server.
        /// </summary>
        public static bool UpdateFilePermissions(FileSharingClient webClient, string remoteFileKey, string remoteObjectKey, List<string> allowedLoginKey, string sessionKey,
            List<string> excludedNotifyKey = null)
        {
            try
            {
                if (excludedNotifyKey != null) return webClient.ModifyAllowedUsersWithExclusion(sessionKey, remoteObjectKey, remoteFileKey, allowedLoginKey.ToArray(), excludedNotifyKey.ToArray());
                return webClient.ModifyAllowedUsers(sessionKey, remoteObjectKey, remoteFileKey, allowedLoginKey.ToArray());
            }
            catch (Exception)
            {                
            }
            return false;
        }

        /// <summary>
        /// Exports an actor through Exporter, keyed by the registration client number and without
        /// classifications.
        /// </summary>
        public static DCJCDataContainer ActorToDataContract(Actor actor)
        {
            Exporter exporter = new Exporter(actor.Context, GetExternalId(actor.Context));
            exporter.ExportClassifications = false;
            return exporter.ExportActor(actor, null);
        }

        /// <summary>
        /// Exports a trimmed copy rather than the matter itself. The copy carries only the id,
        /// number, description and language, the intervenors holding a matter-responsible,
        /// client-responsible or client role, and a fixed matter type.
        /// </summary>
        public static DCJCDataContainer MatterToDataContract(Matter matter)
        {
            Matter matterTemp = new Matter(matter.Context);
            matterTemp.Id = matter.Id;
            matterTemp.Number = matter.Number;            
            matterTemp.Description = matter.Description;
            matterTemp.Language = matter.Language;
            matterTemp.Intervenors.AddRange(matter.Intervenors.Where(x => x.HasRole(IntervenorRoleSystemIds.MatterResponsible) || x.HasRole(IntervenorRoleSystemIds.ClientResponsible) || x.HasRole(IntervenorRoleSystemIds.Client)));
            ClassificationDef thisClDef = BTClassification.GetClassificationDef(matter.Context, ClassificationSystemIds.MatterTypes);
            // The matter type is always the matter-types item with SystemId 7, whatever type the
            // source matter has; that item must exist for the next line to succeed.
            ClassificationItem thisMatterType = thisClDef.Items.FirstOrDefault(x => x.SystemId == 7);
            matterTemp.MatterTypeId = thisMatterType.Id;
            Exporter exporter = new Exporter(matter.Context, GetExternalId(matter.Context));
            exporter.ExportClassifications = false;
            return exporter.ExportMatter(matterTemp, null);
        }

        /// <summary>
        /// Makes the file's permissions match allowedActors, first resolving each actor to a local
        /// PublishedLogin with a confirmed remote key. Permissions whose login belongs to no
        /// allowed actor are removed, and a null allowedActors removes all of them.
        /// </summary>
        public static void UpdateFilePermission(FileSharingClient webClient, PublishedFile file, IEnumerable<Actor> allowedActors, string sessionKey)
        {
            // Loads every published login without criteria; the loop then searches them in memory
            // by class id and object id.
            PublishedLoginCollection existingLoginColl = new PublishedLoginCollection(file.Context);
            existingLoginColl.Load();
            // Existing permissions keyed by login id; ToDictionary throws if two permissions share
            // a login. Entries still left here after the loop are the ones to drop.
            Dictionary<int, FilePermission> existingPermColl = file.Permissions.ToDictionary<FilePermission, int>(x => x.PublishedLoginId);
            if (allowedActors != null)
            {
                foreach (Actor item in allowedActors)
                {
                    int actorClassId = item.ClassId;
                    int actorId = item.Id;
                    PublishedLogin aLogin = existingLoginColl.FirstOrDefault(x => x.ObjectClassId == actorClassId && x.ObjectId == actorId);
                    if (aLogin != null)
                    {
                        // An already published actor with no email is skipped entirely. Its
                        // permission therefore stays in the dictionary and is removed at the end;
                        // for example, an actor whose only email was deleted loses access to the
                        // file.
                        if (item.Emails.Count == 0)
                        {
                            continue;
                        }
                        Email anEmail = item.Emails.FirstOrDefault(x => x.Address.Trim().Equals(aLogin.LoginName, StringComparison.OrdinalIgnoreCase));
                        // When the stored login name matches none of the actor's emails (trimmed,
                        // case-insensitive), the old login is deleted. A fresh, unsaved login is
                        // then built on the first email, so the steps below find or create a
                        // remote login for it.
                        if (anEmail == null)
                        {
                            aLogin.Delete();                            
                            aLogin = new PublishedLogin(file.Context);
                            aLogin.ObjectClassId = actorClassId;
                            aLogin.ObjectId = actorId;
                            aLogin.LoginName = item.Emails.First().Address.Trim();
                        }
                    }
                    if (aLogin != null)
                    {
                        // A stored remote key is kept only if the server still confirms it;
                        // otherwise it is blanked so that the lookup below runs.
                        if (!string.IsNullOrEmpty(aLogin.LoginKey))
                        {
                            if (!webClient.CheckLoginId(sessionKey, aLogin.LoginKey))
                            {
                                aLogin.LoginKey = "";
                            }
                        }
                    }
                    else
                    {
                        aLogin = new PublishedLogin(file.Context);
                        aLogin.ObjectClassId = actorClassId;
                        aLogin.ObjectId = actorId;   
                    }
                    // Looking up by name first reuses a remote login that already exists for that
                    // email. A miss clears the name, and the next block refills it.
                    if (string.IsNullOrEmpty(aLogin.LoginKey) && !string.IsNullOrEmpty(aLogin.LoginName))
                    {
                        aLogin.LoginKey = webClient.GetLoginId(sessionKey, aLogin.LoginName);
                        if (string.IsNullOrEmpty(aLogin.LoginKey))
                        {
                            aLogin.LoginName = "";
                        }
                    }
                    // With still no key, the login is rebuilt from the actor's first email, looked
                    // up once more and otherwise created remotely from the exported actor data. An
                    // actor with no email cannot get a login, and the whole call throws.
                    if (string.IsNullOrEmpty(aLogin.LoginKey))
                    {
                        DCJCDataContainer contract = ActorToDataContract(item);
                        if (item.Emails.Count == 0)
                        {
                            throw new Exception(string.Format(FileSharingStrings.PublishLoginNoEmailError, item.DisplayName));
                        }
                        aLogin.LoginName = item.Emails.First().Address.Trim();
                        aLogin.LoginKey = webClient.GetLoginId(sessionKey, aLogin.LoginName);
                        if (string.IsNullOrEmpty(aLogin.LoginKey))
                        {
                            aLogin.LoginKey = webClient.CreateLogin(sessionKey, aLogin.LoginName, contract, item.Id);
                        }
                    }
                    // Only changed logins are saved; the permission step below is keyed by the
                    // login's Id.
                    if (aLogin.IsDirty)
                    {
                        aLogin.Save();
                    }
                    // A permission that already exists is kept by taking it out of the removal
                    // set; otherwise a new permission is added for this login.
                    if (existingPermColl.ContainsKey(aLogin.Id))
                    {
                        existingPermColl.Remove(aLogin.Id);
                    }
                    else
                    {
                        FilePermission newPerm = new FilePermission(file.Context);
                        newPerm.PublishedLoginId = aLogin.Id;
                        file.Permissions.Add(newPerm);
                    }
                }
            }
            // What remains belongs to logins with no allowed actor in this call, or to actors that
            // were skipped above.
            foreach (FilePermission item in existingPermColl.Values)
            {
                file.Permissions.Remove(item);
            }
        }

        /// <summary>
        /// The registration client number serves as the external id for both exports.
        /// </summary>
        private static string GetExternalId(Context context)
        {
            LicensingModule licensingModule = LicensingModule.GetLicensingModule(context);
            return licensingModule.RegClientNo;
        }        

        /// <summary>
        /// Created on first read and cached in m_logger.
        /// </summary>
        private static Logger Log
        {
            get
            {
                if (m_logger == null) m_logger = Logger.GetLogger("FileSharingHelper");
                return m_logger;
            }
        }

        
        #region Publishing
        /// <summary>
        /// Publie un fichier dans la zone collaborative des clients
        /// </summary>
        public static Status PublishFile(PublishedFile file, string filename, bool notify = true)
        {
            // Wraps the overload below in its own client and session; any exception is logged and
            // then rethrown to the caller.
            try
            {
                FileSharingModule fileSharingModule = FileSharingModule.GetModule(file.Context);
                using (FileSharingClient webClient = GetFileSharingClient(fileSharingModule.GetFileSharingServiceURL()))
                {
                    //Ouvrir la session
                    string sessionKey = FileSharingHelper.InitSession(webClient, file.Context);
                    Status res = FileSharingHelper.PublishFile(webClient, sessionKey, file, filename, notify);
                    //Fermer la session
                    webClient.TerminatesSession(sessionKey);
                    
                    return res;
                }
            }
            catch (Exception ex)
            {
                FileSharingHelper.Log.Error(ex);
                throw ex;
            }
        }
        /// <summary>
        /// Publie un fichier dans la zone collaborative des clients
        /// </summary>
        public static Status PublishFile(FileSharingClient webClient, string sessionKey, PublishedFile file, string filename, bool notify = true)
        {
            Status status = Status.Succeed;
            Context context = file.Context;
            // The file's linked object id is read as a matter id, and the remote file is placed
            // under that matter.
            Matter matter = Singleton<MatterCreator>.Instance.Create(file.LinkToObjectId, context);

            //Si le dossier n'est pas publié, l'obligation de le faire, parce que le postage de fichier est lié au dossier
            if (string.IsNullOrEmpty(file.RemoteBOKey) || !webClient.CheckMatterId(sessionKey, file.RemoteBOKey))
            {
                // A missing or rejected matter key makes this create the remote matter. The stored
                // file key is cleared at the same time, so no earlier file key is sent with the
                // upload.
                DCJCDataContainer matterExported = MatterToDataContract(matter);
                file.RemoteBOKey = webClient.CreateMatter(sessionKey, matterExported, matter.Id);
                file.RemoteFileKey = "";
            }
            // An empty key returned by CreateMatter is treated as a server error.
            if (string.IsNullOrEmpty(file.RemoteBOKey))
            {
                throw new Exception("Le serveur a retourné une erreur");
            }
            file.LastPublish = DateTime.Now;
            // Each permitted login is synced first. The first status that is not Succeed is
            // returned at once, before any upload and without saving the file, although
            // LastPublish is already set in memory.
            foreach (FilePermission perm in file.Permissions)
            {
                status = FileSharingHelper.SyncPublishedLogin(webClient, sessionKey, perm.PublishedLoginRef);
                if (status != Status.Succeed) return status;
            }
            // Allowed keys come from every permission. The second list is passed to UploadFile as
            // the exclusion list: with notify, it holds the logins whose Notification flag is off;
            // without notify, it holds every allowed login.
            List<string> allowedPermList = file.Permissions.Select(x => x.PublishedLoginRef.LoginKey).ToList();
            List<string> notifPermList = notify ? file.Permissions.Where(x => !x.Notification).Select(x => x.PublishedLoginRef.LoginKey).ToList() : allowedPermList;
            string remoteFileName = file.Name;
            if (string.IsNullOrEmpty(remoteFileName))
            {
                if (file.Definition != null)
                {
                    // Name fallback order: the file's name, then the definition's name in the
                    // matter's language code ("fr" when the matter has no language) or the
                    // definition's plain Name, then the matter number. For example, an unnamed
                    // file whose definition has only an "en" entry, on a matter with no language,
                    // gets the definition's Name.
                    string languageCode = (matter.Language != null ? matter.Language.Code : "fr");
                    remoteFileName = (file.Definition.LocalizableName != null && file.Definition.LocalizableName.Values.ContainsKey(languageCode)) ? file.Definition.LocalizableName.Values[languageCode] : file.Definition.Name;
                }
                else
                {
                    remoteFileName = matter.Number;
                }
            }
            // ".pdf" is appended whichever source the name came from.
            remoteFileName += ".pdf";
            // Sent with the file type as the group and the table of contents shown. The file key
            // passed in is the stored one, which is empty after a matter re-creation above.
            file.RemoteFileKey = FileSharingHelper.UploadFile(webClient, filename, remoteFileName, file.RemoteFileKey, file.RemoteBOKey, file.FileType.ToString(), allowedPermList, sessionKey, notifPermList, true);
            if (string.IsNullOrEmpty(file.RemoteFileKey))
            {
                throw new Exception("Le serveur a retourné une erreur");
            }
            // If the local save fails, the file just uploaded is deleted remotely and the failed
            // status is returned, so the server keeps no file that lacks a saved local record.
            status = file.Save();
            if (status != Status.Succeed)
            {
                webClient.DeleteRemoteFile(sessionKey, file.RemoteBOKey, file.RemoteFileKey);
            }
            return status;
        }

        /// <summary>
        /// Synchronise toutes les configurations de zone collaborative d'un fichier avec le serveur partagé
        /// </summary>
        public static Status SyncPublishedFile(PublishedFile file, bool notify = true)
        {            
            // Same client-and-session wrapper as PublishFile, here around the sync overload below.
            try
            {
                FileSharingModule fileSharingModule = FileSharingModule.GetModule(file.Context);
                using (FileSharingClient webClient = GetFileSharingClient(fileSharingModule.GetFileSharingServiceURL()))
                {
                    //Ouvrir la session
                    string sessionKey = FileSharingHelper.InitSession(webClient, file.Context);
                    Status res = FileSharingHelper.SyncPublishedFile(webClient, sessionKey, file, notify);
                    //Fermer la session
                    webClient.TerminatesSession(sessionKey);
                    
                    return res;
                }
            }
            catch (Exception ex)
            {
                FileSharingHelper.Log.Error(ex);
                throw ex;
            }               
        }
        /// <summary>
        /// Synchronise toutes les configurations de zone collaborative d'un fichier avec le serveur partagé
        /// </summary>
        public static Status SyncPublishedFile(FileSharingClient webClient, string sessionKey, PublishedFile file, bool notify = true)
        {
            Context context = file.Context;
            Matter matter = Singleton<MatterCreator>.Instance.Create(file.LinkToObjectId, context);
            //Si le dossier n'est pas publié, l'obligation de le faire, parce que le postage de fichier est lié au dossier
            if (string.IsNullOrEmpty(file.RemoteBOKey) || !webClient.CheckMatterId(sessionKey, file.RemoteBOKey))
            {
                DCJCDataContainer matterExported = MatterToDataContract(matter);
                file.RemoteBOKey = webClient.CreateMatter(sessionKey, matterExported, matter.Id);
                file.RemoteFileKey = "";
            }
            // A deleted file is removed remotely only when both keys are set, and a delete refused
            // by the server throws. Success is returned without saving the local record; if the
            // matter was recreated just above, the file key is empty and nothing is deleted.
            if (file.IsDeleted)
            {
                if (!string.IsNullOrEmpty(file.RemoteBOKey) && !string.IsNullOrEmpty(file.RemoteFileKey) && !webClient.DeleteRemoteFile(sessionKey, file.RemoteBOKey, file.RemoteFileKey))
                {
                    throw new Exception("Le serveur a retourné une erreur");
                }                
                return Status.Succeed;
            }
            else
            {
                // A live file needs an existing remote file. After a matter re-creation above the
                // file key is empty, so syncing that file throws here.
                if (string.IsNullOrEmpty(file.RemoteBOKey) || string.IsNullOrEmpty(file.RemoteFileKey))
                {
                    throw new Exception("Le fichier n'existe pas");
                }
                file.LastPublish = DateTime.Now;
                foreach (FilePermission perm in file.Permissions)
                {
                    // As in PublishFile, the first login that fails to sync stops the whole sync,
                    // and its status is returned before any permission change.
                    Status res = FileSharingHelper.SyncPublishedLogin(webClient, sessionKey, perm.PublishedLoginRef);
                    if (res != Status.Succeed) return res;
                }
                string[] allowedPermList = file.Permissions.Select(x => x.PublishedLoginRef.LoginKey).ToArray();
                // With notify false every allowed key is excluded, so the exclusion call is made
                // whenever the file has at least one permission.
                string[] notifPermList = notify ? file.Permissions.Where(x => !x.Notification).Select(x => x.PublishedLoginRef.LoginKey).ToArray() : allowedPermList;
                //S'il y a des personnes à exclure des notifications, il faut utiliser la méthode plus subtile. Sinon, la méthode standard peut faire l'affaire.
                if (notifPermList.Any())
                {
                    if (!webClient.ModifyAllowedUsersWithExclusion(sessionKey, file.RemoteBOKey, file.RemoteFileKey, allowedPermList, notifPermList))
                    {
                        throw new Exception("Le serveur a retourné une erreur");
                    }
                }
                else
                {
                    if (!webClient.ModifyAllowedUsers(sessionKey, file.RemoteBOKey, file.RemoteFileKey, allowedPermList))
                    {
                        throw new Exception("Le serveur a retourné une erreur");
                    }
                }
                // The save stores LastPublish and any keys changed above, and its status is the
                // result.
                return file.Save();
            }
        }

        /// <summary>
        /// Makes sure one login has a confirmed remote key and a name that matches the actor, then
        /// saves it and returns the save status. The actor is built from the login's ObjectId
        /// alone; the login's class id is not used.
        /// </summary>
        public static Status SyncPublishedLogin(FileSharingClient webClient, string sessionKey, PublishedLogin login)
        {
            Context context = login.Context;
            Actor actor = Singleton<ActorCreator>.Instance.Create(login.ObjectId, context);
            if (actor == null)
            {
                throw new Exception(string.Format("La personne avec l'ID {0} n'est pas trouvable.",login.ObjectId));
            }
            // When the actor has emails and the stored name is empty or matches none of them
            // (trimmed, case-insensitive), the first email becomes the name. An actor with no
            // emails keeps whatever name the login already had.
            if(actor.Emails.Count>0 && (string.IsNullOrEmpty(login.LoginName) || !actor.Emails.Any(x=>x.Address.Trim().Equals(login.LoginName.Trim(), StringComparison.OrdinalIgnoreCase)) ))
            {
                login.LoginName = actor.Emails.First().Address.Trim();
            }
            if (!string.IsNullOrEmpty(login.LoginKey))
            {
                if (!webClient.CheckLoginId(sessionKey, login.LoginKey))
                {
                    login.LoginKey = "";
                }
            }
            // prevName is captured after the email alignment above, so it is the name to fall back
            // on if the lookup below clears it.
            string prevName = login.LoginName;
            if (string.IsNullOrEmpty(login.LoginKey) && !string.IsNullOrEmpty(login.LoginName))
            {
                login.LoginKey = webClient.GetLoginId(sessionKey, login.LoginName);
                if (string.IsNullOrEmpty(login.LoginKey))
                {
                    login.LoginName = "";
                }
            }
            // Example: the stored key is rejected and the name is N. The key is blanked, and
            // GetLoginId(N) returns empty, which clears the name. This block then restores N from
            // prevName, looks it up once more and, on a second miss, creates the login from the
            // exported actor data.
            if (string.IsNullOrEmpty(login.LoginKey))
            {
                DCJCDataContainer contract = ActorToDataContract(actor);
                if(actor.Emails.Count == 0)
                {
                    throw new Exception(string.Format(FileSharingStrings.PublishLoginNoEmailError, actor.DisplayName));
                }
                login.LoginName = string.IsNullOrEmpty(prevName) ? actor.Emails.First().Address.Trim() : prevName;
                login.LoginKey = webClient.GetLoginId(sessionKey, login.LoginName);
                if (string.IsNullOrEmpty(login.LoginKey))
                {
                    login.LoginKey = webClient.CreateLogin(sessionKey, login.LoginName, contract, actor.Id);
                }
            }
            return login.Save();
        }
        #endregion
    }
}
