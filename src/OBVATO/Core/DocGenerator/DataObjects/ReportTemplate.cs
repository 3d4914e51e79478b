/*
 * Business object for a report template that combines plain attributes with three kinds of
 * dependent objects: localizable name and description strings, a lazily loaded classification link
 * collection and a custom parameter object. Name and Description store an integer key in the
 * attributes and resolve the localized text on first read, then cache it. Each dependent object
 * gets a PropertyChanged handler that re-raises the change under the template's own property name,
 * so setters detach the old handler before storing and attach one to the new value. DoSave copies
 * the family computed from SystemId into FamilySystemId, saves the name, then the description, and
 * calls the base save only when both succeed.
 */
using System;
using OBVATO.Utilities.Extensions;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DocGenerator.DataObjects
{
    /// <summary>
    /// Représente un modèle de rapport.
    /// </summary>
    public class ReportTemplate : OBVATO.Core.DataObjects.BusinessObject, IClassificableObject
    {
        private Logger m_logger = null;

        public ReportTemplate(OBVATO.Core.DataObjects.Context context = null)
            : this(0, context)
        {
        }

        public ReportTemplate(int internalId, OBVATO.Core.DataObjects.Context context = null)
            : base(internalId, context)
        {
        }

        public ReportTemplate(OBVATO.Core.DataAccess.JCAttributeCollection attributes, OBVATO.Core.DataObjects.Context context = null)
            : base(attributes, context)
        {
        }

        private Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.DocGenerator.DataObjects.ReportTemplate");
                return m_logger;
            }
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new OBVATO.Core.DocGenerator.DataAccess.DAReportTemplate(this.Context.Storage);
        }

        protected override void Initialize()
        {
            base.Initialize();

            // Classification links are not loaded here; the lazy dependency fetches them through
            // the collection creator on first access, matched on
            // ClassificationItemLinkAttributes.ObjectId.
            m_Classifications = CreateLazyDependency(Singleton<ClassificationItemLinkCollectionCreator>.Instance, ClassificationItemLinkAttributes.ObjectId);
            // Clearing both caches makes the next read of Name or Description resolve again from
            // the stored key.
            m_Description = null;
            m_Name = null;
        }

        internal override void FinishLoad()
        {
            base.FinishLoad();

            // The CustomParams getter never returns null, because it stores a new empty
            // ReportCustomParams when the attribute is unset, so this read can add that default to
            // the attributes.
            if (CustomParams != null)
            {
                // Changes inside the parameter object are then reported as a "CustomParams" change
                // on the template.
                AddHandler(CustomParams, CustomParams_PropertyChanged);
            }
        }

        // Name

        private LocalizableString m_Name;

        public LocalizableString Name
        {
            get
            {
                //Lazy initialisation of localizable string
                if ((null == m_Name) && (null != Attributes[ReportTemplateAttributes.Name]))
                {
                    // The attribute holds an integer key that is looked up under
                    // "report_template_name". If the manager returns null, m_Name stays null and
                    // the lookup is retried on the next read.
                    m_Name = Singleton<LocalizableStringManager>.Instance.GetLocalizableString("report_template_name", (int)Attributes[ReportTemplateAttributes.Name], Context, false);
                    if (null != m_Name)
                    {
                        // Changes inside the string are re-raised as "Name" on the template.
                        AddHandler(m_Name, m_Name_PropertyChanged);
                    }
                }
                return m_Name;
            }
            set
            {
                if (null != m_Name)
                {
                    // Detaching first stops the replaced string from raising Name notifications on
                    // this template.
                    RemoveHandler(m_Name, m_Name_PropertyChanged);
                }
                // m_Name is passed by ref so SetAttribute can replace the cached instance together
                // with the attribute.
                SetAttribute(ReportTemplateAttributes.Name, value, ref m_Name, "Name");
                if (null != m_Name)
                {
                    AddHandler(m_Name, m_Name_PropertyChanged);
                }
            }
        }

        void m_Name_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            NotifyPropertyChanged("Name");
        }

        // LibraryName

        public string LibraryName
        {
            get { return Attributes[ReportTemplateAttributes.LibraryName].CastTo<string>(); }
            set { SetAttribute(ReportTemplateAttributes.LibraryName, value, "LibraryName"); }
        }

        // Filename

        public string Filename
        {
            get { return Attributes[ReportTemplateAttributes.Filename].CastTo<string>(); }
            set { SetNullableAttribute(ReportTemplateAttributes.Filename, value, "Filename"); }
        }

        // SystemId

        public int SystemId
        {
            get { return Attributes[ReportTemplateAttributes.SystemId].CastTo<int>(); }
            set { SetAttribute(ReportTemplateAttributes.SystemId, value, "SystemId"); }
        }

        // IsInactive

        public bool IsInactive
        {
            get { return Attributes[ReportTemplateAttributes.IsInactive].CastTo<bool>(); }
            set { SetAttribute(ReportTemplateAttributes.IsInactive, value, "IsInactive"); }
        }

        // Version

        public System.Version Version
        {
            get { return Attributes[ReportTemplateAttributes.Version].CastTo<System.Version>(); }
            set { SetAttribute(ReportTemplateAttributes.Version, value, "Version"); }
        }

        // FamilyName

        public ReportFamily FamilyName
        {
            // This value is not stored. It is computed from SystemId on each read, and DoSave
            // writes it into FamilySystemId.
            get { return BTReportTemplate.GetFamily(SystemId); }
        }

        // Classifications

        LazyBusinessObjectCollection<ClassificationItemLinkCollection> m_Classifications;

        public ClassificationItemLinkCollection Classifications
        {
            // The first read triggers the load set up in Initialize.
            get { return m_Classifications.Value; }
            internal set { m_Classifications.Value = value; }
        }

        // ViewSystemId

        public int? ViewSystemId
        {
            get { return Attributes[ReportTemplateAttributes.ViewSystemId].CastTo<int?>(); }
            set { SetNullableAttribute(ReportTemplateAttributes.ViewSystemId, value, "ViewSystemId"); }
        }

        // CustomParams

        public ReportCustomParams CustomParams
        {
            get
            {
                var rcp = Attributes[ReportTemplateAttributes.CustomParams].CastTo<ReportCustomParams>();
                if (rcp == null)
                {
                    // The default is stored while the tracker is paused, unlike an assignment
                    // through the setter, which runs with the tracker active.
                    Tracker.Pause();
                    rcp = new ReportCustomParams();
                    SetAttribute(ReportTemplateAttributes.CustomParams, rcp, "CustomParams");
                    Tracker.Resume();
                }
                return rcp;
            }
            set
            {
                // The reference already stored is skipped, so assigning the same instance does not
                // attach its handler a second time.
                if (value != Attributes[ReportTemplateAttributes.CustomParams])
                {
                    // When the attribute is unset, this getter call first creates and stores a
                    // default instance.
                    if (CustomParams != null)
                    {
                        RemoveHandler(CustomParams, CustomParams_PropertyChanged);
                    }
                    SetAttribute(ReportTemplateAttributes.CustomParams, value, "CustomParams");
                    // If null was assigned, this read creates a new empty ReportCustomParams, so
                    // the handler ends up attached to that default.
                    if (CustomParams != null)
                    {
                        AddHandler(CustomParams, CustomParams_PropertyChanged);
                    }
                }
            }
        }

        // ExportWord

        public bool ExportWord
        {
            get { return Attributes[ReportTemplateAttributes.ExportWord].CastTo<bool>(); }
            set { SetAttribute(ReportTemplateAttributes.ExportWord, value, "ExportWord"); }
        }

        // ExportExcel

        public bool ExportExcel
        {
            get { return Attributes[ReportTemplateAttributes.ExportExcel].CastTo<bool>(); }
            set { SetAttribute(ReportTemplateAttributes.ExportExcel, value, "ExportExcel"); }
        }

        // MaxCount

        public int MaxCount
        {
            get { return Attributes[ReportTemplateAttributes.MaxCount].CastTo<int>(); }
            set { SetAttribute(ReportTemplateAttributes.MaxCount, value, "MaxCount"); }
        }

        // FamilySystemId

        public int FamilySystemId
        {
            get { return Attributes[ReportTemplateAttributes.FamilySystemId].CastTo<int>(); }
            set { SetNullableAttribute(ReportTemplateAttributes.FamilySystemId, value, "FamilySystemId"); }
        }

        public LocalizableString Description
        {
            get
            {
                //Lazy initialisation of localizable string
                if ((null == m_Description) && (null != Attributes[ReportTemplateAttributes.Description]))
                {
                    // Follows the same lazy pattern as Name, using the key category
                    // "report_template_description".
                    m_Description = Singleton<LocalizableStringManager>.Instance.GetLocalizableString("report_template_description", (int)Attributes[ReportTemplateAttributes.Description], Context, false);
                    if (null != m_Description)
                    {
                        AddHandler(m_Description, m_Description_PropertyChanged);
                    }
                }
                return m_Description;
            }
            set
            {
                // The old description is detached so that it stops raising "Description" on this
                // template.
                if (null != m_Description)
                {
                    RemoveHandler(m_Description, m_Description_PropertyChanged);
                }
                SetAttribute(ReportTemplateAttributes.Description, value, ref m_Description, "Description");
                if (null != m_Description)
                {
                    AddHandler(m_Description, m_Description_PropertyChanged);
                }
            }
        }

        LocalizableString m_Description;

        void m_Description_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            NotifyPropertyChanged("Description");
        }

        public override OBVATO.Core.DataObjects.Status DoSave()
        {
            OBVATO.Core.DataObjects.Status status = OBVATO.Core.DataObjects.Status.Success;

            // FamilySystemId is refreshed from the derived family before anything is persisted.
            // For example, a SystemId that GetFamily maps to a family stores that family's integer
            // value.
            FamilySystemId = (int)FamilyName;

            // Reading Name may load the localized string here. A null name or description is
            // simply not saved.
            if (Name != null)
                status = Name.Save(Context, "report_template_name");
            // Once a step fails, the later steps are skipped and that failing status is returned
            // without calling base.DoSave.
            if (status == OBVATO.Core.DataObjects.Status.Success && Description != null)
                status = Description.Save(Context, "report_template_description");
            if (status == OBVATO.Core.DataObjects.Status.Success)
                return base.DoSave();
            return status;
        }

        // Type

        public int Type
        {
            get { return Attributes[ReportTemplateAttributes.Type].CastTo<int>(); }
            set { { SetAttribute(ReportTemplateAttributes.Type, value, "Type"); } }
        }

        /// <summary>
        /// Forwards any change inside the custom parameters as a "CustomParams" change.
        /// </summary>
        void CustomParams_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            NotifyPropertyChanged("CustomParams");
        }

    }
}
