/*
 * Wraps a PublishedFile record for editing and pushes it to the file-sharing service. Property
 * setters write straight through to the PublishedFile and raise change notifications. The matter,
 * file definition, permission model and publishable content are loaded lazily on first access and
 * cleared again in DetachData. Publish, AppendVdrContent, Save and Delete each run inside
 * Context.Storage.Transaction: they save or delete the record locally first and call
 * FileSharingWebHelper only when that returns Ok. Service exceptions become Status.Error, with the
 * message kept for FillErrorMsg or the login change kept in UserLoginChanged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.CoreObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Exceptions;
using OBVATO.Core.ExternalServices;
using OBVATO.Core.Filter;
using OBVATO.Core.MetaData;
using OBVATO.FileSharing.Client;
using OBVATO.Utilities;
using Newtonsoft.Json;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// Edit model over a PublishedFile. Validation is split between IsValid, used by Save, and
    /// ValidatePublish, used by Publish and AppendVdrContent.
    /// </summary>
    public class PublishedFileEditModel : BusinessObjectModel
    {
        /// <summary>
        /// Passed to every FileSharingWebHelper call and defaults to true in both constructors.
        /// </summary>
        private bool m_SendNotifications;
        /// <summary>
        /// Set only by the second constructor, so it stays null otherwise. Delete passes empty
        /// strings instead of this and m_DocumentUrl.
        /// </summary>
        private string m_HubRedirectUrl;
        private string m_DocumentUrl;
        /// <summary>
        /// Filled when the sharing service throws UserLoginChangedException during Publish or Save,
        /// carrying the old and new login back to the caller.
        /// </summary>
        private PublishingUserChanged m_UserLoginChanged;
        /// <summary>
        /// Used only by Publish for definition-based files: it turns the matter and PublishContents
        /// into the content array that is sent. When it is null, that branch sends nothing.
        /// </summary>
        public Func<Matter, List<PublishingContent>, List<PublishingContent>> OnGenerateContent = null;

        /// <summary>
        /// The fields below are lazy caches that DetachData resets to null.
        /// </summary>
        private PublishedFile m_PublishedFile;
        private Matter m_Matter;
        private FileDefinition m_Definition;
        /// <summary>
        /// Message of the last exception caught from the sharing service. Each public operation
        /// resets it first, and FillErrorMsg reports it at error level 0.
        /// </summary>
        private string m_ServiceError;
        private FilePermissionCollectionModel m_FilePermissions;
        private List<PublishingContent> m_PublishContents;

        #region Constructors

        public PublishedFileEditModel(PublishedFile publishedFile, bool sendNotifications = true) : base(publishedFile)
        {
            m_SendNotifications = sendNotifications;
        }
        public PublishedFileEditModel(PublishedFile publishedFile, string hubRedirectUrl, string documentUrl, bool sendNotifications = true) : base(publishedFile)
        {
            m_SendNotifications = sendNotifications;
            m_HubRedirectUrl = hubRedirectUrl;
            m_DocumentUrl = documentUrl;
        }

        /// <summary>
        /// Returns a permission for this file bound to the actor's published login, which
        /// BTPublishing reuses or creates with the optional email. Returns null when the actor id
        /// does not resolve. The result is not added to FilePermissions here.
        /// </summary>
        public FilePermissionModel CreateNewFilePermissionModel(int actorId, string emailAddress = null)
        {
            Actor actor =Singleton<ActorCachedCreator>.Instance.Create(actorId, Context);
            if (actor != null)
            {
                return new FilePermissionModel(new FilePermission(Context) { PublishedFileRef = PublishedFile, PublishedLoginRef = BTPublishing.GetOrCreatePublishedLogin(Context, actor, emailAddress) });
            }

            return null;
        }
        #endregion
        #region Properties

        public string RemoteFileKey
        {
            get { return PublishedFile.RemoteFileKey; }
        }
        public int[] JaltetroDocIds
        {
            get { return PublishedFile.JaltetroDocIds; }
            set
            {
                // Arrays compare by reference, so assigning a new array with identical contents
                // still raises the notification.
                if(PublishedFile.JaltetroDocIds != value)
                {
                    PublishedFile.JaltetroDocIds = value;
                    NotifyPropertyChanged("JaltetroDocIds");
                }
            }
        }
        public int DefinitionId
        {
            // A null definition id maps to 0, which the Definition property treats as no
            // definition.
            get { return PublishedFile.DefinitionId ?? 0; }
        }
        public string FileName
        {
            get { return PublishedFile.Name; }
            set
            {
                if (PublishedFile.Name != value)
                {
                    PublishedFile.Name = value;
                    NotifyPropertyChanged("FileName");
                }
            }
        }
        public string Comments
        {
            get { return PublishedFile.Comments; }
            set
            {
                if (PublishedFile.Comments != value)
                {
                    PublishedFile.Comments = value;
                    NotifyPropertyChanged("Comments");
                }
            }
        }
        /// <summary>
        /// Local file for Publish. When non-empty it takes precedence over every other content
        /// source. ValidatePublish requires it to exist for PDF files that have no remote key yet.
        /// </summary>
        public string FilePath { get; set; }
        public int MatterId
        {
            // The published file's link target is the matter id; 0 leaves Matter null.
            get { return PublishedFile.LinkToObjectId; }
        }
        public string MatterNumber
        {
            get { return Matter != null ? Matter.Number : string.Empty; }
        }

        public PublishedFileType FileType
        {
            get { return PublishedFile.FileType; }
            set
            {
                if (PublishedFile.FileType != value)
                {
                    PublishedFile.FileType = value;
                    NotifyPropertyChanged("FileType"); 
                }
            }
        }
        public PublishedFileFormat FileFormat
        {
            get { return PublishedFile.FileFormat; }
            set
            {
                if (PublishedFile.FileFormat != value)
                {
                    PublishedFile.FileFormat = value;
                    NotifyPropertyChanged("FileFormat");
                }
            }
        }
        public DateTime? LastPublish
        {
            get { return PublishedFile.LastPublish; }
        }
        public DateTime? ExpirationDate
        {
            get { return PublishedFile.ExpirationDate; }
            set
            {
                if (PublishedFile.ExpirationDate != value)
                {
                    PublishedFile.ExpirationDate = value;
                    NotifyPropertyChanged("ExpirationDate");
                }
            }
        }
        public FilePermissionCollectionModel FilePermissions
        {
            get
            {
                if (m_FilePermissions == null)
                {
                    // Wraps PublishedFile.Permissions once; the wrapper is reused until
                    // DetachData.
                    m_FilePermissions = new FilePermissionCollectionModel(PublishedFile.Permissions);
                }
                return m_FilePermissions;
            }
        }
        /// <summary>
        /// Computed once and cached. Selected document ids take priority over the file type.
        /// Otherwise MinuteBook and Briefcase load sections from the matter using the parsed
        /// definition and a flag that is true when the format is PDF. Any other type yields an
        /// empty list. Example: JaltetroDocIds {5} on a MinuteBook file loads only document 5's
        /// content.
        /// </summary>
        public List<PublishingContent> PublishContents
        {
            get
            {
                if (m_PublishContents == null)
                {
                    FileDefinitonData definitionData = null;
                    if (Definition != null && !string.IsNullOrEmpty(Definition.Content))
                    {
                        try
                        {
                            definitionData = JsonConvert.DeserializeObject<FileDefinitonData>(Definition.Content);
                        }
                        catch (System.Exception)
                        {
                            // Malformed definition JSON is swallowed, and the loaders then receive
                            // a null definition.
                            definitionData = null;
                        }
                    }

                    if (JaltetroDocIds != null && JaltetroDocIds.Length > 0)
                    {
                        m_PublishContents = BTPublishing.LoadJalteTroDocsContent(Matter, JaltetroDocIds);
                    }
                    else
                    {
                        switch (FileType)
                        {
                            case PublishedFileType.MinuteBook:
                                m_PublishContents = BTPublishing.LoadMinuteBookContent(Matter, definitionData, FileFormat == PublishedFileFormat.Pdf);
                                break;
                            case PublishedFileType.Briefcase:
                                m_PublishContents = BTPublishing.LoadBriefCaseSection(Matter, definitionData, FileFormat == PublishedFileFormat.Pdf);
                                break;
                            default:
                                m_PublishContents = new List<PublishingContent>();
                                break;
                        }
                    }
                }

                return m_PublishContents;
            }
        }
        public PublishingUserChanged UserLoginChanged
        {
            get { return m_UserLoginChanged; }
            set { m_UserLoginChanged = value; }
        }
        #endregion
        #region Methods
        /// <summary>
        /// Adds documents to the file and publishes only those documents. It validates first, then
        /// merges the ids into the record, saves, and sends to the service with the final flag set
        /// to true.
        /// </summary>
        public Status AppendVdrContent(int[] jaltetroDocIds)
        {
            m_ServiceError = null;

            if (!ValidatePublish())
            {
                return Status.InvalidObject;
            }
            
            return Context.Storage.Transaction(() =>
            {
                // New ids come first and duplicates are dropped. Example: stored {3,4} plus new
                // {4,7} gives {4,7,3}.
                PublishedFile.JaltetroDocIds = PublishedFile.JaltetroDocIds != null ? jaltetroDocIds.Concat(PublishedFile.JaltetroDocIds).Distinct().ToArray() : jaltetroDocIds;

                Status status = PublishedFile.Save();
                if (status == Status.Ok)
                {
                    try
                    {
                        // Only the ids passed in are sent, not the merged array.
                        status = FileSharingWebHelper.PublishFile(PublishedFile, jaltetroDocIds, m_HubRedirectUrl, m_DocumentUrl, m_SendNotifications, true);
                    }
                    catch (Exception ex)
                    {
                        m_ServiceError = ex.Message;
                        status = Status.Error;
                    }
                }

                return status;
            });

        }

        /// <summary>
        /// Validates, then saves the record. It next saves the logins of changed permissions, saves
        /// again, and finally publishes from one content source.
        /// </summary>
        public Status Publish()
        {
            m_ServiceError = null;

            if (!ValidatePublish())
            {
                return Status.InvalidObject;
            }
            return Context.Storage.Transaction(() =>
                {
                    Status status = PublishedFile.Save();
                    if (status == Status.Ok)
                    {
                        try
                        {
                            if (PublishedFile.Permissions.Any())
                            {
                                // Permissions whose entered email differs from their login name
                                // need their login saved. The loop keeps iterating after a failure
                                // but stops calling SaveNewPublishedLogin.
                                foreach (FilePermissionModel item in FilePermissions.Where(x => x.EmailAddress != x.PublishedLogin.LoginName))
                                {
                                    if (status == Status.Ok)
                                    {
                                        status = item.SaveNewPublishedLogin();
                                    }
                                }
                                if (status == Status.Ok)
                                {
                                    // Saved a second time so the record reflects the logins just
                                    // stored.
                                    status = PublishedFile.Save();
                                }
                            }

                            if (status != Status.Ok)
                            {
                                // Returns from the transaction lambda without contacting the
                                // service.
                                return status;
                            }
                            // Content source precedence: a local file path first. Next, with no
                            // definition, the stored document ids with the final flag false. Last,
                            // generated content when PublishContents is non-empty and
                            // OnGenerateContent is set. If none applies, the Ok status from saving
                            // is returned and nothing is sent.
                            if (!string.IsNullOrEmpty(FilePath))
                            {
                                status = FileSharingWebHelper.PublishFile(PublishedFile, FilePath, m_HubRedirectUrl, m_DocumentUrl, m_SendNotifications);
                            }
                            else if (Definition == null)
                            {
                                status = FileSharingWebHelper.PublishFile(PublishedFile, JaltetroDocIds, m_HubRedirectUrl, m_DocumentUrl, m_SendNotifications, false);
                            }
                            else if (PublishContents.Any() && OnGenerateContent != null)
                            {
                                status = FileSharingWebHelper.PublishFile(PublishedFile, OnGenerateContent(Matter, PublishContents).ToArray(), m_HubRedirectUrl, m_DocumentUrl, m_SendNotifications);
                            }
                        }
                        catch(UserLoginChangedException ex)
                        {
                            // A login change is reported through UserLoginChanged rather than
                            // m_ServiceError.
                            UserLoginChanged = new PublishingUserChanged { OldUserLogin = ex.OldUserLogin, NewUserLogin = ex.NewUserLogin };
                            status = Status.Error;
                        }
                        catch (Exception ex)
                        {
                            m_ServiceError = ex.Message;
                            status = Status.Error;
                        }
                    }
                    
                    return status;
                });
        }
        /// <summary>
        /// Requires IsValid. With permissions, it saves changed logins and then the file. With no
        /// permissions left, it marks the file deleted and deletes it instead; for an already saved
        /// file ValidateFilePermissions only warns in that case. Either way, an Ok result is then
        /// synced to the service.
        /// </summary>
        public override Status Save()
        {
            m_ServiceError = null;

            if (IsValid())
            {
                return Context.Storage.Transaction(() =>
                {
                    Status status = Status.Ok;
                    if (PublishedFile.Permissions.Any())
                    {
                        foreach (FilePermissionModel item in FilePermissions.Where(x => x.EmailAddress != x.PublishedLogin.LoginName))
                        {
                            if (status == Status.Ok)
                            {
                                status = item.SaveNewPublishedLogin();
                            }
                        }
                        if (status == Status.Ok)
                        {
                            status = PublishedFile.Save();
                        }
                    }
                    else
                    {
                        PublishedFile.IsDeleted = true;
                        status = PublishedFile.Delete();
                    }

                    if (status == Status.Ok)
                    {
                        try
                        {
                            status = FileSharingWebHelper.SyncPublishedFile(PublishedFile, m_HubRedirectUrl, m_DocumentUrl, m_SendNotifications);
                        }
                        catch (UserLoginChangedException ex)
                        {
                            UserLoginChanged = new PublishingUserChanged { OldUserLogin = ex.OldUserLogin, NewUserLogin = ex.NewUserLogin };
                            status = Status.Error;
                        }
                        catch (Exception ex)
                        {
                            m_ServiceError = ex.Message;
                            status = Status.Error;
                        }
                    }

                    return status;
                });
            }

            return Status.InvalidObject;
        }

        /// <summary>
        /// Skips validation. It marks the record deleted, deletes it, and syncs the removal with
        /// empty redirect and document URLs.
        /// </summary>
        public override Status Delete()
        {
            m_ServiceError = null;
            return Context.Storage.Transaction(() =>
            {
                Status status = Status.Ok;
                PublishedFile.IsDeleted = true;
                status = PublishedFile.Delete();
                if (status == Status.Ok)
                {
                    try
                    {
                        status = FileSharingWebHelper.SyncPublishedFile(PublishedFile, "", "", m_SendNotifications);
                    }
                    catch (System.Exception ex)
                    {
                        m_ServiceError = ex.Message;
                        status = Status.Error;
                    }
                }
                return status;
            });
        }
        protected override void AttachData()
        {
            base.AttachData();

            // A null property name follows the INotifyPropertyChanged convention that every
            // property may have changed, so bindings refresh after new data is attached.
            NotifyPropertyChanged(null);
        }
        protected override void DetachData()
        {
            base.DetachData();

            // Clearing the caches makes the next access reload from the newly attached Data.
            m_PublishedFile = null;
            m_Matter = null;
            m_Definition = null;
            m_FilePermissions = null;
            m_PublishContents = null;
        }
        protected override void InitializeValidationManager()
        {
            base.InitializeValidationManager();

            // Validators are keyed by property name, matching the keys used with SetErrorMessage
            // and ResetValidationResult.
            ValidationManager.Register("FileName", ValidateFileName);
            ValidationManager.Register("FilePermissions", ValidateFilePermissions);
        }

        private void ValidateFileName(ValidationResult result)
        {
            if (string.IsNullOrEmpty(FileName))
            {
                result.ErrorMessage = CoreStrings.ErrorPublishedFileNameEmpty;
            }
        }
        /// <summary>
        /// Three exclusive cases are checked. With no permissions, a saved file (Id above 0) gets a
        /// warning and a new file gets an error. If some permission's login has an empty login
        /// name, the error lists one line per such actor by display name; logins whose object is
        /// not an Actor add no line. Only otherwise is matter membership checked.
        /// </summary>
        private void ValidateFilePermissions(ValidationResult result)
        {
            if (!PublishedFile.Permissions.Any())
            {
                if (PublishedFile.Id > 0)
                {
                    ValidationManager.SetWarningMessage("FilePermissions", ModelStrings.WarningNoFilePermissions);
                }
                else
                {
                    ValidationManager.SetErrorMessage("FilePermissions", ModelStrings.ErrorNoFilePermissions);
                }
            }
            else if(PublishedFile.Permissions.Any(x => x.PublishedLoginRef != null && string.IsNullOrEmpty(x.PublishedLoginRef.LoginName)))
            {
                List<string> msgs = new List<string>();
                List<FilePermission> works = PublishedFile.Permissions.Where(x => x.PublishedLoginRef != null && string.IsNullOrEmpty(x.PublishedLoginRef.LoginName)).ToList();
                foreach (FilePermission work in works)
                {
                    Actor actor = work.PublishedLoginRef.ObjectRef as Actor;
                    if (actor != null)
                    {
                        msgs.Add(string.Format("{0} doit avoir une adresse courriel", actor.DisplayName));
                    }
                }
                string strLoginEmpty = string.Join(Environment.NewLine, msgs.ToArray());
                ValidationManager.SetErrorMessage("FilePermissions", strLoginEmpty);
            }
            else
            {
                List<string> actorsNotFound = AssigneesNotInvolvedInMatter();
                if (actorsNotFound != null && actorsNotFound.Any())
                {
                    // The message is followed by the matter number in parentheses and then one
                    // missing actor name per line.
                    string notFoundActorsMsg = ModelStrings.ErrorPublishedFileActorsNotInMatter + " (" + MatterNumber + ") " + Environment.NewLine;
                    notFoundActorsMsg += string.Join(Environment.NewLine, actorsNotFound);
                    ValidationManager.SetErrorMessage("FilePermissions", notFoundActorsMsg);
                }
            }
        }
        /// <summary>
        /// Pre-publish check, separate from IsValid. It clears earlier FilePath and FilePermissions
        /// results first so stale errors do not persist. A PDF needs either a remote key or an
        /// existing local file. Example: Pdf, no remote key, FilePath empty gives a FilePath error
        /// and false. It also fails when there are no permissions.
        /// </summary>
        public bool ValidatePublish()
        {
            ValidationManager.ResetValidationResult("FilePath");
            ValidationManager.ResetValidationResult("FilePermissions");

            if(PublishedFile.FileFormat == PublishedFileFormat.Pdf && string.IsNullOrEmpty(PublishedFile.RemoteFileKey) && (string.IsNullOrEmpty(FilePath) || !File.Exists(FilePath)))
            {
                ValidationManager.SetErrorMessage("FilePath", ModelStrings.ErrorFileNotFound);
                return false;
            }
            if (!PublishedFile.Permissions.Any())
            {
                ValidationManager.SetErrorMessage("FilePermissions", ModelStrings.ErrorNoFilePermissions);
                return false;
            }

            return true;
        }
        /// <summary>
        /// At level 0 the service error comes first, then the base errors, then the permission
        /// collection's errors prefixed with the bullet indent.
        /// </summary>
        protected override void FillErrorMsg(List<string> errors, int errorLevel = 0)
        {
            const string Tab = "      • ";
            if (errorLevel == 0)
            {
                if (!string.IsNullOrEmpty(m_ServiceError))
                {
                    errors.Add(m_ServiceError);
                }
            }

            base.FillErrorMsg(errors, errorLevel);
            errors.Add(FilePermissions.GetCollectionErrorMsg(FilePermissions.Name, Tab, errorLevel));
        }

        /// <summary>
        /// Returns the names of permission holders who are not actors on the linked matter. The
        /// check runs only when the permissions collection is dirty, so an unchanged file yields an
        /// empty list. The matter is loaded fresh rather than through the cached Matter, and an
        /// unresolved matter also yields an empty list.
        /// </summary>
        public List<string> AssigneesNotInvolvedInMatter()
        {
            List<string> missed = new List<string>();
            Context context = Context;
            if (PublishedFile.Permissions.IsDirty)
            {
                Matter matter = Singleton<MatterCreator>.Instance.Create(PublishedFile.LinkToObjectId, Context);
                if (matter == null)
                    return missed;

                ActorMatterReport matterActors = OBVATO.Core.BusinessTools.BTMatterActor.SearchMatterActor(context, null, null, null, new Criterion(null, ActorMatterReportAttributes.MatterId, matter.Id), null, 0, 0, true);
                foreach (FilePermissionModel filePermission in FilePermissions)
                {
                    // Membership is matched on ActorId against the matter's actor report.
                    if (!matterActors.Any(x=>x.ActorId == filePermission.ActorId))
                    {
                        missed.Add(filePermission.ActorName);
                    }
                }
            }
            return missed;
        }
        #endregion

        #region IObservedObject
        /// <summary>
        /// Both checks always run, so base and collection validation messages are both produced
        /// even when the first one fails.
        /// </summary>
        public override bool IsValid()
        {
            bool valid = base.IsValid();

            if (!FilePermissions.IsValid())
            {
                valid = false;
            }

            return valid;
        }
        #endregion
        #region Properties
        internal PublishedFile PublishedFile
        {
            get
            {
                if (m_PublishedFile == null)
                {
                    // Null when Data is not a PublishedFile, in which case the cast is retried on
                    // each access.
                    m_PublishedFile = Data as PublishedFile;
                }
                return m_PublishedFile;
            }
        }
        internal Matter Matter
        {
            get
            {
                // A null result is not cached as such, so a failed lookup is retried on the next
                // access.
                if (m_Matter == null && MatterId != 0)
                {
                    m_Matter = Singleton<MatterCreator>.Instance.Create(MatterId, Context);
                }
                return m_Matter;
            }
        }
        internal FileDefinition Definition
        {
            get
            {
                // Same lazy pattern as Matter; a DefinitionId of 0 means the file is not
                // definition-based.
                if (m_Definition == null && DefinitionId != 0)
                {
                    m_Definition = Singleton<FileDefinitionCreator>.Instance.Create(DefinitionId, Context);
                }
                return m_Definition;
            }
        }
        #endregion
    }
}
