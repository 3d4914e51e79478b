/*
 * Provides the WPF view model shared by document content objects, and a concrete model for content
 * chains. Permission flags, the keyword view, classification links and the CSR handler are created
 * on first read and cached in fields, and their setters raise change notifications. Attaching
 * data, or changing Library or TutorialHelpId, restarts a 200 ms one-shot timer, so a burst of
 * changes leads to one recomputation of TutorialURL on the timer's thread. That recomputation
 * builds a guide address from the collection and id, checks it over HTTP only when the stored
 * check record is outdated, and saves the result. Opening the tutorial first passes a licensing
 * check, then launches the URL.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Timers;
using System.Windows;
using System.Windows.Input;

using OBVATO.Business.Model;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataObjects.Extensions;
using OBVATO.Core.DataObjects.Restrictions;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.DocGenerator.Helpers;
using OBVATO.Core.DocGenerator.Properties;
using OBVATO.Core.Filter;
using OBVATO.Core.UI;
using OBVATO.Core.UI.Behaviors;
using OBVATO.Core.ThirdParty;
using OBVATO.Core.Utils;
using OBVATO.Core.Vdo.DataObjects;
using OBVATO.Licensing;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Business.UI.ValriRio
{
    #region class JDocContentBaseModel
    /// <summary>
    /// Constrained to ContentBase so that Data exposes the Library, TutorialHelpId, LicenceCode,
    /// Version and Classifications members used below; subclasses supply the control and the
    /// creation of new data.
    /// </summary>
    public abstract class JDocContentBaseModel<T>: JCBusinessObjectModel<T> where T: ContentBase
    {
        #region Constants
        public const string c_IdUrlGuide = "http://guide.example/";
        #endregion Constants

        #region Fields
        /// <summary>
        /// A null value means "not yet computed", so each permission lookup runs once per model
        /// instance; nothing resets these afterwards.
        /// </summary>
        Boolean? m_IsConsultationOnly;
        Boolean? m_CanEditValriRioActivateTemplateFeature;
        KeywordCollection m_Keywords;
        bool m_ControlViewIsFocused;
        JCClassificationItemLinkCollectionModel m_ClassificationItemLinksModel;
        ICSRHandler m_CSRHandler;
        ICommand m_OpenTutorialCommand;
        String m_TutorialURL;
        /// <summary>
        /// Cached check record for the current Data's tutorial link; AttachData sets it to null so
        /// the next URL computation reloads the record for the newly attached object.
        /// </summary>
        WebLinkStatus m_WebLink;
        #endregion Fields

        #region Methods

        #region Constructor
        public JDocContentBaseModel(Context context, T data, bool refreshOnAttach = true)
            : base(context, data, refreshOnAttach)
        {
        }
        #endregion Constructor

        #region Properties
        public Boolean IsConsultationOnly
        {
            get
            {
                if (!m_IsConsultationOnly.HasValue)
                    m_IsConsultationOnly = !Singleton<PermissionManager>.Instance.HasAccess(-605, 2, Context);
                return m_IsConsultationOnly.Value;
            }
        }

        public Boolean CanEditValriRioActivateTemplateFeature
        {
            get
            {
                if (!m_CanEditValriRioActivateTemplateFeature.HasValue)
                    m_CanEditValriRioActivateTemplateFeature = Singleton<PermissionManager>.Instance.HasAccess(-603, 2, Context);
                return m_CanEditValriRioActivateTemplateFeature.Value;
            }
        }

        /// <summary>
        /// Gets or sets the keywords.
        /// </summary>
        /// <value>The keywords.</value>
        public KeywordCollection Keywords
        {
            get
            {
                if (m_Keywords == null)
                {
                    // Build keyset and sort keywords by name

                    m_Keywords = KeywordCollection.GetKeysOfType(typeof(ContentBase), 0, false);
                    // The sort is added to the collection's default view rather than to the
                    // collection itself, so bound controls show keys ascending while m_Keywords
                    // keeps its loaded order.
                    System.ComponentModel.ICollectionView view = System.Windows.Data.CollectionViewSource.GetDefaultView(m_Keywords);

                    view.SortDescriptions.Add(new System.ComponentModel.SortDescription("Key", ListSortDirection.Ascending));
                }
                return m_Keywords;
            }
            set
            {
                // Assigning null clears the cache, so the next read rebuilds and re-sorts the
                // keys; JDocContentChainModel.AttachData relies on this.
                if (m_Keywords != value)
                {
                    m_Keywords = value;
                    NotifyPropertyChanged("Keywords");
                }
            }
        }

        public bool ControlViewIsFocused
        {
            get
            {
                return m_ControlViewIsFocused;
            }
            set
            {
                if (m_ControlViewIsFocused != value)
                {
                    m_ControlViewIsFocused = value;
                    NotifyPropertyChanged("ControlViewIsFocused");
                }
            }
        }

        public JCClassificationItemLinkCollectionModel ClassificationItemLinksModel
        {
            get
            {
                // Wraps the current Data.Classifications; AttachData sets the property to null so
                // that a new wrapper is built for new data on the next read.
                if (m_ClassificationItemLinksModel == null)
                    m_ClassificationItemLinksModel = new JCClassificationItemLinkCollectionModel(Data.Classifications, false, Context);
                return m_ClassificationItemLinksModel;
            }
            set
            {
                if (m_ClassificationItemLinksModel != value)
                {
                    m_ClassificationItemLinksModel = value;
                    NotifyPropertyChanged("ClassificationItemLinksModel");
                }
            }
        }
        #endregion Properties

        #region IJurisUIModel implementation
        /// <summary>
        /// Gets or sets the CSR handler.
        /// </summary>
        /// <value>The CSR handler.</value>
        public ICSRHandler CSRHandler
        {
            get
            {
                if (m_CSRHandler == null)
                    m_CSRHandler = new CSRHandler(Context);
                return m_CSRHandler;
            }
            set
            {
                if (m_CSRHandler != value)
                {
                    m_CSRHandler = value;
                    NotifyPropertyChanged("CSRHandler");
                }
            }
        }
        #endregion IJurisUIModel implementation

        #region JurisModel implementation
        /// <summary>
        /// Attaches the data related properties and methods.
        /// </summary>
        protected override void AttachData()
        {
            base.AttachData();
            // ContentVersionIsNew is derived from Data, so bindings must be told to re-read it
            // once new data is attached.
            NotifyPropertyChanged("ContentVersionIsNew");
            // Cleared before the timer restarts so that GetTutorialURL loads the check record of
            // the new object instead of reusing the previous one.
            m_WebLink = null;
            DelayedUpdateTutorialURL();
            if (Data != null)
            {
                // Going through the setter raises a notification, and the getter then rebuilds the
                // links from the new Data; with null Data the old model is kept.
                ClassificationItemLinksModel = null;
            }
        }

        public override void DetachData()
        {
            base.DetachData();
            // Reads the field rather than the property, so no links model is created just to be
            // detached.
            if (m_ClassificationItemLinksModel != null)
                m_ClassificationItemLinksModel.DetachCollection();
        }

        public override void OnDataPropertyChanged(string propertyName)
        {
            base.OnDataPropertyChanged(propertyName);
            // Only these two properties feed the collection and id used by GetTutorialURL, so
            // other changes do not trigger a recheck.
            if (propertyName == "Library" || propertyName == "TutorialHelpId")
                DelayedUpdateTutorialURL();
        }

        protected override void ExecuteCancel(Object parameter)
        {
            // The parent window is allowed to close on cancel only when the data was never saved.
            ContainerManager.CanCloseParentWindow = Data.IsNew;
            base.ExecuteCancel(parameter);
        }
        #endregion JurisModel implementations

        #region Library management
        /// <summary>
        /// The empty setter keeps a two-way binding from replacing the static command shared by all
        /// models.
        /// </summary>
        public ICommand ExportLibraryCommand { get { return JDocLibraryManager.ExportLibraryCommand; } set { /* Unused Set */ } }

        public bool IsEditingLibrary { get { return JDocLibraryManager.IsEditingLibrary; } }

        public bool ContentVersionIsNew
        {
            get
            {
                // True when Version is empty or carries a '+' marker; see JDocLibraryManager for
                // the exact rule.
                return JDocLibraryManager.GetContentVersionIsNew(Data);
            }
            set
            {
                JDocLibraryManager.SetContentVersionIsNew(Data, value);
            }
        }
        #endregion Library management

        #region Tutorials management
        public ICommand OpenTutorialCommand
        {
            get
            {
                if (m_OpenTutorialCommand == null)
                    m_OpenTutorialCommand = new RelayCommand(x => ExecuteOpenTutorialCommand());
                return m_OpenTutorialCommand;
            }
        }

        public void ExecuteOpenTutorialCommand()
        {
            LicensingModule licensingModule = LicensingModule.GetLicensingModule(Context);
            // Check for official first

            bool isAllowed = LicensingRights.IsAllowed("JECS", false, Context).Successful;

            // The general right must pass before anything else is checked; if it does and a
            // licence code is found, the result is replaced by the outcome for that code, so a
            // specific code can still deny access.
            if (isAllowed)
            {
                // Crawl associated chain to find associated licensing code
                string strLicensingCode = Data.LicenceCode;
                // 2018/02/23: Not directly in the object, find it elswhere
                if (string.IsNullOrEmpty(strLicensingCode))
                {
                    // Without a licence code on the object, the collection is taken from a
                    // TutorialHelpId of the form "collection/id": "Lib/Intro" gives "Lib", while
                    // "Lib" or "a/b/c" give an empty collection and skip the lookup.
                    string[] tutorialparts = (Data.TutorialHelpId ?? "").Split('/');
                    string collection = "";
                    if (tutorialparts.Length == 2)
                        collection = tutorialparts[0];
                    if (!string.IsNullOrEmpty(collection))
                    {
                        // Look for chain item with that same library name
                        ContentBaseCollection contents = new ContentBaseCollection(Context);
                        Criteria criteria = new Criteria();
                        // Looks for another content of the same library whose LicenceCode is
                        // neither empty nor null.
                        criteria.Add(new Criterion(DocGeneratorEntity.ContentBase, ContentBaseAttributes.Library, collection, Criterion.Operators.Equal, null));
                        criteria.Add(new Criterion(DocGeneratorEntity.ContentBase, ContentBaseAttributes.LicenceCode, "", Criterion.Operators.NotEqual, null), Criteria.LogicalOperartors.And);
                        criteria.Add(new Criterion(DocGeneratorEntity.ContentBase, ContentBaseAttributes.LicenceCode, "", Criterion.Operators.IsNotNull, null), Criteria.LogicalOperartors.And);
                        // Sorting by ascending Id makes the choice deterministic: the first loaded
                        // row is the match with the lowest Id.
                        contents.SortDescriptor.Add(new Tuple<Enum, Enum, SortOrder, SortNullOptions>(
                            DocGeneratorEntity.ContentBase,
                            StandardAttributes.Id,
                            SortOrder.Ascending,
                            SortNullOptions.Default));
                        contents.Load(criteria, 0, 1);
                        if (contents.Any())
                        {
                            strLicensingCode = contents[0].LicenceCode;
                        }
                    }
                }
                if (!string.IsNullOrEmpty(strLicensingCode))
                {
                    string userLicensingCode = licensingModule.RegClientNo;
                    // A code equal to the user's registered client number is accepted without a
                    // further rights check.
                    if (strLicensingCode == userLicensingCode)
                    {
                        isAllowed = true;
                    }
                    else
                    {
                        isAllowed = LicensingRights.IsAllowed(strLicensingCode, false, Context).Successful;
                    }
                }
            }

            if (!isAllowed)
            {
                // Denial ends here with a warning; no URL is launched.
                JCMsgBox.ShowWarning(LicensingStrings.ServiceDisabledMsg);
                return;
            }

            try
            {
                // TutorialURL is empty when the link failed validation or the timer has not fired
                // yet; any exception raised by the launch is shown in an error box instead of
                // propagating.
                System.Diagnostics.Process.Start(TutorialURL);
            }
            catch (Exception e)
            {
                JCMsgBox.ShowError(e.Message);
            }
        }

        public String TutorialURL
        {
            get
            {
                return m_TutorialURL;
            }
            set
            {
                if (m_TutorialURL != value)
                {
                    m_TutorialURL = value;
                    // When the value is set from the timer handler, this notification is raised on
                    // the timer's thread-pool thread.
                    NotifyPropertyChanged("TutorialURL");
                }
            }
        }

        /// <summary>
        /// Serializes the timer handlers so that two overlapping recomputations never use m_WebLink
        /// at the same time.
        /// </summary>
        private object tutorialURLLock = new object();

        private string GetTutorialURL()
        {
            string strCollection = string.Empty;
            string strContentId = string.Empty;

            // With both Library and TutorialHelpId set, they become the collection and the id,
            // each passed through RemoveDiatrics with all spaces removed.
            if (Data != null && !string.IsNullOrEmpty(Data.Library) && !string.IsNullOrEmpty(Data.TutorialHelpId))
            {
                strCollection = Data.Library.RemoveDiatrics().Replace(" ", "");
                strContentId = Data.TutorialHelpId.RemoveDiatrics().Replace(" ", "");
            }
            else if (Data != null && string.IsNullOrEmpty(Data.Library) && !string.IsNullOrEmpty(Data.TutorialHelpId) && Data.TutorialHelpId.Contains('/'))
            {
                // Without a Library, TutorialHelpId must be exactly "collection/id": "Lib/Intro"
                // gives collection "Lib" and id "Intro", while more than one slash leaves both
                // empty and the method returns an empty string.
                string[] tutorialparts = Data.TutorialHelpId.Split('/');
                if (tutorialparts.Length == 2)
                {
                    strCollection = tutorialparts[0].RemoveDiatrics().Replace(" ", "");
                    strContentId = tutorialparts[1].RemoveDiatrics().Replace(" ", "");
                }
            }

            if (Data != null && !string.IsNullOrEmpty(strCollection) && !string.IsNullOrEmpty(strContentId))
            {
                // The public address has the form base + "collection/{collection}/{id}/", and it
                // is what is compared with the stored record.
                string url = c_IdUrlGuide + "collection/" + strCollection + "/" + strContentId + "/";

                // The record is loaded once per attached object, matched on the object's class id
                // and id.
                if (m_WebLink == null)
                {
                    m_WebLink = new WebLinkStatus(null);
                    Criteria criteria = new Criteria();
                    criteria.Add(new Criterion(BusinessEntity.WebLinkStatus, WebLinkStatusAttributes.ObjectClassId, Data.ClassId, Criterion.Operators.Equal, null));
                    criteria.Add(new Criterion(BusinessEntity.WebLinkStatus, WebLinkStatusAttributes.ObjectId, Data.Id, Criterion.Operators.Equal, null));
                    m_WebLink.Load(criteria);
                }

                // A new check runs when the stored URL differs, when no check was ever made, or
                // when the last check failed more than a day ago. A valid record for the same URL
                // is reused with no network call; a link found invalid 5 hours ago stays invalid,
                // and an empty string is returned until 24 hours have passed.
                bool doLink = m_WebLink.URL != url || !m_WebLink.LastCheck.HasValue || (!m_WebLink.IsValid && (DateTime.Now - m_WebLink.LastCheck.Value) > TimeSpan.FromDays(1));

                if (doLink)
                {
                    // Must validate our url

                    string validationUrl = c_IdUrlGuide + "collection/action.php?do=checkvalid&collection=" + strCollection + "&id=" + strContentId;

                    // A HEAD request asks only for the status of the validation endpoint; OK marks
                    // the link valid, and any other outcome, including the WebException that
                    // HttpWebRequest throws for error statuses, marks it invalid.
                    try
                    {
                        // Create new HttpWebRequest Object.
                        HttpWebRequest myRequest = WebRequest.Create(validationUrl) as HttpWebRequest;

                        myRequest.Method = "HEAD";
                        // Assign the response object of HttpWebRequest to a HttpWebResponse variable.
                        HttpWebResponse myHttpWebResponse = myRequest.GetResponse() as HttpWebResponse;

                        m_WebLink.IsValid = myHttpWebResponse.StatusCode == HttpStatusCode.OK;

                        // Close and dispose all objects.
                        myHttpWebResponse.Close();
                    }
                    catch
                    {
                        m_WebLink.IsValid = false;
                    }

                    // The record is updated and saved whatever the result, so both the outcome and
                    // its time persist for the one-day rule in later sessions.
                    m_WebLink.URL = url;
                    m_WebLink.LastCheck = DateTime.Now;
                    m_WebLink.ObjectClassId = Data.ClassId;
                    m_WebLink.ObjectId = Data.Id;
                    m_WebLink.Save();
                }

                // Only a validated link is exposed; any other case falls through to the empty
                // string.
                if (m_WebLink.IsValid)
                    return m_WebLink.URL;
            }

            return string.Empty;
        }

        System.Timers.Timer m_delayedUpdateTimer;

        /// <summary>
        /// Debounce with a one-shot 200 ms timer: Stop then Start restarts the countdown, so
        /// several calls within 200 ms produce a single recomputation. The handler is attached only
        /// once because the timer is created only once.
        /// </summary>
        private void DelayedUpdateTutorialURL()
        {
            if (m_delayedUpdateTimer == null)
            {
                m_delayedUpdateTimer = new System.Timers.Timer(200);
                m_delayedUpdateTimer.AutoReset = false;
                m_delayedUpdateTimer.Elapsed += m_delayedUpdateTimer_Elapsed;
            }
            m_delayedUpdateTimer.Stop();
            m_delayedUpdateTimer.Start();
        }

        void m_delayedUpdateTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            lock(tutorialURLLock)
            {
                // Runs on the timer thread, so the synchronous HTTP check does not block the UI
                // thread.
                TutorialURL = GetTutorialURL();
            }
        }
        #endregion Tutorials management
        #endregion Methods
    }
    #endregion class JDocContentBaseModel

    #region class JDocContentChainModel
    /// <summary>
    /// Concrete model for ContentChain data; it adds the chain control, creation of new chains and
    /// a list of the chain's template parts.
    /// </summary>
    public class JDocContentChainModel: JDocContentBaseModel<ContentChain>
    {
        #region Fields
        JDocContentPartsCollectionModel m_ContentPartsModel;
        ContentChainControl m_ContentChainControl;

        #endregion Fields

        #region Methods
        #region Constructors
        public JDocContentChainModel(Context context, ContentChain data, bool refreshOnAttach = true)
            : base(context, data, refreshOnAttach)
        {
            Title = JDUIStrings.TxtContentChain;
            ModelUniqueTag = "JDocChainModeles";
        }
        #endregion Contructors

        #region Properties
        public JDocContentPartsCollectionModel ContentPartsModel
        {
            get
            {
                if (m_ContentPartsModel == null)
                {
                    // Lists the chain's Parts as Template content for this chain's Id; AttachData
                    // sets the property to null so it is rebuilt for new data.
                    m_ContentPartsModel = new JDocContentPartsCollectionModel(JDUIStrings.CtrlContentTemplatesList, Data.Parts, Data.Id, ContentType.Template);
                }
                return m_ContentPartsModel;
            }
            set
            {
                if (m_ContentPartsModel != value)
                {
                    m_ContentPartsModel = value;
                    NotifyPropertyChanged("ContentPartsModel");
                }
            }
        }
        #endregion Properties
        #endregion Methods

        #region JurisModel implementation
        protected override bool ExecuteCreateNew(Object parameter)
        {
            // Creates an unsaved chain in the current context with the default name and makes it
            // the model's data.
            ContentChain newData = new ContentChain(Context);
            newData.Name = JDUIStrings.TxtContentDefaultName;
            Data = newData;
            return true;
        }

        protected override FrameworkElement GetDefaultControl()
        {
            if (Data != null)
            {
                // The control is created once and reused; its DataContext is the model itself, so
                // bindings follow later Data changes. Null is returned while there is no data.
                if (m_ContentChainControl == null)
                {
                    m_ContentChainControl = new ContentChainControl();
                    m_ContentChainControl.DataContext = this;
                }
                return m_ContentChainControl;
            }
            return null;
        }

        protected override void AttachData()
        {
            // Cached views are cleared before the base attach so they are rebuilt from the new
            // Data; the base then resets links, version notifications and the tutorial URL.
            Keywords = null;
            ContentPartsModel = null;
            ControlView = null;
            base.AttachData();
            // Only a newly created chain asks for focus on its control view.
            if (Data != null && Data.IsNew)
                ControlViewIsFocused = true;
        }

        public override void DetachData()
        {
            // Reset on detach because the property notifies only on change; a later new item can
            // then raise true again.
            ControlViewIsFocused = false;
            base.DetachData();
            if (m_ContentPartsModel != null)
                m_ContentPartsModel.DetachCollection();
        }
        #endregion JurisModel implementations
    }
    #endregion class JDocContentChainModel
}
