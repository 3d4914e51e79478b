/*
 * Presents an activity definition for editing in a modal window and builds the values the edit
 * control binds to. It caches views and lookup lists on demand from the current model and converts
 * the model's colour string to and from a WPF Color. It recomputes the amount title when IsOutlay
 * changes. It resolves the general-ledger account from a typed search string. ShowDialog opens the
 * window and calls DetachModel once it closes, which clears the colour cache, the classification
 * view and the localized description strings.
 */
using OBVATO.Business.Model;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Core.UI.Behaviors;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using OBVATO.Classes;

namespace OBVATO.Business.UI
{
    public class ActivityDefinitionEditView : BusinessObjectEditView, IJCToolbarMenu
    {
        #region Members

        /// <summary>
        /// Nullable so that null means "not computed yet"; the getter fills it on first read.
        /// </summary>
        bool? m_IsModeConsultationOnly;
        /// <summary>
        /// Cache of the parsed model colour. It is reset to null in DetachModel so the next read
        /// parses the colour of whichever model is attached.
        /// </summary>
        Color? m_SelectedColor;
        ICSRHandler m_JDFieldHandler;
        ICSRHandler m_CSRHandler;
        ClassificationItemLinkCollectionView m_Classifications;
        ObservableCollection<IJCExecutableItem> m_RightToolbarItems;
        ICommand m_SearchCompteGrandLivreCommand;
        ICommand m_ListCompteGrandLivreCommand;
        
        /// <summary>
        /// Both lists are loaded on first read and kept for the life of this view, so later changes
        /// to the tax or fee classifications are not seen until a new view is created.
        /// </summary>
        private List<ClassificationItem> m_TaxGroups;
        private List<ClassificationItem> m_FeeLevels;


        private RoleObjectLinkCollectionView m_Roles;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ActivityDefinitionEditView"/> class.
        /// </summary>
        /// <param name="definition">The activity definition.</param>
        /// <param name="context">The context.</param>
        public ActivityDefinitionEditView(ActivityDefinitionModel definition,
            Context context = null, JCContainerManager containerManager = null) : base(definition, context, containerManager)
        {
            ModelUniqueTag = "ActivityDefinitionEditView"; // So that we don't open a synchronized instance when opening many ActivityDefinitionEditView.
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Shows the edit control modally in an empty window with CanCloseParentWindow set, so the
        /// container may close that window itself, and returns the modal result.
        /// </summary>
        public bool ShowDialog()
        {
            var window = new JCEmptyWindow();
            window.JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["ReminderIcon"] as System.Windows.Style;
            base.ContainerManager.CanCloseParentWindow = true;
            var result = ContainerManager.ShowModal(window, BUIStrings.ManageActivityDefTitle, ControlView, this);
            DetachModel(); // We call detach model here because the cleaning of prototype defined during the validation step is performed in it. 
            return result;
        }

        #endregion

        /// <summary>
        /// Gets a value indicating whether this instance is mode consultation only.
        /// </summary>
        /// <value><c>true</c> if this instance is mode consultation only; otherwise, <c>false</c>.</value>
        public bool IsModeConsultationOnly
        {
            get
            {
                if (m_IsModeConsultationOnly == null)
                {
                    // The permission check runs once per view and the result is cached. A right
                    // granted or removed while the window is open takes effect only in a new view.
                    m_IsModeConsultationOnly = !Singleton<Core.BusinessTools.PermissionManager>.Instance.HasAccess(FeatureIds.AdminGestionActivityCodes, 2, Context);
                }
                return m_IsModeConsultationOnly.GetValueOrDefault();
            }
        }

        public ClassificationItemLinkCollectionView Classifications
        {
            get
            {
                if (m_Classifications == null)
                {
                    m_Classifications = new ClassificationItemLinkCollectionView(ActivityDef.Classifications, Context);
                }
                return m_Classifications;
            }
        }

        // Prépare la liste des groupes de taxes modifiable 
        public List<ClassificationItem> TaxGroups
        {
            get
            {
                if (m_TaxGroups == null)
                {
                    // The current TaxGroupId is passed in so the helper can build the list around
                    // the group this definition already uses.
                    m_TaxGroups = BTTax.GetAvailableTaxGroupClassification(base.Context, ActivityDef.TaxGroupId);
                }
                return m_TaxGroups;
            }
        }

        // Prépare la liste des niveaux de honoraires  
        public List<ClassificationItem> FeeLevels
        {
            get
            {
                if (m_FeeLevels == null)
                {
                    m_FeeLevels = BTActivityDefinition.GetFeeLevels(base.Context);
                }
                return m_FeeLevels;
            }
        }

        public string AmountTitle
        {
            get {
                if (ActivityDef.IsOutlay)
                {
                    return BUIStrings.ActivityDefAmountDebours;
                }
                else
                {
                    return BUIStrings.ActivityDefAmountHonoraire;
                }
            }
        }

        public Color? SelectedColor
        {
            get
            {
                if (m_SelectedColor == null && !string.IsNullOrEmpty(ActivityDef.Color))
                {
                   // The stored string goes through RGBAtoARGB before ColorConverter parses it,
                   // and the setter applies ARGBtoRGBA to Color.ToString(). The two conversions
                   // must stay inverse for a read followed by a write to leave the model value
                   // unchanged. An empty or null Color keeps the result null.
                   m_SelectedColor = (Color)ColorConverter.ConvertFromString(ActivityDef.Color.RGBAtoARGB());
                }
                return m_SelectedColor;
            }
            set
            {
                if (m_SelectedColor != value)
                {
                    m_SelectedColor = value;
                    // Setting null clears the model colour instead of storing an empty string.
                    ActivityDef.Color = m_SelectedColor != null ? m_SelectedColor.ToString().ARGBtoRGBA() : null;
                    NotifyPropertyChanged("SelectedColor");
                }
            }
        }

        public RoleObjectLinkCollectionView Roles
        {
            get
            {
                if (m_Roles == null)
                {
                    m_Roles = new RoleObjectLinkCollectionView(ActivityDef.RoleObjectLinks, ActivityDef, Context);
                }
                return m_Roles;
            }
        }
        public ICSRHandler JDFieldHandler
        {
            get
            {
                if (m_JDFieldHandler == null)
                {
                    // Created lazily with the view's Context. The setter below replaces it and
                    // raises a change notification only when a different instance is given.
                    m_JDFieldHandler = new Business.UI.ValriRio.JDocSelectFieldHandler(Context, false);
                }
                return m_JDFieldHandler;
            }
            set { if (m_JDFieldHandler != value) { m_JDFieldHandler = value; NotifyPropertyChanged("JDFieldHandler"); } }
        }

        public ICSRHandler CSRHandler
        {
            get
            {
                if (m_CSRHandler == null)
                {
                    m_CSRHandler = new Business.UI.ValriRio.CSRHandler(Context);
                }
                return m_CSRHandler;
            }
            set { if (m_CSRHandler != value) { m_CSRHandler = value; NotifyPropertyChanged("CSRHandler"); } }
        }

        #region Overrides

        protected override FrameworkElement GetDefaultControl()
        {
            FrameworkElement view = new ActivityDefinitionEditControl();
            view.DataContext = this;
            return view;
        }

        protected override void AttachModel()
        {
            base.AttachModel();
            NotifyPropertyChanged(null); // Update all properties depending on Model.
        }

        /// <summary>
        /// Each step undoes state tied to the old model: the colour cache, the classification view,
        /// which is detached before it is dropped, and the cached "activity_definition_description"
        /// strings. Roles and the tax and fee lists are not reset here.
        /// </summary>
        protected override void DetachModel()
        {
            base.DetachModel();
            this.m_SelectedColor = null;
            if (m_Classifications != null)
            {
                m_Classifications.DetachCollection();
                m_Classifications = null;
            }
            Singleton<LocalizableStringManager>.Instance.ResetStringList("activity_definition_description", Context);
        }

        public override void OnDataPropertyChanged(string propertyName)
        {
            base.OnDataPropertyChanged(propertyName);
            // A null or empty name means every property changed. Either that or a change to
            // IsOutlay refreshes AmountTitle, because its text depends on IsOutlay.
            if (string.IsNullOrEmpty(propertyName) ||
                propertyName == "IsOutlay")
            {
                NotifyPropertyChanged("AmountTitle");
            }
        }

        #endregion

        /// <summary>
        /// Null when Model is not an ActivityDefinitionModel. Every getter above reads through it
        /// without a check, so they assume such a model is attached.
        /// </summary>
        protected ActivityDefinitionModel ActivityDef => Model as ActivityDefinitionModel;

        #region Commands

        #region IJCToolbarMenu interface implementation

        /// <summary>
        /// No left-side items; the toolbar only has the right-side save and delete entries built
        /// below.
        /// </summary>
        public ObservableCollection<IJCExecutableItem> LeftToolbarItems => null;

        public ObservableCollection<IJCExecutableItem> RightToolbarItems
        {
            get
            {
                if (m_RightToolbarItems == null)
                {
                    m_RightToolbarItems = new ObservableCollection<IJCExecutableItem>();
                    m_RightToolbarItems.Add(GetSaveToolbarItemModel());
                    m_RightToolbarItems.Add(GetDeleteToolbarItemModel());
                }
                return m_RightToolbarItems;
            }
        }

        #endregion


        public ICommand SearchCompteGrandLivreCommand
        {
            get
            {
                if (m_SearchCompteGrandLivreCommand == null)
                {
                    // The search variant clears the account when the search text is empty; the
                    // list variant below passes false and looks up even an empty string.
                    m_SearchCompteGrandLivreCommand = new RelayCommand(x => SetGLAccount(x as JCObjectDependancySelectionControl.CommandParameter));
                }
                return m_SearchCompteGrandLivreCommand;
            }
        }

        public ICommand ListCompteGrandLivreCommand
        {
            get
            {
                if (m_ListCompteGrandLivreCommand == null)
                {
                    m_ListCompteGrandLivreCommand = new RelayCommand(x => SetGLAccount(x as JCObjectDependancySelectionControl.CommandParameter, false));
                }
                return m_ListCompteGrandLivreCommand;
            }
        }

        /// <summary>
        /// param must not be null, because SearchString is read at once. Example: the search
        /// command with "" clears GLAccountId. The list command with "" calls the lookup with an
        /// empty string and keeps the current account if nothing is found. Any non-empty text sets
        /// GLAccountId only when a match is found and its Id differs, so a failed lookup never
        /// clears an existing account.
        /// </summary>
        void SetGLAccount(JCObjectDependancySelectionControl.CommandParameter param, bool removeRefOnEmpty = true)
        {
            var str = param.SearchString;
            if (!string.IsNullOrEmpty(str) || !removeRefOnEmpty)
            {
                var account = LedgerHelper.LookForSimilarGLAccountNumber(base.Context,
                           str, null, null, true, true);
                if (account != null && ActivityDef.GLAccountId != account.Id)
                {
                    ActivityDef.GLAccountId = account.Id;
                }
            }
            else
            {
                ActivityDef.GLAccountId = null;
            }
        }
        #endregion
    }
}
