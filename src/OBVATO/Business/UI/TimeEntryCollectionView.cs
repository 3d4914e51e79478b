/*
 * Backs a time-sheet window that lists TimeEntryModel rows for the selected dates and employee
 * view type. Users can edit rows in place, add entries through an embedded quick-entry view,
 * delete rows, save or discard pending edits, and export or report on the filtered rows. In-place
 * edits only mark the view dirty; a save then walks every dirty entry inside one storage
 * transaction and reloads. A change of dates or view type, a cancel and a successful save all go
 * through ReloadCollection, which fills a fresh collection on a background task and swaps it in on
 * the UI thread. CurrentTime, SelectedDates and the view type are pushed to the
 * QuickTimeEntryView, whose CurrentTime and MatterId changes flow back here, and footer totals
 * follow collection, item and filter changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

using OBVATO.Business.Model;

using OBVATO.Business;
using OBVATO.Business.UI;
using OBVATO.Business.UI.ValriRio;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.FileSharing;
using OBVATO.Core.Map;
using OBVATO.Core.PersonsAndOrganizations;
using OBVATO.Core.Storage;
using OBVATO.Core.UI;
using OBVATO.Core.UI.Behaviors;
using OBVATO.Core.UI.Model.Filters;
using OBVATO.Core.Utils;
using OBVATO.Core.Validation;
using OBVATO.FileSharing.Client;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Helpers;
using OBVATO.Reporting;
using OBVATO.Reporting.Builder;
using OBVATO.Reporting.UI;
using OBVATO.Core.BusinessConnect;
using OBVATO.Core.DocGenerator.Cpi;
using OBVATO.DataImporter;
using OBVATO.Core.SOQUIJ;
using OBVATO.Licensing;
using OBVATO.Core.GoogleCalendar;
using OBVATO.DataContracts;
using OBVATO.Core.DocGenerator.Intl;
using OBVATO.Core.Conflict;
using OBVATO.ConflictModule;
using OBVATO.Core.Licensing;
using OBVATO.ConflictClient;
using OBVATO.Core.Incorporation;
using OBVATO.Licensing.UI;
using OBVATO.SYRANOR;
using OBVATO.ImportExport;
using OBVATO.Classes;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// Collection of TimeEntryModel objects
    /// </summary>
    public class TimeEntryCollectionView :
        BusinessObjectCollectionView
    {
        /// <summary>
        /// Starts over an empty ObservableItemCollection; rows only arrive through
        /// ReloadCollection. The custom filters are registered in this order, and CurrentTime is
        /// set near the end so the lazily created QuickTimeEntryView starts on today's date.
        /// </summary>
        public TimeEntryCollectionView(Context context = null, JCContainerManager containerManager = null)
            : base(new ObservableItemCollection<TimeEntryModel>(), context, containerManager)
        {
            CanEditPivotColumn = true;
            ModelUniqueTag = "TimeEntryCollectionView";

            // The bureau filter is added only when both the licence check and the bureau check
            // report multi-bureau; it takes InfoBureauId as the value, and its second delegate
            // yields InfoBureauIdentifiant.
            if (BTLicensing.GetIsMultiBureau(Context) && BTInfoBureau.IsMultiBureau(Context))
            {
                CustomFilters.Add(new JCDelegateFilter(CoreStrings.BureauTitle,
                    (object x) => ((TimeEntryModel)x).InfoBureauId,
                    (object x, string y) => ((TimeEntryModel)x).InfoBureauIdentifiant)
                { NameFunc = () => CoreStrings.BureauTitle });
            }

            CustomFilters.Add(new JCDelegateFilter(BUIStrings.ActivityDefCode,
                (object x) =>
                {
                    TimeEntryModel tempObj = x.CastTo<TimeEntryModel>();
                    var code = string.Empty;
                    // Entries whose definition is not flagged DefinitionAppearOnFilterList yield
                    // an empty code, which ExcludeEmptyItem is set to leave out of this filter.
                    if (tempObj.DefinitionAppearOnFilterList)
                        code = tempObj.DefinitionCode;
                    return code;
                })
            { ExcludeEmptyItem = true, NameFunc = () => BUIStrings.ActivityDefCode });

            CustomFilters.Add(new JCPropertyFilter
            {
                Name = BUIStrings.ActivityFee,
                Property = typeof(TimeEntryModel).GetProperty("FeeCode"),
                NameFunc = () => BUIStrings.ActivityFee
            });

            // Billable is a bool, so a boolean-to-string converter turns it into text the filter
            // can list.
            CustomFilters.Add(new JCPropertyFilter
            {
                Name = BUIStrings.ActivityDefFacturable,
                Property = typeof(TimeEntryModel).GetProperty("Billable"),
                Converter = new JCBooleanToStringConverter(),
                NameFunc = () => BUIStrings.ActivityDefFacturable
            });

            CustomFilters.Add(new JCDelegateFilter(BUIStrings.ActivityDefHonoraire,
                (object x) =>
                {
                    TimeEntryModel tempObj = x.CastTo<TimeEntryModel>();
                    // Entries that are not outlays map to BtnYes and outlays map to BtnNo; the
                    // single value is wrapped in a one-item list.
                    return new List<string> { !tempObj.IsOutlay ? UIStrings.BtnYes : UIStrings.BtnNo };
                })
            { NameFunc = () => BUIStrings.ActivityDefHonoraire });

            CustomFilters.Add(new JCDelegateFilter(BUIStrings.TxtJudicial,
                (object x) =>
                {
                    TimeEntryModel tempObj = x.CastTo<TimeEntryModel>();
                    // Same Yes/No shape as the previous filter, but driven by IsLegalFees.
                    return new List<string> { tempObj.IsLegalFees ? UIStrings.BtnYes : UIStrings.BtnNo };
                })
            { NameFunc = () => BUIStrings.TxtJudicial });


            // One classification filter per classification definition of Matter; each entry is
            // classified through its MatterId, so entries on the same matter always land in the
            // same groups.
            foreach (var clasDef in BTClassification.GetClassificationDef(Context, typeof(Matter)))
            {

                CustomFilters.Add(new JCClassificationFilter(clasDef,
                            (object x) => x.CastTo<TimeEntryModel>().MatterId,
                            typeof(Matter)));
            }

            CustomFilters.Add(new JCPropertyFilter
            {
                Name = BUIStrings.EmployeesTxt,
                Property = typeof(TimeEntryModel).GetProperty("ActorName"),
                NameFunc = () => BUIStrings.EmployeesTxt
            });

            // The CurrentTime setter assigns m_CurrentTime before it first reads QuickTimeEntry,
            // so the quick-entry view is created with today's date rather than DateTime.MinValue.
            CurrentTime = DateTime.Today;

            m_CSRHandler = new ValriRio.CSRHandler(Context);
        }

        /// <summary>
        /// Built in the constructor from Context and exposed read-only through CSRHandler.
        /// </summary>
        private ICSRHandler m_CSRHandler; 

        #region Properties

        /// <summary>
        /// Set to true by OnCollectionItemModified when an edited entry reports IsDirty, and
        /// cleared by a finished reload or a successful save. It gates SaveCommand and
        /// CancelCommand and triggers the prompt in window_Closing.
        /// </summary>
        public bool IsDirty
        {
            get
            {
                return m_IsDirty;
            }

            set
            {
                if (m_IsDirty != value)
                {
                    m_IsDirty = value;
                    NotifyPropertyChanged("Dirty");
                }
            }
        }

        public IList<DateTime> SelectedDates
        {
            get
            {
                return m_SelectedDates;
            }

            set
            {
                // Order is ignored. The list counts as changed when exactly one side is null, when
                // the counts differ, or when some old date is missing from the new list. Replacing
                // days A,B with B,A does nothing, while A,B to A,C reloads.
                if ((m_SelectedDates == null) != (value == null)
                    || m_SelectedDates != null && (m_SelectedDates.Count != value.Count || m_SelectedDates.Except(value).Any()))
                {
                    m_SelectedDates = value;
                    // The quick-entry view gets the new dates before the reload starts. The
                    // IsMultiDate notification lets the NotifyPropertyChanged override enable or
                    // disable the chronometer.
                    QuickTimeEntry.SelectedDates = value;
                    ReloadCollection();
                    NotifyPropertyChanged("SelectedDates");
                    NotifyPropertyChanged("IsMultiDate");
                }
            }
        }

        public bool IsMultiDate
        {
            // True only for two or more dates; null or a single date means single-date mode, which
            // both report commands and the chronometer depend on.
            get { return SelectedDates != null && SelectedDates.Count > 1; }
        }

        public DateTime CurrentTime
        {
            get
            {
                return m_CurrentTime;
            }

            set
            {
                // The equality guard also ends the round trip with QuickTimeEntryView: if setting
                // its CurrentTime raises a CurrentTime change, m_QuickTimeEntry_PropertyChanged
                // writes the same value back and returns here.
                if (m_CurrentTime != value)
                {
                    m_CurrentTime = value;
                    QuickTimeEntry.CurrentTime = value;
                    NotifyPropertyChanged("CurrentTime");
                }
            }
        }

        public EmployeeViewType UserViewType
        {
            get
            {
                return m_UserViewType;
            }

            set
            {
                // A different view type is passed to the quick-entry view and the rows are
                // reloaded for it; assigning the current value does nothing.
                if (m_UserViewType != value)
                {
                    m_UserViewType = value;
                    QuickTimeEntry.CurrentUserViewType = value;
                    ReloadCollection();
                    NotifyPropertyChanged("UserViewType");
                }
            }
        }

        public List<EmployeeViewType> UserViewTypes
        {
            get
            {
                // Read from BTUserLogin on first access and cached for the life of this view.
                if (m_UserViewTypes == null)
                {
                    m_UserViewTypes = BTUserLogin.GetTimeSheetViewType(Context).ToList();
                }
                return m_UserViewTypes;
            }
        }

        public QuickTimeEntryView QuickTimeEntry
        {
            get
            {
                // Created on first access with the current date, and the handlers are attached
                // only here, so each instance subscribes once. OnSave reports the saved entry, or
                // null, to m_QuickTimeEntry_TimeEntryAdded.
                if (m_QuickTimeEntry == null)
                {
                    m_QuickTimeEntry = new QuickTimeEntryView(CurrentTime, Context, null);
                    m_QuickTimeEntry.PropertyChanged += m_QuickTimeEntry_PropertyChanged;
                    m_QuickTimeEntry.OnSave += m_QuickTimeEntry_TimeEntryAdded;
                }

                return m_QuickTimeEntry;
            }
        }

        private void m_QuickTimeEntry_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A date picked in the quick-entry view becomes this view's CurrentTime; the early
            // return skips the matter check for that event.
            if (e.PropertyName == "CurrentTime" && sender is QuickTimeEntryView)
            {
                this.CurrentTime = (sender as QuickTimeEntryView).CurrentTime;
                return;
            }

            // A matter change in the quick entry is acted on only after the calculator has been
            // opened through CalculatorCommand; until then m_Calculator is null and the event is
            // ignored.
            if (e.PropertyName == "MatterId"
                && sender is QuickTimeEntryView
                && m_Calculator != null)
            {
                var view = sender as QuickTimeEntryView;
                if (view != null && view.GetTimeEntry() != null)
                {
                    var timeEntry = view.GetTimeEntry();
                    // A MatterId of 0 is skipped and leaves the calculator's division as it is.
                    if (timeEntry.MatterId != 0)
                    {
                        m_Calculator.Calculator.SetInitialDivisionFromMatter(Singleton<MatterCreator>.Instance.Create(timeEntry.MatterId, Context));
                    }
                }
            }
        }

        /// <summary>
        /// Every total reads CollectionView, so it covers only rows that pass the current filters,
        /// and each getter enumerates the whole view. TotalTime sums ElapsedTime of non-outlay
        /// entries only: fee entries of 1.5 and 0.25 plus an outlay with ElapsedTime 1 give 1.75.
        /// </summary>
        public decimal TotalTime
        {
            get
            {
                if (CollectionView != null)
                {
                    return CollectionView.Cast<TimeEntryModel>().Where(x => !x.IsOutlay).Sum(x => x.ElapsedTime);
                }
                return decimal.Zero;
            }
        }

        /// <summary>
        /// Sums TotalValue over every visible entry, outlays and fees alike, so it equals the sum
        /// of the four outlay and fee totals that follow.
        /// </summary>
        public decimal TotalAmount
        {
            get
            {
                if (CollectionView != null)
                {
                    return CollectionView.Cast<TimeEntryModel>().Sum(x => x.TotalValue);
                }
                return decimal.Zero;
            }
        }

        /// <summary>
        /// This getter and the next three split the visible rows by IsOutlay and Billable into four
        /// disjoint groups; each entry counts in exactly one of them.
        /// </summary>
        public decimal TotalOutlayBillableAmount
        {
            get
            {
                if (CollectionView != null)
                {
                    return CollectionView.Cast<TimeEntryModel>().Where(x => x.IsOutlay && x.Billable).Sum(x => x.TotalValue);
                }
                return decimal.Zero;
            }
        }

        public decimal TotalOutlayNonBillableAmount
        {
            get
            {
                if (CollectionView != null)
                {
                    return CollectionView.Cast<TimeEntryModel>().Where(x => x.IsOutlay && !x.Billable).Sum(x => x.TotalValue);
                }
                return decimal.Zero;
            }
        }

        public decimal TotalFeesBillableAmount
        {
            get
            {
                if (CollectionView != null)
                {
                    return CollectionView.Cast<TimeEntryModel>().Where(x => !x.IsOutlay && x.Billable).Sum(x => x.TotalValue);
                }
                return decimal.Zero;
            }
        }

        public decimal TotalFeesNonBillableAmount
        {
            get
            {
                if (CollectionView != null)
                {
                    return CollectionView.Cast<TimeEntryModel>().Where(x => !x.IsOutlay && !x.Billable).Sum(x => x.TotalValue);
                }
                return decimal.Zero;
            }
        }

        /// <summary>
        /// Sums ElapsedTime, not TotalValue, over visible billable entries, outlays included.
        /// </summary>
        public decimal TotalBillableAmount
        {
            get
            {
                if (CollectionView != null)
                {
                    return CollectionView.Cast<TimeEntryModel>().Where(x => x.Billable).Sum(x => x.ElapsedTime);
                }
                return decimal.Zero;
            }
        }

        /// <summary>
        /// Counterpart of TotalBillableAmount for non-billable entries; the two add up to the
        /// ElapsedTime of every visible row.
        /// </summary>
        public decimal TotalNonBillableAmount
        {
            get
            {
                if (CollectionView != null)
                {
                    return CollectionView.Cast<TimeEntryModel>().Where(x => !x.Billable).Sum(x => x.ElapsedTime);
                }
                return decimal.Zero;
            }
        }

        public OBVATO.Core.UI.Behaviors.ICSRHandler CSRHandler
        {
            get
            {
                return m_CSRHandler;
            }
        }

        public bool CanShowFees
        {
            get
            {
                // Asks PermissionManager for a fixed feature id at access level 1 in this Context,
                // again on every read.
                return Singleton<PermissionManager>.Instance.HasAccess(-1345, 1, Context);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Shows the time-sheet window non-modally and keeps at most one per context. The window is
        /// stored in the current context under a fixed key, so a later call restores and activates
        /// it and returns false; only the call that creates it returns true.
        /// </summary>
        public bool ShowDialog()
        {
            // PréFormatage de quelques infos sur la fenêtre
            Title = BUIStrings.TimeEntryManagementTitle;

            string wndId = "TimeEntryCollectionViewWnd";
            JCCoreWindow wnd = null;
            if (!string.IsNullOrEmpty(wndId))
            {
                wnd = Singleton<Contexts>.Instance.CurrentContext[wndId] as JCEmptyWindow;
            }

            if (wnd == null)
            {
                wnd = new JCEmptyWindow();
                wnd.JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["TimeSheetIcon"] as Style;
                if (!string.IsNullOrEmpty(wndId))
                {
                    Singleton<Contexts>.Instance.CurrentContext[wndId] = wnd;
                }
                ContainerManager.ShowNonModal(wnd, Title, ControlView, this);
                wnd.Closing += window_Closing;
                // On close, pivot settings are saved, the context slot is cleared so the next
                // ShowDialog builds a new window, and ControlView is released.
                wnd.Closed += (x, y) =>
                {
                    // Sauvegarde des préférences du pivot
                    SavePivotSettings();

                    if (!string.IsNullOrEmpty(wndId))
                    {
                        Singleton<Contexts>.Instance.CurrentContext[wndId] = null;
                    }
                    ControlView = null;
                };
                return true;
            }
            else
            {
                // A minimized window is restored to normal before it is activated.
                if (wnd.WindowState == WindowState.Minimized)
                {
                    wnd.WindowState = WindowState.Normal;
                }
                wnd.Activate();
                return false;
            }
        }

        /// <summary>
        /// Decides whether the window may close. With unsaved changes the user picks Yes to save,
        /// No to discard through the cancel command, or Cancel to stay open. Without changes the
        /// handler unhooks itself from that window.
        /// </summary>
        protected void window_Closing(object sender, CancelEventArgs e)
        {
            if (IsDirty)
            {
                if (sender is System.Windows.Window)
                {
                    (sender as System.Windows.Window).Activate();
                }

                MessageBoxResult result = JCMsgBox.ShowYesNoCancel(UIStrings.TxtConfirmChanges);
                if (result == MessageBoxResult.Yes)
                {
                    // The close is cancelled if saving is not allowed, for instance while a reload
                    // is still running, or if the save returns false.
                    if (!CanExecuteSaveCommand(null) || !ExecuteSaveCommand(null))
                    {
                        e.Cancel = true;
                    }
                }
                else if (result == MessageBoxResult.No)
                {
                    // If the cancel command cannot run, here only because a reload is in progress,
                    // nothing is reloaded and the window still closes.
                    if (CanExecuteCancelCommand(null))
                    {
                        ExecuteCancelCommand(null);
                    }
                }
                else
                {
                    e.Cancel = true;
                }
            }
            else
            {
                var device = sender as System.Windows.Window;
                if (device != null)
                {
                    device.Closing -= window_Closing;
                }
            }
        }

        /// <summary>
        /// The Loaded hook does the setup that needs the visual tree: wiring the quick-entry
        /// control, loading rows and loading pivot settings.
        /// </summary>
        protected override FrameworkElement GetDefaultControl()
        {
            TimeEntryCollectionControl control = new TimeEntryCollectionControl { DataContext = this };
            control.Loaded += control_Loaded;
            return control;
        }

        /// <summary>
        /// Keeps fee rows and outlay rows apart. Time entries use their own Id with an H_ prefix
        /// and outlays use their activity's Id with D_, so entry 42 becomes H_42 and an outlay on
        /// activity 42 becomes D_42 without clashing. Expects a TimeEntryModel.
        /// </summary>
        protected override object GetId(object item)
        {
            TimeEntryModel timeEntry = item as TimeEntryModel;
            if (!timeEntry.IsOutlay)
            {
                return ("H_" + timeEntry.Id.ToString());
            }
            else
            {

                return ("D_" + timeEntry.ActivityRef.Id.ToString());
            }
        }

        /// <summary>
        /// With CloseOnSelect the container is closed to return the selection; otherwise the
        /// entry's activity is opened in the activity editor.
        /// </summary>
        protected override void ExecuteOpenItem(object parameter)
        {
            if (SelectedItem != null)
            {
                if (CloseOnSelect)
                {
                    ContainerManager.CloseContainer(true);
                }
                else
                {
                    TimeEntryModel entry = SelectedItem as TimeEntryModel;

                    // The flag is reset and the notifier handler registered only around the
                    // EditActivity call, so only ActivityTime or Activity changes announced during
                    // that call set it; removing the handler right after keeps later notifications
                    // from counting.
                    m_ExternalTimeEntryChanged = false;
                    DataObjectNotifier.AddHandler(DataObjectNotifier_DataObjectChanged);
                    EventHelper.EditActivity(entry.ActivityRef.Id, Context, false);
                    DataObjectNotifier.RemoveHandler(DataObjectNotifier_DataObjectChanged);

                    // Si le temps été modifié dans l'objet Activity (la définition ne peut pas être modifiée), recharger la collection
                    if (m_ExternalTimeEntryChanged)
                    {
                        ReloadCollection();
                    }
                }
            }
        }

        private bool m_ExternalTimeEntryChanged; // Flag pour spécifier qu'un temps a été modifié à l'externe -> On doit recharger
        /// <summary>
        /// Any ActivityTime or Activity change sets the flag, whichever record it concerns; other
        /// data object types are ignored.
        /// </summary>
        private void DataObjectNotifier_DataObjectChanged(object sender, DataObjectChangedEventArgs e)
        {
            if (e.Data is ActivityTime || e.Data is Activity)
            {
                m_ExternalTimeEntryChanged = true;
            }
        }

        /// <summary>
        /// Deletion takes effect at once, outside the save transaction. After the user confirms,
        /// edit rights and the activity limit date are checked, the entry is deleted, and on Ok the
        /// row is removed from the collection.
        /// </summary>
        protected override void ExecuteDeleteItem(object parameter)
        {
            if (JCMsgBox.ShowYesNo(UIStrings.TxtDeleteConfirm, MessageBoxYesNoAction.No) == MessageBoxResult.Yes)
            {
                TimeEntryModel timeEntryChanged = SelectedItem as TimeEntryModel;

                Activity toRemove = timeEntryChanged.ActivityRef;

                string errorMsg;
                // CanEditActivity fills errorMsg when it refuses, and that message is shown before
                // the delete is dropped.
                if (!BTActivity.CanEditActivity(toRemove, out errorMsg, true, true))
                {
                    JCMsgBox.ShowError(errorMsg);
                    return;
                }

                // For a billable definition whose TecDate is not after the activity limit date,
                // the warning showing both dates must be acknowledged with OK; any other answer
                // drops the delete.
                if (!BTActivity.IsAfterActivityLimitDate(toRemove.TecDate, Context) 
                    && toRemove.Definition != null
                    && toRemove.Definition.IsFacturable)
                {
                    if (JCMsgBox.ShowWarning(string.Format(CoreStrings.ActivityTECLimitWarning,
                                                           BTActivity.GetActivityLimitDate(Context).GetValueOrDefault().ToString(Context.ApplicationSettings.DateFormat),
                                                           toRemove.TecDate.GetValueOrDefault().ToString(Context.ApplicationSettings.DateFormat)))
                        != MessageBoxResult.OK)
                    {
                        return;
                    }
                }

                // Only a Status.Ok delete removes the row; any other status is shown and the row
                // stays in place.
                var status = timeEntryChanged.Delete();
                if (status == Status.Ok)
                {
                    ExecuteRemoveItem(parameter);
                }
                else
                {
                    JCMsgBox.ShowError(string.Format(UIStrings.ErrDeleteStatus, status.GetStatusString()));
                }
            }
        }

        protected override bool CanExecuteDeleteItem(object parameter)
        {
            // Deletion needs a selected TimeEntryModel and access level 4 on the time-sheet
            // feature.
            return SelectedItem != null && SelectedItem is TimeEntryModel && Singleton<PermissionManager>.Instance.HasAccess(FeatureIds.ActivitiesTimeSheetFeature, 4, Context);
        }

        private void control_Loaded(object sender, RoutedEventArgs e)
        {
            // Finds the QuickTimeEntryControl inside ControlView and hands it to the quick-entry
            // view, then loads rows. Pivot settings below are reloaded whether or not this branch
            // ran.
            if (sender is TimeEntryCollectionControl && QuickTimeEntry != null)
            {
                QuickTimeEntry.ControlView = ControlView.GetVisualChild<QuickTimeEntryControl>();
                ReloadCollection();
            }
            // Chargement des préférences du pivot
            PivotSettings = null;
            LoadPivotSettings();
        }

        /// <summary>
        /// Any add, remove or replace refreshes every binding, the footer totals included.
        /// </summary>
        protected override void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            base.OnCollectionChanged(sender, e);
            RefreshFooterTotals();
        }

        protected override void OnCollectionItemModified(object sender, CollectionItemModifiedEventArgs e)
        {
            base.OnCollectionItemModified(sender, e);

            // This only ever raises IsDirty; it is not set back to false here even if the item
            // later stops being dirty.
            if (((TimeEntryModel)e.ModifiedItem).IsDirty)
            {
                IsDirty = true;
            }

            // An ElapsedTime or IsOutlay change raises only TotalTime, while a TotalValue change
            // refreshes every binding.
            if (e.PropertyName == "ElapsedTime" || e.PropertyName == "IsOutlay")
            {
                NotifyPropertyChanged("TotalTime");
            }
            else if (e.PropertyName == "TotalValue")
            {
                RefreshFooterTotals();
            }
        }

        /// <summary>
        /// A filter change alters which rows CollectionView exposes, so totals are refreshed after
        /// the base class has applied it.
        /// </summary>
        protected override void m_CustomFilters_FilterChanged(object sender, EventArgs e)
        {
            base.m_CustomFilters_FilterChanged(sender, e);

            RefreshFooterTotals();
        }

        /// <summary>
        /// Built once: the export button helper runs first, then the reports menu holding both
        /// report commands, then the chronometer if the user has access level 3 on the time-sheet
        /// feature.
        /// </summary>
        public override ObservableCollection<IJCExecutableItem> LeftToolbarItems
        {
            get
            {
                if (m_LeftToolbarItems == null)
                {
                    m_LeftToolbarItems = new ObservableCollection<IJCExecutableItem>();

                    AddExportToExcelToolbarButton();

                    // Rapports
                    m_LeftToolbarItems.Add(new JCReportsItemModel(SendToReportCommand, ActivityListReportCommand));
                    if (Singleton<PermissionManager>.Instance.HasAccess(FeatureIds.ActivitiesTimeSheetFeature, 3, Context))
                    {
                        m_LeftToolbarItems.Add(Chronometer);
                    }
                }

                return m_LeftToolbarItems;
            }
        }

        public override ObservableCollection<IJCExecutableItem> RightToolbarItems
        {
            get
            {
                if (m_RightToolbarItems == null)
                {
                    m_RightToolbarItems = new ObservableCollection<IJCExecutableItem>();
                    // Single calculator button, styled from the shared CalculatorButton resource
                    // and bound to CalculatorCommand.
                    m_RightToolbarItems.Add(new JCStandardToolbarItemModel(Singleton<JCCoreResource>.Instance.Dictionary["CalculatorButton"] as Style, CalculatorCommand, BUIStrings.Calculator));
                }

                return m_RightToolbarItems;
            }
        }

        /// <summary>
        /// Created on first access and enabled only in single-date mode; NotifyPropertyChanged
        /// keeps IsEnabled in step whenever IsMultiDate is raised.
        /// </summary>
        public JCChronometerView Chronometer
        {
            get
            {
                if (m_Chronometer == null)
                {
                    m_Chronometer = new JCChronometerView();
                    m_Chronometer.IsEnabled = !IsMultiDate;
                    m_Chronometer.PropertyChanged += m_Chronometer_PropertyChanged;
                }

                return m_Chronometer;
            }
        }

        /// <summary>
        /// On a Time change with no row selected, the quick-entry view is asked for its time entry;
        /// with a row selected nothing happens.
        /// </summary>
        private void m_Chronometer_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Time")
            {
                var selectedItem = SelectedItem != null ? (TimeEntryModel)SelectedItem : null;

                if (selectedItem == null)
                {
                    QuickTimeEntry.GetTimeEntry();
                }
            }
        }

        /// <summary>
        /// Adds side effects to notification: clearing the selection makes the quick-entry view
        /// produce its time entry, and IsMultiDate toggles the chronometer. A null name, as sent by
        /// RefreshFooterTotals, matches neither branch.
        /// </summary>
        public override void NotifyPropertyChanged(string propertyName = null)
        {
            base.NotifyPropertyChanged(propertyName);

            if (propertyName == "SelectedItem")
            {
                TimeEntryModel item = SelectedItem != null ? (TimeEntryModel)SelectedItem : null;
                if (item == null)
                {
                    QuickTimeEntry.GetTimeEntry();
                }
            }
            else if (propertyName == "IsMultiDate")
            {
                Chronometer.IsEnabled = !IsMultiDate;
            }
        }

        /// <summary>
        /// Pivot settings are saved when the collection detaches and loaded again when it attaches,
        /// alongside the save done when the window closes.
        /// </summary>
        public override void DetachCollection()
        {
            base.DetachCollection();

            // Sauvegarde des préférences du pivot
            DoSavePivotSettings();
        }

        public override void AttachCollection()
        {
            base.AttachCollection();

            // Chargement des préférences du pivot
            LoadPivotSettings();
        }

        /// <summary>
        /// add the time entry model to the collection and update the UI
        /// </summary>
        private void m_QuickTimeEntry_TimeEntryAdded(object sender, TimeEntryModel e)
        {
            // A saved entry is appended in place and filters and totals are refreshed without
            // going back to storage; a null entry falls back to a full reload.
            if (e != null)
            {
                AddItem(e);
                UpdateFilter();
                RefreshFooterTotals();
            }
            else
            {
                ReloadCollection();
            }
        }

        /// <summary>
        /// Reload in background the collection and update the UI
        /// </summary>
        private void ReloadCollection()
        {
            // IsComputingFilter stays true until the new collection is swapped in, which keeps
            // Save and Cancel disabled while rows load.
            IsComputingFilter = true;

            // Before the background task fills anything, the outgoing collection has UI thread
            // safety turned off and the new one has it turned on.
            var collectionModel = Collection as ObservableItemCollection<TimeEntryModel>;
            if (collectionModel != null)
            {
                collectionModel.DisableUIThreadSafety();
            }
            ObservableItemCollection<TimeEntryModel> newCollection = new ObservableItemCollection<TimeEntryModel>();
            newCollection.EnableUIThreadSafety();

            // The load runs as a task through JCUIDispatcher and the continuation runs on the UI
            // thread. UserViewType and SelectedDates are read when the task runs, not when
            // ReloadCollection is called.
            JCUIDispatcher.ContinueWithUI(JCUIDispatcher.ExecuteTask(() =>
            {
                // Recharger la collection
                TimeEntryCollectionLoader loader = new TimeEntryCollectionLoader(Context);

                loader.UserViewType = UserViewType;
                loader.SelectedDates = SelectedDates;
                loader.Load(newCollection);
            }), () =>
            {
                // Mettre à jour la vue dans l'UI
                Collection = newCollection;

                // Filters are reapplied and the flags cleared only after the new collection is in
                // place; IsDirty goes false because every row was just loaded.
                UpdateFilter();
                IsComputingFilter = false;
                IsDirty = false;
                RefreshFooterTotals();
            });
        }

        /// <summary>
        /// A property-changed event with a null name tells WPF that every property changed, so all
        /// footer totals are re-read at once.
        /// </summary>
        private void RefreshFooterTotals()
        {
            NotifyPropertyChanged(null);
        }

        #region Commands

        #region SaveCommand

        public ICommand SaveCommand
        {
            get
            {
                if (m_SaveCommand == null)
                {
                    m_SaveCommand = new RelayCommand(x => ExecuteSaveCommand(x),
                                                   x => CanExecuteSaveCommand(x));
                }

                return m_SaveCommand;
            }
        }

        private bool CanExecuteSaveCommand(object x)
        {
            // Saving is allowed only with pending edits and no reload in progress.
            return IsDirty && !IsComputingFilter;
        }

        /// <summary>
        /// Saves in two passes inside one storage transaction and returns true only when every
        /// dirty entry saved with Status.Ok; window_Closing depends on this result.
        /// </summary>
        private bool ExecuteSaveCommand(object x)
        {
            // Lancer la sauvegarde dans une transaction
            Status status = Context.Storage.Transaction(() =>
            {
                Status deepStatus = Status.Ok;

                bool answered = false;
                bool result = false;

                // First pass: each dirty entry is prepared with InitializeSave and checked for
                // edit rights. The first refusal shows its message and ends the loop with
                // Status.Error, so the second pass never runs.
                foreach (TimeEntryModel timeEntry in Collection)
                {
                    if (timeEntry.IsDirty)
                    {
                        timeEntry.InitializeSave();
                        Activity activity = timeEntry.ActivityRef;

                        string errorMsg;
                        if (!BTActivity.CanEditActivity(activity, out errorMsg, true, true))
                        {
                            JCMsgBox.ShowError(errorMsg);
                            deepStatus = Status.Error;
                            break;
                        }

                        // The limit-date warning is shown at most once per save, for the first
                        // dirty billable entry whose TecDate is not after the limit date, and it
                        // shows the date GetNewTECDate computes for that activity.
                        if (!BTActivity.IsAfterActivityLimitDate(activity.TecDate, activity.Context)
                         && activity.Definition != null 
                         && activity.Definition.IsFacturable)
                        {
                            if (!answered)
                            {
                                if ( JCMsgBox.ShowYesNo(
                                        string.Format(CoreStrings.ActivityTECLimitWarning, BTActivity.GetActivityLimitDate(Context).GetValueOrDefault().ToString(Context.ApplicationSettings.DateFormat),
                                        BTActivity.GetNewTECDate(activity).GetValueOrDefault().ToString(Context.ApplicationSettings.DateFormat)),
                                        MessageBoxYesNoAction.Yes_No_Info) 
                                    == MessageBoxResult.Yes)
                                {
                                    result = true;
                                }
                                else
                                {
                                    result = false;
                                }
                                answered = true;
                            }
                        }
                    }
                }

                // Second pass: dirty entries are saved in collection order and the loop stops at
                // the first non-Ok status. Invalid shows the entry's first error message; other
                // statuses show their status string.
                if (deepStatus == Status.Ok)
                {
                    foreach (TimeEntryModel timeEntry in Collection)
                    {
                        if (timeEntry.IsDirty)
                        {
                            deepStatus = timeEntry.Save();
                            if (deepStatus != Status.Ok)
                            {
                                if (deepStatus == Status.Invalid)
                                {
                                    JCMsgBox.ShowError(UIStrings.ErrInvalidData + System.Environment.NewLine + timeEntry.GetErrorMsg(0, null));
                                }
                                else
                                {
                                    JCMsgBox.ShowError(string.Format(UIStrings.ErrSaveStatus, deepStatus.GetStatusString()));
                                }
                                break;
                            }
                        }
                    }
                }

                // IsDirty is cleared inside the transaction only on success; after a failure it
                // stays set so the user can retry or cancel.
                if (deepStatus == Status.Ok)
                {
                    IsDirty = false;
                }

                return deepStatus;
            });

            // A successful save reloads rows from storage, which also refreshes filters and
            // totals.
            if (status == Status.Ok)
            {
                ReloadCollection();
            }

            return status == Status.Ok;
        }

        #endregion

        #region CancelCommand

        public ICommand CancelCommand
        {
            get
            {
                if (m_CancelCommand == null)
                {
                    m_CancelCommand = new RelayCommand(x => ExecuteCancelCommand(x),
                                                       x => CanExecuteCancelCommand(x));
                }

                return m_CancelCommand;
            }
        }

        /// <summary>
        /// Same rule as saving: there is nothing to discard without edits, and no discard while a
        /// reload is running.
        /// </summary>
        private bool CanExecuteCancelCommand(object x)
        {
            return IsDirty && !IsComputingFilter;
        }

        /// <summary>
        /// Discarding reloads from storage, which replaces every row, edited or not.
        /// </summary>
        private void ExecuteCancelCommand(object x)
        {
            ReloadCollection();
        }

        #endregion

        #region ExportToExcel

        protected override bool CanExecuteExportToExcel(object parameter)
        {
            return base.CanExecuteExportToExcel(parameter);
        }

        /// <summary>
        /// Ignores the caller's parameter and passes a fixed column list, so the export always has
        /// these columns in this order. Each definition pairs a header with a property path on
        /// TimeEntryModel, such as ActivityRef.Id for the first column.
        /// </summary>
        protected override void ExecuteExportToExcel(object parameter)
        {
            List<JCColumnDefinition> tabColumnOrder = new List<JCColumnDefinition>();
            tabColumnOrder.Add(new JCTextColumnDefinition(BUIStrings.TxtId, "ActivityRef.Id"));
            tabColumnOrder.Add(new JCTextColumnDefinition(BUIStrings.MatterNumberAbbrev, "MatterNumber"));
            tabColumnOrder.Add(new JCTextColumnDefinition(BUIStrings.MatterObjectDescription, "MatterFullDescription"));
            tabColumnOrder.Add(new JCTextColumnDefinition(BUIStrings.EmployeeCollectionTitle, "ActorName"));
            tabColumnOrder.Add(new JCTextColumnDefinition(BUIStrings.ActivityDefCode, "DefinitionCode"));
            tabColumnOrder.Add(new JCTextColumnDefinition(BUIStrings.ActivityDefDescription, "Description"));
            tabColumnOrder.Add(new JCDecimalColumnDefinition(BUIStrings.ActivityQuantityAbbrev, "Quantity"));
            tabColumnOrder.Add(new JCDecimalColumnDefinition(BUIStrings.ActivityPrice, "UnitPrice")); //-- Prix d'une unité de définition ou $ / temps unitaire pour activité avec temps
            tabColumnOrder.Add(new JCTextColumnDefinition(BUIStrings.ActivityFee, "FeeCode"));
            tabColumnOrder.Add(new JCDecimalColumnDefinition(BUIStrings.ActivityTime, "ElapsedTime"));
            tabColumnOrder.Add(new JCDecimalColumnDefinition(ColumnStrings.Col_OutlayF, "DebourFacturable"));
            tabColumnOrder.Add(new JCDecimalColumnDefinition(ColumnStrings.Col_OutlayNF, "DebourNonFacturable"));
            tabColumnOrder.Add(new JCDecimalColumnDefinition(ColumnStrings.Col_HonF, "HonoraireFacturable"));
            tabColumnOrder.Add(new JCDecimalColumnDefinition(ColumnStrings.Col_HonNF, "HonoraireNonFacturable"));
            tabColumnOrder.Add(new JCDecimalColumnDefinition(ColumnStrings.Col_TimeF, "TempFacturable"));
            tabColumnOrder.Add(new JCDecimalColumnDefinition(ColumnStrings.Col_TimeNF, "TempNonFacturable"));
            tabColumnOrder.Add(new JCDecimalColumnDefinition(BUIStrings.ActivityTotal, "TotalValue"));

            base.ExecuteExportToExcel((object)tabColumnOrder);
        }

        #endregion

        #region ActivityListReport

        /// <summary>
        /// SendActivitiesToReportCommand.
        /// </summary>
        public NamedRelayCommand ActivityListReportCommand
        {
            get
            {
                if (m_ActivityListReportCommand == null)
                {
                    m_ActivityListReportCommand = new NamedRelayCommand(ModelStrings.ActivityTimeCollectionModelName, ExecuteActivityListReportCommand, CanExecuteSendToReportCommand);
                }
                return m_ActivityListReportCommand;
            }
        }

        /// <summary>
        /// Exécuter SendActivitiesToReport.
        /// </summary>
        private void ExecuteActivityListReportCommand(object parameter)
        {
            DateRange range = null;

            // The report range runs from the earliest to the latest selected date, so days A, C, B
            // give A to C; with a single date both ends are that date.
            if (IsMultiDate)
            {
                var dates = SelectedDates.OrderBy(x => x.Date);
                range = new DateRange(dates.First(), dates.Last());
            }
            else
            {
                range = new DateRange(SelectedDates.FirstOrDefault(), SelectedDates.FirstOrDefault());
            }

            var timeEntryReport = new TimeLogReport(Context);

            // Only non-outlay rows visible in the filtered view are passed, by their own Id.
            timeEntryReport.TimeEntryObjectIds = this.CollectionView.Cast<TimeEntryModel>().Where(x => !x.IsOutlay).Select(x => x.Id).ToArray();
            timeEntryReport.Dates = range;

            // The filter subtitle is built under the report's language culture so its text matches
            // the report rather than the current UI.
            using (new OverrideCurrentUICulture(ContextCultureInfoHelper.CreateCulture(Context, timeEntryReport.LanguageCode)))
            {
                timeEntryReport.SubTitle = JCReportingHelper.GetFilterSubTitle(ShowFilterActive, Filter, CustomFilters, Collection);
            }

            JCBusinessReportingHelper.ShowReport(timeEntryReport);
        }

        #endregion

        #region SendToReport

        /// <summary>
        /// SendActivitiesToReportCommand.
        /// </summary>
        public NamedRelayCommand SendToReportCommand
        {
            get
            {
                if (m_SendToReportCommand == null)
                {
                    m_SendToReportCommand = new NamedRelayCommand(BUIStrings.ReportConsultList, ExecuteSendToReportCommand, CanExecuteSendToReportCommand);
                }
                return m_SendToReportCommand;
            }
        }

        /// <summary>
        /// Exécuter SendActivitiesToReport.
        /// </summary>
        private void ExecuteSendToReportCommand(object parameter)
        {
            DateRange range = null;

            // Several dates give an earliest-to-latest range as in the activity list report, but a
            // single date gives a range with a null end here.
            if (IsMultiDate)
            {
                var dates = SelectedDates.OrderBy(x => x.Date);
                range = new DateRange(dates.First(), dates.Last());
            }
            else
            {
                range = new DateRange(SelectedDates.FirstOrDefault(), null);
            }

            var recordedActivityReport = new RecordedActivityReport(Context, range);

            // Outlays and time entries are passed separately with different ids, the activity Id
            // for outlays and the entry Id for the rest, the same split GetId uses.
            recordedActivityReport.OutlayObjectIds = this.CollectionView.Cast<TimeEntryModel>().Where(x => x.IsOutlay).Select(x => x.ActivityRef.Id).ToArray();
            recordedActivityReport.TimeEntryObjectIds = this.CollectionView.Cast<TimeEntryModel>().Where(x => !x.IsOutlay).Select(x => x.Id).ToArray();

            using (new OverrideCurrentUICulture(ContextCultureInfoHelper.CreateCulture(Context, recordedActivityReport.LanguageCode)))
            {
                recordedActivityReport.SubTitle = JCReportingHelper.GetFilterSubTitle(ShowFilterActive, Filter, CustomFilters, Collection);
            }
            JCBusinessReportingHelper.ShowReport(recordedActivityReport);
        }

        /// <summary>
        /// Shared by both report commands; they are enabled whenever Collection holds at least one
        /// entry.
        /// </summary>
        private bool CanExecuteSendToReportCommand(object parameter)
        {
            if (Collection != null && Collection.Count > 0)
            {
                return true;
            }
            return false;
        }

        #endregion

        #region EditMatterCommand

        public ICommand EditMatterCommand
        {
            get
            {
                if (m_EditMatterCommand == null)
                {
                    m_EditMatterCommand = new RelayCommand(EditMatter);
                }

                return m_EditMatterCommand;
            }
        }

        /// <summary>
        /// Parameters that are not a TimeEntryModel are ignored.
        /// </summary>
        private void EditMatter(object parameter)
        {
            if (parameter is TimeEntryModel)
            {
                MatterHelper.EditMatter((parameter as TimeEntryModel).MatterId, Context);
            }
        }

        public ICommand CalculatorCommand
        {
            get
            {
                if (m_CalculatorCommand == null)
                {
                    // Named with an empty string; the toolbar item in RightToolbarItems supplies
                    // the Calculator label.
                    m_CalculatorCommand = new NamedRelayCommand("", ExecuteCalculatorCommand, CanExecuteCalculatorCommand);
                }

                return m_CalculatorCommand;
            }
        }

        /// <summary>
        /// The matter comes from the quick-entry view's current time entry. The previous calculator
        /// is passed in and the returned one kept, so later MatterId changes in the quick entry can
        /// reset its division.
        /// </summary>
        private void ExecuteCalculatorCommand(object parameter)
        {
            Matter matter = QuickTimeEntry != null ? Singleton<MatterCreator>.Instance.Create(QuickTimeEntry.GetTimeEntry().MatterId, Context) : null;
            m_Calculator = LedgerCalculatorView.Show(matter, Context, m_Calculator);
        }

        private bool CanExecuteCalculatorCommand(object parameter)
        {
            // Always available, even when the quick entry has no matter yet.
            return true;
        }

        #endregion
        #endregion

        #endregion

        #region Fields

        private NamedRelayCommand m_ActivityListReportCommand;
        private NamedRelayCommand m_SendToReportCommand;
        private ICommand m_CalculatorCommand;

        /// <summary>
        /// Null until CalculatorCommand first runs; m_QuickTimeEntry_PropertyChanged skips matter
        /// updates while it is null.
        /// </summary>
        private LedgerCalculatorView m_Calculator;
        private QuickTimeEntryView m_QuickTimeEntry;
        private DateTime m_CurrentTime;
        private ICommand m_SaveCommand;
        private ICommand m_CancelCommand;
        private ICommand m_EditMatterCommand;
        private bool m_IsDirty;
        private IList<DateTime> m_SelectedDates;
        private List<EmployeeViewType> m_UserViewTypes;
        private EmployeeViewType m_UserViewType;
        private JCChronometerView m_Chronometer;

        #endregion
    }
}
