/*
 * Content items of the document generator are modelled here: a base class that holds the
 * attributes every kind shares, and one small subclass per kind that adds the attributes of its
 * detail table. Saving runs in a fixed order: the base save, then the keyword links if they were
 * ever read, then the search index sync. Deleting syncs the index once the delete succeeds.
 * Keywords, classifications, repeat settings, the template's paper and a composite's parts are
 * each read only on first access, then kept on the object for later saves.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.DataAccess;
using OBVATO.Core.Filter;
using OBVATO.Core.Utils;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DocGenerator.DataObjects
{
    /// <summary>
    /// A content item of the document generator: one row of the shared base table, and one row
    /// of the detail table of its kind (ElemType) under the same id (see DAContentBase). The kinds
    /// are the derived classes; ContentBaseCreator builds the one that a row's type names.
    /// </summary>
    public class ContentBase : BusinessObject
    {
        /// <summary>
        /// Created on first use by Log and then reused.
        /// </summary>
        private Logger m_logger;
        /// <summary>
        /// Set up in Initialize; Classifications reads through it, so the links are loaded only
        /// when first asked for.
        /// </summary>
        private LazyBusinessObjectCollection<ClassificationItemLinkCollection> m_Classifications;
        /// <summary>
        /// Stays null until Keywords is first read, and DoSave skips the keyword save while it is
        /// null, so keyword links that were never touched are not written.
        /// </summary>
        private KeywordLinkCollection m_Keywords;

        /// <summary>
        /// Passes id 0 and sets no type, so ElemType reads as Doc until a type is stored.
        /// </summary>
        public ContentBase(Context context = null)
            : this(0, context)
        {
        }

        public ContentBase(int internalId, Context context = null)
            : base(internalId, context)
        {
        }

        public ContentBase(JCAttributeCollection attributes, Context context = null)
            : base(attributes, context)
        {
        }

        /// <summary>
        /// A new item of a derived kind carries its type from the start (the create query picks
        /// the detail table by it).
        /// </summary>
        protected ContentBase(ContentType type, Context context)
            : base(0, context)
        {
            // Without this line ElemType would fall back to Doc (see the getter), so every derived
            // kind would look like a document.
            Attributes[ContentBaseAttributes.ContentType] = type;
        }

        private Logger Log
        {
            get { return m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DocGenerator.DataObjects.ContentBase")); }
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAContentBase(Context.Storage);
        }

        /// <summary>
        /// Runs base.Initialize first, then rebuilds the lazy classifications and drops the keyword
        /// collection, so the next Keywords access builds and loads a fresh one.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            m_Classifications = CreateLazyDependency(Singleton<ClassificationItemLinkCollectionCreator>.Instance, ClassificationItemLinkAttributes.ObjectId);
            m_Keywords = null;
        }

        public override Status DoSave()
        {
            // The base save runs first, and the keyword and index steps run only if it returned
            // Success; the first failing status is the one returned.
            Status status = base.DoSave();
            if (status == Status.Success && m_Keywords != null)
                status = m_Keywords.DoSave();
            // A save of an item flagged as deleted does not touch the index here; DoDelete syncs
            // it after its own successful delete.
            if (status == Status.Success && !IsDeleted)
                SyncIndex();
            return status;
        }

        public override Status DoDelete()
        {
            Status status = base.DoDelete();
            // The index entry is removed only after the row itself is gone; a failed delete leaves
            // the index as it was.
            if (status == Status.Success)
                SyncIndex();
            return status;
        }

        /// <summary>
        /// Brings the search index entry of the content in line with it (removes it once
        /// deleted), where the storage has the indexed schema of the document generator, as an
        /// Excel template does.
        /// </summary>
        internal void SyncIndex()
        {
            // When the indexed schema 1.0 is not created in this storage, nothing happens.
            // SyncIndex returns nothing, so the status of a save or delete never depends on it.
            if (Context.Storage.IsSchemaCreated(DADocGeneratorIndexedSchema_1_0.c_name, "1.0"))
                new IndexSynchro<ContentBase>(Context, Singleton<ContentBaseCreator>.Instance, Singleton<IndexedContentCreator>.Instance).Sync(this);
        }

        public string Name
        {
            get { return Attributes[ContentBaseAttributes.Name].CastTo<string>(); }
            set { SetAttribute(ContentBaseAttributes.Name, value, "Name"); }
        }

        public string Description
        {
            get { return Attributes[ContentBaseAttributes.Description].CastTo<string>(); }
            set { SetAttribute(ContentBaseAttributes.Description, value, "Description"); }
        }

        /// <summary>
        /// The kind of content (stored as a word, see DAContentBase.ToAttribute).
        /// </summary>
        public ContentType ElemType
        {
            // A null or non-ContentType value reads as Doc: a ContentBase made with only a context
            // has no type, so its FieldCode starts with "BDO".
            get { return Attributes[ContentBaseAttributes.ContentType] is ContentType type ? type : ContentType.Doc; }
            set { SetAttribute(ContentBaseAttributes.ContentType, value, "ElemType"); }
        }

        public string Library
        {
            get { return Attributes[ContentBaseAttributes.Library].CastTo<string>(); }
            set { SetAttribute(ContentBaseAttributes.Library, value, "Library"); }
        }

        public string Version
        {
            get { return Attributes[ContentBaseAttributes.Version].CastTo<string>(); }
            set
            {
                // VersionObj is derived from Version, so its change is announced as well, but only
                // when SetAttribute returns true.
                if (SetAttribute(ContentBaseAttributes.Version, value, "Version"))
                    NotifyPropertyChanged("VersionObj");
            }
        }

        /// <summary>
        /// The version as a number; an empty or unreadable version counts as 1.0.
        /// </summary>
        public Version VersionObj
        {
            get
            {
                System.Version version;
                // System.Version needs at least major and minor: "2.3" gives 2.3, while "2", "v2",
                // an empty string or null all give 1.0.
                return System.Version.TryParse(Version, out version) ? version : new System.Version(1, 0);
            }
            // Null clears the stored text; new Version(2, 1) is stored as "2.1", which parses back
            // to the same value.
            set { Version = value == null ? null : value.ToString(); }
        }

        /// <summary>
        /// The name shown for this content in lists and fields.
        /// </summary>
        public string DisplayName
        {
            get { return Name; }
        }

        /// <summary>
        /// The bloc tag by which a Word field names this content: a prefix of its kind and its name
        /// without accents, spaces as underscores; for example, a text named "Final notice" gives
        /// "BTX_Final_notice".
        /// </summary>
        public string FieldCode
        {
            get
            {
                string prefix;
                // Only Doc, Text and Group have a prefix. Every other kind gets an empty prefix,
                // so an email named "Reminder" gives "_Reminder".
                switch (ElemType)
                {
                    case ContentType.Doc:
                        prefix = "BDO";
                        break;
                    case ContentType.Text:
                        prefix = "BTX";
                        break;
                    case ContentType.Group:
                        prefix = "BGR";
                        break;
                    default:
                        prefix = string.Empty;
                        break;
                }
                // A null Name yields just the prefix and an underscore, for example "BTX_". Only
                // spaces are replaced; other punctuation stays in the code.
                return prefix + "_" + (Name ?? string.Empty).RemoveDiatrics().Replace(" ", "_");
            }
        }

        public string TutorialHelpId
        {
            get { return Attributes[ContentBaseAttributes.TutorialHelpId].CastTo<string>(); }
            set { SetAttribute(ContentBaseAttributes.TutorialHelpId, value, "TutorialHelpId"); }
        }

        public string LicenceCode
        {
            get { return Attributes[ContentBaseAttributes.LicenceCode].CastTo<string>(); }
            set { SetAttribute(ContentBaseAttributes.LicenceCode, value, "LicenceCode"); }
        }

        public bool IsInactive
        {
            get { return Attributes[ContentBaseAttributes.IsInactive].CastTo<bool>(); }
            set { SetAttribute(ContentBaseAttributes.IsInactive, value, "IsInactive"); }
        }

        public string UniqueGuid
        {
            get { return Attributes[ContentBaseAttributes.UniqueGuid].CastTo<string>(); }
            set { SetAttribute(ContentBaseAttributes.UniqueGuid, value, "UniqueGuid"); }
        }

        public ClassificationItemLinkCollection Classifications
        {
            get { return m_Classifications.Value; }
        }

        /// <summary>
        /// The keywords linked to this content (links of its class and id), read on first use and
        /// saved with the content.
        /// </summary>
        public KeywordLinkCollection Keywords
        {
            get
            {
                if (m_Keywords == null)
                {
                    // A new item has no stored links to read, so its collection starts empty. A
                    // stored item loads the links whose ObjectClassId is this item's ClassId.
                    m_Keywords = new KeywordLinkCollection(this, KeywordLinkAttributes.ObjectId, true, Context);
                    if (!IsNew)
                        m_Keywords.Load(new Criterion(ListEntity.KeywordLink, KeywordLinkAttributes.ObjectClassId, ClassId));
                }
                return m_Keywords;
            }
        }

        public override string ToString()
        {
            // Returns Name as it is, so an unnamed item gives null.
            return Name;
        }
    }

    /// <summary>
    /// A Word document part; its repeat settings (RepeatParamRef) are kept in a RepeaterParam row
    /// that names the document.
    /// </summary>
    public class ContentDoc : ContentBase
    {
        /// <summary>
        /// Null until RepeatParamRef is first read; DoSave writes it only once it exists.
        /// </summary>
        private RepeaterParam m_RepeatParam;

        public ContentDoc(Context context = null) : base(ContentType.Doc, context) { }
        public ContentDoc(int internalId, Context context = null) : base(internalId, context) { }
        public ContentDoc(JCAttributeCollection attributes, Context context = null) : base(attributes, context) { }

        public string Path
        {
            get { return Attributes[ContentDocAttributes.DocPath].CastTo<string>(); }
            set { SetAttribute(ContentDocAttributes.DocPath, value, "Path"); }
        }

        /// <summary>
        /// The document's path made absolute under the models' base folder.
        /// </summary>
        public string GetFullPath(string modelBasePath)
        {
            // Path.Combine returns Path alone when Path is rooted. For example, base "C:\Models"
            // and "docs\a.docx" give "C:\Models\docs\a.docx", and two nulls give an empty string.
            return System.IO.Path.Combine(modelBasePath ?? string.Empty, Path ?? string.Empty);
        }

        public bool IsRepeat
        {
            get { return Attributes[ContentDocAttributes.IsRepeat].CastTo<bool>(); }
            set { SetAttribute(ContentDocAttributes.IsRepeat, value, "IsRepeat"); }
        }

        /// <summary>
        /// The repeat settings of the document: the stored row, or a new one.
        /// </summary>
        public RepeaterParam RepeatParamRef
        {
            get
            {
                if (m_RepeatParam == null)
                {
                    // A fresh row is made first, and the load goes into a separate object, so a
                    // failed or empty load leaves a new, unloaded row in place.
                    m_RepeatParam = new RepeaterParam(Context);
                    if (!IsNew)
                    {
                        var loaded = new RepeaterParam(Context);
                        // The row is found by its DocId, equal to this document's Id.
                        if (loaded.Load(new Criterion(DocGeneratorEntity.RepeaterParam, RepeaterParamAttributes.DocId, Id)) == Status.Success)
                            m_RepeatParam = loaded;
                    }
                }
                return m_RepeatParam;
            }
        }

        public override Status DoSave()
        {
            // The base save runs first (row, keywords and index), so a new document has its Id
            // before the settings row is linked to it.
            Status status = base.DoSave();
            // The settings are written once the document has its id.
            if (status == Status.Success && m_RepeatParam != null && (IsRepeat || !m_RepeatParam.IsNew))
            {
                // This is reached when IsRepeat is set or the settings row already exists. A
                // non-repeating document creates no row, while an existing row is still updated,
                // for example after IsRepeat is turned off. DocId is set on every save.
                m_RepeatParam.DocId = Id;
                // This status replaces the base's Success, so a failure here is what the caller
                // sees.
                status = m_RepeatParam.Save();
            }
            return status;
        }
    }

    /// <summary>
    /// A text block. A new one is created with the Text type, and its text and confirmation flag
    /// come from the Text detail table.
    /// </summary>
    public class ContentText : ContentBase
    {
        public ContentText(Context context = null) : base(ContentType.Text, context) { }
        public ContentText(int internalId, Context context = null) : base(internalId, context) { }
        public ContentText(JCAttributeCollection attributes, Context context = null) : base(attributes, context) { }

        public string Text
        {
            get { return Attributes[ContentTextAttributes.Text].CastTo<string>(); }
            set { SetAttribute(ContentTextAttributes.Text, value, "Text"); }
        }

        public bool NoConfirmation
        {
            get { return Attributes[ContentTextAttributes.NoConfirmation].CastTo<bool>(); }
            set { SetAttribute(ContentTextAttributes.NoConfirmation, value, "NoConfirmation"); }
        }
    }

    /// <summary>
    /// An email content: a new one carries the Email type, and its body and subject sit in the
    /// Email detail table.
    /// </summary>
    public class ContentEmail : ContentBase
    {
        public ContentEmail(Context context = null) : base(ContentType.Email, context) { }
        public ContentEmail(int internalId, Context context = null) : base(internalId, context) { }
        public ContentEmail(JCAttributeCollection attributes, Context context = null) : base(attributes, context) { }

        public string Text
        {
            get { return Attributes[ContentEmailAttributes.EmailText].CastTo<string>(); }
            set { SetAttribute(ContentEmailAttributes.EmailText, value, "Text"); }
        }

        public string Subject
        {
            get { return Attributes[ContentEmailAttributes.EmailSubject].CastTo<string>(); }
            set { SetAttribute(ContentEmailAttributes.EmailSubject, value, "Subject"); }
        }
    }

    /// <summary>
    /// A paper (page background). A new one carries the Paper type, and its path lives in the Paper
    /// detail table.
    /// </summary>
    public class ContentPaper : ContentBase
    {
        public ContentPaper(Context context = null) : base(ContentType.Paper, context) { }
        public ContentPaper(int internalId, Context context = null) : base(internalId, context) { }
        public ContentPaper(JCAttributeCollection attributes, Context context = null) : base(attributes, context) { }

        public string Path
        {
            get { return Attributes[ContentPaperAttributes.PaperPath].CastTo<string>(); }
            set { SetAttribute(ContentPaperAttributes.PaperPath, value, "Path"); }
        }
    }

    /// <summary>
    /// A document template, laid on a paper (PaperId) unless the user imported it.
    /// </summary>
    public class ContentTemplate : ContentBase
    {
        /// <summary>
        /// Built in Initialize on the PaperId attribute and read through PaperRef.
        /// </summary>
        private LazyBusinessObject<ContentBase> m_PaperRef;

        public ContentTemplate(Context context = null) : base(ContentType.Template, context) { }
        public ContentTemplate(int internalId, Context context = null) : base(internalId, context) { }
        public ContentTemplate(JCAttributeCollection attributes, Context context = null) : base(attributes, context) { }

        protected override void Initialize()
        {
            base.Initialize();
            m_PaperRef = new LazyBusinessObject<ContentBase>(Singleton<ContentBaseCreator>.Instance, this, ContentTemplateAttributes.PaperId);
        }

        public int PaperId
        {
            get { return Attributes[ContentTemplateAttributes.PaperId].CastTo<int>(); }
            set { SetAttribute(ContentTemplateAttributes.PaperId, value, "PaperId"); }
        }

        public ContentPaper PaperRef
        {
            // An id of 0 gives null without any read. A referenced item that is not a ContentPaper
            // also gives null because of the as cast.
            get { return PaperId == 0 ? null : m_PaperRef.Value as ContentPaper; }
            set
            {
                // The id is set before the reference, so a null paper stores 0 and PaperRef then
                // reads null.
                PaperId = value != null ? value.Id : 0;
                SetObjectProperty("PaperRef", m_PaperRef, value);
            }
        }

        public string Path
        {
            get { return Attributes[ContentTemplateAttributes.TemplatePath].CastTo<string>(); }
            set { SetAttribute(ContentTemplateAttributes.TemplatePath, value, "Path"); }
        }

        /// <summary>
        /// The template's path made absolute under the models' base folder.
        /// </summary>
        public string GetFullPath(string modelBasePath)
        {
            // Same rule as ContentDoc.GetFullPath: a rooted template path ignores the base folder.
            return System.IO.Path.Combine(modelBasePath ?? string.Empty, Path ?? string.Empty);
        }

        public bool IsUserImported
        {
            get { return Attributes[ContentTemplateAttributes.UserImported].CastTo<bool>(); }
            set { SetAttribute(ContentTemplateAttributes.UserImported, value, "IsUserImported"); }
        }
    }

    /// <summary>
    /// A content made of other contents (Parts, in their Position order).
    /// </summary>
    public abstract class ContentComposite : ContentBase
    {
        /// <summary>
        /// Built in Initialize over the rows whose ParentId points at this content, and read only
        /// through Parts.
        /// </summary>
        private LazyBusinessObjectCollection<ContentPartsCollection> m_Parts;

        protected ContentComposite(ContentType type, Context context) : base(type, context) { }
        protected ContentComposite(int internalId, Context context) : base(internalId, context) { }
        protected ContentComposite(JCAttributeCollection attributes, Context context) : base(attributes, context) { }

        protected override void Initialize()
        {
            base.Initialize();
            m_Parts = CreateLazyDependency(Singleton<ContentPartsCollectionCreator>.Instance, ContentPartsAttributes.ParentId);
        }

        public ContentPartsCollection Parts
        {
            get { return m_Parts.Value; }
        }
    }

    /// <summary>
    /// A group of contents. A new one carries the Group type, and its FieldCode starts with "BGR".
    /// </summary>
    public class ContentGroup : ContentComposite
    {
        public ContentGroup(Context context = null) : base(ContentType.Group, context) { }
        public ContentGroup(int internalId, Context context = null) : base(internalId, context) { }
        public ContentGroup(JCAttributeCollection attributes, Context context = null) : base(attributes, context) { }
    }

    /// <summary>
    /// A chain of contents. A new one carries the Chain type; having no prefix, its FieldCode
    /// starts with an underscore.
    /// </summary>
    public class ContentChain : ContentComposite
    {
        public ContentChain(Context context = null) : base(ContentType.Chain, context) { }
        public ContentChain(int internalId, Context context = null) : base(internalId, context) { }
        public ContentChain(JCAttributeCollection attributes, Context context = null) : base(attributes, context) { }
    }
}
