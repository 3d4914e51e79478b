/*
 * View model behind the activity edit window. It wraps an ActivityModel and gives the
 * ActivityEditControl what it binds to: lazily built child collection views, formatted dates, a
 * computed total, grid layout indices and toolbar commands. ShowDialog opens the control modally
 * through the container manager. Model property changes come in through OnDataPropertyChanged,
 * which re-syncs the activity and raises notifications for derived properties, guarded by a
 * reentry flag. The reload paths (planning edit, planning creation) call DetachModel, then Load,
 * then AttachModel in that order. DetachModel drops the cached activity and child views so the
 * lazy getters rebuild them against the reloaded data, and AttachModel refreshes every binding.
 */
using OBVATO.Business.Model;
using OBVATO.Business.UI.ValriRio;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Core.UI.Behaviors;
using OBVATO.Licensing;
using OBVATO.Reporting;
using OBVATO.Reporting.Builder;
using OBVATO.Reporting.UI;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using OBVATO.Classes;
using System.Collections.Specialized;
using OBVATO.RENBEDOR;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Data;
using OBVATO.Core.BusinessTools.JaltetroIntegration;

namespace OBVATO.Business.UI
{
    public class ActivityEditView : BusinessObjectEditView, OBVATO.Core.UI.IJCToolbarMenu
    {
        #region Members

        /// <summary>
        /// Both nullable flags are caches: null means not computed yet. Once set by the first read
        /// of IsModeConsultationOnly or HasLicensingRights, they are never recomputed for the life
        /// of the view.
        /// </summary>
        private bool? m_IsModeConsultationOnly;
        private bool? m_HasLicensingRights;
        private ICSRHandler m_CSRHandler;
        private bool m_ActivityMainInfoViewIsExpanded;
        /// <summary>
        /// Set while OnDataPropertyChanged is handling a change. Model changes made from inside
        /// that handler, such as SyncActivityDefinition or the ModelStartDate setter, then skip the
        /// branch logic instead of recursing.
        /// </summary>
        private bool checkPropertyChangedReentry;
        private ObservableCollection<IJCExecutableItem> m_RightToolbarItems;
        private ObservableCollection<IJCExecutableItem> m_LeftToolbarItems;

        /// <summary>
        /// The child collection views below are created on first access by their getters.
        /// DetachModel detaches and nulls several of them, so they are rebuilt against the reloaded
        /// activity.
        /// </summary>
        private ActivityTimeCollectionView m_TimeEntries;
        private ClassificationItemLinkCollectionView m_Classifications;
        private NoteCollectionView m_Notes;

        private OBVATO.Business.Model.ActivityModel m_Activity;
        private ActivityAssigneeCollectionView m_Assignees;
        /// <summary>
        /// Matters given to the assignee view (as ids) and to the planning editor. When the
        /// constructor receives none, this holds a single element, the activity's own matter, which
        /// may itself be null.
        /// </summary>
        private Matter[] m_Matters;
        private StatutoryHolidaysCollection m_StatutoryHolidays;
        private JaltetroDocumentCollectionView m_Documents;

        private System.Windows.Input.ICommand m_ToggleFullDayCommand;
        private System.Windows.Input.ICommand m_ToggleActiveInactiveCommand;

        #endregion Members

        #region Constructors

        /// <summary>
        /// The showFeeAmount argument is not read here. A null matters array falls back to a
        /// one-element array containing activity.Matter.
        /// </summary>
        public ActivityEditView(OBVATO.Business.Model.ActivityModel activity, Matter[] matters = null, OBVATO.Core.DataObjects.Context context = null, OBVATO.Core.UI.JCContainerManager containerManager = null, bool showFeeAmount = false)
            : base(activity, context, containerManager)
        {
            base.ModelUniqueTag = "ActivityEditView";
            if (matters != null) { m_Matters = matters; }
            else { this.m_Matters = new OBVATO.Core.DataObjects.Matter[1] { activity.Matter }; }
        }
        /// <summary>
        /// Returns whatever ShowModal returns for the window opened with this view's control and
        /// title.
        /// </summary>
        public bool ShowDialog()
        {
            this.Title = BUIStrings.ActivityWindowTitle;

            JCEmptyWindow wnd = new JCEmptyWindow() { JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["ReminderIcon"] as Style };

            // The binding path goes through this view's Model property, so the window's status bar
            // shows the model's TrackingInfo and follows change notifications on that path.
            Binding binding = new Binding();
            binding.Source = this;
            binding.Path = new PropertyPath("Model.TrackingInfo");
            binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            BindingOperations.SetBinding(wnd, JCCoreWindow.JCStatusBarProperty, binding);

            // Set before ShowModal so that it applies for the whole modal session.
            this.ContainerManager.CanCloseParentWindow = true;
            return this.ContainerManager.ShowModal(wnd, this.Title, this.ControlView, this);
        }

        #endregion Constructors

        #region Business Logic
        /// <summary>
        /// Obtention depuis l'extérieur du controle si le formulaire est en mode consultation seulement
        /// </summary>
        public bool ReadOnlyOverride
        {
            get;
            set;
        }
        /// <summary>
        /// Read-only when the licence check fails, the activity reports CanEdit false, or
        /// ReadOnlyOverride is set. The result is cached on first read, so ReadOnlyOverride must be
        /// assigned before anything evaluates this property or a command that uses it.
        /// </summary>
        public bool IsModeConsultationOnly
        {
            get
            {
                if (!m_IsModeConsultationOnly.HasValue)
                {
                    m_IsModeConsultationOnly = (!HasLicensingRights || Activity.CanEdit == false || ReadOnlyOverride);
                }
                return m_IsModeConsultationOnly.Value;
            }
        }
        public bool IsInvoiced
        {
            get
            {
                // A null InvoiceId and an InvoiceId of 0 both mean not invoiced. For example,
                // InvoiceId 57 gives true and null gives false.
                return (Activity.InvoiceId ?? 0) != 0;
            }
        }

        /// <summary>
        /// Obtention si les droits de licence sont présents pour modifier l'entité Actvity.
        /// </summary>
        public bool HasLicensingRights
        {
            get
            {
                if (!m_HasLicensingRights.HasValue)
                {
                    // Only the Successful flag of the licensing result is kept. It is cached in
                    // m_HasLicensingRights, so the licence is queried at most once per view.
                    var licensingResult = OBVATO.Licensing.LicensingRights.IsAllowed("JEMOD", false, this.Context);
                    m_HasLicensingRights = licensingResult.Successful;
                }
                return m_HasLicensingRights.Value;
            }
        }

        /// <summary>
        /// The code is locked as soon as the activity has any time entry, is fixed fee, or the view
        /// is read-only. OnDataPropertyChanged re-raises this property when "Times" changes.
        /// </summary>
        public bool CodeIsReadOnly { get { return Activity.Times.Count != 0 || Activity.IsFixedFee || IsModeConsultationOnly; } }

        /// <summary>
        /// Holidays are loaded once, on first access, and kept for the life of the view.
        /// </summary>
        public StatutoryHolidaysCollection StatutoryHolidays { get { if (m_StatutoryHolidays == null) { m_StatutoryHolidays = new StatutoryHolidaysCollection(Context); m_StatutoryHolidays.Load(); } return m_StatutoryHolidays; } }

        /// <summary>
        /// Passes matter ids, mapping any null matter to 0. With the constructor's fallback and no
        /// matter on the activity, this gives the array { 0 }.
        /// </summary>
        public ActivityAssigneeCollectionView Assignees { get { if (m_Assignees == null) { m_Assignees = new ActivityAssigneeCollectionView(Activity.Assignees, m_Matters.Select(x => x == null ? 0 : x.Id).ToArray(), Context, ContainerManager); } return m_Assignees; } }

        public ClassificationItemLinkCollectionView Classifications { get { if (m_Classifications == null) { m_Classifications = new ClassificationItemLinkCollectionView(Activity.Classifications, Context, ContainerManager); } return m_Classifications; } }

        /// <summary>
        /// Reading CSRHandler here creates the default handler if none was set. The Notes view
        /// keeps the handler it received at creation, so assigning CSRHandler later does not reach
        /// an existing Notes view.
        /// </summary>
        public NoteCollectionView Notes { get { if (m_Notes == null) { m_Notes = new NoteCollectionView(Activity.Notes, Context, ContainerManager) { CSRHandler = this.CSRHandler }; } return m_Notes; } }

        /// <summary>
        /// Returns null whenever DisplayDocuments is false. Because the field then stays null, the
        /// permission check runs again on every read until it passes.
        /// </summary>
        public JaltetroDocumentCollectionView Documents { get { if (m_Documents == null && DisplayDocuments) { m_Documents = new JaltetroDocumentCollectionView(Activity.GetData(), Context); } return m_Documents; } }

        public bool DisplayDocuments
        {
            get
            {
                // Both the document CRUD feature and the document-in-activity feature must grant
                // access at level 1.
                return Singleton<PermissionManager>.Instance.HasAccess(FeatureIds.DocumentCRUDFeature, 1, Context)
                       && Singleton<PermissionManager>.Instance.HasAccess(FeatureIds.DocumentInActivityFeature, 1, Context);
            }
        }

        /// <summary>
        /// The two handlers are attached only when the view is first built. They keep the
        /// activity's totals in step with additions, removals and edits of time entries.
        /// </summary>
        public ActivityTimeCollectionView TimeEntries { get { if (m_TimeEntries == null) { m_TimeEntries = new ActivityTimeCollectionView(Activity.Times, Activity, Context, ContainerManager); m_TimeEntries.CollectionChanged += m_TimeEntries_CollectionChanged; m_TimeEntries.CollectionItemModified += m_TimeEntries_CollectionItemModified; } return m_TimeEntries; } }


        void m_TimeEntries_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Defers SyncActivityTimes by a 200 ms delay and continues on the UI dispatcher, so
            // the sync runs after the current collection-change notification has returned instead
            // of inside it.
            JCUIDispatcher.ContinueWithUI(Task.Factory.Delay(200), Activity.SyncActivityTimes, false);
        }

        void m_TimeEntries_CollectionItemModified(object sender, CollectionItemModifiedEventArgs e)
        {
            // Only ElapsedTime and FeeId edits trigger a sync, and that sync runs immediately.
            // Edits to any other time-entry property are ignored here.
            if (e.PropertyName == "ElapsedTime" || e.PropertyName == "FeeId") Activity.SyncActivityTimes();
        }

        /// <summary>
        /// Outlays show the multiplication, other activities only the amount. Nulls count as 0. For
        /// example, Quantity 2.5 and UnitPrice 40 give "2.5 x 40.00 = " followed by the amount:
        /// "0.####" drops trailing zeros, while "0.00##" keeps two to four decimals.
        /// </summary>
        public string CalculatedTotal
        {
            get
            {
                if (Activity.IsOutlay)
                    return string.Format("{0} x {1} = {2}", Activity.Quantity.GetValueOrDefault().ToString("0.####"), Activity.UnitPrice.GetValueOrDefault().ToString("0.00##"), Activity.ComputedAmount.GetValueOrDefault().AmountToString(false));
                else
                    return Activity.ComputedAmount.GetValueOrDefault().AmountToString(false);
            }
        }

        /// <summary>
        /// A start date equal to DateTime.MinValue's date is the "no date" sentinel and yields
        /// null. All-day activities use the date-only format, others the date-time format, both in
        /// the context culture.
        /// </summary>
        public string UIStartDate
        {
            get
            {
                if (Activity != null)
                {
                    if (Activity.StartTime.Date != DateTime.MinValue.Date)
                    {
                        if (Activity.AllDay == true)
                            return Activity.StartTime.ToString(Context.ApplicationSettings.DateFormat, Context.Culture);
                        else
                            return Activity.StartTime.ToString(Context.ApplicationSettings.DateTimeFormat, Context.Culture);
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Maps the MinValue sentinel to null for the date picker, and the setter maps null back to
        /// MinValue.
        /// </summary>
        public DateTime? ModelStartDate
        {
            get
            {
                if (Activity.StartTime.Date != DateTime.MinValue.Date)
                    return Activity.StartTime;
                else
                    return null;
            }
            set
            {
                DateTime startTime = value ?? DateTime.MinValue;

                // Nothing happens unless the value differs. Only a change of calendar day goes
                // through AdjustStartDate: moving 10:00 to 14:00 on the same day is stored as is,
                // and clearing the date is never adjusted.
                if (Activity.StartTime != startTime)
                {
                    if (startTime != DateTime.MinValue)
                    {
                        if (Activity.StartTime.Date != startTime.Date)
                            startTime = AdjustStartDate(startTime);
                    }

                    Activity.StartTime = startTime;
                    // Raised here explicitly because this setter is also called from
                    // OnDataPropertyChanged while the reentry flag is set. In that case the
                    // "StartTime" branch there does not run.
                    NotifyPropertyChanged("ModelStartDate");
                    NotifyPropertyChanged("UIStartDate");
                    NotifyPropertyChanged("UIEndDate");
                }
            }
        }

        /// <summary>
        /// Corrects the start date only when the activity has no calculation method or its method
        /// forces non-holidays. CorrectActivityStartDate may rewrite start through the ref
        /// parameter. When it returns true, a warning shows the original and corrected dates.
        /// </summary>
        private DateTime AdjustStartDate(DateTime start)
        {
            if (Activity.CalculationMethod == null || Activity.CalculationMethod.ForceNotHoliday)
            {
                var startOld = start;
                var forceBussinessDate = false;
                if (Activity.PlanningRef != null)
                {
                    // With a planning reference, the correction is computed from the planning's
                    // reference date and template.
                    forceBussinessDate = BTEventTemplate.CorrectActivityStartDate(Context, ref start, Activity.PlanningRef.ReferenceDate, Activity.CalculationMethod, Activity.PlanningRef.Template);
                }
                else if (start > DateTime.MinValue.AddDays(1))
                {
                    forceBussinessDate = BTEventTemplate.CorrectActivityStartDate(Context, ref start, start.AddDays(-1), Activity.CalculationMethod, null);
                }

                if (forceBussinessDate)
                {
                    JCMsgBox.ShowWarning(string.Format(ModelStrings.TemplateStartDateNotBusinessDayWarning, startOld, start), "");
                }

            }
            return start;
        }

        /// <summary>
        /// Unlike the start date, a null EndTime is the only "no date" case here, and MinValue is
        /// not treated specially.
        /// </summary>
        public string UIEndDate
        {
            get
            {
                if (Activity != null)
                {
                    if (Activity.EndTime != null)
                    {
                        if (Activity.AllDay == true)
                            return ((DateTime)Activity.EndTime).ToString(Context.ApplicationSettings.DateFormat, Context.Culture);
                        else
                            return ((DateTime)Activity.EndTime).ToString(Context.ApplicationSettings.DateTimeFormat, Context.Culture);
                    }
                }
                return null;
            }
        }

        public string SubTitle
        {
            get
            {
                // When the activity has no matter, MatterNameText is empty and the subtitle ends
                // with " - ".
                return BUIStrings.TxtMatter + " - " + MatterNameText;
            }
        }
        public string MatterNameText
        {
            get
            {
                if (Activity.Matter == null) return "";
                // Number and description are separated by two spaces.
                return Activity.Matter.Number + "  " + Activity.Matter.Description;
            }
        }

        /// <summary>
        /// Created lazily from the context and the activity's current matter. The setter raises a
        /// change only when a different handler is assigned.
        /// </summary>
        public OBVATO.Core.UI.Behaviors.ICSRHandler CSRHandler
        {
            get
            {
                if (m_CSRHandler == null)
                {
                    m_CSRHandler = new ValriRio.CSRHandler(Context, Activity.Matter);
                }
                return m_CSRHandler;
            }
            set
            {
                if (m_CSRHandler != value)
                {
                    m_CSRHandler = value;
                    this.NotifyPropertyChanged("CSRHandler");
                }
            }
        }

        public bool IsSigned
        {
            get { return Activity != null && Activity.IsSigned; }
        }

        /// <summary>
        /// Expanding or collapsing the main info section moves the description field, so the layout
        /// properties bound to the grid are raised together with the flag.
        /// </summary>
        public bool ActivityMainViewIsExpanded
        {
            get { return m_ActivityMainInfoViewIsExpanded; }
            set
            {
                if (m_ActivityMainInfoViewIsExpanded != value)
                {
                    m_ActivityMainInfoViewIsExpanded = value;
                    this.NotifyPropertyChanged("ActivityMainViewIsExpanded");
                    this.NotifyPropertyChanged("DescriptionGridColumn");
                    this.NotifyPropertyChanged("DescriptionGridColumnSpan");
                    this.NotifyPropertyChanged("DescriptionGridRow");
                    this.NotifyPropertyChanged("QuantitiesGridRow");
                }
            }
        }

        /// <summary>
        /// Collapsed: the description sits at row 2, column 0, spanning 5 columns. Expanded: it
        /// moves to row 0, column 4, spanning 1 column, next to the main info.
        /// </summary>
        public int DescriptionGridColumnSpan
        {
            get
            {
                if (ActivityMainViewIsExpanded) return 1;
                return 5;
            }
        }
        public int DescriptionGridRow
        {
            get
            {
                if (ActivityMainViewIsExpanded) return 0;
                return 2;
            }
        }

        public int DescriptionGridColumn
        {
            get
            {
                if (ActivityMainViewIsExpanded) return 4;
                return 0;
            }
        }

        /// <summary>
        /// Billable activities place the quantities block lower, at row 4 instead of row 2,
        /// independent of the expansion state.
        /// </summary>
        public int QuantitiesGridRow
        {
            get
            {
                if (Activity.IsFacturable) return 4;
                return 2;
            }
        }

        public bool DisplayCollectionSection
        {
            get
            {
                return Activity.DisplayCollectionSection;
            }
        }

        private BOActivityCollectionView m_CollectionActivitiesView;
        /// <summary>
        /// Built lazily over the activity's collection activities. OnDataPropertyChanged discards
        /// it when DefinitionId changes, so the next read rebuilds it.
        /// </summary>
        public BOActivityCollectionView CollectionActivitiesView
        {
            get
            {
                if (m_CollectionActivitiesView == null)
                {
                    m_CollectionActivitiesView = new BOActivityCollectionView(Activity.CollectionActivities);
                }

                return m_CollectionActivitiesView;
            }
        }
        #endregion

        protected override void AttachModel()
        {
            base.AttachModel();
            // A null property name tells WPF bindings that every property of this view changed, so
            // all derived values are re-read after a (re)attach.
            this.NotifyPropertyChanged(null);
        }

        protected override void DetachModel()
        {
            base.DetachModel();
            // Clearing the cached cast makes the Activity getter re-cast Model on its next read.
            m_Activity = null;
            // Detaching and nulling these views lets their lazy getters build fresh ones over the
            // reloaded child lists.
            if (m_Assignees != null) { m_Assignees.DetachCollection(); m_Assignees = null; }
            if (m_TimeEntries != null) { m_TimeEntries.DetachCollection(); m_TimeEntries = null; }
            if (m_Classifications != null) { m_Classifications.DetachCollection(); m_Classifications = null; }
            if (m_Notes != null) { m_Notes.DetachCollection(); m_Notes = null; }

            Model.PropertyChanged -= DataPropertyChanged;
        }

        /// <summary>
        /// The base handler always runs first. The view's own logic is then skipped while it is
        /// already handling a change or while the activity is validating.
        /// </summary>
        public override void OnDataPropertyChanged(string propertyName)
        {
            base.OnDataPropertyChanged(propertyName);

            if (checkPropertyChangedReentry) { return; }
            if (Activity.IsValidating) { return; }

            checkPropertyChangedReentry = true;

            if (propertyName == "DefinitionId")
            {
                // A new definition can change the calculation method, so the start date is pushed
                // back through AdjustStartDate. The collection-activities view is dropped, and
                // every binding is refreshed with a null name.
                Activity.SyncActivityDefinition();
                if(ModelStartDate != null)
                {
                    ModelStartDate = AdjustStartDate((DateTime)ModelStartDate);
                }
                if(m_CollectionActivitiesView!=null)
                {
                    m_CollectionActivitiesView.DetachCollection();
                    m_CollectionActivitiesView = null;
                }
                this.NotifyPropertyChanged(null);
            }
            else if (propertyName == "Quantity" || propertyName == "UnitPrice" || propertyName == "Definition")
            {
                // Quantity, unit price and definition feed the fee computation, so the amount is
                // recomputed before the total is raised.
                Activity.ComputeHonoraire();
                this.NotifyPropertyChanged("CalculatedTotal");
            }
            else if (propertyName == "ComputedAmount")
            {
                this.NotifyPropertyChanged("CalculatedTotal");
            }
            else if (propertyName == "AllDay")
            {
                this.NotifyPropertyChanged("ToggleFullDayOpacity");
            }
            else if (propertyName == "StartTime")
            {
                this.NotifyPropertyChanged("UIStartDate");
                this.NotifyPropertyChanged("ModelStartDate");
            }
            else if (propertyName == "EndTime")
            {
                this.NotifyPropertyChanged("UIEndDate");
                this.NotifyPropertyChanged("ModelEndDate");
            }
            else if (propertyName == "Times")
            {
                this.NotifyPropertyChanged("CodeIsReadOnly");
                this.NotifyPropertyChanged("CalculatedTotal");
            }
            else if (propertyName == "IsOutlay")
            {
                this.NotifyPropertyChanged("ShowFeePrice");
            }
            checkPropertyChangedReentry = false;
        }

        protected override System.Windows.FrameworkElement GetDefaultControl()
        {
            var objDefault = new ActivityEditControl();
            objDefault.DataContext = this;

            return objDefault;
        }

        /// <summary>
        /// A valid model that still carries warning-level messages runs the credit limit check and
        /// asks for confirmation, and any answer but Yes cancels the save. An invalid model skips
        /// this prompt and goes straight to the base save.
        /// </summary>
        protected override bool ExecuteSaveCommand(object parameter)
        {
            if (Model.IsValid())
            {
                string sMessage = Model.GetErrorMsg(ValidationManager.c_WarningErrorLevel, null);
                if (!string.IsNullOrEmpty(sMessage))
                {
                    FinancialStatusHelper.ValidateCreditLimit(new OBVATO.Core.DataObjects.ValidationResult(), Activity.Data as OBVATO.Core.DataObjects.Activity, true);
                    if (JCMsgBox.ShowYesNo(sMessage, 0, "", System.Windows.MessageBoxImage.Question) != MessageBoxResult.Yes) { return false; }
                }
            }

            // Captured before the base save, so it reflects whether the activity was new before
            // saving.
            bool isActivityNew = this.Model.IsNew;

            bool result = base.ExecuteSaveCommand(parameter);

            // On a failed save the credit limit check is run again.
            if (result == false)
            {
                FinancialStatusHelper.ValidateCreditLimit(new OBVATO.Core.DataObjects.ValidationResult(), Activity.Data as OBVATO.Core.DataObjects.Activity, true);
            }

            // After a new activity is saved for the first time, the documents view is dropped and
            // Documents is raised, so it is rebuilt from the saved data.
            if (m_Documents != null && isActivityNew && result)
            {
                m_Documents.DetachCollection();
                m_Documents = null;
                NotifyPropertyChanged("Documents");
            }

            return result;
        }

        protected override void ExecuteDeleteCommand(object parameter)
        {
            // For billable activities whose TEC date is not after the configured limit date, a
            // warning shows both dates first, and only OK continues. The yes/no delete
            // confirmation is always asked afterwards.
            if (!BTActivity.IsAfterActivityLimitDate(Activity.TECDate, Context) && Activity.IsFacturable)
            {
                if (JCMsgBox.ShowWarning(string.Format(CoreStrings.ActivityTECLimitWarning, BTActivity.GetActivityLimitDate(Context).GetValueOrDefault().ToString(Context.ApplicationSettings.DateFormat), Activity.TECDate.GetValueOrDefault().ToString(Context.ApplicationSettings.DateFormat)), "") != MessageBoxResult.OK)
                { return; }
            }
            var status = JCMsgBox.ShowYesNo(UIStrings.TxtDeleteConfirm, MessageBoxYesNoAction.DeleteConfirm, "", System.Windows.MessageBoxImage.Question);
            if (status == MessageBoxResult.Yes) base.ExecuteDeleteCommand(parameter);
        }

        protected override bool CanExecuteDeleteCommand(object parameter)
        {
            // Deletion needs the base condition, licensing rights, an unsigned and editable
            // activity, and level 4 access to the activities CRUD feature.
            return base.CanExecuteDeleteCommand(parameter) && HasLicensingRights && !IsSigned && Activity.CanEdit && Singleton<PermissionManager>.Instance.HasAccess(FeatureIds.ActivitiesCRUDFeature, 4, Context);
        }

        #region Model Access Properties

        /// <summary>
        /// Cached cast of Model. It is null if Model is not an ActivityModel, and re-evaluated
        /// after DetachModel clears it.
        /// </summary>
        public OBVATO.Business.Model.ActivityModel Activity
        {
            get
            {
                if (m_Activity == null)
                    m_Activity = this.Model as OBVATO.Business.Model.ActivityModel;
                return m_Activity;
            }
        }

        #endregion Model Access Properties

        #region JCToolbarMenu

        /// <summary>
        /// Built once with a single print preview item bound to SendToReportCommand.
        /// </summary>
        public ObservableCollection<IJCExecutableItem> LeftToolbarItems
        {
            get
            {
                if (m_LeftToolbarItems == null)
                {
                    m_LeftToolbarItems = new ObservableCollection<IJCExecutableItem>();
                    this.LeftToolbarItems.Add(new JCStandardToolbarItemModel(JCCoreControl.ResourceDictionary["PrintPreviewButton"] as Style, this.SendToReportCommand, UIStrings.TxtReport));
                }
                return m_LeftToolbarItems;
            }
        }

        /// <summary>
        /// Built on first read. Building it also creates ChangeStateCommands from the activity's
        /// available states. The order is: reminder button (only with level 2 planning access),
        /// state drop-down, all-day toggle, save, delete.
        /// </summary>
        public ObservableCollection<IJCExecutableItem> RightToolbarItems
        {
            get
            {
                if (m_RightToolbarItems == null)
                {
                    m_RightToolbarItems = new ObservableCollection<IJCExecutableItem>();

                    ChangeStateCommands = new ObservableCollection<NamedRelayCommand>();
                    foreach (var item in Activity.AvailableActivityState)
                    {
                        // Each entry's Value.Value becomes the command name. The foreach variable
                        // is a fresh variable per iteration, so each lambda passes its own entry.
                        ChangeStateCommands.Add(new NamedRelayCommand(item.Value.Value, x => { ExecuteChangeActivityStateCommand(item); }, x => { return true; }));
                    }
                    if (Singleton<PermissionManager>.Instance.HasAccess(FeatureIds.ActivitiesPlanningFeature, 2, Context))
                        m_RightToolbarItems.Add(new JCStandardToolbarItemModel(JCCoreControl.ResourceDictionary["AddReminderButton"] as Style, this.CreateplanningFromActivityCommand, BUIStrings.AddReminder));
                    m_RightToolbarItems.Add(new JCStandardToolbarItemModel(GetChangeActivityStateButton(), null));
                    m_RightToolbarItems.Add(new JCStandardToolbarItemModel(GetToggleAllDayButton(), null));

                    m_RightToolbarItems.Add(GetSaveToolbarItemModel());
                    m_RightToolbarItems.Add(GetDeleteToolbarItemModel());
                }
                return m_RightToolbarItems;
            }
        }

        public ICommand ToggleFullDayCommand
        {
            get
            {
                if (m_ToggleFullDayCommand == null)
                {
                    // The all-day toggle is disabled in read-only mode.
                    m_ToggleFullDayCommand = new RelayCommand(o => ExecuteToggleFullDayCommand(), o => !IsModeConsultationOnly);
                }
                return m_ToggleFullDayCommand;
            }
        }
        private void ExecuteToggleFullDayCommand()
        {
            if (this.Activity != null)
            {
                Activity.AllDay = !Activity.AllDay;
            }
        }
        /// <summary>
        /// Command and opacity are bound to this view. The style is a resource reference, so it is
        /// looked up from the resources at run time.
        /// </summary>
        private System.Windows.FrameworkElement GetToggleAllDayButton()
        {
            var objButton = new Button();

            var bindingCommand = new Binding("ToggleFullDayCommand");
            objButton.SetBinding(Button.CommandProperty, bindingCommand);

            var bindingOpacity = new Binding("ToggleFullDayOpacity");
            objButton.SetBinding(Button.OpacityProperty, bindingOpacity);

            objButton.SetValue(Button.ToolTipProperty, UIStrings.ReminderAllDay);
            objButton.SetResourceReference(Button.StyleProperty, "ReminderAllDayButton");
            objButton.DataContext = this;

            return objButton;
        }

        /// <summary>
        /// Half opacity when the activity is all-day, full otherwise or without an activity.
        /// OnDataPropertyChanged raises it when "AllDay" changes.
        /// </summary>
        public double ToggleFullDayOpacity
        {
            get
            {
                if (Activity != null)
                {
                    if (Activity.AllDay) return 0.5;
                    else return 1;
                }

                return 1;
            }
        }

        /// <summary>
        /// Enabled only by licensing rights, without the read-only-mode check the other toggles
        /// use.
        /// </summary>
        public ICommand ToggleActiveInactiveCommand
        {
            get
            {
                if (m_ToggleActiveInactiveCommand == null)
                {
                    m_ToggleActiveInactiveCommand = new RelayCommand(o => ExecuteToggleActiveInactiveCommand(), o => HasLicensingRights);
                }
                return m_ToggleActiveInactiveCommand;
            }
        }
        /// <summary>
        /// Raises the style and tooltip itself, because OnDataPropertyChanged has no branch for
        /// IsActive.
        /// </summary>
        private void ExecuteToggleActiveInactiveCommand()
        {
            if (this.Activity != null)
            {
                Activity.IsActive = !Activity.IsActive;
                NotifyPropertyChanged("ToggleActiveInactiveIconStyle");
                NotifyPropertyChanged("ToggleActiveInactiveTooltip");
            }
        }
        private System.Windows.FrameworkElement GetToggleActiveInactiveButton()
        {
            var objButton = new Button();

            var CommandBinding = new Binding("ToggleActiveInactiveCommand");
            objButton.SetBinding(Button.CommandProperty, CommandBinding);

            var StyleBinding = new Binding("ToggleActiveInactiveIconStyle");
            objButton.SetBinding(Button.StyleProperty, StyleBinding);

            var CaptionBinding = new Binding("ToggleActiveInactiveTooltip");
            objButton.SetBinding(Button.ToolTipProperty, CaptionBinding);

            objButton.DataContext = this;
            return objButton;
        }

        public Style ToggleActiveInactiveIconStyle
        {
            get
            {
                if (Activity.IsActive)
                    return Singleton<JCCoreResource>.Instance.Dictionary["IsActivityActiveButton"] as Style;
                else
                    return Singleton<JCCoreResource>.Instance.Dictionary["IsActivityInactiveButton"] as Style;
            }
        }
        /// <summary>
        /// The tooltip names the opposite action: an active activity shows the deactivate text.
        /// </summary>
        public string ToggleActiveInactiveTooltip
        {
            get
            {
                if (Activity.IsActive)
                    return UIStrings.ActivityDesactivate;
                else
                    return UIStrings.ActivityActivate;
            }
        }



        public ICommand ShowPlanifCommand
        {
            get
            {
                if (m_ShowPlanifCommand == null)
                {
                    m_ShowPlanifCommand = new RelayCommand(o => ExecuteShowPlanifCommand(), o => CanExecuteShowPlanifCommand());
                }
                return m_ShowPlanifCommand;
            }
        }

        private bool m_NeedRefresh;
        private ICommand m_ShowPlanifCommand;
        /// <summary>
        /// The notifier handler is registered only for the span of the EditPlanning call, so only
        /// changes raised during that call mark this activity for reload. After a reload, a deleted
        /// activity closes the container, and otherwise the model is reattached.
        /// </summary>
        private void ExecuteShowPlanifCommand()
        {
            if (CanExecuteShowPlanifCommand())
            {
                m_NeedRefresh = false;
                DataObjectNotifier.AddHandler(DataObjectNotifier_DataObjectChanged);
                EventHelper.EditPlanning(this.Activity.PlanningId, m_Matters, Context);
                DataObjectNotifier.RemoveHandler(DataObjectNotifier_DataObjectChanged);

                //si le Planning a été modifié on doit recharger les données de l'activité.
                if (m_NeedRefresh)
                {
                    DetachModel();
                    Model.Load();
                    if (Model.IsDeleted)
                    {
                        this.ContainerManager.CloseContainer(true);
                        return;
                    }
                    else
                    {
                        AttachModel();
                    }
                }
            }
        }

        private void DataObjectNotifier_DataObjectChanged(object sender, DataObjectChangedEventArgs e)
        {
            // Only notifications for an IndexedActivity with this activity's Id set the refresh
            // flag.
            if (e.Data is IndexedActivity && e.Data.Id == this.Activity.Id) { m_NeedRefresh = true; }
        }

        /// <summary>
        /// Est-ce que la commande ShowPlanifCommand peut être exécutée.
        /// </summary>
        /// <returns>True = peut être exécutée.</returns>
        private bool CanExecuteShowPlanifCommand()
        {
            // Requires a view that is not ValidateOnly, no unsaved changes, and an existing
            // planning. A null PlanningId compares as not greater than 0, so it gives false.
            if (!ValidateOnly && Activity != null && !Activity.IsDirty)
                return Activity.PlanningId > 0;
            return false;
        }

        public ICommand ChangeActivityStateCommand
        {
            get
            {
                if (m_ChangeActivityStateCommand == null)
                {
                    m_ChangeActivityStateCommand = new RelayCommand(o => ExecuteChangeActivityStateCommand(o), o => !IsModeConsultationOnly);
                }
                return m_ChangeActivityStateCommand;
            }
        }

        /// <summary>
        /// A null parameter restores the default state, and a ClassificationItem sets its Id as the
        /// state. Parameters of any other type change nothing.
        /// </summary>
        private void ExecuteChangeActivityStateCommand(object parameter)
        {
            if (!IsModeConsultationOnly)
            {
                if (parameter == null)
                {
                    Activity.SetDefaultActivityState();
                }
                else if (parameter is ClassificationItem)
                {
                    Activity.ActivityStateId =  (parameter as ClassificationItem).Id;
                }
            }
        }

        /// <summary>
        /// The drop-down's main button runs ChangeActivityStateCommand, and its list is
        /// ChangeStateCommands, both resolved through DataContext bindings on this view.
        /// </summary>
        private System.Windows.FrameworkElement GetChangeActivityStateButton()
        {
            var objButton = new JCDropDownButton();

            var CommandBinding = new Binding("ChangeActivityStateCommand");
            objButton.SetBinding(JCDropDownButton.CommandProperty, CommandBinding);
            var CommandListBinding = new Binding("ChangeStateCommands");
            objButton.SetBinding(JCDropDownButton.CommandListProperty, CommandListBinding);

            objButton.SetValue(JCDropDownButton.ToolTipProperty, UIStrings.AddItemCommand);
            objButton.SetValue(JCDropDownButton.ButtonStyleProperty, Singleton<JCCoreResource>.Instance.Dictionary["SettingsButton"] as Style);
            objButton.SetValue(JCDropDownButton.DropButtonStyleProperty, Singleton<JCCoreResource>.Instance.Dictionary["DropDownButton"] as Style);
            objButton.SetValue(JCDropDownButton.BorderThicknessProperty, new Thickness(0));
            objButton.DataContext = this;

            return objButton;
        }

        /// <summary>
        /// Stays null until RightToolbarItems is first read, which is where it gets filled.
        /// </summary>
        public ObservableCollection<NamedRelayCommand> ChangeStateCommands
        {
            get { return m_ChangeStateCommands; }
            set
            {
                if (m_ChangeStateCommands != value)
                {
                    m_ChangeStateCommands = value;
                    this.NotifyPropertyChanged("ChangeStateCommands");
                }
            }
        }

        private ICommand m_ChangeActivityStateCommand;
        private ObservableCollection<NamedRelayCommand> m_ChangeStateCommands;
        private ICommand m_CreatePlanningFromActivityCommand;

        public ICommand CreateplanningFromActivityCommand
        {
            get
            {
                if (m_CreatePlanningFromActivityCommand == null)
                {
                    m_CreatePlanningFromActivityCommand = new RelayCommand(o => CreateplanningFromActivity(), o => CanCreatePlanningFromActivity());
                }
                return m_CreatePlanningFromActivityCommand;
            }
        }

        private void CreateplanningFromActivity()
        {

            int id = 0;
            // On Status.Ok, id holds the new planning, which is opened in the editor. The activity
            // is then reloaded. Activity.Load works after DetachModel because the getter re-casts
            // Model.
            if (BTPlanning.CreatePlanningFromActivity(Context, Activity.Id, out id) == OBVATO.Core.DataObjects.Status.Ok)
            {

                EventHelper.EditPlanning(id, m_Matters, Context);
                DetachModel();
                Activity.Load();
                AttachModel();
            }
            else
            {
                JCMsgBox.ShowError(BUIStrings.ErrorCreatePlanningFromActivity);
            }
        }

        private bool CanCreatePlanningFromActivity()
        {
            // Only for an editable activity that is saved, unmodified and has no planning (null or
            // 0), and only with level 2 planning access.
            if (Activity != null && !IsModeConsultationOnly && (Activity.PlanningId == null || Activity.PlanningId == 0) && !Activity.IsNew && !Activity.IsDirty)
            {
                return Singleton<PermissionManager>.Instance.HasAccess(FeatureIds.ActivitiesPlanningFeature, 2, Context);
            }

            return false;
        }

        private ICommand m_SendToReportCommand;

        public ICommand SendToReportCommand
        {
            get
            {
                if (m_SendToReportCommand == null)
                {
                    m_SendToReportCommand = new NamedRelayCommand("", ExecuteSendToReportCommand, CanExecuteSendToReportCommand);
                }
                return this.m_SendToReportCommand;
            }
        }

        private void ExecuteSendToReportCommand(object parameter)
        {
            IReportBuilder report = null;
            // The collection card report is used when the collection section is shown, otherwise
            // the standard activity card.
            if (DisplayCollectionSection)
            {
                report = new ActivityCollectCardReport(Context, Model.Id);
            }
            else
            {
                report = new ActivityCardReport(Context, Model.Id);
            }
            
            JCReportingHelper.Show(report);
        }

        private bool CanExecuteSendToReportCommand(object parameter)
        {
            // The report receives only Context and Model.Id, not the in-memory model, so it is
            // offered only when there are no unsaved changes.
            return Model != null && Model.IsDirty == false;
        }
        #endregion
    }
}
