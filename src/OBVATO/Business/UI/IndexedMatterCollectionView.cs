/*
 * Shows a searchable, virtualized list of matters, either as a picker or as a browsing window, and
 * wires its toolbar commands for editing, deleting, reports, exports and imports. The collection
 * is built from the caller's preset criteria, adjusted by the active-only toggle, and the same
 * adjusted criteria are reused for filter sync and counts. Bulk actions resolve the target matters
 * in one of two ways: the current selection when it is partial, or every id in the list otherwise.
 * That list is then loaded into a MatterCollection, on a background task behind a progress model.
 * Several commands are enabled only while IsLoading is zero, and refresh work raises that counter
 * while it runs.
 */
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.UI;
using OBVATO.Licensing;
using OBVATO.RENBEDOR.UI;
using OBVATO.Utilities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using OBVATO.Utilities.Extensions;
using OBVATO.RENBEDOR.Extensions;


using System.Drawing.Imaging;
using System.IO;
using System.Security;
using System.Windows.Threading;
using System.Threading.Tasks;
using OBVATO.Reporting.Builder;
using OBVATO.Reporting.BusinessTools;
using OBVATO.Core.DataObjects.Model.BusinessTools;
using OBVATO.Business.Model;
using OBVATO.Business.UI.ValriRio;
using OBVATO.Core.Benchmark;
using OBVATO.DataImporter;
using OBVATO.Core;
using OBVATO.Core.Utils;
using OBVATO.Core.Types;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// List view over indexed matters that adds matter-specific columns, filters, preview, commands
    /// and reports on top of the generic indexed collection view.
    /// </summary>
    public class IndexedMatterCollectionView : JCIndexedObjectCollectionView<IndexedObject<Matter>>
    {
        #region Constructors

        /// <summary>
        /// CloseOnSelect decides the mode: when true the view acts as a modal picker that closes on
        /// open or accept; otherwise it opens matters for editing and stays up.
        /// </summary>
        public IndexedMatterCollectionView(ICriteria presetCriteria, bool CloseOnSelect, Context context, JCContainerManager containerManager = null)
            : base(presetCriteria, context, containerManager, CloseOnSelect)
        {
            // Several matters may be selected at once; bulk actions and reports then work on the
            // selection instead of the whole list.
            AllowSelectionMultiple = true;
            ModelUniqueTag = "IndexedMatterCollectionView";

            // Starts with the active-only toggle on, which feeds BuildIndexedMatterPresetCriteria
            // wherever the collection or filters are built.
            ShowFilterActive = true;

            CanEditPivotColumn = true;
            CanEditFilters = true;
        }

        #endregion

        #region IJCExecutable Members


        /// <summary>
        /// In picker mode this blocks on a modal window and returns its result. In browse mode it
        /// opens a non-modal window and returns true at once.
        /// </summary>
        public bool ShowDialog()
        {
            JCEmptyWindow window = new JCEmptyWindow
            {
                JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["MatterIcon"] as Style,
                WindowState = WindowState.Maximized,
            };

            if (CloseOnSelect)
            {
                // The modal result is read before DetachCollection runs, so the picker's outcome
                // is kept while the view releases its collection.
                var result = ContainerManager.ShowModal(window, GetWindowTitle(), ControlView, this);
                DetachCollection();
                return result;
            }
            else
            {
                ContainerManager.ShowNonModal(window, GetWindowTitle(), ControlView, this);
                // Non-modal windows outlive this call, so the collection is dropped only once the
                // window is actually closed.
                window.Closed += (x, y) =>
                {
                    Collection = null;
                };
            }

            return true;
        }

        /// <summary>
        /// Runs on the background task started by LoadMatters and only updates the progress text
        /// besides loading.
        /// </summary>
        private MatterCollection DoLoadMatters(JCProgress progress)
        {
            progress.Description = BUIStrings.LoadingMatters;
            MatterCollection matters = null;
            // A partial selection picks the selected matters; no selection or a full selection
            // loads every id. For example, 3 selected out of 100 loads those 3, while 0 or 100
            // selected loads all 100.
            if (SelectedItems.Count() > 0 && SelectedItems.Count() < Collection.Count)
            {
                matters = GetSelectedMatters();
            }
            else
            {
                matters = GetAllMatter();
            }
            return matters;
        }

        /// <summary>
        /// Returns a collection sorted by matter number, with null numbers last. It stays empty
        /// when the collection is not the indexed matter type or holds no ids.
        /// </summary>
        public MatterCollection GetAllMatter()
        {
            MatterCollection matters = new MatterCollection(Context);
            matters.SortDescriptor.Add(MatterEntity.Id, MatterAttributes.Number, SortOrder.Ascendant, SortNullOptions.NullsLast);
            if (IndexedMatters != null)
            {
                var allIds = GetAllIds();
                if (allIds.Length > 0)
                {
                    // Loads all matters in one query using an In criterion over the ids.
                    matters.Load(new Criterion(MatterEntity.Id, StandardAttributes.None, allIds, Criterion.Operators.In));
                }
            }

            return matters;
        }
        /// <summary>
        /// Same sort and loading as GetAllMatter, limited to the selected ids; with no ids it
        /// returns an empty, unloaded collection.
        /// </summary>
        public MatterCollection GetSelectedMatters()
        {
            MatterCollection matters = new MatterCollection(Context);

            matters.SortDescriptor.Add(MatterEntity.Id, MatterAttributes.Number, SortOrder.Ascendant, SortNullOptions.NullsLast);
            var selected = GetSelectedIds();
            if (selected.Length > 0)
            {
                matters.Load(new Criterion(MatterEntity.Id, StandardAttributes.None, selected, Criterion.Operators.In));
            }
            return matters;
        }

        /// <summary>
        /// Builds the full Matter for the single selected id, or returns null when no positive id
        /// is selected.
        /// </summary>
        public Matter GetSelectedMatter()
        {
            Matter selected = null;
            var id = GetSelectedId();
            if (id > 0)
            {
                selected = Singleton<MatterCreator>.Instance.Create(id, Context);
            }
            return selected;
        }

        /// <summary>
        /// The preset criteria are passed through BuildIndexedMatterPresetCriteria with the current
        /// ShowFilterActive flag, so the active-only toggle is already applied when the collection
        /// is first created.
        /// </summary>
        protected override IList CreateCollection(Context context, ICriteria presetCriteria)
        {
            return new VirtualizedIndexedMatterCollection(context, BTMatter.BuildIndexedMatterPresetCriteria(presetCriteria, ShowFilterActive, context, true));
        }

        protected override FilterCollection CreateFilters(Context context)
        {
            return new IndexedMatterFilters(context);
        }

        /// <summary>
        /// Only filters whose editable class is Actor get new items, picked through the actor
        /// selection dialog. A cancelled dialog returns null and leaves the filter unchanged.
        /// </summary>
        protected override void AddMultiFilterItem(MultiFilter filter)
        {
            if (filter.EditableItemClassId == ClassIds.Get(typeof(Actor)))
            {
                var actors = ActorHelper.SelectActors(Context, ActorMenuType.All, null, null);
                if (actors != null)
                {
                    foreach (Actor actor in actors)
                    {
                        // Each picked actor becomes an item keyed by its id and labelled with its
                        // display name.
                        filter.Add(new FilterItem(actor.Id, actor.DisplayName, false));
                    }
                }
            }
        }

        /// <summary>
        /// Creates a new matter and, when creation is not cancelled, opens it for editing right
        /// away.
        /// </summary>
        protected override void ExecuteAddItem(object parameter)
        {
            MatterModel model = MatterHelper.CreateMatter(this.Context);
            if (model != null)
            {
                MatterHelper.EditMatter(model.Id, Context);
            }
        }

        /// <summary>
        /// Caches whether the user may create matters so the check runs once instead of on every
        /// command requery. OnCollectionRefreshed resets it to null to force a fresh check.
        /// </summary>
        private bool? m_CanExecuteAddItem = null;
        protected override bool CanExecuteAddItem(object parameter)
        {
            if (m_CanExecuteAddItem == null)
                m_CanExecuteAddItem = BTMatter.CanCreateMatter(Context);

            return m_CanExecuteAddItem.Value;
        }

        /// <summary>
        /// Does nothing without a selection. In picker mode it closes the container with a true
        /// result instead of opening an editor.
        /// </summary>
        protected override void ExecuteOpenItem(object parameter)
        {
            if (!SelectedItems.Any())
            {
                return;
            }

            if (CloseOnSelect)
            {
                ContainerManager.CloseContainer(true);
            }
            else
            {
                var selectedId = GetSelectedId();
                // An id of 0 means no usable selection, so no editor is opened.
                if (selectedId != 0)
                {
                    MatterHelper.EditMatter(selectedId, Context);
                }
            }
        }

        /// <summary>
        /// Deletes the single selected matter. The business deletability check runs before the
        /// confirmation prompt, so the user is never asked to confirm a delete that would be
        /// refused.
        /// </summary>
        protected override void ExecuteDeleteItem(object parameter)
        {
            var selectedId = GetSelectedId();
            if (selectedId > 0)
            {
                string reason = "";
                if (!BTMatter.CanDeleteMatter(selectedId, Context, out reason))
                {
                    JCMsgBox.ShowError(string.Format(UIStrings.ErrDeleteStatus, reason));
                    return;
                }

                var matter = Singleton<MatterCreator>.Instance.Create(selectedId, Context);

                // The delete runs only after an explicit Yes. A non-Ok status is shown as a
                // localized message, and success reapplies the filter so the row disappears.
                if (JCMsgBox.ShowYesNo(UIStrings.TxtDeleteConfirm, MessageBoxYesNoAction.Deleting) == MessageBoxResult.Yes)
                {
                    var result = BTMatter.DeleteMatter(selectedId, Context);
                    if (result != Status.Ok)
                    {
                        JCMsgBox.ShowError(string.Format(UIStrings.ErrDeleteStatus, CoreStringsHelper.GetStatusString(result)));
                    }
                    else
                    {
                        UpdateFilter();
                    }
                }
            }
        }

        protected override bool CanExecuteDeleteItem(object parameter)
        {
            // Adds a permission check with fixed codes on top of the base rule; both must pass.
            return base.CanExecuteDeleteItem(parameter) && Singleton<PermissionManager>.Instance.HasAccess(-717, 4, Context);
        }


        /// <summary>
        /// A single edit model is reused for every preview; later selections only swap its Data
        /// instead of rebuilding the control.
        /// </summary>
        private JCEditMatterModel m_MatterPreviewModel = null;
        protected override void UpdatePreviewControl()
        {
            if (SelectedItem != null)
            {
                // Virtualized rows may not be loaded yet, and Data must be filled before it can be
                // cast and previewed.
                if (!SelectedItem.IsLoaded)
                {
                    SelectedItem.Load();
                }

                var model = GetPreviewModel(SelectedItem.Data as IndexedMatter);
                SelectedItemPreviewControl = model == null ? null : model.PreviewControl;
            }
            else
            {
                SelectedItemPreviewControl = null;
            }
        }

        /// <summary>
        /// Returns null when the user lacks read access to the matter. When no indexed matter is
        /// given, it returns whatever model was cached last, which is null before any preview.
        /// </summary>
        protected virtual JCEditMatterModel GetPreviewModel(IndexedMatter indexedMatter = null)
        {
            if (indexedMatter != null)
            {
                var matter = Singleton<MatterCreator>.Instance.Create(indexedMatter.Id, Context);           
                // The access check is made on the full Matter, so the indexed row alone never
                // decides visibility.
                if (BTMatter.HasReadAccessToMatter(matter))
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
                {
                    return null;
                }
            }

            return m_MatterPreviewModel;
        }
        /// <summary>
        /// Column order here is the display order. The Id column depends on a licensing right and
        /// the office column on a multi-bureau setup; Number is always visible.
        /// </summary>
        protected override void BuildColumnDefinitions()
        {
            ColumnDefinitions.Add(new JCIconColumnDefinition(BUIStrings.DocumentsType, "Data", new JCIndexedMatterIconConverter()) { IsReadOnly = true, UniqueTag = "IndexedMatterCollectionView.Icon" });
            if (LicensingRights.IsAllowed("DEVMAT", false, Context).Successful)
            {
                // ****** REFERENCE ******
                ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.TxtId, "Data.Id", true, true) { IsReadOnly = true, IsSortable = true, UniqueTag = "IndexedMatterCollectionView.Id" });
                // ***********************
            }

            if (BTInfoBureau.IsMultiBureau(Context))
            {
                // ****** OFFICE ID ******
                ColumnDefinitions.Add(new JCTextColumnDefinition(OBVATO.Core.CoreStrings.BureauTitle, "Data.InfoBureauIdentifiant") { IsReadOnly = true, IsSortable = true, UniqueTag = "IndexedMatterCollectionView.Office" });
                // ***********************
            }

            // ****** NUMBER ******
            ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.TxtNumber, "Data.Number", false, false) { IsReadOnly = true, IsSortable = true, UniqueTag = "IndexedMatterCollectionView.Number", AlwaysVisible = true });
            // *******************
            // ***** COURT NUMBER ****
            ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.CivilMatterCourtOne, "Data.CourtNumber") { IsReadOnly = true, IsSortable = true, UniqueTag = "IndexedMatterCollectionView.CourtNumber" });
            // **********************

            // **** DESCRIPTION ******
            ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.MatterDescription, "Data.Description") { Width = 300, IsReadOnly = true, IsSortable = true, Converter = new JCFlattenStringConverter(), UniqueTag = "IndexedMatterCollectionView.Description" });
            // *******************
            // **** TYPE ******
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.TxtTypeGeneral, "Data.TypeString.Value") { Width = 150, IsReadOnly = true, IsSortable = true, SortPathMember = "Data.Type", UniqueTag = "IndexedMatterCollectionView.Type" });
            // *******************
            // ****** CLIENT ******
            ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.ClientSupplier, "Data.ClientName") { Width = 200, IsReadOnly = true, IsSortable = true, UniqueTag = "IndexedMatterCollectionView.Client" });
            // *******************
            // ****** RESPONSIBLE ******
            ColumnDefinitions.Add(new JCTextColumnDefinition(OBVATO.Core.CoreStrings.Responsible, "Data.ResponsibleName") { Width = 200, IsReadOnly = true, IsSortable = true, UniqueTag = "IndexedMatterCollectionView.Responsible" });
            // ************************
            // ****** CLIENT RESPONSIBLE ******
            ColumnDefinitions.Add(new JCTextColumnDefinition(OBVATO.Core.CoreStrings.MatterRoleClientResponsible, "Data.ERCActorName") { Width = 200, IsReadOnly = true, IsSortable = true, UniqueTag = "IndexedMatterCollectionView.ERCActorName" });
            // ****************************

            // ****** OPEN ******
            var dateConverter = new JCDateConverter();
            // One date converter instance is shared by the Open and Close columns.
            ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.MatterOpen, "Data.Start") { Width = 200, IsReadOnly = true, IsSortable = true, Converter = dateConverter, UniqueTag = "IndexedMatterCollectionView.Start" });
            // ******************
            // ****** CLOSE ******
            ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.MatterEnd, "Data.End") { Width = 200, IsReadOnly = true, IsSortable = true, Converter = dateConverter, UniqueTag = "IndexedMatterCollectionView.End" });
            // *******************
            // ****** OTHER SEARCH RESULTS ******
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.TxtSearchColumnTitle, "Data.OtherResult") { IsReadOnly = true, UniqueTag = "IndexedMatterCollectionView.Other" });
            // **********************************
        }

        /// <summary>
        /// Builds the toolbar once, adding left-side items for each permission the user holds and
        /// fixed edit and delete items on the right. Each permission check uses its own fixed
        /// codes.
        /// </summary>
        protected override void BuildToolBar()
        {
            base.BuildToolBar();

            if (!DisableFilterActive)
            {
                LeftToolbarItems.Add(new JCStandardToolbarItemModel(GetFilterActiveCommandButton(), null));
            }

            if (Singleton<PermissionManager>.Instance.HasAccess(-107, 1, Context))
            {
                LeftToolbarItems.Add(new JCStandardToolbarItemModel(Singleton<JCCoreResource>.Instance.Dictionary["ExportXMLButton"] as Style, ExportXML, UIStrings.ExportXMLTitle, null));
            }

            if (Singleton<PermissionManager>.Instance.HasAccess(-105, 1, Context))
            {
                LeftToolbarItems.Add(new JCStandardToolbarItemModel(GenerateDocActorsItemToolBarButtonStyle, GenerateDocActorsItemCommand, JDUIStrings.SelectProdContentTitle, null));
            }

            if (Singleton<PermissionManager>.Instance.HasAccess(-1510, 1, Context))
            {
                // Report commands are disabled while IsLoading is above zero. The active-matters
                // report also needs at most one selected row.
                ReportCommands = new ObservableCollection<NamedRelayCommand>();
                ReportCommands.Add(new NamedRelayCommand(BUIStrings.RptListMatterTitle, x => ExecuteMatterListReportCommand(), x => IsLoading == 0));
                ReportCommands.Add(new NamedRelayCommand(BUIStrings.RptListMatterWithoutActivitiesTitle, x => ExecuteMatterListWithoutActivitiesCommand(), x => IsLoading == 0));
                ReportCommands.Add(new NamedRelayCommand(BUIStrings.MatterActiveReport, x => ExecuteActiveMatterListCommand(), x => IsLoading == 0 && SelectedItems.Count() <= 1));
                ReportCommands.Add(new NamedRelayCommand(BUIStrings.OpenOrCloseMatters, x => OpenOrCloseMatterListCommand(), x => IsLoading == 0));
                LeftToolbarItems.Add(new JCStandardToolbarItemModel(GetReportsCommandButton(), null));
            }

            if (Singleton<PermissionManager>.Instance.HasAccess(-104, 1, Context))
            {
                // The first entry exports the visible grid; the second builds the detailed matter
                // report and exports that.
                ExportToExcelCommands = new ObservableCollection<NamedRelayCommand>();
                ExportToExcelCommands.Add(new NamedRelayCommand(UIStrings.TxtExportView, x => ExecuteExportToExcel(null), x => CanExecuteExportToExcel(null)));
                ExportToExcelCommands.Add(new NamedRelayCommand(UIStrings.TxtExportDetailView, x => GenerateDetailedReportToExcel(), x => CanExecuteExportToExcel(null)));
                LeftToolbarItems.Add(new JCStandardToolbarItemModel(GetExportToExcelCommandButton(), null));
            }

            if (Singleton<PermissionManager>.Instance.HasAccess(-740, 1, Context))
            {
                LeftToolbarItems.Add(new JCStandardToolbarItemModel(JCCoreControl.ResourceDictionary["SearchButton"] as Style, MatterSearchCommand, ModelStrings.MatterSearchTitle, null));
            }

            if (CanAddItems)
            {
                // The last argument passes a menu type to the add button's model.
                RightToolbarItems.Add(new JCStandardToolbarItemModel(JCCoreControl.ResourceDictionary["AddButton"] as Style, AddItemCommand, UIStrings.ToolTipCreateMatter, ActorMenuType.MoralActor));
            }

            if (MaitreHelper.IsActivatedMaitreImport(Context))
            {
                RightToolbarItems.Add(new JCStandardToolbarItemModel(Singleton<JCCoreResource>.Instance.Dictionary["GotoFolderButton"] as Style, ImportMaitreCommand, ImporterUIStrings.MaitreImportMatter, null));
            }

            if (CloseOnSelect)
            {
                RightToolbarItems.Add(new JCStandardToolbarItemModel(Singleton<JCCoreResource>.Instance.Dictionary["ToolbarOkIconButton"] as Style, AcceptSelectionCommand, UIStrings.TxtAcceptSelect, null));
            }

            // Edit and Delete are always shown; their own CanExecute rules decide whether they are
            // enabled.
            RightToolbarItems.Add(new JCStandardToolbarItemModel(Singleton<JCCoreResource>.Instance.Dictionary["EditButton"] as Style, OpenItemCommand, UIStrings.ToolTipEdit, null));
            RightToolbarItems.Add(new JCStandardToolbarItemModel(Singleton<JCCoreResource>.Instance.Dictionary["DeleteButton"] as Style, DeleteItemCommand, UIStrings.ToolTipDelete, null));
        }

        private ObservableCollection<NamedRelayCommand> m_ReportCommands = null;
        /// <summary>
        /// Raises a change notification only when the reference changes, so the report dropdown
        /// bound to this name picks up the collection assigned in BuildToolBar.
        /// </summary>
        public ObservableCollection<NamedRelayCommand> ReportCommands
        {
            get
            {
                return m_ReportCommands;
            }
            set
            {
                if (m_ReportCommands != value)
                {
                    m_ReportCommands = value;
                    NotifyPropertyChanged("ReportCommands");
                }
            }
        }

        /// <summary>
        /// The bindings use property names as strings and DataContext is set to this view. Renaming
        /// SendToReportCommand or ReportCommands would break the binding without a compile error.
        /// </summary>
        private FrameworkElement GetReportsCommandButton()
        {
            var dbutton = new OBVATO.Core.UI.JCDropDownButton();
            dbutton.SetBinding(OBVATO.Core.UI.JCDropDownButton.CommandProperty, new Binding("SendToReportCommand"));
            dbutton.SetBinding(OBVATO.Core.UI.JCDropDownButton.CommandListProperty, new Binding("ReportCommands"));
            dbutton.SetValue(FrameworkElement.ToolTipProperty, BUIStrings.ReportMenuTitle);
            dbutton.SetResourceReference(JCDropDownButton.ButtonStyleProperty, "PrintPreviewButton");
            dbutton.SetResourceReference(JCDropDownButton.DropButtonStyleProperty, "DropDownButton");
            dbutton.BorderThickness = new Thickness(0);
            dbutton.DataContext = this;
            return dbutton;
        }

        /// <summary>
        /// Uses the same adjusted preset criteria as CreateCollection so the filter panel matches
        /// what the collection actually queries, then lets the base class finish the sync.
        /// </summary>
        protected override void SyncFilters(FilterCollection filters)
        {
            BTMatter.SyncFilters(Context, filters, m_normalFilters, BTMatter.BuildIndexedMatterPresetCriteria(PresetCriteria, ShowFilterActive, Context, true), true);

            base.SyncFilters(filters);
        }

        /// <summary>
        /// Runs DoLoadMatters on a background task started from the progress model's start action.
        /// The task writes its result into the captured local that this method returns, and its
        /// continuation ends the progress model.
        /// </summary>
        protected MatterCollection LoadMatters(string progressTitle)
        {
            MatterCollection matters = null;

            JCProgressModel m_Progress = new JCProgressModel(new JCProgress(), null)
                                {
                                    Title = progressTitle,
                                };
            m_Progress.Progress.Description = UIStrings.Initialization;
            m_Progress.OnStartAction = () =>
            {
                Task.Factory.StartNew<MatterCollection>(() =>
                {
                    return matters = DoLoadMatters(m_Progress.Progress);
                }).ContinueWith(x =>
                {
                    m_Progress.End();
                });
            };
            m_Progress.Start();

            return matters;
        }

        /// <summary>
        /// Rebuilds the preset criteria with the new ShowFilterActive value and assigns them to the
        /// collection, which is what changes the visible rows.
        /// </summary>
        protected override void DoToggleFilterActive()
        {
            IndexedMatters.PresetCriteria = BTMatter.BuildIndexedMatterPresetCriteria(PresetCriteria, ShowFilterActive, Context, true);
        }

        /// <summary>
        /// Refresh work is queued through a throttler, so bursts of refreshes collapse. The work
        /// then runs under m_TaskSync.
        /// </summary>
        protected override void OnCollectionRefreshed()
        {
            m_OnCollectionRefreshedThrottler.Queue(() =>
            {
                lock (m_TaskSync)
                {
                    // IsLoading is raised for the duration so every command guarded by IsLoading
                    // == 0 is disabled while counts are recomputed.
                    ++IsLoading;
                    if (IndexedObjects != null)
                    {
                        RealCount = IndexedObjects.GetRealCount(null);
                    }
                    UpdateShowFilterActiveButton();
                    // Clearing the cache makes CanExecuteAddItem ask again on its next call.
                    m_CanExecuteAddItem = null;
                    --IsLoading;
                }
            });
        }

        /// <summary>
        /// Typed view of Collection; null when Collection is null, as after a non-modal window
        /// closes, or of another type.
        /// </summary>
        private VirtualizedIndexedMatterCollection IndexedMatters
        {
            get
            {
                return Collection as VirtualizedIndexedMatterCollection;
            }
        }
        /// <summary>
        /// Counts matters under the preset criteria with the active-only flag forced to false. The
        /// toggle is shown only when that count is above zero.
        /// </summary>
        void UpdateShowFilterActiveButton()
        {
            long realcount = IndexedMatters.GetRealCount(BTMatter.BuildIndexedMatterPresetCriteria(PresetCriteria, false, Context, true));
            if (realcount > 0)
            {
                ToggleFilterActiveVisible = Visibility.Visible;
            }
            else
            {
                ToggleFilterActiveVisible = Visibility.Collapsed;
            }
        }

        #endregion

        #region Private/Protected Members

        string GetWindowTitle()
        {
            return BUIStrings.FindAMatter;
        }

        #endregion

        #region ExportXML Command

        private ICommand m_ExportXML;
        /// <summary>
        /// Created lazily on first access and then reused.
        /// </summary>
        public ICommand ExportXML
        {
            get
            {
                if (m_ExportXML == null)
                {
                    m_ExportXML = new RelayCommand((x) => ExecuteExportXML());
                }
                return m_ExportXML;
            }
        }


        /// <summary>
        /// Asks for a target file first and does nothing if the dialog is cancelled. It then loads
        /// the matters, selection-based or all, under their own progress model and exports them on
        /// a second background task.
        /// </summary>
        void ExecuteExportXML()
        {
            var dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.CheckPathExists = true;
            dlg.OverwritePrompt = true;
            dlg.ValidateNames = true;
            dlg.Title = UIStrings.ExportXMLTitle;
            var result = dlg.ShowDialog();
            if (result == true)
            {
                String newFile = dlg.FileName;
                // The exporter is given the registered client number from licensing as its
                // external id.
                OBVATO.ImportExport.Exporter exporter = new ImportExport.Exporter(Context, GetExternalId());

                MatterCollection matters = LoadMatters(UIStrings.ExportXMLTitle);
                JCProgressModel m_Progress = new JCProgressModel(new JCProgress(), null)
                {
                    Title = UIStrings.ExportXMLTitle,
                };
                m_Progress.Progress.Description = UIStrings.Initialization;
                m_Progress.OnStartAction = () =>
                {
                    Task.Factory.StartNew(() =>
                    {
                        exporter.ExportMatters(newFile, matters, m_Progress.Progress);
                    }).ContinueWith((x) =>
                    {
                        m_Progress.End();
                        // The continuation is not marshalled to the UI thread, so a failure is
                        // reported through the application dispatcher, showing the innermost
                        // exception's message.
                        if (x.IsFaulted)
                        {
                            Application.Current.Dispatcher.BeginInvoke(new Action(() => JCMsgBox.ShowError(x.Exception.GetBaseException().Message)));
                        }
                    });
                };
                m_Progress.Start();
            }
        }

        /// <summary>
        /// Reads RegClientNo from the licensing module for the current context.
        /// </summary>
        private string GetExternalId()
        {
            var licensing = LicensingModule.GetLicensingModule(Context);
            return licensing.RegClientNo;
        }

        #endregion

        #region SendToReport Command

        private ICommand m_SendToReportCommand = null;
        /// <summary>
        /// Default action of the report dropdown: the plain matter list, with the same IsLoading
        /// guard as the menu entries.
        /// </summary>
        public ICommand SendToReportCommand
        {
            get
            {
                if (m_SendToReportCommand == null)
                {
                    m_SendToReportCommand = new RelayCommand(x => ExecuteMatterListReportCommand(), x => IsLoading == 0);
                }
                return m_SendToReportCommand;
            }
        }

        /// <summary>
        /// Report ids come from the selection when there is one, otherwise from the whole list,
        /// capped at 2500.
        /// </summary>
        private void ExecuteMatterListReportCommand()
        {
            var matterIds = GetReportMatterIds();

            var report = new MatterListReport(Context, matterIds);
            // The subtitle is built while the report's culture is in effect, so its strings come
            // out in the report language rather than the UI language.
            using (new OverrideCurrentUICulture(ContextCultureInfoHelper.CreateCulture(Context, report.LanguageCode)))
            {
                if (SelectedItems.Any())
                {
                    report.SubTitle = ModelStrings.TxtFilterSelectedMatters;
                }
                else
                {
                    // Without a selection, the subtitle describes the active-only flag and the
                    // current filter.
                    report.SubTitle = OBVATO.Reporting.UI.JCReportingHelper.GetFilterSubTitle(ShowFilterActive, Filter, ReCreateFilters(Context));
                }
            }

            JCBusinessReportingHelper.ShowReport(report);
        }

        /// <summary>
        /// Same id and subtitle rules as the matter list report, feeding the report for matters
        /// without activities.
        /// </summary>
        private void ExecuteMatterListWithoutActivitiesCommand()
        {
            var matterIds = GetReportMatterIds();
            
            var report = new MatterListWithoutActivityReport(Context, matterIds);
            using (new OverrideCurrentUICulture(ContextCultureInfoHelper.CreateCulture(Context, report.LanguageCode)))
            {
                if (SelectedItems.Any())
                {
                    report.SubTitle = ModelStrings.TxtFilterSelectedMatters;
                }
                else
                {
                    report.SubTitle = OBVATO.Reporting.UI.JCReportingHelper.GetFilterSubTitle(ShowFilterActive, Filter, ReCreateFilters(Context));
                }
            }
            JCBusinessReportingHelper.ShowReport(report);
        }


        /// <summary>
        /// Unlike the list reports, this one always uses every id in the list, capped at 2500, and
        /// never the selection.
        /// </summary>
        private void ExecuteActiveMatterListCommand()
        {
            var matterIds = GetAllIds();

            matterIds = WarnIfTooMuchMatters(matterIds).ToArray();

            var report = new ActiveMatterListReport(Context, matterIds);
            var startDateFilter = CustomFilters.FirstOrDefault(x => x.Name == OBVATO.Core.CoreStrings.MatterActiveDateRange);
            // Dates come from the custom filters first. The parameters dialog is shown only when
            // neither start nor end is set, and cancelling it leaves both unset.
            report.ApplyDatesParamsFromFilters(CustomFilters);

            if (!report.Dates.Start.HasValue && !report.Dates.End.HasValue)
            {
                ReportParamsModel model = new OBVATO.Business.Model.ReportParamsModel(Context
                   , BTBuilder.CreateReportParams(Context, OBVATO.Core.DocGenerator.BusinessTools.ReportBuilderParams.MatterChoice, report.GetReportSystemId()));
                ReportParamsView view = new ReportParamsView(model);
                if (view.ShowDialog())
                {
                    report.Dates.Start = model.StartDate;
                    report.Dates.End = model.EndDate;
                }
            }

            using (new OverrideCurrentUICulture(ContextCultureInfoHelper.CreateCulture(Context, report.LanguageCode)))
            {
                report.SubTitle = OBVATO.Reporting.UI.JCReportingHelper.GetFilterSubTitle(ShowFilterActive, Filter, ReCreateFilters(Context));
            }
            JCBusinessReportingHelper.ShowReport(report);
        }

        /// <summary>
        /// Always uses every id in the list, capped at 2500. It always shows the date parameters
        /// dialog; cancelling it keeps the report's existing dates.
        /// </summary>
        private void OpenOrCloseMatterListCommand()
        {
            var matterIds = GetAllIds();

            matterIds = WarnIfTooMuchMatters(matterIds).ToArray();

            var report = new OpenOrCloseMatterReport(Context, matterIds);

            OBVATO.Business.Model.ReportParamsModel model = new OBVATO.Business.Model.ReportParamsModel(Context
               , BTBuilder.CreateReportParams(Context, OBVATO.Core.DocGenerator.BusinessTools.ReportBuilderParams.MatterChoice, report.GetReportSystemId()));
            ReportParamsView view = new ReportParamsView(model);
            if (view.ShowDialog())
            {
                report.Dates.Start = model.StartDate;
                report.Dates.End = model.EndDate;
            }

            using (new OverrideCurrentUICulture(ContextCultureInfoHelper.CreateCulture(Context, report.LanguageCode)))
            {
                if (SelectedItems.Any())
                {
                    report.SubTitle = ModelStrings.TxtFilterSelectedMatters;
                }
                else
                {
                    // Passes null instead of ShowFilterActive, so the active-only flag is left out
                    // of this report's filter subtitle.
                    report.SubTitle = OBVATO.Reporting.UI.JCReportingHelper.GetFilterSubTitle(null, Filter, ReCreateFilters(Context));
                }
            }
            JCBusinessReportingHelper.ShowReport(report);
        }

        private IEnumerable<int> GetReportMatterIds()
        {
            IEnumerable<int> matterIds = null;

            if (SelectedItems.Any())
            {
                // Selected rows are virtualized and may be unloaded, so each is loaded before its
                // Data.Id is read.
                foreach (var item in SelectedItems.OfType<VirtualListItem<IndexedObject<Matter>>>())
                {
                    if (!item.IsLoaded)
                    {
                        item.Load();
                    }
                }
                matterIds = SelectedItems.OfType<VirtualListItem<IndexedObject<Matter>>>().Select(x => x.Data.Id).ToList();
            }
            else
            {
                matterIds = GetAllIds();
            }

            return WarnIfTooMuchMatters(matterIds);
        }

        /// <summary>
        /// Caps a report at 2500 matters, informing the user in French or English by culture. For
        /// example, 3000 ids shows the notice and keeps the first 2500. Count() enumerates the
        /// sequence once to decide.
        /// </summary>
        private IEnumerable<int> WarnIfTooMuchMatters(IEnumerable<int> reportMatterss)
        {
            if (reportMatterss.Count() > 2500)
            {
                JCMsgBox.ShowInfo(Context.Culture.IsFrench() ? "Le rapport est limité à 2500 dossiers." : "The report limit is 2500 matters");
                reportMatterss = reportMatterss.Take(2500);
            }

            return reportMatterss;
        }

        #endregion
        #region Import Maitre Command

        private ICommand m_ImportMaitreCommand = null;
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

        /// <summary>
        /// Runs the Maitre import and opens the imported matter for editing when a positive id is
        /// returned; zero or less means nothing to open.
        /// </summary>
        public void ImportMaitre()
        {
            int matterId = MaitreHelper.ImportMatter(Context);

            if (matterId > 0)
            {
                // Ouvrir la nouvelle fiche
                MatterHelper.EditMatter(matterId, Context);
            }
        }
        #endregion




        #region Generate Document Command

        private ICommand m_GenerateDocActorsItemCommand = null;
        public ICommand GenerateDocActorsItemCommand
        {
            get
            {
                if (m_GenerateDocActorsItemCommand == null)
                {
                    m_GenerateDocActorsItemCommand = new NamedRelayCommand(UIStrings.ToolTipGenerateDocActors, ExecuteGenerateDocActorsItemCommand, CanExecuteGenerateDocActorsItemCommand);
                }

                return m_GenerateDocActorsItemCommand;
            }
        }

        /// <summary>
        /// Loads the target matters behind a progress model and generates documents only when at
        /// least one matter came back.
        /// </summary>
        private void ExecuteGenerateDocActorsItemCommand(object parameter)
        {
            MatterCollection matters = LoadMatters(UIStrings.ToolTipGenerateDocActors);
            if (matters.Count >= 1)
            {
                JDocGenerateCommand.ExecuteGenerateDocFromList(Context, matters);
            }
        }

        /// <summary>
        /// Requires a selection and no refresh in progress. A full selection still loads every
        /// matter through DoLoadMatters.
        /// </summary>
        private bool CanExecuteGenerateDocActorsItemCommand(object parameter)
        {
            return SelectedItems.Any() && IsLoading == 0;
        }


        public Style GenerateDocActorsItemToolBarButtonStyle
        {
            get
            {
                return JCCoreControl.ResourceDictionary["ValriRioumentButton"] as Style;
            }
        }
        #endregion

        #region Matter detailed report Command

        /// <summary>
        /// Exports only when the matters loaded, the report model accepted them and produced a
        /// collection. The model's own Excel command performs the export.
        /// </summary>
        public virtual void GenerateDetailedReportToExcel()
        {
            JCMatterDetailedReportModel matterReportModel = new JCMatterDetailedReportModel(Context);

            MatterCollection matters = LoadMatters(UIStrings.ActorDetailedReportTitle);
            if (matters != null && matterReportModel.LoadReport(matters) && matterReportModel.Collection != null)
            {
                matterReportModel.ExportToExcelCommand.Execute(null);
            }
        }

        #endregion

        #region GenerateDetailedReportToExcelCommand

        private ObservableCollection<NamedRelayCommand> m_ExportToExcelCommands = null;
        /// <summary>
        /// Same change-notification rule as ReportCommands; BuildToolBar assigns it only when the
        /// export permission is held.
        /// </summary>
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

        /// <summary>
        /// Like the report dropdown, it binds by name to ExportToExcelCommand and
        /// ExportToExcelCommands on this view via DataContext, and also takes the toolbar
        /// background resource.
        /// </summary>
        private FrameworkElement GetExportToExcelCommandButton()
        {
            var dbutton = new OBVATO.Core.UI.JCDropDownButton();
            dbutton.SetBinding(OBVATO.Core.UI.JCDropDownButton.CommandProperty, new Binding("ExportToExcelCommand"));
            dbutton.SetBinding(OBVATO.Core.UI.JCDropDownButton.CommandListProperty, new Binding("ExportToExcelCommands"));
            dbutton.SetValue(FrameworkElement.ToolTipProperty, UIStrings.TxtExportToExcelCommand);
            dbutton.SetResourceReference(JCDropDownButton.ButtonStyleProperty, "ExportToExcelButton");
            dbutton.SetResourceReference(JCDropDownButton.DropButtonStyleProperty, "DropDownButton");
            dbutton.SetResourceReference(Button.BackgroundProperty, "ToolbarBackground");
            dbutton.BorderThickness = new Thickness(0);
            dbutton.DataContext = this;
            return dbutton;
        }
        #endregion

        #region Matter Search Command

        private ICommand m_MatterSearchCommand = null;
        public ICommand MatterSearchCommand
        {
            get
            {
                if (m_MatterSearchCommand == null)
                {
                    m_MatterSearchCommand = new NamedRelayCommand(ModelStrings.MatterSearchTitle, ExecuteMatterSearchCommand, CanExecuteMatterSearchCommand);
                }

                return m_MatterSearchCommand;
            }
        }

        /// <summary>
        /// Opens a separate matter search view. Its async initialization is started, not awaited,
        /// before the dialog is shown.
        /// </summary>
        private void ExecuteMatterSearchCommand(object parameter)
        {
            var view = new MatterSearchCollectionView(Context);
            view.InitializeAsync();
            view.ShowDialog();
        }

        /// <summary>
        /// The search command is always enabled; visibility is governed only by the permission
        /// check in BuildToolBar.
        /// </summary>
        private bool CanExecuteMatterSearchCommand(object parameter)
        {
            return true;
        }

        #endregion
    }
}
