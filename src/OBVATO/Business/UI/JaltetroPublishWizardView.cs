/*
 * Runs a four-step publishing wizard for one matter and file definition. Step 0 shows a section
 * preview, step 1 runs the overridable DoProduce on a background task, step 2 lets the user pick
 * recipients and notification flags in PublishTo, and step 3 either publishes the produced file or
 * saves permission changes, then opens the file-sharing web page. CurrentStep, DisplayedStep and
 * the StepControl array hold the navigation state: each step's control is cached at its index, and
 * a step button works only while that slot is filled. IsProducing and IsPublishing block the
 * commands, so after each background task InvalidateRequerySuggested runs on the UI thread to make
 * WPF re-read them.
 */
using System.Linq;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using OBVATO.Core.Types;
using OBVATO.Core.UI;
using OBVATO.FileSharing.Client;
using OBVATO.Licensing;
using OBVATO.Core.DataObjects;
using System.Collections.Generic;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using System.Threading.Tasks;
using OBVATO.Utilities.Helpers;
using OBVATO.Business.Model;
using OBVATO.Core.BusinessTools;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// Serves as the DataContext of the wizard control and of every step control it creates, so
    /// those controls bind straight to the properties and commands below.
    /// </summary>
    public class JaltetroPublishWizardView : JCCoreView, IJCToolbarMenu, IJCWizardMenu
    {
        #region members

        /// <summary>
        /// Set only by the PublishedFile getter on its first read and never replaced afterwards.
        /// </summary>
        private PublishedFileEditModel m_PublishedFile;
        private Matter m_Matter;
        private PublishedFileType m_FileType;
        private FileDefinition m_Definition;
        private ObservableCollection<VMBPublishTo> m_PublishTo;
        private ObservableCollection<ClassificationItem> m_Sections;
        private ObservableCollection<IJCExecutableItem> m_LeftToolbarItems;
        private ObservableCollection<IJCExecutableItem> m_RightToolbarItems;
        /// <summary>
        /// Index of the active step, 0 to 3, matching the order in which the constructor adds the
        /// Steps items.
        /// </summary>
        private int m_CurrentStep;

        private string m_Description;
        private string m_ContentDescription;

        private ObservableCollection<MinuteBookContent> m_MinuteBookContents;

        private IJCProgress m_Progress;
        /// <summary>
        /// Local path of the file produced in step 1. An empty value means no file is waiting to be
        /// published, and the update and delete toolbar commands need that state.
        /// </summary>
        private string m_ProducedFile;
        private bool m_IsProducing;
        private ICommand m_ConsultProducedFileCommand;

        //Step 3
        private string m_SelectPeopleDescription;
        private ICommand m_SelectAllToCommand;
        private ICommand m_SelectAllNotifyCommand;

        //Step 4
        private bool m_IsPublishing;
        private IJCProgress m_PublishProgress;
        private ICommand m_ConsultPublishedCommand;

        //Step 3bis
        private ICommand m_UpdatePermissionsCommand;

        //Step 4bis
        private ICommand m_DeleteMinuteBookCommand;


        private string m_WizardTitle;
        private ObservableCollection<JCStandardWizardItemModel> m_WizardSteps;
        //Control
        protected FrameworkElement[] StepControl = new FrameworkElement[4];

        protected FrameworkElement m_DisplayedStep;
        private FrameworkElement m_DisplayedGeneralInfos;

        private ICommand m_NextStepCommand;

        #endregion members

        #region constructor

        /// <summary>
        /// Only stores the arguments, registers the schema and builds the step and toolbar items.
        /// The published file itself is loaded later, when PublishedFile is first read.
        /// </summary>
        public JaltetroPublishWizardView(Matter matter, PublishedFileType fileType, FileDefinition definition
            , JCContainerManager containerManager = null)
            : base(matter.Context, containerManager)
        {
            m_FileType = fileType;
            m_Matter = matter;
            m_Definition = definition;

            // Registers the publishing schema with the matter's storage before any command in this
            // class reads or writes published-file records.
            matter.Context.Storage.RegisterSchema(new PublishingSchema_1_0());

            // Each step item's command passes its own zero-based index to ExecuteGotoStepCommand
            // and CanGotoStepCommand, which cast it back to int.
            Steps.Add(new JCStandardWizardItemModel(BUIStrings.WizardVMBStep1, 1
                , new RelayCommand(param => ExecuteGotoStepCommand(0), param => CanGotoStepCommand(0)), true));
            Steps.Add(new JCStandardWizardItemModel(BUIStrings.WizardVMBStep2, 2
                , new RelayCommand(param => ExecuteGotoStepCommand(1), param => CanGotoStepCommand(1))));
            Steps.Add(new JCStandardWizardItemModel(BUIStrings.WizardVMBStep3, 3
                , new RelayCommand(param => ExecuteGotoStepCommand(2), param => CanGotoStepCommand(2))));
            Steps.Add(new JCStandardWizardItemModel(BUIStrings.WizardVMBStep4, 4
                , new RelayCommand(param => ExecuteGotoStepCommand(3), param => CanGotoStepCommand(3))));

            // The update-permissions and delete buttons use the commands below, so their enabled
            // state follows CanExecuteUpdatePermissionsCommand and
            // CanExecuteDeleteMinuteBookCommand.
            RightToolbarItems.Add(new JCStandardToolbarItemModel(JCCoreControl.ResourceDictionary["ActorsButton"] as Style
                , UpdatePermissionsCommand, BUIStrings.WizardVMBUpdateShare));
            RightToolbarItems.Add(new JCStandardToolbarItemModel(Singleton<JCCoreResource>.Instance.Dictionary["DeleteButton"] as Style
                , DeleteMinuteBookCommand, BUIStrings.WizardVMBDelete));
        }
        #endregion constructor

        #region public properties

        #region IJCPublishedFileMenu Members

        /// <summary>
        /// The first read calls BTPublishing.GetOrCreatePublishedFile with the matter and
        /// Definition.Id and wraps the result in an edit model, so Definition must be non-null by
        /// then. Later reads reuse that one model. Because the toolbar CanExecute checks read this
        /// property, it can be evaluated soon after construction.
        /// </summary>
        public PublishedFileEditModel PublishedFile
        {
            get
            {
                if (m_PublishedFile == null)
                {
                    m_PublishedFile = new PublishedFileEditModel(BTPublishing.GetOrCreatePublishedFile(Context
                        , Matter, Definition.Id), true);
                }
                return m_PublishedFile;
            }
        }

        public Matter Matter
        {
            get
            {
                return m_Matter;
            }
            set
            {
                if (m_Matter != value)
                {
                    m_Matter = value;
                    NotifyPropertyChanged("Matter");
                }
            }
        }

        public PublishedFileType FileType
        {
            get
            {
                return m_FileType;
            }
            set
            {
                if (m_FileType != value)
                {
                    m_FileType = value;
                    NotifyPropertyChanged("FileType");
                }
            }
        }

        public FileDefinition Definition
        {
            get
            {
                return m_Definition;
            }
            set
            {
                if (m_Definition != value)
                {
                    m_Definition = value;
                    NotifyPropertyChanged("Definition");
                }
            }
        }
        #endregion

        #region IJCPublishToMenu Members

        /// <summary>
        /// Recipient rows for step 2, created empty on first read.
        /// </summary>
        public ObservableCollection<VMBPublishTo> PublishTo
        {
            get
            {
                if (m_PublishTo == null)
                {
                    m_PublishTo = new ObservableCollection<VMBPublishTo>();
                    // Sorting is added to the default collection view, so bound lists show
                    // recipients by actor display name in ascending order, while the collection
                    // itself keeps insertion order.
                    CollectionViewSource.GetDefaultView(m_PublishTo).SortDescriptions.Add(new System.ComponentModel.SortDescription("RelatedActor.DisplayName",
                        System.ComponentModel.ListSortDirection.Ascending));
                }
                return m_PublishTo;
            }
        }

        #endregion

        /// <summary>
        /// Created on first read and filled once through the LoadSections hook; later reads return
        /// the same collection.
        /// </summary>
        public ObservableCollection<ClassificationItem> Sections
        {
            get
            {
                if (m_Sections == null)
                {
                    m_Sections = new ObservableCollection<ClassificationItem>();
                    LoadSections(m_Sections);
                }
                return m_Sections;
            }
            private set
            {
                m_Sections = value;
            }
        }

        /// <summary>
        /// Populate the tree classifications in each section to be able
        // to be ignored by users
        /// </summary>
        /// <param name="sections"></param>
        protected virtual void LoadSections(IList<ClassificationItem> sections)
        {
        }

        #region IJCToolbarMenu Members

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

        #endregion

        #endregion public properties

        #region IJCCorePane Members

        /// <summary>
        /// Starts the wizard at step 0. CurrentStep is set before DisplayedStep so that the
        /// DisplayedStep setter caches the preview control in StepControl[0], which enables the
        /// first step button.
        /// </summary>
        protected override FrameworkElement GetDefaultControl()
        {
            CurrentStep = 0;
            FrameworkElement displayedStep = new JCMinuteBookSectionPreviewControl();
            displayedStep.DataContext = this;
            DisplayedStep = displayedStep;
            
            return new JCWizardControl() { DataContext = this };
        }

        #endregion IJCCorePane Members

        #region public properties

        /// <summary>
        /// The setter stores the index and marks exactly one Steps item as selected. An index
        /// outside 0 to 3 leaves none selected.
        /// </summary>
        protected int CurrentStep
        {
            get
            {
                return m_CurrentStep;
            }
            set
            {
                m_CurrentStep = value;
                for (int i = 0; i < Steps.Count; i++)
                {
                    Steps[i].IsSelected = (m_CurrentStep == i);
                }
            }
        }

        /// <summary>
        /// Step 2 : description
        /// </summary>
        public string Description
        {
            get
            {
                return m_Description;
            }
            set
            {
                if (m_Description != value)
                {
                    m_Description = value;
                    NotifyPropertyChanged("Description");
                }
            }
        }

        /// <summary>
        /// Step 2 : ContentDescription
        /// </summary>
        public string ContentDescription
        {
            get
            {
                return m_ContentDescription;
            }
            set
            {
                if (m_ContentDescription != value)
                {
                    m_ContentDescription = value;
                    NotifyPropertyChanged("ContentDescription");
                }
            }
        }

        /// <summary>
        /// The getter creates an empty collection and then calls LoadMinuteBookContent. Grouping by
        /// GroupName is added to the default view only when a collection is assigned through the
        /// setter.
        /// </summary>
        public ObservableCollection<MinuteBookContent> MinuteBookContents
        {
            get
            {
                if (m_MinuteBookContents == null)
                {
                    m_MinuteBookContents = new ObservableCollection<MinuteBookContent>();
                    LoadMinuteBookContent();
                }
                return m_MinuteBookContents;
            }
            set
            {
                m_MinuteBookContents = value;
                if (m_MinuteBookContents != null)
                {
                    // Groups the bound view by each item's GroupName. Items whose GroupName is
                    // null fall into one shared group.
                    CollectionViewSource.GetDefaultView(m_MinuteBookContents).GroupDescriptions.Add(new PropertyGroupDescription("GroupName"));
                }
                NotifyPropertyChanged("MinuteBookContents");
            }
        }

        protected virtual void LoadMinuteBookContent()
        {
        }

        /// <summary>
        /// Created lazily, so bindings always receive a progress object even before any task runs.
        /// </summary>
        public IJCProgress Progress
        {
            get
            {
                if (m_Progress == null)
                {
                    m_Progress = new JCProgress();
                }
                return m_Progress;
            }
            set
            {
                if (m_Progress != value)
                {
                    m_Progress = value;
                    NotifyPropertyChanged("Progress");
                }
            }
        }

        public string ProducedFile
        {
            get
            {
                return m_ProducedFile;
            }
            protected set
            {
                if (m_ProducedFile != value)
                {
                    m_ProducedFile = value;
                    NotifyPropertyChanged("ProducedFile");
                }
            }
        }

        public bool IsProducing
        {
            get
            {
                return m_IsProducing;
            }
            set
            {
                if (m_IsProducing != value)
                {
                    m_IsProducing = value;
                    NotifyPropertyChanged("IsProducing");
                }
            }
        }

        /// <summary>
        /// Where the File Content is filled and produce the file
        /// </summary>
        protected virtual void DoProduce()
        {
        }

        public ICommand ConsultProducedFileCommand
        {
            get
            {
                if (m_ConsultProducedFileCommand == null)
                {
                    m_ConsultProducedFileCommand = new NamedRelayCommand("", ExecuteConsultProducedFileCommand, CanExecuteConsultProducedFileCommand);
                }
                return m_ConsultProducedFileCommand;
            }
        }

        /// <summary>
        /// Opens the produced file with the shell's default handler. The call is skipped when the
        /// path no longer exists on disk.
        /// </summary>
        private void ExecuteConsultProducedFileCommand(object parameter)
        {
            if (File.Exists(ProducedFile))
            {
                Process.Start(ProducedFile);
            }
        }

        /// <summary>
        /// Checks only that a path is set, not that the file still exists; the execute method
        /// repeats that check.
        /// </summary>
        private bool CanExecuteConsultProducedFileCommand(object parameter)
        {
            return !String.IsNullOrEmpty(ProducedFile);
        }

        public string SelectPeopleDescription
        {
            get
            {
                return m_SelectPeopleDescription;
            }
            set
            {
                if (m_SelectPeopleDescription != value)
                {
                    m_SelectPeopleDescription = value;
                    NotifyPropertyChanged("SelectPeopleDescription");
                }
            }
        }

        public ICommand SelectAllToCommand
        {
            get
            {
                if (m_SelectAllToCommand == null)
                {
                    m_SelectAllToCommand = new NamedRelayCommand("", ExecuteSelectAllToCommand, CanExecuteSelectAllToCommand);
                }
                return m_SelectAllToCommand;
            }
        }

        private void ExecuteSelectAllToCommand(object parameter)
        {
            // Works as a toggle: if every row is checked, all are unchecked; otherwise all are
            // checked. With no rows, All returns true, so selectAll is false and nothing changes.
            bool selectAll = !PublishTo.All(x => x.IsChecked);
            foreach (VMBPublishTo publishTo in PublishTo)
            {
                publishTo.IsChecked = selectAll;
            }
        }

        private bool CanExecuteSelectAllToCommand(object parameter)
        {
            return true;
        }

        public ICommand SelectAllNotifyCommand
        {
            get
            {
                if (m_SelectAllNotifyCommand == null)
                {
                    m_SelectAllNotifyCommand = new NamedRelayCommand("", ExecuteSelectAllNotifyCommand, CanExecuteSelectAllNotifyCommand);
                }
                return m_SelectAllNotifyCommand;
            }
        }

        private void ExecuteSelectAllNotifyCommand(object parameter)
        {
            // Looks only at checked recipients. For example, with three checked rows and two of
            // them set to notify, selectAll is true and all three get notified. With no checked
            // rows the loop changes nothing.
            bool selectAll = !PublishTo.Where(x=> x.IsChecked).All(x => x.IsCheckedNotify);
            foreach (VMBPublishTo publishTo in PublishTo)
            {
                // Rows that are not recipients keep their notify flag untouched.
                if (publishTo.IsChecked)
                {
                    publishTo.IsCheckedNotify = (selectAll);
                }
            }
        }

        private bool CanExecuteSelectAllNotifyCommand(object parameter)
        {
            return true;
        }

        public bool IsPublishing
        {
            get
            {
                return m_IsPublishing;
            }
            set
            {
                if (m_IsPublishing != value)
                {
                    m_IsPublishing = value;
                    NotifyPropertyChanged("IsPublishing");
                }
            }
        }

        public IJCProgress PublishProgress
        {
            get
            {
                if (m_PublishProgress == null)
                {
                    m_PublishProgress = new JCProgress();
                }
                return m_PublishProgress;
            }
            set
            {
                if (m_PublishProgress != value)
                {
                    m_PublishProgress = value;
                    NotifyPropertyChanged("PublishProgress");
                }
            }
        }

        /// <summary>
        /// Runs on a background task started from step 2. IsPublishing blocks the next-step and
        /// go-to-step commands while it runs. If the produced file is missing, nothing is published
        /// and only the flag is toggled.
        /// </summary>
        protected virtual void DoPublish(IJCProgress progress)
        {
            IsPublishing = true;

            if (!String.IsNullOrEmpty(ProducedFile) && File.Exists(ProducedFile))
            {
                if (progress != null) progress.IncrementValue(BUIStrings.WizardVMBStep4, "");

                // The three lambdas match a recipient row to a permission by actor id, copy the
                // row's notify flag onto the matched permission, and build a new permission whose
                // login comes from GetOrCreatePublishedLogin.
                PublishedFile.FilePermissions.SyncFrom(PublishTo, 
                    (publishTo, filePermission) => publishTo.RelatedActor.Id == filePermission.ActorId,
                    (publishTo, filePermission) => { filePermission.Notification = publishTo.IsCheckedNotify; },
                    (publishTo) => new FilePermissionModel(new FilePermission(Context) { PublishedLoginRef = BTPublishing.GetOrCreatePublishedLogin(Context, publishTo.RelatedActor) }));
                // The path must be set before Publish, which takes its file from FilePath.
                PublishedFile.FilePath = ProducedFile;
                if (PublishedFile.Publish() == Status.OK)
                {
                    if (progress != null) progress.IncrementValue(BUIStrings.WizardVMBPublishSuccess, "");
                    // After a successful publish the local copy is deleted, and clearing
                    // ProducedFile enables the update and delete toolbar commands.
                    FileHelper.DeleteOrRetry(ProducedFile);
                    ProducedFile = "";
                    // Clearing these slots disables the step 1 and step 2 buttons, so the user
                    // cannot go back to a produced file that no longer exists.
                    StepControl[1] = null;
                    StepControl[2] = null;
                }
                else
                {
                    if (progress != null) progress.IncrementValue(BUIStrings.WizardVMBPublishError, "");
                    JCMsgBox.ShowError(PublishedFile.GetErrorMsg(), BUIStrings.WizardVMBPublishError);
                }
            }
            IsPublishing = false;
        }

        public ICommand ConsultPublishedCommand
        {
            get
            {
                if (m_ConsultPublishedCommand == null)
                {
                    m_ConsultPublishedCommand = new NamedRelayCommand("", ExecuteConsultPublishedCommand, CanExecuteConsultPublishedCommand);
                }
                return m_ConsultPublishedCommand;
            }
        }

        private void ExecuteConsultPublishedCommand(object parameter)
        {
            // The URL comes from the file-sharing module for this context. If it is empty, nothing
            // is opened.
            string WebURL = FileSharingModule.GetModule(Context).GetFileSharingWebURL();
            if (!string.IsNullOrEmpty(WebURL))
            {
                Process.Start(WebURL);
            }
        }

        /// <summary>
        /// Disabled while a publish, delete or permission update is running.
        /// </summary>
        private bool CanExecuteConsultPublishedCommand(object parameter)
        {
            return !IsPublishing;
        }

        public ICommand UpdatePermissionsCommand
        {
            get
            {
                if (m_UpdatePermissionsCommand == null)
                {
                    m_UpdatePermissionsCommand = new NamedRelayCommand(BUIStrings.WizardVMBUpdateShare, ExecuteUpdatePermissionsCommand, CanExecuteUpdatePermissionsCommand);
                }
                return m_UpdatePermissionsCommand;
            }
        }

        /// <summary>
        /// Jumps straight to the recipient step without producing a file. With ProducedFile empty,
        /// the next step then takes the permissions-only branch in ExecuteNextStepCommand.
        /// </summary>
        private void ExecuteUpdatePermissionsCommand(object parameter)
        {
            CurrentStep = 2;
            FrameworkElement displayedStep = new JCVMBPublishToCollectionControl();
            displayedStep.DataContext = this;
            DisplayedStep = displayedStep;
        }

        /// <summary>
        /// Allowed only for a file that has been published before (not new, with a LastPublish),
        /// and only when no production is running and no produced file is waiting.
        /// </summary>
        private bool CanExecuteUpdatePermissionsCommand(object parameter)
        {
            // to the mode consult the produced file
            if (PublishedFile != null && 
                !PublishedFile.IsNew &&
                PublishedFile.LastPublish != null && 
                !IsProducing)
            {
                // A pending produced file means a publish is in progress in the wizard, so editing
                // permissions separately is refused.
                return String.IsNullOrEmpty(ProducedFile);
            }
            return false;
        }

        public ICommand DeleteMinuteBookCommand
        {
            get
            {
                if (m_DeleteMinuteBookCommand == null)
                {
                    m_DeleteMinuteBookCommand = new NamedRelayCommand(BUIStrings.WizardVMBDelete, ExecuteDeleteMinuteBookCommand, CanExecuteDeleteMinuteBookCommand);
                }
                return m_DeleteMinuteBookCommand;
            }
        }

        /// <summary>
        /// Asks for confirmation and then shows the publish step's control at step 3, so the
        /// deletion appears in the same progress display used for publishing.
        /// </summary>
        protected virtual void ExecuteDeleteMinuteBookCommand(object parameter)
        {
            if (JCMsgBox.ShowYesNo(BUIStrings.WizardVMBConfirmDelete, MessageBoxYesNoAction.Delete, "", MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                CurrentStep = 3;
                FrameworkElement displayedStep = new JCMinuteBookWizPublishControl();
                displayedStep.DataContext = this;
                DisplayedStep = displayedStep;
                PublishProgress.IncrementValue(BUIStrings.WizardVMBDeleting, null);
                // The deletion runs on a background task with IsPublishing set. The continuation
                // runs on the UI thread and asks WPF to re-query CanExecute, so buttons become
                // enabled again.
                JCUIDispatcher.ContinueWithUI(JCUIDispatcher.ExecuteTask(() =>
                {
                    IsPublishing = true;
                    Status status = PublishedFile.Delete();
                    IsPublishing = false;
                    if (status != Status.OK)
                    {
                        JCMsgBox.ShowError(PublishedFile.GetErrorMsg(), BUIStrings.WizardVMBDeleteError);
                    }
                }), () => CommandManager.InvalidateRequerySuggested());
            }
        }

        /// <summary>
        /// Uses the same rules as the update-permissions check: only an already published file, no
        /// production running and no pending produced file.
        /// </summary>
        private bool CanExecuteDeleteMinuteBookCommand(object parameter)
        {
            if (PublishedFile != null &&
                !PublishedFile.IsNew &&
                PublishedFile.LastPublish != null &&
                !IsProducing)
            {
                return String.IsNullOrEmpty(ProducedFile);
            }
            return false;
        }

        #region IJCWizardMenu

        public string WizardTitle
        {
            get
            {
                return m_WizardTitle;
            }
            set
            {
                if (m_WizardTitle != value)
                {
                    m_WizardTitle = value;
                    NotifyPropertyChanged("WizardTitle");
                }
            }
        }

        /// <summary>
        /// Holds the four step items added by the constructor. Their order must match the indices
        /// used by CurrentStep and StepControl.
        /// </summary>
        public ObservableCollection<JCStandardWizardItemModel> Steps
        {
            get
            {
                if (m_WizardSteps == null)
                {
                    m_WizardSteps = new ObservableCollection<JCStandardWizardItemModel>();
                }
                return m_WizardSteps;
            }
        }

        public FrameworkElement DisplayedStep
        {
            get
            {
                return m_DisplayedStep;
            }
            set
            {
                // The new control is cached at the CurrentStep index unless it is already in
                // StepControl, so every caller sets CurrentStep first. Re-showing a cached
                // control, as ExecuteGotoStepCommand does, stores nothing new.
                m_DisplayedStep = value;
                NotifyPropertyChanged("DisplayedStep");
                // on ajoute
                if (!StepControl.Contains(m_DisplayedStep)) StepControl[CurrentStep] = m_DisplayedStep;
            }
        }

        public FrameworkElement DisplayedGeneralInfos
        {
            get
            {
                return m_DisplayedGeneralInfos;
            }
        }

        public string NextStepCommandToolTip
        {
            get
            {
                return String.Empty;
            }
        }

        public ICommand NextStepCommand
        {
            get
            {
                if (m_NextStepCommand == null)
                {
                    m_NextStepCommand = new NamedRelayCommand("", ExecuteNextStepCommand, CanExecuteNextStepCommand);
                }
                return m_NextStepCommand;
            }
            set
            {
                if (m_NextStepCommand != value)
                {
                    m_NextStepCommand = value;
                    NotifyPropertyChanged("NextStepCommand");
                }
            }
        }

        /// <summary>
        /// Moves forward from the current step. Each branch sets CurrentStep, then shows a new
        /// control, which caches that control for later step-button navigation.
        /// </summary>
        protected virtual void ExecuteNextStepCommand(object parameter)
        {
            if (CurrentStep == 0)
            {
                // Without the "JECS" right the limit stays at int.MaxValue, so no warning can
                // appear.
                long allowedCount = int.MaxValue;
                if (LicensingRights.IsAllowed("JECS", false, Context).Successful)
                {
                    allowedCount = LicensingRights.AllowedCount("PVMB", false, Context);
                    // The licensed count is raised to at least 5. For example, an allowed count of
                    // 3 becomes 5, while 10 stays 10.
                    allowedCount = Math.Max(allowedCount, 5L);
                }
                // When this file already has a FilePath, it is counted once more. For example, 5
                // published plus 1 gives 6, which is over a limit of 5 and shows the warning.
                long publishedCount = BTMatter.GetVirtualMinuteBookCount(Context, true);
                if (!String.IsNullOrEmpty(PublishedFile.FilePath))
                {
                    publishedCount++;
                }
                if (publishedCount > allowedCount)
                {
                    // The warning does not stop the wizard; production continues below.
                    JCMsgBox.ShowWarning(String.Format(BUIStrings.WizardVMBPublishLimit, publishedCount, allowedCount), "");
                }
                CurrentStep = 1;
                FrameworkElement displayedStep = new JCMinuteBookGenerateControl();
                displayedStep.DataContext = this;
                DisplayedStep = displayedStep;
                // DoProduce runs in the background. Afterwards, WPF re-queries CanExecute on the
                // UI thread so that moving to step 2, which needs ProducedFile set and IsProducing
                // false, becomes possible.
                JCUIDispatcher.ContinueWithUI(JCUIDispatcher.ExecuteTask(DoProduce), () => CommandManager.InvalidateRequerySuggested());
            }
            else if (CurrentStep == 1 && !String.IsNullOrEmpty(ProducedFile) && !IsProducing)
            {
                // Reached only from step 1 once a file has been produced and production has
                // finished. Otherwise the command does nothing at step 1.
                CurrentStep = 2;
                FrameworkElement displayedStep = new JCVMBPublishToCollectionControl();
                displayedStep.DataContext = this;
                DisplayedStep = displayedStep;
            }
            else if (CurrentStep == 2)
            {
                CurrentStep = 3;
                FrameworkElement displayedStep = new JCMinuteBookWizPublishControl();
                displayedStep.DataContext = this;
                DisplayedStep = displayedStep;
                Task task = null;
                // A produced file means a full publish. With no file, this step was reached
                // through UpdatePermissionsCommand, so only the recipients' permissions are synced
                // and saved.
                if (!String.IsNullOrEmpty(ProducedFile))
                {
                    task = JCUIDispatcher.ExecuteTask(() => DoPublish(PublishProgress));
                }
                else
                {
                    PublishProgress.IncrementValue(BUIStrings.WizardVMBUpdating, null);
                    task = JCUIDispatcher.ExecuteTask(() => 
                    { 
                        IsPublishing = true; 
                        // Uses the same matching, notify copy and creation rules as DoPublish, but
                        // calls Save instead of Publish, so no file is uploaded.
                        PublishedFile.FilePermissions.SyncFrom(PublishTo,
                            (publishTo, filePermission) => publishTo.RelatedActor.Id == filePermission.ActorId,
                            (publishTo, filePermission) => { filePermission.Notification = publishTo.IsCheckedNotify; },
                            (publishTo) => new FilePermissionModel(new FilePermission(Context) { PublishedLoginRef = BTPublishing.GetOrCreatePublishedLogin(Context, publishTo.RelatedActor) }));
                        PublishedFile.Save();
                        IsPublishing = false; 
                    });
                }
                // Re-queries CanExecute on the UI thread once either task ends, so the next-step
                // and step buttons reflect the cleared IsPublishing flag.
                JCUIDispatcher.ContinueWithUI(task, () => CommandManager.InvalidateRequerySuggested());
            }
            else if (CurrentStep == 3)
            {
                // At the last step, the next-step button opens the file-sharing web page.
                ConsultPublishedCommand.Execute(null);
            }
        }

        private bool CanExecuteNextStepCommand(object parameter)
        {
            return (!IsProducing && !IsPublishing);
        }

        /// <summary>
        /// Ignored while work is running. The parameter must be a boxed int from 0 to 3, as passed
        /// by the constructor's step commands.
        /// </summary>
        private void ExecuteGotoStepCommand(object parameter)
        {
            if (IsProducing || IsPublishing) return;
            int step = (int)parameter;
            switch (step)
            {
                case 0:
                    // Going back to the start shows the cached preview again, clears every later
                    // step control and forgets the produced file, so production must run again.
                    CurrentStep = 0;
                    DisplayedStep = StepControl[0];
                    for (int i = 1; i < StepControl.Length; i++ )
                    {
                        StepControl[i] = null;
                    }
                    ProducedFile = "";
                    break;
                case 1:
                    CurrentStep = 1;
                    DisplayedStep = StepControl[1];
                    break;
                case 2:
                    CurrentStep = 2;
                    DisplayedStep = StepControl[2];
                    // Returning to recipients clears the publish step's control, so the step 4
                    // button stays disabled until publishing is started again.
                    StepControl[3] = null;
                    break;
                case 3:
                    // Only the selected step changes here; the displayed control stays as it is.
                    CurrentStep = 3;
                    break;
            }
        }

        /// <summary>
        /// A step is reachable only when its control has been cached.
        /// </summary>
        private bool CanGotoStepCommand(object parameter)
        {
            return (StepControl[(int)parameter] != null);
        }

        #endregion

        #endregion public properties
    }
}
