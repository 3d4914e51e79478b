/*
 * View models and a template selector for editing timetable templates in WPF. JCTimetableModel
 * wraps one TimetableTemplate. Its constructor builds the toolbar items, and for a new, empty
 * template it seeds default holidays, delay unit and date calculation. It derives read-only,
 * system and export state from permissions and from whether TemplateActivites.cfg sits beside the
 * configuration file. Saving first stores the localized name and item descriptions, then defers to
 * the base save. JCEventTemplateModel exposes one event template's description, assignees and
 * delay unit, and MatterTypeTemplateSelector picks and caches a DataTemplate from the model type
 * of a MatterEditView.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

using OBVATO.Classes;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.UI;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Helpers;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// View model for one TimetableTemplate. The control from GetDefaultControl gets this model as
    /// DataContext and binds the toolbar collections, the event-template child model and the clone,
    /// toggle, export, save and delete commands.
    /// </summary>
    public class JCTimetableModel : JCBusinessObjectModel<TimetableTemplate>, IJCToolbarMenu
    {
        
        #region Public Classes

        /// <summary>
        /// One row of the system-template CSV read by LoadSystemTemplates. ToString returns Name,
        /// so a list bound to SystemTemplates shows the name.
        /// </summary>
        public class SystemTemplate
        {
            /// <summary>
            /// license defaults to an empty string, which is also what ExecuteExportCommand passes
            /// when no system template is selected.
            /// </summary>
            public SystemTemplate(int id, string name,string license = "")
            {
                SystemId = id;
                Name = name;
                License = license;
            }

            public int SystemId { get; set; }
            public string Name { get; set; }
            public string License { get; set; }

            public override string ToString()
            {
                return Name;
            }
        }
           
        #endregion        

        #region Private Fields

        /// <summary>
        /// Holds only what the ResponsibleRole setter was given; it is not read back from Data, so
        /// it stays null until set.
        /// </summary>
        AllMatterRole m_ResponsibleRole;
        ObservableCollection<IJCExecutableItem> m_LeftToolbarItems;
        ObservableCollection<IJCExecutableItem> m_RightToolbarItems;
        JCEventTemplateCollectionModel m_EventTemplateCollectionModel;
        /// <summary>
        /// Null until CanExport first runs, then cached for the life of this model.
        /// </summary>
        bool? m_CanExport = null;
        List<SystemTemplate> m_SystemTemplates;
        SystemTemplate m_SystemTemplate;
        /// <summary>
        /// Optional list shared with the caller; the clone command adds each new copy to it and
        /// hands it to the copy's model.
        /// </summary>
        ObservableCollection<TimetableTemplate> m_Collection;        
        /// <summary>
        /// Gates delete and the activation toggle; a model built without it (as the clone command
        /// does) can do neither.
        /// </summary>
        bool m_IsAdmin;
        SortDescription m_DelayASC = new SortDescription("Delay", ListSortDirection.Ascending);
        #endregion

        #region Constructors

        /// <summary>
        /// Toolbar order comes from the getter and two front inserts. The LeftToolbarItems getter
        /// first creates the list holding the sort-by-date button, then the toggle is inserted at
        /// 0, then clone at 0. The left bar ends as clone, toggle, sort, and the right bar as save,
        /// delete. The getter reads EventTemplateCollectionModel, so Data must already be set by
        /// the base constructor.
        /// </summary>
        public JCTimetableModel(TimetableTemplate timetable, ObservableCollection<TimetableTemplate> collection = null, bool admin = false)
            : base(timetable.Context, timetable, true)
        {
            ModelUniqueTag = nameof(JCTimetableModel);
            this.m_IsAdmin = admin;

            LeftToolbarItems.Insert(0, new JCStandardToolbarItemModel(GetToggleActiveButton(), null));
            LeftToolbarItems.Insert(0, new JCStandardToolbarItemModel(Singleton<JCCoreResource>.Instance.Dictionary["CloneButton"] as Style, CloneTemplateCommand,UIStrings.ToolTipCopy,null));

            if (collection != null)
                this.m_Collection = collection;

            // Defaults are seeded only for a new template with no items; an existing or already
            // populated template keeps its own values.
            if (timetable.IsNew && 
                !timetable.Items.Any())
            {
                StatutoryHolidays holidays = new StatutoryHolidays();

                int defSystemZone = StatutoryHolidaysSystemId.QuebecNonJuridicalDays;
                DateCalculationMethods userDefDateCalcMethod = DateCalculationMethods.NextBusinessDay;
                // Outside the Quebec product the default zone is Quebec non-juridical days counted
                // with the date moved to the next business day; the Quebec product uses the Quebec zone
                // with plain (absolute) days.
                if (Singleton<ProductID>.Instance.ID(null) == ProductID.Product.Quebec)
                {
                    defSystemZone = StatutoryHolidaysSystemId.Quebec;
                    userDefDateCalcMethod = DateCalculationMethods.Absolute;
                }

                // Loads the statutory holidays whose SystemId matches the zone chosen above, to
                // become the template's default holiday set.
                holidays.Load(new Criterion(EventEntity.StatutoryHolidays, StatutoryHolidaysAttributes.SystemId, defSystemZone));

                // The three default assignments sit between Tracker.Stop and Tracker.Start. Start
                // has to follow them, or the tracker stays stopped for the user's later edits.
                Data.Tracker.Stop();

                Data.DefaultStatutoryHolidays = holidays;

                Data.DefaultDelayUnit = TimeUnits.Days;
                Data.DefaultDateCalculation = userDefDateCalcMethod;

                Data.Tracker.Start();
            }

            RightToolbarItems.Add(GetSaveToolbarItemModel());
            RightToolbarItems.Add(GetDeleteToolbarItemModel());
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// True for a system template or when the permission manager denies Write on
        /// TimetableTemplate; ExecuteSave checks it before saving.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                if (IsSystem || !Singleton<PermissionManager>.Instance.CouldHaveAccess(typeof(TimetableTemplate), BTFeaturePermission.Actions.Write, Context))
                    return true;

                return false;
            }
        }

        /// <summary>
        /// A template with SystemId above zero counts as system only when CanExport is false. For
        /// example, SystemId 3 with TemplateActivites.cfg present gives false, so the template is
        /// editable on that machine.
        /// </summary>
        public bool IsSystem
        {
            get
            {
                return Data != null && Data.SystemId > 0 && !CanExport;
            }
        }
        public bool IsActive
        {
            get { return Data.IsActive; }
        }

        /// <summary>
        /// The style key follows IsActive; ExecuteTemplateStateChange raises this property so the
        /// bound button restyles.
        /// </summary>
        public Style ToggleActiveInactiveIconStyle
        {
            get
            {
                if (IsActive)
                    return Singleton<JCCoreResource>.Instance.Dictionary["IsActivityActiveButton"] as Style;
                else
                    return Singleton<JCCoreResource>.Instance.Dictionary["IsActivityInactiveButton"] as Style;
            }
        }

        public string ToggleActiveButtonToolTip
        {
            get
            {
                if (Data.IsActive)
                    return UIStrings.TxtDesactivate;
                else
                    return UIStrings.TxtActivate;
            }
        }

        /// <summary>
        /// Opens this model's view modally in an empty window with the reminder icon and returns
        /// the result of ContainerManager.ShowModal. The window's Closing goes to window_Closing,
        /// the same handler the clone command calls directly.
        /// </summary>
        public bool ShowDialog()
        {
            JCEmptyWindow window = new JCEmptyWindow();
            window.JCIconPath = (Singleton<JCCoreResource>.Instance.Dictionary)["ReminderTemplateIcon"] as Style;
            window.Closing += window_Closing;

            return ContainerManager.ShowModal(window, BUIStrings.ManagePlanningTemplates, this.ControlView, this);
        }
        
        /// <summary>
        /// The same key is used to create the name in the StringValue setter and to save it in
        /// ExecuteSave, so both refer to one list type.
        /// </summary>
        public string ListTypeName
        {
            get { return "timetable_template_name"; }
        }
        
        /// <summary>
        /// Only SystemId 0 gets the normal label; any other value, negative included, gets the
        /// system label.
        /// </summary>
        public string TypeName
        {
            get {
                if (this.Data.SystemId == 0)
                    return UIStrings.TemplateTypeNormal;
                return UIStrings.TemplateSystem;
            }
        }
        
        /// <summary>
        /// The getter returns empty text when there is no Data or no Name. The setter does nothing
        /// without Data, creates the localizable name on first use, and assigns Value only when it
        /// differs.
        /// </summary>
        public string StringValue
        {
            get
            {
                if ((Data != null) && (Data.Name != null))
                    return Data.Name.ToString();
                return string.Empty;
            }
            set
            {
                if (Data != null)
                {
                    if (Data.Name == null)
                        Data.Name = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString(this.ListTypeName, value, null, this.Context);
                    if (Data.Name.Value != value)
                        Data.Name.Value = value;
                }
            }
        }

        /// <summary>
        /// The setter stores the role, pushes it into the template through
        /// BTTimetableTemplate.UpdateResponsibleRole, then notifies.
        /// </summary>
        public AllMatterRole ResponsibleRole
        {
            get
            {
                return m_ResponsibleRole;
            }
            set
            {
                m_ResponsibleRole = value;
                BTTimetableTemplate.UpdateResponsibleRole(Data, value);
                NotifyPropertyChanged("ResponsibleRole");
            }
        }
        
        /// <summary>
        /// Creates the ToolBarList used in the TimeTableControl
        /// </summary>
        public ObservableCollection<IJCExecutableItem> LeftToolbarItems
        {
            // Created on first read with a sort-by-date button whose command is the child model's
            // OrderByDelayCommand; the constructor then inserts more buttons at the front.
            get
            {
                if (m_LeftToolbarItems == null)
                {
                    m_LeftToolbarItems = new ObservableCollection<IJCExecutableItem>();
                    m_LeftToolbarItems.Add(new JCStandardToolbarItemModel(OBVATO.Core.UI.JCCoreControl.ResourceDictionary["SortByDateButton"] as Style, EventTemplateCollectionModel.OrderByDelayCommand, UIStrings.RemindersTemplateRefresh));
                }
                return m_LeftToolbarItems;
            }
        }

        public ObservableCollection<IJCExecutableItem> RightToolbarItems
        {
            get
            {
                if (m_RightToolbarItems == null)
                {
                    m_RightToolbarItems = new ObservableCollection<IJCExecutableItem>();
                }
                return m_RightToolbarItems;
            }
        }

        /// <summary>
        /// Built once from Data.Items. On later reads, if Data.Items is a different collection, the
        /// existing child is repointed instead of rebuilt, which also restores the collection
        /// DetachData cleared. Without Data it returns whatever is cached, possibly null.
        /// </summary>
        public JCEventTemplateCollectionModel EventTemplateCollectionModel
        {
            get
            {
                if (Data != null)
                {
                    if (m_EventTemplateCollectionModel == null)
                        m_EventTemplateCollectionModel = new JCEventTemplateCollectionModel(Data.Items, Data, false, Context, ContainerManager);
                    else if (m_EventTemplateCollectionModel.Collection != Data.Items)
                        m_EventTemplateCollectionModel.Collection = Data.Items;
                }
                return m_EventTemplateCollectionModel;
            }
        }

        /// <summary>
        /// True only when the directory of Context.Configuration.FileName exists and holds
        /// TemplateActivites.cfg. An empty or missing directory gives false, and the result is
        /// computed once per model.
        /// </summary>
        public bool CanExport
        {
            get
            {
                if (!m_CanExport.HasValue)
                {
                    string templatesConfigFilePath = Path.GetDirectoryName(Context.Configuration.FileName);

                    if (!string.IsNullOrEmpty(templatesConfigFilePath) && Directory.Exists(templatesConfigFilePath))
                    {
                        templatesConfigFilePath = Path.Combine(templatesConfigFilePath, "TemplateActivites.cfg");
                        m_CanExport = File.Exists(templatesConfigFilePath);
                    }
                    else
                    {
                        m_CanExport = false;
                    }
                }
                return m_CanExport.Value;
            }
        }

        /// <summary>
        /// Filled once from LoadSystemTemplates. A load that fails or finds nothing leaves an empty
        /// list that is not retried.
        /// </summary>
        public List<SystemTemplate> SystemTemplates
        {
            get
            {
                if (m_SystemTemplates == null)
                {
                    m_SystemTemplates = LoadSystemTemplates();
                }

                return m_SystemTemplates;
            }
        }

        /// <summary>
        /// The getter looks up the entry whose SystemId equals Data.SystemId. With no match it
        /// stays null and the lookup repeats on each read. The setter writes the chosen SystemId
        /// into Data only when a different instance is assigned.
        /// </summary>
        public SystemTemplate CurrentSystemTemplate
        {
            get
            {
                if (m_SystemTemplate == null)
                {
                    m_SystemTemplate = SystemTemplates.FirstOrDefault(x => x.SystemId == Data.SystemId);
                }

                return m_SystemTemplate;
            }
            set
            {
                if (value != m_SystemTemplate)
                {
                    m_SystemTemplate = value;

                    Data.SystemId = m_SystemTemplate.SystemId;
                    NotifyPropertyChanged("CurrentSystemTemplate");
                }
            }
        }

        /// <summary>
        /// The getter shows empty text when there is no Data or Version. The setter compares
        /// against the current text. A parsable value such as "1.2" replaces Data.Version, while
        /// "1" or "abc" fails Version.TryParse and keeps the old version. It notifies either way,
        /// so the binding re-reads the kept value.
        /// </summary>
        public string VersionString
        {
            get
            {
                if (Data == null || Data.Version == null)
                    return String.Empty;

                return Data.Version.ToString();
            }
            set
            {
                if ((Data.Version != null ? Data.Version.ToString() : String.Empty) != value)
                {
                    Version version = null;
                    if (Version.TryParse(value, out version))
                    {
                        Data.Version = version;
                    }
                    NotifyPropertyChanged("VersionString");
                }
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Combines the template's validation messages for the level with the child collection's
        /// block, which uses the sub-indentation, and drops empty entries. Each remaining message
        /// goes on its own bulleted line: ["A","B"] gives newline, "  • A", newline, "  • B". With
        /// no messages the result is empty.
        /// </summary>
        public override string GetDataErrorMsg(int errorLevel = 0)
        {
            string errorMessage = String.Empty;
            string baseIndentation = Environment.NewLine + "  • ";
            string subIndentation = "      • ";
            List<string> messages = Data.ValidationManager.GetMessages(errorLevel).ToList();
            string activitiesError = EventTemplateCollectionModel.GetCollectionErrorMsg(UIStrings.TxtReminder, subIndentation, errorLevel);
            if (!String.IsNullOrEmpty(activitiesError))
                messages.Add(activitiesError);

            List<string> finalMessages = messages.Where(x => !String.IsNullOrEmpty(x)).ToList();
            if (finalMessages.Count > 0)
                errorMessage += baseIndentation + String.Join(baseIndentation, finalMessages);

            return errorMessage;
        }

        /// <summary>
        /// Maps data property names to the wrapper properties bound in the view: Name raises
        /// StringValue and SystemId raises SystemName.
        /// </summary>
        public override void OnDataPropertyChanged(string propertyName)
        {
            base.OnDataPropertyChanged(propertyName);
            if (propertyName == "Name")
            {
                NotifyPropertyChanged("StringValue");
            }
            if (propertyName == "SystemId")
            {
                NotifyPropertyChanged("SystemName");
            }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// After the base attach, bindings re-read the child model, whose getter repoints it to the
        /// new Data.Items.
        /// </summary>
        protected override void AttachData()
        {
            base.AttachData();

            NotifyPropertyChanged("EventTemplateCollectionModel");
        }

        /// <summary>
        /// Clears the child model's collection after the base detach; the
        /// EventTemplateCollectionModel getter sets it back to Data.Items on the next read.
        /// </summary>
        public override void DetachData()
        {
            base.DetachData();

            if (m_EventTemplateCollectionModel != null)
                m_EventTemplateCollectionModel.Collection = null;
        }

        /// <summary>
        /// Each call builds a new JCTimetableControl bound to this model.
        /// </summary>
        protected override FrameworkElement GetDefaultControl()
        {
            FrameworkElement result = new JCTimetableControl();
            result.DataContext = this;
            return result;
        }

        /// <summary>
        /// A read-only template is refused with a warning and a cancel, returning false. Otherwise
        /// the name and each item description are saved under their list keys before the base save
        /// runs.
        /// </summary>
        protected override bool ExecuteSave(object parameter)
        {
            if (IsReadOnly)
            {
                // the view is no cancel and and save is execute.. to bogus..
                // i prefer at this point to prevent the save
                JCMsgBox.ShowWarning(UIStrings.ReminderTemplateSystemWarning);

                ExecuteCancel(parameter);

                return false;
            }
            if (Data.Name != null)
            {
                if (Data.IsNew)
                {
                    // For a new template the name typed in the UI language is copied to the other
                    // language, so both exist. A French culture copies fr to en; any other
                    // culture, German included, copies en to fr.
                    if ("fr" == CultureInfo.CurrentCulture.TwoLetterISOLanguageName)
                        Data.Name["en"] = Data.Name["fr"];
                    else
                        Data.Name["fr"] = Data.Name["en"];
                }
                Data.Name.Save(Context, ListTypeName);
            }
            if (Data.Items != null)
            {
                foreach (var item in Data.Items)
                {
                    if (item.Description != null)
                        item.Description.Save(Context, "event_template_description");
                }
            }
            return base.ExecuteSave(parameter);
        }

        /// <summary>
        /// Asks for confirmation and deletes only a template with SystemId 0. On OK it lets the
        /// parent window close and closes the container; any other status is shown with its text.
        /// Confirming on a system template does nothing further.
        /// </summary>
        protected override void ExecuteDeleteItem(object parameter)
        {
            if (Data != null)
            {
                if (JCMsgBox.ShowYesNo(UIStrings.TxtDeleteConfirm, MessageBoxYesNoAction.DeleteYesNo, "", MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    // Make sure my Data isn't null before passing null as a parameter
                    if (Data != null)
                    {
                        // Only non-system templates (SystemId == 0) can be deleted.
                        if (Data.SystemId == 0)
                        {
                            Status status = Data.Delete();
                            if (status == Status.OK)
                            {
                                ContainerManager.CanCloseParentWindow = true;
                                this.CloseContainer(true);
                            }
                            else
                            {
                                string sStatus = string.Format(UIStrings.ErrDeleteStatus, CoreStringsHelper.GetStatusString(status));
                                JCMsgBox.ShowError(sStatus);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Needs all of: the admin flag, a template that is not system, the base check, and Delete
        /// permission on TimetableTemplate.
        /// </summary>
        protected override bool CanExecuteDeleteItem(object parameter)
        {
            if (!m_IsAdmin)
                return false;

            if (Data != null && Data.SystemId > 0)
                return false;

            return base.CanExecuteDeleteItem(parameter) && Singleton<PermissionManager>.Instance.CouldHaveAccess(typeof(TimetableTemplate), BTFeaturePermission.Actions.Delete, Context);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The command, style and tooltip are bound by property name with this model as
        /// DataContext, so the notifications raised in ExecuteTemplateStateChange refresh the
        /// button.
        /// </summary>
        private System.Windows.FrameworkElement GetToggleActiveButton()
        {
            Button button = new Button();

            Binding commandBinding = new Binding("TemplateStateChange");
            button.SetBinding(Button.CommandProperty, commandBinding);

            Binding styleBinding = new Binding("ToggleActiveInactiveIconStyle");
            button.SetBinding(Button.StyleProperty, styleBinding);

            Binding toolTipBinding = new Binding("ToggleActiveButtonToolTip");
            button.SetBinding(Button.ToolTipProperty, toolTipBinding);

            button.DataContext = this;

            return button;
        }

        /// <summary>
        /// Reads TemplateActivites.cfg beside the configuration file and takes the first line of
        /// the form systemId=path, with the key matched case-insensitively. A line with a second
        /// '=' splits into three parts and is skipped. The CSV at that path is read with a header,
        /// code page 1252 and commas. Any exception shows a download error and returns the rows
        /// gathered so far.
        /// </summary>
        private List<SystemTemplate> LoadSystemTemplates()
        {
            List<SystemTemplate> result = new List<SystemTemplate>();

            try
            {
                string templatesConfigFilePath = Path.GetDirectoryName(Context.Configuration.FileName);
                // When the directory is missing the path stays the directory name, File.Exists is
                // false for it, and the result is an empty list with no message.
                if (!string.IsNullOrEmpty(templatesConfigFilePath) && Directory.Exists(templatesConfigFilePath))
                {
                    templatesConfigFilePath = Path.Combine(templatesConfigFilePath, "TemplateActivites.cfg");
                }
                string systemTemplatesFile = string.Empty;

                if (File.Exists(templatesConfigFilePath))
                {

                    string[] fileLines = File.ReadAllLines(templatesConfigFilePath);

                    foreach (string sl in fileLines)
                    {
                        string[] keyVal = sl.Split('=');
                        if (keyVal.Length == 2 && keyVal[0].Equals("systemId", StringComparison.OrdinalIgnoreCase))
                        {
                            systemTemplatesFile = keyVal[1];
                            break;
                        }
                    }

                    // A missing key or missing CSV shows CantAccessFile with that path, which may
                    // be empty.
                    if (!string.IsNullOrEmpty(systemTemplatesFile) && File.Exists(systemTemplatesFile))
                    {
                        using (var csv = new CsvReader(systemTemplatesFile, true, Encoding.GetEncoding(1252), ','))
                        {
                            CsvRow row = null;
                            do
                            {
                                row = csv.ReadRow();
                                // Rows whose field count differs from the header, or whose Id is
                                // not an integer, are skipped; the loop ends when ReadRow returns
                                // null.
                                if (row != null &&  row.Count == row.Header.Count)
                                {
                                    int id = 0;

                                    if (int.TryParse(row["Id"], out id))
                                    {
                                        SystemTemplate tmplt = new SystemTemplate(id, row["Name"], row["License"]);

                                        result.Add(tmplt);

                                    }

                                }

                            } while (row != null);
                        }
                    }
                    else
                    {
                        JCMsgBox.ShowError(string.Format(BUIStrings.CantAccessFile, systemTemplatesFile));
                    }
                }
            }
            catch
            {
                JCMsgBox.ShowError(OBVATO.Licensing.LicensingStrings.ErrFailedToDownloadTemplates);
            }

            return result;
        }

        #endregion

        #region Toolbar Buttons

        #region Duplicate

            /// <summary>
            /// Created on first read; it is enabled whenever the user has Write permission on
            /// TimetableTemplate.
            /// </summary>
            public System.Windows.Input.ICommand CloneTemplateCommand
            {
                get
                {
                    if (m_CloneTemplate == null)
                        m_CloneTemplate = new NamedRelayCommand("Clone Event Template", ExecuteCloneTemplateCommand, CanExecuteCloneTemplateCommand);

                    return m_CloneTemplate;
                }
            }

            /// <summary>
            /// Saves the current template, clones it and builds a model for the copy with the
            /// shared collection but no admin flag. It adds the copy to that collection, then runs
            /// window_Closing with fresh arguments. Only if that does not cancel does the copy take
            /// over this container and show its view.
            /// </summary>
            void ExecuteCloneTemplateCommand(object parameter)
            {
                //--save the current timetable first
                Data.Save();

                //--Clone the timetable
                TimetableTemplate newTimetable = Data.Clone();
                JCTimetableModel newModel = new JCTimetableModel(newTimetable, m_Collection);

                //--Update target collection
                if (m_Collection != null)
                    m_Collection.Add(newTimetable);

                //--Finally, display the copied timetable
                System.ComponentModel.CancelEventArgs noCancel = new System.ComponentModel.CancelEventArgs();
                this.window_Closing(null, noCancel);

                if (!noCancel.Cancel) 
                {
                    newModel.ContainerManager = this.ContainerManager;
                    this.ContainerManager.SetContent(newModel.ControlView);
                }

                newModel.ContainerManager.CanCloseParentWindow = true;
            }

            bool CanExecuteCloneTemplateCommand(object parameter)
            {
                return Singleton<PermissionManager>.Instance.CouldHaveAccess(typeof(TimetableTemplate), BTFeaturePermission.Actions.Write, Context);
            }

            /// <summary>
            /// Cache for CloneTemplateCommand, filled on first read.
            /// </summary>
            public ICommand m_CloneTemplate = null;

        #endregion

        #region Activate/Desactivate

            /// <summary>
            /// Flips Data.IsActive without saving. It is enabled only for a template that is not
            /// system, with the admin flag and Write permission.
            /// </summary>
            public System.Windows.Input.ICommand TemplateStateChange
            {
                get
                {
                    if (m_TemplateStateChange == null)
                        m_TemplateStateChange = new NamedRelayCommand("Reminder Desactivate", ExecuteTemplateStateChange, CanExecuteTemplateStateChange);

                    return m_TemplateStateChange;
                }
            }

            void ExecuteTemplateStateChange(object param)
            {
                Data.IsActive = !Data.IsActive;

                // The toggle button's style and tooltip bindings derive from IsActive, so they are
                // raised with it.
                NotifyPropertyChanged("IsActive");
                NotifyPropertyChanged("ToggleActiveInactiveIconStyle");
                NotifyPropertyChanged("ToggleActiveButtonToolTip");
            }

            bool CanExecuteTemplateStateChange(object param)
            {
                if (Data == null || Data.SystemId > 0)
                    return false;

                return m_IsAdmin && Singleton<PermissionManager>.Instance.CouldHaveAccess(typeof(TimetableTemplate), BTFeaturePermission.Actions.Write, Context);
            }

            public ICommand m_TemplateStateChange = null;

        #endregion

        #region Export

            /// <summary>
            /// Enabled only when CanExport is true, Data exists and Data has no unsaved changes.
            /// </summary>
            public System.Windows.Input.ICommand ExportCommand
            {
                get
                {
                    if (m_ExportCommand == null)
                        m_ExportCommand = new NamedRelayCommand(BUIStrings.CmdExportTimetableTemplate, ExecuteExportCommand, CanExecuteExportCommand);

                    return m_ExportCommand;
                }
            }

            /// <summary>
            /// Suggests a file name built from the French name passed through Replace with the
            /// listed characters and "-", followed by "-", the version and ".zip". It exports with
            /// the current system template's license, or an empty one. A status other than OK shows
            /// an export error; an exception shows the file-locked message.
            /// </summary>
            private void ExecuteExportCommand(object parameter)
            {
                string filePath = "";
                System.Windows.Forms.SaveFileDialog saveDiag = new System.Windows.Forms.SaveFileDialog();
                string[] chars = { "\\", "/", "?", ".", "<", ">", ":", "\"", "|", "*" };
                saveDiag.FileName = Data.Name["fr"].Replace(chars, "-") + "-" + Data.Version.ToString() + ".zip";
                saveDiag.ValidateNames = true;
                saveDiag.CheckPathExists = true;

                if (saveDiag.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    filePath = saveDiag.FileName;

                    try
                    {
                        Status exportStatus = new Core.Utils.TimetableTemplateImportExport(Context).Export(Data,filePath, CurrentSystemTemplate != null?CurrentSystemTemplate.License:"");

                        if (exportStatus != Status.OK)
                        {
                            JCMsgBox.ShowError(BUIStrings.ErrUnableToExport);
                        }
                    }
                    catch
                    {
                        JCMsgBox.ShowError(UIStrings.ErrFileLocked);
                    }
                }
            }
           
            private bool CanExecuteExportCommand(object parameter)
            {
                return CanExport && Data != null && !Data.IsDirty;
            }
            
            private ICommand m_ExportCommand = null;

        #endregion
        #endregion
    }

    /// <summary>
    /// View model for one event template row: description text, assignee child model, delay unit
    /// and a read-only flag fixed at construction.
    /// </summary>
    public class JCEventTemplateModel : JCBusinessObjectModel<EventTemplate>
    {
        private JCEventTAssigneeCollectionModel m_EventTAssigneeCollectionModel;
        private TimeUnits m_DelayUnit;
        private bool m_IsReadOnly;
        /// <summary>
        /// Static, so it is computed once for all instances from the first reader's configuration
        /// file and reused afterwards.
        /// </summary>
        private static bool? m_CanExport;
        public JCEventTemplateModel(EventTemplate template, bool isReadOnly, bool refreshOnAttach = false)
            : base(template.Context, template, refreshOnAttach)
        {
            m_IsReadOnly = isReadOnly;
        }

        /// <summary>
        /// Same pattern as the timetable name: the getter returns empty text without Data or
        /// Description, and the setter creates the description under "event_template_description"
        /// on first use.
        /// </summary>
        public string StringValue
        {
            get
            {
                if ((Data != null) && (Data.Description != null))
                    return Data.Description.ToString();
                return string.Empty;
            }
            set
            {
                if (Data != null)
                {
                    if (Data.Description == null)
                        Data.Description = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("event_template_description", value, null, this.Context);
                    if (Data.Description.Value != value)
                        Data.Description.Value = value;
                }
            }
        }

        /// <summary>
        /// Built once from Data.Assignees, passing this model's read-only flag to the child.
        /// </summary>
        public JCEventTAssigneeCollectionModel EventTAssigneeCollectionModel
        {
            get
            {
                if (m_EventTAssigneeCollectionModel == null)
                {
                    m_EventTAssigneeCollectionModel = new JCEventTAssigneeCollectionModel(Data.Assignees, Data, IsReadOnly, Context, ContainerManager);
                }
                return m_EventTAssigneeCollectionModel;
            }
        }

        /// <summary>
        /// Shows the template's TimeUnits as LimitedTimeUnits. The setter converts the chosen value
        /// back with GetTimeUnits, keeps it in m_DelayUnit and writes it to Data.
        /// </summary>
        public LimitedTimeUnits DelayUnit
        {
            get { return Data.DelayUnit.GetLimitedTimeUnits(); }
            // Compared against the unit the template holds, as the getter shows it.
            set
            {
                if (value != Data.DelayUnit.GetLimitedTimeUnits())
                {
                    m_DelayUnit = value.GetTimeUnits();
                    Data.DelayUnit = m_DelayUnit;

                    NotifyPropertyChanged("DelayUnit");
                }
            }
        }

        public override void OnDataPropertyChanged(string propertyName)
        {
            base.OnDataPropertyChanged(propertyName);
            if (propertyName == "Description")
                NotifyPropertyChanged("StringValue");
        }

        public bool IsReadOnly { get { return m_IsReadOnly; } }


        public bool CanExport
        {
            get
            {
                if (!m_CanExport.HasValue)
                {
                    var templatesConfigFilePath = Path.GetDirectoryName(Context.Configuration.FileName);
                    if (!string.IsNullOrEmpty(templatesConfigFilePath) && Directory.Exists(templatesConfigFilePath))
                    {
                        templatesConfigFilePath = Path.Combine(templatesConfigFilePath, "TemplateActivites.cfg");
                        m_CanExport = File.Exists(templatesConfigFilePath);
                    }
                    else
                    {
                        m_CanExport = false;
                    }
                }
                return m_CanExport.Value;
            }
        }
    }


    /// <summary>
    /// Chooses a DataTemplate from the model type of a MatterEditView. The first template chosen is
    /// cached and returned for every later item, whatever its type. Before that, an item that is
    /// not a MatterEditView gets null.
    /// </summary>
    public class MatterTypeTemplateSelector : System.Windows.Controls.DataTemplateSelector
    {
        public MatterTypeTemplateSelector()
        { }

        /// <summary>
        /// Cache for the chosen template; it stays null until a MatterEditView arrives with a
        /// FrameworkElement container.
        /// </summary>
        private DataTemplate m_MatterTypeTemplate
        {
            get;
            set;
        }

        public override System.Windows.DataTemplate SelectTemplate(object item, System.Windows.DependencyObject container)
        {
            if (m_MatterTypeTemplate == null)
            {
                FrameworkElement fe = container as FrameworkElement;

                if (fe != null
                && item != null && item is OBVATO.Business.UI.MatterEditView)
                {
                    OBVATO.Business.UI.MatterEditView med = (OBVATO.Business.UI.MatterEditView)item;

                    // FindResource searches upward from the container and throws if the key is not
                    // found. A model of any other type gets an empty DataTemplate, which is cached
                    // as well.
                    if (med.Model is OBVATO.Business.Model.CivilMatterModel)
						m_MatterTypeTemplate = fe.FindResource("CivilMatterTemplate") as DataTemplate;
                    else if (med.Model is OBVATO.Business.Model.CorporateBookMatterModel)
						m_MatterTypeTemplate = fe.FindResource("CorporateBookMatterTemplate") as DataTemplate;
                    else if (med.Model is OBVATO.Business.Model.DevMatterModel)
						m_MatterTypeTemplate = fe.FindResource("DevMatterTemplate") as DataTemplate;
                    else if (med.Model is OBVATO.Business.Model.FamilyMatterModel)
						m_MatterTypeTemplate = fe.FindResource("FamilyMatterTemplate") as DataTemplate;
                    else if (med.Model is OBVATO.Business.Model.MatterManagerModel)
						m_MatterTypeTemplate = fe.FindResource("MatterManagerTemplate") as DataTemplate;
                    else if (med.Model is OBVATO.Business.Model.TAQMatterModel)
						m_MatterTypeTemplate = fe.FindResource("TAQMatterTemplate") as DataTemplate;
                    else if (med.Model is OBVATO.Business.Model.CriminalMatterModel)
						m_MatterTypeTemplate = fe.FindResource("CriminalMatterTemplate") as DataTemplate;
                    else if (med.Model is OBVATO.Business.Model.SupplierMatterModel)
						m_MatterTypeTemplate = fe.FindResource("SupplierMatterTemplate") as DataTemplate;
                    else
                        m_MatterTypeTemplate = new DataTemplate();
                }
            }

            return m_MatterTypeTemplate;
        }
    }
}
