/*
 * Presents matters in a virtualized, filterable grid with a preview pane, and drives the matter
 * actions around it: create, open, delete, reports, XML and Excel export, document generation and
 * import. Rows come from a VirtualizedMatterReport whose criteria are rebuilt by
 * BTMatter.BuildIndexedMatterPresetCriteria from the preset criteria and the active-only flag, so
 * creating the collection, syncing filters and toggling the flag all go through that same builder.
 * After every refresh a queued step recounts the rows, decides whether the active-only toggle is
 * shown and drops the cached create permission. Report and export actions take the selected matter
 * ids or else all ids of the view, capped at 2500, and the heavier loads run on background tasks
 * behind progress models. In picker mode (CloseOnSelect) the window is modal and opening an item
 * closes it with a true result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Threading.Tasks;
using System.Collections.ObjectModel;

using Microsoft.Win32;
using Newtonsoft.Json.Linq;

using OBVATO.DataContracts;
using OBVATO.Business.Model;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Collections;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.UI;
using OBVATO.Core.Types;
using OBVATO.Core.UI.Models;
using OBVATO.Core.Utils;
using OBVATO.DataImporter;
using OBVATO.ImportExport;
using OBVATO.Business.UI.ValriRio;
using OBVATO.Licensing;
using OBVATO.Reporting.Builder;
using OBVATO.Reporting.BusinessTools;
using OBVATO.Reporting.UI;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Classes;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// Rows are virtual list items whose Data is a MatterReportItem, which is why every column
    /// binding and every id lookup goes through Data.
    /// </summary>
    public class MatterReportView : JCVirtualizedObjectCollectionView<OBVATO.Core.DataObjects.MatterReportItem>
    {
        /// <summary>
        /// Preview model shared across selections: it is built on the first readable selection and
        /// afterwards reused by swapping its Data, so the preview control is not rebuilt on each
        /// click.
        /// </summary>
        private JCEditMatterModel m_MatterPreviewModel;

        /// <summary>
        /// Backing list for the report drop-down. BuildToolBar assigns it only when the user can
        /// access the main matter tab; otherwise it stays null and no report button is added.
        /// </summary>
        private ObservableCollection<NamedRelayCommand> m_ReportCommands;

        /// <summary>
        /// Cached answer of BTMatter.CanCreateMatter. Null means not yet asked.
        /// OnCollectionRefreshed resets it to null, so the permission is asked again after each
        /// refresh.
        /// </summary>
        private bool? m_CanExecuteAddItem;

        #region Constructors
        /// <summary>
        /// CloseOnSelect turns the view into a picker: ShowDialog goes modal and opening an item
        /// accepts the selection instead of editing it.
        /// </summary>
        public MatterReportView(OBVATO.Core.Filter.ICriteria presetCriteria, bool CloseOnSelect, OBVATO.Core.DataObjects.Context context, JCContainerManager containerManager = null) :
            base(presetCriteria, context, containerManager, CloseOnSelect)
        {
            AllowSelectionMultiple = true;
            ModelUniqueTag = "MatterReportView";
            ShowFilterActive = true;
            CanEditPivotColumn = true;
            CanEditFilters = true;

            // This is a virtual call made from the constructor. An override in a derived class
            // therefore runs before that class's own constructor body has set any of its fields.
            InitializePresetCriteria();
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Read only in BuildToolBar. It must be set before the toolbar is built to keep the
        /// active-only toggle button off the toolbar.
        /// </summary>
        public bool DisableFilterActive { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Picker mode blocks until the window closes, returns its dialog result and then detaches
        /// the collection. Otherwise the window opens non-modal and the method returns true at
        /// once.
        /// </summary>
        public bool ShowDialog()
        {
            var window = new JCEmptyWindow
            {
                JCIconPath = OBVATO.Utilities.Singleton<JCCoreResource>.Instance.Dictionary["MatterIcon"] as System.Windows.Style,
                WindowState = System.Windows.WindowState.Maximized
            };
            if (CloseOnSelect)
            {
                bool dialogResult = ContainerManager.ShowModal(window,
                    GetWindowTitle(), ControlView, this);
                DetachCollection();
                return dialogResult;
            }

            ContainerManager.ShowNonModal(window, GetWindowTitle(), ControlView, this);
            // Clearing Collection on close frees the virtualized data. From then on MatterReport
            // is null, which the refresh and toggle-visibility code checks for.
            window.Closed += (x, y) => { Collection = null; };
            return true;
        }

        /// <summary>
        /// Get All
        /// </summary>
        /// <returns></returns>
        public OBVATO.Core.DataObjects.MatterCollection GetAllMatter()
        {
            // Returns an empty, unloaded collection rather than null when the view has no
            // VirtualizedMatterReport or no ids. Otherwise it holds every matter id in the view,
            // sorted by number in descending order.
            OBVATO.Core.DataObjects.MatterCollection matters = new OBVATO.Core.DataObjects.MatterCollection(Context);
            matters.SortDescriptor.Add(MatterEntity.Matter, MatterAttributes.Number, OBVATO.Core.DataObjects.SortOrder.Descending);

            if (MatterReport != null)
            {
                var ids = GetAllIds();
                // An empty id list is never sent as an IsIn criterion; the collection is simply
                // left unloaded.
                if (ids.Length > 0)
                    matters.Load(new Criterion(MatterEntity.Matter, StandardAttributes.Id, ids, Criterion.Operators.IsIn, null), 0, 0);
            }
            return matters;
        }

        /// <summary>
        /// Get Selected
        /// </summary>
        /// <returns></returns>
        public OBVATO.Core.DataObjects.MatterCollection GetSelectedMatters()
        {
            // Same loading as GetAllMatter, but from the selected ids, and without checking
            // MatterReport first.
            OBVATO.Core.DataObjects.MatterCollection matters = new OBVATO.Core.DataObjects.MatterCollection(Context);
            matters.SortDescriptor.Add(MatterEntity.Matter, MatterAttributes.Number, OBVATO.Core.DataObjects.SortOrder.Descending);

            int[] ids = GetSelectedIds();
            if (ids.Length > 0)
                matters.Load(new Criterion(MatterEntity.Matter, StandardAttributes.Id, ids, Criterion.Operators.IsIn, null), 0, 0);
            return matters;
        }

        /// <summary>
        /// Retrieve first selected item matter
        /// </summary>
        /// <returns></returns>
        public OBVATO.Core.DataObjects.Matter GetSelectedMatter()
        {
            OBVATO.Core.DataObjects.Matter matter = null;
            // No positive id means no matter is created and null is returned.
            int id = GetSelectedId();
            if (id > 0)
            {
                matter = OBVATO.Utilities.Singleton<OBVATO.Core.DataObjects.MatterCreator>.Instance.Create(id, Context);
            }
            return matter;
        }

        #endregion

        #region Protected Methods
        protected virtual void InitializePresetCriteria()
        {
            // The active-only argument is null here. CreateCollection, SyncFilters and
            // DoToggleFilterActive pass ShowFilterActive to the same builder instead.
            PresetCriteria = BTMatter.BuildIndexedMatterPresetCriteria(PresetCriteria, null, Context, true);

        }

        protected override IList CreateCollection(OBVATO.Core.DataObjects.Context context, ICriteria presetCriteria)
        {
            // The active-only flag is applied when the collection is built: the criteria passed in
            // are wrapped again together with ShowFilterActive.
            return new OBVATO.Core.DataObjects.VirtualizedMatterReport(context,
                BTMatter.BuildIndexedMatterPresetCriteria(presetCriteria, ShowFilterActive, context, true));
        }

        protected override Core.Filter.FilterCollection CreateFilters(OBVATO.Core.DataObjects.Context context)
        {
            return new OBVATO.Core.DataObjects.MatterReportFilters(context);
        }
        protected override void AddMultiFilterItem(Core.Filter.MultiFilter filter)
        {
            // Only multi-filters whose editable class is Actor are handled; for any other class
            // nothing is added. Cancelling the actor picker returns null and also adds nothing.
            if (filter.EditableItemClassId == OBVATO.Classes.ClassIds.Get(typeof(OBVATO.Core.DataObjects.Actor)))
            {
                OBVATO.Core.DataObjects.ActorCollection actors = ActorHelper.SelectActors(Context, ActorMenuType.All, null, null);
                if (actors != null)
                {
                    foreach (OBVATO.Core.DataObjects.Actor actor in actors)
                    {
                        // Each chosen actor becomes one filter entry keyed by its id and labelled
                        // with its display name.
                        filter.Add(new FilterItem(actor.Id, actor.DisplayName));
                    }
                }
            }
        }

        protected override void ExecuteAddItem(object parameter)
        {
            // A null model, for example when creation is abandoned, skips the editor. The list is
            // not refreshed here.
            var model = MatterHelper.CreateMatter(Context);
            if (model != null)
            {
                MatterHelper.EditMatter(model.Id, Context);
            }
        }

        protected override bool CanExecuteAddItem(object parameter)
        {
            // The first call asks BTMatter; later calls reuse the cached value until the next
            // collection refresh clears it.
            if (m_CanExecuteAddItem == null)
            {
                m_CanExecuteAddItem = BTMatter.CanCreateMatter(Context);
            }
            return m_CanExecuteAddItem.Value;
        }

        protected override void ExecuteOpenItem(object parameter)
        {
            // Nothing happens without a selection.
            if (SelectedItems.Any())
            {
                if (CloseOnSelect)
                {
                    // In picker mode a true close result is what ShowDialog then returns to the
                    // caller.
                    ContainerManager.CloseContainer(true);
                    return;
                }
                int id = GetSelectedId();
                // An id of 0 (see GetVirtualObjectId) opens nothing.
                if (id != 0)
                    MatterHelper.EditMatter(id, Context);
            }
        }

        /// <summary>
        /// Steps in order: deletion rule check, confirmation, delete, then refresh. Each failure
        /// shows an error and stops before any later step runs.
        /// </summary>
        protected override void ExecuteDeleteItem(object parameter)
        {
            int matterId = GetSelectedId();
            if (matterId > 0)
            {
                string matterNumber = String.Empty;
                // The rule check also returns the matter number, which goes into the error text
                // when the delete is refused.
                if (!BTMatter.CanDeleteMatter(matterId, Context, out matterNumber))
                {
                    JCMsgBox.ShowError(String.Format(OBVATO.Core.UI.UIStrings.ErrDeleteStatus, matterNumber));
                    return;
                }

                var matter = OBVATO.Utilities.Singleton<OBVATO.Core.DataObjects.MatterCreator>.Instance.Create(matterId, Context);
                // The confirmation defaults to No, so pressing Enter does not delete.
                MessageBoxResult result = JCMsgBox.ShowYesNo(OBVATO.Core.UI.UIStrings.TxtDeleteConfirm,
                    MessageBoxYesNoAction.NoDefault);
                if (result == MessageBoxResult.Yes)
                {
                    OBVATO.Core.DataObjects.Status status = BTMatter.DeleteMatter(matterId, Context);
                    if (status != Core.DataObjects.Status.OK)
                    {
                        // A non-OK status shows its text and returns without refreshing, so the
                        // row stays in the grid.
                        JCMsgBox.ShowError(String.Format(OBVATO.Core.UI.UIStrings.ErrDeleteStatus, OBVATO.Core.CoreStringsHelper.GetStatusString(status)));
                        return;
                    }
                    // Runs only after a successful delete, to drop the removed matter from the
                    // view.
                    UpdateFilter();
                }
            }
        }
        protected override bool CanExecuteDeleteItem(object parameter)
        {
            // Both the base rule and the MatterCRUD feature permission at level 4 must pass.
            return base.CanExecuteDeleteItem(parameter) &&
                OBVATO.Utilities.Singleton<OBVATO.Core.BusinessTools.PermissionManager>.Instance.HasAccess(
                                               FeatureIds.MatterCRUDFeature,
                                               4, Context);

        }

        protected override void UpdatePreviewControl()
        {
            if (SelectedItem != null)
            {
                // Virtual items may arrive unloaded; loading first ensures Data holds the report
                // item before it is cast.
                if (!SelectedItem.IsLoaded)
                {
                    SelectedItem.Load();
                }
                var model = GetPreviewModel(SelectedItem.Data as OBVATO.Core.DataObjects.MatterReportItem);
                // A null model means no read access, and the preview is then cleared rather than
                // left showing the previous matter.
                SelectedItemPreviewControl = (model != null) ? model.PreviewControl : null;
            }
            else
            {
                SelectedItemPreviewControl = null;
            }
        }

        /// <summary>
        /// With a null item, the cached model is returned unchanged, which may be null or may still
        /// hold the previous matter. Denied read access returns null but keeps the cached model for
        /// later selections.
        /// </summary>
        protected virtual JCEditMatterModel GetPreviewModel(OBVATO.Core.DataObjects.MatterReportItem matterReportItem = null)
        {
            if (matterReportItem != null)
            {
                // The matter is re-created by id from MatterCreator, so the preview shows the full
                // matter and not just the report row.
                var matter = OBVATO.Utilities.Singleton<OBVATO.Core.DataObjects.MatterCreator>.Instance.Create(matterReportItem.Id, Context);
                if (OBVATO.Core.BusinessTools.BTMatter.HasReadAccessToMatter(matter))
                {
                    if (m_MatterPreviewModel == null)
                    {
                        m_MatterPreviewModel = new JCEditMatterModel(matter, Context);
                    }
                    else
                    {
                        m_MatterPreviewModel.Data = matter;
                    }
                }
                else
                    return null;
            }
            return m_MatterPreviewModel;
        }

        protected override void BuildColumnDefinitions()
        {
            // The icon column binds to the whole Data object and lets its converter pick the
            // image.
            this.ColumnDefinitions.Add(new JCIconColumnDefinition(BUIStrings.DocumentsType, "Data",
                new JCMatterReportIconConverter()) { IsReadOnly = true, UniqueTag = "MatterReportView.Icon" });

            // The Id column is added only when the DEVMAT licence check succeeds.
            if (OBVATO.Licensing.LicensingRights.IsAllowed("DEVMAT", false, Context).Successful)
            {
                this.ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.TxtId,
                    "Data.Id", true, true) { IsReadOnly = true, IsSortable = true, UniqueTag = "MatterReportView.Id" });
            }

            // The office column appears only when several bureaus are set up.
            if (OBVATO.Core.BusinessTools.BTInfoBureau.IsMultiBureau(Context))
            {
                this.ColumnDefinitions.Add(new JCTextColumnDefinition(
                    OBVATO.Core.CoreStrings.BureauTitle, "Data.InfoBureauIdentifiant") { IsReadOnly = true, IsSortable = true, UniqueTag = "MatterReportView.Office" });
            }
            // AlwaysVisible keeps the number column on screen even when the user hides columns.
            this.ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.TxtNumber,
                "Data.Number") { IsReadOnly = true, IsSortable = true, UniqueTag = "MatterReportView.Number", AlwaysVisible = true });

            this.ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.CivilMatterCourtOne,
                "Data.CourtNumber") { IsReadOnly = true, IsSortable = true, UniqueTag = "MatterReportView.CourtNumber" });

            this.ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.MatterDescription,
                "Data.Description") { Width = 300, IsReadOnly = true, IsSortable = true, Converter = new Core.UI.JCFlattenStringConverter(), UniqueTag = "MatterReportView.Description" });

            // Shows the display text of the type but sorts by the raw Data.Type value through
            // SortPathMember.
            this.ColumnDefinitions.Add(new JCTextColumnDefinition(OBVATO.Core.UI.UIStrings.TxtTypeGeneral,
                "Data.TypeString.Value") { Width = 150, IsReadOnly = true, IsSortable = true, SortPathMember = "Data.Type", UniqueTag = "MatterReportView.Type" });

            this.ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.ClientSupplier,
                "Data.ClientName") { Width = 200, IsReadOnly = true, IsSortable = true, UniqueTag = "MatterReportView.Client" });

            this.ColumnDefinitions.Add(new JCTextColumnDefinition(OBVATO.Core.CoreStrings.Responsible,
                "Data.ResponsibleName") { Width = 200, IsReadOnly = true, IsSortable = true, UniqueTag = "MatterReportView.Responsible" });

            this.ColumnDefinitions.Add(new JCTextColumnDefinition(OBVATO.Core.CoreStrings.MatterRoleClientResponsible,
                "Data.ERCActorName") { Width = 200, IsReadOnly = true, IsSortable = true, UniqueTag = "MatterReportView.ERCActorName" });

            // One converter instance serves both date columns.
            OBVATO.Core.UI.JCDateConverter dateConverter = new Core.UI.JCDateConverter();
            this.ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.MatterOpen,
                "Data.Start") { Width = 200, IsReadOnly = true, IsSortable = true, Converter = dateConverter, UniqueTag = "MatterReportView.Start" });

            this.ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.MatterEnd,
                "Data.End") { Width = 200, IsReadOnly = true, IsSortable = true, Converter = dateConverter, UniqueTag = "MatterReportView.End" });

            // The search-result column is the only text column left unsortable.
            this.ColumnDefinitions.Add(new JCTextColumnDefinition(OBVATO.Core.UI.UIStrings.TxtSearchColumnTitle,
                "Data.OtherResult") { IsReadOnly = true, UniqueTag = "MatterReportView.Other" });
        }

        protected override void BuildToolBar()
        {
            // The base toolbar items come first; the additions below are appended in order, which
            // sets their position on the toolbar.
            base.BuildToolBar();

            if (!DisableFilterActive)
            {
                LeftToolbarItems.Add(new JCStandardToolbarItemModel(GetFilterActiveCommandButton()));
            }
            
            // Each permission-gated group below checks its own feature at level 1 and is skipped
            // entirely when access is denied.
            if (OBVATO.Utilities.Singleton<OBVATO.Core.BusinessTools.PermissionManager>.Instance.HasAccess(
                           FeatureIds.GeneralImportExportXML,
                           1, Context))
            {
                LeftToolbarItems.Add(new JCStandardToolbarItemModel(
                         OBVATO.Utilities.Singleton<OBVATO.Core.UI.JCCoreResource>.Instance.Dictionary["ExportXMLButton"] as System.Windows.Style,
                         ExportXML, OBVATO.Core.UI.UIStrings.ExportXMLTitle));
            }

            if (OBVATO.Utilities.Singleton<OBVATO.Core.BusinessTools.PermissionManager>.Instance.HasAccess(
                            FeatureIds.GeneralProductionValriRio,
                            1, Context))
           
            {
                LeftToolbarItems.Add(new JCStandardToolbarItemModel(
                    GenerateDocActorsItemToolBarButtonStyle,
                    GenerateDocActorsItemCommand, JDUIStrings.SelectProdContentTitle));
            }

            if (OBVATO.Utilities.Singleton<OBVATO.Core.BusinessTools.PermissionManager>.Instance.HasAccess(
                           FeatureIds.MainMatterTab,
                           1, Context))
            {

                // Every report command is disabled while IsLoading is non-zero, that is while a
                // refresh recount is running.
                ReportCommands = new ObservableCollection<NamedRelayCommand>();
                ReportCommands.Add(new NamedRelayCommand(
                    BUIStrings.RptListMatterTitle, x => ExecuteMatterListReportCommand(), x => IsLoading == 0
                ));
                ReportCommands.Add(new NamedRelayCommand(
                    BUIStrings.RptListMatterWithoutActivitiesTitle, x => ExecuteMatterListWithoutActivitiesCommand(), x => IsLoading == 0
                ));
                ReportCommands.Add(new NamedRelayCommand(
                    BUIStrings.MatterActiveReport, x => ExecuteActiveMatterListCommand(),
                    x => this.IsLoading == 0 && SelectedItems?.Count() <= 1
                ));
                ReportCommands.Add(new NamedRelayCommand(
                    BUIStrings.OpenOrCloseMatters, x => OpenOrCloseMatterListCommand(), x => IsLoading == 0
                ));
                // The drop-down binds to ReportCommands and SendToReportCommand through
                // GetReportsCommandButton.
                LeftToolbarItems.Add(new JCStandardToolbarItemModel(GetReportsCommandButton()));
            }

            if (OBVATO.Utilities.Singleton<OBVATO.Core.BusinessTools.PermissionManager>.Instance.HasAccess(
                           FeatureIds.GeneralTransfertExcel,
                           1, Context))
            {
                // Two entries: the base export of the current view, and the detailed per-matter
                // report.
                ExportToExcelCommands = new ObservableCollection<NamedRelayCommand>();
                ExportToExcelCommands.Add(new NamedRelayCommand(
                    OBVATO.Core.UI.UIStrings.TxtExportView, x => this.ExecuteExportToExcel(null), x => this.CanExecuteExportToExcel(null)
                ));
                ExportToExcelCommands.Add(new NamedRelayCommand(
                    OBVATO.Core.UI.UIStrings.TxtExportDetailView, x => GenerateDetailedReportToExcel(), x => this.CanExecuteExportToExcel(null)));
                LeftToolbarItems.Add(new JCStandardToolbarItemModel(GetExportToExcelCommandButton()));
            }

            if (OBVATO.Utilities.Singleton<OBVATO.Core.BusinessTools.PermissionManager>.Instance.HasAccess(
                FeatureIds.MainMatterTab,
                1, Context))
            {
                LeftToolbarItems.Add(new JCStandardToolbarItemModel(
                JCCoreControl.ResourceDictionary["SearchButton"] as System.Windows.Style,
                MatterSearchCommand, ModelStrings.MatterSearchTitle));

            }

            if (CanAddItems)
            {
                // Shown only when the base CanAddItems allows it; whether the command can run is
                // still decided by CanExecuteAddItem.
                RightToolbarItems.Add(new JCStandardToolbarItemModel(
                            JCCoreControl.ResourceDictionary["AddButton"] as System.Windows.Style,
                            AddItemCommand, OBVATO.Core.UI.UIStrings.ToolTipCreateMatter, ActorMenuType.MoralActor));
            }
            // The import button appears only when that import is switched on for this context.
            if (OBVATO.DataImporter.MaitreHelper.IsActivatedMaitreImport(Context))
            {
                RightToolbarItems.Add(new JCStandardToolbarItemModel(
                            OBVATO.Utilities.Singleton<JCCoreResource>.Instance.Dictionary["GotoFolderButton"] as System.Windows.Style,
                            ImportMaitreCommand, OBVATO.DataImporter.ImporterUIStrings.MaitreImportMatter));
            }
            // The accept button is needed only when the view is used as a picker.
            if (CloseOnSelect)
            {

                RightToolbarItems.Add(new JCStandardToolbarItemModel(
                    OBVATO.Utilities.Singleton<JCCoreResource>.Instance.Dictionary["ToolbarOkIconButton"] as System.Windows.Style,
                    AcceptSelectionCommand, OBVATO.Core.UI.UIStrings.TxtAcceptSelect));
            }
            RightToolbarItems.Add(new JCStandardToolbarItemModel(
                OBVATO.Utilities.Singleton<JCCoreResource>.Instance.Dictionary["EditButton"] as System.Windows.Style,
                OpenItemCommand, OBVATO.Core.UI.UIStrings.ToolTipEdit));

            RightToolbarItems.Add(new JCStandardToolbarItemModel(
                OBVATO.Utilities.Singleton<JCCoreResource>.Instance.Dictionary["DeleteButton"] as System.Windows.Style,
                DeleteItemCommand, OBVATO.Core.UI.UIStrings.ToolTipDelete));
        }

        protected override int GetVirtualObjectId(OBVATO.Core.DataObjects.MatterReportItem virtualObject)
        {
            // A null item maps to 0 rather than throwing.
            if (virtualObject == null)
                return 0;
            return virtualObject.Id;
        }

        public ObservableCollection<NamedRelayCommand> ReportCommands
        {
            get { return m_ReportCommands; }
            set
            {
                // The change event fires only on a new list reference, which is enough for
                // BuildToolBar's assignment to refresh the drop-down binding.
                if (m_ReportCommands != value)
                {
                    m_ReportCommands = value;
                    NotifyPropertyChanged("ReportCommands");
                }
            }
        }

        private FrameworkElement GetReportsCommandButton()
        {
            // The main part of the button runs SendToReportCommand, the matter list report, and
            // the drop part lists ReportCommands. Setting DataContext to this view makes both path
            // bindings resolve against it.
            JCDropDownButton b = new JCDropDownButton();
            var bindingCommand = new Binding()
            {
                Path = new PropertyPath(nameof(SendToReportCommand))
            };

            b.SetBinding(OBVATO.Core.UI.JCDropDownButton.CommandProperty, bindingCommand);

            var bindingList = new Binding()
            {
                Path = new PropertyPath(nameof(ReportCommands))
            };

            b.SetBinding(OBVATO.Core.UI.JCDropDownButton.CommandListProperty, bindingList);


            b.SetValue(OBVATO.Core.UI.JCDropDownButton.ToolTipProperty, BUIStrings.ReportMenuTitle);
            // Resource references are looked up at runtime, so the styles follow the current theme
            // dictionaries.
            b.SetResourceReference(JCDropDownButton.ButtonStyleProperty, "PrintPreviewButton");
            b.SetResourceReference(JCDropDownButton.DropButtonStyleProperty, "DropDownButton");
            b.SetValue(System.Windows.Controls.Control.BorderThicknessProperty, new Thickness(0));
            b.DataContext = this;
            return b;
        }

        protected override void SyncFilters(Core.Filter.FilterCollection filters)
        {
            // Matter-specific syncing runs first, using the same criteria builder with the
            // active-only flag, before the base sync.
            BTMatter.SyncMatterReportFilters(Context, filters, m_normalFilters,
                BTMatter.BuildIndexedMatterPresetCriteria(PresetCriteria, ShowFilterActive, Context, true), true);
            base.SyncFilters(filters);
        }

        protected OBVATO.Core.DataObjects.MatterCollection LoadMatters(string progressTitle)
        {
            var matters = default(OBVATO.Core.DataObjects.MatterCollection);
            // The load is handed to the progress model: OnStartAction starts a task that runs
            // DoLoadMatters and writes the captured local matters, and the continuation ends the
            // progress whether or not the task faulted.
            JCProgressModel m_Progress = new JCProgressModel(new JCProgress()) { Title = progressTitle };
            m_Progress.Progress.Description = OBVATO.Core.UI.UIStrings.Initialization;
            m_Progress.OnStartAction = () =>
            {
                Task.Factory.StartNew<OBVATO.Core.DataObjects.MatterCollection>(() => matters = DoLoadMatters(m_Progress.Progress)).ContinueWith(x => { m_Progress.End(); });
            };
            m_Progress.Start();

            // Returns whatever the local holds once Start has returned. Callers check the result
            // for null before using it.
            return matters;
        }

        protected override void DoToggleFilterActive()
        {
            // Swaps the report's criteria for ones built with the current ShowFilterActive value,
            // so the rows follow the toggle.
            MatterReport.PresetCriteria = BTMatter.BuildIndexedMatterPresetCriteria(PresetCriteria, ShowFilterActive, Context, true);
        }

        #endregion

        #region Private Properties

        protected override void OnCollectionRefreshed()
        {
            // Queued through the throttler rather than run inline on each refresh.
            m_OnCollectionRefreshedThrottler.Queue(() =>
            {
                lock (m_TaskSync)
                {
                    // Raising IsLoading disables every command whose CanExecute requires IsLoading
                    // == 0 while the count and toggle are recomputed under m_TaskSync.
                    IsLoading += 1;
                    if (MatterReport != null)
                    {
                        RealCount = MatterReport.GetRealCount(null);
                    }
                    UpdateShowFilterActiveButton();
                    // Clearing the cache makes the next CanExecuteAddItem ask BTMatter again.
                    m_CanExecuteAddItem = null;
                    IsLoading -= 1;
                }
            });
        }

        private void UpdateShowFilterActiveButton()
        {
            // Counts with the active-only flag passed as false, so the total includes closed
            // matters. The toggle button is shown only when that count is above zero; with no
            // matters at all it stays collapsed. The collection is null once the window has
            // closed, and then nothing is counted.
            OBVATO.Core.DataObjects.VirtualizedMatterReport matterReport = MatterReport;
            if (matterReport == null)
                return;
            var closedMatterCount = matterReport.GetRealCount(BTMatter.BuildIndexedMatterPresetCriteria(PresetCriteria, false, Context, true));
            ToggleFilterActiveVisible = closedMatterCount > 0
                ? Visibility.Visible
                : Visibility.Collapsed;
        }

        /// <summary>
        /// Runs on the background task started by LoadMatters.
        /// </summary>
        private OBVATO.Core.DataObjects.MatterCollection DoLoadMatters(OBVATO.Core.Types.JCProgress progress)
        {
            progress.Description = BUIStrings.LoadingMatters;

            var matters = default(OBVATO.Core.DataObjects.MatterCollection);

            int count = SelectedItems.Count();
            // A strict subset selection loads only the selection: 3 of 50 selected gives 3
            // matters. With 0 selected, or 50 of 50, every matter in the view is loaded.
            if (count > 0 && count < Collection.Count)
            {
                matters = GetSelectedMatters();
            }
            else
            {
                matters = GetAllMatter();
            }
            return matters;
        }
        #endregion

        private OBVATO.Core.DataObjects.VirtualizedMatterReport MatterReport
        {
            // The as cast gives null when Collection is null, for example after the non-modal
            // window closes, or when it is of another type.
            get { return Collection as OBVATO.Core.DataObjects.VirtualizedMatterReport; }
        }

        private string GetWindowTitle()
        {
            return BUIStrings.FindAMatter;
        }

        #region Export XML
        ICommand m_ExportXML;
        /// <summary>
        /// Created on first access and reused afterwards.
        /// </summary>
        public ICommand ExportXML
        {
            get
            {
                if (m_ExportXML == null)
                {
                    m_ExportXML = new RelayCommand(x => ExecuteExportXML());
                }
                return m_ExportXML;
            }
        }
        /// <summary>
        /// The file name is chosen first. Matters are then loaded behind one progress window, and
        /// the export runs on a background task behind a second one.
        /// </summary>
        private void ExecuteExportXML()
        {
            var dlg = new SaveFileDialog();
            dlg.CheckPathExists = true;
            dlg.OverwritePrompt = true;
            dlg.ValidateNames = true;
            dlg.Title = OBVATO.Core.UI.UIStrings.ExportXMLTitle;

            if (dlg.ShowDialog() == true)
            {
                string newFile = dlg.FileName;
                // The exporter is tagged with the client number taken from the licensing module.
                Exporter exporter = new Exporter(Context, GetExternalId());
                var matters = LoadMatters(OBVATO.Core.UI.UIStrings.ExportXMLTitle);

                var m_Progress = new JCProgressModel(new JCProgress()) { Title = OBVATO.Core.UI.UIStrings.ExportXMLTitle };
                m_Progress.Progress.Description = OBVATO.Core.UI.UIStrings.Initialization;
                m_Progress.OnStartAction = () =>
                {
                    Task.Factory.StartNew(() =>
                    {
                        exporter.ExportMatters(newFile, matters, m_Progress.Progress);
                    }).ContinueWith(x =>
                    {
                        m_Progress.End();
                        if (x.IsFaulted)
                            Application.Current.Dispatcher.Invoke(() => JCMsgBox.ShowError(x.Exception.GetBaseException().Message));
                    });
                };
                m_Progress.Start();
            }
        }

        string GetExternalId()
        {
            return LicensingModule.GetLicensingModule(Context).RegClientNo;
        }
        #endregion

        #region Send to report
        ICommand m_SendToReportCommand;
        /// <summary>
        /// This is the primary action of the report drop-down and does the same as its first entry.
        /// </summary>
        public ICommand SendToReportCommand
        {
            get
            {
                if (m_SendToReportCommand == null)
                {
                    m_SendToReportCommand = new RelayCommand((x) => ExecuteMatterListReportCommand(), (x) => IsLoading == 0);
                }
                return m_SendToReportCommand;
            }
        }

        /// <summary>
        /// The ids come from the selection if there is one, otherwise from the whole view, capped
        /// at 2500 either way.
        /// </summary>
        private void ExecuteMatterListReportCommand()
        {
            var reportMatterIds = GetReportMatterIds();

            MatterListReport matterListReport = new MatterListReport(Context, reportMatterIds);
            // The culture is switched while the subtitle is built, so its strings come out in the
            // report's language. The override ends before the report is shown.
            using (new OverrideCurrentUICulture(ContextCultureInfoHelper.CreateCulture(Context, matterListReport.LanguageCode)))
            {
                if (SelectedItems.Any())
                {
                    matterListReport.SubTitle = ModelStrings.TxtFilterSelectedMatters;
                }
                else
                {
                    // Without a selection, the subtitle describes the active filters and the
                    // active-only state.
                    matterListReport.SubTitle = JCReportingHelper.GetFilterSubTitle(ShowFilterActive, Filter, ReCreateFilters(Context));
                }
            }
            JCBusinessReportingHelper.ShowReport(matterListReport);
        }

        /// <summary>
        /// Same flow as the plain matter list report, applied to the report of matters without
        /// activities.
        /// </summary>
        private void ExecuteMatterListWithoutActivitiesCommand()
        {
            var reportMatterIds = GetReportMatterIds();

            MatterListWithoutActivityReport matterListWithoutActivityReport = new MatterListWithoutActivityReport(Context, reportMatterIds);
            using (new OverrideCurrentUICulture(ContextCultureInfoHelper.CreateCulture(Context, matterListWithoutActivityReport.LanguageCode)))
            {
                if (SelectedItems.Any())
                {
                    matterListWithoutActivityReport.SubTitle = ModelStrings.TxtFilterSelectedMatters;
                }
                else
                {
                    matterListWithoutActivityReport.SubTitle = JCReportingHelper.GetFilterSubTitle(ShowFilterActive, Filter, ReCreateFilters(Context));
                }
            }

            JCBusinessReportingHelper.ShowReport(matterListWithoutActivityReport);
        }

        /// <summary>
        /// Always uses every id in the view, capped at 2500, whatever the selection.
        /// </summary>
        private void ExecuteActiveMatterListCommand()
        {
            var reportMatterIds = GetAllIds();
            reportMatterIds = WarnIfTooMuchMatters(reportMatterIds).ToArray();
            ActiveMatterListReport activeMatterListReport = new ActiveMatterListReport(Context, reportMatterIds);
            var dateRangeFilter = CustomFilters.FirstOrDefault(x => x.Name == OBVATO.Core.CoreStrings.MatterActiveDateRange);
            // The report reads its date range from the custom filters first. Only when neither
            // bound was found is the user asked for a range.
            activeMatterListReport.ApplyDatesParamsFromFilters(CustomFilters);
            if (activeMatterListReport.Dates.Start == null && activeMatterListReport.Dates.End == null)
            {
                var pdata = new ReportParamsModel(Context, BTBuilder.CreateReportParams(Context,
                    OBVATO.Core.DocGenerator.BusinessTools.ReportBuilderParams.DateRange,
                    activeMatterListReport.GetReportSystemId()), true);
                var rpViewType = new ReportParamsView(pdata);
                // A cancelled prompt leaves both dates null, and the report is still shown.
                if (rpViewType.ShowDialog())
                {
                    activeMatterListReport.Dates.Start = pdata.StartDate;
                    activeMatterListReport.Dates.End = pdata.EndDate;
                }
            }
            using (new OverrideCurrentUICulture(ContextCultureInfoHelper.CreateCulture(Context, activeMatterListReport.LanguageCode)))
            {
                activeMatterListReport.SubTitle = JCReportingHelper.GetFilterSubTitle(ShowFilterActive, Filter, ReCreateFilters(Context));
            }
            JCBusinessReportingHelper.ShowReport(activeMatterListReport);
        }

        /// <summary>
        /// Always uses every id in the view, capped at 2500, and always asks for a date range. A
        /// cancelled prompt leaves the dates unset and the report is still shown.
        /// </summary>
        private void OpenOrCloseMatterListCommand()
        {
            var reportMatterIds = GetAllIds();
            reportMatterIds = WarnIfTooMuchMatters(reportMatterIds).ToArray();
            OpenOrCloseMatterReport openOrCloseMatterReport = new OpenOrCloseMatterReport(Context, reportMatterIds);

            var pdata = new ReportParamsModel(Context, BTBuilder.CreateReportParams(Context,
                OBVATO.Core.DocGenerator.BusinessTools.ReportBuilderParams.DateRange,
                openOrCloseMatterReport.GetReportSystemId()), true);
            var rpViewType = new ReportParamsView(pdata);
            if (rpViewType.ShowDialog())
            {
                openOrCloseMatterReport.Dates.Start = pdata.StartDate;
                openOrCloseMatterReport.Dates.End = pdata.EndDate;
            }

            using (new OverrideCurrentUICulture(ContextCultureInfoHelper.CreateCulture(Context, openOrCloseMatterReport.LanguageCode)))
            {
                if (SelectedItems.Any())
                {
                    openOrCloseMatterReport.SubTitle = ModelStrings.TxtFilterSelectedMatters;
                }
                else
                {
                    // A null active-only flag is passed here, unlike the other reports, which pass
                    // ShowFilterActive.
                    openOrCloseMatterReport.SubTitle = JCReportingHelper.GetFilterSubTitle(null, Filter, ReCreateFilters(Context));
                }
            }

            JCBusinessReportingHelper.ShowReport(openOrCloseMatterReport);
        }
        /// <summary>
        /// Selected ids are read from loaded virtual items. Items of any other type are dropped by
        /// OfType.
        /// </summary>
        private IEnumerable<int> GetReportMatterIds()
        {
            IEnumerable<int> reportMatterss = null;

            if (SelectedItems.Any())
            {
                foreach (var repMatter in SelectedItems.OfType<VirtualListItem<OBVATO.Core.DataObjects.MatterReportItem>>())
                {
                    if (!repMatter.IsLoaded)
                    {
                        // Unloaded items are loaded first so that Data holds the item whose Id is
                        // read next.
                        repMatter.Load();
                    }
                }
                reportMatterss = SelectedItems.OfType<VirtualListItem<OBVATO.Core.DataObjects.MatterReportItem>>().Select(x => x.Data.Id).ToList();
            }
            else
            {
                reportMatterss = GetAllIds();
            }
            return WarnIfTooMuchMatters(reportMatterss);
        }

        /// <summary>
        /// Example: 3000 ids show a message, in French or English depending on the context culture,
        /// and keep the first 2500 in their existing order. Exactly 2500 ids pass through with no
        /// message.
        /// </summary>
        private IEnumerable<int> WarnIfTooMuchMatters(IEnumerable<int> reportMatterss)
        {
            const int max = 2500;
            if (reportMatterss.Count() > max)
            {
                JCMsgBox.ShowInfo((Context.Culture.IsFrench() ? "Le rapport est limité à " : "The report limit is ") + max + (Context.Culture.IsFrench() ? " dossiers." : " matters"));
                // Take is lazy; callers turn the result into an array or hand it to the report
                // constructor.
                reportMatterss = reportMatterss.Take(max);
            }
            return reportMatterss;
        }
        #endregion
        #region ImportMaitre
        ICommand m_ImportMaitreCommand;

        public ICommand ImportMaitreCommand
        {
            get
            {
                if (m_ImportMaitreCommand == null)
                {
                    m_ImportMaitreCommand = new RelayCommand(x => ImportMaitre());
                }
                return m_ImportMaitreCommand;
            }
        }
        public void ImportMaitre()
        {
            // A positive id means an imported matter, which is then opened in the editor;
            // otherwise nothing further happens.
            int matterId = MaitreHelper.ImportMatter(Context);
            if (matterId > 0)
            {
                MatterHelper.EditMatter(matterId, Context);
            }
        }
        #endregion
        #region "Doc Actors Generates"
        ICommand m_GenerateDocActorsItemCommand;
        public ICommand GenerateDocActorsItemCommand
        {
            get
            {
                if (m_GenerateDocActorsItemCommand == null)
                {
                    // The named command carries its tooltip text along with its execute and
                    // can-execute delegates.
                    m_GenerateDocActorsItemCommand = new NamedRelayCommand(OBVATO.Core.UI.UIStrings.ToolTipGenerateDocActors,
                         ExecuteGenerateDocActorsItemCommand, CanExecuteGenerateDocActorsItemCommand);
                }
                return m_GenerateDocActorsItemCommand;
            }
        }

        private void ExecuteGenerateDocActorsItemCommand(object parameter)
        {
            // Goes through DoLoadMatters, so selecting every row produces the same list as
            // selecting none.
            OBVATO.Core.DataObjects.MatterCollection matters = LoadMatters(OBVATO.Core.UI.UIStrings.ToolTipGenerateDocActors);
            // A null or empty result skips document generation.
            if (matters != null && matters.Count >= 1)
            {
                JDocGenerateCommand.ExecuteGenerateDocFromList(Context, matters);
            }
        }
        private bool CanExecuteGenerateDocActorsItemCommand(object parameter)
        {
            // Requires a selection and no refresh in progress.
            return SelectedItems.Any() && (IsLoading == 0);

        }

        public System.Windows.Style GenerateDocActorsItemToolBarButtonStyle
        {
            get
            {
                // The as cast gives null when the entry is not a Style.
                return JCCoreControl.ResourceDictionary["ValriRioumentButton"] as Style;
            }
        }

        #endregion

        #region "JCDRP : Generates Detailed Report"
        public virtual void GenerateDetailedReportToExcel()
        {
            // The report model is built before the matters are loaded; export runs only if there
            // are matters, the report loads and its collection is set.
            var model = (new JCMatterDetailedReportModel(Context));


            var matters = LoadMatters(OBVATO.Core.UI.UIStrings.ActorDetailedReportTitle);

            if (matters != null)
                if (model.LoadReport(matters))
                    if (model.Collection != null)
                    {
                        model.ExportToExcelCommand.Execute(null);
                    }
        }
        #endregion


        #region Export To Excel

        private ObservableCollection<NamedRelayCommand> m_ExportToExcelCommands;

        public ObservableCollection<NamedRelayCommand> ExportToExcelCommands
        {
            get { return m_ExportToExcelCommands; }
            set
            {
                if (m_ExportToExcelCommands != value)
                {
                    m_ExportToExcelCommands = value;
                    NotifyPropertyChanged("ExportToExcelCommands");
                }
            }
        }

        private FrameworkElement GetExportToExcelCommandButton()
        {
            // The main part of the button runs the base ExportToExcelCommand, and the drop part
            // lists ExportToExcelCommands. Bindings resolve against this view through DataContext.
            JCDropDownButton b = new JCDropDownButton();
            var bindingCommand = new Binding()
            {
                Path = new PropertyPath(nameof(ExportToExcelCommand))
            };

            b.SetBinding(OBVATO.Core.UI.JCDropDownButton.CommandProperty, bindingCommand);

            var bindingList = new Binding()
            {
                Path = new PropertyPath(nameof(ExportToExcelCommands))
            };

            b.SetBinding(OBVATO.Core.UI.JCDropDownButton.CommandListProperty, bindingList);


            b.SetValue(OBVATO.Core.UI.JCDropDownButton.ToolTipProperty, OBVATO.Core.UI.UIStrings.TxtExportToExcelCommand);
            b.SetResourceReference(JCDropDownButton.ButtonStyleProperty, "ExportToExcelButton");
            b.SetResourceReference(JCDropDownButton.DropButtonStyleProperty, "DropDownButton");
            // Unlike the report button, this one also takes the toolbar background from resources.
            b.SetResourceReference(System.Windows.Controls.Control.BackgroundProperty, "ToolbarBackground");
            b.SetValue(System.Windows.Controls.Control.BorderThicknessProperty, new Thickness(0));
            b.DataContext = this;
            return b;
        }

        #endregion

        #region MatterSearch
        ICommand m_MatterSearchCommand;
        public ICommand MatterSearchCommand
        {
            get
            {
                if (m_MatterSearchCommand == null)
                {
                    m_MatterSearchCommand = new NamedRelayCommand(ModelStrings.MatterSearchTitle,
                         ExecuteMatterSearchCommand, CanExecuteMatterSearchCommand);
                }
                return m_MatterSearchCommand;
            }
        }

        private void ExecuteMatterSearchCommand(object parameter)
        {
            // Opens a separate search window. Initialization is started but not awaited before
            // ShowDialog.
            var view = new MatterSearchCollectionView(Context);
            view.InitializeAsync();
            view.ShowDialog();
        }

        private bool CanExecuteMatterSearchCommand(object parameter)
        {
            // Always enabled.
            return true;
        }
        #endregion

    }
}
