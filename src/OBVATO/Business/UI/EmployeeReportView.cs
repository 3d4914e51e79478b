/*
 * Presents a virtualized, filterable list of employee report rows and turns the user's selection
 * into Employee, Actor and report objects. The base view drives it. CreateCollection supplies a
 * VirtualizedEmployeeReport, and the private EmployeeReport property casts Collection back to it
 * to query ids and counts. CreateFilters, SyncFilters and DoToggleFilterActive shape the criteria
 * that collection uses. Toolbar commands open add, edit, delete, settings and two list reports
 * built from the selected or all ids. One preview card view is reused across selections, and an
 * icon converter picks each row's icon from its lawyer flag, gender and end date.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Business.Model;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using static OBVATO.Core.Storage.DbStorage;
using OBVATO.Core.UI;
using OBVATO.Core.Utils;
using OBVATO.Licensing;
using OBVATO.Reporting.Builder;
using OBVATO.Utilities;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Controls;
using OBVATO.Core.Storage;
using System.Collections.ObjectModel;
using OBVATO.Reporting;

using OBVATO.Reporting.UI;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// Rows are EmployeeReportItem objects whose Id is reported to the base view through
    /// GetVirtualObjectId.
    /// </summary>
    public class EmployeeReportView : JCVirtualizedObjectCollectionView<EmployeeReportItem>
    {
        /// <summary>
        /// Security entity keys passed to PermissionManager.HasAccess with a numeric level.
        /// EmployeeSecurityEntity is checked at level 1 for IsModeConsultationOnly, level 3 for
        /// adding and level 4 for deleting.
        /// </summary>
        private const int EmployeeSecurityEntity = -209;
        private const int BusinessMetricsSecurityEntity = -104;
        private const int JGESettingsSecurityEntity = -1017;

        /// <summary>
        /// Null until IsModeConsultationOnly is first read; from then on it caches the permission
        /// result for the life of the view.
        /// </summary>
        private bool? m_IsModeConsultationOnly;
        /// <summary>
        /// Created on the first preview and reused afterwards; only its Model is swapped when the
        /// selection changes.
        /// </summary>
        private EmployeeCardEditView m_EmployeePreviewModel;
        private ICommand m_ReportToolbarCommand;
        /// <summary>
        /// Backing field for ReportCommand, filled with a new list each time BuildToolBar runs.
        /// </summary>
        private ObservableCollection<NamedRelayCommand> m_ReportCommand;

        
        public EmployeeReportView(ICriteria presetCriteria, Context context, JCContainerManager containerManager = null, bool closeOnSelect = false)
            : base(presetCriteria, context, containerManager, closeOnSelect)
        {
            ModelUniqueTag = "EmployeeReportView";
            ShowFilterActive = true;

            // Multiple selection lets the report commands and GetSelectedEmployees work on several
            // rows, while delete and open still require exactly one.
            AllowSelectionMultiple = true;
        }

        public bool IsModeConsultationOnly
        {
            get
            {
                // The permission lookup runs once; later reads return the cached value even if
                // rights change while the view is open. True means the user lacks level 1 access
                // on EmployeeSecurityEntity.
                if (!m_IsModeConsultationOnly.HasValue)
                    m_IsModeConsultationOnly = !((PermissionManager.Instance.HasAccess(EmployeeSecurityEntity, 1, Context)));
                return m_IsModeConsultationOnly.GetValueOrDefault();
            }
        }

        /// <summary>
        /// Launch the Window designed to be used when querying for an Employee
        /// </summary>
        public bool ShowDialog()
        {
            JCEmptyWindow window = new JCEmptyWindow() { JCIconPath = JCCoreResource.Instance.Dictionary["SmallPersonIcon"] as Style };
            // In select mode the window is modal and the collection is detached once it closes.
            // The result is true when ExecuteOpenItem closed the container with a true dialog
            // result.
            if (CloseOnSelect)
            {
                bool result = ContainerManager.ShowModal(window, GetDefaultTitle(), ControlView, this);
                DetachCollection();
                return result;
            }
            else
            {
                // In manage mode the call returns at once and reports true; the collection is
                // released only when the window's Closed event fires.
                ContainerManager.ShowNonModal(window, GetDefaultTitle(), ControlView, this);
                window.Closed += (x, y) => { Collection = null; };
                return true;
            }
        }

        /// <summary>
        /// Loads full Employee objects for every id the virtualized report holds. When there is no
        /// report or no ids it returns an empty collection, so callers need not check for null.
        /// </summary>
        public EmployeeCollection GetAllEmployees()
        {
            EmployeeCollection result = new EmployeeCollection(Context);
            if (EmployeeReport != null)
            {
                int[] ids = GetAllIds();
                // The In query is built only when at least one id exists; with none, the empty
                // collection is returned unchanged.
                if (ids.Length > 0)
                    result.Load(new Criterion(BusinessEntity.Employee, StandardAttributes.Id, ids, Criterion.Operators.In), 0, 0);
            }
            return result;
        }

        /// <summary>
        /// Same pattern as GetAllEmployees, limited to the selected ids; an empty selection gives
        /// an empty collection.
        /// </summary>
        public EmployeeCollection GetSelectedEmployees()
        {
            EmployeeCollection result = new EmployeeCollection(Context);
            int[] idSelecteds = GetSelectedIds();
            if (idSelecteds.Length > 0)
                result.Load(new Criterion(BusinessEntity.Employee, StandardAttributes.Id, idSelecteds, Criterion.Operators.In), 0, 0);
            return result;
        }

        /// <summary>
        /// Returns null when nothing is selected; a selected id of 0 or less is treated the same
        /// way.
        /// </summary>
        public Employee GetSelectedEmployee()
        {
            Employee result = null;
            int idSelected = GetSelectedId();
            if (idSelected > 0)
                result = EmployeeCreator.Instance.Create(idSelected, Context);
            return result;
        }

        public Actor GetSelectedEmployeeActor()
        {
            Employee selectedEmployee = GetSelectedEmployee();
            return selectedEmployee != null ? selectedEmployee.Actor :  null;
        }

        /// <summary>
        /// Loads the selected employees first, then loads their Actor objects by ActorId in a
        /// single In query; with no selection the result is empty.
        /// </summary>
        public ActorCollection GetSelectedEmployeesActors()
        {
            EmployeeCollection employeesSelected = GetSelectedEmployees();
            ActorCollection result = new ActorCollection(Context);
            int[] idsSelected = GetSelectedIds();
            if (employeesSelected.Count > 0)
                result.Load(new Criterion(BusinessEntity.Actor, StandardAttributes.Id, employeesSelected.Select(x => x.ActorId).ToArray(), Criterion.Operators.In), 0, 0);
            return result;
        }

        /// <summary>
        /// The EmployeeReport property casts Collection back to this type. Any other collection
        /// type would make it null, and GetAllEmployees and the count updates would then do
        /// nothing.
        /// </summary>
        protected override IList CreateCollection(Context context, ICriteria presetCriteria)
        {
            return new VirtualizedEmployeeReport(context, presetCriteria);
        }

        protected override OBVATO.Core.Filter.FilterCollection CreateFilters(Context context)
        {
            return new EmployeeReportFilters(context);
        }

        /// <summary>
        /// Adding is a chain of guards: a licensing check on a string key, an actor picker, then
        /// the context's employee restriction. Only an actor with no existing employee gets a new
        /// Employee with the default bureau, edited in a dialog.
        /// </summary>
        protected override void ExecuteAddItem(object parameter)
        {
            if (LicensingRights.IsAllowed("JEMOD", true, Context).Successful == false)
                return;

            Actor actorSelected = ActorHelper.SelectActor(Context, ActorMenuType.PhysicalActor);
            if (actorSelected != null)
            {
                RestrictionLevel RestrictionEmployee = Context.GetCurrentRestrictionEmployee();
                // While a restriction is in force, the picked actor must be among the actor ids
                // that restriction allows; otherwise an info box shows and nothing is created.
                if (RestrictionEmployee != RestrictionLevel.none)
                {
                    if (!PermissionManager.Instance.GetActorIdsFromRestriction(RestrictionEmployee, Context).Contains(actorSelected.Id))
                    {
                        JCMsgBox.ShowInfo(CoreStrings.ErrorStatusInvalidRight, BUIStrings.EmployeManageWndTitle);
                        return;
                    }
                }


                // The returned object's IsNew flag tells whether the actor already has an employee
                // record; true means none exists yet.
                Employee existingEmployee = BTEmployee.GetEmployee(actorSelected, Context);
                if (existingEmployee.IsNew)
                {
                    Employee newEmployee = new Employee(actorSelected, Context);
                    newEmployee.InfoBureauRef = BTInfoBureau.GetDefaultInfoBureau(Context);

                    EmployeeCardEditView editView = new EmployeeCardEditView(new Business.Model.EmployeeModel(newEmployee), null);
                    newEmployee.Tracker.Clear(); // SI on ferme sans enregistrer, on ne veut pas que ca ce sauvegarde car les chanmps na pas ete modifie.
                    editView.ShowDialog();

                    // Clearing the model after the modal dialog returns drops the edit view's
                    // reference to the employee.
                    editView.Model = null;
                    return;
                }
                else
                {
                    // An actor already linked to an employee only produces a warning; no editor
                    // opens.
                    JCMsgBox.ShowInfo(ModelStrings.ExistingActorEmployeeWarning, BUIStrings.EmployeManageWndTitle);
                    Employee employee = Collection.OfType<Employee>().FirstOrDefault(x => x.Id == existingEmployee.Id);
                }
            }
        }

        protected override void ExecuteDeleteItem(object parameter)
        {
            // The CanExecuteDeleteItem guard is repeated here, so a direct call still obeys the
            // permission and single-row rules. The delete itself runs inside
            // ExecuteDeleteTransaction.
            if (CanExecuteDeleteItem(parameter))
            {
                Employee employee = GetSelectedEmployee();
                if (employee != null)
                {
                    ExecuteDeleteTransaction(() => employee.Delete());
                }
            }
        }

        protected override bool CanExecuteDeleteItem(object parameter)
        {
            // Deletion needs level 4 access on EmployeeSecurityEntity and exactly one selected
            // row; selecting two rows disables it.
            return base.CanExecuteDeleteItem(parameter) && PermissionManager.Instance.HasAccess(EmployeeSecurityEntity, 4, Context) && this.SelectedItems.Count() == 1;
        }

        protected override void ExecuteOpenItem(object parameter)
        {
            if (SelectedItems.Any())
            {
                // In select mode any non-empty selection closes the container with a true result,
                // so ShowDialog returns true and the caller reads the selection. In manage mode
                // only a single row opens the editor.
                if (CloseOnSelect)
                {
                    ContainerManager.CloseContainer(dialogResult: true);
                }
                else if (SelectedItems.Count() == 1)
                {
                    // Vue standard
                    Employee employee = GetSelectedEmployee();
                    if (employee != null)
                    {
                        EmployeeHelper.EditEmployee(employee);
                    }
                }
            }
        }

        protected override bool CanExecuteOpenItem(object paramter)
        {
            // Requires the single selected row to be loaded in the virtualized list, not just a
            // placeholder.
            return SelectedItem != null && SelectedItem.IsLoaded && this.SelectedItems.Count() == 1;
        }

        protected override void UpdatePreviewControl()
        {
            if (SelectedItem != null)
            {
                // A virtualized row may not be loaded yet, so it is loaded before its Data is cast
                // to EmployeeReportItem for the preview.
                if (!SelectedItem.IsLoaded)
                    SelectedItem.Load();
                SelectedItemPreviewControl = GetPreviewModel(SelectedItem.Data as EmployeeReportItem).PreviewControl;
            }
            else
                SelectedItemPreviewControl = null;
        }

        protected override void BuildColumnDefinitions()
        {
            // The icon column binds the whole Data object, so JCEmployeeIconConverter receives the
            // EmployeeReportItem itself. The text columns bind properties under Data.
            ColumnDefinitions.Add(new JCIconColumnDefinition(UIStrings.ActorType, "Data", new JCEmployeeIconConverter()) { IsReadOnly = true, UniqueTag = "EmployeeReportView.ActorType" });
            // The bureau column is added only when the context has multiple bureaus.
            if (BTInfoBureau.IsMultiBureau(this.Context))
                ColumnDefinitions.Add(new JCTextColumnDefinition(CoreStrings.BureauTitle, "Data.InfoBureauIdentifiant") { Width = 200 , IsReadOnly = true, IsSortable = true, UniqueTag = "EmployeeReportView.InfoBureauIdentifiant" ,AlwaysVisible = true});  
            
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.ActorName, "Data.ActorName") { Width = 200, IsReadOnly = true, IsSortable = true, UniqueTag = "EmployeeReportView.ActorName", AlwaysVisible = true });
        }

        protected override void BuildToolBar()
        {
            // Left side: the active filter toggle, an export button when level 2 access on
            // BusinessMetricsSecurityEntity is granted, and the report drop-down. The right side
            // is cleared first, so the base view's buttons are replaced by add, settings, edit and
            // delete in that order.
            base.BuildToolBar();

            LeftToolbarItems.Add(new JCStandardToolbarItemModel(GetFilterActiveCommandButton(), null));

            if (PermissionManager.Instance.HasAccess(BusinessMetricsSecurityEntity, 2, Context))
                LeftToolbarItems.Add(new JCStandardToolbarItemModel(JCCoreControl.ResourceDictionary["ExportToExcelButton"] as Style, ExportToExcelCommand, UIStrings.TxtExportToExcelCommand));

            // ReportCommand is filled before the drop-down button is built; the button binds to it
            // by name, and the setter raises change notification if the list is replaced later.
            ReportCommand = new ObservableCollection<NamedRelayCommand>();
            ReportCommand.Add(new NamedRelayCommand(BUIStrings.EmployeeReport, x => ExecuteReportToolbarCommand()));
            ReportCommand.Add(new NamedRelayCommand(BUIStrings.EmployeeFeeReport, x => ExecuteFeeEployeeReportToolbarCommand()));

            LeftToolbarItems.Add(new JCStandardToolbarItemModel(GetReportToolbarButton(), null));

            this.RightToolbarItems.Clear();
            this.RightToolbarItems.Add(new JCStandardToolbarItemModel(JCCoreResource.Instance.Dictionary["AddButton"] as Style, AddItemCommand, tooltip: UIStrings.ToolTipEdit));

            // The settings button appears only with level 2 access on JGESettingsSecurityEntity.
            if (PermissionManager.Instance.HasAccess(JGESettingsSecurityEntity, 2, Context))
                this.RightToolbarItems.Add(new JCStandardToolbarItemModel(JCCoreResource.Instance.Dictionary["EmployeeSoquijParamsButton"] as Style, EditSoquijSettingsCommand, tooltip: BUIStrings.EditSoquijSettings));

            RightToolbarItems.Add(new JCStandardToolbarItemModel(JCCoreResource.Instance.Dictionary["EditButton"] as Style, OpenItemCommand, tooltip: UIStrings.EditItemCommand));
            this.RightToolbarItems.Add(new JCStandardToolbarItemModel(JCCoreResource.Instance.Dictionary["DeleteButton"] as Style, DeleteItemCommand, tooltip: UIStrings.ToolTipDelete));
        }

        protected override void SyncFilters(OBVATO.Core.Filter.FilterCollection filters)
        {
            // The employee-specific filter sync, which uses the base view's m_normalFilters, runs
            // before the base sync.
            BTEmployee.SyncEmployeeReportFilters(Context, filters, m_normalFilters);

            base.SyncFilters(filters);
        }

        public override void NotifyPropertyChanged(string propertyName = null)
        {
            base.NotifyPropertyChanged(propertyName);
            // When the selection changes, the two toggle properties are raised again so their icon
            // and tooltip bindings follow the selected row.
            if (propertyName == "SelectedItem")
            {
                NotifyPropertyChanged("ToggleActiveInactiveIconStyle");
                NotifyPropertyChanged("ToggleActiveInactiveTooltip");
            }
        }

        protected override void DoToggleFilterActive()
        {
            // Toggling the active filter replaces the report's preset criteria with criteria built
            // from the current ShowFilterActive value.
            EmployeeReport.PresetCriteria = OBVATO.Core.BusinessTools.BTEmployee.GetEmployeeReportAdditionalCriteria(ShowFilterActive, Context);
        }

        protected override void OnCollectionRefreshed()
        {
            // Refresh work is handed to the throttler. Inside it, m_TaskSync serializes the work,
            // and the IsLoading counter is raised and lowered around the count queries.
            m_OnCollectionRefreshedThrottler.Queue(() =>
            {
                lock (m_TaskSync)
                {
                    IsLoading++;
                    if (EmployeeReport != null)
                    {
                        // RealCount is taken from the report under its current criteria.
                        RealCount = EmployeeReport.GetRealCount();
                    }
                    UpdateShowFilterActiveButton();
                    IsLoading--;
                }
            });
        }

        protected override bool CanExecuteAddItem(object parameter) 
        {
            // Adding needs the base CanAddItems flag and level 3 access on EmployeeSecurityEntity.
            return CanAddItems && PermissionManager.Instance.HasAccess(EmployeeSecurityEntity, 3, Context);
        }

        protected override bool CanExecuteDataObjectNotifier(DataObjectChangedEventArgs e)
        {
            // Only change notifications carrying an Employee are handled by this view.
            return e.Data is Employee;
        }

        private void UpdateShowFilterActiveButton()
        {
            VirtualizedEmployeeReport employeeReport = EmployeeReport;
            if (employeeReport == null)
                return;
            // The toggle is shown only when the report would return at least one row under the
            // criteria built with false; when that count is 0 the toggle is collapsed.
            if (employeeReport.GetRealCount(OBVATO.Core.BusinessTools.BTEmployee.GetEmployeeReportAdditionalCriteria(false, Context)) > 0)
                this.ToggleFilterActiveVisible = Visibility.Visible;
            else
                this.ToggleFilterActiveVisible = Visibility.Collapsed;
        }

        /// <summary>
        /// Creates the card view on first use; afterwards it only replaces the Model with a fresh
        /// EmployeeModel, so one view and its PreviewControl are reused. With a null item it
        /// returns the current view unchanged, which is null before any preview.
        /// </summary>
        private EmployeeCardEditView GetPreviewModel(EmployeeReportItem item = null)
        {
            if (item != null)
            {
                Employee employeeSelected = EmployeeCreator.Instance.Create(item.Id, Context);
                if (m_EmployeePreviewModel == null)
                    m_EmployeePreviewModel = new Business.UI.EmployeeCardEditView(new Business.Model.EmployeeModel(employeeSelected), null);
                else
                    m_EmployeePreviewModel.Model = new Business.Model.EmployeeModel(employeeSelected);
            }
            return m_EmployeePreviewModel;
        }

        /// <summary>
        /// Null when Collection is null or is not a VirtualizedEmployeeReport.
        /// </summary>
        private VirtualizedEmployeeReport EmployeeReport { get { return Collection as VirtualizedEmployeeReport; } }


        public string GetDefaultTitle()
        {
            string resultDefaultTitle = string.Empty;

            // Select mode and manage mode get different window titles, chosen by CloseOnSelect.
            if (CloseOnSelect)
            {
                resultDefaultTitle = BUIStrings.EmployeSelectWndTitle;
            }
            else
            {
                resultDefaultTitle = BUIStrings.EmployeManageWndTitle;
            }

            return resultDefaultTitle;
        }

        protected override int GetVirtualObjectId(EmployeeReportItem virtualObject)
        {
            return virtualObject.Id;
        }


        /// <summary>
        /// One selected row gives a single-element id array and several rows give all selected ids.
        /// With no selection, every id in the report is used. For example, three selected rows send
        /// three ids and the fixed selected-employees subtitle.
        /// </summary>
        private void ExecuteReportToolbarCommand()
        {
            string subTitle = "";
            int[] selectedEmployee = null;

            if (SelectedItems.Count() == 1)
            {
                selectedEmployee = new int[] { GetSelectedId() };

            }
            else if (SelectedItems.Count() > 1)
            {
                selectedEmployee = GetSelectedIds();
            }
            else
            {
                selectedEmployee = GetAllIds();
            }



            EmployeeListReport report = new EmployeeListReport(Context);

            report.EmployeeIds = selectedEmployee;

            // The subtitle is resolved while the UI culture is overridden with one built for
            // report.LanguageCode, so its text is in the report's language.
            using (new OverrideCurrentUICulture(ContextCultureInfoHelper.CreateCulture(Context, report.LanguageCode)))
            {
                if (SelectedItems.Count() > 1)
                {
                    subTitle = ModelStrings.TxtFilterSelectedEmployees;
                }
                else
                {
                    // Without a multi-row selection, the subtitle describes the active filter
                    // state and the current filters.
                    subTitle = JCReportingHelper.GetFilterSubTitle(ShowFilterActive, Filter, ReCreateFilters(Context));
                }
            }
            report.SubTitle = subTitle;
            JCBusinessReportingHelper.ShowReport(report);
        }

        /// <summary>
        /// Uses the same id selection and subtitle rules as ExecuteReportToolbarCommand, but builds
        /// an EmployeeFeeListReport.
        /// </summary>
        private void ExecuteFeeEployeeReportToolbarCommand()
        {
            string subTitle = "";
            int[] selectedEmployee = null;

            if (SelectedItems.Count() == 1)
            {
                selectedEmployee = new int[] { GetSelectedId() };

            }
            else if (SelectedItems.Count() > 1)
            {
                selectedEmployee = GetSelectedIds();
            }
            else
            {
                selectedEmployee = GetAllIds();
            }



            EmployeeFeeListReport report = new EmployeeFeeListReport(Context);

            report.EmployeeIds = selectedEmployee;

            using (new OverrideCurrentUICulture(ContextCultureInfoHelper.CreateCulture(Context, report.LanguageCode)))
            {
                if (SelectedItems.Count() > 1)
                {
                    subTitle = ModelStrings.TxtFilterSelectedEmployees;
                }
                else
                {
                    subTitle = JCReportingHelper.GetFilterSubTitle(ShowFilterActive, Filter, ReCreateFilters(Context));
                }
            }
            report.SubTitle = subTitle;
            JCBusinessReportingHelper.ShowReport(report);
        }

        #region ReportToolbarCommand Command
        /// <summary>
        /// Created once on first read; the drop-down button's main command binds to this property
        /// by name.
        /// </summary>
        public ICommand ReportToolbarCommand
        {
            get
            {
                if (m_ReportToolbarCommand == null)
                    m_ReportToolbarCommand = new RelayCommand(x => ExecuteReportToolbarCommand(x), x => true);
                return m_ReportToolbarCommand;
            }
        }

        private void ExecuteReportToolbarCommand(object parameter)
        {
        }

        private FrameworkElement GetReportToolbarButton()
        {
            JCDropDownButton button = new JCDropDownButton();
            // Both bindings use plain property paths, so they resolve only because DataContext is
            // set to this view further down.
            Binding addNewItemsBinding = new Binding("ReportToolbarCommand");
            button.SetBinding(JCDropDownButton.CommandProperty, addNewItemsBinding);
            Binding addNewItemsBindingList = new Binding("ReportCommand");
            button.SetBinding(JCDropDownButton.CommandListProperty, addNewItemsBindingList);
   
            button.SetValue(FrameworkElement.ToolTipProperty, UIStrings.AddItemCommand);
            button.SetValue(JCDropDownButton.ButtonStyleProperty, JCCoreResource.Instance.Dictionary["PrintPreviewButton"] as Style);
            button.SetValue(JCDropDownButton.DropButtonStyleProperty, JCCoreResource.Instance.Dictionary["DropDownButton"] as Style);
            button.SetValue(System.Windows.Controls.Control.BorderThicknessProperty, new Thickness(0));
            button.DataContext = this;
            return button;
        }

        #region ReportCommand ObservableProperty
        public ObservableCollection<NamedRelayCommand> ReportCommand
        {
            get { return m_ReportCommand; }
            set
            {
                // Assigning the same instance is ignored, so notification fires only on an actual
                // replacement.
                if (m_ReportCommand != value)
                {
                    m_ReportCommand = value;
                    NotifyPropertyChanged("ReportCommand");
                }
            }
        }
        #endregion
 




        #endregion

        #region EditSoquijSettingsCommand
        private ICommand m_EditSoquijSettingsCommand;

        /// <summary>
        /// Created once on first read and bound to the settings toolbar button.
        /// </summary>
        public ICommand EditSoquijSettingsCommand
        {
            get
            {
                if (m_EditSoquijSettingsCommand == null)
                    m_EditSoquijSettingsCommand = new RelayCommand(p => EditSoquijSettings(p), x => CanEditSoquijSettings(x));
                return m_EditSoquijSettingsCommand;
            }
        }

        private void EditSoquijSettings(object obj)
        {
            // Opens the settings view for the current context as a dialog.
            SoquijSettingsView view = new SoquijSettingsView(Context);
            view.ShowDialog();
        }

        private bool CanEditSoquijSettings(object obj)
        {
            return true;
        }
        #endregion

    }




    /// <summary>
    /// Convert an EmployeeReportItem into an Style used to get the appropriate Icon
    /// </summary>
    public class JCEmployeeIconConverter : JCBaseConverter
    {
        #region JCBaseConverter implementation
        public JCEmployeeIconConverter() { }

        /// <summary>
        /// The icon style comes from three inputs. IsLawyer picks lawyer or actor icons, and
        /// Gender.Male picks the male icons while every other gender gets the female ones. An
        /// ActorEnd at or before now selects the inactive variant. For example, a non-lawyer male
        /// whose ActorEnd was yesterday gets MaleActorInactiveIcon. Any value that is not an
        /// EmployeeReportItem yields null.
        /// </summary>
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null && value is EmployeeReportItem)
            {
                EmployeeReportItem reportItem = value as EmployeeReportItem;
                // A null ActorEnd counts as active. An end equal to the current moment already
                // counts as inactive.
                bool isInactive = reportItem.ActorEnd != null && reportItem.ActorEnd <= DateTime.Now;
                if (reportItem.IsLawyer)
                {
                    if (reportItem.Gender == Gender.Male)
                    {
                        if (isInactive)
                            return JCCoreResource.Instance.Dictionary["MaleLawyerInactiveIcon"] as Style;
                        return JCCoreResource.Instance.Dictionary["MaleLawyerIcon"] as Style;
                    }
                    else
                    {
                        if (isInactive)
                            return JCCoreResource.Instance.Dictionary["FemaleLawyerInactiveIcon"] as Style;
                        return JCCoreResource.Instance.Dictionary["FemaleLawyerIcon"] as Style;
                    }
                }
                else
                {
                    if (reportItem.Gender == Gender.Male)
                    {
                        if (isInactive)
                            return JCCoreResource.Instance.Dictionary["MaleActorInactiveIcon"] as Style;
                        else
                            return JCCoreResource.Instance.Dictionary["MaleActorIcon"] as Style;
                    }
                    else
                    {
                        if (isInactive)
                            return JCCoreResource.Instance.Dictionary["FemaleActorInactiveIcon"] as Style;
                        else
                            return JCCoreResource.Instance.Dictionary["FemaleActorIcon"] as Style;
                    }
                }
            }
            return null;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The converter is one-way; a binding that writes back through it throws
            // NotImplementedException.
            throw new NotImplementedException("Cannot convert back!");
        }
        #endregion
    }
}
