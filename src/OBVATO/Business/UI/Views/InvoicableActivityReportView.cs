/*
 * Shows a virtualized, multi-select grid of invoicable activities, optionally limited to a set of
 * matter ids and a maximum TEC date, and lets the user open, add or delete activities. The
 * constructor stores the matter ids and the date before InitializePresetCriteria reads them, and
 * it preselects the Done status classification as a filter. The overrides give the base view its
 * collection, filters, columns and toolbar, and AttachCollection sorts rows by TEC date. The open
 * and add commands show ActivityEditView dialogs. When exactly one matter id was given, the matter
 * columns are hidden and GetMatters uses that matter without showing a picker.
 */
namespace OBVATO.Business.UI.Views
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Threading.Tasks;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;

    using OBVATO.Business.Model;
    using Licensing;
    using Utilities;
    using Utilities.Extensions;
    using Core.UI;
    using Core.Tools;
    using Core.Filter;
    using Core.DataObjects;
    using Core.BusinessTools;

    using Classes;

    /// <summary>
    /// Activités facturables
    /// </summary>
    public class InvoicableActivityReportView : JCVirtualizedObjectCollectionView<InvoicableActivityReportItem>
    {

        /// <summary>
        /// Null, a single id or several ids; exactly one id switches the view to single-matter
        /// behaviour in BuildColumnDefinitions and GetMatters.
        /// </summary>
        protected int[] m_MatterIds;
        bool? m_IsModeConsultationOnly;
        ActivityPreviewView m_ActivityPreviewModel;
        /// <summary>
        /// Upper TEC date bound, passed through to the preset criteria.
        /// </summary>
        DateTime? m_MaxTECDate;

        /// <summary>
        /// The fields must be assigned before InitializePresetCriteria, which builds PresetCriteria
        /// from m_MatterIds and m_MaxTECDate.
        /// </summary>
        public InvoicableActivityReportView(int[] matterIds, Context context, JCContainerManager containerManager = null, bool closeOnSelect = false, DateTime? maxTECDate = null, ICriteria presetCriteria = null)
            : base(presetCriteria, context, containerManager, closeOnSelect)
        {
            m_MatterIds = matterIds;
            m_MaxTECDate = maxTECDate;

            ModelUniqueTag = "ClientInvoiceActivityView";

            AllowSelectionMultiple = true;
            HeadersVisibility = DataGridHeadersVisibility.All;

            // Status classification
            ClassificationItem classificationItem = BTActivity.GetDefaultStatusClassification(context, ActivityStatusIds.Done);
            // The filter text takes the form "state:<classification id>" and selects the default
            // classification for the Done status.
            SelectedFilters = "state:" + classificationItem.Id.ToString();

            InitializePresetCriteria();

            CanAddItems = true;
            IsVirtualizing = true;
            VirtualizationMode = VirtualizationMode.Standard;
        }

        /// <summary>
        /// Returns an empty, description-sorted collection when no report collection is attached or
        /// it holds no ids; otherwise it loads the activities whose identifiers are in GetAllIds
        /// with a single In criterion.
        /// </summary>
        public ActivityCollection GetAllActivities()
        {
            ActivityCollection act_col = new ActivityCollection(Context);
            act_col.SortDescriptor.Add(EventEntity.Activity, ActivityAttributes.Description, SortOrder.Ascending);

            if (InvoicableActivityReport != null)
            {
                int[] activityIds = GetAllIds();
                // The load is skipped for an empty id array, so the result stays empty instead of
                // querying with an empty In list.
                if (activityIds.Length > 0)
                    act_col.Load(new Criterion(EventEntity.Activity, StandardAttributes.OccIdentifier, activityIds, Criterion.Operators.In));
            }
            return act_col;
        }

        public ActivityCollection GetSelectedActivities()
        {
            ActivityCollection act_col = new ActivityCollection(Context);
            act_col.SortDescriptor.Add(EventEntity.Activity, ActivityAttributes.Description, SortOrder.Ascending);

            int[] activityIds = base.GetSelectedIds();
            if (activityIds.Length > 0)
                act_col.Load(new Criterion(EventEntity.Activity, StandardAttributes.OccIdentifier, activityIds, Criterion.Operators.In));

            return act_col;
        }

        /// <summary>
        /// Returns null when GetSelectedId gives 0 or a negative value; otherwise it creates the
        /// activity through ActivityCreator.
        /// </summary>
        public Activity GetSelectedActivity()
        {
            Activity activity = null;
            int id = GetSelectedId();
            if (id > 0)
                activity = Singleton<ActivityCreator>.Instance.Create(id, Context);

            return activity;
        }

        /// <summary>
        /// Computed once on first read, then cached in m_IsModeConsultationOnly; it is true when
        /// the permission check with these codes fails.
        /// </summary>
        public bool IsModeConsultationOnly
        {
            get
            {
                if (!m_IsModeConsultationOnly.HasValue)
                    m_IsModeConsultationOnly = !Singleton<PermissionManager>.Instance.HasAccess(-1001, 2, Context);

                return m_IsModeConsultationOnly.Value;
            }
        }

        #region Overrides

        protected void InitializePresetCriteria()
        {
            PresetCriteria = BTActivity.GetTECIndexedActitiyAdditionalCriteria(m_MatterIds, m_MaxTECDate, Context, true, false);
        }

        protected override IList CreateCollection(Context context, ICriteria presetCriteria)
        {
            return new VirtualizedInvoicableActivityReport(context, presetCriteria);
        }

        protected override FilterCollection CreateFilters(Context context)
        {
            return new InvoicableActivityReportFilters(context) { MatterIds = m_MatterIds };
        }

        protected override bool CanExecuteOpenItem(object paramter)
        {
            // Because && binds tighter than ||, this is true when the selected item is loaded or
            // when any items are selected.
            return (SelectedItem != null && SelectedItem.IsLoaded || SelectedItems.Any());
        }

        protected override void SyncFilters(FilterCollection filters)
        {
            // The BTActivity sync, which is given PresetCriteria and m_normalFilters, runs before
            // the base sync.
            BTActivity.SyncInvoicableActivityReportFilters(Context, filters, m_normalFilters, PresetCriteria, true);
            base.SyncFilters(filters);
        }

        protected override void BuildColumnDefinitions()
        {
            ColumnDefinitions.Add(
                   new JCTextColumnDefinition(UIStrings.ReminderStart, "Data.StartTime")
                   {
                       Width = 150,
                       IsReadOnly = true,
                       IsSortable = true,
                       Converter = new JCDateTimeConverter(Context)
                   });

            // The matter columns appear for no ids or several ids and are hidden when exactly one
            // matter is shown, since every row would repeat it.
            if (m_MatterIds == null || m_MatterIds.Length != 1)
            {
                ColumnDefinitions.Add(
                 new JCTextColumnDefinition(BUIStrings.MatterNumber, "Data.MatterNumber")
                 {
                     IsReadOnly = true,
                     IsSortable = true
                 });

                ColumnDefinitions.Add(
                new JCTextColumnDefinition(BUIStrings.MatterDescriptionFull, "Data.MatterDescription")
                {
                    IsReadOnly = true,
                    IsSortable = true
                });
            }

            ColumnDefinitions.Add(
                 new JCTextColumnDefinition(BUIStrings.ActivityDefCode, "Data.DefinitionCode")
                 {
                     IsReadOnly = true,
                     IsSortable = true
                 });

            ColumnDefinitions.Add(
               new JCTextColumnDefinition(UIStrings.TxtDescription, "Data.Description")
               {
                   Width = 300,
                   IsReadOnly = true,
                   IsSortable = true,
                   Converter = new JCFlattenStringConverter()
               });


            // With "0.00##", 12.5 shows as 12.50 and 3.14159 as 3.1416: at least two and at most
            // four decimals.
            ColumnDefinitions.Add(
               new JCTextColumnDefinition(UIStrings.TxtAmount, "Data.InvoicableAmount")
               {
                   IsReadOnly = true,
                   IsSortable = true,
                   StringFormat = "0.00##"
               });

            // JCBooleanToStringConverter renders the flag as text.
            ColumnDefinitions.Add(
                new JCTextColumnDefinition(FinanceStrings.TPSTVHTaxes, "Data.IsTPS")
                {
                    IsReadOnly = true,
                    IsSortable = true,
                    Converter = new JCBooleanToStringConverter()
                });

            ColumnDefinitions.Add(
                new JCTextColumnDefinition(FinanceStrings.TVQTVPTaxes, "Data.IsTVQ")
                {
                    IsReadOnly = true,
                    IsSortable = true,
                    Converter = new JCBooleanToStringConverter()
                });
        }

        protected VirtualizedInvoicableActivityReport InvoicableActivityReport => Collection as VirtualizedInvoicableActivityReport;

        protected override void BuildToolBar()
        {
            //left buttons
            LeftToolbarItems.Add(
                new JCStandardToolbarItemModel(
                     Singleton<JCCoreResource>.Instance.Dictionary["RefreshButton"] as Style,
                     ClearFiltersCommand,
                     UIStrings.ResetFilters));
            // The add command sits after the reset button on the left; its CanExecute also checks
            // licensing-independent permissions below.
            SetAddItemCommandToolbarItem();

            //right buttons
            RightToolbarItems.Add(
                new JCStandardToolbarItemModel(
                    Singleton<JCCoreResource>.Instance.Dictionary["EditButton"] as Style,
                    OpenItemCommand,
                    UIStrings.ToolTipEdit));
            RightToolbarItems.Add(
                new JCStandardToolbarItemModel(
                    Singleton<JCCoreResource>.Instance.Dictionary["DeleteButton"] as Style,
                    DeleteItemCommand,
                    UIStrings.ToolTipDelete));
        }

        public override void AttachCollection()
        {
            base.AttachCollection();
            if (InvoicableActivityReport != null)
            {
                // DeferRefresh groups the clear and the add, so the view refreshes once with the
                // new TEC date ascending sort.
                using (InvoicableActivityReport.DeferRefresh())
                {
                    InvoicableActivityReport.SortDescriptions.Clear();
                    InvoicableActivityReport.SortDescriptions.Add(new SortDescription("Data.TECDate", ListSortDirection.Ascending));
                }
            }
        }

        protected override int GetVirtualObjectId(InvoicableActivityReportItem virtualObject)
        {
            return virtualObject.Id;
        }

        #endregion

        #region Commands

        protected override void ExecuteOpenItem(object parameter)
        {
            // The id is captured before the dialog so that the same row can be reselected once the
            // collection changes.
            int selectedId = GetSelectedId();

            if (SelectedItems.Any())
            {
                if (CloseOnSelect)
                {
                    // In selection mode the container closes with true and nothing is edited.
                    base.ContainerManager.CloseContainer(true);
                }
                else
                {
                    Activity activity = GetSelectedActivity();
                    if (activity != null)
                    {
                        Activity editableActivity = Singleton<ActivityCreator>.Instance.Create(activity.Id, Context);

                        if (editableActivity != null)
                        {
                            ActivityModel activityModel = new ActivityModel(editableActivity);

                            ActivityEditView view = new ActivityEditView(activityModel, null, Context, null, true)
                            {
                                ReadOnlyOverride = !Singleton<PermissionManager>.Instance.HasAccess(-1011, 1, Context)
                            };
                            if (view.ShowDialog())
                            {
                                view.Model = null;
                                // After a confirmed edit, the code waits 100 ms, then returns to
                                // the UI thread and reselects the row whose Data.Id matches. Items
                                // with no Data yet are skipped.
                                Task.Factory.Delay(100).ContinueWith(x =>
                                    JCUIDispatcher.ExecuteUI(() =>
                                    {
                                        if (InvoicableActivityReport != null)
                                        {
                                            SelectedItem = InvoicableActivityReport.Where(y => y.Data != null && y.Data.Id == selectedId).FirstOrDefault();
                                        }
                                    }));

                            }
                        }
                    }
                }
            }

        }

        protected override void ExecuteAddItem(object parameter)
        {
            // The add is abandoned when the license check does not succeed.
            if (!LicensingRights.IsAllowed("JEMOD", true, Context).Successful)
            {
                return;
            }
            // Single selection is requested. The first matter seeds the new activity, and the
            // whole list is still handed to the edit view.
            List<Matter> matters = GetMatters(true);
            if (matters.Count > 0)
            {
                ActivityModel editableActivity = new ActivityModel(BTActivity.CreateActivity(matters.First(), Context));
                ActivityEditView view = new ActivityEditView(editableActivity, matters.ToArray(), Context, null, true);
                view.ShowDialog();
                view.Model = null;
            }
        }

        /// <summary>
        /// Both the base condition and this permission must hold.
        /// </summary>
        protected override bool CanExecuteAddItem(object parameter)
            => base.CanExecuteAddItem(parameter) && Singleton<PermissionManager>.Instance.HasAccess(-1001, 3, Context);

        protected override bool CanExecuteDeleteItem(object parameter)
            => base.CanExecuteDeleteItem(parameter) && Singleton<PermissionManager>.Instance.HasAccess(-1001, 4, Context);

        protected override void UpdatePreviewControl()
        {
            // No preview is shown for a selection.
            SelectedItemPreviewControl = null;
        }

        /// <summary>
        /// These overrides do not call the base class, so the base handling for load, unload and
        /// closing does not run for this view.
        /// </summary>
        protected override void OnControlViewLoaded(object sender, RoutedEventArgs eventArgs) { }

        protected override void OnControlViewUnloaded(object sender, RoutedEventArgs eventArgs) { }

        protected override void OnWindowClosing(object sender, CancelEventArgs e) { }

        /// <summary>
        /// Only changes to IndexedActivity objects are handled by this view.
        /// </summary>
        protected override bool CanExecuteDataObjectNotifier(DataObjectChangedEventArgs e)
        {
            return e.Data is IndexedActivity;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns an empty list when the read-permission check fails or the picker is cancelled.
        /// With exactly one matter id, it creates that matter directly without a permission check
        /// or dialog.
        /// </summary>
        List<Matter> GetMatters(bool single = false)
        {
            var matters = new List<Matter>();
            if (m_MatterIds == null || m_MatterIds.Length != 1)
            {
                if (!Singleton<PermissionManager>.Instance.HasAccess(-717, 1, Context))
                {
                    JCMsgBox.ShowError(UIStrings.InvalidReadRights);
                    return matters;
                }
                var filters = new Criteria();
                // This criterion keeps only matters whose End attribute is null. Matter ids
                // further restrict the picker when present.
                filters.Add(new Criterion(IndexedDataEntity.Matter, IndexedMatterAttributes.End, null, Criterion.Operators.Is));
                if (m_MatterIds != null)
                {
                    filters.Add(new Criterion(IndexedDataEntity.Matter, StandardAttributes.OccIdentifier, m_MatterIds, Criterion.Operators.In));
                }
                MatterReportView m = new MatterReportView(filters, true, Context);
                // Multiple picks are allowed only when single is false.
                m.AllowSelectionMultiple = !single;
                m.InitializeFind();
                if (m.ShowDialog())
                {
                    var col = m.GetSelectedMatters();
                    matters.AddRange(col);
                }
            }
            else
            {
                matters.Add(Singleton<MatterCreator>.Instance.Create(m_MatterIds.First(), Context));
            }
            return matters;
        }

        #endregion


    }

}
