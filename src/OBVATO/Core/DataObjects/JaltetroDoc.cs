using System;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Implicit numbering: the position of each member is its value, and Folder is kept so that the
    /// later members keep their values.
    /// </summary>
    public enum JaltetroDocAttributes
    {
        ObjectClassId,

        ObjectId,

        Name,

        /// <summary>
        /// Physical key in the storage system. (Null for virtual document)
        /// </summary>
        PhysicalKey,

        /// <summary>
        /// Specifies the document is a virtual (Not stored in a physical way)
        /// </summary>
        IsVirtual,
        
        /// <summary>
        /// Define if the object is virtual
        /// </summary>
        VirtualType,

        Size,

        /// <summary>File creation date without time part</summary>
        FileCreation,

        /// <summary>File last modification date without time part</summary>
        FileModification,

        /// <summary>User defined date</summary>
        UserDefinedDate,

        /// <summary>
        /// Superseded by FolderId; it stays in place so that the members after it keep their
        /// values.
        /// </summary>
        [Obsolete]
        Folder,

        
        IsCheckedout,

        CheckoutTime,

        CheckoutUserId,

        FolderId,

        BucketKey,

        LastAccess,

        DeletedDate,

        VDRId,

        Comments,

        // Other names callers give the same columns (the owner, the virtual type "WEB"/"WALL"/"VDR"
        // that files a document, the folder link).
        ClassTypeId = ObjectClassId,
        ClassId = ObjectClassId,
        DataId = ObjectId,
        OriginalApplication = VirtualType,
        DocSource = VirtualType,
        InFolder = VirtualType,
        CollectionName = VirtualType,
        Status = VirtualType,
        JaltetroPathId = FolderId,
    }


    /// <summary>
    /// Implicit numbering: append new report attributes at the end so the existing indexes stay the
    /// same.
    /// </summary>
    public enum JaltetroDocReportAttributes
    {
        MatterId,

        MatterClassId,

        MatterNumber,

        InfoBureauId,

        InfoBureauName,

        FileName,

        FileDate,

        DateRef,

        FileSize,

        ClassificationItems,

        ClassificationDefs,

        FolderId,

        FolderName,

        VirtualType,

        ActivityId,

        ActivityDescription,

        ActivityStartDate,

        ChatId,

        ChatTitleObject,

        ChatStartDate,

        ObjectClassId,

        ObjectClassName,

        ClientName,

        ClientActorId,

        MatterDescription,

        ChatParticipantIds,
        
        // Added for report on dbname.gdefileextension view
        ExtensionName,

        ExtensionIcon,

        ExtensionDefaultIcon,

        IsLocked,

        LockActorId,

        ReadOn,

        MsgFrom,

        MsgTo,

        MsgCc,

        MsgSubject,

        MsgDate,

        MsgAttachement,
        VersionCount,


        ActorId,

        ActorName,

        NumberDescriptorName,

        NumberJurisdictionName,

        NumberStartDate,

        NumberEndDate,

        NumberDescriptorId,

        NumberDescriptorConfidentialId,

        ObjectId,

        ObjectLabel,

        ObjectStartDate,
    }


    public enum JaltetroDocFileExtensionAttributes
    {
        Name,
        File,
        DefaultFile,
    }


    public enum JaltetroDocVersionAttributes
    {
        JaltetroDocId,
        PhysicalKey,
        FileTimestamp,
        Comments,
        Size,
        BucketKey


    }

    public enum JaltetroDocUserAttributes
    {
        JaltetroDocId,
        UserLoginId,
        ReadOn

    }

    /// <summary>
    /// Values are explicit and stored, so a new entity takes the next free number.
    /// </summary>
    public enum JaltetroEntity
    {
        JaltetroDoc = 0,
        JaltetroMapping = 1,
        JaltetroFolder = 2,

        /// <summary>Document de position externe à FenveVex. Correspond à des docs d'une await source. </summary>
        ExternalJaltetroDoc = 3,
        JaltetroNetGovern = 4,
    
        /// <summary>Metadata for known file types extensions.</summary>
        FileExtension = 5,

          /// <summary>Gestion des utilisateurs qui ont lu un document.</summary>
        JaltetroDocUser = 6,

        JaltetroDocVersion =7,

        // Other names callers give the same values.
        Document = JaltetroDoc,
    }



    /// <summary>
    /// Representatif d'un fichier externe à FENVEVEX
    /// </summary>
    public enum JaltetroMappingAttributes
    {
        ObjectClassId,

        ObjectId,

        Path,

        Name
    }



    public enum JaltetroDocDeletedReportAttributes
    {
        MatterId,

        MatterClassId,

        MatterNumber,

        InfoBureauId,

        InfoBureauName,
        
        FileName,

        DeletedDate,

        DateRef,

        FileSize,

        FolderId,

        FolderName,

        DeletedBy,

        ActivityId,
    }
}

namespace OBVATO.Core.DataObjects
{
    using OBVATO.Core.DataAccess;
    using OBVATO.Core.Events;
    using OBVATO.Core.MetaData;
    using OBVATO.Core.Utils;

    /// <summary>
    /// A document of the document manager, attached to an object (its class and id: a matter, an
    /// activity, a chat...) in one of its folders. A physical document is a file kept in the
    /// storage under PhysicalKey (BucketKey for a cloud storage); a virtual one is kept elsewhere
    /// (VirtualType: WEB, VDR...). A user checks it out to edit it; its older contents are kept as
    /// versions.
    /// </summary>
    public class JaltetroDoc : BusinessObject, IClassificableObject
    {
        private LazyBusinessObject<JaltetroFolder> m_Folder;
        private LazyBusinessObject<UserLogin> m_CheckoutUser;
        private LazyBusinessObjectCollection<ClassificationItemLinkCollection> m_Classifications;
        private LazyBusinessObjectCollection<NoteCollection> m_Notes;
        private LazyBusinessObjectCollection<MetaDataCollection> m_MetaDataCollection;

        public JaltetroDoc(Context context = null) : base(context)
        {
        }

        public JaltetroDoc(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public JaltetroDoc(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            m_Folder = new LazyBusinessObject<JaltetroFolder>(Singleton<JaltetroFolderCreator>.Instance, this, JaltetroDocAttributes.FolderId, false, Context);
            m_CheckoutUser = new LazyBusinessObject<UserLogin>(Singleton<UserLoginCreator>.Instance, this, JaltetroDocAttributes.CheckoutUserId, false, Context);
            m_Classifications = CreateLazyDependency(Singleton<ClassificationItemLinkCollectionCreator>.Instance, ClassificationItemLinkAttributes.ObjectId);
            m_Notes = CreateLazyDependency(Singleton<NoteCollectionCreator>.Instance, NoteAttributes.ObjectId);
            m_MetaDataCollection = CreateLazyDependency(Singleton<MetaDataCollectionCreator>.Instance, MetaDataAttributes.ObjectId);
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAJaltetroDoc(Context.Storage);
        }

        /// <summary>
        /// The document lists read the search index: its entry follows each save and delete.
        /// </summary>
        public override Status DoSave()
        {
            // Its subscribers get the state and the changes it saves once committed.
            JaltetroDocSavedEvent savedEvent = !IsDeleted && (IsNew || IsDirty || HasChanged)
                ? new JaltetroDocSavedEvent(this, IsNew ? SavedState.Created : SavedState.Updated, Tracker.Changes) : null;
            Status saved = base.DoSave();
            if (saved == Status.Success && !IsDeleted)
            {
                SyncIndex();
                if (savedEvent != null)
                    Context.Storage.AddOnCommit(() => Singleton<EventBus>.Instance.Publish(savedEvent));
            }
            return saved;
        }

        public override Status DoDelete()
        {
            bool wasNew = IsNew;
            Status status = base.DoDelete();
            if (status == Status.Success)
            {
                SyncIndex();
                if (!wasNew)
                {
                    JaltetroDocSavedEvent deletedEvent = new JaltetroDocSavedEvent(this, SavedState.Deleted, Tracker.Changes);
                    Context.Storage.AddOnCommit(() => Singleton<EventBus>.Instance.Publish(deletedEvent));
                }
            }
            return status;
        }

        /// <summary>
        /// Brings the search index entry of the document in line with it (removes it once deleted).
        /// </summary>
        internal void SyncIndex()
        {
            new IndexSynchro<JaltetroDoc>(Context, Singleton<JaltetroDocCreator>.Instance, Singleton<IndexedJaltetroDocCreator>.Instance).Sync(this);
        }

        public override string ToString()
        {
            return Name ?? string.Empty;
        }

        #region Properties

        /// <summary>
        /// The class of the object the document is attached to.
        /// </summary>
        public int ObjectClassId
        {
            get { return Convert.ToInt32(Attributes[JaltetroDocAttributes.ObjectClassId]); }
            set { SetAttribute(JaltetroDocAttributes.ObjectClassId, value); }
        }

        public int ObjectId
        {
            get { return Convert.ToInt32(Attributes[JaltetroDocAttributes.ObjectId]); }
            set { SetAttribute(JaltetroDocAttributes.ObjectId, value); }
        }

        /// <summary>
        /// The file name shown to the user.
        /// </summary>
        public string Name
        {
            get { return Attributes[JaltetroDocAttributes.Name] as string; }
            set { SetAttribute(JaltetroDocAttributes.Name, value); }
        }

        /// <summary>
        /// The key of the file in the storage (null for a virtual document).
        /// </summary>
        public string PhysicalKey
        {
            get { return Attributes[JaltetroDocAttributes.PhysicalKey] as string; }
            set { SetAttribute(JaltetroDocAttributes.PhysicalKey, value); }
        }

        public string BucketKey
        {
            get { return Attributes[JaltetroDocAttributes.BucketKey] as string; }
            set { SetAttribute(JaltetroDocAttributes.BucketKey, value); }
        }

        public bool IsVirtual
        {
            get { return Convert.ToBoolean(Attributes[JaltetroDocAttributes.IsVirtual]); }
            set { SetAttribute(JaltetroDocAttributes.IsVirtual, value); }
        }

        /// <summary>
        /// Where a virtual document is kept (PHYSICAL, WEB, WEBSHARED, VDR...).
        /// </summary>
        public string VirtualType
        {
            get { return Attributes[JaltetroDocAttributes.VirtualType] as string; }
            set { SetAttribute(JaltetroDocAttributes.VirtualType, value); }
        }

        public long Size
        {
            get { return Convert.ToInt64(Attributes[JaltetroDocAttributes.Size]); }
            set { SetAttribute(JaltetroDocAttributes.Size, value); }
        }

        public DateTime? FileCreation
        {
            get { return Attributes[JaltetroDocAttributes.FileCreation] as DateTime?; }
            set { SetNullableAttribute(JaltetroDocAttributes.FileCreation, value); }
        }

        public DateTime? FileModification
        {
            get { return Attributes[JaltetroDocAttributes.FileModification] as DateTime?; }
            set { SetNullableAttribute(JaltetroDocAttributes.FileModification, value); }
        }

        /// <summary>
        /// The date that the user gives to the document.
        /// </summary>
        public DateTime? UserDefinedDate
        {
            get { return Attributes[JaltetroDocAttributes.UserDefinedDate] as DateTime?; }
            set { SetNullableAttribute(JaltetroDocAttributes.UserDefinedDate, value); }
        }

        public DateTime? LastAccess
        {
            get { return Attributes[JaltetroDocAttributes.LastAccess] as DateTime?; }
            set { SetNullableAttribute(JaltetroDocAttributes.LastAccess, value); }
        }

        public DateTime? DeletedDate
        {
            get { return Attributes[JaltetroDocAttributes.DeletedDate] as DateTime?; }
            set { SetNullableAttribute(JaltetroDocAttributes.DeletedDate, value); }
        }

        public string Comments
        {
            get { return Attributes[JaltetroDocAttributes.Comments] as string; }
            set { SetAttribute(JaltetroDocAttributes.Comments, value); }
        }

        /// <summary>
        /// The virtual data room the document is published in.
        /// </summary>
        public int? VDRId
        {
            get { return Attributes[JaltetroDocAttributes.VDRId] == null ? (int?)null : Convert.ToInt32(Attributes[JaltetroDocAttributes.VDRId]); }
            set { SetNullableAttribute(JaltetroDocAttributes.VDRId, value); }
        }

        public bool IsCheckedout
        {
            get { return Convert.ToBoolean(Attributes[JaltetroDocAttributes.IsCheckedout]); }
            set { SetAttribute(JaltetroDocAttributes.IsCheckedout, value); }
        }

        public DateTime? CheckoutTime
        {
            get { return Attributes[JaltetroDocAttributes.CheckoutTime] as DateTime?; }
            set { SetNullableAttribute(JaltetroDocAttributes.CheckoutTime, value); }
        }

        public int? CheckoutUserId
        {
            get { return Attributes[JaltetroDocAttributes.CheckoutUserId] == null ? (int?)null : Convert.ToInt32(Attributes[JaltetroDocAttributes.CheckoutUserId]); }
            set
            {
                if (SetNullableAttribute(JaltetroDocAttributes.CheckoutUserId, value))
                {
                    m_CheckoutUser.Reset();
                    NotifyPropertyChanged(nameof(CheckoutUser));
                }
            }
        }

        /// <summary>
        /// The login that checked the document out.
        /// </summary>
        public UserLogin CheckoutUser
        {
            get { return m_CheckoutUser.Value; }
            set { SetObjectProperty(nameof(CheckoutUser), m_CheckoutUser, value); }
        }

        public int? FolderId
        {
            get { return Attributes[JaltetroDocAttributes.FolderId] == null ? (int?)null : Convert.ToInt32(Attributes[JaltetroDocAttributes.FolderId]); }
            set
            {
                if (SetNullableAttribute(JaltetroDocAttributes.FolderId, value))
                {
                    m_Folder.Reset();
                    NotifyPropertyChanged(nameof(Folder));
                }
            }
        }

        /// <summary>
        /// The folder of the document (null at the root of its object).
        /// </summary>
        public JaltetroFolder Folder
        {
            get { return m_Folder.Value; }
            set { SetObjectProperty(nameof(Folder), m_Folder, value); }
        }

        public ClassificationItemLinkCollection Classifications
        {
            get { return m_Classifications.Value; }
        }

        public NoteCollection Notes
        {
            get { return m_Notes.Value; }
        }

        public MetaDataCollection MetaDataCollection
        {
            get { return m_MetaDataCollection.Value; }
        }

        /// <summary>
        /// The options of the document (a new one is added when the document has none).
        /// </summary>
        public JaltetroDocMetaData JaltetroDocMetaData
        {
            get
            {
                JaltetroDocMetaData metaData = MetaDataCollection.GetData<JaltetroDocMetaData>();
                if (metaData == null)
                {
                    metaData = new JaltetroDocMetaData();
                    MetaDataCollection.SetMetaData(metaData);
                }
                return metaData;
            }
        }

        #endregion
    }
}
