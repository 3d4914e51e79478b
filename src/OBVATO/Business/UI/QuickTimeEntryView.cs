/*
 * View model behind a quick time-entry dialog. Its Model is a TimeEntryModel built by
 * InitializeNewEntry, which dates it on CurrentTime and carries over the actor and matter of the
 * previous entry. ShowDialog opens the view modally, and onModalLoaded then sets the selected day,
 * the current-user mode and any preset matter. When more than one date is selected, MultiEntries
 * groups them by week, and Save writes one entry per ticked day inside a single storage
 * transaction; otherwise the one model is saved. After a successful save or a cancel the entry is
 * reset, and the OnSave, OnSaveAndContinue or OnCancel listeners are called.
 */
using OBVATO.Business.Model;
using OBVATO.Core;
using OBVATO.Core.BusinessLogic;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Core.UI;
using OBVATO.Core.UI.Behaviors;
using OBVATO.Core.UI.DbBrowserService;
using OBVATO.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace OBVATO.Business.UI
{
    public class QuickTimeEntryView : BusinessObjectEditView
    {
        /// <summary>
        /// Cached permission answer: null until IsModeConsultationOnly is first read, then fixed
        /// for the life of the view.
        /// </summary>
        private bool? m_IsModeConsultationOnly = null;
        /// <summary>
        /// Built lazily from the entry's matter; OnDataPropertyChanged sets it back to null when
        /// MatterId changes, so the next read rebuilds it.
        /// </summary>
        private ICSRHandler m_CSRHandler;
        private EmployeeViewType m_CurrentUserViewType;
        /// <summary>
        /// The chosen days; more than one switches Save and the fee-imposition check to multi-date
        /// mode.
        /// </summary>
        private IList<DateTime> m_SelectedDates;
        /// <summary>
        /// Day that each new single entry is dated on; InitializeNewEntry passes it to the fresh
        /// model.
        /// </summary>
        private DateTime m_CurrentTime;
        private ICommand m_SearchMatterCommand;
        private ICommand m_ListMatterCommand;
        private ICommand m_AddNoteCommand;

        private ICommand m_ListEmployeeCommand;
        private ICommand m_SearchEmployeeCommand;

        private ICommand m_SetCurrentDateToTodayCommand;

        /// <summary>
        /// Week rows built lazily from SelectedDates; set back to null whenever the dates change or
        /// the model detaches, so they are rebuilt on the next read.
        /// </summary>
        private ObservableCollection<MultiWeekTimeEntryModel> m_MultiEntries;

        /// <summary>
        /// In single-date mode the saved entry is passed as the argument; in multi-date mode the
        /// argument is null, because several entries were written.
        /// </summary>
        public event EventHandler<TimeEntryModel> OnSave;
        public event EventHandler<TimeEntryModel> OnSaveAndContinue;
        public event EventHandler OnCancel;
        
        /// <summary>
        /// Preset matter from the second constructor; it is copied into the entry only in
        /// onModalLoaded.
        /// </summary>
        private Matter m_matter;

        /// <summary>
        /// The base gets a null model; InitializeNewEntry then creates the first entry, with no
        /// actor or matter to carry over yet.
        /// </summary>
        public QuickTimeEntryView(DateTime currentTime, Context context, JCContainerManager containerManager = null)
            : base(null, context, containerManager)
        {
            ModelUniqueTag = "QuickTimeEntryView";
            m_CurrentTime = currentTime;
            InitializeNewEntry();
        }

        public QuickTimeEntryView(DateTime currentTime, Context context, Matter matter, JCContainerManager containerManager = null)
            : base(null, context, containerManager)
        {
            ModelUniqueTag = "QuickTimeEntryView";
            m_CurrentTime = currentTime;
            m_matter = matter;
            InitializeNewEntry();
        }

        public bool DisplaySaveAndContinue
        {
            get;
            set;
        }

        public bool IsModeConsultationOnly
        {
            get
            {
                // The access check runs only once, so a permission change made later is not seen
                // by this view.
                if (m_IsModeConsultationOnly == null)
                    m_IsModeConsultationOnly = !PermissionManager.Instance.HasAccess(-1001, 3, Context);
                return m_IsModeConsultationOnly.Value;
            }
        }

        public bool IsMultiDate
        {
            get { return SelectedDates != null && SelectedDates.Count > 1; }
        }

        public IList<DateTime>SelectedDates
        {
            get
            {
                return m_SelectedDates;
            }
            set
            {
                // The comparison is by reference, so assigning a new list that holds the same days
                // still counts as a change and rebuilds the week rows.
                if (m_SelectedDates != value)
                {
                    m_SelectedDates = value;
                    // Dropping the cached rows forces MultiEntries to regroup the new dates; the
                    // fee-imposition check then runs against them.
                    m_MultiEntries = null;
                    ShowFeeImpositionWarning();
                    NotifyPropertyChanged("SelectedDates");
                    NotifyPropertyChanged("MultiEntries");
                    NotifyPropertyChanged("IsMultiDate");
                }
            }
        }
        public DateTime CurrentTime
        {
            get
            {
                return m_CurrentTime;
            }
            set
            {
                if (m_CurrentTime != value)
                {
                    m_CurrentTime = value;
                    // Pushes the new day into the current entry, so TimeEntry must already exist
                    // when this setter runs.
                    UpdateNewEntryTime();
                    NotifyPropertyChanged("CurrentTime");
                    NotifyPropertyChanged("CurrentDayName");
                    NotifyPropertyChanged("IsToday");
                    NotifyPropertyChanged("DateControlBorderThickness");
                    NotifyPropertyChanged("DateControlBackgroundColor");
                }
            }
        }

        public string CurrentDayName
        {
            get
            {
                // DateTime.ToString with "dddd" gives the full day name in the thread's current
                // culture, not in Context.Culture.
                return CurrentTime.ToString("dddd");
            }
        }

        public ICSRHandler CSRHandler
        {
            get
            {
                // The handler is built around the current entry's matter; a MatterId change clears
                // it so that it is rebuilt for the new matter.
                if (m_CSRHandler == null)
                    m_CSRHandler = new ValriRio.CSRHandler(Context, new object[] { TimeEntry.ActivityRef.Matter });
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

        public EmployeeViewType CurrentUserViewType
        {
            get
            {
                return m_CurrentUserViewType;
            }
            set
            {
                if (m_CurrentUserViewType != value)
                {
                    m_CurrentUserViewType = value;
                    // Switching to CurrentUser resets the entry's actor to the logged-in user; any
                    // other view type keeps the actor already set.
                    if (m_CurrentUserViewType == EmployeeViewType.CurrentUser)
                        TimeEntry.ActorId = Context.GetCurrentUserActorId();
                    NotifyPropertyChanged("CurrentUserViewType");
                    NotifyPropertyChanged("CanSubmitEventOtherEmployee");
                }
            }
        }

        public bool CanSubmitEventOtherEmployee
        {
            get
            {
                return CurrentUserViewType != EmployeeViewType.CurrentUser;
            }
        }

        public bool CanShowFees
        {
            get
            {
                // Unlike IsModeConsultationOnly, this permission is checked again on every read.
                return PermissionManager.Instance.HasAccess(-1345, 1, Context);
            }
        }

        public TimeEntryModel GetTimeEntry()
        {
            return TimeEntry;
        }

        /// <summary>
        /// Names come from Context's culture, in the DayNames order, which starts on Sunday.
        /// </summary>
        public String[] DaysOfWeek { get { return Context.Culture.DateTimeFormat.DayNames; } }

        public ObservableCollection<MultiWeekTimeEntryModel> MultiEntries {
            get
            {
                // Built only in multi-date mode, so with zero or one date this returns null. For
                // example, with Monday as the first day, a Tuesday and a Thursday of one week plus
                // the following Monday give two rows, each keyed by its week's Monday and ordered
                // by that date.
                if (m_MultiEntries == null && IsMultiDate)
                {
                    m_MultiEntries = new ObservableCollection<MultiWeekTimeEntryModel>();

                    if (SelectedDates != null)
                    {
                        foreach (var weekEntry in SelectedDates.GroupBy(GetFirstDayOfWeekFromDate).OrderBy(x => x.Key))
                        {
                            m_MultiEntries.Add(new MultiWeekTimeEntryModel(weekEntry.Key, weekEntry, Context));
                        }
                    }
                }

                return m_MultiEntries;
            }
        }

        public bool HasPresetMatter
        {
            get
            {
                return m_matter != null;
            }
        }

        public bool IsToday
        {
            get
            {
                // Compares against the local clock's date, so the time of day is ignored.
                return CurrentTime.Date == DateTime.Now.Date;
            }
        }

        public double DateControlBorderThickness
        {
            get
            {
                // Any day other than today gets a 2-unit border and a yellow background as a
                // visual cue.
                return IsToday ? 0 : 2;
            }
        }

        public SolidColorBrush DateControlBackgroundColor
        {
            get
            {
                if (IsToday)
                    return new SolidColorBrush(Colors.Transparent);
                else
                    return new SolidColorBrush(Colors.LightGoldenrodYellow);
            }
        }

        /// <summary>
        /// Requires a definition and a description. Outlays then also need a quantity above zero,
        /// and anything else needs elapsed time above zero and a fee code. An IsOutlay value other
        /// than true is treated as a time entry.
        /// </summary>
        public bool IsCompletelyFilled()
        {
            bool result = false;
            if (TimeEntry.DefinitionId != 0 && !string.IsNullOrEmpty(TimeEntry.Description))
            {
                if (TimeEntry.IsOutlay == true)
                {
                    result = TimeEntry.Quantity > 0;
                }
                else
                {
                    result = TimeEntry.ElapsedTime > 0 && !string.IsNullOrEmpty(TimeEntry.FeeCode);
                }
            }
            return result;
        }

        /// <summary>
        /// OnSave closes the window, but OnSaveAndContinue is not hooked here, so save-and-continue
        /// leaves the dialog open for the next entry. The handlers are added again on each call.
        /// </summary>
        public bool ShowDialog()
        {
            Title = BUIStrings.TxtAddTimeEntry;
            JCEmptyWindow wind = new JCEmptyWindow { JCIconPath = JCCoreResource.Instance.Dictionary["TimeSheetIcon"] as Style, Height = 200 };
            ContainerManager.CanCloseParentWindow = true;
            ControlView.Loaded += onModalLoaded;
            this.OnSave += (sender, e) => ContainerManager.CloseContainer(false);
            this.OnCancel += (sender, e) =>
            {
                // Set before closing, as ShowSaveErrorMsg also does, so that closing after a
                // cancel does not treat the discarded entry as dirty.
                m_SupressDirtyNotification = true;
                ContainerManager.CloseContainer(false);
            };

            return ContainerManager.ShowModal(wind, Title, ControlView, this);
        }

        public void onModalLoaded(object sender, RoutedEventArgs e)
        {
            // A one-element list keeps IsMultiDate false, so MultiEntries stays null and Save
            // takes the single-entry path.
            SelectedDates = new List<DateTime>() { m_CurrentTime };
            CurrentTime = m_CurrentTime;
            CurrentUserViewType = EmployeeViewType.CurrentUser;
            if (m_matter != null)
                TimeEntry.MatterId = m_matter.Id;
            NotifyPropertyChanged("HasPresetMatter");
        }

        protected override void AttachModel()
        {
            base.AttachModel();
            // A null property name is the INotifyPropertyChanged signal that every property
            // changed, so all bindings refresh against the new model.
            NotifyPropertyChanged(null);
        }

        protected override void DetachModel()
        {
            base.DetachModel();
            // The week rows belong to the old model, so they are dropped and rebuilt on the next
            // read.
            m_MultiEntries = null;
            return;
        }

        /// <summary>
        /// Only matter and actor changes react here. A matter change also discards the CSR handler;
        /// both changes recheck fee impositions for the selected dates.
        /// </summary>
        public override void OnDataPropertyChanged(string propertyName)
        {
            if (propertyName == "MatterId")
            {
                CSRHandler = null;
                ShowFeeImpositionWarning();
                NotifyPropertyChanged("MatterId");
            }
            else if (propertyName == "ActorId")
            {
                ShowFeeImpositionWarning();
            }
        }

        protected override bool ExecuteSaveCommand(object parameter)
        {
            return Save(false);
        }

        protected override bool ExecuteSaveAndCreateCommand(object parameter)
        {
            return Save(true);
        }

        protected override bool CanExecuteSaveAndCreateCommand(Object parameter)
        {
            // Save-and-create is enabled only when the view is configured to offer it and the
            // normal save could run.
            return DisplaySaveAndContinue && base.CanExecuteSaveCommand(parameter);
        }
        

        private bool Save(bool saveAndContinue)
        {
            Status status;
            if (IsMultiDate)
            {
                // In multi-date mode the shared entry acts only as a template: it is validated
                // here, but its own date is never saved.
                TimeEntry.InitializeSave();
                if (TimeEntry.IsValid())
                {
                    // Deferred query over every week's day rows, keeping the ticked days whose
                    // amount is above zero. It is evaluated again by each Any, Min and Sum call
                    // below.
                    var selectedDate = from x in from y in MultiEntries
                                       from z in y.Entries
                                       where z.Selected && z.Amount > 0
                                       select z
                                       select x;

                    if (!selectedDate.Any())
                    {
                        ShowSaveErrorMsg(Status.StatusError);
                        return false;
                    }

                    // A single combined entry, dated on the earliest selected day and holding the
                    // total amount, is validated up front to catch warnings before anything is
                    // written. If no day qualifies, the save is refused as invalid.
                    TimeEntryModel minEntry = new TimeEntryModel(new ActivityTime(Context));
                    minEntry.InitializeNewEntry(selectedDate.Min(x => x.Date), TimeEntry.ActorId, TimeEntry.MatterId);
                    minEntry.DefinitionId = TimeEntry.DefinitionId;
                    minEntry.Description = TimeEntry.Description;
                    minEntry.FeeId = TimeEntry.FeeId;
                    minEntry.UnitPrice = TimeEntry.UnitPrice;
                    minEntry.Note = TimeEntry.Note;
                    // Amounts of 2 and 1.5 on two ticked days give a combined value of 3.5, stored
                    // as quantity for outlays and as elapsed time otherwise.
                    if (TimeEntry.IsOutlay == true)
                        minEntry.Quantity = selectedDate.Sum(x => x.Amount);
                    else
                        minEntry.ElapsedTime = selectedDate.Sum(x => x.Amount);

                    minEntry.InitializeSave();
                    if (minEntry.IsValid())
                    {
                        // Any message returned here is shown as a yes/no question; answering
                        // anything but Yes aborts before anything is written.
                        string msg = minEntry.GetErrorMsg(1, null);
                        if(!string.IsNullOrEmpty(msg))
                        {
                            FinancialStatusHelper.ValidateCreditLimit(new ValidationResult(), minEntry.ActivityRef, true);
                            if (JCMsgBox.ShowYesNo(msg, MessageBoxYesNoAction.Ask, "", System.Windows.MessageBoxImage.Question) != MessageBoxResult.Yes)
                                return false;
                        }
                    }
                    else
                    {
                        FinancialStatusHelper.ValidateCreditLimit(new ValidationResult(), minEntry.ActivityRef, true);
                        ShowSaveErrorMsg(Status.StatusError);
                        return false;
                    }

                    // The outer status is assigned inside the lambda, so after Transaction returns
                    // it holds either Ok or the first failing status.
                    status = Status.Ok;
                    // All per-day entries are saved in one transaction. The first non-Ok status
                    // stops the loop over all weeks and is the status returned.
                    Context.Storage.Transaction(() =>
                    {
                        foreach (var weekModel in MultiEntries)
                        {
                            foreach (var model in weekModel.Entries)
                            {
                                // The same filter as the validation query above, so the entries
                                // written are exactly the days that were checked.
                                if (model.Selected && model.Amount > 0)
                                {
                                    TimeEntryModel entry = new TimeEntryModel(new ActivityTime(Context));
                                    // Each day's entry takes its date from the day row and
                                    // everything else, including actor and matter, from the
                                    // template.
                                    entry.InitializeNewEntry(model.Date, TimeEntry.ActorId, TimeEntry.MatterId);
                                    entry.DefinitionId = TimeEntry.DefinitionId;
                                    entry.Description = TimeEntry.Description;
                                    entry.FeeId = TimeEntry.FeeId;
                                    entry.UnitPrice = TimeEntry.UnitPrice;
                                    entry.Note = TimeEntry.Note;
                                    if (TimeEntry.IsOutlay == true)
                                        entry.Quantity = model.Amount;
                                    else
                                        entry.ElapsedTime = model.Amount;
                                    status = entry.Save();
                                    if (status != Status.Ok)
                                        return status;
                                }
                            }
                        }
                        return status;
                    });

                    if (status != Status.Ok)
                    {
                        ShowSaveErrorMsg(Status.StatusError);
                        return false;
                    }
                    else
                    {
                        if (saveAndContinue)
                        {
                            if (OnSaveAndContinue != null)
                                OnSaveAndContinue(this, null);
                        }
                        else
                        {
                            if (OnSave != null)
                                OnSave(this, null);
                        }
                    }
                }
                else
                {
                    ShowSaveErrorMsg(Status.StatusError);
                    return false;
                }
            }
            else
            {
                // If the model is invalid, the warning prompt is skipped and the status returned
                // by Model.Save decides the outcome.
                TimeEntry.InitializeSave();
                if (Model.IsValid())
                {
                    string warning = Model.GetErrorMsg(1, null);
                    if (!string.IsNullOrEmpty(warning))
                    {
                        FinancialStatusHelper.ValidateCreditLimit(new ValidationResult(), TimeEntry.ActivityRef, true);
                        if (JCMsgBox.ShowYesNo(warning, MessageBoxYesNoAction.Ask, "", System.Windows.MessageBoxImage.Question) != MessageBoxResult.Yes)
                            return false;
                    }
                }
                status = Model.Save();
                if (status != Status.Ok)
                {
                    FinancialStatusHelper.ValidateCreditLimit(new ValidationResult(), TimeEntry.ActivityRef, true);
                    ShowSaveErrorMsg(status);
                    return false;
                }
                else
                {
                    if (saveAndContinue)
                    {
                        if (OnSaveAndContinue != null)
                            OnSaveAndContinue(this, TimeEntry);
                    }
                    else
                    {
                        if (OnSave != null)
                            OnSave(this, TimeEntry);
                    }
                }
            }
            // The fresh entry keeps the actor and matter, so save-and-continue starts with the
            // same employee and matter.
            InitializeNewEntry();
            return true;
        }

        /// <summary>
        /// StatusError shows the model's validation messages, other non-Ok statuses show their
        /// status text, and Ok shows nothing. In every case, if the current user may not enter
        /// time, the container is then closed.
        /// </summary>
        protected override void ShowSaveErrorMsg(Status status)
        {
            if (status != Status.Ok)
            {
                if (status == Status.StatusError)
                {
                    JCMsgBox.ShowError(UIStrings.ErrInvalidData + Environment.NewLine + Model.GetErrorMsg(0, null));
                }
                else
                {
                    string strStatus = CoreStringsHelper.GetStatusString(status);
                    JCMsgBox.ShowError(String.Format(UIStrings.ErrSaveStatus, strStatus));
                }
            }

            if (!TimeEntry.IsCurrentUserAllowedTimeEntries())
            {
                m_SupressDirtyNotification = true;
                ContainerManager.CloseContainer(false);
            }
        }

        protected override void ExecuteCancelCommand(object parameter)
        {
            // The entry is reset, keeping actor and matter, before the listeners hear of the
            // cancel.
            InitializeNewEntry();
            if (OnCancel != null)
                OnCancel(this, null);
        }

        /// <summary>
        /// Runs only in multi-date mode. It counts fee impositions for the entry's matter and
        /// employee, restricted by a date filter built from the earliest and latest selected day,
        /// and warns when more than one matches.
        /// </summary>
        private void ShowFeeImpositionWarning()
        {
            if (IsMultiDate)
            {
                var matterId = TimeEntry.MatterId;
                var employeeId = TimeEntry.EmployeeId;
                var min = SelectedDates.Min();
                var max = SelectedDates.Max();

                var feeImpoCollection = new FeeImpositionCollection(Context);
                var crit = new Criteria();
                crit.Add(new Criterion(MatterEntity.FeeImposition, FeeImpositionAttributes.MatterId, matterId), Criteria.LogicalOperartors.AND);
                crit.Add(new Criterion(MatterEntity.FeeImposition, FeeImpositionAttributes.EmployeeId, employeeId), Criteria.LogicalOperartors.AND);
                var dateFilter = new MultiDateRangeFilter("", "", MatterEntity.FeeImposition, LifetimeAttributes.START_DATE, LifetimeAttributes.END_DATE);
                dateFilter.Min = min;
                dateFilter.Max = max;
                crit.Add(dateFilter.ToCriteria(), Criteria.LogicalOperartors.AND);

                if (feeImpoCollection.QueryCount(crit) > 1)
                    JCMsgBox.ShowWarning(CoreStrings.WarnTimesheetFeeImpositionConflict, BUIStrings.TimeEntryManagementTitle);
            }
        }

        /// <summary>
        /// Null whenever the current model is not a TimeEntryModel, including before the first
        /// model is set.
        /// </summary>
        protected TimeEntryModel TimeEntry { get { return Model as TimeEntryModel; } }

        private void InitializeNewEntry()
        {
            // Both stay null on the first call from a constructor, when there is no entry yet to
            // copy from.
            int? actorId = null;
            int? matterId = null;
            if (TimeEntry != null)
            {
                actorId = TimeEntry.ActorId;
                matterId = TimeEntry.MatterId;
            }

            TimeEntryModel model = new TimeEntryModel(new ActivityTime(Context));
            model.InitializeNewEntry(CurrentTime, actorId, matterId);

            // The tracker is cleared after the defaults are filled in, so it starts from the new
            // entry's initial state.
            model.Data.Tracker.Clear();
            
            Model = model;

            // If the control already exists, it is told to begin input on the new entry.
            if (ControlView != null && ControlView is QuickTimeEntryControl)
                (ControlView as QuickTimeEntryControl).StartInput();
        }

        private void UpdateNewEntryTime()
        {
            TimeEntry.UpdateNewEntryTime(CurrentTime);
        }

        private DateTime GetFirstDayOfWeekFromDate(DateTime date)
        {
            // The offset is measured back to the culture's first day of the week. For example,
            // with Monday first and a Tuesday date, 1 - 2 = -1, which steps back one day to
            // Monday.
            int offset = Context.Culture.DateTimeFormat.FirstDayOfWeek - date.DayOfWeek;

            // A positive offset means the first day comes later in the enum than the date's day.
            // For example, Monday first and a Sunday date give 1 - 0 = 1, which becomes -6 and so
            // points to the previous Monday.
            if (offset > 0)
                offset -= 7;

            return date.AddDays(offset);
        }

        public ICommand SearchMatterCommand
        {
            get
            {
                // The search variants pass removeRefOnEmpty as true, so an empty search clears the
                // reference; the list variants always perform the lookup.
                if (m_SearchMatterCommand == null)
                    m_SearchMatterCommand = new RelayCommand((x) => SetMatter(x as JCObjectDependancySelectionControl.CommandParameter));
                return m_SearchMatterCommand;
            }
        }

        public ICommand ListMatterCommand
        {
            get
            {
                if (m_ListMatterCommand == null)
                    m_ListMatterCommand = new RelayCommand((x) => SetMatter(x as JCObjectDependancySelectionControl.CommandParameter, false));
                return m_ListMatterCommand;
            }
        }

        public ICommand SearchEmployeeCommand
        {
            get
            {
                if (m_SearchEmployeeCommand == null)
                    m_SearchEmployeeCommand = new RelayCommand((x) => SetEmployee(x as JCObjectDependancySelectionControl.CommandParameter));
                return m_SearchEmployeeCommand;
            }
        }

        public ICommand ListEmployeeCommand
        {
            get
            {
                if (m_ListEmployeeCommand == null)
                    m_ListEmployeeCommand = new RelayCommand((x) => SetEmployee(x as JCObjectDependancySelectionControl.CommandParameter, false));
                return m_ListEmployeeCommand;
            }
        }

        public ICommand AddNoteCommand
        {
            get
            {
                if (m_AddNoteCommand == null)
                    m_AddNoteCommand = new RelayCommand((x) => AddNote(), (x) => !IsModeConsultationOnly);
                return m_AddNoteCommand;
            }
        }

        public ICommand SetCurrentDateToTodayCommand
        {
            get
            {
                if (m_SetCurrentDateToTodayCommand == null)
                    m_SetCurrentDateToTodayCommand = new RelayCommand((x) => SetCurrentDateToToday());
                return m_SetCurrentDateToTodayCommand;
            }
        }
        
        private void SetCurrentDateToToday()
        {
            // Midnight today; the CurrentTime setter pushes the new day into the entry and
            // refreshes the date display.
            CurrentTime = DateTime.Now.Date;
        }

        void SetMatter(JCObjectDependancySelectionControl.CommandParameter param, bool removeRefOnEmpty = true)
        {
            var searchExpression = param.SearchString;
            // An empty search from the search command clears the matter to 0. Otherwise the
            // closest matter number is looked up; no match leaves the current matter unchanged,
            // and a match is assigned only when it differs.
            if (!string.IsNullOrEmpty(searchExpression) || !removeRefOnEmpty)
            {
                var matter = MatterHelper.LookForSimilarMatterNumber(Context, searchExpression, true, null, false, true);
                if (matter != null && TimeEntry.MatterId != matter.Id)
                    TimeEntry.MatterId = matter.Id;
            }
            else
                TimeEntry.MatterId = 0;
        }

        void SetEmployee(JCObjectDependancySelectionControl.CommandParameter param, bool removeRefOnEmpty = true)
        {
            var searchExpression = param.SearchString;
            // Same rule as SetMatter, but the lookup also takes CurrentUserViewType into account,
            // and an empty search clears the actor to 0.
            if (!string.IsNullOrEmpty(searchExpression) || !removeRefOnEmpty)
            {
                int? id = EmployeeHelper.SelectEmployeeFromTimeSheet(searchExpression, CurrentUserViewType, Context, true);
                if (id != null && TimeEntry.ActorId != id.Value)
                    TimeEntry.ActorId = id.Value;
            }
            else
                TimeEntry.ActorId = 0;
        }

        void AddNote()
        {
            string note = TimeEntry.Note;
            // The note is edited as a copy through ref and written back only when the dialog
            // returns true, so a cancelled dialog leaves the entry unchanged.
            if (OBVATO.Core.UI.JCInputDialog.AskInput(ref note, UIStrings.NoteText, BUIStrings.AddNoteLinkedToTimeEntry, null, null, null, CSRHandler))
                TimeEntry.Note = note;
        }
    }
}
