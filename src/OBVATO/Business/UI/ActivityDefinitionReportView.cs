/*
 * Shows activity definitions in a virtualized grid and lets users add, open, delete, preview,
 * print and export them. The grid's collection, the filter sync and the active-only toggle all
 * build their criteria with the same call from ShowFilterActive and PresetCriteria, so the three
 * stay in step. Changing the selection rebuilds the preview control around one cached edit view,
 * and open and delete act on the definition reloaded from the selected id. ShowDialog hosts the
 * view either modally, as a picker that closes when an item is opened, or non-modally. Collection
 * refreshes are queued on a throttler that recomputes the row count and whether the active-only
 * toggle is visible.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using OBVATO.Business.Model;
using OBVATO.CRM.UI;
using UIStrings = OBVATO.Core.UI.UIStrings;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.UI;
using OBVATO.Licensing;
using OBVATO.Reporting.Builder;
using OBVATO.Reporting.UI;
using OBVATO.Utilities;

namespace OBVATO.Business.UI
{
    public class ActivityDefinitionReportView : JCVirtualizedObjectCollectionView<ActivityDefinitionReportItem>
    {
        #region Initialization

        /// <summary>
        /// Initializes a new instance of the <see cref="ActivityDefinitionReportView"/> class.
        /// </summary>
        /// <param name="presetCriteria">The preset criteria.</param>
        /// <param name="context">The context.</param>
        /// <param name="containerManager">The container manager that hosts this view.</param>
        /// <param name="closeOnSelect">If <c>true</c>, this view will close after a selection is made and <see cref="E:JC.Core.UI.JCObjectCollectionView.Selected" /> is raised.</param>
        public ActivityDefinitionReportView(ICriteria presetCriteria, Context context, JCContainerManager containerManager = null, bool closeOnSelect = false) : base(presetCriteria, context, containerManager, closeOnSelect)
        {
            // BuildColumnDefinitions sets this same tag again and prefixes every column's
            // UniqueTag with it, so the two values must stay equal.
            ModelUniqueTag = "ActivityDefinitionReportView";
            // CreateCollection, SyncFilters and DoToggleFilterActive read this value when they
            // build the report criteria.
            ShowFilterActive = true;
            // Printing and GetSelectedActDefs accept several rows, but open and delete still
            // require exactly one selected item.
            AllowSelectionMultiple = true;
        }

    #endregion

        /// <summary>
        /// Gets a value indicating whether this instance is mode consultation only.
        /// </summary>
        /// <value><c>true</c> if this instance is mode consultation only; otherwise, <c>false</c>.</value>
        private  bool? m_IsModeConsultationOnly;

        /// <summary>
        /// The value is cached on first read, so the permission is checked once per view instance
        /// and later permission changes are not seen.
        /// </summary>
        public bool IsModeConsultationOnly
        {
            get
            {
                if (!m_IsModeConsultationOnly.HasValue)
                {
                    // Consultation-only mode is the negation of the access check, so failing that
                    // check makes the view read-only.
                    m_IsModeConsultationOnly = !PermissionManager.Instance.HasAccess(-211, 2, Context);
                }

                return m_IsModeConsultationOnly ?? false;
            }
        }

        #region Private members


        /// <summary>
        /// GetPreviewModel creates this edit view once and reuses it for every later selection,
        /// replacing only its Model.
        /// </summary>
        private ActivityDefinitionEditView m_PreviewViewModel;

        #endregion

        #region Public methods

        /// <summary>
        /// Shows the dialog.
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if the dialog box is accepted; false if it is not accepted or if the close operation is canceled.
        /// </returns>
        public bool ShowDialog()
        {
            // create modal window
            var window = new JCEmptyWindow()
            {
                JCIconPath = JCCoreResource.Instance.Dictionary["ReminderIcon"] as Style
            };

            // In picker mode ShowModal's result is returned; ExecuteOpenItem closes the container
            // with true, so opening an item is what makes this return true.
            if (CloseOnSelect)
            {
                var result = ContainerManager.ShowModal(window, GetDefaultTitle(), ControlView, this);
                // After the modal window returns, the collection is detached so the view stops
                // tracking it.
                DetachCollection();
                return result;
            }
            else
            {
                // The non-modal path returns at once, so the collection is cleared only when the
                // window's Closed event fires.
                ContainerManager.ShowNonModal(window, GetDefaultTitle(), ControlView, this);
                window.Closed += (x, y) => { Collection = null; };
                // Non-modal hosting reports true no matter what the user later does in the window.
                return true;
            }
        }

        /// <summary>
        /// Gets the select actDef items.
        /// </summary>
        /// <returns></returns>
        public ActivityDefinitionCollection GetSelectedActDefs()
        {
            var actDefs = new ActivityDefinitionCollection(Context);
            var actDefIds = GetSelectedIds();

            // An empty selection returns an empty, unloaded collection instead of running a query
            // with an empty IsIn list.
            if (actDefIds.Length > 0)
                actDefs.Load(new Criterion(EventEntity.ActivityDefinition, StandardAttributes.None, actDefIds, Criterion.Operators.IsIn));

            return actDefs;
        }

        /// <summary>
        /// Gets the select actDef item.
        /// </summary>
        /// <returns></returns>
        public ActivityDefinition GetSelectedActDef()
        {
            ActivityDefinition actDef = null;

            var id = GetSelectedId();

            // Ids of zero or less are treated as no selection, and the method returns null;
            // callers check for this.
            if (id > 0)
            {
                actDef = Singleton<ActivityDefinitionCreator>.Instance.Create(id, Context);
            }

            return actDef;
        }

        #endregion

        #region Protected methods region


        protected override IList CreateCollection(Context context, ICriteria presetCriteria)
        {
            // The same criteria call is used in SyncFilters and DoToggleFilterActive, so a change
            // to its arguments has to be made in all three places.
            return new VirtualizedActivityDefinitionReport(context,
                BTActivityDefinition.GetActDefReportAdditionalCriteria(this.ShowFilterActive, context, presetCriteria));
        }

        /// <summary>
        /// Creates the filter.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns></returns>
        protected override FilterCollection CreateFilters(Context context)
        {
            return new ActivityDefinitionReportFilters(context);
        }

        protected override void ExecuteAddItem(object parameter)
        {
            // Adding stops silently here when the license check does not succeed.
            if (!LicensingRights.IsAllowed("JEMOD", true, Context).Successful)
                return;

            // create the model
            var actDef = new ActivityDefinition(Context)
            {
                SystemId = 0
            };
            
            var model = new ActivityDefinitionModel(actDef);
          
            var modelContainer = new ActivityDefinitionEditView(model, Context);

            // The tracker is cleared after the model and view are built, so the new object opens
            // with no recorded changes.
            actDef.Tracker.Clear();
            modelContainer.ShowDialog();
        }

        protected override void ExecuteDeleteItem(object parameter)
        {
            // CanExecuteDeleteItem is checked again here because the command can be invoked
            // directly; it requires exactly one selected row.
            if (CanExecuteDeleteItem(parameter) && SelectedItem != null)
            {
                var def = GetSelectedActDef();

                if (def == null)
                    return;

                // System definitions are rejected with an error message and never reach the delete
                // transaction.
                if (def.SystemId > 0)
                {
                    JCMsgBox.ShowError(ModelStrings.CantDeleteSystemActivityDef);
                    return;
                }
                // The delete runs inside ExecuteDeleteTransaction, which wraps the call to
                // def.Delete().
                ExecuteDeleteTransaction(() => def.Delete());
            }
        }

        protected override bool CanExecuteDeleteItem(object parameter)
        {
            // Delete needs the base rule, a separate permission check and exactly one selected
            // row.
            return base.CanExecuteDeleteItem(parameter) &&
                   PermissionManager.Instance.HasAccess(-211,
                       4, Context) && SelectedItems.Count() == 1;
        }

        protected override void ExecuteOpenItem(object parameter)
        {
            if (SelectedItems.Any() == false)
                return;

            // In picker mode, opening means accepting the selection: the caller's ShowDialog gets
            // true and then reads GetSelectedActDef or GetSelectedActDefs.
            if (CloseOnSelect)
            {
                // closes the window with a DialogResult of true
                ContainerManager.CloseContainer(true);
                return;
            }

            // Editing works on one definition only, so a multiple selection does nothing outside
            // picker mode.
            if (SelectedItems.Count() != 1)
                return;

            var actDef = GetSelectedActDef();

            if (actDef == null)
                return;

            var model = new ActivityDefinitionModel(actDef);
            var modelContainer = new ActivityDefinitionEditView(model, Context);

            // The definition is recreated from its id, so the editor works on freshly loaded data
            // rather than on the grid row.
            modelContainer.ShowDialog();

            // Editing can change whether a definition is active, so the toggle's visibility is
            // recomputed after the dialog closes.
            UpdateShowFilterActiveButton();
        }

        protected override bool CanExecuteOpenItem(object paramter)
        {
            // Opening requires a loaded row; UpdatePreviewControl loads the selected row when it
            // is shown.
            return SelectedItem != null && SelectedItem.IsLoaded && SelectedItems.Count() == 1;
        }

        protected override void UpdatePreviewControl()
        {
            if (this.SelectedItem != null)
            {
                // The row is loaded before its Data is read, so the preview never gets an unloaded
                // item.
                if (SelectedItem.IsLoaded == false)
                {
                    SelectedItem.Load();
                }

                // A new preview control is built for each selection, but its DataContext is the
                // shared edit view from GetPreviewModel.
                var ActivityDefInfo = new ActivityDefinitionPreviewControl
                {
                    DataContext = GetPreviewModel(SelectedItem.Data as ActivityDefinitionReportItem)
                };

                SelectedItemPreviewControl = ActivityDefInfo;
            }
            else
            {
                SelectedItemPreviewControl = null;
            }
        }

        protected override void BuildColumnDefinitions()
        {
            ModelUniqueTag = "ActivityDefinitionReportView";
            // Columns bind to the row's Data, for example "Data.Code", and get tags such as
            // "ActivityDefinitionReportView.Code" for saved layout.
            ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.ActivityDefCode, "Data.Code") { IsReadOnly = true, IsSortable = true, UniqueTag = ModelUniqueTag + ".Code" });

            ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.ActivityDefDescription, "Data.Description") { IsReadOnly = true, IsSortable = true, Converter = new JCFlattenStringConverter(), UniqueTag = ModelUniqueTag + ".Description" });

            ColumnDefinitions.Add(new JCTextColumnDefinition("Systeme", "Data.IsSystem") { IsReadOnly = true, IsSortable = true, Converter = new JCBooleanToStringConverter(true), UniqueTag = ModelUniqueTag + ".SystemId" });

            ColumnDefinitions.Add(new JCTextColumnDefinition("Active", "Data.IsActive") { IsReadOnly = true, IsSortable = true, Converter = new JCBooleanToStringConverter(), UniqueTag = ModelUniqueTag + ".IsActive" });

            ColumnDefinitions.Add(new JCTextColumnDefinition("Facturable", "Data.IsFacturable") { IsReadOnly = true, IsSortable = true, Converter = new JCBooleanToStringConverter(), UniqueTag = ModelUniqueTag + ".IsFacturable" });

            ColumnDefinitions.Add(new JCTextColumnDefinition("Location", "Data.Location") { IsReadOnly = true, IsSortable = true, Converter = new JCBooleanToStringConverter(), UniqueTag = ModelUniqueTag + ".Location" });
            
        }

        protected override void BuildToolBar()
        {
            base.BuildToolBar();

            // This adds the active-only toggle button; UpdateShowFilterActiveButton later decides
            // whether it is visible.
            LeftToolbarItems.Add(new JCStandardToolbarItemModel(GetFilterActiveCommandButton()));

            // Inserting at 0 places Add before the right-hand items added by the base toolbar,
            // while Edit and Delete are appended after them.
            RightToolbarItems.Insert(0, new JCStandardToolbarItemModel(JCCoreResource.Instance.Dictionary["AddButton"] as Style, AddItemCommand, UIStrings.AddItemCommand));
            RightToolbarItems.Add(new JCStandardToolbarItemModel(JCCoreResource.Instance.Dictionary["EditButton"] as Style, OpenItemCommand, UIStrings.EditItemCommand));
            RightToolbarItems.Add(new JCStandardToolbarItemModel(JCCoreResource.Instance.Dictionary["DeleteButton"] as Style, DeleteItemCommand, UIStrings.ToolTipDelete));

            LeftToolbarItems.Add(new JCStandardToolbarItemModel(JCCoreControl.ResourceDictionary["PrintPreviewButton"] as Style, SendToReportCommand, UIStrings.TxtReport));
            AddExportToExcelToolbarButton();
        }

        protected override void SyncFilters(FilterCollection filters)
        {
            // The report filters are synced with the current active-only criteria before the base
            // sync runs.
            BTActivityDefinition.SyncActDefReportFilters(Context, filters, m_normalFilters, BTActivityDefinition.GetActDefReportAdditionalCriteria(ShowFilterActive, Context, PresetCriteria));
            base.SyncFilters(filters);
        }

        /// <summary>
        /// Notifies the property changed.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        public override void NotifyPropertyChanged(string propertyName = null)
        {
            base.NotifyPropertyChanged(propertyName);

            // The toggle icon and tooltip depend on the selected item, so both are raised again
            // when it changes; their own names do not match here, so there is no recursion.
            if (propertyName == "SelectedItem")
            {
                NotifyPropertyChanged("ToggleActiveInactiveIconStyle");
                NotifyPropertyChanged("ToggleActiveInactiveTooltip");
            }
        }

        /// <summary>
        /// The criteria are replaced on the existing collection rather than by creating a new one.
        /// </summary>
        protected override void DoToggleFilterActive()
        {
            // PresetCriteria is passed here as in CreateCollection and SyncFilters, so toggling
            // changes only the active-only part and keeps the view's restriction.
            ActivityDefinitionReport.PresetCriteria = BTActivityDefinition.GetActDefReportAdditionalCriteria(ShowFilterActive, Context, PresetCriteria);
        }

        protected override void OnCollectionRefreshed()
        {
            // The work is queued on the throttler and runs while holding m_TaskSync, so it cannot
            // overlap other work that locks on the same object.
            m_OnCollectionRefreshedThrottler.Queue(() =>
            {
                lock (m_TaskSync)
                {
                    // IsLoading is a counter, so nested loading work keeps the view marked as busy
                    // until every part has finished.
                    ++IsLoading;

                    if (ActivityDefinitionReport != null)
                    {
                        // RealCount is taken from the collection's own count query, not from the
                        // rows that have been materialized.
                        RealCount = ActivityDefinitionReport.GetRealCount();
                    }

                    UpdateShowFilterActiveButton();

                    --IsLoading;
                }
            });
        }

        #endregion

        #region Protected overridable methods pass-through

        protected override bool CanExecuteAddItem(object parameter)
        {
            // Adding uses a separate permission check from delete and also depends on CanAddItems.
            return CanAddItems && PermissionManager.Instance.HasAccess(-209, 3, Context);
        }

        protected override bool CanExecuteDataObjectNotifier(DataObjectChangedEventArgs e)
        {
            // Only change notifications about ActivityDefinition objects reach this view.
            return e.Data is ActivityDefinition;
        }

        #endregion

        private void UpdateShowFilterActiveButton()
        {
            VirtualizedActivityDefinitionReport activityDefinitionReport = ActivityDefinitionReport;
            if (activityDefinitionReport == null)
                return;
            // The count uses criteria built with false and without the preset criteria; a count of
            // 0 collapses the toggle and anything above 0 shows it.
            if (activityDefinitionReport.GetRealCount(BTActivityDefinition.GetActDefReportAdditionalCriteria(false, Context)) > 0)
            {
                ToggleFilterActiveVisible = Visibility.Visible;
                return;
            }
            ToggleFilterActiveVisible = Visibility.Collapsed;
        }

        private ActivityDefinitionEditView GetPreviewModel(ActivityDefinitionReportItem item = null)
        {
            if (item != null)
            {
                // Each selection reloads the definition from its id, so the preview shows current
                // data.
                var coll = Singleton<ActivityDefinitionCreator>.Instance.Create(item.Id, Context);
                if (m_PreviewViewModel == null)
                    m_PreviewViewModel = new ActivityDefinitionEditView(new ActivityDefinitionModel(coll), Context);
                else
                {
                    // Replacing only the Model keeps the same edit view object, which the preview
                    // control uses as its DataContext.
                    m_PreviewViewModel.Model = new ActivityDefinitionModel(coll);
                }
            }

            // With a null item this returns the previous edit view, or null if none has been
            // created yet.
            return m_PreviewViewModel;
        }

        private VirtualizedActivityDefinitionReport ActivityDefinitionReport
        {
            // This is null when Collection has been cleared, as happens after a non-modal window
            // closes, so callers check for null.
            get { return Collection as VirtualizedActivityDefinitionReport; }
        }


        public string GetDefaultTitle()
        {
            return BUIStrings.ManageActivityDefTitle;
        }

        protected override int GetVirtualObjectId(ActivityDefinitionReportItem virtualObject)
        {
            return virtualObject.Id;
        }

        #region Command Properties

        private ICommand m_SendToReportCommand;

        /// <summary>
        /// Gets the command to print in a dataprofile the SelectedItem
        /// </summary>
        public ICommand SendToReportCommand
        {
            get
            {
                if (m_SendToReportCommand == null)
                    m_SendToReportCommand = new NamedRelayCommand("", (item) => ExecuteSendToReportCommand(item), (item) => CanExecuteSendToReportCommand(item));

                return m_SendToReportCommand;
            }
        }

        private void ExecuteSendToReportCommand(object parameter)
        {
            string filterSubTitle = "";
            int[] selectedObjectIds = null;
            // if at least one item is selected print them. If not print all.
            if (SelectedItems.Count() != 0)
                selectedObjectIds = GetSelectedIds();
            else
                selectedObjectIds = GetAllIds();

            var report = new ActivityDefinitionListReport(Context);

            report.ActivityDefIds = selectedObjectIds;

            // While the subtitle is built, the UI culture is switched to the report's language, so
            // the localized text matches the report.
            using (new OverrideCurrentUICulture(OBVATO.Core.Utils.ContextCultureInfoHelper.CreateCulture(Context, report.LanguageCode)))
            {
                // Only a selection of more than one row gets the fixed subtitle; a single selected
                // row or none uses the filter-based subtitle.
                if (SelectedItems.Count() > 1)
                    filterSubTitle = ModelStrings.TxtFilterSelectedActivityDefinition;
                else
                {
                     filterSubTitle = JCReportingHelper.GetFilterSubTitle(ShowFilterActive, Filter, ReCreateFilters(Context));

                }

                report.SubTitle = filterSubTitle;

            }

            // The report is shown after the culture override has ended, with the ids and subtitle
            // already set.
            JCBusinessReportingHelper.ShowReport(report);

        }

        private bool CanExecuteSendToReportCommand(object parameter)
        {
            return true;
        }
        #endregion
    }


}
