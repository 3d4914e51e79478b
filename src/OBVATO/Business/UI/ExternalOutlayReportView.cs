/*
 * Lists external outlays in a virtualized, filterable grid, and runs the actions on them: convert
 * them into activities, assign or unlink a matter, deactivate them, and import them from SOQUIJ.
 * Grid rows are lightweight report items, and the actions reload the full ExternalOutlay entities
 * by id, from either the current selection or the whole filtered list.
 * BTExternalOutlay.BuildIndexedExternalOutlayPresetCriteria merges the preset criteria with the
 * ShowFilterActive flag. The same merged criteria are used when the collection is created, when
 * filters sync, when the active toggle flips and when the toggle button's visibility is decided.
 * Permission checks made in the constructor and in the command predicates decide which actions are
 * enabled.
 */
using OBVATO.Business.Model;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Types;
using OBVATO.Core.UI;
using OBVATO.Core.UI.Enumerations;
using OBVATO.Utilities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using OBVATO.Classes;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// Grid view over ExternalOutlayReportItem rows that allows multiple selection, has no add,
    /// open or preview, and exposes one command per toolbar action.
    /// </summary>
    public class ExternalOutlayReportView : JCVirtualizedObjectCollectionView<ExternalOutlayReportItem>
    {
        #region Members Declarations

        /// <summary>
        /// Bound by name through the drop-down built in GetReportsCommandButton, which uses this
        /// view as its DataContext.
        /// </summary>
        private ObservableCollection<NamedRelayCommand> m_ReportCommands;

        /// <summary>
        /// The command fields are created lazily by their matching public properties, so each view
        /// keeps one instance per command.
        /// </summary>
        private ICommand m_ConvertOutlaysCommand;

        private ICommand m_AssignMatterCommand;

        /// <summary>
        /// Both permission flags are read once in the constructor, so a rights change after the
        /// view is built has no effect until a new view is created.
        /// </summary>
        private bool m_CanEditExternalOutlay;

        private bool m_CanDeleteExternalOutlay;

        private ICommand m_UnLinkMatterCommand;

        private ICommand m_DesactivateCommand;

        private ICommand m_SoquijImportCommand;

        #endregion

        #region Constructor

        /// <summary>
        /// The base constructor gets false as its last argument, and the flags below are set before
        /// any command predicate reads them. The two HasAccess calls use the same feature with 4
        /// for the delete flag and 2 for the edit flag.
        /// </summary>
        public ExternalOutlayReportView(ICriteria presetCriteria, Context context, JCContainerManager containerManager = null)
            : base(presetCriteria, context, containerManager, false)
        {
            AllowSelectionMultiple = true;
            ModelUniqueTag = "ExternalOutlayReportView";
            // ShowFilterActive must be set here because CreateCollection and the filter methods
            // feed it into the preset criteria.
            ShowFilterActive = true;
            CanEditPivotColumn = true;
            m_CanDeleteExternalOutlay = Singleton<PermissionManager>.Instance.HasAccess(FeatureIds.ExternalOutlaysFeature, 4, Context);
            m_CanEditExternalOutlay = Singleton<PermissionManager>.Instance.HasAccess(FeatureIds.ExternalOutlaysFeature, 2, Context);
        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// Typed view of the base Collection; it yields null when the collection is not a
        /// VirtualizedExternalOutlayReport, so callers check it before use.
        /// </summary>
        private VirtualizedExternalOutlayReport IndexedExternalOutlays
        {
            get
            {
                return Collection as VirtualizedExternalOutlayReport;
            }
        }

        /// <summary>
        /// Only change notifications whose payload is an IndexedExternalOutlay reach this view's
        /// refresh logic; other data object changes are ignored.
        /// </summary>
        protected override bool CanExecuteDataObjectNotifier(OBVATO.Core.DataObjects.DataObjectChangedEventArgs e)
        {
            return e.Data is IndexedExternalOutlay;
        }

        /// <summary>
        /// The row's Id is the same id that the Id criteria in GetAllExternalOutlay and
        /// GetSelectedExternalOutlays match against ExternalOutlay entities.
        /// </summary>
        protected override int GetVirtualObjectId(ExternalOutlayReportItem virtualObject)
        {
            return virtualObject.Id;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Shows the view modally in an empty window with the external outlay icon, and returns the
        /// result of ShowModal. DetachCollection runs only after the modal window closes, so the
        /// collection stays attached for as long as the dialog is open.
        /// </summary>
        public bool ShowDialog()
        {
            var emptyWindow = new JCEmptyWindow();
            emptyWindow.JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["GestionDeboursExterneIcon"] as Style;
            var wnd = ContainerManager.ShowModal(emptyWindow, GetWindowTitle(), ControlView, this);
            DetachCollection();
            return wnd;
        }

        private string GetWindowTitle()
        {
            return BUIStrings.ExternalOutlaysManagement;
        }

        /// <summary>
        /// Builds the virtualized source with the merged preset criteria, so the inactive-row
        /// filter is in place from the first load.
        /// </summary>
        protected override IList CreateCollection(Context context, ICriteria presetCriteria)
        {
            return new VirtualizedExternalOutlayReport(context, BTExternalOutlay.BuildIndexedExternalOutlayPresetCriteria(presetCriteria, ShowFilterActive, context));
        }

        /// <summary>
        /// Adding and opening items from this grid are disabled; outlays change only through the
        /// toolbar commands.
        /// </summary>
        protected override bool CanExecuteAddItem(object parameter)
        {
            return false;
        }

        protected override bool CanExecuteOpenItem(object parameter)
        {
            return false;
        }

        /// <summary>
        /// No preview pane is shown for the selected row.
        /// </summary>
        protected override void UpdatePreviewControl()
        {
            SelectedItemPreviewControl = null;
        }

        /// <summary>
        /// Loads full entities for every id given by GetAllIds, newest OccurredOn first with null
        /// dates first. The result is never null: with no typed collection or no ids, the empty
        /// sorted collection is returned without hitting storage.
        /// </summary>
        public ExternalOutlayCollection GetAllExternalOutlay()
        {
            var externalOutlays = new ExternalOutlayCollection(Context);

            // Initialize sort descriptor
            externalOutlays.SortDescriptor.Add(EventEntity.ExternalOutlay, ExternalOutlayAttributes.OccurredOn, SortOrder.Descending, SortNullOptions.NullsFirst);

            if (IndexedExternalOutlays != null)
            {
                var filteredIds = GetAllIds();
                if (filteredIds.Any())
                {
                    // A single In criterion loads all ids in one query instead of one load per
                    // outlay.
                    var criteria = new Criterion(EventEntity.ExternalOutlay, StandardAttributes.Id, filteredIds, Criterion.Operators.In);
                    externalOutlays.Load(criteria);
                }
            }

            return externalOutlays;
        }

        /// <summary>
        /// Same loading and sorting as GetAllExternalOutlay but limited to GetSelectedIds; with an
        /// empty selection it returns an empty, non-null collection.
        /// </summary>
        public ExternalOutlayCollection GetSelectedExternalOutlays()
        {
            var externalOutlays = new ExternalOutlayCollection(Context);
            externalOutlays.SortDescriptor.Add(EventEntity.ExternalOutlay, ExternalOutlayAttributes.OccurredOn, SortOrder.Descending, SortNullOptions.NullsFirst);

            var ids = GetSelectedIds();

            if (ids.Any())
            {
                var criteria = new Criterion(EventEntity.ExternalOutlay, StandardAttributes.Id, ids, Criterion.Operators.In);
                externalOutlays.Load(criteria);
            }

            return externalOutlays;

        }

        /// <summary>
        /// Returns null unless GetSelectedId gives a positive id, so 0 or a negative value means
        /// nothing is selected.
        /// </summary>
        public ExternalOutlay GetSelectedExternalOutlay()
        {
            ExternalOutlay externalOutlay = null;
            int id = GetSelectedId();
            if (id > 0)
            {
                externalOutlay = Singleton<ExternalOutlayCreator>.Instance.Create(id, Context);
            }

            return externalOutlay;
        }

        #endregion

        #region LoadExternalOutlay Method

        /// <summary>
        /// Runs DoLoadExternalOutlays on a background task behind a progress model. The task writes
        /// its result into the captured local externalOutlays, and the method returns that local
        /// after Start returns. ContinueWith calls End whether the load finishes or throws, so the
        /// progress display is always closed.
        /// </summary>
        protected ExternalOutlayCollection LoadExternalOutlays(string progressTitle)
        {
            ExternalOutlayCollection externalOutlays = null;

            var m_Progress = new JCProgressModel(new JCProgress(), null)
            {
                Title = progressTitle,
            };
            m_Progress.Progress.Description = UIStrings.Initialization;

            // Launch async.
            m_Progress.OnStartAction = () =>
            {
                Task.Factory.StartNew(() => externalOutlays = DoLoadExternalOutlays(m_Progress.Progress))
                            .ContinueWith(x => m_Progress.End());
            };

            m_Progress.Start();

            return externalOutlays;
        }

        /// <summary>
        /// Supplies the external-outlay filter set that SyncFilters later reconciles with the
        /// preset criteria.
        /// </summary>
        protected override FilterCollection CreateFilters(Context context)
        {
            return new ExternalOutlayReportFilters(context);
        }

        /// <summary>
        /// Chooses the source by selection size. With 3 of 10 rows selected it loads only those 3.
        /// With none or all 10 selected it loads the whole filtered list through
        /// GetAllExternalOutlay.
        /// </summary>
        private ExternalOutlayCollection DoLoadExternalOutlays(JCProgress progress)
        {
            progress.Description = BUIStrings.LoadingExternalOutlays;

            ExternalOutlayCollection externalOutlays = null;

            // Dans le cas ou un ou plusieurs ExternalOutlay sont sélectionné alors on va utiliser ceux-ci 
            // sinon on va les chercher au complet

            var count = SelectedItems.Count();

            if (count > 0 && count < Collection.Count)
            {
                externalOutlays = GetSelectedExternalOutlays();
            }
            else
            {
                externalOutlays = GetAllExternalOutlay();
            }

            return externalOutlays;
        }

        #endregion

        #region Command

        /// <summary>
        /// Drop-down bound by property name to SendToReportCommand and ReportCommands on this view,
        /// with the print-preview and drop-down styles taken from resources.
        /// </summary>
        private FrameworkElement GetReportsCommandButton()
        {
            var btn = new JCDropDownButton();
            btn.SetBinding(JCDropDownButton.CommandProperty, new Binding("SendToReportCommand"));
            btn.SetBinding(JCDropDownButton.CommandListProperty, new Binding("ReportCommands"));
            btn.SetValue(FrameworkElement.ToolTipProperty, BUIStrings.ReportMenuTitle);
            btn.SetResourceReference(JCDropDownButton.ButtonStyleProperty, "PrintPreviewButton");
            btn.SetResourceReference(JCDropDownButton.DropButtonStyleProperty, "DropDownButton");
            btn.SetValue(System.Windows.Controls.Control.BorderThicknessProperty, new Thickness(0.0));
            btn.DataContext = this;

            return btn;
        }

        public ObservableCollection<NamedRelayCommand> ReportCommands
        {
            get
            {
                return m_ReportCommands;
            }
            set
            {
                // Raises the change notification only when the reference changes, so replacing the
                // collection refreshes the bound drop-down but editing it in place does not.
                if (m_ReportCommands != value)
                {
                    m_ReportCommands = value;
                    NotifyPropertyChanged("ReportCommands");
                }
            }
        }
        #endregion

        #region Methode

        /// <summary>
        /// The external-outlay sync runs first with the merged preset criteria, and
        /// base.SyncFilters runs after it on the adjusted filters.
        /// </summary>
        protected override void SyncFilters(FilterCollection filters)
        {
            BTExternalOutlay.SyncFilters(this.Context, filters, m_normalFilters, BTExternalOutlay.BuildIndexedExternalOutlayPresetCriteria(PresetCriteria, ShowFilterActive, this.Context), true);
            base.SyncFilters(filters);
        }

        /// <summary>
        /// Rebuilds the collection's preset criteria from the current ShowFilterActive value, so
        /// toggling changes which rows the virtualized source returns.
        /// </summary>
        protected override void DoToggleFilterActive()
        {
            (IndexedExternalOutlays as VirtualizedObjectCollection<ExternalOutlayReportItem>).PresetCriteria = BTExternalOutlay.BuildIndexedExternalOutlayPresetCriteria(PresetCriteria, ShowFilterActive, this.Context);
        }

        /// <summary>
        /// Refreshes are throttled, and the work holds m_TaskSync while it recomputes RealCount and
        /// the toggle visibility. IsLoading is raised and lowered around the work so the base class
        /// sees a loading state for its duration.
        /// </summary>
        protected override void OnCollectionRefreshed()
        {
            m_OnCollectionRefreshedThrottler.Queue(() =>
            {
                lock (m_TaskSync)
                {
                    IsLoading++;
                    {
                        if (IndexedExternalOutlays != null)
                        {
                            RealCount = IndexedExternalOutlays.GetRealCount();
                        }

                        UpdateShowFilterActiveButton();
                    }
                    IsLoading--;
                }
            });
        }

        /// <summary>
        /// Counts rows with the active-only filter forced off. The toggle is shown when that count
        /// is above zero and collapsed when it is zero. Deciding on that count keeps the button
        /// visible while it is switched on.
        /// </summary>
        private void UpdateShowFilterActiveButton()
        {
            if (IndexedExternalOutlays.GetRealCount(BTExternalOutlay.BuildIndexedExternalOutlayPresetCriteria(PresetCriteria, false, this.Context)) > 0)
            {
                ToggleFilterActiveVisible = Visibility.Visible;
            }
            else
            {
                ToggleFilterActiveVisible = Visibility.Collapsed;
            }
        }

        #endregion

        #region ColumnDefinition
        /// <summary>
        /// Every column is read-only and sortable and binds through the row's Data object. Each
        /// UniqueTag is a fixed string, so changing one changes the key that column is registered
        /// under.
        /// </summary>
        protected override void BuildColumnDefinitions()
        {
            // The first column shows an icon chosen by JCExternalOutlayActivityIdIconConverter
            // from the outlay's ActivityId; ActivityId is also the field AssignMatter and
            // CanUnlinkMatter test against zero.
            ColumnDefinitions.Add(new JCIconColumnDefinition(ColumnStrings.Col_GeneratedOutlay, "Data.ActivityId", new JCExternalOutlayActivityIdIconConverter(), false)
            {
                IsReadOnly = true,
                IsSortable = true,
                UniqueTag = "IndexedExternalOutlayCollectionView.ActivityId",
                ToolTip = ColumnStrings.Col_GeneratedOutlay,
            });

            ColumnDefinitions.Add(new JCTextColumnDefinition(ColumnStrings.Col_LinkedToExistingMatter, "Data.ExistingMatterNumber")
            {
                IsReadOnly = true,
                IsSortable = true,
                UniqueTag = "IndexedExternalOutlayCollectionView.MatterId",
            });

            ColumnDefinitions.Add(new JCTextColumnDefinition(ColumnStrings.Col_Source, "Data.Source")
            {
                IsReadOnly = true,
                IsSortable = true,
                UniqueTag = "IndexedExternalOutlayCollectionView.Source",
            });

            ColumnDefinitions.Add(new JCTextColumnDefinition(ColumnStrings.Col_Id, "Data.ExternalId")
            {
                IsReadOnly = true,
                IsSortable = true,
                UniqueTag = "IndexedExternalOutlayCollectionView.ExternalId",
            });

            ColumnDefinitions.Add(new JCTextColumnDefinition(ColumnStrings.Col_MatterNumber, "Data.MatterNumber")
            {
                IsReadOnly = true,
                IsSortable = true,
                UniqueTag = "IndexedExternalOutlayCollectionView.MatterNumber",
            });

            ColumnDefinitions.Add(new JCTextColumnDefinition(CoreStrings.EmployeeClassTypeName, "Data.ActorName")
            {
                IsReadOnly = true,
                IsSortable = true,
                UniqueTag = "IndexedExternalOutlayCollectionView.ActorName",
            });

            ColumnDefinitions.Add(new JCTextColumnDefinition(ColumnStrings.Col_ActivityCode, "Data.ActivityCode")
            {
                IsReadOnly = true,
                IsSortable = true,
                UniqueTag = "IndexedExternalOutlayCollectionView.ActivityCode",
            });

            ColumnDefinitions.Add(new JCTextColumnDefinition(ColumnStrings.Col_Description, "Data.ActivityDescription")
            {
                IsReadOnly = true,
                IsSortable = true,
                UniqueTag = "IndexedExternalOutlayCollectionView.ActivityDescription",
            });

            ColumnDefinitions.Add(new JCTextColumnDefinition(ColumnStrings.Col_OccurredOn, "Data.OccurredOn")
            {
                IsReadOnly = true,
                IsSortable = true,
                UniqueTag = "IndexedExternalOutlayCollectionView.OccurredOn",
            });

            // The format "0.00##" shows two to four decimals, so 12.5 displays as 12.50 and
            // 1.23456 as 1.2346; the same format is used for price and amount.
            ColumnDefinitions.Add(new JCTextColumnDefinition(ColumnStrings.Col_Quantity, "Data.Quantity")
            {
                IsReadOnly = true,
                IsSortable = true,
                UniqueTag = "IndexedExternalOutlayCollectionView.Quantity",
                StringFormat = "0.00##"
            });

            ColumnDefinitions.Add(new JCTextColumnDefinition(ColumnStrings.Col_Price, "Data.Price")
            {
                IsReadOnly = true,
                IsSortable = true,
                UniqueTag = "IndexedExternalOutlayCollectionView.Price",
                StringFormat = "0.00##"
            });

            ColumnDefinitions.Add(new JCTextColumnDefinition(ColumnStrings.Col_Amount, "Data.Amount")
            {
                IsReadOnly = true,
                IsSortable = true,
                UniqueTag = "IndexedExternalOutlayCollectionView.Amount",
                StringFormat = "0.00##"
            });

            ColumnDefinitions.Add(new JCTextColumnDefinition(ColumnStrings.Col_Note, "Data.Note")
            {
                IsReadOnly = true,
                IsSortable = true,
                UniqueTag = "IndexedExternalOutlayCollectionView.Note",
            });
        }
        #endregion

        #region Toolbar

        /// <summary>
        /// Base items come first, then the active filter toggle and Excel export on the left. The
        /// right side gets unlink, assign matter, convert, the optional SOQUIJ import and
        /// deactivate, in that order.
        /// </summary>
        protected override void BuildToolBar()
        {
            base.BuildToolBar();

            LeftToolbarItems.Add(new JCStandardToolbarItemModel(GetFilterActiveCommandButton()));

            AddExportToExcelToolbarButton();

            RightToolbarItems.Add(new JCStandardToolbarItemModel(
                  Singleton<JCCoreResource>.Instance.Dictionary["UnlinkFromMatterButton"] as Style,
                  this.UnLinkMatterCommand,
                  BUIStrings.UnlinkMatterExternalOutlay));

            RightToolbarItems.Add(new JCStandardToolbarItemModel(
                  Singleton<JCCoreResource>.Instance.Dictionary["ChangeMatterButton"] as Style,
                  this.AssignMatterCommand,
                  BUIStrings.AssignMatter));

            RightToolbarItems.Add(new JCStandardToolbarItemModel(
                  Singleton<JCCoreResource>.Instance.Dictionary["GestionDeboursExterneButton"] as Style,
                  this.ConvertOutlaysCommand,
                  BUIStrings.ConvertExternalOutlays));

            // The import button is added only when the user passes this check, with 3 as the
            // access argument. The command itself is always enabled, as CanSoquijImport shows.
            if (Singleton<PermissionManager>.Instance.HasAccess(FeatureIds.ImportSoquijOutlays, 3, Context))
            {
                RightToolbarItems.Add(new JCStandardToolbarItemModel(
                      Singleton<JCCoreResource>.Instance.Dictionary["ImportSoquijOutlayButton"] as Style,
                      this.SoquijImportCommand,
                      BUIStrings.ImportSoquijOutlays));
            }

            RightToolbarItems.Add(new JCStandardToolbarItemModel(
                  Singleton<JCCoreResource>.Instance.Dictionary["DisableButton"] as Style,
                  this.DesactivateCommand,
                  UIStrings.TxtDesactivate));
        }

        #endregion

        #region Command

        #region ConvertOutlaysCommand

        public ICommand ConvertOutlaysCommand
        {
            get
            {
                if (m_ConvertOutlaysCommand == null)
                {
                    m_ConvertOutlaysCommand = new RelayCommand(p => ConvertOutlays(), p => CanConvertOutlays());
                }
                return m_ConvertOutlaysCommand;
            }
        }

        /// <summary>
        /// Works on the selection when there is one and otherwise on the whole filtered list.
        /// Through the command, CanConvertOutlays has already required a selection. EventHelper
        /// creates the activities only when at least one outlay was loaded.
        /// </summary>
        public void ConvertOutlays()
        {
            ExternalOutlayCollection externalOutlays = null;

            if (SelectedItems.Any())
            {
                externalOutlays = GetSelectedExternalOutlays();
            }
            else
            {
                externalOutlays = GetAllExternalOutlay();
            }

            if (externalOutlays != null && externalOutlays.Any())
            {
                EventHelper.CreateActivityFromExternalOutlays(Context, externalOutlays);
            }
        }

        /// <summary>
        /// Needs the activity feature check, with 3 as the access argument, and at least one
        /// selected row.
        /// </summary>
        public bool CanConvertOutlays()
        {
            return Singleton<PermissionManager>.Instance.HasAccess(FeatureIds.ActivitiesCRUDFeature, 3, Context) && SelectedItems.Any();
        }

        #endregion ConvertOutlaysCommand

        #region AssignMatterCommand

        public ICommand AssignMatterCommand
        {
            get
            {
                if (m_AssignMatterCommand == null)
                {
                    m_AssignMatterCommand = new RelayCommand(p => AssignMatter(), p => CanAssignMatter());
                }
                return m_AssignMatterCommand;
            }
        }

        /// <summary>
        /// Refuses the whole batch if any selected outlay already has an activity, so none is
        /// changed. Otherwise the user picks a matter, every selected outlay gets its id, and the
        /// collection is saved in one call. Cancelling the picker, which returns null, changes
        /// nothing.
        /// </summary>
        public void AssignMatter()
        {
            if (SelectedItems.Any())
            {
                var externalOutlays = GetSelectedExternalOutlays();

                if (externalOutlays != null && externalOutlays.Count > 0)
                {
                    if (externalOutlays.Any(x => x.ActivityId != 0))
                    {
                        JCMsgBox.ShowError(CoreStrings.ErrExternalOutlayAssignMatterExistingActivity, BUIStrings.ExternalOutlaysManagement);
                        return;
                    }
                    var matter = MatterHelper.SelectMatter(Context);

                    if (matter != null)
                    {
                        foreach (var outlay in externalOutlays)
                        {
                            outlay.MatterId = matter.Id;
                        }
                        externalOutlays.Save();
                    }
                }
            }
        }

        /// <summary>
        /// Only the edit permission and a current SelectedItem are checked here; the activity check
        /// happens when AssignMatter runs.
        /// </summary>
        public bool CanAssignMatter()
        {
            return m_CanEditExternalOutlay && SelectedItem != null;
        }

        #endregion AssignMatterCommand

        #region UnlinkMAtterCommand
        
        public ICommand UnLinkMatterCommand
        {
            get
            {
                if (m_UnLinkMatterCommand == null)
                {
                    m_UnLinkMatterCommand = new RelayCommand(p => UnlinkMatter(p), q => CanUnlinkMatter(q));
                }
                return m_UnLinkMatterCommand;
            }
        }

        /// <summary>
        /// Passes the ids of all selected outlays to BTExternalOutlay.Unlinks and shows the
        /// formatted status when it is not OK. The parameter is not used.
        /// </summary>
        private void UnlinkMatter(object parameter)
        {
            Status status = BTExternalOutlay.Unlinks(GetSelectedExternalOutlays().Select(x => x.Id).ToArray(), Context);

            if (status != Status.OK)
            {
                JCMsgBox.ShowError(String.Format(UIStrings.ErrSaveStatus, CoreStringsHelper.GetStatusString(status)));
            }
        }

        /// <summary>
        /// Enabled when at least one selected outlay has a matter and no activity. For example,
        /// outlays with (MatterId 5, ActivityId 0) and (0, 0) enable it, while (5, 12) alone does
        /// not. Each evaluation reloads the selected entities from storage.
        /// </summary>
        private bool CanUnlinkMatter(object parameter)
        {
            if (SelectedItems.Any())
            {
                var externalOutlays = GetSelectedExternalOutlays();

                if (externalOutlays != null && externalOutlays.Count > 0)
                {
                    if (externalOutlays.Any(x => x.MatterId != 0 && x.ActivityId == 0))
                    {
                        return true;
                    }
                }
            }



            return false;
        }

        #endregion UnlinkMAtterCommand

        #region Active / Desactivé

        public ICommand DesactivateCommand
        {
            get
            {
                if (m_DesactivateCommand == null)
                {
                    m_DesactivateCommand = new RelayCommand(p => Desactivate(p), q => CanDesactivate(q));
                }
                return m_DesactivateCommand;
            }
        }

        /// <summary>
        /// Asks for confirmation only when the selection loads at least one outlay, then
        /// deactivates by id. On success UpdateFilter refreshes the grid; on failure the error uses
        /// the delete status text.
        /// </summary>
        private void Desactivate(object parameter)
        {
            ExternalOutlayCollection outlays = GetSelectedExternalOutlays();
            if (outlays.Count > 0 && JCMsgBox.ShowYesNo(BUIStrings.TxtExternalOutlayDesactivate, MessageBoxYesNoAction.Desactivate, "", MessageBoxImage.Question) == MessageBoxResult.Yes)
            {

                Status status = BTExternalOutlay.Desactivate(outlays.Select(x => x.Id).ToArray(), Context);

                if (status != Status.OK)
                {
                    JCMsgBox.ShowError(String.Format(UIStrings.ErrDeleteStatus, CoreStringsHelper.GetStatusString(status)));
                }
                else
                {
                    UpdateFilter();
                }
            }
        }

        /// <summary>
        /// Requires, in order, the base delete check together with the delete permission, a
        /// non-empty selection, and ShowFilterActive set to true.
        /// </summary>
        private bool CanDesactivate(object parameter)
        {
            if (!CanExecuteDeleteItem(parameter) || !m_CanDeleteExternalOutlay)
            {
                return false;
            }
            ExternalOutlayCollection outlays = GetSelectedExternalOutlays();

            if (outlays.Count == 0)
            {
                return false;
            }
            if (ShowFilterActive == false)
            {
                return false;
            }
            else if (ShowFilterActive == true)
            {
                return true;
            }
            //Mixte, if one actif is selected then can desactivate
            return outlays.Any(x => !x.Inactive);
        }

        #endregion

        #region Import Soquij

        public ICommand SoquijImportCommand
        {
            get
            {
                if (m_SoquijImportCommand == null)
                {
                    m_SoquijImportCommand = new RelayCommand(p => SoquijImport(), p => CanSoquijImport());
                }
                return m_SoquijImportCommand;
            }
        }

        private bool CanSoquijImport()
        {
            return true; //l'execution est toujours permise, si le user ne peut pas executer la commande il est averti par un message
        }

        /// <summary>
        /// When there is no current login, loginId is 0. The start date is read before
        /// ImportStatement runs and is used only in the no-data message. The import returns a
        /// status with a message, plus one count per user login, which together pick one of three
        /// outcomes.
        /// </summary>
        private void SoquijImport()
        {
            int loginId = Context.GetCurrentUserLogin() != null ? Context.GetCurrentUserLogin().Id : 0;
            List<Tuple<UserLogin, int>> importedCounts;
            var soquijModule = OBVATO.Core.SOQUIJ.SOQUIJModule.GetSOQUIJModule(this.Context);
            DateTime? startDate = OBVATO.Core.SOQUIJ.BTSoquij.GetStartConsultationDate(loginId, soquijModule);
            Tuple<Status, string> idsOutlays = OBVATO.Core.SOQUIJ.BTSoquij.ImportStatement(Context, out importedCounts);


            //Erreur a l'éxecution
            if (idsOutlays.Item1 != Status.OK)
            {
                // On a failed import the message returned with the status is shown as is and
                // nothing else is reported.
                JCMsgBox.ShowError(idsOutlays.Item2, BUIStrings.ExternalOutlaysManagement);
                return;
            }

            else if (!importedCounts.Any(x => x.Item2 > 0))
            {
                //On traite un message informatif dont la date correspond à la date d'executions
                var defaultShortDateFormat = Context.Culture.DateTimeFormat.ShortDatePattern;
                // The date uses the culture's short date pattern, and today's date is used when no
                // start consultation date exists.
                string date = startDate == null ? DateTime.Now.ToString(defaultShortDateFormat) : ((DateTime)startDate).ToString(defaultShortDateFormat);
                JCMsgBox.ShowInfo(String.Format(ModelStrings.NoDisbursementsAvailable, date));
                return;
            }

            else
            {
                string message = OBVATO.Core.SOQUIJ.Resources.SoquijStrings.SoquijOutlayImportFinish;
                message += Environment.NewLine;
                // With counts (A, 3), (B, 0) and (C, 2), this line is formatted with 2 logins that
                // imported out of 3 logins, and the loop below adds lines only for A and C.
                message += String.Format(OBVATO.Core.SOQUIJ.Resources.SoquijStrings.ImportationCountAccount, importedCounts.Where(x => x.Item2 > 0).Count(), importedCounts.Count());
                message += Environment.NewLine;
                foreach (var imported in importedCounts)
                {
                    if (imported.Item2 > 0)
                    {
                        // Each line shows the login's actor display name and its imported count.
                        message += Environment.NewLine + imported.Item1.Actor.DisplayName + " : " + imported.Item2.ToString() + " " + OBVATO.Core.SOQUIJ.Resources.SoquijStrings.OutlayImported;
                    }
                }

                JCMsgBox.ShowInfo(message);

            }
        }
        #endregion

        #endregion

    }
}
