/*
 * Backs a modal report that lists external Jaltetro documents in a virtualized grid, with filters,
 * permission-gated delete and an action that assigns selected rows to a matter. The rows come from
 * a VirtualizedExternalJaltetroDocReport built from the preset criteria. The same criteria are
 * rebuilt whenever the filter-active toggle changes, and the current ShowFilterActive value
 * decides their content. Actions that work on rows first turn the selected or all row ids into
 * full ExternalJaltetroDoc objects, using one IN query sorted by Id. After each collection
 * refresh, a throttled, locked step updates the real row count and decides whether the
 * filter-active toggle is shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Collections;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Utilities;

using OBVATO.Core.Filter;
using OBVATO.Core.BusinessTools;
using OBVATO.Classes;
using OBVATO.Business.Model;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// Class of the report
    /// </summary>
    public class ExternalJaltetroDocReportView : JCVirtualizedObjectCollectionView<ExternalJaltetroDocReportItem>
    {
        #region Constructor

        /// <summary>
        /// Constructor with a default presetCriteria, a context, and a container 
        /// </summary>
        /// <param name="presetCriteria">The default presetCriteria</param>
        /// <param name="context">The context</param>
        /// <param name="containerManager">The container</param>
        public ExternalJaltetroDocReportView(ICriteria presetCriteria, Context context, JCContainerManager containerManager = null)
            : base(presetCriteria, context, containerManager, false)
        {
            // Several rows can be selected, so delete, matter assignment and the selection-based
            // loaders act on more than one document at a time.
            AllowSelectionMultiple = true;

            // Load and save parameter for this report
            ModelUniqueTag = "ExternalJaltetroDocReportView";

            // Set before the base class builds criteria or filters, because CreateCollection,
            // SyncFilters and DoToggleFilterActive all pass this flag into the preset criteria.
            ShowFilterActive = true;
            CanEditPivotColumn = true;
            CanEditFilters = true;

            // Both permission flags are read once, here, and are then used for the whole life of
            // the view.
            m_CanDeleteExternalJaltetroDoc = Singleton<PermissionManager>.Instance.HasAccess(-1205, 4, Context);
            m_CanEditExternalJaltetroDoc = Singleton<PermissionManager>.Instance.HasAccess(-1205, 2, Context);
        }

        #endregion

        #region overrides and implementation

        #region Public

        /// <summary>
        /// Shows the report in an empty modal window and returns the result of ShowModal. The
        /// collection is detached only after the modal call returns, so it stays bound while the
        /// window is open.
        /// </summary>
        public bool ShowDialog()
        {
            JCEmptyWindow cv = new JCEmptyWindow();
            cv.JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["GestionDeboursExterneIcon"] as Style;

            bool result = ContainerManager.ShowModal(cv, GetWindowTitle(),ControlView, this);

            DetachCollection();

            return result;
        }

        /// <summary>
        /// Get all the indexed External Jaltetro Doc from the report
        /// </summary>
        /// <returns>an ExternalGdsDocCollection</returns>
        public ExternalJaltetroDocCollection GetAllExternalJaltetroDoc()
        {
            // Sorted by Id ascending. The method returns this empty collection when there is no
            // report collection or it has no ids.
            ExternalJaltetroDocCollection externalJaltetroDocs = new ExternalJaltetroDocCollection(Context);
            externalJaltetroDocs.SortDescriptor.Add(JaltetroEntity.ExternalJaltetroDoc, StandardAttributes.Id, SortOrder.ASC, SortNullOptions.Default);
           
            // Load the complete ExternalJaltetroDoc if any        
            if (IndexedExternalJaltetroDocs != null)
            {
                // Every id in the report is sent in one IN criterion, so the number of ids sets
                // the size of the query.
                int[] ids = GetAllIds();
                if (ids.Length > 0)
                {
                    Criterion crit = new Criterion(JaltetroEntity.ExternalJaltetroDoc, StandardAttributes.Id, ids, Criterion.Operators.IN);
                    externalJaltetroDocs.Load(crit);
                }
            }

            return externalJaltetroDocs;
        }

        /// <summary>
        /// get all the selected indexed External Jaltetro Doc from the report
        /// </summary>
        /// <returns>an IndexedExternalJaltetroDocCollection</returns>
        public ExternalJaltetroDocCollection GetSelectedExternalJaltetroDocs()
        {
            // Returns an empty, sorted collection when nothing is selected, so callers can check
            // Count instead of null.
            ExternalJaltetroDocCollection externalJaltetroDocs = new ExternalJaltetroDocCollection(Context);

            externalJaltetroDocs.SortDescriptor.Add(JaltetroEntity.ExternalJaltetroDoc, StandardAttributes.Id, SortOrder.ASC, SortNullOptions.Default);

            // Load the complete ExternalJaltetroDoc if any         
            int[] ids = GetSelectedIds();
            if (ids.Length > 0)
            {
                Criterion crit = new Criterion(JaltetroEntity.ExternalJaltetroDoc, StandardAttributes.Id, ids, Criterion.Operators.IN);
                externalJaltetroDocs.Load(crit);
            }

            return externalJaltetroDocs;
        }

        /// <summary>
        /// get the selected indexed External Jaltetro Doc from the report
        /// </summary>
        /// <returns>an IndexedExternalJaltetroDoc</returns>
        public ExternalJaltetroDoc GetSelectedExternalJaltetroDoc()
        {
            ExternalJaltetroDoc externalJaltetroDoc = null;

            // Load and return the complete ExternalJaltetroDoc
            int indexedExternalJaltetroDocId = GetSelectedId();
            
            // An id of zero or less counts as no selection, and the method then returns null.
            if(indexedExternalJaltetroDocId > 0)
                externalJaltetroDoc = Singleton<ExternalJaltetroDocCreator>.Instance.Create(indexedExternalJaltetroDocId, Context);
           
            return externalJaltetroDoc;
        }

        /// <summary>
        /// Add items to a multifilter
        /// </summary>
        /// <param name="filter">The multifilter where the items will be added</param>
        protected override void AddMultiFilterItem(MultiFilter filter)
        {
            // Only multifilters whose editable class is Actor are filled. Every other multifilter
            // is left unchanged.
            int actorClassId = ClassIds.Get(typeof(Actor));

            if (filter.EditableItemClassId == actorClassId)
            {
                ActorCollection actors = ActorHelper.SelectActors(Context, ActorMenuType.All, null, null);
                if (actors != null)
                {
                    foreach (Actor actor in actors)
                    {
                        // Each chosen actor is added by id and display name, with false as the
                        // third argument.
                        filter.Add(new FilterItem(actor.Id, actor.DisplayName, false));
                    }
                }
            }
        }

        /// <summary>
        /// Create the collection
        /// </summary>
        /// <param name="context">The context</param>
        /// <param name="presetCriteria">The default presetCriteria to load the collection</param>
        /// <returns>the objectCollection created</returns>
        protected override IList CreateCollection(Context context, ICriteria presetCriteria)
        {
            // The preset criteria are wrapped with the current ShowFilterActive value.
            // DoToggleFilterActive later replaces them on the same collection.
            return new VirtualizedExternalJaltetroDocReport(context, BTExternalJaltetro.BuildIndexedExternalJaltetroDocPresetCriteria(presetCriteria, ShowFilterActive, context));
        }

        /// <summary>
        /// Create the filters
        /// </summary>
        /// <param name="context">The context</param>
        /// <returns>The filter collection</returns>
        protected override FilterCollection CreateFilters(Context context)
        {
            return new ExternalJaltetroDocReportFilters(context);
        }

        /// <summary>
        /// Return if you can execute the add item events
        /// </summary>
        /// <param name="parameter">The parameter</param>
        /// <returns>True you can execute the event else return false</returns>
        protected override bool CanExecuteAddItem(object parameter)
        {
            // Rows come only from the report's source, so the add command is always disabled here.
            return false;
        }

        /// <summary>
        /// Return if you can execute the delete item events
        /// </summary>
        /// <param name="parameter">The parameter</param>
        /// <returns>True you can execute the event else return false</returns>
        protected override bool CanExecuteDeleteItem(object parameter)
        {
            // Delete needs both the base conditions and the permission flag read in the
            // constructor.
            return base.CanExecuteDeleteItem(parameter) && m_CanDeleteExternalJaltetroDoc;
        }

        /// <summary>
        /// Return if you can execute the open item events
        /// </summary>
        /// <param name="parameter">The parameter</param>
        /// <returns>True you can execute the event else return false</returns>
        protected override bool CanExecuteOpenItem(object paramter)
        {
            return false; // don't allow row double-click to open
        }

        /// <summary>
        /// Execute the delete event
        /// </summary>
        /// <param name="parameter">The parameter</param>
        protected override void ExecuteDeleteItem(object parameter)
        {
            // Loads full objects for the selected rows. An empty selection returns an empty
            // collection, and nothing is deleted.
            ExternalJaltetroDocCollection externalJaltetroDocCollection = GetSelectedExternalJaltetroDocs();          

            if (externalJaltetroDocCollection.Count > 0)
            {
                if (JCMsgBox.ShowYesNo(UIStrings.TxtDeleteConfirm) == MessageBoxResult.Yes)
                {
                    try
                    {
                        foreach (ExternalJaltetroDoc externalJaltetroDoc in externalJaltetroDocCollection)
                        {
                            // Documents are deleted one by one. On the first status that is not
                            // SS_SUCCESS, an error is shown and the loop stops, but documents
                            // already deleted stay deleted.
                            Status status = BTExternalJaltetro.DeleteExternalJaltetroDoc(externalJaltetroDoc);

                            if (status != Status.SS_SUCCESS)
                            {
                                JCMsgBox.ShowError(
                                        string.Format(UIStrings.ErrDeleteStatus, CoreStringsHelper.GetStatusString(status)));
                                break; // document cannot be deleted
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // An exception also stops the loop after any deletes that already
                        // succeeded. Its message is shown in the same format as a status error.
                        JCMsgBox.ShowError(string.Format(UIStrings.ErrDeleteStatus, ex.Message));
                    }

                    // Runs after success, failure or exception, so the grid always reloads and
                    // drops any rows that were deleted.
                    UpdateFilter();
                }
            }           
        }

        /// <summary>
        /// Update the control preview
        /// </summary>
        protected override void UpdatePreviewControl()
        {
            // No preview control is used in this report, so the preview is always cleared.
            SelectedItemPreviewControl = null;
        }

        /// <summary>
        /// Build the columns definitions
        /// </summary>
        protected override void BuildColumnDefinitions()
        {
            // Shows an icon only when the bound JaltetroDocId is a nonzero int, through
            // JCExternalJaltetroDocIdIconConverter. Each UniqueTag names the column when the
            // report's saved layout is loaded or saved.
            ColumnDefinitions.Add(new JCIconColumnDefinition(ColumnStrings.Col_GeneratedJaltetroDoc, "Data.JaltetroDocId", new JCExternalJaltetroDocIdIconConverter()) { IsReadOnly = true, IsSortable = true, UniqueTag = "IndexedExternalJaltetroDocCollectionView.JaltetroDocId", ToolTip = ColumnStrings.Col_GeneratedJaltetroDoc });
            ColumnDefinitions.Add(new JCTextColumnDefinition(ColumnStrings.Col_Source, "Data.EntrySource") { IsReadOnly = true, IsSortable = true, UniqueTag = "IndexedExternalJaltetroDocCollectionView.EntrySource" });
            ColumnDefinitions.Add(new JCTextColumnDefinition(ColumnStrings.Col_Id, "Data.ExternalId") { IsReadOnly = true, IsSortable = true, UniqueTag = "IndexedExternalJaltetroDocCollectionView.ExternalId" });

            // The office column is added only when the context is multi-bureau.
            if (BTInfoBureau.IsMultiBureau(Context))
                ColumnDefinitions.Add(new JCTextColumnDefinition(ColumnStrings.Col_Office, "Data.OfficeName") { IsReadOnly = true, IsSortable = true, UniqueTag = "IndexedExternalJaltetroDocCollectionView.OfficeName" });

            ColumnDefinitions.Add(new JCTextColumnDefinition(ColumnStrings.Col_UserActorName, "Data.UserActorName") { IsReadOnly = true, IsSortable = true, UniqueTag = "IndexedExternalJaltetroDocCollectionView.UserActorName" });
            ColumnDefinitions.Add(new JCTextColumnDefinition(ColumnStrings.Col_MatterNumber, "Data.MatterNumber") { IsReadOnly = true, IsSortable = true, UniqueTag = "IndexedExternalJaltetroDocCollectionView.MatterNumber" });            
            ColumnDefinitions.Add(new JCTextColumnDefinition(ColumnStrings.Col_FolderName, "Data.FolderName") { IsReadOnly = true, IsSortable = true, UniqueTag = "IndexedExternalJaltetroDocCollectionView.FolderName" });            
            ColumnDefinitions.Add(new JCTextColumnDefinition(ColumnStrings.Col_Filename, "Data.Filename") { IsReadOnly = true, IsSortable = true, UniqueTag = "IndexedExternalJaltetroDocCollectionView.Filename" });
        }

        /// <summary>
        /// Build the toolbar
        /// </summary>
        protected override void BuildToolBar()
        {
            // The base toolbar is built first, and this report's buttons are added after the base
            // items.
            base.BuildToolBar();

            // Toolbar buttons:
            LeftToolbarItems.Add(new JCStandardToolbarItemModel(GetFilterActiveCommandButton()));
            AddExportToExcelToolbarButton();
            RightToolbarItems.Add(new JCStandardToolbarItemModel(Singleton<JCCoreResource>.Instance.Dictionary["ChangeMatterButton"] as Style, AssignMatterCommand, BUIStrings.AssignMatter));
            RightToolbarItems.Add(new JCStandardToolbarItemModel(Singleton<JCCoreResource>.Instance.Dictionary["DeleteButton"] as Style, DeleteItemCommand, UIStrings.ToolTipDelete));
        }

        private ObservableCollection<NamedRelayCommand> m_ReportCommands;

        /// <summary>
        /// Gets or sets the ReportCommands
        /// </summary>
        public ObservableCollection<NamedRelayCommand> ReportCommands
        {
            get
            {
                return m_ReportCommands;
            }
            set
            {
                // Sets the field and raises the notification only when a different instance is
                // assigned.
                if (m_ReportCommands != value)
                {
                    m_ReportCommands = value;
                    NotifyPropertyChanged("ReportCommands");
                }
            }
        }

        FrameworkElement GetReportsCommandButton()
        {
            JCDropDownButton button = new JCDropDownButton();

            button.SetBinding(JCDropDownButton.CommandProperty, new Binding { Path = new PropertyPath("SendToReportCommand") });
            button.SetBinding(JCDropDownButton.CommandListProperty, new Binding { Path = new PropertyPath("ReportCommands") });
            button.SetValue(FrameworkElement.ToolTipProperty, BUIStrings.ReportMenuTitle);
            button.SetResourceReference(JCDropDownButton.ButtonStyleProperty, "PrintPreviewButton");
            button.SetResourceReference(JCDropDownButton.DropButtonStyleProperty, "DropDownButton");
            button.SetValue(JCDropDownButton.BorderThicknessProperty, new Thickness(0));
            button.DataContext = this;

            return button;
        }

        /// <summary>
        /// Sync the filters
        /// </summary>
        /// <param name="filters">The filters</param>
        protected override void SyncFilters(FilterCollection filters)
        {
            // The report-specific sync receives criteria built from the current ShowFilterActive
            // value, and only then does the base sync run.
            BTExternalJaltetro.SyncExternalJaltetroDocReportFilters(Context, filters, m_normalFilters, BTExternalJaltetro.BuildIndexedExternalJaltetroDocPresetCriteria(PresetCriteria, ShowFilterActive, Context), true);
            base.SyncFilters(filters);
        }

        /// <summary>
        /// Get the collection of indexed External Jaltetro Doc
        /// </summary>
        /// <param name="progressTitle">The title of the progress window</param>
        /// <returns>an ExternalJaltetroDocCollection</returns>
        protected ExternalJaltetroDocCollection LoadExternalJaltetroDocs(string progressTitle)
        {
            ExternalJaltetroDocCollection externalJaltetroDocs = null;

            // The load runs on a task started from OnStartAction. The task's continuation ends the
            // progress window whether the load succeeded or not.
            JCProgressModel m_Progress = new JCProgressModel(new Core.Types.JCProgress());
            m_Progress.Title = progressTitle;
            m_Progress.Progress.Description = UIStrings.Initialization;
            m_Progress.OnStartAction = delegate()
            {
                Task.Factory.StartNew<ExternalJaltetroDocCollection>(() => externalJaltetroDocs = DoLoadExternalJaltetroDocs(m_Progress.Progress)).ContinueWith(x => m_Progress.End());
            };

            m_Progress.Start();

            return externalJaltetroDocs;
        }

        #endregion

        #region Protected and private

        /// <summary>
        /// Event called every time the toogle button FilterActive is toggled
        /// </summary>
        protected override void DoToggleFilterActive()
        {
            // Replaces the collection's preset criteria so that the new toggle state takes effect.
            IndexedExternalJaltetroDocs.PresetCriteria = BTExternalJaltetro.BuildIndexedExternalJaltetroDocPresetCriteria(PresetCriteria, ShowFilterActive, Context);
        }

        protected override void OnCollectionRefreshed()
        {
            // Queued through the throttler, so refreshes that arrive close together are passed
            // through it instead of each being handled directly.
            m_OnCollectionRefreshedThrottler.Queue(() =>
            {
                // The lock on m_TaskSync keeps the count and visibility updates from overlapping.
                // IsLoading is raised and then lowered around the work.
                lock (m_TaskSync)
                {
                    ++IsLoading;

                    if (IndexedExternalJaltetroDocs != null)
                    {
                        RealCount = IndexedExternalJaltetroDocs.GetRealCount();
                    }

                    UpdateShowFilterActiveButton();

                    --IsLoading;
                }
            });
        }

        protected override bool CanExecuteDataObjectNotifier(DataObjectChangedEventArgs e)
        {
            // Only change notifications for IndexedExternalJaltetroDoc objects are handled by this
            // report.
            return e.Data is IndexedExternalJaltetroDoc;
        }

        protected override int GetVirtualObjectId(ExternalJaltetroDocReportItem virtualObject)
        {
            return virtualObject.Id;
        }

        private void UpdateShowFilterActiveButton()
        {
            // Counts rows with the active filter switched off. When that count is greater than
            // zero, the toggle is shown, because switching it would change the result.
            if (IndexedExternalJaltetroDocs.GetRealCount(BTExternalJaltetro.BuildIndexedExternalJaltetroDocPresetCriteria(PresetCriteria, false, Context)) > 0)
            {

                ToggleFilterActiveVisible = Visibility.Visible;
            }
            else
            {

                // Hidden, not Collapsed, so the toggle keeps its place in the toolbar layout.
                ToggleFilterActiveVisible = Visibility.Hidden;
            }
        }

        private ExternalJaltetroDocCollection DoLoadExternalJaltetroDocs(Core.Types.JCProgress progress)
        {
            progress.Description = BUIStrings.LoadingDependencies;

            ExternalJaltetroDocCollection externalJaltetroDocCollection = null;
            // A partial selection loads only the selected rows. No selection, or a selection of
            // every row, loads all rows. For example, 3 of 10 selected loads 3, while 0 or 10 of
            // 10 selected loads all 10.
            int count = SelectedItems.Count();

            if (count > 0 && count < Collection.Count)
            {
                externalJaltetroDocCollection = GetSelectedExternalJaltetroDocs();
            }
            else
            {
                externalJaltetroDocCollection = GetAllExternalJaltetroDoc();
            }

            return externalJaltetroDocCollection;
        }

        /// <summary>
        /// Get the indexed External Jaltetro Doc which we can make the report
        /// </summary>
        /// <returns>An IndexedExternalJaltetroDocCollection</returns>
        private VirtualizedExternalJaltetroDocReport IndexedExternalJaltetroDocs
        {
            get
            {
                // Null when Collection has not been created yet or is of another type.
                return Collection as VirtualizedExternalJaltetroDocReport;
            }
        }

        #endregion

        #endregion
        #region Window and Control Title, Icon and Loading Methods

        /// <summary>
        /// Get the window title
        /// </summary>
        /// <returns>A string with the window title</returns>
        private string GetWindowTitle()
        {
            return BUIStrings.ExternalJaltetroDocsManagement;
        }

        #endregion
        #region AssignMatter

        ICommand m_AssignMatterCommand;

        public ICommand AssignMatterCommand
        {
            get
            {
                // Created on first read, so bindings always get the same command instance.
                if (m_AssignMatterCommand == null)
                    m_AssignMatterCommand = new RelayCommand(x => AssignMatter(), x => CanAssignMatter());

                return m_AssignMatterCommand;
            }
        }

        public void AssignMatter()
        {
            // Nothing happens without a selection. The method also stops if the selected rows load
            // no documents or if no matter is chosen.
            if (SelectedItems.Any())
            {
                ExternalJaltetroDocCollection externalJaltetroDocs = GetSelectedExternalJaltetroDocs();
                if (externalJaltetroDocs != null && externalJaltetroDocs.Count > 0)
                {
                    Matter matter = MatterHelper.SelectMatter(Context);

                    if (matter != null)
                    {
                        // Creates Jaltetro documents from the selected external documents and
                        // links them to the chosen matter's Id.
                        JaltetroHelper.CreateJaltetroDocFromExternalJaltetroDocs(Context, externalJaltetroDocs, matter.Id);
                    }
                }
            }
        }

        bool m_CanEditExternalJaltetroDoc;
        bool m_CanDeleteExternalJaltetroDoc;

        public bool CanAssignMatter()
        {
            // Needs the edit permission read in the constructor and at least one selected row.
            return m_CanEditExternalJaltetroDoc && SelectedItem != null;
        }

        #endregion
    }
}
