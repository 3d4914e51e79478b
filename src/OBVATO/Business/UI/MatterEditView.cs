/*
 * Backs the matter edit screen. The view model chooses a subclass by matter type. It builds cached
 * child collection views and toolbar item lists for MatterEditControl, and it exposes commands for
 * reports, court-data lookups, the notice of change and creating a matter instance. AttachModel
 * subscribes to DataObjectNotifier. DetachModel unsubscribes, clears the cached models and
 * detaches the child collection views, so the next property read rebuilds them against the current
 * model. Long calls run on a background task under a JCProgressModel spinner; the task's result is
 * captured in a local variable and read after Start returns.
 */
using OBVATO.Business.Model;
using OBVATO.Business.UI.BusinessReport.ES;
using OBVATO.Business.UI.ValriRio;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Incorporation;
using OBVATO.Core.SOQUIJ;
using OBVATO.Core.SOQUIJ.BusinessTools;
using OBVATO.Core.Types;
using OBVATO.Core.UI;
using OBVATO.Core.UI.Behaviors;
using OBVATO.ESCCRAC.UI;
using OBVATO.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using OBVATO.Classes;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// Shared base for matter views. Create returns this class or a subclass for corporate book and
    /// employee matters. The toolbar contents come from LeftToolbarItems and RightToolbarItems.
    /// </summary>
    public class MatterEditView : BusinessObjectEditView, IJCToolbarMenu
    {

        #region "Constructors"

        /// <summary>
        /// Context and container manager are optional and are passed straight to
        /// BusinessObjectEditView.
        /// </summary>
        public MatterEditView(MatterModel matterModel, Context context = null, JCContainerManager containerManager = null)
            : base(matterModel, context, containerManager)
        {
        }

        #endregion

        #region "Methods"

        public static MatterEditView Create(MatterModel model, Context context, JCContainerManager container)
        {
            // The view class is chosen from TypeSystemId. The model is cast with as, so a model
            // whose class does not match its TypeSystemId reaches the subclass constructor as
            // null. Every other type id, including ones not listed here, gets the plain
            // MatterEditView.
            switch (model.TypeSystemId)
            {
                case MatterTypeSystemIds.CorporateBook:
                    return new CorporateBookMatterEditView((model as CorporateBookMatterModel), context, container);
                case MatterTypeSystemIds.Employee:
                    return new EmployeeMatterEditView((model as EmployeeMatterModel), context, container);
                default:
                    return new MatterEditView(model, context, container);
            }
        }

        public void CheckConcurrentChange()
        {
            // Nothing happens before a model and its data exist. When a concurrent change is
            // found, the model is reloaded. The information box is only shown when there are local
            // edits; otherwise the reload is silent.
            if (MatterModel != null && MatterModel.Data != null && MatterModel.Data.HasConcurrentChange())
            {
                if (MatterModel.IsDirty)
                {
                    JCMsgBox.ShowInfo("Le dossier a été mis-à-jour.", "");
                }
                MatterModel.Load();
            }
        }

        protected override void AttachModel()
        {
            // Base runs first so Model is in place before anything reads it. Passing null to
            // NotifyPropertyChanged is read by WPF bindings as "all properties changed", so every
            // bound value is fetched again from the new model.
            base.AttachModel();
            NotifyPropertyChanged(null);
            DataObjectNotifier.AddHandler(DataObjectNotifier_DataObjectChanged);
        }

        protected override void DetachModel()
        {
            // Each lazy getter below only builds its value while its field is null. Clearing the
            // fields here keeps the views built on the old model from being reused with a later
            // one. m_Bureaux, m_IsConsultationOnly, m_CSRHandler and the toolbar lists are not
            // cleared here and keep their values.
            base.DetachModel();
            m_MatterModel = null;
            m_MatterManagerModel = null;
            m_SupportedLanguages = null;
            if (m_ReferencePersonCollectionView != null)
            {
                m_ReferencePersonCollectionView.DetachCollection();
                m_ReferencePersonCollectionView = null;
            }
            if (m_IntervenorCollectionView != null)
            {
                m_IntervenorCollectionView.DetachCollection();
                m_IntervenorCollectionView = null;
            }
            if (m_ChildMatterCollectionView != null)
            {
                m_ChildMatterCollectionView.DetachCollection();
                m_ChildMatterCollectionView = null;
            }
            if (m_MatterInstancesCollectionView != null)
            {
                m_MatterInstancesCollectionView.DetachCollection();
                m_MatterInstancesCollectionView = null;
            }
            if (m_NoteCollectionView != null)
            {
                m_NoteCollectionView.DetachCollection();
                m_NoteCollectionView = null;
            }
            if (m_Classifications != null)
            {
                m_Classifications.DetachCollection();
                m_Classifications = null;
            }
            // Unsubscribing stops the notifier from calling back into a view that has no model,
            // which would otherwise touch MatterModel in the handler.
            DataObjectNotifier.RemoveHandler(DataObjectNotifier_DataObjectChanged);
        }

        protected override System.Windows.FrameworkElement GetDefaultControl()
        {
            // The control's bindings resolve against this object's properties through DataContext.
            System.Windows.FrameworkElement control = new MatterEditControl();
            control.DataContext = this;
            return control;
        }

        /// <param name="parameter">True if container should be closed</param>
        protected override bool ExecuteSaveCommand(object parameter)
        {
            // Only a boxed bool sets the close flag. A null, a string or any other parameter
            // leaves shouldCloseWindow false.
            bool shouldCloseWindow = false;
            if (parameter is not null && parameter is bool)
            {
                shouldCloseWindow = (bool)parameter;
            }

            Status saveStatus = Status.OK;
            // In validate-only mode nothing is saved. The window is set to close, and an invalid
            // model just becomes Status.MissingData, which then shows the error and keeps the
            // window open.
            if (ValidateOnly)
            {
                shouldCloseWindow = true;
                if (!Model.IsValid())
                {
                    saveStatus = Status.MissingData;
                }
            }
            else
            {
                // The save warning is only offered for a valid model, and declining it returns
                // false without saving. An invalid model goes straight to Save, whose status then
                // drives the error message.
                if (Model.IsValid() && !ConfirmSaveWarning())
                {
                    return false;
                }
                saveStatus = Model.Save();
                // This runs after every save attempt, failed or not. It replaces the intervenor
                // view with one built on refreshed intervenors.
                ReassignCollectionItemLinkCollectionToIntervenorCollection();
            }
            if (saveStatus != Status.OK)
            {
                ShowSaveErrorMsg(saveStatus);
                return false;
            }
            // Closing is still up to the container manager. If it refuses, the save counts as
            // successful, true is returned and the window stays open.
            if (shouldCloseWindow && ContainerManager.CanCloseContainer())
            {
                m_SupressDirtyNotification = true;
                ContainerManager.CloseContainer(dialogResult: true);
            }
            return true;
        }

        private bool HasSOQUIJAccess()
        {
            // Both access checks ask PermissionManager for level 1 of a feature id in this view's
            // context. LeftToolbarItems uses them to decide which buttons to add.
            return PermissionManager.Instance.HasAccess(FeatureIds.MatterFuncSoquij, 1, Context);
        }

        private bool HasCAIJAccess()
        {
            return PermissionManager.Instance.HasAccess(FeatureIds.MatterFuncCaij, 1, Context);
        }

        private FrameworkElement GetSoquijButton()
        {
            // The drop-down button is built in code. Its main command and its item list are bound
            // by name to SoquijToolbarCommand and SoquijCommands. Setting DataContext to this view
            // is what makes those bindings resolve. LeftToolbarItems fills SoquijCommands just
            // before calling this.
            JCDropDownButton soquijButton = new JCDropDownButton();
            Binding commandBinding = new Binding("SoquijToolbarCommand");
            soquijButton.SetBinding(JCDropDownButton.CommandProperty, commandBinding);
            Binding commandListBinding = new Binding("SoquijCommands");
            soquijButton.SetBinding(JCDropDownButton.CommandListProperty, commandListBinding);
            soquijButton.SetValue(FrameworkElement.ToolTipProperty, JCSoquijStrings.SoquijWebPortalToolbarTitle);
            soquijButton.SetValue(JCDropDownButton.ButtonStyleProperty, JCCoreResource.Instance.Dictionary["SOQUIJButton"] as Style);
            soquijButton.SetValue(JCDropDownButton.DropButtonStyleProperty, JCCoreResource.Instance.Dictionary["DropDownButton"] as Style);
            soquijButton.SetValue(JCDropDownButton.BorderThicknessProperty, new Thickness(0));
            soquijButton.DataContext = this;
            return soquijButton;
        }

        private void DataObjectNotifier_DataObjectChanged(object sender, DataObjectChangedEventArgs e)
        {
            // Runs for data objects changed anywhere in the application. When the change is the
            // current user's employee record, the cached field is dropped so the CSRHandler getter
            // builds a new handler, and that handler is pushed into the note view.
            if ((e.Data is Employee) && e.Data.Id == Context.GetCurrentUserEmployeeId())
            {
                m_CSRHandler = null;
                NoteCollectionView.CSRHandler = CSRHandler;
            }
            else if ((e.Data is Matter) && e.IsNew)
            {
                //New matter instance
                MatterModel.ReloadMatterInstances();
                // Any new Matter triggers this branch, not only instances of this matter. The view
                // is discarded rather than refreshed. The two notifications make bindings read
                // MatterInstancesCollectionView again, which rebuilds it from the reloaded
                // instances, and re-evaluate DisplayInstances, whose count test depends on them.
                if (m_MatterInstancesCollectionView != null)
                {
                    m_MatterInstancesCollectionView.DetachCollection();
                    m_MatterInstancesCollectionView = null;
                }
                NotifyPropertyChanged("MatterInstancesCollectionView");
                NotifyPropertyChanged("DisplayInstances");
            }
        }

        private void ReassignCollectionItemLinkCollectionToIntervenorCollection()
        {
            // The old view is detached before the model refreshes its intervenors. The
            // notification then makes the getter build a new view on the refreshed collection.
            m_IntervenorCollectionView.DetachCollection();
            m_IntervenorCollectionView = null;
            this.MatterModel.DesktopRefreshIntervenors();
            NotifyPropertyChanged("IntervenorCollectionView");
        }

        #endregion

        #region "Properties"

        private bool? m_IsConsultationOnly;

        public bool IsConsultationOnly
        {
            get
            {
                // Computed once from CanEdit on first read and kept for the life of this view. A
                // later change to CanEdit is not seen, and DetachModel does not reset it.
                if (!m_IsConsultationOnly.HasValue)
                {
                    m_IsConsultationOnly = !MatterModel.CanEdit;
                }
                return m_IsConsultationOnly.Value;
            }
        }

        private JCSupportedLanguages? m_SupportedLanguages;

        public JCSupportedLanguages SupportedLanguages
        {
            get
            {
                // Created once with the default languages. DetachModel clears it, so it is rebuilt
                // on the next read.
                if (m_SupportedLanguages is null)
                {
                    m_SupportedLanguages = new JCSupportedLanguages();
                    m_SupportedLanguages.AddDefaultLanguages();
                }
                return m_SupportedLanguages;
            }
        }

        private InfoBureauCollection? m_Bureaux;

        public InfoBureauCollection Bureaux
        {
            get
            {
                // The collection is queried once, loading only the Id and Identifiant attributes,
                // and the result is kept even across DetachModel.
                if (m_Bureaux is null)
                {
                    m_Bureaux = new InfoBureauCollection(Context);
                    m_Bureaux.Query(new Enum[] { StandardAttributes.Id, InfoBureauAttributes.Identifiant });
                }
                return m_Bureaux;
            }
        }

        public bool CanShowBureaux
        {
            // True only with more than one entry; a count of 0 or 1 gives false. Reading this runs
            // the Bureaux query on first use.
            get { return this.Bureaux.Count > 1; }
        }

        private ReferencePersonCollectionView? m_ReferencePersonCollectionView;

        public ReferencePersonCollectionView? ReferencePersonCollectionView
        {
            get
            {
                // Each child collection view is built lazily from the matching part of the model.
                // It stays cached until DetachModel or a rebuild clears it. While MatterModel is
                // null, the getter returns null. These views get no context or container manager.
                if (MatterModel is not null && m_ReferencePersonCollectionView is null)
                {
                    m_ReferencePersonCollectionView = new ReferencePersonCollectionView(MatterModel.ReferencePersonCollectionModel, context: null, containerManager: null);
                }
                return m_ReferencePersonCollectionView;
            }
        }

        private IntervenorCollectionView? m_IntervenorCollectionView;

        public IntervenorCollectionView? IntervenorCollectionView
        {
            get
            {
                // The matter type and IsLegalMatter are copied in at creation. A later change to
                // either only reaches the view after it is rebuilt, as
                // ReassignCollectionItemLinkCollectionToIntervenorCollection does after each save.
                if (MatterModel is not null && m_IntervenorCollectionView is null)
                {
                    m_IntervenorCollectionView = new IntervenorCollectionView(MatterModel.IntervenorCollectionModel, MatterModel.TypeSystemId, context: null, containerManager: null)
                    {
                        IsLegalMatter = this.MatterModel.IsLegalMatter
                    };
                }
                return m_IntervenorCollectionView;
            }
        }

        private ChildMatterCollectionView? m_ChildMatterCollectionView;

        public ChildMatterCollectionView? ChildMatterCollectionView
        {
            get
            {
                // This depends on MatterManagerModel, not MatterModel. It stays null when Model is
                // not a MatterManagerModel.
                if (MatterManagerModel is not null && m_ChildMatterCollectionView is null)
                {
                    m_ChildMatterCollectionView = new ChildMatterCollectionView(MatterManagerModel.ChildMatters, context: null, containerManager: null);
                }
                return m_ChildMatterCollectionView;
            }
        }

        private InstanciatedMatterCollectionView? m_MatterInstancesCollectionView;

        public InstanciatedMatterCollectionView? MatterInstancesCollectionView
        {
            get
            {
                // Built from the current matter and its instance list. The data-object handler
                // discards it after ReloadMatterInstances so the next read sees the new instances.
                if (MatterModel is not null && m_MatterInstancesCollectionView is null)
                {
                    m_MatterInstancesCollectionView = new InstanciatedMatterCollectionView(MatterModel.GetMatter(), MatterModel.MatterInstances, context: null, containerManager: null);
                }
                return m_MatterInstancesCollectionView;
            }
        }

        private bool m_FromIncorporationWizard;
        public bool FromIncorporationWizard
        {
            get { return m_FromIncorporationWizard; }
            set
            {
                if (m_FromIncorporationWizard != value)
                {
                    m_FromIncorporationWizard = value;
                    NotifyPropertyChanged("FromIncorporationWizard");
                }
            }
        }

        private NoteCollectionView? m_NoteCollectionView;

        public NoteCollectionView? NoteCollectionView
        {
            get
            {
                // The note view receives the current CSRHandler at creation. The data-object
                // handler replaces it when the user's employee record changes.
                if (MatterModel is not null && m_NoteCollectionView is null)
                {
                    m_NoteCollectionView = new NoteCollectionView(MatterModel.NoteCollectionModel, context: null, containerManager: null)
                    {
                        CSRHandler = CSRHandler
                    };
                }
                return m_NoteCollectionView;
            }
        }

        private ClassificationItemLinkCollectionView? m_Classifications;

        public ClassificationItemLinkCollectionView Classifications
        {
            get
            {
                // Unlike the other collection views, this getter does not test MatterModel for
                // null, and it passes this view's Context and ContainerManager.
                if (m_Classifications is null)
                {
                    m_Classifications = new ClassificationItemLinkCollectionView(MatterModel.Classifications, this.Context, this.ContainerManager);
                }
                return m_Classifications;
            }
        }

        private ICSRHandler? m_CSRHandler;

        public ICSRHandler CSRHandler
        {
            get
            {
                // Built on first read. A saved matter (Id above zero) gets a handler bound to the
                // matter that MatterCreator creates from that Id. A new matter with Id 0 gets a
                // handler built from the context alone. Clearing the field, as the employee-change
                // handler does, makes the next read build a fresh one.
                if (m_CSRHandler is null)
                {
                    if (MatterModel.Id > 0)
                    {
                        m_CSRHandler = new CSRHandler(Context, MatterCreator.Instance.Create(MatterModel.Id, Context));
                    }
                    else
                    {
                        m_CSRHandler = new CSRHandler(Context);
                    }
                }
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

        /// <summary>
        /// Compared with TypeSystemId to hide intervenors and to leave out the SOQUIJ and CAIJ
        /// toolbar buttons for that matter type.
        /// </summary>
        private const int FutureMatterTypeSystemId = 14;

        public bool DisplayIntervenors
        {
            get
            {
                // False for exactly two types: the one equal to FutureMatterTypeSystemId and
                // employee matters.
                return MatterModel.TypeSystemId != FutureMatterTypeSystemId && MatterModel.TypeSystemId != MatterTypeSystemIds.Employee;
            }
        }

        public bool DisplayInstances
        {
            get
            {
                // All three conditions must hold. For example, a civil matter with one instance
                // gives false and with two gives true, while an Administrative matter gives false
                // whatever its count.
                return MatterModel.TypeSystemId != MatterTypeSystemIds.Other && MatterModel.TypeSystemId != MatterTypeSystemIds.Administrative && MatterModel.MatterInstances.Count > 1;
            }
        }

        public bool DisplayClassifications
        {
            get
            {
                // Classifications are hidden only for employee matters.
                return MatterModel.TypeSystemId != MatterTypeSystemIds.Employee;
            }
        }

        protected MatterModel? m_MatterModel;

        protected MatterModel MatterModel
        {
            get
            {
                // Model is cast once and the result cached. If Model is not a MatterModel, the
                // cast gives null, nothing is cached and the cast is retried on every read.
                // DetachModel clears the cache so a new model is cast again.
                if (m_MatterModel is null)
                {
                    m_MatterModel = this.Model as MatterModel;
                }
                return m_MatterModel;
            }
        }

        protected MatterManagerModel? m_MatterManagerModel;

        protected MatterManagerModel MatterManagerModel
        {
            get
            {
                if (m_MatterManagerModel is null)
                {
                    // Same caching pattern as MatterModel. When Model is not a MatterManagerModel
                    // this stays null, and ChildMatterCollectionView returns null.
                    m_MatterManagerModel = this.Model as MatterManagerModel;
                }
                return m_MatterManagerModel;
            }
        }

        #region Toolbar

        private ObservableCollection<IJCExecutableItem>? m_LeftToolbarItems;

        public ObservableCollection<IJCExecutableItem> LeftToolbarItems
        {
            get
            {
                // Built once, on the first read with a MatterModel, and never rebuilt, so
                // permission changes after that read are not picked up. Items appear in the order
                // added: document generation when permitted, the reports item, then the SOQUIJ and
                // CAIJ buttons unless the type matches FutureMatterTypeSystemId.
                if (m_LeftToolbarItems is null && MatterModel is not null)
                {
                    m_LeftToolbarItems = new ObservableCollection<IJCExecutableItem>();

                    /* JD - Document Sommaire */
                    if (PermissionManager.Instance.HasAccess(FeatureIds.GeneralProductionValriRio, 1, this.Context))
                    {
                        m_LeftToolbarItems.Add(new JCStandardToolbarItemModel(JDocGenerateCommand.JDocCommandIcon, this.GenerateDocCertificatItemCommand, JDUIStrings.SelectProdContentTitle, null));
                    }

                    /*Gestion des rapports de la matière*/
                    m_LeftToolbarItems.Add(new JCReportsItemModel(this.SendToReportCommand, this.ActivityListReportCommand));

                    /*SOQUIJ operations should be permitted for every matter type except future matters.*/
                    if (MatterModel.TypeSystemId != FutureMatterTypeSystemId)
                    {
                        //SOQUIJ Rôle
                        //SOQUIJ Plumitif
                        if (HasSOQUIJAccess())
                        {
                            // SoquijCommands is filled before the button is created, so its
                            // CommandList binding finds the list. Each entry calls an Execute
                            // method with a null parameter. The plumitif and role entries need a
                            // court number to be enabled; the web portal entry is always enabled.
                            SoquijCommands = new ObservableCollection<NamedRelayCommand>();
                            SoquijCommands.Add(new NamedRelayCommand(JCSoquijStrings.SoquijPlumitifToolbarTitle,
                                /*Execution*/              x => ExecuteGetSoquijPlumitifCommand(null),
                                /*CanExecute*/             x => CanExecuteGetSoquijPlumitifCommand(null)));
                            SoquijCommands.Add(new NamedRelayCommand(JCSoquijStrings.SoquijRoleToolbarTitle,
                                /*Execution*/              x => ExecuteGetSoquijRoleCommand(null),
                                /*CanExecute*/             x => CanExecuteGetSoquijRoleCommand(null)));
                            SoquijCommands.Add(new NamedRelayCommand(JCSoquijStrings.SoquijWebPortalToolbarTitle,
                                /*Execution*/              x => ExecuteSoquijLoginCommand(null),
                                /*CanExecute*/             x => true));

                            m_LeftToolbarItems.Add(new JCStandardToolbarItemModel(GetSoquijButton(), null));

                        }

                        //CAIJ
                        if (HasCAIJAccess())
                        {
                            // The CAIJ button takes its look from the "CAIJButton" style and runs
                            // CAIJCommand.
                            m_LeftToolbarItems.Add(new JCStandardToolbarItemModel(JCCoreResource.Instance.Dictionary["CAIJButton"] as Style, this.CAIJCommand, "CAIJ"));
                        }
                    }
                }
                return m_LeftToolbarItems;
            }
        }

        private ObservableCollection<IJCExecutableItem>? m_RightToolbarItems;

        public ObservableCollection<IJCExecutableItem> RightToolbarItems
        {
            get
            {
                // Built once, like LeftToolbarItems. The time entry button is always added. The
                // instance change button is added only for a non-external matter whose type has a
                // court number and whose user has access to the instance feature;
                // ExecuteChangeMatterInstance checks the external and type conditions again when
                // run.
                if (m_RightToolbarItems is null && MatterModel is not null)
                {
                    m_RightToolbarItems = new ObservableCollection<IJCExecutableItem>();
                    m_RightToolbarItems.Add(new JCStandardToolbarItemModel(JCCoreControl.ResourceDictionary["AddTimeEntryButton"] as Style, this.CreateNewTimeEntryCommand, BUIStrings.TxtAddTimeEntry));
                    if (!MatterModel.IsExternal && BTMatter.IsMatterTypeWithCourtNumber(MatterModel.GetMatter()) && PermissionManager.Instance.HasAccess(FeatureIds.MatterInstanceFeature, 1, this.Context))
                    {
                        m_RightToolbarItems.Add(new JCStandardToolbarItemModel(JCCoreResource.Instance.Dictionary["NewMatterButton"] as Style, this.ChangeMatterInstance, BUIStrings.ChangeMatterInstanceTitle));
                    }
                }
                return m_RightToolbarItems;
            }
        }

        private ICommand? m_NoticeOfChangeCommand;
        public ICommand NoticeOfChangeCommand
        {
            get
            {
                if (m_NoticeOfChangeCommand is null)
                {
                    // This command has no CanExecute, so it is always enabled. The execute method
                    // does nothing for matters that are not a CorporateBookMatterModel.
                    m_NoticeOfChangeCommand = new RelayCommand(x => ExecuteNoticeOfChangeCommand(x));
                }
                return m_NoticeOfChangeCommand;
            }
        }

        private void ExecuteNoticeOfChangeCommand(object x)
        {
            // Sends the corporate book data extract on a background task under a spinner. It then
            // either shows the service error or opens the request list filtered on the returned
            // order number. A null client or a null result ends the method without a message.
            var corporateBookMatterModel = MatterModel as CorporateBookMatterModel;
            if (corporateBookMatterModel is not null)
            {
                OBVATO.RENBEDOR.RENBEDOR? client = JCESCServiceHelper.InitializeService(Context, ContainerManager);
                if (client is null)
                {
                    return;
                }

                OBVATO.RENBEDOR.JCESCResult? result = null;
                JCProgressModel m_Progress = new JCProgressModel(new JCProgress(), null);

                m_Progress.ControlView = new JCSpinner() { SpinnerOwner = ContainerManager.ContainerModel.Container as Window };
                m_Progress.Title = "Avis de modification";
                m_Progress.Progress.Description = "Envoi de la requête";

                // ContinueWith without options runs whether the task completed or faulted, so End
                // is called and the spinner closes even when SendDataExtract throws. In that case
                // result stays null.
                m_Progress.OnStartAction = () =>
                {
                    Task.Factory.StartNew(() => result = corporateBookMatterModel.SendDataExtract(client))
                    .ContinueWith(y => m_Progress.End());
                };

                m_Progress.Start();

                if (result is null)
                {
                    return;
                }

                if (result.HasError)
                {
                    JCESCServiceHelper.ShowServiceErrorMsg(result, Context, client);
                }
                else
                {
                    /* ouvre l'afficheur de demandes EC */
                    var model = new JCIndexedRequestCollectionModel(BTCorpoRequest.GetDefaultCriteriaCorpoRequestList(), this.Context, null, false);
                    // The filter narrows the list to the order number returned for this request
                    // before the list is loaded and shown.
                    model.Filter = result.OrderNumber;
                    model.InitializeAsync();
                    model.ShowDialog();
                    return;
                }
            }
        }

        public ICommand GenerateDocCertificatItemCommand
        {
            get
            {
                // Enabled only while the model has no unsaved changes. Execution passes the matter
                // that MatterCreator creates from the Id, not the edited model.
                if (m_GenerateDocCertificatItemCommand is null)
                {
                    m_GenerateDocCertificatItemCommand = new NamedRelayCommand(UIStrings.ToolTipGenerateDocActors,
                                                                                        new Action<object>(ExecuteGenerateDocCertificatItemCommand),
                                                                                        new Predicate<object>(CanExecuteGenerateDocCertificatItemCommand),
                                                                                        NamedRelayCommand.ToLoginAccessMode,
                                                                                        NamedRelayCommand.ToAccessMode);
                }
                return m_GenerateDocCertificatItemCommand;
            }
        }
        private ICommand? m_GenerateDocCertificatItemCommand;

        private void ExecuteGenerateDocCertificatItemCommand(object parameter)
        {
            try
            {
                JDocGenerateCommand.ExecuteGenerateDoc(Context, MatterCreator.Instance.Create(MatterModel.Id, Context));
            }
            catch
            {
            }
        }

        private bool CanExecuteGenerateDocCertificatItemCommand(object parameter)
        {
            return MatterModel is not null && !MatterModel.IsDirty;
        }

        /// <summary>
        /// Provides a command to getting court number profil.
        /// </summary>
        public ICommand GetCourtNumberInfosCommand
        {
            get
            {
                if (m_GetCourtNumberInfosCommand is null)
                {
                    m_GetCourtNumberInfosCommand = new NamedRelayCommand("GetCourtNumberCommand",
                                                                         new Action<object>(ExecuteGetCourtNumberInfosCommand),
                                                                         new Predicate<object>(CanExecuteGetCourtNumberInfosCommand),
                                                                                        NamedRelayCommand.ToLoginAccessMode,
                                                                                        NamedRelayCommand.ToAccessMode);
                }
                return m_GetCourtNumberInfosCommand;
            }
        }
        private ICommand? m_GetCourtNumberInfosCommand;

        private void ExecuteGetCourtNumberInfosCommand(object parameter)
        {
            // Without a district model there is nothing to show, so the user gets a warning
            // instead of an empty dialog.
            if (MatterModel.JuridicialDistrictModel is not null)
            {
                JudicialDistrictView view = new JudicialDistrictView(MatterModel.JuridicialDistrictModel, Context);
                view.ShowDialog();
            }
            else
            {
                JCMsgBox.ShowWarning(ModelStrings.CourtNumberCantShowDistrictJuridiction);
            }
        }

        private bool CanExecuteGetCourtNumberInfosCommand(object parameter)
        {
            // Needs both HasFPCERights and a court number on the matter.
            return MatterModel is not null && MatterModel.HasFPCERights && MatterModel.ContainCourtNumber();
        }

        private void ExecuteGetSoquijRoleCommand(object parameter)
        {
            // Follows the same flow as ExecuteGetSoquijPlumitifCommand, but calls
            // ConsultRoleProvincial and shows the result with the role title. If LaunchSoquij
            // returns false, the method ends before any request is made.
            var soquijLoginModel = new SoquijLoginModel(Context, MatterModel.Number);
            OBVATO.Core.SOQUIJ.JCSoquijResponse resultat = null;

            if (SoquijHelper.LaunchSoquij(soquijLoginModel, ContainerManager, Context) == false)
            {
                return;
            }
            
            JCProgressModel progress = new JCProgressModel(new JCProgress(), null);

            progress.ControlView = new JCSpinner() { SpinnerOwner = ContainerManager.ContainerModel.Container as Window };
            progress.Title = "SOQUIJ";
            progress.Progress.Description = BUIStrings.WaitingServices;


            progress.OnStartAction = () =>
            {
                Task.Factory.StartNew(() => resultat = BTSoquijPlumitif.ConsultRoleProvincial(MatterModel.Number, MatterModel.GetCourtNumber(), MatterModel.TypeSystemId, Context))
                .ContinueWith(x => progress.End());
            };

            progress.Start();


            // resultat is still null if the background call threw or had not assigned it when
            // Start returned; in that case nothing is shown.
            if (resultat != null)
            {
                ShowSoquijRequestResult(resultat, false);
            }

        }

        private bool CanExecuteGetSoquijRoleCommand(object parameter)
        {
            return MatterModel != null && MatterModel.ContainCourtNumber();
        }

        private void ShowSoquijRequestResult(JCSoquijResponse result, bool IsPlumitif = true)
        {
            // An error response shows only its message. Both kinds of successful result use
            // SoquijPlumitifView, and only the title depends on IsPlumitif.
            if (result.HasError)
            {
                JCMsgBox.ShowError(result.Message);
            }
            else
            {

                var plumitifView = new SoquijPlumitifView(result, MatterModel, Context);
                if (IsPlumitif == true)
                {
                    plumitifView.Title = JCSoquijStrings.SoquijPlumitifTitle;
                }
                else
                {
                    plumitifView.Title = JCSoquijStrings.SoquijRoleTitle;
                }
                plumitifView.ShowDialog();
            }
        }

        private void ExecuteGetSoquijPlumitifCommand(object parameter)
        {
            // LaunchSoquij is checked first. Then ConsultSoquij runs with the matter number, court
            // number and type on a background task under a spinner, and a non-null response is
            // shown with the plumitif title.
            var soquijLoginModel = new SoquijLoginModel(Context, MatterModel.Number);
            OBVATO.Core.SOQUIJ.JCSoquijResponse resultat = null;

            if (SoquijHelper.LaunchSoquij(soquijLoginModel, ContainerManager, Context) == false)
            {
                return;
            }

            JCProgressModel progress = new JCProgressModel(new JCProgress(), null);

            progress.ControlView = new JCSpinner() { SpinnerOwner = ContainerManager.ContainerModel.Container as Window};
            progress.Title = "SOQUIJ";
            progress.Progress.Description = BUIStrings.WaitingServices;


            progress.OnStartAction = () =>
            {
                Task.Factory.StartNew(() => resultat = BTSoquijPlumitif.ConsultSoquij(MatterModel.Number, MatterModel.GetCourtNumber(), MatterModel.TypeSystemId, context: Context))
                .ContinueWith(x => progress.End());
            };

            progress.Start();



            if (resultat != null)
            {
                ShowSoquijRequestResult(resultat, true);
            }
        }

        private bool CanExecuteGetSoquijPlumitifCommand(object parameter)
        {
            return MatterModel != null && MatterModel.ContainCourtNumber();
        }

        private void ExecuteSoquijLoginCommand(object parameter)
        {
            // loginError is written by the background task and read after Start returns. If it is
            // set, the login dialog is shown on the UI thread. In either case, a non-empty
            // LoginSuccesfullURL on the model is then opened.
            bool loginError = false;
            var soquijLoginModel = new SoquijLoginModel(Context, MatterModel.Number);
            JCProgressModel progress = new JCProgressModel(new JCProgress(), null);

            progress.ControlView = new JCSpinner() { SpinnerOwner = ContainerManager.ContainerModel.Container as Window };
            progress.Title = "SOQUIJ Service";
            progress.Progress.Description = BUIStrings.WaitingServices;

            progress.OnStartAction = () =>
            {
                Task.Factory.StartNew(() =>
                {
                    if (soquijLoginModel.LogInSoquij() == false)
                    {
                        //Error while doing the login
                        loginError = true;
                    }
                })
                    .ContinueWith(x => progress.End());
            };

            progress.Start();

            if (loginError)
            {
                var caijLoginView = new SoquijLoginView(soquijLoginModel, Context);
                caijLoginView.ShowDialog();
            }
            if (!string.IsNullOrEmpty(soquijLoginModel.LoginSuccesfullURL))
            {
                // The URL is handed to Process.Start as the file name to start.
                System.Diagnostics.Process.Start(soquijLoginModel.LoginSuccesfullURL);
            }
        }

        private ICommand? m_SoquijToolbarCommand;
        public ICommand SoquijToolbarCommand
        {
            get
            {
                if (m_SoquijToolbarCommand is null)
                {
                    // The predicate always returns true, so the drop-down's main command is always
                    // enabled.
                    m_SoquijToolbarCommand = new RelayCommand(x => ExecuteSoquijToolbarCommand(x), x => true);
                }
                return m_SoquijToolbarCommand;
            }
        }

        private void ExecuteSoquijToolbarCommand(object parameter)
        {
        }

        private FrameworkElement GetSoquijToolbarButton()
        {
            JCDropDownButton soquijButton = new JCDropDownButton();
            Binding commandBinding = new Binding("SoquijToolbarCommand");
            soquijButton.SetBinding(JCDropDownButton.CommandProperty, commandBinding);
            Binding commandListBinding = new Binding("ChangeStateCommands");
            soquijButton.SetBinding(JCDropDownButton.CommandListProperty, commandListBinding);
            soquijButton.SetValue(FrameworkElement.ToolTipProperty, UIStrings.AddItemCommand);
            soquijButton.SetValue(JCDropDownButton.ButtonStyleProperty, JCCoreResource.Instance.Dictionary["SettingsButton"] as Style);
            soquijButton.SetValue(JCDropDownButton.DropButtonStyleProperty, JCCoreResource.Instance.Dictionary["DropDownButton"] as Style);
            soquijButton.SetValue(JCDropDownButton.BorderThicknessProperty, new Thickness(0));
            soquijButton.DataContext = this;
            return soquijButton;
        }

        private ObservableCollection<NamedRelayCommand>? m_SoquijCommands;

        public ObservableCollection<NamedRelayCommand>? SoquijCommands
        {
            get
            {
                return m_SoquijCommands;
            }
            set
            {
                if (m_SoquijCommands != value)
                {
                    m_SoquijCommands = value;
                    NotifyPropertyChanged("SoquijCommands");
                }
            }
        }

        private ICommand? m_CAIJCommand;
        public ICommand CAIJCommand
        {
            get
            {
                if (m_CAIJCommand is null)
                {
                    // No CanExecute is given, so this is always enabled. LeftToolbarItems only
                    // adds the button when HasCAIJAccess is true.
                    m_CAIJCommand = new RelayCommand(x => ExecuteCAIJCommand(x));
                }
                return m_CAIJCommand;
            }
        }

        private void ExecuteCAIJCommand(object parameter)
        {
            // The CAIJModel is built on a background task under the spinner, then CAIJFormView
            // opens with it. If the task faulted or had not assigned model when Start returned,
            // the view receives null.
            JCProgressModel progress = new JCProgressModel(new JCProgress(), null);
            OBVATO.Business.Model.CAIJModel? model = null;
            progress.ControlView = new JCSpinner() { SpinnerOwner = ContainerManager.ContainerModel.Container as Window };
            progress.Title = "CAIJ";
            progress.Progress.Description = BUIStrings.WaitingServices;



            progress.OnStartAction = () =>
            {
                Task.Factory.StartNew(() =>
                    {
                        model = InitializeCAIJModel();
                    })
                    .ContinueWith(x =>
                    {
                        progress.End();
                    });
            };

            progress.Start();



            var caijLoginView = new CAIJFormView(model, Context);
            caijLoginView.ShowDialog();
        }

        private Business.Model.CAIJModel InitializeCAIJModel()
        {
            // The model is built from the context alone; nothing from the matter is passed.
            var model = new Business.Model.CAIJModel(Context);
            return model;
        }

        private NamedRelayCommand? m_SendToReportCommand;
        public NamedRelayCommand SendToReportCommand
        {
            get
            {
                if (m_SendToReportCommand is null)
                {
                    // The fixed French label appears in the reports item. Enabling is decided by
                    // CanExecuteSendToReportCommand, which ActivityListReportCommand also uses.
                    m_SendToReportCommand = new NamedRelayCommand("Sommaire du dossier",
                                                                         new Action<System.Object>(ExecuteSendToReportCommand),
                                                                         new Predicate<System.Object>(CanExecuteSendToReportCommand),
                                                                                        NamedRelayCommand.ToLoginAccessMode,
                                                                                        NamedRelayCommand.ToAccessMode);
                }
                return m_SendToReportCommand;
            }
        }

        private void ExecuteSendToReportCommand(object parameter)
        {
            OBVATO.Reporting.IReportBuilder? report = null;
            JCProgressModel progress = new JCProgressModel(new JCProgress(), null);

            progress.ControlView = new JCSpinner() { SpinnerOwner = ContainerManager.ContainerModel.Container as Window };
            progress.Title = "Génération du rapport";
            progress.Progress.Description = BUIStrings.WaitingServices;

            progress.OnStartAction = () =>
            {
                Task.Factory.StartNew(() =>
                    {
                        // The summary report builder is chosen by matter type. Other and
                        // Administrative share the general report. Any type without its own case,
                        // including unknown ids, falls back to the civil report; for example, a
                        // TAQ matter gets TAQMatterSummaryReport, while an unlisted id gets
                        // CivilMatterSummaryReport.
                        switch (MatterModel.TypeSystemId)
                        {
                            case MatterTypeSystemIds.Civil:
                                report = new OBVATO.Reporting.Builder.CivilMatterSummaryReport(Context, MatterModel);
                                break;
                            case MatterTypeSystemIds.Criminal:
                                report = new OBVATO.Reporting.Builder.CriminalMatterSummaryReport(Context, MatterModel);
                                break;
                            case MatterTypeSystemIds.Familial:
                                report = new OBVATO.Reporting.Builder.FamilyMatterSummaryReport(Context, MatterModel);
                                break;
                            case MatterTypeSystemIds.BusinessLaw:
                                report = new OBVATO.Reporting.Builder.BusinessLawMatterSummaryReport(Context, MatterModel);
                                break;
                            case MatterTypeSystemIds.CorporateBook:
                                report = new OBVATO.Reporting.Builder.CorporateBookMatterSummaryReport(Context, MatterModel);
                                break;
                            case MatterTypeSystemIds.LegalOpinion:
                                report = new OBVATO.Reporting.Builder.ConsultationMatterSummaryReport(Context, MatterModel);
                                break;
                            case MatterTypeSystemIds.Labor:
                                report = new OBVATO.Reporting.Builder.LaborMatterSummaryReport(Context, MatterModel);
                                break;
                            case MatterTypeSystemIds.Employee:
                                report = new OBVATO.Reporting.Builder.EmployeeMatterSummaryReport(Context, MatterModel);
                                break;
                            case MatterTypeSystemIds.Other:
                            case MatterTypeSystemIds.Administrative:
                                report = new OBVATO.Reporting.Builder.GeneralMatterSummaryReport(Context, MatterModel);
                                break;
                            case MatterTypeSystemIds.TAQ:
                                report = new OBVATO.Reporting.Builder.TAQMatterSummaryReport(Context, MatterModel);
                                break;
                            default:
                                report = new OBVATO.Reporting.Builder.CivilMatterSummaryReport(Context, MatterModel);
                                break;
                        }
                    })
                    .ContinueWith(x =>
                    {
                        progress.End();
                    });
            };

            progress.Start();

            // ShowReport receives null if the builder threw or report had not been assigned when
            // Start returned.
            JCBusinessReportingHelper.ShowReport(report);
        }

        private bool CanExecuteSendToReportCommand(object parameter)
        {
            // False while Model.IsDirty, so both report commands stay disabled until the matter is
            // saved.
            return !Model.IsDirty;
        }

        private NamedRelayCommand? m_ActivityListReportCommand;
        public NamedRelayCommand ActivityListReportCommand
        {
            get
            {
                if (m_ActivityListReportCommand is null)
                {
                    m_ActivityListReportCommand = new NamedRelayCommand(OBVATO.Reporting.Resources.JCReportingStrings.MatterActivityReportTitle,
                                                                         new Action<System.Object>(ExecuteActivityListReportCommand),
                                                                         new Predicate<System.Object>(CanExecuteSendToReportCommand),
                                                                                        NamedRelayCommand.ToLoginAccessMode,
                                                                                        NamedRelayCommand.ToAccessMode);
                }
                return m_ActivityListReportCommand;
            }
        }

        private void ExecuteActivityListReportCommand(object parameter)
        {
            // Runs synchronously, without a spinner, and limits the activity report to this
            // matter's Id.
            var report = new Reporting.Builder.ARMatterRecordedActivityReport(Context);
            report.MatterIds = new int[] { Model.Id };
            JCBusinessReportingHelper.ShowReport(report);
        }

        private ICommand? m_OpenParentMatterCommand;
        private ICommand? m_CreateNewTimeEntryCommand;
        private ICommand? m_ChangeMatterInstance;
        
        public ICommand OpenParentMatterCommand
        {
            get
            {
                if (m_OpenParentMatterCommand is null)
                {
                    m_OpenParentMatterCommand = new NamedRelayCommand("",
                                                                      new Action<object>(this.ExecuteOpenParentMatterCommand),
                                                                      new Predicate<object>(this.CanExecuteOpenParentMatterCommand),
                                                                      NamedRelayCommand.ToLoginAccessMode,
                                                                      NamedRelayCommand.ToAccessMode);
                }
                return m_OpenParentMatterCommand;
            }
        }

        private void ExecuteOpenParentMatterCommand(object parameter)
        {
            // Opens the parent matter by its ParentId in its own edit view.
            OBVATO.Business.UI.MatterHelper.EditMatter(this.MatterModel.ParentId, Context);
        }

        private bool CanExecuteOpenParentMatterCommand(object parameter)
        {
            // Disabled when ParentId is 0 or there is no MatterModel.
            return this.MatterModel is not null && this.MatterModel.ParentId != 0;
        }

        public ICommand CreateNewTimeEntryCommand
        {
            get
            {
                if (m_CreateNewTimeEntryCommand is null)
                {
                    m_CreateNewTimeEntryCommand = new NamedRelayCommand("",
                                                                      new Action<object>(ExecuteCreateNewTimeEntryCommand),
                                                                      new Predicate<object>(CanExecuteCreateNewTimeEntryCommand),
                                                                      NamedRelayCommand.ToLoginAccessMode,
                                                                      NamedRelayCommand.ToAccessMode);
                }
                return m_CreateNewTimeEntryCommand;
            }
        }

        private void ExecuteCreateNewTimeEntryCommand(object parameter)
        {
            // Starts a time entry for this matter's Id.
            EventHelper.CreateTimeEntry(Model.Id, Context);
        }

        private bool CanExecuteCreateNewTimeEntryCommand(object parameter)
        {
            // Needs level 2 on the activities time sheet feature and level 1 on the main time
            // sheet tab, both checked each time the command's state is queried.
            return MatterModel is not null &&
                   PermissionManager.Instance.HasAccess(FeatureIds.ActivitiesTimeSheetFeature, 2, this.Context) &&
                   PermissionManager.Instance.HasAccess(FeatureIds.MainTimeSheetTab, 1, this.Context);
        }
        
        public ICommand ChangeMatterInstance
        {
            get
            {
                if(m_ChangeMatterInstance is null)
                {
                    m_ChangeMatterInstance = new RelayCommand(x => ExecuteChangeMatterInstance(), x => CanExecuteChangeMatterInstance());
                }
                return m_ChangeMatterInstance;
            }
        }
        
        private void ExecuteChangeMatterInstance()
        {
            // Asks for confirmation first. It then rechecks that the matter is not external and
            // has a court-number type, and that no instance already exists in storage. Each failed
            // check shows an error and ends the command without creating anything.
            if( MatterModel is not null )
            {
                if (JCMsgBox.ShowYesNo(ModelStrings.AddInstanceWarning, MessageBoxYesNoAction.Yes) == MessageBoxResult.No)
                    return;

                if (MatterModel.IsExternal || BTMatter.IsMatterTypeWithCourtNumber(MatterModel.GetMatter()) == false)
                {
                    JCMsgBox.ShowError(OBVATO.Core.CoreStrings.ChangeMatterInstanceUnsupportedMatterType, BUIStrings.ChangeMatterInstanceTitle);
                    return;
                }

                if(BTMatter.IsAlreadyInstanciated(this.Context,MatterModel.Id) )
                {
                    JCMsgBox.ShowError(OBVATO.Core.CoreStrings.ChangeMatterInstanceAlreadyInstanciated, BUIStrings.ChangeMatterInstanceTitle);
                    return;
                }
                
                // CreateNewMatterInstance builds the new matter from the current one.
                // MatterModel.Create with false wraps it, and GetMatter unwraps it again so
                // EditMatter opens the new instance.
                OBVATO.Business.UI.MatterHelper.EditMatter( OBVATO.Business.Model.MatterModel.Create(BTMatter.CreateNewMatterInstance(MatterModel.GetMatter()),false).GetMatter(), this.Context);
            }
        }

        private bool CanExecuteChangeMatterInstance()
        {
            // Disabled in consultation mode, for a new matter with Id 0, and once the model
            // reports MatterAlreadyInstancied.
            return !IsConsultationOnly && MatterModel.Id != 0 && !MatterModel.MatterAlreadyInstancied;
        }
        
        private bool m_MatterAlreadyInstancied;

        #endregion

        #endregion
    }
}
