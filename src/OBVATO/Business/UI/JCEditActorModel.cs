using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using OBVATO.Business.Model;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Reporting;
using OBVATO.Core.UI;
using OBVATO.Core.UI.Behaviors;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;
using OBVATO.Business.UI.ValriRio;
using static OBVATO.Core.DataObjects.Employee;
using OBVATO.Classes;
using OBVATO.Core.UI.Convertors;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// View model for one actor record, derived from the generic business object model over Actor.
    /// It exposes LeftToolbarItems and RightToolbarItems for IJCToolbarMenu.
    /// </summary>
    public class JCEditActorModel : JCBusinessObjectModel<Actor>, IJCToolbarMenu
    {
        #region JCEditActorModel
        /// <summary>
        /// The base receives the actor's context, the actor itself, the refresh-on-attach flag and
        /// the container manager. closeOnExistingActorSelection only seeds
        /// CloseOnExistingActorSelection, which ExecuteSave and ExecuteLookForActorCommand read.
        /// </summary>
        public JCEditActorModel(Actor actor, bool closeOnExistingActorSelection = false, JCContainerManager containerManager = null, bool refrechOnAttach = true)
            : base(actor?.Context, actor, refrechOnAttach, containerManager)
        {
            ModelUniqueTag = nameof(JCEditActorModel);
            CloseOnExistingActorSelection = closeOnExistingActorSelection;
            // Set for every instance; the conversion and admin paths set the same flag on the
            // models they create.
            ContainerManager.CanCloseParentWindow = true;
            // The actor's own language decides first, compared case-insensitively through ToLower,
            // and the context culture is used only when the actor has no language. For example,
            // Code "FR" gives true, and a null language with an "en" culture gives false.
            m_FrenchNameVisibility = actor.Language != null ? actor.Language.Code.ToLower() == "fr" : Context.Culture.TwoLetterISOLanguageName.ToLower() == "fr";
        }

        ~JCEditActorModel()
        {
        }
        #endregion

        #region data members
        /// <summary>
        /// When true, Save only validates and closes the container without persisting; see
        /// ExecuteSave and ExecuteCancel.
        /// </summary>
        private bool m_OnlyValidateOnSave;
        private bool m_IsReadOnly;
        private JCMoralActorLinkModel<Actor> m_CompanyModel;
        private bool m_ShowToolBarMenu = true;
        private JCPhoneCollectionModel m_PhoneCollectionModel;
        private JCEmailCollectionModel m_EmailCollectionModel;
        private JCAddressCollectionModel m_AddressCollectionModel;
        private JCNoteCollectionModel m_NoteCollectionModel;
        private JCContactCollectionModel m_ContactCollectionModel;
        private JCIdCollectionModel m_IdCollectionModel;
        private JCActorMatterCollectionModel m_ActorMatterCollectionModel;

        /// <summary>
        /// Total number of matters, filled as a side effect of loading ActorMatterCollectionModel;
        /// it stays 0 until that getter runs.
        /// </summary>
        private long m_MatterCounts;

        private JCSupportedLanguages m_SupportedLanguages;
        private KeywordCollection m_Keywords;

        private JCPropertyCollectionModel m_propertyCollectionModel;

        private JCClassificationItemLinkCollectionModel m_ClassificationItemLinksModel;
        private JCActorEmployeeCollectionModel m_EmployeesCollectionModel;

        /// <summary>
        /// Mirrors CorpoInfo.IsDirty so Save and Cancel stay enabled when only the corporate record
        /// changed. It is cleared after a successful save and on cancel.
        /// </summary>
        protected bool m_forceDirty;
        private JCCorporationInfoModel m_CorporationInfoModel;
        private CorporationInfo m_CorpoInfo;
        /// <summary>
        /// Chooses which name language the view shows; starts from the constructor's language test
        /// and is flipped by SwitchActorNameLanguage.
        /// </summary>
        private bool m_FrenchNameVisibility;

        private bool m_IdentificationNumbersVisibility = true;
        private bool m_NoteCollectionVisibility = true;
        private bool m_MatterCollectionVisibility = true;
        private bool m_PropertiesVisibility = true;
        private ICommand m_LookForSimilarActorCommand;

        /// <summary>
        /// Cached result of the permission test in IsModeConsultationOnly; null means it has not
        /// been computed yet.
        /// </summary>
        private bool? m_IsModeConsultationOnly;


        /// <summary>
        /// Backing list for the left toolbar, created on first read.
        /// </summary>
        private ObservableCollection<IJCExecutableItem> m_LeftToolbarItems;
        public ObservableCollection<IJCExecutableItem> LeftToolbarItems
        {
            get
            {
                // Created once and afterwards only cleared and refilled, so views bound to this
                // instance keep seeing updates.
                if (m_LeftToolbarItems == null)
                {
                    m_LeftToolbarItems = new ObservableCollection<IJCExecutableItem>();
                }
                return m_LeftToolbarItems;
            }
        }

        /// <summary>
        /// Backing list for the right toolbar, created on first read.
        /// </summary>
        private ObservableCollection<IJCExecutableItem> m_RightToolbarItems;
        public ObservableCollection<IJCExecutableItem> RightToolbarItems
        {
            get
            {
                // Same lazy creation as the left list; ClearToolBarItem empties it rather than
                // replacing it.
                if (m_RightToolbarItems == null)
                {
                    m_RightToolbarItems = new ObservableCollection<IJCExecutableItem>();
                }
                return m_RightToolbarItems;
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Opens the actor in a new modal empty window and returns the container's modal result. An
        /// empty or null title is replaced by a default built from the actor's state.
        /// </summary>
        public bool ShowDialog(string title = "")
        {
            if (string.IsNullOrEmpty(title))
            {
                if (Data.IsNew)
                {
                    // For a new actor the title is the prefix text followed by the description of
                    // its type enum value.
                    title = UIStrings.NewActorOfType + Data.Type.GetEnumDescription();
                }
                else
                {
                    // Existing actors are titled with their display name.
                    title = Data.DisplayName;
                }
            }

            // Moral actors get the company icon style and every other type gets the person icon;
            // the window is 600 wide with a 400 by 400 minimum.
            JCEmptyWindow c = new JCEmptyWindow()
            {
                JCIconPath = Data.Type == ActorType.Moral ? OBVATO.Utilities.Singleton<JCCoreResource>.Instance.Dictionary["CompanyIcon"] as Style : OBVATO.Utilities.Singleton<JCCoreResource>.Instance.Dictionary["PersonIcon"] as Style,
                MinWidth = 400,
                MinHeight = 400,
                Width = 600
            };
            // The window's Closing event is routed to window_Closing before the window is shown.
            c.Closing += window_Closing;
            return ContainerManager.ShowModal(c, title, ControlView, this);
        }

        /// <summary>
        /// Shows the model inside the current container instead of opening a new window, and always
        /// returns true. The title for a new actor goes through JCEnumConverter rather than
        /// GetEnumDescription.
        /// </summary>
        public bool ShowSurface()
        {
            string title;
            if (Data.IsNew)
            {
                title = UIStrings.NewActorOfType + new JCEnumConverter().Convert(Data.Type, null, null, null).ToString();
            }
            else
            {
                title = Data.DisplayName;
            }

            // The icon and Closing handler are applied only when the container is a WPF Window;
            // otherwise the content is still set, just without them.
            if (ContainerManager.ContainerModel.Container is Window w)
            {
                // Only a JCCoreWindow carries the icon property.
                if (w is JCCoreWindow)
                {
                    ((JCCoreWindow)w).JCIconPath = Data.Type == ActorType.Moral ? OBVATO.Utilities.Singleton<JCCoreResource>.Instance.Dictionary["CompanyIcon"] as Style : OBVATO.Utilities.Singleton<JCCoreResource>.Instance.Dictionary["PersonIcon"] as Style;
                }

                w.Closing += window_Closing;
            }

            // Puts this model's view into the container under the computed title.
            this.ContainerManager.SetContent(ControlView, title);
            return true;
        }

        /// <summary>
        /// Turning this on also turns on CloseOnExistingActorSelection; turning it off leaves that
        /// property unchanged. No change notification is raised.
        /// </summary>
        public bool OnlyValidateOnSave
        {
            get { return m_OnlyValidateOnSave; }
            set
            {
                this.m_OnlyValidateOnSave = value;
                if (this.m_OnlyValidateOnSave)
                {
                    // Forces the close-on-selection behaviour, which ExecuteSave turns into a true
                    // save parameter.
                    CloseOnExistingActorSelection = true;
                }
            }
        }

        /// <summary>
        /// Indique si la barre d'outil doit être visible ou non. Consommé par the view
        /// </summary>
        public bool ShowToolBarMenu
        {
            // Backing value defaults to true, so the toolbar is shown unless a caller hides it.
            get { return this.m_ShowToolBarMenu; }
            set
            {
                // Notification is raised only on an actual change.
                if (m_ShowToolBarMenu != value)
                {
                    m_ShowToolBarMenu = value;
                    NotifyPropertyChanged("ShowToolBarMenu");
                }
            }
        }

        /// <summary>
        /// Indique si la fiche est en lecture seule ou non
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                // The permission-derived consultation mode always wins, so setting this to false
                // cannot make the record editable for a user without access.
                return m_IsReadOnly || IsModeConsultationOnly;
            }

            set
            {
                // The setter raises no change notification, so bindings see the new value only
                // after another refresh such as AttachData.
                this.m_IsReadOnly = value;
            }
        }

        /// <summary>
        /// Visibility flag for the identification numbers section, true by default; it notifies
        /// only on change.
        /// </summary>
        public bool IdentificationNumbersVisibility
        {
            get
            {
                return this.m_IdentificationNumbersVisibility;
            }
            set
            {
                if (this.m_IdentificationNumbersVisibility != value)
                {
                    this.m_IdentificationNumbersVisibility = value;
                    this.NotifyPropertyChanged("IdentificationNumbersVisibility");
                }
            }
        }

        /// <summary>
        /// Visibility flag for the notes section, true by default; it notifies only on change.
        /// </summary>
        public bool NoteCollectionVisibility
        {
            get
            {
                return this.m_NoteCollectionVisibility;
            }
            set
            {
                if (this.m_NoteCollectionVisibility != value)
                {
                    this.m_NoteCollectionVisibility = value;
                    this.NotifyPropertyChanged("NoteCollectionVisibility");
                }
            }
        }

        /// <summary>
        /// Visibility flag for the matters section, true by default; it notifies only on change.
        /// </summary>
        public bool MatterCollectionVisibility
        {
            get
            {
                return this.m_MatterCollectionVisibility;
            }
            set
            {
                if (this.m_MatterCollectionVisibility != value)
                {
                    this.m_MatterCollectionVisibility = value;
                    this.NotifyPropertyChanged("MatterCollectionVisibility");
                }
            }
        }

        /// <summary>
        /// Visibility flag for the properties section, true by default; it notifies only on change.
        /// </summary>
        public bool PropertiesVisibility
        {
            get
            {
                return this.m_PropertiesVisibility;
            }
            set
            {
                if (this.m_PropertiesVisibility != value)
                {
                    this.m_PropertiesVisibility = value;
                    this.NotifyPropertyChanged("PropertiesVisibility");
                }
            }
        }


        /// <summary>
        /// Created only when the actor is a PhysicalActor. For other types it returns whatever
        /// instance already exists, which can be null, or a model left over from an earlier
        /// physical actor that AttachData then clears.
        /// </summary>
        public JCMoralActorLinkModel<Actor> CompanyModel
        {
            get
            {
                if (this.Data is PhysicalActor && m_CompanyModel == null)
                {
                    // The factory result is subscribed to so company changes flow back into the
                    // actor.
                    m_CompanyModel = GetNewCompanyModel();
                    m_CompanyModel.PropertyChanged += m_CompanyModel_PropertyChanged;
                }
                return m_CompanyModel;
            }
        }

        /// <summary>
        /// Overridable factory; the default wraps the physical actor's current company and this
        /// model.
        /// </summary>
        protected virtual JCMoralActorLinkModel<Actor> GetNewCompanyModel()
        {
            return new JCCompanyModel(((PhysicalActor)Data).Company, this);
        }

        /// <summary>
        /// When the company model's Data is replaced, the choice is copied back onto the physical
        /// actor's Company property, which keeps the actor and the company picker in step.
        /// </summary>
        private void m_CompanyModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Data" && Data != null)
            {
                ((PhysicalActor)Data).Company = CompanyModel.Data;
            }
        }

        /// <summary>
        /// Gender and title are kept in sync only for actors that are not New, so values set while
        /// a new actor is being created do not trigger the sync.
        /// </summary>
        public override void OnDataPropertyChanged(string propertyName)
        {
            base.OnDataPropertyChanged(propertyName);
            if (Data != null && Data.State != BusinessObject.BusinessObjectState.New)
            {
                //gender to title
                if (propertyName == "Gender")
                {
                    // A Gender change updates the title through BTActor, which also receives the
                    // context.
                    BTActor.SyncTitleWithGender(Data as PhysicalActor, this.Context);
                }

                if (propertyName == "Title")
                {
                    // A Title change updates the gender in the opposite direction.
                    BTActor.SyncGenderWithTitle(Data as PhysicalActor);
                }
            }
        }

        /// <summary>
        /// Built on first read while Data is set. On later reads, if the actor now holds a
        /// different Phones collection instance (for example after Data was replaced), the same
        /// model is pointed at it. When Data is null, the previous model, if any, is returned
        /// unchanged.
        /// </summary>
        public JCPhoneCollectionModel PhoneCollectionModel
        {
            get
            {
                if (Data != null)
                {
                    if (m_PhoneCollectionModel == null)
                    {
                        // Goes through the overridable factory so subclasses can supply their own
                        // phone model.
                        m_PhoneCollectionModel = GetPhonesModel();
                    }
                    else if (m_PhoneCollectionModel.Collection != Data.Phones)
                    {
                        m_PhoneCollectionModel.Collection = Data.Phones;
                    }
                }
                return m_PhoneCollectionModel;
            }
        }

        /// <summary>
        /// MatterRef is copied only when the model is created; later changes to MatterRef do not
        /// reach an existing phone model.
        /// </summary>
        virtual protected JCPhoneCollectionModel GetPhonesModel()
        {
            return new JCPhoneCollectionModel(Data.Phones) { MatterRef = this.MatterRef};
        }

        /// <summary>
        /// Same build-then-rebind pattern as PhoneCollectionModel, applied to the actor's emails.
        /// </summary>
        public JCEmailCollectionModel EmailCollectionModel
        {
            get
            {
                if (Data != null)
                {
                    if (this.m_EmailCollectionModel == null)
                    {
                        // The email model also takes MatterRef only at creation.
                        this.m_EmailCollectionModel = new JCEmailCollectionModel(Data.Emails) { MatterRef = this.MatterRef};
                    }
                    else if (m_EmailCollectionModel.Collection != Data.Emails)
                    {
                        m_EmailCollectionModel.Collection = Data.Emails;
                    }

                }
                return this.m_EmailCollectionModel;
            }
        }

        /// <summary>
        /// Same build-then-rebind pattern, applied to the actor's addresses.
        /// </summary>
        public JCAddressCollectionModel AddressCollectionModel
        {
            get
            {
                if (this.Data != null)
                {
                    if (this.m_AddressCollectionModel == null)
                    {
                        this.m_AddressCollectionModel = new JCAddressCollectionModel(this.Data.Addresses);
                    }
                    else if (m_AddressCollectionModel.Collection != Data.Addresses)
                    {
                        m_AddressCollectionModel.Collection = Data.Addresses;
                    }
                }
                return this.m_AddressCollectionModel;
            }
        }

        /// <summary>
        /// Same build-then-rebind pattern, applied to the actor's notes.
        /// </summary>
        public JCNoteCollectionModel NoteCollectionModel
        {
            get
            {
                if (Data != null)
                {
                    if (this.m_NoteCollectionModel == null)
                    {
                        this.m_NoteCollectionModel = new JCNoteCollectionModel(Data.Notes);
                        // The note model gets a CSRHandler built from the context and the actor
                        // current at creation time.
                        m_NoteCollectionModel.CSRHandler = new CSRHandler(Context, Data);
                    }
                    else if (m_NoteCollectionModel.Collection != Data.Notes)
                    {
                        m_NoteCollectionModel.Collection = Data.Notes;
                    }
                }
                return m_NoteCollectionModel;
            }
        }

        /// <summary>
        /// Same build-then-rebind pattern, applied to the actor's contacts, created through the
        /// overridable GetContacts.
        /// </summary>
        public JCContactCollectionModel ContactCollectionModel
        {
            get
            {
                if (Data != null)
                {
                    if (this.m_ContactCollectionModel == null)
                    {
                        m_ContactCollectionModel = GetContacts();
                    }
                    else if (m_ContactCollectionModel.Collection != Data.Contacts)
                    {
                        m_ContactCollectionModel.Collection = Data.Contacts;
                    }
                }
                return this.m_ContactCollectionModel;
            }
        }


        /// <summary>
        /// Default contacts model over the actor's contacts, with this model passed as its owner.
        /// </summary>
        virtual protected JCContactCollectionModel GetContacts()
        {
            return new JCContactCollectionModel(Data.Contacts, this, false);
        }

        /// <summary>
        /// Same build-then-rebind pattern, applied to the actor's identification numbers.
        /// </summary>
        public JCIdCollectionModel IdCollectionModel
        {
            get
            {
                if (Data != null)
                {
                    if (this.m_IdCollectionModel == null)
                    {
                        this.m_IdCollectionModel = new JCIdCollectionModel(this.Data.IdNumbers);
                    }
                    else if (m_IdCollectionModel.Collection != Data.IdNumbers)
                    {
                        m_IdCollectionModel.Collection = Data.IdNumbers;
                    }
                }
                return this.m_IdCollectionModel;
            }
        }

        /// <summary>
        /// Unlike the other collection models, this one is not rebound when Data changes. It is
        /// loaded from a preview report on first read, and reloaded only when its Collection is
        /// null, which DetachData arranges.
        /// </summary>
        public JCActorMatterCollectionModel ActorMatterCollectionModel
        {
            get
            {
                if (Data != null)
                {
                    if (m_ActorMatterCollectionModel == null)
                    {

                        long totalCounts = 0;
                        // The report call takes the actor id, the value 5 and the context, and
                        // returns the preview list.
                        var listeActorMatter =
                            BTMatterActor.GetPreviewActorMatterReport(Data.Id, 5, Context, out totalCounts);
                        // The total comes back through the out argument and can exceed the preview
                        // list. MattersCount and the title use this total.
                        m_MatterCounts = totalCounts;

                        m_ActorMatterCollectionModel = new JCActorMatterCollectionModel(listeActorMatter, Context);
                        m_ActorMatterCollectionModel.ActorId = Data.Id;
                    }
                    else if (m_ActorMatterCollectionModel.Collection == null)
                    {
                        long totalCounts = 0;
                        var listeActorMatter =
                            BTMatterActor.GetPreviewActorMatterReport(Data.Id, 5, Context, out totalCounts);
                        m_MatterCounts = totalCounts;

                        m_ActorMatterCollectionModel.Collection = listeActorMatter;
                        m_ActorMatterCollectionModel.ActorId = Data.Id;
                    }
                }
                return m_ActorMatterCollectionModel;
            }
        }

        /// <summary>
        /// Returns the total from the last matter load; it is 0 if ActorMatterCollectionModel has
        /// not been read yet.
        /// </summary>
        public long MattersCount
        {
            get
            {
                return m_MatterCounts;
            }
        }

        /// <summary>
        /// Reading this title forces ActorMatterCollectionModel to load. The count in parentheses
        /// is the full total, not the preview size: with 12 matters and a preview of 5, the result
        /// is the menu title followed by "(12)".
        /// </summary>
        public string ActorMatterCollectionModelTitle
        {
            get
            {
                if (ActorMatterCollectionModel.Collection.Count > 0)
                {

                    // An empty preview gives the plain title with no count.
                    return BUIStrings.Matter90MenuTitle + "(" + m_MatterCounts + ")";
                }
                return BUIStrings.Matter90MenuTitle;
            }
        }

        /// <summary>
        /// Created once with the default languages and reused for the life of the model.
        /// </summary>
        public JCSupportedLanguages SupportedLanguages
        {
            get
            {
                if (m_SupportedLanguages == null)
                {
                    m_SupportedLanguages = new JCSupportedLanguages();
                    m_SupportedLanguages.AddDefaultLanguages();
                }
                return m_SupportedLanguages;
            }
        }

        /// <summary>
        /// Reloaded whenever the cached keywords belong to a different class id than the actor's
        /// runtime type, so switching between physical and moral actors swaps the keyword set.
        /// DetachData also nulls the cache to force a reload.
        /// </summary>
        public KeywordCollection Keywords
        {
            get
            {
                if (m_Keywords == null || m_Keywords.BOClassId != ClassIds.Get(Data.GetType()))
                {
                    m_Keywords = KeywordCollection.GetKeysOfType(Data.GetType(), 0);
                    // Each reload adds an ascending sort on Key to the collection's default view.
                    CollectionViewSource.GetDefaultView(m_Keywords).SortDescriptions.Add(new SortDescription("Key", ListSortDirection.Ascending));
                }
                return m_Keywords;
            }
        }

        public JCPropertyCollectionModel PropertiesModel
        {
            get
            {
                if (Data != null)
                {
                    if (m_propertyCollectionModel == null)
                    {
                        m_propertyCollectionModel = new JCPropertyCollectionModel(Data.Properties);
                    }
                    else if (m_propertyCollectionModel.Collection != Data.Properties)
                    {
                        m_propertyCollectionModel.Collection = Data.Properties;
                    }
                }
                return m_propertyCollectionModel;
            }
        }

        public JCClassificationItemLinkCollectionModel ClassificationItemLinksModel
        {
            get
            {
                if (Data != null)
                {
                    if (m_ClassificationItemLinksModel == null)
                    {
                        m_ClassificationItemLinksModel = new JCClassificationItemLinkCollectionModel(Data.Classifications, false, Context);
                    }
                    else if (m_ClassificationItemLinksModel.Collection != Data.Classifications)
                    {
                        m_ClassificationItemLinksModel.Collection = Data.Classifications;
                    }
                }
                return m_ClassificationItemLinksModel;
            }
        }

        /// <summary>
        /// Loaded once from BTActor using the actor cast to MoralActor, which is null for other
        /// types. The list is not rebound when Data changes; DetachData nulls it so the next read
        /// reloads.
        /// </summary>
        public JCActorEmployeeCollectionModel EmployeesCollectionModel
        {
            get
            {
                if (m_EmployeesCollectionModel == null)
                {

                    var listeActor = BTActor.GetEmployeesFromMoralActorId(Data as MoralActor, Context);
                    m_EmployeesCollectionModel = new JCActorEmployeeCollectionModel(listeActor, Context);
                }
                return m_EmployeesCollectionModel;
            }
            set
            {
                if (m_EmployeesCollectionModel != value)
                {
                    m_EmployeesCollectionModel = value;
                    // The setter notifies only when a different instance is assigned.
                    this.NotifyPropertyChanged("EmployeesCollectionModel");
                }
            }
        }

        /// <summary>
        /// Recomputed on every read from the actor's classifications for the occupations system, so
        /// it has no cache to refresh.
        /// </summary>
        public List<string> Occupations
        {
            get
            {
                return BTClassification.GetStringList(Data.Classifications, ClassificationSystemIds.Occupations);
            }
        }

        /// <summary>
        /// Subscribed to Classifications.Changed in AttachData and removed in DetachData; it only
        /// tells bindings to re-read Occupations.
        /// </summary>
        private void Occupations_Changed(object sender, EventArgs e)
        {
            NotifyPropertyChanged("Occupations");
        }

        /// <summary>
        /// Exists only while CorpoInfo is non-null, which the getter arranges for moral actors. An
        /// existing model is pointed at the current CorpoInfo when the record has been replaced.
        /// </summary>
        public JCCorporationInfoModel CorporationInfoModel
        {
            get
            {
                if (CorpoInfo != null)
                {
                    if (m_CorporationInfoModel == null)
                    {
                        // Built through the overridable GetCorporationInfoModel.
                        m_CorporationInfoModel = GetCorporationInfoModel();
                    }
                    else if (m_CorporationInfoModel.Data != CorpoInfo)
                    {
                        m_CorporationInfoModel.Data = CorpoInfo;
                    }
                }
                return m_CorporationInfoModel;
            }
        }

        /// <summary>
        /// The setter moves the PropertyChanged subscription from the old record to the new one,
        /// notifies both CorpoInfo and CorporationInfoModel, then copies the dirty flag into
        /// m_forceDirty.
        /// </summary>
        public CorporationInfo CorpoInfo
        {
            set
            {
                if (m_CorpoInfo != value)
                {
                    if (m_CorpoInfo != null)
                    {
                        m_CorpoInfo.PropertyChanged -= m_CorpoInfo_PropertyChanged;
                    }
                    m_CorpoInfo = value;
                    if (m_CorpoInfo != null)
                    {
                        m_CorpoInfo.PropertyChanged += m_CorpoInfo_PropertyChanged;
                    }
                    this.NotifyPropertyChanged("CorpoInfo");
                    this.NotifyPropertyChanged("CorporationInfoModel");


                    // This reads through the getter. After the record is cleared with null, the
                    // getter immediately loads a fresh record from storage for a moral actor, so
                    // after a save m_forceDirty reflects that reloaded record.
                    m_forceDirty = CorpoInfo.IsDirty;
                    NotifyPropertyChanged("IsDirty");
                }
            }
            get
            {
                // Lazily loads the corporate record whose ActorId equals the actor's id, only for
                // moral actors. Physical and group actors get null.
                if (m_CorpoInfo == null && Data != null && Data is MoralActor)
                {
                    m_CorpoInfo = new CorporationInfo(Data as MoralActor, null);
                    m_CorpoInfo.Load(new Criterion(CorporateEntities.CorporationInfo, CorporationInfoAttributes.ActorId, Data.Id));

                    // Subscribing here keeps m_forceDirty in step with edits made through the
                    // corporate info view.
                    m_CorpoInfo.PropertyChanged += m_CorpoInfo_PropertyChanged;
                }
                return m_CorpoInfo;
            }
        }

        /// <summary>
        /// Any property change on the corporate record recomputes the forced dirty flag and raises
        /// IsDirty so Save and Cancel re-evaluate.
        /// </summary>
        private void m_CorpoInfo_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            m_forceDirty = CorpoInfo.IsDirty;
            NotifyPropertyChanged("IsDirty");
        }

        /// <summary>
        /// Indicates if current actor has type Group
        /// </summary>
        public bool IsGroupActorType
        {
            get
            {
                return this.Data.Type == ActorType.Group;
            }
        }

        /// <summary>
        /// Read-only to bindings; SwitchActorNameLanguage changes the backing field and raises the
        /// notification itself.
        /// </summary>
        public bool FrenchNameVisibility
        {
            get
            {
                return m_FrenchNameVisibility;
            }
        }

        /// <summary>
        /// Shows "FR" while French names are visible and "EN" otherwise; it is notified together
        /// with FrenchNameVisibility.
        /// </summary>
        public string ActorNameCommandText
        {
            get
            {
                return FrenchNameVisibility ? "FR" : "EN";
            }
        }
        #endregion

        /// <summary>
        /// Holds the result of a type conversion while its edit dialog runs. It is cleared when the
        /// conversion is cancelled and on DetachData.
        /// </summary>
        public Actor ConvertedActor { get; set; }

        #region Commands
        /// <summary>
        /// Built once; it can run only for a new actor while DisableLookForActorCommand is false.
        /// </summary>
        public ICommand LookForSimilarActorCommand
        {
            get
            {
                if (m_LookForSimilarActorCommand == null)
                {
                    m_LookForSimilarActorCommand = new RelayCommand(x => ExecuteLookForActorCommand(x), x => CanExecuteLookForActorCommand(x));
                }
                return m_LookForSimilarActorCommand;
            }
        }

        /// <summary>
        /// Computed on the first read and cached for the model's lifetime, even if Data is later
        /// replaced by an actor of another type. The result is true when the general actor access
        /// check with value 2 fails, or when the check for the current actor type fails.
        /// </summary>
        public bool IsModeConsultationOnly
        {
            get
            {
                if (!m_IsModeConsultationOnly.HasValue)
                {
                    m_IsModeConsultationOnly = !Singleton<PermissionManager>.Instance.HasAccess(-1101, 2, Context) ||
                                               (this.Data.Type == ActorType.Group && !Singleton<PermissionManager>.Instance.HasAccess(-1104, 2, Context)) ||
                                               (this.Data.Type == ActorType.Moral && !Singleton<PermissionManager>.Instance.HasAccess(-1103, 2, Context)) ||
                                               (this.Data.Type == ActorType.Physical && !Singleton<PermissionManager>.Instance.HasAccess(-1102, 2, Context));
                }
                // The value is always set by this point, so GetValueOrDefault simply unwraps it.
                return m_IsModeConsultationOnly.GetValueOrDefault();
            }
        }

        /// <summary>
        /// Passed to the phone and email collection models when they are first created.
        /// </summary>
        public Matter MatterRef { get; set; }

        /// <summary>
        /// Built only for physical actors and rebound to their current Citizenships collection. For
        /// other types it returns the last view built, which can be null.
        /// </summary>
        public JCCitizenshipCollectionView CitizenshipCollection
        {
            get
            {
                if (this.Data is PhysicalActor)
                {
                    var physicalActor = this.Data as PhysicalActor;
                    if (m_Citizenships == null)
                    {
                        m_Citizenships = new JCCitizenshipCollectionView(physicalActor.Citizenships, this.Data);
                    }
                    else if (m_Citizenships.Collection != physicalActor.Citizenships)
                    {
                        m_Citizenships.Collection = physicalActor.Citizenships;
                    }
                }
                return m_Citizenships;
            }
        }
        #endregion

        #region Virtual Actions

        /// <summary>
        /// Returns false without an actor. Otherwise it runs the InitializeNew hook and opens the
        /// modal dialog with the default title.
        /// </summary>
        protected override bool ExecuteCreateNew(object parameter)
        {
            if (this.Data == null)
            {
                return false;
            }

            InitializeNew();
            return ShowDialog("");
        }

        /// <summary>
        /// Collects the actor's own validation messages at the given level, plus one summary per
        /// sub-collection headed by that collection's name. Empty entries are dropped and each
        /// remaining one is prefixed with a new line and "  • ". For example, messages "A" and "B"
        /// give "\n  • A\n  • B", and no messages give an empty string. Reading these properties
        /// also creates any sub-models that do not exist yet.
        /// </summary>
        public override string GetDataErrorMsg(int errorLevel = 0)
        {
            var dataErrorMsg = string.Empty;
            var dataErrorMsgHeader = Environment.NewLine + "  • ";
            var subjectsErrorMsgHeader = "      • ";

            var allErrors = Data.ValidationManager.GetMessages(errorLevel).ToList();
            allErrors.Add(IdCollectionModel.GetCollectionErrorMsg(IdCollectionModel.Name, subjectsErrorMsgHeader, errorLevel));
            allErrors.Add(PhoneCollectionModel.GetCollectionErrorMsg(PhoneCollectionModel.Name, subjectsErrorMsgHeader, errorLevel));
            allErrors.Add(EmailCollectionModel.GetCollectionErrorMsg(EmailCollectionModel.Name, subjectsErrorMsgHeader, errorLevel));
            allErrors.Add(AddressCollectionModel.GetCollectionErrorMsg(AddressCollectionModel.Name, subjectsErrorMsgHeader, errorLevel));
            allErrors.Add(NoteCollectionModel.GetCollectionErrorMsg(NoteCollectionModel.Name, subjectsErrorMsgHeader, errorLevel));
            allErrors.Add(ContactCollectionModel.GetCollectionErrorMsg(ContactCollectionModel.Name, subjectsErrorMsgHeader, errorLevel));
            if (CorpoInfo != null)
            {
                // The corporate model returns text already carrying its own bullet header, so
                // leading whitespace, bullets and spaces are stripped before this method adds its
                // own header.
                allErrors.Add(CorporationInfoModel.GetDataErrorMsg(errorLevel).TrimStart().TrimStart('•', ' '));
                // The functions collection is included only when the corporate model has one.
                if (CorporationInfoModel.FunctionsCollectionModel != null)
                {
                    allErrors.Add(CorporationInfoModel.FunctionsCollectionModel.GetCollectionErrorMsg(CorporationInfoModel.FunctionsCollectionModel.Name, subjectsErrorMsgHeader, errorLevel));
                }
            }
            allErrors.Add(PropertiesModel.GetCollectionErrorMsg(PropertiesModel.Name, subjectsErrorMsgHeader, errorLevel));
            allErrors.Add(ClassificationItemLinksModel.GetCollectionErrorMsg(ClassificationItemLinksModel.Name, subjectsErrorMsgHeader, errorLevel));

            // Dropping null and empty strings keeps collections without errors from adding blank
            // bullets.
            var allErrorsWithLength = allErrors.Where(x => !string.IsNullOrEmpty(x)).ToList();
            if (allErrorsWithLength.Count > 0)
            {
                dataErrorMsg += dataErrorMsgHeader + string.Join(dataErrorMsgHeader, allErrorsWithLength);
            }

            return dataErrorMsg;
        }

        /// <summary>
        /// Overridable factory for the corporate info model; the default wraps CorpoInfo and this
        /// model.
        /// </summary>
        protected virtual JCCorporationInfoModel GetCorporationInfoModel()
        {
            return new JCCorporationInfoModel(CorpoInfo, this);
        }

        /// <summary>
        /// Returns one cached edit control per kind: physical or moral. Data of any other class, or
        /// no Data, gives null.
        /// </summary>
        protected override FrameworkElement GetDefaultControl()
        {
            if (Data != null)
            {
                if (Data is PhysicalActor)
                {
                    if (m_PhysicalActorEditControl == null)
                    {
                        m_PhysicalActorEditControl = new JCPhysicalActorEditControl();
                    }
                    return m_PhysicalActorEditControl;
                }
                if (Data is MoralActor)
                {
                    if (m_MoralActorEditControl == null)
                    {
                        m_MoralActorEditControl = new JCMoralActorEditControl();
                    }
                    return m_MoralActorEditControl;
                }
            }
            return null;
        }

        /// <summary>
        /// Empty hook called by ExecuteCreateNew and by AttachData for new actors; subclasses fill
        /// in defaults here.
        /// </summary>
        virtual protected void InitializeNew()
        {

        }

        /// <summary>
        /// Edit and summary controls are kept per kind, so switching Data between a physical and a
        /// moral actor reuses the control already built for that kind.
        /// </summary>
        protected JCCoreControl m_PhysicalActorEditControl, m_MoralActorEditControl,m_PhysicalActorPreviewControl, m_MoralActorPreviewControl;

        /// <summary>
        /// Same per-kind caching as GetDefaultControl, for the summary card. DetachData and
        /// AttachData set its DataContext.
        /// </summary>
        public virtual FrameworkElement PreviewControl
        {
            get
            {
                if (Data != null)
                {
                    if (Data is PhysicalActor)
                    {
                        if (m_PhysicalActorPreviewControl == null)
                        {
                            m_PhysicalActorPreviewControl = new JCPhysicalActorSummaryControl();
                        }
                        return m_PhysicalActorPreviewControl;
                    }
                    if (Data is MoralActor)
                    {
                        if (m_MoralActorPreviewControl == null)
                        {
                            m_MoralActorPreviewControl = new JCMoralActorSummaryControl();
                        }
                        return m_MoralActorPreviewControl;
                    }
                }
                return null;
            }
        }

        #endregion

        #region Specialized Actions
        /// <summary>
        /// Notifies on change; CanExecuteLookForActorCommand reads it.
        /// </summary>
        public bool DisableLookForActorCommand
        {
            get
            {
                return m_DisableLookForActorCommand;
            }
            set
            {
                if (m_DisableLookForActorCommand != value)
                {
                    m_DisableLookForActorCommand = value;
                    NotifyPropertyChanged("DisableLookForActorCommand");
                }
            }
        }

        /// <summary>
        /// Gets/Sets if the Actor must close when existing Actor selection (set when openning from "Look for Similar Actor")
        /// </summary>
        public bool CloseOnExistingActorSelection
        {
            get;
            set;
        }

        /// <summary>
        /// Two modes. In validate-only mode nothing is saved. Otherwise the actor is saved alone,
        /// or together with its dirty corporate record inside one storage transaction. A successful
        /// save clears m_forceDirty.
        /// </summary>
        protected override bool ExecuteSave(object parameter)
        {
            string error;

            //si l'acteur a été choisi on peut le fermer
            if (CloseOnExistingActorSelection)
            {
                // Close-on-selection replaces whatever parameter the caller passed with true
                // before it reaches the base save.
                parameter = true;
            }

            //trimmer le nom avant tout
            if (this.Data is PhysicalActor)
            {
                // Names are trimmed before validation. Null or empty names are skipped, and a name
                // of spaces only becomes empty. For example, "  Smith " becomes "Smith".
                var physicalActor = (this.Data as PhysicalActor);
                if (!string.IsNullOrEmpty(physicalActor.FirstName))
                {
                    physicalActor.FirstName = physicalActor.FirstName.Trim();
                }

                if (!string.IsNullOrEmpty(physicalActor.LastName))
                {
                    physicalActor.LastName = physicalActor.LastName.Trim();
                }
            }
            else
            {

                // Every non-physical actor is handled through the MoralActor cast here.
                var moralActor = (this.Data as MoralActor);
                if (!string.IsNullOrEmpty(moralActor.Name))
                {
                    moralActor.Name = moralActor.Name.Trim();
                }

            }

            bool result = false;
            // Validate-only path: the corporate record is validated only while it is force-dirty.
            // Warning-level messages can still be accepted, and the container is then closed with
            // true without storing anything.
            if (OnlyValidateOnSave)
            {
                var valid = Data.IsValid();

                if (valid && m_forceDirty && CorpoInfo != null)
                {
                    valid = CorpoInfo.IsValid();
                }
                if (valid)
                {
                    // Level 1 messages are shown as a warning; only a Yes answer lets the save
                    // continue.
                    var allErrors = GetDataErrorMsg(1);
                    if (!string.IsNullOrEmpty(allErrors))
                    {
                        if (JCMsgBox.ShowYesNo(string.Format("{0}: \n{1}\n{2}", UIStrings.Warning, allErrors, UIStrings.TxtContinue), MessageBoxYesNoAction.Cancel, "", MessageBoxImage.Question) !=
                           MessageBoxResult.Yes)
                        {
                            return false;
                        }
                    }

                    CloseContainer(true);
                    return true;
                }

                // When validation fails, the default-level messages are listed under the
                // invalid-data text and nothing is closed.
                JCMsgBox.ShowError(string.Concat(UIStrings.ErrInvalidData, Environment.NewLine, GetDataErrorMsg()));
                return false;
            }

            // Captured before the save because CorpoInfo is reset afterwards and the transaction
            // lambda needs the record being edited.
            var refCorpInfo = CorpoInfo;
            // CanExecuteSave also accepts m_forceDirty, so a change to the corporate record alone
            // is enough to get here.
            if (CanExecuteSave(parameter))
            {
                bool doDefaultAction = true;
                error = null;

                if (m_forceDirty == true && refCorpInfo != null)
                {
                    //pour la sauvegarde de l'acteur et de l'info corpo
                    //On valide si Actor est valide ET si l' info corpo est valide
                    //Si tout est ok on lance la transaction, sinon on affiche une erreur
                    if (Data.IsValid() && refCorpInfo.IsValid())
                    {
                        // Both objects are valid, so only warning-level messages remain, and the
                        // user may cancel here.
                        var allErrors = GetDataErrorMsg(1);
                        if (!string.IsNullOrEmpty(allErrors))
                        {
                            if (JCMsgBox.ShowYesNo(string.Format("{0}: \n{1}\n{2}", UIStrings.Warning, allErrors, UIStrings.TxtContinue), MessageBoxYesNoAction.Cancel, "", MessageBoxImage.Question) !=
                                MessageBoxResult.Yes)
                            {
                                return false;
                            }
                        }

                        // Actor and corporate record are saved inside one storage transaction.
                        // SaveTransaction returns ErrTransactionCanceled when either save fails
                        // and reports the outcome through result and error.
                        Context.Storage.Transaction(() =>
                        {
                            return SaveTransaction(parameter, refCorpInfo, ref result, ref error);
                        }, true, false);
                    }
                    else
                    {
                        //là, il y  au moins un objet non valide, on affiche le message d'erreur
                        error = UIStrings.ErrInvalidData + Environment.NewLine + GetDataErrorMsg();
                        // This branch returns before CorpoInfo is reset, so the invalid corporate
                        // record stays in memory for correction.
                        result = false;
                        doDefaultAction = false;

                        if (!string.IsNullOrEmpty(error))
                        {
                            JCMsgBox.ShowError(error);
                        }
                        return result;
                    }
                }
                else
                {
                    // The warning prompt appears only for a valid actor. An invalid actor still
                    // goes to the base save below.
                    if (Data.IsValid())
                    {
                        var allErrors = GetDataErrorMsg(1);
                        if (!string.IsNullOrEmpty(allErrors))
                        {
                            if (JCMsgBox.ShowYesNo(string.Format("{0}: \n{1}\n{2}", UIStrings.Warning, allErrors, UIStrings.TxtContinue), MessageBoxYesNoAction.Cancel, "", MessageBoxImage.Question) !=
                               MessageBoxResult.Yes)
                            {
                                return false;
                            }
                        }
                    }
                    // Actor-only save through the base class.
                    result = base.ExecuteSave(parameter);
                }

                if (doDefaultAction == true)
                {
                    // Clears the cached corporate record; the setter reloads it through the getter
                    // for moral actors, as described there.
                    CorpoInfo = null;
                }
                // error holds the corporate save status text when that save failed inside the
                // transaction.
                if (!string.IsNullOrEmpty(error))
                {
                    JCMsgBox.ShowError(error);
                }
            }

            if (result)
            {
                // Only a successful save clears the forced dirty state and refreshes IsDirty
                // bindings.
                m_forceDirty = false;
                NotifyPropertyChanged("IsDirty");
            }
            return result;
        }

        /// <summary>
        /// Saves the actor through the base class first, then the corporate record. The outcome
        /// goes back through result and error, and a failure in either step returns the
        /// transaction-cancel status.
        /// </summary>
        virtual protected Status SaveTransaction(object parameter,CorporationInfo corpoRef, ref bool result, ref string error )
        {
            if (base.ExecuteSave(parameter))
            {
                // on sauve la fiche corpo s'il y en a une
                Status corpoStat;
                // While the corporate record still has ActorId 0, its Actor is set to null and
                // back so the setter runs again with the actor that was just saved.
                if (corpoRef.ActorId == 0)
                {
                    var actorTemp = corpoRef.Actor;
                    corpoRef.Actor = null;
                    corpoRef.Actor = actorTemp;
                }
                corpoStat = corpoRef.Save();
                result = (corpoStat == Status.Ok);
                if (!result)
                {
                    // The failed status is turned into a display string that ExecuteSave shows
                    // after the transaction.
                    error = CoreStringsHelper.GetStatusString(corpoStat);
                }

            }
            else
            {
                result = false;
            }
            if (!result)
            {
                return Status.ErrTransactionCanceled;
            }
            return Status.Ok;
        }

        /// <summary>
        /// Checks the delete permission for the actor's type with value 4, then refuses when other
        /// records reference the actor. A moral actor whose corporate record has share categories
        /// is also refused. Otherwise the corporate record and the actor are deleted together.
        /// </summary>
        protected override void ExecuteDeleteItem(object parameter)
        {
            CorporationInfo corpInfo;
            if (Data != null)
            {
                if ((Data.Type == ActorType.Moral && !Singleton<PermissionManager>.Instance.HasAccess(-1103, 4, Context))
                    || (Data.Type == ActorType.Physical && !Singleton<PermissionManager>.Instance.HasAccess(-1102, 4, Context))
                    || (Data.Type == ActorType.Group && !Singleton<PermissionManager>.Instance.HasAccess(-1104, 4, Context)))
                {
                    JCMsgBox.ShowError(CoreStrings.NoPermissionToDoAction);
                    return;
                }

                // Any relation blocks deletion; the user may open a dialog listing where the actor
                // is used, and the method returns either way.
                List<DataRelation> relations = ActorRelationFinders.FindRelations(Data);
                if (relations.Any())
                {
                    if (JCMsgBox.ShowYesNo(UIStrings.ErrActorInUse
                                            + Environment.NewLine + Environment.NewLine
                                            + UIStrings.TxtUsedConsultList, MessageBoxYesNoAction.No) == MessageBoxResult.Yes)
                    {
                        var model = new JCActorRelationsModel(relations);
                        JCDialog window = new JCDialog
                        {
                            DataContext = model,
                            Title = string.Format(UIStrings.TxtUsedlist, Data.DisplayName),
                            Content = model.ControlView
                        };
                        window.ShowDialog();
                    }
                    return;
                }
                corpInfo = null;
                if (Data is MoralActor)
                {
                    corpInfo = new CorporationInfo(0, Context);
                    // A failed load, including the case where no record exists, is treated as
                    // having no corporate record to delete.
                    if (corpInfo.Load(new Criterion(CorporateEntities.CorporationInfo, CorporationInfoAttributes.ActorId, Data.Id)) != Status.Ok)
                    {
                        corpInfo = null;
                    }
                    else
                    {
                        // Share categories on the corporate record block deletion with the in-use
                        // message.
                        if (corpInfo.ShareCategories.Count > 0)
                        {
                            JCMsgBox.ShowError(UIStrings.ErrActorInUse);
                            return;
                        }
                    }
                }
                // The corporate record is deleted first; the actor is deleted only if that
                // returned Ok, and the last status is returned to the delete transaction.
                ExecuteDeleteTransaction(() =>
                {
                    Status stat = Status.Ok;
                    if (corpInfo != null)
                    {
                        stat = corpInfo.Delete();
                    }
                    if (stat == Status.Ok)
                    {
                        stat = Data.Delete();
                    }
                    return stat;
                }, Data);
            }
        }


        /// <summary>
        /// Adds the general actor delete permission on top of the base condition.
        /// </summary>
        protected override bool CanExecuteDeleteItem(object parameter)
        {
            return base.CanExecuteDeleteItem(parameter)
                && Singleton<PermissionManager>.Instance.HasAccess(-1101, 4, Context);
        }

        /// <summary>
        /// Conversion needs a saved, editable actor. BTActor.CanConvert returns an empty or null
        /// string when conversion is allowed and a reason otherwise.
        /// </summary>
        protected bool CanConvertActor()
        {
            return Data != null && !Data.IsDirty && !this.IsModeConsultationOnly && string.IsNullOrEmpty(BTActor.CanConvert(this.Data));
        }

        /// <summary>
        /// Save is allowed when the base allows it or when only the corporate record is dirty.
        /// </summary>
        protected override bool CanExecuteSave(object parameter)
        {
            return base.CanExecuteSave(parameter) || m_forceDirty;
        }

        /// <summary>
        /// In validate-only mode, cancel closes the container with false and skips the base cancel.
        /// Otherwise it cancels through the base when allowed and then clears the forced dirty
        /// state.
        /// </summary>
        protected override void ExecuteCancel(object parameter)
        {
            if (OnlyValidateOnSave)
            {
                CloseContainer(false);
                return;
            }

            if (CanExecuteCancel(parameter))
                base.ExecuteCancel(parameter);

            if (m_forceDirty)
            {
                m_forceDirty = false;
                NotifyPropertyChanged("IsDirty");
            }
        }

        protected override bool CanExecuteCancel(object parameter)
        {
            // Mirrors CanExecuteSave so a dirty corporate record alone enables Cancel.
            return base.CanExecuteCancel(parameter) || m_forceDirty;
        }

        /// <summary>
        /// When a similar existing actor is found, it replaces Data and the view is re-set under
        /// its display name. The container closes when close-on-selection is on and the manager
        /// allows it.
        /// </summary>
        protected virtual void ExecuteLookForActorCommand(object parameter)
        {
            Actor foundActor = ActorHelper.LookForSimilarActor(Context, Data, CorpoInfo);
            if (foundActor != null)
            {
                Data = foundActor;

                ContainerManager.SetContent(ControlView, Data.DisplayName);
                if (CloseOnExistingActorSelection && ContainerManager.CanCloseContainer())
                {
                    ContainerManager.CloseContainer(true);
                }
            }
        }

        /// <summary>
        /// Only a new actor can be matched against existing ones, and the flag can switch this off.
        /// </summary>
        private bool CanExecuteLookForActorCommand(object parameter)
        {
            return Data != null && Data.IsNew && !DisableLookForActorCommand;
        }


        /// <summary>
        /// Fills the toolbars from the current actor. Print preview goes at the start of the left
        /// list. The right list gets client, supplier, employee, conversion, minute book and new
        /// matter items, each subject to type and permission checks, followed by Save and Delete.
        /// It appends without clearing, so it relies on DetachData having emptied both lists.
        /// </summary>
        protected void SetToolBarItem()
        {
            if (Data != null)
            {
                //Add Report Button
                LeftToolbarItems.Insert(0, new JCStandardToolbarItemModel(JCCoreControl.ResourceDictionary["PrintPreviewButton"] as Style, SendToReportCommand, UIStrings.RptCardActorTitle));

                if (Singleton<PermissionManager>.Instance.HasAccess(-212, 1, Context))
                {
                    bool isClient = BTActor.IsClient(Data);
                    // The style shows whether the actor is already a client.
                    RightToolbarItems.Add(new JCStandardToolbarItemModel(isClient ? JCCoreControl.ResourceDictionary["IsClientCardButton"] as Style : JCCoreControl.ResourceDictionary["ClientCardButton"] as Style, EditClientCommand, BUIStrings.ClientCard));
                }

                // Group actors never get the supplier button.
                if (Data.Type != ActorType.Group && Singleton<PermissionManager>.Instance.HasAccess(-228, 1, Context))
                {
                    bool isSupplier = BTActor.IsSupplier(Data);
                    RightToolbarItems.Add(new JCStandardToolbarItemModel(isSupplier ? JCCoreControl.ResourceDictionary["IsFournisseurButton"] as Style : JCCoreControl.ResourceDictionary["FournisseurButton"] as Style, EditSupplierCommand, BUIStrings.SupplierCard));
                }

                // The employee button is shown only for physical actors with the employee
                // permission.
                if (Singleton<PermissionManager>.Instance.HasAccess(-209, 1, Context)
                    && Data.Type == ActorType.Physical)
                {
                    bool isEmployee = BTActor.IsEmploye(Data);
                    RightToolbarItems.Add(new JCStandardToolbarItemModel(isEmployee ? JCCoreControl.ResourceDictionary["IsEmployeeButton"] as Style : JCCoreControl.ResourceDictionary["EmployeeButton"] as Style, EditEmployeeCommand, BUIStrings.EmployeeMatter));
                }

                // Moral actors get the convert-to-physical button and physical actors the
                // convert-to-moral one. Both buttons are cached, so the same instance is re-added
                // after each reattach.
                if (Data.Type == ActorType.Moral)
                {
                    RightToolbarItems.Add(GetConvertToPhysicalActorButton());
                }
                else if (Data is PhysicalActor)
                {
                    RightToolbarItems.Add(GetConvertToMoralActorButton());
                }

                // The minute book button is shown only for moral actors with its permission.
                if (Data.Type == ActorType.Moral
                    && Singleton<PermissionManager>.Instance.HasAccess(-711, 1, Context))
                {
                    RightToolbarItems.Add(new JCStandardToolbarItemModel(JCCoreControl.ResourceDictionary["EditCorpoButton"] as Style, EditMinuteBookCommand, BUIStrings.MinuteBook));
                }

                // Save and Delete always come last, after the new matter button.
                RightToolbarItems.Add(new JCStandardToolbarItemModel(JCCoreControl.ResourceDictionary["NewMatterButton"] as Style, CreateNewMatterCommand, UIStrings.ToolTipCreateMatter));
                RightToolbarItems.Add(GetSaveToolbarItemModel());
                RightToolbarItems.Add(GetDeleteToolbarItemModel());
            }
        }

        /// <summary>
        /// Releases the current actor. Attached collection models are detached but kept for
        /// rebinding, while the company, keywords, corporate record and employees are dropped so
        /// their getters rebuild them. It also clears the toolbars and unbinds the views. Data is
        /// dereferenced for the classification unsubscribe.
        /// </summary>
        public override void DetachData()
        {
            base.DetachData();
            if (m_CompanyModel != null)
            {
                // Dropping the company model makes the next read build it from the next physical
                // actor's company.
                m_CompanyModel = null;
            }
            if (m_PhoneCollectionModel != null && m_PhoneCollectionModel.CollectionIsAttached)
            {
                m_PhoneCollectionModel.DetachCollection();
            }

            if (m_EmailCollectionModel != null && m_EmailCollectionModel.CollectionIsAttached)
            {
                m_EmailCollectionModel.DetachCollection();
            }

            if (m_AddressCollectionModel != null && m_AddressCollectionModel.CollectionIsAttached)
            {
                m_AddressCollectionModel.DetachCollection();
            }

            if (m_NoteCollectionModel != null && m_NoteCollectionModel.CollectionIsAttached)
            {
                m_NoteCollectionModel.DetachCollection();
            }

            if (m_ContactCollectionModel != null && m_ContactCollectionModel.CollectionIsAttached)
            {
                m_ContactCollectionModel.DetachCollection();
            }

            if (m_IdCollectionModel != null && m_IdCollectionModel.CollectionIsAttached)
            {
                m_IdCollectionModel.DetachCollection();
            }

            if (m_propertyCollectionModel != null && m_propertyCollectionModel.CollectionIsAttached)
            {
                m_propertyCollectionModel.DetachCollection();
            }

            if (m_ClassificationItemLinksModel != null && m_ClassificationItemLinksModel.CollectionIsAttached)
            {
                m_ClassificationItemLinksModel.DetachCollection();
            }

            // Pairs with the subscription in AttachData so a replaced actor stops notifying this
            // model.
            Data.Classifications.Changed -= Occupations_Changed;

            m_Keywords = null;

            if (m_CorpoInfo != null)
            {
                // The handler is removed before the record is dropped so the old record no longer
                // updates m_forceDirty.
                m_CorpoInfo.PropertyChanged -= m_CorpoInfo_PropertyChanged;
                m_CorpoInfo = null;
            }

            if (m_CorporationInfoModel != null)
            {
                // The corporate model is kept but emptied; its getter rebinds it to the next
                // record.
                m_CorporationInfoModel.Data = null;
            }

            if (m_ActorMatterCollectionModel != null && m_ActorMatterCollectionModel.CollectionIsAttached)
            {
                m_ActorMatterCollectionModel.DetachCollection();
                // A null Collection makes the next read of ActorMatterCollectionModel reload the
                // preview and the count.
                m_ActorMatterCollectionModel.Collection = null;
            }

            if (m_EmployeesCollectionModel != null)
            {
                m_EmployeesCollectionModel.DetachCollection();
                // Nulling forces the employees list to be reloaded for the next actor.
                m_EmployeesCollectionModel = null;
            }

            if (m_Citizenships != null && m_Citizenships.CollectionIsAttached)
            {
                m_Citizenships.DetachCollection();
            }

            // Empties both toolbar lists so the next AttachData does not duplicate items.
            ClearToolBarItem();


            //contrôle de la view*****
            if (base.m_ControlView != null)
            {
                base.m_ControlView.DataContext = null;
                // Both the view's DataContext and this model's reference to it are cleared.
                ControlView = null;
            }

            //on libère la template pour la carte d'identité
            if (PreviewControl != null)
            {
                // The cached summary control stays, but its binding to this model is cleared.
                PreviewControl.DataContext = null;
            }

            //on libère l'acteur converti
            ConvertedActor = null;
        }

        /// <summary>
        /// Order matters: the base attach comes first, then the views are bound, a new actor is
        /// initialized, and the company model is linked after that initialization. Then
        /// classification changes are subscribed, the toolbars are rebuilt, and bindings are
        /// refreshed.
        /// </summary>
        protected override void AttachData()
        {
            base.AttachData();
            if (ControlView != null)
            {
                // on lie le controle
                ControlView.DataContext = this;
            }

            if (PreviewControl != null)
            {
                // on lie le controle
                PreviewControl.DataContext = this;
            }

            //si elle est nouvelle on l'initialize
            if (this.Data.IsNew)
            {
                // Runs the InitializeNew hook for new actors on every attach.
                InitializeNew();
            }

            //L'attachement doit se faire après l'initialisation
            if (Data is PhysicalActor)
            {
                // Reading CompanyModel creates it for a physical actor, and it is then pointed at
                // that actor's company.
                CompanyModel.Data = (Data as PhysicalActor).Company;
            }
            else if (CompanyModel != null)
            {
                // A company model left from an earlier physical actor is emptied when the new
                // actor is not physical.
                CompanyModel.Data = null;
            }

            Data.Classifications.Changed += Occupations_Changed;

            // Expects the toolbar lists to be empty, which DetachData guarantees.
            SetToolBarItem();
            // A null property name tells WPF bindings that every property may have changed.
            NotifyPropertyChanged(null);
        }

        private void ClearToolBarItem()
        {
            LeftToolbarItems.Clear();
            RightToolbarItems.Clear();
        }
        #endregion

        #region Toolbar Extra Actions

        /// <summary>
        /// Built once; it converts the actor to physical and can run only when CanConvertActor
        /// allows it.
        /// </summary>
        public JCStandardToolbarItemModel GetConvertToPhysicalActorButton()
        {
            if (m_ConvertToPhysicalActorButton == null)
            {
                m_ConvertToPhysicalActorButton =
                       new JCStandardToolbarItemModel(
                           OBVATO.Utilities.Singleton<JCCoreResource>.Instance.Dictionary["ConvertToPhysicalActorButton"] as Style,
                           new RelayCommand(x => ConvertToPhysicalActor(), x => CanConvertActor()),
                         UIStrings.ConvertToPhysicalActor);
            }
            return m_ConvertToPhysicalActorButton;
        }

        /// <summary>
        /// Built once; it converts the actor to moral under the same CanConvertActor condition.
        /// </summary>
        public JCStandardToolbarItemModel GetConvertToMoralActorButton()
        {
            if (m_ConvertToMoralActorButton == null)
            {
                m_ConvertToMoralActorButton =
                       new JCStandardToolbarItemModel(
                           OBVATO.Utilities.Singleton<JCCoreResource>.Instance.Dictionary["ConvertToMoralActorButton"] as Style,
                           new RelayCommand(x => ConvertToMoralActor(), x => CanConvertActor()),
                         UIStrings.ConvertToMoralActor);
            }
            return m_ConvertToMoralActorButton;
        }

        /// <summary>
        /// Refused when any corporate relation of the physical actor names it as director or
        /// administrator. Otherwise the converted actor opens in a new edit model after this
        /// container is closed. That model's Data is detached whatever the dialog result, and
        /// ConvertedActor is cleared on cancel.
        /// </summary>
        private void ConvertToMoralActor()
        {
            if (new CorpoActorRelation().FindRelations(Data).Any(x => x.Relations.Contains(CoreStrings.CorporateDirector) || x.Relations.Contains(CoreStrings.CorporateAdministrator)))
            {

                JCMsgBox.ShowError(UIStrings.ErrConvertUsedPhysicalActor);
                return;
            }
            else
            {
                ConvertedActor = BTActor.ConvertToMoralActor(Data as PhysicalActor);

                // The new model does not refresh on attach, so it shows the converted in-memory
                // actor rather than reloading it.
                var editModelTemp = GetNewActorModel(ConvertedActor, false, null, false);
                editModelTemp.ContainerManager.CanCloseParentWindow = true;
                // Both the actor and its tracker are marked dirty so the new dialog treats the
                // converted actor as unsaved changes.
                ConvertedActor.IsDirty = true;
                ConvertedActor.Tracker.IsDirty = true;
                // The current container is closed before the new dialog opens.
                CloseContainer(true);

                if (editModelTemp.ShowDialog())
                {
                    editModelTemp.Data = null; //we must detach collection : otherwise we go back to where we left (to ListVue sometime) then show this Actor again once model Actor is garbaged : boom!
                }
                else
                {
                    editModelTemp.Data = null; //we must detach collection : otherwise we go back to where we left (to ListVue sometime) then show this Actor again once model Actor is garbaged : boom!
                    ConvertedActor = null;
                }
            }
        }

        /// <summary>
        /// Overridable factory used by conversion and by EditAdminCommand to open another actor
        /// with this model's type.
        /// </summary>
        virtual protected JCEditActorModel GetNewActorModel(Actor actor, bool closeOnselect = false, JCContainerManager containerMangager = null, bool refreshOnAttach = true)
        {
            return new JCEditActorModel(actor, closeOnselect, containerMangager, refreshOnAttach);
        }


        /// <summary>
        /// Refused when any corporate record of the moral actor has corporate actors attached. The
        /// converter dialog is shown only when the moral name is non-empty, and success stays true
        /// when it is skipped. Cancelling the converter leaves this container open and discards the
        /// converted actor.
        /// </summary>
        private void ConvertToPhysicalActor()
        {
            var corpInfoList = new CorporationInfoCollection(Context);
            corpInfoList.Load(new Criterion(CorporateEntities.CorporationInfo, CorporationInfoAttributes.ActorId, Data.Id));
            if (corpInfoList.Count > 0)
            {
                if (corpInfoList.Any(x => x.CorpoActors.Any()))
                {
                    JCMsgBox.ShowError(UIStrings.ErrConvertUsedMoralActor);
                    return;
                }
            }

            // Conversion happens before the converter dialog, which then edits the converted
            // physical actor.
            ConvertedActor = BTActor.ConvertToPhysicalActor(Data as MoralActor);

            var success = true;
            var converterModel = new JCActorConverterModel();
            converterModel.DataToConvertFrom = Data as MoralActor;
            if (!string.IsNullOrEmpty(converterModel.DataToConvertFrom.Name))
            {
                converterModel.DataToConvertTo = ConvertedActor as PhysicalActor;
                success = converterModel.ShowDialog();
            }

            // The edit model is created before the outcome is known; the failure branch below
            // detaches it again.
            var editModelTemp = GetNewActorModel(ConvertedActor, false, null, false);
            editModelTemp.ContainerManager.CanCloseParentWindow = true;
            ConvertedActor.IsDirty = true;
            ConvertedActor.Tracker.IsDirty = true;

            if (success)
            {
                // On success this container closes before the converted actor's dialog opens.
                CloseContainer(true);

                if (editModelTemp.ShowDialog())
                {
                    editModelTemp.Data = null;
                }
            }
            else
            {
                editModelTemp.Data = null; //we must detach collection : otherwise we go back to where we left (to ListVue sometime) then show this Actor again once model Actor is garbaged : boom!
                ConvertedActor = null;
            }
        }
        #endregion

        #region EditAdminCommand
        /// <summary>
        /// Built once; the command parameter is expected to be a CorpoActor.
        /// </summary>
        public ICommand EditAdminCommand
        {
            get
            {
                if (this.m_EditAdminCommand == null)
                {
                    this.m_EditAdminCommand = new RelayCommand(x => ExecuteEditAdminCommand(x));
                }
                return this.m_EditAdminCommand;
            }
        }

        /// <summary>
        /// Opens the CorpoActor's actor in its own modal edit model and then detaches that model's
        /// data. Any other parameter type does nothing.
        /// </summary>
        private void ExecuteEditAdminCommand(object parameter)
        {
            if (parameter is CorpoActor corpoActorBO)
            {
                var actorEditModel = GetNewActorModel(corpoActorBO.Actor);
                actorEditModel.ShowDialog();
                actorEditModel.Data = null; //we must detach collection : otherwise we go back to where we left (to ListVue sometime) then show this Actor again once model Actor is garbaged : boom!

            }
        }

        #endregion

        #region SendToReportCommand

        /// <summary>
        /// Built once, named with the actor list report title; it can run only while the actor has
        /// no unsaved changes.
        /// </summary>
        public ICommand SendToReportCommand
        {
            get
            {
                if (m_SendToReportCommand == null)
                {
                    m_SendToReportCommand = new NamedRelayCommand(UIStrings.RptListActorTitle, ExecuteSendToReportCommand, CanExecuteSendToReportCommand);
                }
                return m_SendToReportCommand;
            }
        }

        /// <summary>
        /// Builds the actor report for this actor's id alone. It uses the actor's language code, or
        /// keeps the report's own default when the actor has none.
        /// </summary>
        virtual protected void ExecuteSendToReportCommand(object parameter)
        {
            OBVATO.Reporting.Builder.ActorImplicationReport report = new OBVATO.Reporting.Builder.ActorImplicationReport(this.Context);
            report.ActorIds = new int[] { this.Data.Id };
            report.LanguageCode = this.Data.Language != null ? this.Data.Language.Code : report.LanguageCode;

            // The UI culture is switched to the report language only while the report is shown,
            // and restored when the using block disposes.
            using (new OBVATO.Utilities.OverrideCurrentUICulture(OBVATO.Core.Utils.ContextCultureInfoHelper.CreateCulture(this.Context, report.LanguageCode)))
            {
                OBVATO.Business.UI.JCBusinessReportingHelper.ShowReport(report);
            }
        }

        virtual protected bool CanExecuteSendToReportCommand(object parameter)
        {
            return Data != null && !this.IsDirty;
        }
        #endregion

        #region CreateNewMatterCommand
        /// <summary>
        /// Built once; it can run only when the cached create permission allows it and the actor is
        /// not dirty.
        /// </summary>
        public ICommand CreateNewMatterCommand
        {
            get
            {
                if (m_CreateNewMatterCommand == null)
                {
                    m_CreateNewMatterCommand = new NamedRelayCommand("New Matter", ExecuteCreateNewMatterCommand, CanExecuteCreateNewMatterCommand);
                }

                return m_CreateNewMatterCommand;
            }
        }

        /// <summary>
        /// Creates a matter for this actor's id and opens it. Afterwards the actor is detached,
        /// refreshed from storage and reattached so the matter preview and count reload.
        /// </summary>
        private void ExecuteCreateNewMatterCommand(object parameter)
        {
            if (BTMatter.CanCreateMatter(Context, null))
            {
                var matter = MatterHelper.CreateMatter(Context, null, Data.Id);
                if (matter != null)
                {
                    MatterHelper.EditMatter(matter.Id, Context, null);
                    this.DetachData();
                    Data.Refresh();
                    this.AttachData();
                }
            }
        }

        private bool CanExecuteCreateNewMatterCommand(object parameter)
        {
            // The create permission is checked once and cached, while IsDirty is re-read on every
            // call.
            if (m_CanExecuteCreateNewMatterCommand.HasValue == false)
            {
                m_CanExecuteCreateNewMatterCommand = BTMatter.CanCreateMatter(Context, null);
            }
            return (m_CanExecuteCreateNewMatterCommand.Value && !IsDirty);
        }
        #endregion

        #region EditClientCommand
        public ICommand EditClientCommand
        {
            get
            {
                if (m_EditClientCommand == null)
                {
                    m_EditClientCommand = new RelayCommand(x => ExecuteEditClientCommand(x));
                }
                return m_EditClientCommand;
            }
        }

        /// <summary>
        /// An actor with unsaved changes must be saved first. The method stops if the user
        /// declines, if the save fails, or if the actor is still new afterwards. A non-client
        /// additionally needs create permission and a confirmation before the client card opens.
        /// </summary>
        private void ExecuteEditClientCommand(object x)
        {
            bool isClient = BTActor.IsClient(Data);
            if (Data.IsDirty)
            {
                string message = UIStrings.TxtSaveActorBeforeNonClient;
                if (isClient)
                {
                    message = UIStrings.TxtSaveActorBeforeClient;
                }

                if (JCMsgBox.ShowYesNo(message, MessageBoxYesNoAction.Yes, "", MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    //on essaie de sauvegarder l'acteur
                    if (!ExecuteSave(false) || Data.IsNew)
                    {
                        return;
                    }
                }
                else
                {
                    return;
                }
            }
            if (!isClient)
            {
                if (IsModeConsultationOnly || !Singleton<PermissionManager>.Instance.HasAccess(-212, 3, Context))
                {
                    JCMsgBox.ShowError(CoreStrings.NoPermissionToDoAction);
                    return;
                }
                if (JCMsgBox.ShowYesNo(ModelStrings.AskCreateClient, MessageBoxYesNoAction.Yes, "", MessageBoxImage.Question) != MessageBoxResult.Yes)
                {
                    return;
                }
            }
            // The client model wraps the client business object fetched for this actor.
            ClientEditView viewTemp = new ClientEditView(new ClientModel(BTActor.GetClientBO(Data), Data), Context) { ContainerManager = { CanCloseParentWindow = true } };
            if (viewTemp.ShowDialog())
            {

                // After the client dialog returns true, the actor's properties are refreshed
                // between a detach and an attach so the toolbar icon and bindings reflect the new
                // client state.
                DetachData();
                Data.Properties.Refresh();
                AttachData();
            }
            // Clearing the view's model detaches its collections once the dialog closes, whatever
            // the result.
            viewTemp.Model = null; //we must detach collection : otherwise we go back to where we left (to ListVue sometime) then show this Actor again once model Actor is garbaged : boom!
        }
        #endregion

        #region EditEmployeeCommand
        /// <summary>
        /// Built once; it can run only with the employee permission checked with value 1.
        /// </summary>
        public ICommand EditEmployeeCommand
        {
            get
            {
                if (m_EditEmployeeCommand == null)
                {
                    m_EditEmployeeCommand = new RelayCommand(x => ExecuteEditEmployeeCommand(x), x => Singleton<PermissionManager>.Instance.HasAccess(-209, 1, Context));
                }
                return m_EditEmployeeCommand;
            }
        }

        /// <summary>
        /// Same save-first flow as the client card, with the employee messages and a create
        /// permission checked with value 3. Nothing on this model is reloaded afterwards.
        /// </summary>
        private void ExecuteEditEmployeeCommand(object x)
        {
            bool isEmployee = BTActor.IsEmploye(Data);
            if (Data.IsDirty)
            {
                string message = UIStrings.TxtSaveActorBeforeNonEmployee;
                if (isEmployee)
                {
                    message = UIStrings.TxtSaveActorBeforeEmployee;
                }
                if (JCMsgBox.ShowYesNo(message, MessageBoxYesNoAction.Yes, "", MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    //on essaie de sauvegarder l'acteur
                    if (!ExecuteSave(false) || Data.IsNew)
                    {
                        return;
                    }
                }
                else
                {
                    return;
                }
            }
            if (!isEmployee)
            {
                if (!Singleton<PermissionManager>.Instance.HasAccess(-209, 3, Context))
                {
                    JCMsgBox.ShowError(CoreStrings.NoPermissionToDoAction);
                    return;
                }
                if (JCMsgBox.ShowYesNo(ModelStrings.AskCreateEmployee, MessageBoxYesNoAction.Yes, "", MessageBoxImage.Question) != MessageBoxResult.Yes)
                {
                    return;
                }
            }
            // When no employee comes back for the actor, nothing is opened.
            Employee employee = BTEmployee.GetEmployee(Data, Context);
            if (employee != null)
            {
                EmployeeHelper.EditEmployee(employee);
            }
        }
        #endregion

        #region EditSupplierCommand
        public ICommand EditSupplierCommand
        {
            get
            {
                if (m_EditSupplierCommand == null)
                {
                    m_EditSupplierCommand = new RelayCommand(x => ExecuteEditSupplierCommand(x));
                }
                return m_EditSupplierCommand;
            }
        }

        /// <summary>
        /// Same flow as ExecuteEditClientCommand, using the supplier messages, the supplier
        /// permission and the supplier view.
        /// </summary>
        private void ExecuteEditSupplierCommand(object x)
        {
            bool isSupplier = BTActor.IsSupplier(Data);
            if (Data.IsDirty)
            {
                string message = UIStrings.TxtSaveActorBeforeNonSupplier;
                if (isSupplier)
                {
                    message = UIStrings.TxtSaveActorBeforeSupplier;
                }

                if (JCMsgBox.ShowYesNo(message, MessageBoxYesNoAction.Yes, "", MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    //on essaie de sauvegarder l'acteur
                    if (!ExecuteSave(false) || Data.IsNew)
                    {
                        return;
                    }
                }
                else
                {
                    return;
                }
            }
            if (!isSupplier)
            {
                if (IsModeConsultationOnly || !Singleton<PermissionManager>.Instance.HasAccess(-228, 3, Context))
                {
                    JCMsgBox.ShowError(CoreStrings.NoPermissionToDoAction);
                    return;
                }
                if (JCMsgBox.ShowYesNo(ModelStrings.AskCreateSupplier, MessageBoxYesNoAction.Yes, "", MessageBoxImage.Question) != MessageBoxResult.Yes)
                {
                    return;
                }
            }
            SupplierEditView viewTemp = new SupplierEditView(new SupplierModel(BTActor.GetSupplierBO(Data), Data), Context) { ContainerManager = { CanCloseParentWindow = true } };
            if (viewTemp.ShowDialog())
            {
                // A true dialog result refreshes the actor's properties between a detach and an
                // attach.
                DetachData();
                Data.Properties.Refresh();
                AttachData();
            }
            viewTemp.Model = null;
        }
        #endregion

        #region EditMinuteBookCommand

        public ICommand EditMinuteBookCommand
        {
            get
            {
                if (m_EditMinuteBookCommand == null)
                {
                    m_EditMinuteBookCommand = new RelayCommand(x => EditMinuteBook(), x => CanEditMinuteBook());
                }

                return m_EditMinuteBookCommand;
            }
        }

        /// <summary>
        /// Applies only to moral actors. An existing minute book (id above 0) that loads Ok is
        /// opened. A deleted one falls through to creation, and any other load status is shown as
        /// an error. Creation uses the matter type argument 10 and reloads the actor afterwards.
        /// </summary>
        private void EditMinuteBook()
        {
            MoralActor actorTemp = Data as MoralActor;
            if (actorTemp != null)
            {
                int id = actorTemp.MinuteBookId;
                if (id > 0)
                {
                    // on open le registre des actionnaires
                    var status = (new CorporateBookMatter(id, Context)).Load();
                    if (status == Status.Ok)
                    {
                        MatterHelper.EditMatter(id, Context);
                        return;
                    }
                    // ErrBoDeleted is the only failure that leads to creating a new minute book.
                    if (status != Status.ErrBoDeleted)
                    {
                        JCMsgBox.ShowError(CoreStringsHelper.GetStatusString(status));
                        return;
                    }
                }

                // si on est la c'est que le registre n'existe pas
                if (BTMatter.CanCreateMatter(Context, new int[] { 10 }))
                {
                    // Creates the minute book matter linked to the actor's id and opens it when
                    // creation succeeds.
                    var matter = MatterHelper.CreateMatter(Context, 10, actorTemp.Id);
                    if (matter != null)
                    {
                        MatterHelper.EditMatter(matter.Id, Context);
                        this.DetachData();
                        Data.Refresh();
                        this.AttachData();
                    }
                }
            }
        }

        /// <summary>
        /// Computed once and cached for the model's lifetime. Id 0 gives the creation permission.
        /// Id above 0 that loads Ok gives true, a deleted one gives the creation permission, and
        /// any other status gives false. Non-moral actors give false. IsDirty is checked on every
        /// call.
        /// </summary>
        private bool CanEditMinuteBook()
        {
            if (!m_CanEditMinuteBook.HasValue)
            {
                // Defaulting to false covers non-moral actors and any other load failure.
                m_CanEditMinuteBook = false;

                var actorTemp = Data as MoralActor;
                if (actorTemp != null)
                {
                    int id = actorTemp.MinuteBookId;
                    if (id > 0)
                    {
                        Status status = (new CorporateBookMatter(id, Context)).Load();
                        if (status != Status.ErrBoDeleted)
                        {
                            m_CanEditMinuteBook = (status == Status.Ok);
                            return m_CanEditMinuteBook.Value;
                        }
                    }

                    m_CanEditMinuteBook = BTMatter.CanCreateMatter(Context, new int[] { 10 });
                }
            }

            return m_CanEditMinuteBook.Value && !IsDirty;
        }
        #endregion

        #region SwitchActorNameLanguageCommand

        public ICommand SwitchActorNameLanguageCommand
        {
            get
            {
                if (m_SwitchActorNameLanguageCommand == null)
                {
                    m_SwitchActorNameLanguageCommand = new RelayCommand(x => SwitchActorNameLanguage(), x => CanSwitchActorNameLanguage());
                }
                return m_SwitchActorNameLanguageCommand;
            }
        }

        /// <summary>
        /// Toggles which name language is shown and notifies both dependent properties so the view
        /// and the button text change together.
        /// </summary>
        private void SwitchActorNameLanguage()
        {
            m_FrenchNameVisibility = !m_FrenchNameVisibility;
            NotifyPropertyChanged("FrenchNameVisibility");
            NotifyPropertyChanged("ActorNameCommandText");
        }

        private bool CanSwitchActorNameLanguage()
        {
            // Only moral actors have a switchable name, and consultation-only mode blocks it.
            return !IsModeConsultationOnly && Data is MoralActor;
        }
        #endregion

        #region Private Attribues

        private JCStandardToolbarItemModel m_ConvertToPhysicalActorButton;
        private JCStandardToolbarItemModel m_ConvertToMoralActorButton;
        private bool m_DisableLookForActorCommand;
        private ICommand m_EditAdminCommand;
        private ICommand m_SendToReportCommand;
        private ICommand m_CreateNewMatterCommand;
        private bool? m_CanExecuteCreateNewMatterCommand;
        private ICommand m_EditClientCommand, m_EditEmployeeCommand, m_EditSupplierCommand, m_EditMinuteBookCommand;
        /// <summary>
        /// Cached result of CanEditMinuteBook; null until its first call.
        /// </summary>
        private bool? m_CanEditMinuteBook;
        private ICommand m_SwitchActorNameLanguageCommand;
        /// <summary>
        /// Backing field for Log, created on first use.
        /// </summary>
        private Logger m_logger;
        /// <summary>
        /// Backing field for CitizenshipCollection; DetachData detaches it but keeps the instance.
        /// </summary>
        private JCCitizenshipCollectionView m_Citizenships;
        /// <summary>
        /// Creates the logger named after this class on first read and reuses it afterwards.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("JCEditActorModel");
                }
                return m_logger;
            }
        }
        #endregion
    }
}
