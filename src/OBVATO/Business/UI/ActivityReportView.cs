using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media;

using System.Collections.ObjectModel;
using OBVATO.Utilities;
using OBVATO.Core.Types;
using OBVATO.Core.Filter;
using OBVATO.Core.DataObjects;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.UI;
using OBVATO.Core.UI.DataEditing;
using OBVATO.Core.UI.Plugin;
using OBVATO.Core.ExporterFiles;
using static OBVATO.Core.Storage.DbStorage;
using OBVATO.Core.Utils;
using OBVATO.Licensing;
using OBVATO.Reporting.Builder;
using OBVATO.Business.UI;
using OBVATO.Business.Model;
using OBVATO.Reporting.UI;
using OBVATO.Jaltetro.Common;
using System.Threading.Tasks;
using OBVATO.Core;
using OBVATO.Classes;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// Rows are ActivityReportItem objects held by the base virtualized collection; full Activity
    /// objects are only created on demand from the row ids, for editing, deleting, previewing and
    /// bulk updates.
    /// </summary>
    public class ActivityReportView : JCVirtualizedObjectCollectionView<ActivityReportItem>
    {
        //Matter ID list on which the tree search is performed
        protected int[] m_MatterIds;

        /// <summary>
        /// Forwarded to the activity edit dialogs opened by ExecuteAddItem and ExecuteOpenItem;
        /// this class only reads it, and being protected it can be set by a derived view.
        /// </summary>
        protected bool m_ShowFeeAmount;

        /// <summary>
        /// The base constructor runs first with the caller's presetCriteria; the body then stores
        /// the matter ids and rebuilds PresetCriteria from them, so anything the base does with the
        /// criteria before this body runs sees only the caller's value.
        /// </summary>
        public ActivityReportView(int[] matterIds, Context context, JCContainerManager containerManager = null, bool closeOnSelect = false, ICriteria presetCriteria = null) : base(presetCriteria, context, containerManager, closeOnSelect)
        {
            m_MatterIds = matterIds;
            AllowSelectionMultiple = true;
            // For example matterIds {5} or {5, 6} give "MatterActivityReportView", while null or
            // an empty array give "ActivityReportView", so the matter-scoped and global variants
            // of this view keep separate tags.
            ModelUniqueTag = m_MatterIds != null && m_MatterIds.Length > 0 ? "MatterActivityReportView" : "ActivityReportView";

            // Must come after m_MatterIds is assigned because InitializePresetCriteria reads it;
            // it is virtual, so a derived view can supply different preset criteria.
            InitializePresetCriteria();
            IsFooterVisible = true;
            ShowFilterActive = true;

            CanShowPlaficiations = true;

            // A null id list means all matters, and several ids leave the target matter to be
            // picked later, so adding stays enabled. With exactly one id, adding depends on that
            // matter being alive now. An empty array takes the first branch and keeps adding
            // enabled.
            if (matterIds == null || matterIds.Length != 1)
            {
                CanAddItems = true;
            } else
            {
                // Builds the matter from the single id; the next line tolerates a null result.
                var matter = MatterCreator.Instance.Create(matterIds.First(), Context);
                // A matter that cannot be built, or that IsAlive rejects at the current time,
                // disables adding, and CanExecuteAddItem, CanExecuteAddEventPlanningCommand and
                // CanExecuteReminderFromTemplateCommand all test CanAddItems.
                CanAddItems = matter != null && matter.IsAlive(DateTime.Now);
            }

            CanEditFilters = true;
        }

        public bool CanShowPlaficiations { get; set; }

        public bool CanAddItems { get; set; }

        private bool? m_IsModeConsultationOnly;
        /// <summary>
        /// Consultation-only mode is true when the permission check on feature -1001 at level 2
        /// fails; it gates the toggle, change-matter and change-planning commands.
        /// </summary>
        public bool IsModeConsultationOnly
        {
            get
            {
                // The permission result is computed once and cached for the life of this view, so
                // a permission change made while the view is open is not picked up here.
                if (!m_IsModeConsultationOnly.HasValue)
                {
                    m_IsModeConsultationOnly = !PermissionManager.Instance.HasAccess(-1001, 2, Context);
                }
                return m_IsModeConsultationOnly.Value;
            }
        }

        /// <summary>
        /// Backing list for the add dropdown; GetAddCommandButton binds its CommandList to the
        /// AddCommands property by name, and BuildToolBar fills it.
        /// </summary>
        ObservableCollection<NamedRelayCommand> m_AddCommands;
        /// <summary>
        /// The setter raises a change notification only when a different collection instance is
        /// assigned, which is what refreshes the dropdown binding; adding items to the existing
        /// collection is reported by the ObservableCollection itself.
        /// </summary>
        public ObservableCollection<NamedRelayCommand> AddCommands
        {
            get { return m_AddCommands; }
            set
            {
                if (m_AddCommands != value)
                {
                    m_AddCommands = value;
                    NotifyPropertyChanged("AddCommands");
                }
            }
        }


        /// <summary>
        /// Should be called after view instantiation 
        /// </summary>
        public bool ShowDialog()
        {
            // The window gets the reminder icon style; the same ControlView is hosted in either a
            // modal or a non-modal container depending on CloseOnSelect.
            var modal = new JCEmptyWindow();
            modal.JCIconPath = JCCoreResource.Instance.Dictionary["ReminderIcon"] as Style;
            // In selection mode the call blocks until the window closes and returns ShowModal's
            // result; ExecuteOpenItem closes the container with true when the user picks rows.
            if (CloseOnSelect)
            {
                var ret = ContainerManager.ShowModal(modal, GetDefaultTitle(), ControlView, this);
                // Runs only after the modal window has closed; the caller can still read the
                // selection through this view afterwards.
                DetachCollection();
                return ret;
            }
            else
            {
                // The non-modal path returns true at once, before the user has done anything in
                // the window.
                ContainerManager.ShowNonModal(modal, GetDefaultTitle(), ControlView, this);
                // Clearing Collection when the non-modal window closes releases the virtualized
                // collection held by this view.
                modal.Closed += (x, y) => Collection = null;
                return true;
            }
        }

        /// <summary>
        /// Loads full Activity objects for every id in the list, sorted by TecDate ascending; when
        /// Collection is not a VirtualizedActivityReport or there are no ids, an empty, unloaded
        /// collection is returned.
        /// </summary>
        public ActivityCollection GetAllActivities()
        {
            ActivityCollection activityCollection = new ActivityCollection(Context);
            activityCollection.SortDescriptor.Add(EventEntity.Activity, ActivityAttributes.TecDate, SortOrder.Ascending);
            if (ActivityReport != null)
            {
                int[] activityIds = GetAllIds();
                // Skipping Load for an empty id array avoids running an IsIn query with no values;
                // the caller still gets a usable empty collection.
                if (activityIds.Length != 0)
                    activityCollection.Load(new Criterion(EventEntity.Activity, StandardAttributes.Id, activityIds, Criterion.Operators.IsIn), 0, 0);

            }
            return activityCollection;
        }


        /// <summary>
        /// Same as GetAllActivities but restricted to the selected rows; with no selection the
        /// returned collection is empty and callers such as ExecuteChangeMatterCommand check its
        /// Count before acting.
        /// </summary>
        public ActivityCollection GetSelectedActivities()
        {
            ActivityCollection activityCollection = new ActivityCollection(Context);
            activityCollection.SortDescriptor.Add(EventEntity.Activity, ActivityAttributes.TecDate, SortOrder.Ascending);
            var activityIds = GetSelectedIds();
            if (activityIds.Length != 0)
            {
                activityCollection.Load(new Criterion(EventEntity.Activity, StandardAttributes.Id, activityIds, Criterion.Operators.IsIn), 0, 0);
            }
            return activityCollection;
        }

        /// <summary>
        /// Returns null unless GetSelectedId yields a positive id; a positive id is turned into a
        /// full Activity through ActivityCreator.
        /// </summary>
        public Activity GetSelectedActivity()
        {
            Activity activity = null;
            int activityId = GetSelectedId();

            if (activityId > 0)
            {
                activity = ActivityCreator.Instance.Create(activityId, Context);
            }

            return activity;
        }

        /// <summary>
        /// Combines m_MatterIds with the current PresetCriteria through
        /// BTActivity.GetIndexedActitiyAdditionalCriteria, whose name is spelled this way; the
        /// second argument is passed as null.
        /// </summary>
        protected virtual void InitializePresetCriteria()
        {
            // Preset filter
            PresetCriteria = BTActivity.GetIndexedActitiyAdditionalCriteria(m_MatterIds, null, Context, PresetCriteria);
        }

        /// <summary>
        /// The collection's criteria are the preset criteria plus the active-only restriction
        /// chosen by ShowFilterActive at the time of creation; DoToggleFilterActive later replaces
        /// this combination when the flag changes.
        /// </summary>
        protected override IList CreateCollection(Context context, ICriteria presetCriteria)
        {
            return new VirtualizedActivityReport(context, BTActivity.GetIndexedActivityAdditionalCriteria(presetCriteria, ShowFilterActive, context));
        }

        /// <summary>
        /// Filters receive the matter ids so their choices can follow the same scope as the preset
        /// criteria.
        /// </summary>
        protected override FilterCollection CreateFilters(Context context)
        {
            return new ActivityReportFilters(context, m_MatterIds);
        }

        /// <summary>
        /// Adds one activity: the license check on "JEMOD" must succeed, one matter is obtained
        /// through GetMatters (from the picker or the single scoped id), CanCreateActivity must
        /// approve it, and the edit dialog is then shown modally.
        /// </summary>
        protected override void ExecuteAddItem(object parameter)
        {
            if (!LicensingRights.IsAllowed("JEMOD", true, Context).Successful)
            {
                return;
            }

            // single: true limits the picker to one matter; an empty list, from a cancelled picker
            // or a failed read permission check, ends the method without a message.
            var matters = GetMatters(single: true);

            if (matters.Count > 0)
            {
                var matter = matters.First();

                string error;
                // When creation is refused, the reason filled into error is shown with the
                // add-activity title.
                if (BTActivity.CanCreateActivity(matter.Context, matter.Id, out error))
                {
                    var activity = BTActivity.CreateActivity(matter, Context);
                    activity.Tracker.Clear();

                    var model = new ActivityModel(activity);
                    // The whole matter list is passed to the edit view, although only the first
                    // matter was checked and assigned to the new activity.
                    var view = new ActivityEditView(model, matters.ToArray(), Context, null, m_ShowFeeAmount);
                    view.ShowDialog();
                    // Detaches the model once the modal dialog has returned.
                    view.Model = null;
                }
                else
                {
                    JCMsgBox.ShowError(error, BUIStrings.AddNewActivity);
                }
            }
        }

        /// <summary>
        /// Collects the selected rows as full activities first, then deletes them inside
        /// ExecuteDeleteTransaction; the delegate's returned status is the result of the whole
        /// batch.
        /// </summary>
        protected override void ExecuteDeleteItem(object parameter)
        {
            List<Activity> activitiesToDelete = new List<Activity>();
            foreach (IVirtualListItem item in SelectedItems)
            {
                // Data is read only after the virtual row has been loaded, because the row's Id
                // comes from Data.
                if (!item.IsLoaded)
                {
                    item.Load();
                }
                activitiesToDelete.Add(ActivityCreator.Instance.Create(((ActivityReportItem)item.Data).Id, Context));
            }

            if (activitiesToDelete.Count > 0)
            {
                DateTime? LimiTecDate = BTActivity.GetActivityLimitDate(Context);
                if (LimiTecDate.HasValue && LimiTecDate.Value > DateTime.Now)
                    LimiTecDate = null;

                // do delete in transaction
                ExecuteDeleteTransaction(() =>
                {
                    // returnStatus starts as Success, so a batch in which every activity is
                    // skipped after the confirmation still reports Success.
                    var returnStatus = Status.Success;
                    var bDoAskConfirmIfNeeded = false;
                    var confirmLossIfNeeded = false;
                    foreach (var act in activitiesToDelete)
                    {
                        String currentReason;
                        // Each activity must pass CanEditActivity with both flags set to true
                        // before anything is deleted; the returned reason becomes the exception
                        // message.
                        var canDelete = BTActivity.CanEditActivity(act, out currentReason, true, true);
                        if (!canDelete)
                        {
                            // Throwing leaves the delegate immediately, so no later activity in
                            // the batch is processed after a refusal.
                            throw new Exception(currentReason);
                        }

                        // Only facturable activities whose TecDate is not after the activity limit
                        // date need the extra confirmation; all others go straight to Delete.
                        if (!BTActivity.IsAfterActivityLimitDate(act.TecDate, Context) &&
                            act.Definition != null && act.Definition.IsFacturable)
                        {
                            // The question is asked once per batch and the answer is reused. For
                            // example with A and C facturable before the limit and B not,
                            // answering No at A skips A, deletes B and skips C without asking
                            // again.
                            if (bDoAskConfirmIfNeeded == false)
                            {
                                // Both dates are formatted with the application's date format;
                                // GetValueOrDefault turns a missing date into DateTime.MinValue
                                // rather than failing.
                                var tecDateLimitResult = JCMsgBox.ShowYesNo(string.Format(CoreStrings.ActivityTECLimitWarning, BTActivity.GetActivityLimitDate(Context).GetValueOrDefault().ToString(Context.ApplicationSettings.DateFormat), BTActivity.GetNewTECDate(act).GetValueOrDefault().ToString(Context.ApplicationSettings.DateFormat)), MessageBoxYesNoAction.ClosePeriod);
                                confirmLossIfNeeded = tecDateLimitResult == MessageBoxResult.Yes;
                                bDoAskConfirmIfNeeded = true;
                            }
                            if (!confirmLossIfNeeded)
                            {
                                // A declined confirmation skips only this activity; the loop moves
                                // on to the next one.
                                continue;
                            }
                        }

                        returnStatus = act.Delete();
                        // The first failing Delete stops the loop and its status is returned,
                        // leaving later activities untouched.
                        if (returnStatus != Status.Success)
                            break;
                    }
                    return returnStatus;
                });
            }
        }

        /// <summary>
        /// Deleting needs the base conditions plus the permission check on feature -1001 at level
        /// 4.
        /// </summary>
        protected override bool CanExecuteDeleteItem(object parameter)
        {
            return base.CanExecuteDeleteItem(parameter) && PermissionManager.Instance.HasAccess(-1001, 4, Context);
        }

        /// <summary>
        /// In selection mode opening means confirming the selection; otherwise one row opens the
        /// single-activity editor and several rows open the multi-edit view.
        /// </summary>
        protected override void ExecuteOpenItem(object parameter)
        {
            if (SelectedItems.Any())
            {
                if (CloseOnSelect)
                {
                    // The true passed here is what ShowDialog returns from ShowModal in the
                    // selection-mode path.
                    ContainerManager.CloseContainer(true);
                }
                else if (SelectedItems.Count() == 1)
                {
                    // Null when the selected id is not positive, in which case nothing opens.
                    var activity = GetSelectedActivity();
                    if (activity != null)
                    {
                        EventHelper.EditActivity(activity.Id, Context, m_ShowFeeAmount);
                    }
                } else if (SelectedItems.Count() > 1)
                {
                    // Multiple mode
                    var activityIds = GetSelectedIds();
                    // The multi-edit view works from ids only, so no Activity objects are loaded
                    // for it here.
                    if (activityIds != null && activityIds.Length > 0)
                    {
                        ActivityMultiEditView view = new ActivityMultiEditView(activityIds);
                        view.ShowDialog();
                    }
                }
            }
        }

        /// <summary>
        /// Opening is allowed for a loaded focused row or for any selection at all.
        /// </summary>
        protected override bool CanExecuteOpenItem(object paramter)
        {
            return (SelectedItem != null && SelectedItem.IsLoaded) || SelectedItems.Any();
        }

        /// <summary>
        /// Refreshes the preview pane whenever the base asks; the selected row is loaded first so
        /// its Data can be passed to GetPreviewModel.
        /// </summary>
        protected override void UpdatePreviewControl()
        {
            if (SelectedItem != null)
            {
                if (!SelectedItem.IsLoaded)
                {
                    SelectedItem.Load();
                }
                // GetPreviewModel reuses one preview view and only swaps its model, so the same
                // ControlView instance stays in the pane across selection changes.
                SelectedItemPreviewControl = GetPreviewModel(SelectedItem.Data as ActivityReportItem).ControlView;
            }
            else
            {
                // With nothing selected the pane is cleared, but the cached preview view is kept
                // for the next selection.
                SelectedItemPreviewControl = null;
            }
        }

        /// <summary>
        /// Builds the grid columns in display order; nearly every column binds its text colour to
        /// Data.Color through JCColorToBrushConverter, and every column is read-only.
        /// </summary>
        protected override void BuildColumnDefinitions()
        {
            // First column shows an icon chosen by JCActivityReportIconConverter from the whole
            // row data.
            ColumnDefinitions.Add(new JCIconColumnDefinition(BUIStrings.ActivityCodeMappingType, "Data", new JCActivityReportIconConverter(), false)
            {
                IsReadOnly = true,
                UniqueTag = "ActivityReportView.ActivityCodeMappingType"
            });

            // Icon column with an empty header; the note text appears as the tooltip, and
            // ColumnConfigurationTitle supplies the name shown where columns are configured.
            ColumnDefinitions.Add(new JCIconColumnDefinition("", "Data.Note", new JCActivityReportNoteConverter(), false)
            {
                IsReadOnly = true,
                IsSortable = true,
                ToolTipBinding = "Data.Note",
                UniqueTag = "ActivityReportView.Note",
                ForegroundBindingName = "Data.Color",
                ForegroundConverter = new JCColorToBrushConverter(),
                ColumnConfigurationTitle = "Note"
            });

            // The Id column exists only when the "DEVMAT" license check succeeds; the same check
            // adds the detailed export command in BuildToolBar.
            if (LicensingRights.IsAllowed("DEVMAT", false, Context).Successful)
            {
                ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.TxtId, "Data.Id", true, true)
                {
                    IsReadOnly = true,
                    IsSortable = true,
                    ForegroundBindingName = "Data.Color",
                    ForegroundConverter = new JCColorToBrushConverter(),
                    UniqueTag = "ActivityReportView.Id"
                });
            }

            ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.PlanningWindowTitle, "Data.PlanningName", true, true)
            {
                IsReadOnly = true,
                IsSortable = true,
                ForegroundBindingName = "Data.Color",
                ForegroundConverter = new JCColorToBrushConverter(),
                UniqueTag = "ActivityReportView.PlanningName"
            });

            // Matter columns are added only when the view is not scoped to exactly one matter id,
            // the same test used by the constructor and GetMatters.
            if (m_MatterIds == null || m_MatterIds.Length != 1)
            {
                // The office column is added only when BTInfoBureau reports more than one bureau
                // for this context.
                if (BTInfoBureau.IsMultiBureau(Context))
                {
                    ColumnDefinitions.Add(new JCTextColumnDefinition(CoreStrings.BureauTitle, "Data.InfoBureauIdentifiant", false, false)
                    {
                        IsReadOnly = true,
                        IsSortable = true,
                        ForegroundBindingName = "Data.Color",
                        ForegroundConverter = new JCColorToBrushConverter(),
                        UniqueTag = "ActivityReportView.Office"
                    });
                }

                ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.MatterNumber, "Data.MatterNumber", false, false)
                {
                    IsReadOnly = true,
                    IsSortable = true,
                    ForegroundBindingName = "Data.Color",
                    ForegroundConverter = new JCColorToBrushConverter(),
                    UniqueTag = "ActivityReportView.MatterNumber"
                });
                // JCFlattenStringConverter is applied to the matter description, as it is to the
                // activity description below.
                ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.MatterDescription, "Data.MatterDescription", false, false)
                {
                    IsReadOnly = true,
                    IsSortable = true,
                    Converter = new JCFlattenStringConverter(),
                    ForegroundBindingName = "Data.Color",
                    ForegroundConverter = new JCColorToBrushConverter(),
                    UniqueTag = "ActivityReportView.MatterDescription"
                });

                ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.ClientSupplier, "Data.MatterClient", false, false)
                {
                    IsReadOnly = true,
                    IsSortable = true,
                    ForegroundBindingName = "Data.Color",
                    ForegroundConverter = new JCColorToBrushConverter(),
                    UniqueTag = "ActivityReportView.MatterClient"
                });

                ColumnDefinitions.Add(new JCTextColumnDefinition(CoreStrings.MatterResponsible, "Data.MatterResponsible", false, false)
                {
                    IsReadOnly = true,
                    IsSortable = true,
                    ForegroundBindingName = "Data.Color",
                    ForegroundConverter = new JCColorToBrushConverter(),
                    UniqueTag = "ActivityReportView.MatterResponsible"
                });

                ColumnDefinitions.Add(new JCTextColumnDefinition(CoreStrings.ClientResponsible, "Data.MatterClientResponsible", false, false)
                {
                    IsReadOnly = true,
                    IsSortable = true,
                    ForegroundBindingName = "Data.Color",
                    ForegroundConverter = new JCColorToBrushConverter(),
                    UniqueTag = "ActivityReportView.MatterClientResponsible"
                });
            }

            ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.ActivityDefCode, "Data.DefinitionCode", false, false)
            {
                IsReadOnly = true,
                IsSortable = true,
                ForegroundBindingName = "Data.Color",
                ForegroundConverter = new JCColorToBrushConverter(),
                UniqueTag = "ActivityReportView.DefCode"
            });

            // The description column is 300 wide and marked AlwaysVisible, unlike the others.
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.TxtDescription, "Data.Description", false, false)
            {
                Width = 300,
                IsReadOnly = true,
                IsSortable = true,
                ForegroundBindingName = "Data.Color",
                ForegroundConverter = new JCColorToBrushConverter(),
                Converter = new JCFlattenStringConverter(),
                UniqueTag = "ActivityReportView.Description",
                AlwaysVisible = true
            });

            // Start and end times go through JCDateTimeConverter built with this view's Context,
            // so they follow that context's formatting.
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.ReminderStart, "Data.StartTime", false, false)
            {
                Width = 150,
                IsReadOnly = true,
                IsSortable = true,
                ForegroundBindingName = "Data.Color",
                ForegroundConverter = new JCColorToBrushConverter(),
                Converter = new JCDateTimeConverter(Context),
                UniqueTag = "ActivityReportView.ReminderStart"
            });

            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.ReminderEnd, "Data.EndTime", false, false)
            {
                Width = 150,
                IsReadOnly = true,
                IsSortable = true,
                ForegroundBindingName = "Data.Color",
                ForegroundConverter = new JCColorToBrushConverter(),
                Converter = new JCDateTimeConverter(Context),
                UniqueTag = "ActivityReportView.ReminderEnd"
            });
        }

        /// <summary>
        /// The base toolbar is built first and then extended; each optional button depends on a
        /// licensing or permission check, so two users can see different toolbars for the same
        /// view.
        /// </summary>
        protected override void BuildToolBar()
        {
            base.BuildToolBar();

            // The plain export entry is always present in the export dropdown; its CanExecute is
            // reused for the detailed export entry.
            ExportToExcelCommands = new ObservableCollection<NamedRelayCommand>
            {
                new NamedRelayCommand(UIStrings.TxtExportView, paremter => ExecuteExportToExcel(null), paremter => CanExecuteExportToExcel(null))
            };

            if (LicensingRights.IsAllowed("DEVMAT", false, Context).Successful)
            {
                ExportToExcelCommands.Add(new NamedRelayCommand(UIStrings.TxtExportDetailView, paremter => GenerateDetailedReportToExcel(), paremter => CanExecuteExportToExcel(null)));
            }

            // The active-only filter toggle is always on the left toolbar;
            // UpdateShowFilterActiveButton later controls its visibility.
            LeftToolbarItems.Add(new JCStandardToolbarItemModel(GetFilterActiveCommandButton(), null));

            // The planning switch needs both CanShowPlaficiations, set true by the constructor,
            // and planning read permission at level 1.
            if (CanShowPlaficiations && PermissionManager.Instance.HasAccess(FeatureIds.ActivitiesPlanningFeature, 1, Context))
            {
                LeftToolbarItems.Add(new JCStandardToolbarItemModel(JCCoreControl.ResourceDictionary["PlanificationActivityButton"] as Style, new RelayCommand(x => ToggleToPlanningView(), x => CanTogglePlanningView()), BUIStrings.PlanningManagementTitle));
            }

            // The add dropdown always offers a new activity; planning entries are appended only
            // with planning permission at level 3.
            AddCommands = new ObservableCollection<NamedRelayCommand>
            {
                new NamedRelayCommand(BUIStrings.AddNewActivity, x => ExecuteAddItem(x), x =>  CanExecuteAddItem(x))
            };

            if (PermissionManager.Instance.HasAccess(FeatureIds.ActivitiesPlanningFeature, 3, Context))
            {
                AddCommands.Add(new NamedRelayCommand(BUIStrings.AddNewPlanning, x => ExecuteAddEventPlanningCommand(x), x => CanExecuteAddEventPlanningCommand(x)));
                AddCommands.Add(new NamedRelayCommand(BUIStrings.AddNewPlanningFromTemplate, x => ExecuteReminderFromTemplateCommand(x), x => CanExecuteReminderFromTemplateCommand(x)));
            }

            // The add button reads AddCommands through a binding, so it must be assigned above for
            // the dropdown to have entries.
            RightToolbarItems.Add(new JCStandardToolbarItemModel(GetAddCommandButton(), null));
            RightToolbarItems.Add(new JCStandardToolbarItemModel(JCCoreResource.Instance.Dictionary["EditButton"] as Style, OpenItemCommand, UIStrings.ToolTipEdit));
            RightToolbarItems.Add(new JCStandardToolbarItemModel(JCCoreResource.Instance.Dictionary["PlanificationActivityButton"] as Style, ChangePlanningCommand, BUIStrings.TxtChangeActivityPlanning));

            if (PermissionManager.Instance.HasAccess(FeatureIds.ActivitiesCanTransferMatter, 1, Context))
            {
                RightToolbarItems.Add(new JCStandardToolbarItemModel(JCCoreResource.Instance.Dictionary["ChangeMatterButton"] as Style, ChangeMatterCommand, BUIStrings.TxtChangeActivityMatter));
            }
            // The recipient-transfer button appears if any of the three permission levels 1, 2 or
            // 3 is granted for that feature.
            if (PermissionManager.Instance.HasAccess(FeatureIds.ActivitiesCanTransferRecipient, 1, Context) ||
                PermissionManager.Instance.HasAccess(FeatureIds.ActivitiesCanTransferRecipient, 2, Context) ||
                PermissionManager.Instance.HasAccess(FeatureIds.ActivitiesCanTransferRecipient, 3, Context)
                )
            {
                RightToolbarItems.Add(new JCStandardToolbarItemModel(JCCoreResource.Instance.Dictionary["ChangeDestIconButton"] as Style, TransferAssigneeCommand, BUIStrings.TxtChangeActivityRecipient));
            }
            RightToolbarItems.Add(new JCStandardToolbarItemModel(JCCoreResource.Instance.Dictionary["DeleteButton"] as Style, DeleteItemCommand, UIStrings.ToolTipDelete));

            // Printing goes through SendToReportCommand and needs the general view-print
            // permission.
            if (PermissionManager.Instance.HasAccess(FeatureIds.GeneralViewPrint, 1, Context))
            {
                LeftToolbarItems.Add(new JCStandardToolbarItemModel(JCCoreControl.ResourceDictionary["PrintPreviewButton"] as Style, SendToReportCommand, BUIStrings.ReportConsultList));
            }

            // The export dropdown built by GetExportToExcelCommandButton appears only with the
            // Excel transfer permission.
            if (PermissionManager.Instance.HasAccess(FeatureIds.GeneralTransfertExcel, 1, Context))
            {
                LeftToolbarItems.Add(new JCStandardToolbarItemModel(GetExportToExcelCommandButton(), null));
            }
        }

        protected override void SyncFilters(FilterCollection filters)
        {
            // Brings the filters in line with m_normalFilters and the current combined criteria
            // before the base class applies its own sync.
            BTActivity.SyncActivityReportFilters(Context, filters, m_normalFilters, BTActivity.GetIndexedActivityAdditionalCriteria(PresetCriteria, ShowFilterActive, Context));
            base.SyncFilters(filters);
        }

        /// <summary>
        /// Adds a rule to property notification: any SelectedItem change also announces the toggle
        /// button's style and tooltip so bindings re-read them.
        /// </summary>
        public override void NotifyPropertyChanged(string propertyName = null)
        {
            base.NotifyPropertyChanged(propertyName);
            if (propertyName == "SelectedItem")
            {
                // These nested calls pass other property names, so they do not match
                // "SelectedItem" again and cannot recurse further.
                NotifyPropertyChanged("ToggleActiveInactiveIconStyle");
                NotifyPropertyChanged("ToggleActiveInactiveTooltip");

            }
        }

        protected override void DoToggleFilterActive()
        {
            // Replaces the criteria on the existing collection instead of creating a new one; the
            // new value reflects ShowFilterActive as it stands after the toggle.
            ActivityReport.PresetCriteria = BTActivity.GetIndexedActivityAdditionalCriteria(PresetCriteria, ShowFilterActive, Context);
        }

        /// <summary>
        /// Post-refresh work is queued on a throttler, so several refreshes in quick succession can
        /// be coalesced into fewer count queries.
        /// </summary>
        protected override void OnCollectionRefreshed()
        {
            m_OnCollectionRefreshedThrottler.Queue(() =>
            {
                // The lock on m_TaskSync serialises this work with other code that takes the same
                // lock.
                lock (m_TaskSync)
                {
                    // Raising IsLoading for the duration disables the commands whose CanExecute
                    // requires IsLoading to be zero.
                    IsLoading++;
                    if (ActivityReport != null)
                    {
                        // RealCount is only refreshed while Collection is a
                        // VirtualizedActivityReport.
                        RealCount = ActivityReport.GetRealCount();
                    }
                    UpdateShowFilterActiveButton();
                    IsLoading--;
                }
            });
        }

        /// <summary>
        /// Adding requires CanAddItems from the constructor plus the permission check on feature
        /// -1001 at level 3.
        /// </summary>
        protected override bool CanExecuteAddItem(object parameter)
        {
            return CanAddItems && PermissionManager.Instance.HasAccess(-1001, 3, Context); 
        }

        /// <summary>
        /// Data-object change notifications are handled only when they carry an IndexedActivity;
        /// every other kind is ignored by this view.
        /// </summary>
        protected override bool CanExecuteDataObjectNotifier(DataObjectChangedEventArgs e)
        {
            return e.Data as IndexedActivity != null;
        }

        ICommand _sendToReportCommand;
        /// <summary>
        /// Created lazily on first access and then reused, so bindings always receive the same
        /// command instance.
        /// </summary>
        public ICommand SendToReportCommand
        {
            get
            {
                if (_sendToReportCommand == null)
                {
                    _sendToReportCommand = new NamedRelayCommand("", ExecuteSendToReportCommand, CanExecuteSendToReportCommand);
                }
                return _sendToReportCommand;
            }
        }

        /// <summary>
        /// Builds a printable activity report from the selected rows, or from all rows when nothing
        /// is selected, and sets its subtitle before showing it.
        /// </summary>
        private void ExecuteSendToReportCommand(object parameter)
        {
            string subTitle = "";

            IEnumerable<int> ids = null;

            //Use the selected activities if there are any, otherwise,
            //Use all activity ids.
            if (SelectedItems.Any())
            {
                // Ids of the selected rows only; the subtitle branch below uses the same test, so
                // ids and subtitle always agree.
                ids = GetSelectedIds();
            }
            else
            {
                ids = GetAllIds();
            }

            // The report is built first because its LanguageCode decides the culture used for the
            // subtitle text.
            var report = new OBVATO.Reporting.Builder.ActivityReport(Context, ids);

            // The UI culture is switched to the report's language for the subtitle strings and
            // restored when the using block ends.
            using (new OverrideCurrentUICulture(ContextCultureInfoHelper.CreateCulture(Context, report.LanguageCode)))
            {
                if (SelectedItems.Any())
                {
                    // Selected rows get a fixed subtitle; otherwise the subtitle describes the
                    // active-only flag and the current filter, using freshly created filters.
                    subTitle = ModelStrings.TxtFilterSelectedActivity;
                }
                else
                    subTitle = JCReportingHelper.GetFilterSubTitle(ShowFilterActive, Filter, ReCreateFilters(Context));
            }

            report.SubTitle = subTitle;
            // Subtitle must be assigned before the report is shown, which is why it is set here
            // and not after.
            JCBusinessReportingHelper.ShowReport(report);
        }

        /// <summary>
        /// Printing is enabled only while the collection exists and has at least one row.
        /// </summary>
        private bool CanExecuteSendToReportCommand(object parameter)
        {
            if (Collection != null && Collection.Count > 0) return true;

            return false;
        }

        /// <summary>
        /// Method to determine to show or not ShowFilterActiveButton depending on record counts.
        /// If  Records are empty when the filter filter by non archived activity is applied
        /// then set the ShowFilterActiveButton to Collapsed 
        /// </summary>
        private void UpdateShowFilterActiveButton()
        {
            // Reading ActivityReport once into a local keeps the null check and the count call on
            // the same collection.
            VirtualizedActivityReport activityReport = ActivityReport;
            if (activityReport == null)
                return;
            // The count uses criteria built with false instead of the current ShowFilterActive, so
            // it does not depend on whether the toggle is currently on.
            if(activityReport.GetRealCount(BTActivity.GetIndexedActivityAdditionalCriteria(PresetCriteria, false, Context)) > 0)
            {
                ToggleFilterActiveVisible = Visibility.Visible;
            }
            else
            {
                // With a zero count the toggle is hidden, since switching the active-only filter
                // would not change an empty result.
                ToggleFilterActiveVisible = Visibility.Collapsed;
            }
        }


        /// <summary>
        /// Returns a single preview view per list: created on the first call with a non-null item
        /// and the matter ids, then only given a new ActivityModel on later calls; a null item
        /// returns the cached view unchanged, which is null before the first real item.
        /// </summary>
        protected virtual ActivityPreviewView GetPreviewModel(ActivityReportItem item = null)
        {
            if (item != null)
            {
                // A full Activity is created from the row id because the preview works on
                // ActivityModel, not on the report row.
                var activity = ActivityCreator.Instance.Create(item.Id, Context);

                if (m_ActivityPreviewModel == null)
                {
                    m_ActivityPreviewModel = new ActivityPreviewView(new ActivityModel(activity), Context, matterIds: m_MatterIds);
                } else
                {
                    m_ActivityPreviewModel.Model = new ActivityModel(activity);
                }
            }
            return m_ActivityPreviewModel;
        }


        ActivityPreviewView m_ActivityPreviewModel = null;

        /// <summary>
        /// Null when Collection is null or holds a collection of another type; callers such as
        /// GetAllActivities check for this.
        /// </summary>
        VirtualizedActivityReport ActivityReport { get { return Collection as VirtualizedActivityReport; } }

        /// <summary>
        /// Selection mode uses the selection title and normal mode the management title; ShowDialog
        /// uses this for the window caption.
        /// </summary>
        public string GetDefaultTitle()
        {
            string captionMessage = string.Empty;
            if (CloseOnSelect)
            {
                captionMessage = BUIStrings.ActivitySelectionTitle;
            }
            else
            {
                captionMessage = BUIStrings.ActivityManagementTitle;
            }

            return captionMessage;
        }

        /// <summary>
        /// Builds the split add button: clicking the main part runs AddItemCommand and the drop
        /// part lists AddCommands, both resolved through bindings against this view.
        /// </summary>
        protected System.Windows.FrameworkElement GetAddCommandButton()
        {
            JCDropDownButton addButton = new JCDropDownButton();

            Binding addButtonDefaultCommandBinding = new Binding("AddItemCommand");
            addButton.SetBinding(JCDropDownButton.CommandProperty, addButtonDefaultCommandBinding);

            Binding addButtonCommandBinding = new Binding("AddCommands");
            addButton.SetBinding(JCDropDownButton.CommandListProperty, addButtonCommandBinding);

            addButton.SetValue(FrameworkElement.ToolTipProperty, BUIStrings.AddNewActivity);
            addButton.SetValue(JCDropDownButton.ButtonStyleProperty, JCCoreResource.Instance.Dictionary["AddButton"] as Style);
            addButton.SetValue(JCDropDownButton.DropButtonStyleProperty, JCCoreResource.Instance.Dictionary["DropDownButton"] as Style);
            addButton.SetValue(System.Windows.Controls.Control.BorderThicknessProperty, new Thickness(0));

            // Setting DataContext to this view is what lets the by-name bindings above find
            // AddItemCommand and AddCommands.
            addButton.DataContext = this;
            return addButton;
        }

        #region Commands

        /// <summary>
        /// Template-based planning needs no pending load, CanAddItems, planning permission at level
        /// 3 and template permission at level 1.
        /// </summary>
        private bool CanExecuteReminderFromTemplateCommand(object parameter)
        {
            return IsLoading == 0 && CanAddItems && PermissionManager.Instance.HasAccess(FeatureIds.ActivitiesPlanningFeature, 3, Context) && PermissionManager.Instance.HasAccess(FeatureIds.ActivitiesTemplateFeature, 1, Context);
        }

        private void ExecuteReminderFromTemplateCommand(object parameter)
        {
            // The template permission is checked again at run time and a failure returns silently.
            if (!PermissionManager.Instance.HasAccess(FeatureIds.ActivitiesTemplateFeature, 1, Context)) return;

            // One matter is obtained through GetMatters; an empty list means the user cancelled or
            // lacked read permission.
            var matters = GetMatters(single: true);
            if (matters.Count == 0) return;

            var matter = matters.First();

            string error;
            // The activity creation rule also guards planning creation; a refusal shows the reason
            // with the template title.
            if (BTActivity.CanCreateActivity(matter.Context, matter.Id, out error))
            {
                var templates = new TimetableTemplateCollection(Context);
                // If the templates fail to load, nothing is shown and no error is reported.
                if (templates.Load() == Status.Success)
                {
                    ActivityTemplateCollectionView templateCollectionView = new ActivityTemplateCollectionView(templates, false, matter);
                    templateCollectionView.ContainerManager.CanCloseParentWindow = true;

                    // The planning editor opens only when the template dialog returns true and its
                    // selected item is a TimetableTemplate.
                    if (templateCollectionView.ShowDialog())
                    {
                        var template = templateCollectionView.SelectedItem as TimetableTemplate;
                        if (template != null)
                        {
                            var planning = new Planning(Context)
                            {
                                Template = template,
                                Matter = matters.First()
                            };

                            var matterArray = matters.ToArray();

                            // The planning model and the editor both receive the matter array,
                            // which holds a single matter here because of single: true.
                            var view = new PlanningEditView(new PlanningModel(planning, matterArray), matterArray, Context);
                            view.ShowDialog();
                            view.Model = null;
                        }
                    }
                }
            }
            else
            {
                JCMsgBox.ShowError(error, BUIStrings.AddNewPlanningFromTemplate);
            }
        }

        /// <summary>
        /// Same conditions as template planning, without the template permission.
        /// </summary>
        private bool CanExecuteAddEventPlanningCommand(object x)
        {
            return IsLoading == 0 && CanAddItems && PermissionManager.Instance.HasAccess(FeatureIds.ActivitiesPlanningFeature, 3, Context);
        }
        /// <summary>
        /// Unlike the template path, the matter picker allows several matters; only the first is
        /// checked and assigned to the planning, while the whole array is passed to the editor.
        /// </summary>
        private void ExecuteAddEventPlanningCommand(object x)
        {
            var matters = GetMatters();
            if (matters.Count == 0) return;

            var matterArray = matters.ToArray();
            var matter = matterArray.First();

            string error;
            if (BTActivity.CanCreateActivity(matter.Context, matter.Id, out error))
            {
                Planning planning = new Planning(Context)
                {
                    Matter = matter
                };
                // Clears the new planning's tracker after its matter is set, before the editor
                // receives it.
                planning.Tracker.Clear();
                var view = new PlanningEditView(new PlanningModel(planning, matterArray), matterArray, Context);
                view.ShowDialog();
                view.Model = null;
            }
            else
            {
                JCMsgBox.ShowError(error, BUIStrings.AddNewPlanning);
            }
        }

        /// <summary>
        /// Returns the target matters for add commands. With exactly one scoped id it returns that
        /// matter directly, without a dialog or permission check; with null or several ids it opens
        /// a matter picker, limited to the scoped ids when there are any.
        /// </summary>
        private List<Matter> GetMatters(bool single = false)
        {
            List<Matter> matters = new List<Matter>();

            // For example null shows every matter that has a number, {3, 4} shows only matters 3
            // and 4, and {7} skips the picker and returns the matter built from id 7.
            if (m_MatterIds == null || m_MatterIds.Length != 1)
            {
                if (!PermissionManager.Instance.HasAccess(FeatureIds.MatterCRUDFeature, 1, Context))
                {
                    JCMsgBox.ShowError(UIStrings.InvalidReadRights);
                    // On a failed read permission the error is shown and an empty list is
                    // returned, which every caller treats as nothing to do.
                    return matters;
                }

                var crit = new Criteria();
                // We do not consider matter without number
                crit.Add(new Criterion(IndexedDataEntity.Matter, IndexedMatterAttributes.Number, null, Criterion.Operators.HasValue));

                if (m_MatterIds != null)
                {
                    // The IsIn criterion narrows the picker to the scoped matters; with null ids
                    // only the numbered-matter criterion applies.
                    crit.Add(new Criterion(IndexedDataEntity.Matter, StandardAttributes.Id, m_MatterIds, Criterion.Operators.IsIn));
                }

                var matterController = new MatterReportView(crit, true, Context);

                matterController.DisableFilterActive = true;
                matterController.ShowFilterActive = true;
                // single: true turns multiple selection off in the picker, so at most one matter
                // is returned.
                matterController.AllowSelectionMultiple = !single;

                // InitializeFind must run before ShowDialog so the picker is set up before it is
                // displayed.
                matterController.InitializeFind();

                if (matterController.ShowDialog())
                {
                    // Only a true dialog result adds matters; a cancelled picker leaves the list
                    // empty.
                    var selectedMatters = matterController.GetSelectedMatters();
                    matters.AddRange(selectedMatters);
                }
            }
            else
            {
                // The created matter is added as is; no null check is made at this point.
                matters.Add(MatterCreator.Instance.Create(m_MatterIds.First(), Context));
            }

            return matters;
        }

        /// <summary>
        /// Replaces this view's content in the current container with the planning list for the
        /// same matter ids, instead of opening a new window.
        /// </summary>
        private void ToggleToPlanningView()
        {
            bool hasPlanningReadAccess = PermissionManager.Instance.HasAccess(FeatureIds.ActivitiesPlanningFeature, 1, Context);

            if (!hasPlanningReadAccess)
            {
                JCMsgBox.ShowError(UIStrings.InvalidReadRights);
                return;
            }
            var planningCollectionView = new PlanningIndexedCollectionView(m_MatterIds, Context, ContainerManager, false);

            planningCollectionView.Title = planningCollectionView.GetDefaultTitle();
            // Loading is started asynchronously and not awaited, so the planning view is placed in
            // the container before its data has arrived.
            planningCollectionView.InitializeAsync();

            ContainerManager.ContainerModel.Content = planningCollectionView.ControlView;
        }

        /// <summary>
        /// Switching is unavailable in selection mode, while loading, or without planning read
        /// permission.
        /// </summary>
        protected virtual bool CanTogglePlanningView()
        {
            return !CloseOnSelect && IsLoading == 0 && PermissionManager.Instance.HasAccess(FeatureIds.ActivitiesPlanningFeature, 1, Context);
        }

        #region Archivage des activités
        /// <summary>
        /// Three-way state for the active/inactive preset; only its backing field and property are
        /// shown here.
        /// </summary>
        private enum ActivityStateCriteria
        {
            Active,
            Inactive,
            Both
        }
        ActivityStateCriteria m_ActualPresetCriteria = ActivityStateCriteria.Active;

        /// <summary>
        /// Setting the property raises a notification for ToggleIsCompletedFilterStyle so a bound
        /// style can follow the new state.
        /// </summary>
        private ActivityStateCriteria ActualPresetCriteria
        {
            get
            {
                return m_ActualPresetCriteria;
            }
            set
            {
                m_ActualPresetCriteria = value;
                NotifyPropertyChanged("ToggleIsCompletedFilterStyle");
            }
        }
        #endregion Archivage des activités

        #region Activation/Désactivation d'une activité

        /// <summary>
        /// Lazily created command that flips the completed flag of the selected activities.
        /// </summary>
        ICommand m_ToggleActiveInactiveCommand;

        public ICommand ToggleActiveInactiveCommand
        {
            get
            {
                if (m_ToggleActiveInactiveCommand == null)
                {
                    // Enabled only outside consultation-only mode, with a focused row, and while
                    // nothing is loading.
                    m_ToggleActiveInactiveCommand = new RelayCommand(x => ExecuteToggleActiveInactiveCommand(), x => !IsModeConsultationOnly && SelectedItem != null && IsLoading == 0);
                }
                return m_ToggleActiveInactiveCommand;
            }
        }

        /// <summary>
        /// Toggles the completed flag, saves on a background task, and then refreshes the toggle
        /// button's style, tooltip and command states.
        /// </summary>
        private async void ExecuteToggleActiveInactiveCommand()
        {
            if (SelectedItem != null && IsLoading == 0)
            {
                // The new value comes from the focused row alone and is applied to every selected
                // activity. For example, if the focused row is completed and two other selected
                // rows are not, all three are set to not completed.
                bool valueToSet = !IsSelectedActivityInactive();
                var activityCollection = GetSelectedActivities();

                // DeferRefresh holds back the list refresh until the save has finished and the
                // using block is disposed.
                using (ActivityReport.DeferRefresh())
                {
                    IsLoading++;
                    var status = Status.Success;

                    try
                    {
                        // Setting flags and saving happen off the UI thread; the collection is
                        // saved in one Save call after all flags are set.
                        await Task.Factory.StartNew(() =>
                        {
                            foreach (Activity activity in activityCollection)
                            {
                                activity.IsCompleted = valueToSet;
                            }
                            status = activityCollection.Save();
                        });

                        // A non-success status is shown with its readable text; exceptions thrown
                        // by the task are caught below and shown by message.
                        if (status != Status.Success)
                        {
                            JCMsgBox.ShowError(String.Format(UIStrings.ErrSaveStatus, CoreStringsHelper.GetStatusString(status)));
                        }
                    }
                    catch (Exception ex)
                    {
                        JCMsgBox.ShowError(ex.Message);
                    }

                    // IsLoading is decremented inside the deferred block, after both the success
                    // and the caught-exception paths.
                    IsLoading--;
                }

                NotifyPropertyChanged("ToggleActiveInactiveIconStyle");
                NotifyPropertyChanged("ToggleActiveInactiveTooltip");

                // Asks WPF to re-query CanExecute so buttons that depend on IsLoading and the
                // selection update immediately.
                CommandManager.InvalidateRequerySuggested();
            }
        }

        /// <summary>
        /// Builds a button whose command, style and tooltip are all bound by name, so the style and
        /// tooltip follow the notifications raised by NotifyPropertyChanged and
        /// ExecuteToggleActiveInactiveCommand.
        /// </summary>
        private System.Windows.FrameworkElement GetToggleActiveInactiveButton()
        {
            Button toggleButton = new Button();
            Binding commandBinding = new Binding("ToggleActiveInactiveCommand");
            toggleButton.SetBinding(Button.CommandProperty, commandBinding);

            Binding styleBinding = new Binding("ToggleActiveInactiveIconStyle");
            toggleButton.SetBinding(Button.StyleProperty, styleBinding);

            Binding tooltipBinding = new Binding("ToggleActiveInactiveTooltip");
            toggleButton.SetBinding(Button.ToolTipProperty, tooltipBinding);

            toggleButton.DataContext = this;
            return toggleButton;
        }

        /// <summary>
        /// Inactive means the focused row's IsCompleted flag is set; with no focused row the result
        /// is false.
        /// </summary>
        private Boolean IsSelectedActivityInactive()
        {
            if (SelectedItem != null)
            {
                // The row is loaded if needed, because its data is only available after loading.
                if (!SelectedItem.IsLoaded)
                {
                    SelectedItem.Load();
                }
                ActivityReportItem activityData = SelectedItem.Data as ActivityReportItem;

                if (activityData.IsCompleted)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Chooses the icon from the focused row's state; the value is recomputed each time a
        /// binding reads it after a change notification.
        /// </summary>
        public Style ToggleActiveInactiveIconStyle
        {
            get
            {
                if (IsSelectedActivityInactive())
                {
                    return JCCoreResource.Instance.Dictionary["IsActivityInactiveButton"] as Style;
                }
                else
                {
                    return JCCoreResource.Instance.Dictionary["IsActivityActiveButton"] as Style;
                }
            }
        }

        /// <summary>
        /// The tooltip names the action the button will perform: a completed activity offers
        /// activation, any other offers deactivation.
        /// </summary>
        public string ToggleActiveInactiveTooltip
        {
            get
            {
                if (IsSelectedActivityInactive())
                {
                    return UIStrings.ActivityActivate;
                }
                else
                {
                    return UIStrings.ActivityDesactivate;
                }
            }
        }
        #endregion Activation/Désactivation d'une activité

        #region Transfert activité à un autre collaborateur

        ICommand m_TransferAssigneeCommand;

        /// <summary>
        /// Lazily created command that opens the assignee transfer dialog for the focused activity.
        /// </summary>
        public ICommand TransferAssigneeCommand
        {
            get
            {
                if (m_TransferAssigneeCommand == null)
                {
                    m_TransferAssigneeCommand = new RelayCommand(x => ExecuteTransferAssigneeCommand(), x => CanExecuteTransferAssigneeCommand());
                }
                return m_TransferAssigneeCommand;
            }
        }

        /// <summary>
        /// Enabled for a focused row when fewer than two rows are selected, and with the permission
        /// check on feature -1001 at level 2.
        /// </summary>
        private bool CanExecuteTransferAssigneeCommand()
        {
            return (SelectedItem != null && SelectedItems.Count() < 2 && PermissionManager.Instance.HasAccess(-1001, 2, Context));
        }

        private void ExecuteTransferAssigneeCommand()
        {
            Activity activity = GetSelectedActivity();
            if (activity != null)
            {
                // The dialog takes an array, but only the single selected activity is passed.
                ActivityMultiEditAssigneeView view = new ActivityMultiEditAssigneeView(new Activity[] { activity }, Context);
                view.ShowDialog();
            }
        }
        #endregion Transfert activité à un autre collaborateur

        #region Changement de matter d'une activité

        ICommand m_ChangeMatterCommand;

        /// <summary>
        /// Lazily created command that moves the selected activity to another matter.
        /// </summary>
        public ICommand ChangeMatterCommand
        {
            get
            {
                if (m_ChangeMatterCommand == null)
                {
                    m_ChangeMatterCommand = new RelayCommand(x => ExecuteChangeMatterCommand(), x => CanExecuteChangeMatterCommand());
                }
                return m_ChangeMatterCommand;
            }
        }

        /// <summary>
        /// Requires one focused row with no multi-selection, no loading in progress and not
        /// consultation-only mode.
        /// </summary>
        protected bool CanExecuteChangeMatterCommand()
        {
            return SelectedItem != null && IsLoading == 0 && !IsModeConsultationOnly && SelectedItems.Count() < 2;
        }

        /// <summary>
        /// Flow: load the selected activities, let the user pick a matter, confirm with its number,
        /// then change every activity's matter in one storage transaction on a background task.
        /// </summary>
        protected async void ExecuteChangeMatterCommand()
        {
            var activities = GetSelectedActivities();
            if (activities.Count > 0)
            {
                Matter matter = MatterHelper.SelectMatter(Context);
                if (matter != null)
                {
                    // Any answer other than Yes leaves the activities unchanged.
                    if (JCMsgBox.ShowYesNo(string.Format(BUIStrings.WarningChangeActivityMatter, matter.Number)) != MessageBoxResult.Yes)
                    {
                        return; // User canceled the process
                    }

                    // IsLoading is raised before the work and lowered after the try and catch, so
                    // it is restored on both the success and the error path.
                    IsLoading++;
                    try
                    {
                        var status = Status.Success;

                        using (ActivityReport.DeferRefresh())
                        {
                            await Task.Factory.StartNew(() =>
                            {
                                // The storage transaction wraps all the changes; its returned
                                // status replaces the loop's status.
                                status = Context.Storage.Transaction(() =>
                                {
                                    foreach (Activity activity in activities)
                                    {
                                        status = BTActivity.ChangeActivityMatter(activity, matter);
                                        // The first failed change stops the loop and its status is
                                        // returned from the transaction delegate.
                                        if (status != Status.Success)
                                        {
                                            break;
                                        }
                                    }
                                    return status;
                                }, true);
                            });
                        }

                        // A non-success status is shown after the deferred refresh has been
                        // released.
                        if (status != Status.Success)
                        {
                            JCMsgBox.ShowError(String.Format(UIStrings.ErrSaveStatus, CoreStringsHelper.GetStatusString(status)));
                        }
                    }
                    catch (Exception ex)
                    {
                        JCMsgBox.ShowError(ex.Message);
                    }
                    IsLoading--;

                    // Re-queries CanExecute because these commands depend on IsLoading.
                    CommandManager.InvalidateRequerySuggested();
                }
            }


        }

        #endregion Changement de matter d'une activité

        #region Changement de planification d'une activité

        ICommand m_ChangePlanningCommand;

        /// <summary>
        /// Lazily created command for the planning change of the selected activities.
        /// </summary>
        public ICommand ChangePlanningCommand
        {
            get
            {
                if (m_ChangePlanningCommand == null)
                {
                    m_ChangePlanningCommand = new RelayCommand(x => ExecuteChangePlanningCommand(), x => CanExecuteChangePlanningCommand());
                }
                return m_ChangePlanningCommand;
            }
        }

        
        /// <summary>
        /// Unlike the matter change, this command allows a multi-row selection.
        /// </summary>
        private bool CanExecuteChangePlanningCommand()
        {
            
            return SelectedItem != null && IsLoading == 0 && !IsModeConsultationOnly;
        }
        
        /// <summary>
        /// Lets the user pick a planning within the view's matter scope, then runs a storage
        /// transaction on a background task inside DeferRefresh with IsLoading raised.
        /// </summary>
        private async void ExecuteChangePlanningCommand()
        {
            var activities = GetSelectedActivities();
            if (activities.Count > 0)
            {
                // The planning choice is limited by m_MatterIds; a null result ends the command
                // without changes.
                var planning = EventHelper.SelectPlanning(Context, m_MatterIds);
                
                if (planning != null)
                {
                    IsLoading++;
                    var status = Status.Success;

                    using (ActivityReport.DeferRefresh())
                    {
                        await Task.Factory.StartNew(() =>
                        {
                            status = Context.Storage.Transaction(() =>
                            {
                                foreach (Activity activity in activities)
                                {
                                    if (status != Status.Success)
                                    {
                                        break;
                                    }
                                }
                                return status;
                            }, true);
                        });
                    }

                    // Failures are reported after the deferred refresh has been released.
                    if (status != Status.Success)
                    {
                        JCMsgBox.ShowError(String.Format(UIStrings.ErrSaveStatus, CoreStringsHelper.GetStatusString(status)));
                    }
                    IsLoading--;

                    CommandManager.InvalidateRequerySuggested();
                }
            }
        }
        

        #endregion Changement de planification d'une activité

        #endregion Commands

        /// <summary>
        /// The base view identifies rows by the report item's Id, which is the activity id used by
        /// the selection helpers.
        /// </summary>
        protected override int GetVirtualObjectId(ActivityReportItem virtualObject)
        {
            return virtualObject.Id;
        }

        /// <summary>
        /// Collects ids under a progress dialog, loads them into a detailed report view, and runs
        /// that view's own Excel export when the load succeeds and a collection exists.
        /// </summary>
        public virtual void GenerateDetailedReportToExcel()
        {
            ActivityDetailedReportView view = new ActivityDetailedReportView(Context);

            // A null result means no ids were collected, in which case no report is loaded or
            // exported.
            var activities = LoadActivities(BUIStrings.ActivityDetailedReportTitle);
            if (activities != null)
            {
                bool bOK = view.LoadReport(activities);
                if (bOK && view.Collection != null)
                {
                    view.ExportToExcelCommand.Execute(null);
                }
            }
        }

        /// <summary>
        /// Backing list for the export dropdown, filled in BuildToolBar and bound by
        /// GetExportToExcelCommandButton.
        /// </summary>
        ObservableCollection<NamedRelayCommand> m_ExportToExcelCommands;
        public ObservableCollection<NamedRelayCommand> ExportToExcelCommands
        {
            get
            {
                return m_ExportToExcelCommands;
            }

            set
            {
                if (m_ExportToExcelCommands != value)
                {
                    m_ExportToExcelCommands = value;
                    NotifyPropertyChanged("ExportToExcelCommands");
                }
            }
        }

        #region private parts


        /// <summary>
        /// Same split-button layout as the add button, but the styles and background are resource
        /// references, so WPF resolves them from the element's resource lookup and follows later
        /// changes to those resources.
        /// </summary>
        private System.Windows.FrameworkElement GetExportToExcelCommandButton()
        {
            JCDropDownButton exportButton = new JCDropDownButton();

            // The main part runs ExportToExcelCommand and the drop part lists
            // ExportToExcelCommands, both resolved against this view through its DataContext.
            Binding exportButtonDefaultCommandBinding = new Binding("ExportToExcelCommand");
            exportButton.SetBinding(JCDropDownButton.CommandProperty, exportButtonDefaultCommandBinding);

            Binding exportButtonCommandBinding = new Binding("ExportToExcelCommands");
            exportButton.SetBinding(JCDropDownButton.CommandListProperty, exportButtonCommandBinding);

            exportButton.SetValue(FrameworkElement.ToolTipProperty, UIStrings.TxtExportToExcelCommand);
            exportButton.SetResourceReference(JCDropDownButton.ButtonStyleProperty, "ExportToExcelButton");
            exportButton.SetResourceReference(JCDropDownButton.DropButtonStyleProperty, "DropDownButton");
            exportButton.SetResourceReference(System.Windows.Controls.Control.BackgroundProperty, "ToolbarBackground");
            exportButton.SetValue(System.Windows.Controls.Control.BorderThicknessProperty, new Thickness(0));

            exportButton.DataContext = this;
            return exportButton;
        }

        /// <summary>
        /// Runs DoLoadActivities on a worker task from the progress model's start action and ends
        /// the progress when that task completes, whether it faults or not.
        /// </summary>
        protected int[] LoadActivities(string progressTitle, bool doFetch = true)
        {
            int[] activities = null;

            var m_Progress = new JCProgressModel(new JCProgress() { }) { Title = progressTitle };
            m_Progress.Progress.Description = UIStrings.Initialization;
            m_Progress.OnStartAction = () =>
            {
                // activities is captured by the closure and assigned on the worker thread when
                // DoLoadActivities returns.
                Task.Factory.StartNew(() => activities = DoLoadActivities(doFetch, m_Progress.Progress)).ContinueWith(x => { m_Progress.End(); });
            };
            m_Progress.Start();

            // Returns the captured variable as it stands when Start returns; it stays null until
            // DoLoadActivities has assigned it.
            return activities;
        }

        /// <summary>
        /// Chooses the ids to export: a partial selection yields the selected ids, while no
        /// selection or a selection covering every row yields all ids. For example, 3 of 10 rows
        /// selected gives 3 ids and 10 of 10 gives GetAllIds.
        /// </summary>
        private int[] DoLoadActivities(bool doFetch, JCProgress progress)
        {
            progress.Description = UIStrings.LoadingActors;

            int[] activities = null;

            if (SelectedItems.Count() > 0 && SelectedItems.Count() < Collection.Count)
            {
                activities = GetSelectedIds();
            } else
            {
                activities = GetAllIds();
            }

            return activities;
        }
        #endregion private method
    }
}
