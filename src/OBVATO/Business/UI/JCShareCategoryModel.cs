/*
 * Wraps a ShareCategory in a view model that drives its modal edit dialog, its summary preview,
 * its notes and classification sub-models, and a save/delete toolbar. The currency list, the
 * sub-models and the preview control are built on first read and cached in fields. The notes and
 * classification models are pointed at Data's current collections on each read. AttachData adds
 * the toolbar buttons and DetachData clears both toolbars, so the two calls must alternate or the
 * buttons are added twice. Edit and ExecuteCreateNew both open the window through ShowDialog,
 * which sorts the currency list once the view has loaded.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Data;
using OBVATO.Business.Model;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.UI;
using OBVATO.Core.UI.Behaviors;
using OBVATO.Utilities;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// This class provides the model object for Share Category User Interface
    /// </summary>
    public class JCShareCategoryModel : JCBusinessObjectModel<ShareCategory>, IJCToolbarMenu
    {
        #region Member Variables

        /// <summary>
        /// Null means the permission check has not run yet. It runs once per model instance, so a
        /// permission change made later is not seen by this model.
        /// </summary>
        private bool? m_IsModeConsultationOnly;
        private CurrencyCollection m_Currencies;
        private JCNoteCollectionModel m_NotesModel;
        private JCClassificationItemLinkCollectionModel m_ClassificationItemLinksModel;
        private FrameworkElement m_JCShareCategoryPreviewControl;
        private ObservableCollection<IJCExecutableItem> m_LeftToolbarItems;
        private ObservableCollection<IJCExecutableItem> m_RightToolbarItems;
        #endregion

        #region Constructors

        /// <summary>
        /// The null-conditional passes a null context when shareCategory is null, so this
        /// constructor itself does not throw on a null argument.
        /// </summary>
        public JCShareCategoryModel(ShareCategory shareCategory)
            : base(shareCategory?.Context, shareCategory, true, null)
        {
            ModelUniqueTag = "JCShareCategoryModel";
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Shows the edit dialog for the share category
        /// </summary>
        /// <returns></returns>
        public bool Edit()
        {
            // Without data there is nothing to edit, so the caller gets false, the same result as
            // a cancelled dialog.
            if (Data == null)
                return false;

            return ShowDialog();
        }
        #endregion

        #region IJCUndoable Members
        public ICSRHandler CSRHandler
        {
            get;
            set;
        }

        #endregion

        #region Public Properties
        public bool IsModeConsultationOnly
        {
            get
            {
                // True when the user cannot have Write access to ShareCategory in this Context,
                // which makes the screen read-only.
                if (!m_IsModeConsultationOnly.HasValue)
                    m_IsModeConsultationOnly = !PermissionManager.Instance.CouldHaveAccess(typeof(ShareCategory), BTFeaturePermission.Actions.Write, Context);
                return m_IsModeConsultationOnly.Value;
            }
        }
        public CurrencyCollection Currencies
        {
            get
            {
                if (m_Currencies == null)
                {
                    m_Currencies = new CurrencyCollection(Context);
                    // Only currencies whose ISO code is CAD or USD are loaded. Later reads reuse
                    // this same collection, which ControlViewLoaded sorts by name.
                    m_Currencies.Load(new Criterion(BusinessEntity.Currency, CurrencyAttributes.IsoCode, new string[] { "CAD", "USD" }, Criterion.Operators.In));
                }

                return m_Currencies;
            }
        }
        public bool CanVote
        {
            // The setter maps the flag onto VotePerShare: true stores 1 vote per share and false
            // stores 0.
            get { return Data != null && Data.CanVote; }
            set
            {
                if (value)
                    Data.VotePerShare = 1;
                else
                    Data.VotePerShare = 0;
                // The property is raised here for changes made through the UI.
                // OnDataPropertyChanged raises it again when VotePerShare changes on the data
                // itself.
                NotifyPropertyChanged("CanVote");
            }
        }

        public JCNoteCollectionModel NotesModel
        {
            get
            {
                // While Data is null, the cached model is returned unchanged, which is null before
                // the first creation.
                if (Data != null)
                {
                    if (m_NotesModel == null)
                    {
                        m_NotesModel = new JCNoteCollectionModel(Data.Notes, false, null);
                        // Note changes are tracked by a handler built from this Context and the
                        // corporation's actor.
                        m_NotesModel.CSRHandler = new Business.UI.ValriRio.CSRHandler(Context, new Object[] { Data.Corporation.Actor });
                    }
                    else if (m_NotesModel.Collection != Data.Notes)
                        m_NotesModel.Collection = Data.Notes;
                }
                return m_NotesModel;
            }
        }

        public JCClassificationItemLinkCollectionModel ClassificationItemLinksModel
        {
            get
            {
                // When Data holds a different Classifications collection, the existing model is
                // repointed instead of rebuilt.
                if (Data != null)
                {
                    if (m_ClassificationItemLinksModel == null)
                        m_ClassificationItemLinksModel = new JCClassificationItemLinkCollectionModel(Data.Classifications, false, Context);
                    else if (m_ClassificationItemLinksModel.Collection != Data.Classifications)
                        m_ClassificationItemLinksModel.Collection = Data.Classifications;
                }
                return m_ClassificationItemLinksModel;
            }
        }

        public FrameworkElement PreviewControl
        {
            get
            {
                // Created once and bound to this model, so the preview always reflects the current
                // Data.
                if (m_JCShareCategoryPreviewControl == null)
                    m_JCShareCategoryPreviewControl = new JCShareCategorySummaryControl() { DataContext = this };

                return m_JCShareCategoryPreviewControl;
            }
        }
        #endregion

        #region Base Class Overrides
        protected override void AttachData()
        {
            base.AttachData();
            // Bindings are told to re-read NotesModel, whose getter then picks up the notes
            // collection of the newly attached data.
            NotifyPropertyChanged("NotesModel");
            // Buttons are appended, not replaced, so each attach must follow a DetachData.
            SetToolBarItems();
        }

        private void SetToolBarItems()
        {
            RightToolbarItems.Add(GetSaveToolbarItemModel());
            RightToolbarItems.Add(GetDeleteToolbarItemModel());
        }

        /// <summary>
        /// clean up object
        /// </summary>
        public override void DetachData()
        {
            base.DetachData();
            if (m_NotesModel != null)
                m_NotesModel.DetachCollection();

            // Both toolbars are emptied so that the next AttachData starts from empty lists.
            RightToolbarItems.Clear();
            LeftToolbarItems.Clear();
        }

        /// <summary>
        /// Defines the ui used when this objec needs to embbed itself directly in containing window
        /// </summary>
        /// <returns></returns>
        protected override FrameworkElement GetDefaultControl()
        {
            return new JCShareCategoryControl() { DataContext = this };
        }

        protected override bool ExecuteSave(object parameter)
        {
            bool bHasNoErrors = true;

            // For a corporation that is already saved, the base save runs. For a new corporation,
            // the data is only validated and an error is shown if it is invalid; nothing is saved
            // here.
            if (!Data.Corporation.IsNew)
                bHasNoErrors = base.ExecuteSave(parameter);
            else
                if (!Data.IsValid())
            {
                JCMsgBox.ShowError(UIStrings.ErrInvalidData);
                bHasNoErrors = false;
            }

            return bHasNoErrors;
        }

        protected override void ExecuteCancel(object parameter)
        {
            base.ExecuteCancel(parameter);
        }

        protected override bool ExecuteCreateNew(object parameter)
        {
            if (Data == null)
                return false;

            // Defaults are filled in before the window opens.
            Initialize();
            return ShowDialog();
        }

        protected override bool CanExecuteDeleteItem(object parameter)
        {
            // Deleting needs the base conditions, write access (not consultation-only) and Delete
            // permission on ShareCategory.
            return base.CanExecuteDeleteItem(parameter) && !IsModeConsultationOnly && PermissionManager.Instance.CouldHaveAccess(typeof(ShareCategory), BTFeaturePermission.Actions.Delete, Context);
        }

        public override void OnDataPropertyChanged(string propertyName)
        {
            base.OnDataPropertyChanged(propertyName);

            // Any change to VotePerShare, such as 0 becoming 2, can flip CanVote, so its bindings
            // are refreshed.
            if (propertyName == "VotePerShare")
            {
                NotifyPropertyChanged("CanVote");
            }
        }
        public ObservableCollection<IJCExecutableItem> LeftToolbarItems
        {

            get
            {
                if (m_LeftToolbarItems == null)
                {
                    m_LeftToolbarItems = new ObservableCollection<IJCExecutableItem>();
                }

                return m_LeftToolbarItems;

            }
        }

        public ObservableCollection<IJCExecutableItem> RightToolbarItems
        {

            get
            {
                if (m_RightToolbarItems == null)
                    m_RightToolbarItems = new ObservableCollection<IJCExecutableItem>();

                return m_RightToolbarItems;

            }
        }
        #endregion

        #region Private Methods
        private void Initialize()
        {
            // The currency comes from the default of the headquarters country, or else from the
            // country of the actor's first address. If neither exists, Currency is left as it was.
            if (Data.Corporation.Headquarters != null)
                Data.Currency = (Currency)Data.Corporation.Headquarters.Country.DefaultCurrency;
            else if (Data.Corporation.Actor.Addresses.Count > 0)
                Data.Currency = (Currency)Data.Corporation.Actor.Addresses[0].Country.DefaultCurrency;

            // Certificate numbering starts at 1 for a new share category.
            Data.CertificateNextNumber = 1;
        }

        private bool ShowDialog()
        {
            JCEmptyWindow wnd = new JCEmptyWindow() { Width = 655, Height = 600 };
            // The handler is attached before the window is shown, and it detaches itself, so the
            // sort runs on the next load only.
            ControlView.Loaded += new RoutedEventHandler(ControlViewLoaded);
            wnd.DataContext = this;
            // A new record gets the "new" title; an existing one gets the edit title formatted
            // with its name.
            wnd.Title = Data.IsNew ? UIStrings.ShareCategoryNew
                                        : String.Format(UIStrings.ShareCategoryEdit, Data.Name);
            wnd.Closing += new System.ComponentModel.CancelEventHandler(window_Closing);
            ContainerManager.CanCloseParentWindow = true;
            // The dialog result from ShowModal becomes the return value of Edit and
            // ExecuteCreateNew.
            if (ContainerManager.ShowModal(wnd, wnd.Title, ControlView, this))
                return true;
            return false;
        }

        void ControlViewLoaded(object sender, RoutedEventArgs e)
        {
            // The default view is shared by every binding to Currencies, so sorting it orders the
            // currency list shown in the control.
            ICollectionView view = CollectionViewSource.GetDefaultView(Currencies);

            view.SortDescriptions.Add(new SortDescription("Name.Value", ListSortDirection.Ascending));
            view.Refresh();

            // A new delegate for the same method on the same instance compares equal, so this
            // removes the subscription made in ShowDialog.
            ControlView.Loaded -= new RoutedEventHandler(ControlViewLoaded);
        }

        void JCShareCategoryModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }
        #endregion
    }
}
