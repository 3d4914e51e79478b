/*
 * Presents one CorporationInfo record for editing and exposes the child models that the edit
 * control binds to. Each child getter builds its model on first read and on later reads points the
 * same instance at the current Data, so bindings keep one object across data swaps. AttachData
 * subscribes to DataObjectNotifier, raises change notices for the child properties and fills the
 * toolbar. DetachData undoes each of these steps. When the notifier reports a change to this same
 * record, the model detaches, refreshes Data and attaches again, in that order.
 */
using System.Linq;
using System.Windows;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Documents;
using OBVATO.Core.UI;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows.Input;
using OBVATO.Core.Crm.DataObjects;
using OBVATO.Core.UI.Behaviors;
using OBVATO.Utilities;
using OBVATO.Core.DataObjects.Requests;
using System.Collections;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// Also acts as a toolbar provider through IJCToolbarMenu; its item lists are emptied on detach
    /// and refilled on attach.
    /// </summary>
    public class JCCorporationInfoModel : JCBusinessObjectModel<CorporationInfo>, IJCToolbarMenu
    {
        #region Fields
        private JCEditActorModel m_ActorModel;
        private JCIndexedShareCategoryCollectionModel m_ShareCategoryCollectionModel;
        private JCIndexedShareTransactionCollectionModel m_ShareTransactionCollectionModel;
        private JCOtherNameCollectionModel m_OtherNamesModel;
        private JCBankInfoCollectionModel m_BankInfosModel;
        private JCAccountantCollectionModel m_AccountantsModel;
        private JCIncorporatorCollectionModel m_IncorporatorCollectionModel;
        /// <summary>
        /// Built on first read of TypeListSort and reused afterwards.
        /// </summary>
        DelegateComparer<LocalizableString> m_TypeListSort;
        private bool m_ShowToolBarMenu;
        private JCFunctionsCollectionModel m_FunctionsCollectionModel;
        private LocalizableStringList m_AvailableCurrentLegalSystem;
        private LocalizableStringList m_AvailableConstitutiveLegalSystem;
        /// <summary>
        /// Null means the write permission has not been checked yet; the getter fills it once, and
        /// the setter can override it.
        /// </summary>
        private bool? m_IsModeConsultationOnly;
        /// <summary>
        /// The actor model given to the constructor and passed to the functions model; it is
        /// separate from m_ActorModel, which is built here from Data.Actor.
        /// </summary>
        protected JCEditActorModel m_ParentActorModel;
        private JCCorpoActorCollectionModel m_AdministratorCollectionModel;
        
        private ObservableCollection<IJCExecutableItem> m_LeftToolbarItems;
        private ObservableCollection<IJCExecutableItem> m_RightToolbarItems;
        private System.Windows.Input.ICommand m_SendToReportCommand;
        private System.Windows.Input.ICommand m_GenerateDocCertificatItemCommand;
        #endregion Fields

        #region Constructors
        /// <summary>
        /// With a null corporationInfo, the null-conditional passes a null context to the base
        /// class. The toolbar menu is shown by default.
        /// </summary>
        public JCCorporationInfoModel(CorporationInfo corporationInfo, JCEditActorModel actorModel = null, bool refreshOnAttach = true, JCContainerManager containerManager = null) 
            : base(corporationInfo?.Context, corporationInfo, refreshOnAttach, containerManager)
        {
            ModelUniqueTag = "JCCorporationInfoModel";
            m_ParentActorModel = actorModel;
            m_ShowToolBarMenu = true;   
        }
        #endregion Constructors

        public ICSRHandler CSRHandler { get; set; }

        public JCEditActorModel ActorModel
        {
            get
            {
                // Later reads reuse the instance and only swap its Data when Data.Actor has
                // changed, so existing bindings stay attached to the same model.
                if (m_ActorModel == null)
                    m_ActorModel = new JCEditActorModel(Data.Actor, false, null, true);
                else if (m_ActorModel.Data != Data.Actor)
                    m_ActorModel.Data = Data.Actor;
                return m_ActorModel;
            }
        }

        public JCIndexedShareCategoryCollectionModel ShareCategoryCollectionModel
        {
            get
            {
                if (m_ShareCategoryCollectionModel == null)
                {
                    // CSRHandler is copied only when the model is created, so setting CSRHandler
                    // afterwards does not reach an existing model.
                    m_ShareCategoryCollectionModel = new JCIndexedShareCategoryCollectionModel(Data, Context, null, false)
                    {
                        CSRHandler = this.CSRHandler
                    };
                    m_ShareCategoryCollectionModel.InitializeAsync();
                }
                else if (m_ShareCategoryCollectionModel.Collection == null || m_ShareCategoryCollectionModel.CorpoRef != Data)
                {
                    m_ShareCategoryCollectionModel.CorpoRef = Data;
                    m_ShareCategoryCollectionModel.InitializeAsync();
                }
                return m_ShareCategoryCollectionModel;
            }
        }

        public JCIndexedShareTransactionCollectionModel ShareTransactionCollectionModel
        {
            get
            {
                // Same create-or-retarget pattern as ShareCategoryCollectionModel, with the same
                // one-time copy of CSRHandler.
                if (m_ShareTransactionCollectionModel == null)
                {
                    m_ShareTransactionCollectionModel = new JCIndexedShareTransactionCollectionModel(Data, Context, null, false)
                    {
                        CSRHandler = this.CSRHandler
                    };
                    m_ShareTransactionCollectionModel.InitializeAsync();
                }
                else if (m_ShareTransactionCollectionModel.Collection == null || m_ShareTransactionCollectionModel.CorpoRef != Data)
                {
                    m_ShareTransactionCollectionModel.CorpoRef = Data;
                    m_ShareTransactionCollectionModel.InitializeAsync();
                }
                return m_ShareTransactionCollectionModel;
            }
        }

        public JCOtherNameCollectionModel OtherNamesModel
        {
            get
            {
                // Returns before touching the cached model, so that model keeps its previous
                // collection until OtherNames is set again.
                if (Data.OtherNames == null) return null;
                if (m_OtherNamesModel == null)
                {
                    m_OtherNamesModel = new JCOtherNameCollectionModel(Data.OtherNames);
                }
                else if (m_OtherNamesModel.Collection != Data.OtherNames)
                {
                    m_OtherNamesModel.Collection = Data.OtherNames;
                }
                return m_OtherNamesModel;
            }
        }

        public JCBankInfoCollectionModel BankInfosModel
        {
            get
            {
                // Built through the virtual GetBanksModel; unlike OtherNamesModel there is no null
                // check, so a null Data.BankInfos is handed to the model as is.
                if (m_BankInfosModel == null)
                {
                    m_BankInfosModel = GetBanksModel();
                }
                else if (m_BankInfosModel.Collection != Data.BankInfos)
                {
                    m_BankInfosModel.Collection = Data.BankInfos;
                }
                return m_BankInfosModel;
            }
        }

        public JCAccountantCollectionModel AccountantsModel
        {
            get
            {
                if (m_AccountantsModel == null)
                {
                    // Built through the virtual GetAccountantsModel and retargeted when
                    // Data.Accountants is a different list.
                    m_AccountantsModel = GetAccountantsModel();
                }
                else if (m_AccountantsModel.Collection != Data.Accountants)
                {
                    m_AccountantsModel.Collection = Data.Accountants;
                }
                return m_AccountantsModel;
            }
        }

        public JCIncorporatorCollectionModel IncorporatorCollectionModel
        {
            get
            {
                // Same null handling as OtherNamesModel: no model is built or retargeted while
                // Data.Incorporators is null.
                if (Data.Incorporators == null) return null;
                if (m_IncorporatorCollectionModel == null)
                {
                    m_IncorporatorCollectionModel = new JCIncorporatorCollectionModel(Data.Incorporators, null, null);
                }
                else if (m_IncorporatorCollectionModel.Collection != Data.Incorporators)
                {
                    m_IncorporatorCollectionModel.Collection = Data.Incorporators;
                }
                return m_IncorporatorCollectionModel;
            }
        }

        public DelegateComparer<LocalizableString> TypeListSort
        {
            get
            {
                if (m_TypeListSort == null)
                    m_TypeListSort = new DelegateComparer<LocalizableString>((x, y) => { return Comparer.Default.Compare(x.SystemId, y.SystemId); });
                return m_TypeListSort;
            }
        }

        public bool ShowToolBarMenu
        {
            get { return m_ShowToolBarMenu; }
            set { if (m_ShowToolBarMenu != value) { m_ShowToolBarMenu = value; NotifyPropertyChanged("ShowToolBarMenu"); } }
        }

        public JCFunctionsCollectionModel FunctionsCollectionModel
        {
            get
            {
                // While Data is null the cached model, possibly null, is returned unchanged; once
                // Data is set, even a model assigned through the setter is pointed at it.
                if (Data != null)
                {
                    if (m_FunctionsCollectionModel == null)
                    {
                        m_FunctionsCollectionModel = GetFunctionsModel();
                    }
                    else if (m_FunctionsCollectionModel.Corpo != Data)
                    {
                        m_FunctionsCollectionModel.Corpo = Data;
                    }
                }
                return m_FunctionsCollectionModel;
            }
            set
            {
                if (m_FunctionsCollectionModel != value)
                {
                    m_FunctionsCollectionModel = value;
                    NotifyPropertyChanged(nameof(FunctionsCollectionModel));
                }
            }
        }

        public LocalizableStringList AvailableCurrentLegalSystem
        {
            get {
                if (m_AvailableCurrentLegalSystem == null)
                {
                    m_AvailableCurrentLegalSystem = new LocalizableStringList(null, Context);
                    // Caches the names of the legal systems allowed for Data.LegalFormBO, keeping
                    // only those flagged IsCurrent. For example, three allowed systems with one
                    // current give a one-name list here and a three-name list in
                    // AvailableConstitutiveLegalSystem.
                    var legalSystems = BTCorpo.GetLegalSystemFromLegalForm(Data.LegalFormBO);
                    m_AvailableCurrentLegalSystem.AddRange(legalSystems.Where(x => x.IsCurrent).Select(x => x.Name));
                }
                return m_AvailableCurrentLegalSystem;
            }
        }

        public LocalizableStringList AvailableConstitutiveLegalSystem
        {
            get
            {
                if (m_AvailableConstitutiveLegalSystem == null)
                {
                    // Same source as AvailableCurrentLegalSystem but without the IsCurrent filter;
                    // OnDataPropertyChanged clears both caches when LegalForm changes.
                    m_AvailableConstitutiveLegalSystem = new LocalizableStringList(null, Context);
                    var legalSystems = BTCorpo.GetLegalSystemFromLegalForm(Data.LegalFormBO);
                    m_AvailableConstitutiveLegalSystem.AddRange(legalSystems.Select(x => x.Name));
                }
                return m_AvailableConstitutiveLegalSystem;
            }
        }

        public bool IsModeConsultationOnly
        {
            get
            {
                if (m_IsModeConsultationOnly == null)
                {
                    // True when the user lacks write access to the corporation-info feature in
                    // this Context. The check runs once, on first read.
                    m_IsModeConsultationOnly = !Singleton<PermissionManager>.Instance.HasAccess(OBVATO.Classes.FeatureIds.CorporationInfoFeature, OBVATO.Core.BusinessTools.BTFeaturePermission.Actions.Write, Context);
                 }
                // The cast cannot fail, because a null value has just been replaced.
                return (bool)m_IsModeConsultationOnly;
            }
            set
            {
                if (m_IsModeConsultationOnly != value)
                {
                    m_IsModeConsultationOnly = value;
                    NotifyPropertyChanged(nameof(IsModeConsultationOnly));
                }
            }
        }

        /// <summary>
        /// Always false.
        /// </summary>
        public bool IsCorpoTypeAndStatusVisible { get { return false; } }

        public JCCorpoActorCollectionModel AdministratorCollectionModel { get {
                // Built from the administrators of Data; AttachData clears it so it is rebuilt
                // when Data changes or is refreshed.
                if (Data != null && m_AdministratorCollectionModel == null) m_AdministratorCollectionModel = new JCCorpoActorCollectionModel(BTCorpo.GetAdministrators(Data)); return m_AdministratorCollectionModel; }
            set { if (m_AdministratorCollectionModel != value) { m_AdministratorCollectionModel = value; NotifyPropertyChanged(nameof(AdministratorCollectionModel)); } }
        }
        protected override void AttachData()
        {
            // The handler added here is removed in DetachData; the refresh handler calls
            // DetachData before AttachData, so the handler is removed before it is added again.
            base.AttachData();
            DataObjectNotifier.AddHandler(DataObjectNotifier_CorporationInfoChanged);
            NotifyPropertyChanged("ActorModel");
            NotifyPropertyChanged("AccountantsModel");
            // The administrator model is the only child model that is dropped rather than
            // retargeted; the others are kept and retargeted by their getters when bindings read
            // them after these notices.
            m_AdministratorCollectionModel = null;
            NotifyPropertyChanged("AdministratorCollectionModel");
            NotifyPropertyChanged("BankInfosModel");
            NotifyPropertyChanged("DirectorCollectionModel");
            NotifyPropertyChanged("OtherNamesModel");
            NotifyPropertyChanged("ShareholderCollectionModel");
            NotifyPropertyChanged("IncorporatorCollectionModel");
            NotifyPropertyChanged("FunctionsCollectionModel");
            NotifyPropertyChanged("IncorporatorCollectionModel");
            // DetachData empties the toolbar lists, so a detach/attach cycle, as in the refresh
            // handler, ends with a single save item.
            SetToolBarItems();
        }

        
        public override void DetachData()
        {
            base.DetachData();
            DataObjectNotifier.RemoveHandler(DataObjectNotifier_CorporationInfoChanged);

            // The backing fields are checked, so no child model is created only to be cleared. The
            // share models are not cleared here; their getters retarget them on the next read by
            // comparing CorpoRef with Data.
            if (m_ActorModel != null)
            {
                ActorModel.Data = null;
            }
            if (m_AccountantsModel != null)
            {
                AccountantsModel.Collection = null;
            }
            if (m_BankInfosModel != null)
            {
                BankInfosModel.Collection = null;
            }
            if (m_OtherNamesModel != null)
            {
                OtherNamesModel.Collection = null;
            }
            if (m_FunctionsCollectionModel != null)
            {
                m_FunctionsCollectionModel.Corpo = null;
            }
            if (m_IncorporatorCollectionModel != null)
            {
                m_IncorporatorCollectionModel.Collection = null;
            }
            ClearToolBarItems();
        }
        public override string GetDataErrorMsg(int errorLevel = 0)
        {
            string errorMsgs = string.Empty;
            string tabChar = Environment.NewLine + "  • ";
            string subTab = "      • ";
            // Reads each child model through its getter; OtherNamesModel is skipped when null,
            // which happens while Data.OtherNames is not set.
            List<string> dataErrors = Data.ValidationManager.GetMessages(errorLevel).ToList();
            if (OtherNamesModel != null)
                dataErrors.Add(OtherNamesModel.GetCollectionErrorMsg(OtherNamesModel.Name, subTab, errorLevel));
            dataErrors.Add(BankInfosModel.GetCollectionErrorMsg(BankInfosModel.Name, subTab, errorLevel));
            dataErrors.Add(AccountantsModel.GetCollectionErrorMsg(AccountantsModel.Name, subTab, errorLevel));
            // Empty summaries are dropped. For example, a record message "A", a bank summary "B"
            // and an empty accountant summary give NewLine + "  • A" + NewLine + "  • B"; with no
            // messages the result is an empty string.
            List<string> errors = dataErrors.Where(x => !string.IsNullOrEmpty(x)).ToList();
            if (errors.Count > 0)
                errorMsgs += tabChar + string.Join(tabChar, errors);
            return errorMsgs;
        }

        /// <summary>
        /// Factory overridden by subclasses that need a different bank model; it is called only on
        /// the first read of BankInfosModel.
        /// </summary>
        protected virtual JCBankInfoCollectionModel GetBanksModel()
        {
            return new JCBankInfoCollectionModel(Data.BankInfos);
        }

        protected virtual JCAccountantCollectionModel GetAccountantsModel()
        {
            return new JCAccountantCollectionModel(Data.Accountants);
        }

        /// <summary>
        /// Passes the constructor's actor model, not ActorModel, to the functions model.
        /// </summary>
        protected virtual JCFunctionsCollectionModel GetFunctionsModel()
        {
            return new JCFunctionsCollectionModel(Data,m_ParentActorModel);
        }

        void DataObjectNotifier_CorporationInfoChanged(object sender, DataObjectChangedEventArgs e)
        {
            // Only a notification whose object has the same Id and ClassId as Data triggers a
            // reload.
            if (Data != null && e.Data.Id == Data.Id && e.Data.ClassId == Data.ClassId)
            {
                // Detaching first lets the child models release the old collections before Refresh
                // reloads Data; AttachData then subscribes again and raises the notices so
                // bindings read the new data.
                DetachData();
                Data.Refresh();
                AttachData();
            }
        }

        public override void OnDataPropertyChanged(string propertyName)
        {
            // Both legal-system lists depend on the legal form, so their caches are dropped before
            // base handling, and the next read rebuilds them.
            if (propertyName == "LegalForm")
            {
                m_AvailableCurrentLegalSystem = null;
                m_AvailableConstitutiveLegalSystem = null;
                NotifyPropertyChanged("AvailableCurrentLegalSystem");
                NotifyPropertyChanged("AvailableConstitutiveLegalSystem");
            }
            base.OnDataPropertyChanged(propertyName);
        }

        protected override void ExecuteEdit(object parameter)
        {
            if (CanExecuteEdit(parameter))
            {
                // Modal edit window hosting ControlView with this model, titled with the actor's
                // display name.
                var window = new JCEmptyWindow
                {
                    JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["CompanyIcon"] as Style,
                    MinWidth = 400,
                    MinHeight = 400,
                    Width = 800,
                    SizeToContent = SizeToContent.Height,
                };
                window.Closing += window_Closing;

                ContainerManager.ShowModal(window, Data.Actor.DisplayName, this.ControlView, this);
            }        
        }

        protected override bool CanExecuteEdit(object parameter)
        {
            // Editing needs a record with no unsaved changes and a linked actor, because the
            // window title reads Data.Actor.DisplayName.
            return base.CanExecuteEdit(parameter) && !Data.IsDirty && Data.Actor != null;
        }

        protected override FrameworkElement GetDefaultControl()
        {
            // The default view is JCCorpoEditControl, bound to this model.
            FrameworkElement ctrl = new JCCorpoEditControl();
            ctrl.DataContext = this;
            return ctrl;
        }


        #region JCToolbarMenu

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
                {
                    m_RightToolbarItems = new ObservableCollection<IJCExecutableItem>();
                }
                return m_RightToolbarItems;
            }
        }

        /// <summary>
        /// The base class adds only the save item to the right-hand list; overrides can add more
        /// items.
        /// </summary>
        protected virtual void SetToolBarItems()
        {
            RightToolbarItems.Add(GetSaveToolbarItemModel());
        }

        private void ClearToolBarItems()
        {
            RightToolbarItems.Clear();
            LeftToolbarItems.Clear();
        }

        public ICommand SendToReportCommand
        {
            get
            {
                // Created once on first read; the command carries FeatureIds.None and the Read
                // action.
                if (m_SendToReportCommand == null)
                    m_SendToReportCommand = new NamedRelayCommand(UIStrings.RptCorpoCardTitle, ExecuteSendToReportCommand, CanExecuteSendToReportCommand, OBVATO.Classes.FeatureIds.None, OBVATO.Core.BusinessTools.BTFeaturePermission.Actions.Read);
                return m_SendToReportCommand;
            }
        }

        private void ExecuteSendToReportCommand(object parameter)
        {
        }

        private bool CanExecuteSendToReportCommand(object parameter)
        {
            return true;
        }

        public ICommand GenerateDocCertificatItemCommand
        {
            get
            {
                if (m_GenerateDocCertificatItemCommand == null)
                    m_GenerateDocCertificatItemCommand = new NamedRelayCommand(UIStrings.ToolTipGenerateDocActors, ExecuteGenerateDocCertificatItemCommand, CanExecuteGenerateDocCertificatItemCommand, OBVATO.Classes.FeatureIds.None, OBVATO.Core.BusinessTools.BTFeaturePermission.Actions.Read);
                return m_GenerateDocCertificatItemCommand;
            }
        }

        private void ExecuteGenerateDocCertificatItemCommand(object parameter)
        {
            try
            {
                (ShareTransactionCollectionModel.SelectedItems.Cast<IVirtualListItem>().First().Data as IndexedShareTransaction).GetBusinessObject();
            }//nothing is selected
            catch { }
        }

        private bool CanExecuteGenerateDocCertificatItemCommand(object parameter)
        {
            return true;
        }

        public Style GenerateDocMatterItemToolBarButtonStyle
        {
            get
            {
                // Looked up by key in the core resource dictionary; the as-cast yields null when
                // the entry is not a Style.
                return JCCoreControl.ResourceDictionary["ValriRioumentButton"] as Style;
            }
        }
        #endregion JCToolbarMenu
    }
}
