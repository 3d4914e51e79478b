/*
 * Shows timetable templates as a filterable, sortable list and keeps that list in step with
 * template changes raised through DataObjectNotifier. The constructor adds the columns, a state
 * filter that starts on active templates, a type filter and a sort by name. In admin mode it also
 * adds the toolbar buttons and turns on multiple selection. ShowDialog imports any local template
 * zips, then shows the list modally; closing the window detaches the collection and removes the
 * change handler that AttachCollection added. The toggle button's icon, tooltip and action all
 * come from IsActive, which CanExecuteReminderStateChange recomputes from the first selected item,
 * so the toggle relies on that check running before the command executes. Template files come from
 * a server download, a local folder or a drag and drop, and every one of these goes through
 * BTLicensing.ImportTimetableTemplateFiles.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Core.Utils;
using OBVATO.Licensing;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace OBVATO.Business.UI
{
    public class JCTimetableCollectionModel : JCBusinessObjectCollectionView<TimetableTemplate>
    {
        /// <summary>
        /// Holds the direction of the next toggle: true means selected templates will be activated,
        /// false means they will be deactivated. Only CanExecuteReminderStateChange sets it, going
        /// by the first selected item.
        /// </summary>
        bool m_IsActiveFirst = false;
        /// <summary>
        /// Fixed at construction; gates the state column, the toolbar buttons, multiple selection,
        /// delete, the toggle command and whether opening an item shows the editor.
        /// </summary>
        bool m_Admin = false;

        /// <summary>
        /// Backing stores for the lazily built commands below; each stays null until its property
        /// is first read.
        /// </summary>
        public ICommand m_AddTimeTableTemplate;
        public ICommand m_ReminderStateChange;
        public ICommand m_CloneTemplate;

        private ICommand m_UpdateSysTemplatesCmd;

        /// <summary>
        /// ModelUniqueTag is set first because every column's UniqueTag is built from it, e.g.
        /// "JCTimetableCollectionModel" + "." + "Name".
        /// </summary>
        public JCTimetableCollectionModel(ObservableCollection<TimetableTemplate> collection, bool admin = false, Context context = null, JCContainerManager containerManager = null)
            : base(collection, false, context, containerManager)
        {
            ModelUniqueTag = nameof(JCTimetableCollectionModel);

            m_Admin = admin;

            if (m_Admin)
            {
                // The state column exists only in admin mode, so other lists show every column
                // except this one.
                ColumnDefinitions.Add(new JCIconColumnDefinition(UIStrings.TxtEtat, nameof(TimetableTemplate.IsActive), new JCIsActiveConverter(), false)
                {
                    IsReadOnly = true,
                    IsSortable = true,
                    UniqueTag = ModelUniqueTag + "." + nameof(TimetableTemplate.IsActive)
                });
            }

            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.TemplateName, nameof(TimetableTemplate.Name), true, true)
            {
                IsReadOnly = true,
                IsSortable = true,
                UniqueTag = ModelUniqueTag + "." + nameof(TimetableTemplate.Name)
            });

            // Bound through the path "Items.Count", so the column shows how many reminders a
            // template holds, while its UniqueTag uses the Items name.
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.TxtReminders, "Items.Count")
            {
                IsReadOnly = true,
                IsSortable = true,
                UniqueTag = ModelUniqueTag + "." + nameof(TimetableTemplate.Items)
            });

            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.DateCreation, nameof(TimetableTemplate.CreatedOn), false, false, new JCDateTimeConverter())
            {
                IsReadOnly = true,
                IsSortable = true,
                UniqueTag = ModelUniqueTag + "." + nameof(TimetableTemplate.CreatedOn)
            });

            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.DateModification, nameof(TimetableTemplate.ModifiedOn), false, false, new JCDateTimeConverter())
            {
                IsReadOnly = true,
                IsSortable = true,
                UniqueTag = ModelUniqueTag + "." + nameof(TimetableTemplate.ModifiedOn)
            });

            // SystemId is shown through JCIsSystemConverter: any positive id reads as a system
            // template, and zero or a negative id reads as normal.
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.TxtTypeGeneral, nameof(TimetableTemplate.SystemId), false, false, new JCIsSystemConverter())
            {
                IsReadOnly = true,
                IsSortable = true,
                UniqueTag = ModelUniqueTag + "." + nameof(TimetableTemplate.SystemId)
            });

            // Groups rows by the state text. The key passed to InitSelection joins this filter's
            // label and its active value with a colon, the same pair this filter yields for active
            // templates.
            CustomFilters.Add(new JCDelegateFilter(UIStrings.TxtEtat,
                                   x => x.CastTo<TimetableTemplate>().IsActive ? UIStrings.TxtActivate : UIStrings.TxtDesactivate));
            InitSelection(UIStrings.TxtEtat + ":" + UIStrings.TxtActivate, true);

            // Reuses GetTemplateType, so an item that is not a TimetableTemplate yields an empty
            // type value.
            CustomFilters.Add(new JCDelegateFilter(UIStrings.TxtTypeGeneral,
                                    x => GetTemplateType(x)));

            CollectionView.SortDescriptions.Add(new System.ComponentModel.SortDescription(nameof(TimetableTemplate.Name), System.ComponentModel.ListSortDirection.Ascending));

            if (m_Admin)
            {
                // Each Insert(0, …) goes before the previous one, so the final order is clone,
                // toggle, add, update libraries, edit, then any items already present.
                RightToolbarItems.Insert(0, new JCStandardToolbarItemModel(Singleton<JCCoreResource>.Instance.Dictionary["EditButton"] as Style, OpenItemCommand, UIStrings.EditItemCommand));
                RightToolbarItems.Insert(0, new JCStandardToolbarItemModel(Singleton<JCCoreResource>.Instance.Dictionary["UpdateTemplateLibrariesButton"] as Style, UpdateSysTemplatesCmd, BUIStrings.UpdateSysTemplatesCmd));
                RightToolbarItems.Insert(0, new JCStandardToolbarItemModel(Singleton<JCCoreResource>.Instance.Dictionary["ReminderAddTemplateButton"] as Style, AddTimeTableTemplateCommand, UIStrings.AddTimeTableTemplate));
                // The toggle button gets bindings instead of a fixed style so that its icon and
                // tooltip follow IsActive.
                RightToolbarItems.Insert(0, new JCStandardToolbarItemModel(GetToggleActiveButton()));
                RightToolbarItems.Insert(0, new JCStandardToolbarItemModel(Singleton<JCCoreResource>.Instance.Dictionary["CloneButton"] as Style, CloneTemplateCommand, UIStrings.ToolTipCopy));

                // Delete and the toggle both act on every entry of SelectedItems, so multiple
                // selection matters only in admin mode.
                AllowSelectionMultiple = true;
            }
        }

        public bool ShowDialog()
        {
            JCEmptyWindow wnd = new JCEmptyWindow() { JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["ReminderTemplateIcon"] as Style };
            // Detaching on Closed removes the change handler, so notifier events stop updating
            // this list once its window is gone.
            wnd.Closed += (x, y) => DetachCollection();

            // Imports any template zips in the context's activity-template temporary folder before
            // the list is shown.
            CheckForLocalUpdates();

            return ContainerManager.ShowModal(wnd, UIStrings.TemplateList, ControlView, this);
        }

        public bool IsTemplateActive(object parameter)
        {
            return (parameter as TimetableTemplate).IsActive ? true : false;
        }

        /// <summary>
        /// Follows IsActive: the active icon when the next toggle activates, the inactive icon when
        /// it deactivates.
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

        /// <summary>
        /// Names the action the button will perform: Deactivate when IsActive is false, Activate
        /// when it is true.
        /// </summary>
        public string ToggleActiveButtonToolTip
        {
            get
            {
                if (IsActive == false)
                    return UIStrings.TxtDesactivate;
                else
                    return UIStrings.TxtActivate;
            }
        }

        /// <summary>
        /// The setter raises no change notification itself; CanExecuteReminderStateChange raises it
        /// for this property and for the two that are derived from it.
        /// </summary>
        public bool IsActive
        {
            get
            {
                return m_IsActiveFirst;
            }
            set
            {
                if (value != m_IsActiveFirst)
                {
                    m_IsActiveFirst = value;
                }
            }
        }

        /// <summary>
        /// Pairs with DetachCollection, which must remove the same handler method that is added
        /// here.
        /// </summary>
        public override void AttachCollection()
        {
            base.AttachCollection();

            DataObjectNotifier.AddHandler(TimeTable_DataObjectChanged);
        }

        public override void DetachCollection()
        {
            base.DetachCollection();

            DataObjectNotifier.RemoveHandler(TimeTable_DataObjectChanged);
        }

        /// <summary>
        /// Ignores other data types and events that arrive while no view exists. The refresh is
        /// queued on the view's dispatcher because the collection is bound to UI elements.
        /// </summary>
        void TimeTable_DataObjectChanged(object sender, DataObjectChangedEventArgs e)
        {
            if (e.Data is TimetableTemplate && m_ControlView != null)
            {
                ControlView.Dispatcher.BeginInvoke(new Action(() => { RefreshCollectionItem((e.Data as TimetableTemplate).Id, (e.Data as TimetableTemplate).IsDeleted); }));
            }
        }

        /// <summary>
        /// Three cases: the row is found and deleted, so it is removed; the row is found, so it is
        /// reloaded and refreshed; the row is missing, so a template is created from the Id and
        /// added. For example, a template with Id 42 saved elsewhere appears here if no row has Id
        /// 42.
        /// </summary>
        void RefreshCollectionItem(int id, bool deleted)
        {
            TimetableTemplate item = Collection.OfType<TimetableTemplate>().FirstOrDefault(x => x.Id == id);
            if (item != null)
            {
                if (deleted)
                    RemoveItem(item);
                else
                {
                    item.Refresh();
                    RefreshItem(item);
                }
            }
            else
            {
                item = Singleton<TimetableTemplateCreator>.Instance.Create(id, Context);
                if (item != null)
                {
                    RefreshItem(item);
                    AddItem(item);
                }
            }
        }

        /// <summary>
        /// Identifies rows by template Id, the same key RefreshCollectionItem matches on.
        /// </summary>
        protected override object GetId(object item)
        {
            return ((TimetableTemplate)item).Id;
        }

        /// <summary>
        /// A template that fails its license check is deleted with its dependents instead of being
        /// opened, and the selection is cleared. Otherwise a pick list (CloseOnSelect) closes its
        /// container with true, an admin list opens the editor, and any other list does nothing.
        /// </summary>
        protected override void ExecuteOpenItem(object parameter)
        {
            if (SelectedItem != null && SelectedItem is TimetableTemplate)
            {
                var item = SelectedItem as TimetableTemplate;

                if ((LicensingRights.IsTemplateAllowed(item.License, true, item.Context)).Successful == false)
                {
                    BTTimetableTemplate.DeleteCascade(item);
                    SelectedItem = null;
                }
                else
                {
                    if (CloseOnSelect == false)
                    {
                        if (m_Admin)
                        {
                            // The editor gets a freshly loaded instance of the template and this
                            // list's collection.
                            JCTimetableModel timeTable = new JCTimetableModel(Singleton<TimetableTemplateCreator>.Instance.Create(item.Id, Context), (ObservableCollection<TimetableTemplate>)Collection, m_Admin);
                            timeTable.ContainerManager.CanCloseParentWindow = true;
                            timeTable.ShowDialog();
                            timeTable.Data = null;
                        }

                    }
                    else
                        ContainerManager.CloseContainer(true);
                }
            }
        }

        /// <summary>
        /// After one confirmation, every selected template whose SystemId is 0 is removed from the
        /// list and deleted; system templates are passed over without a message.
        /// </summary>
        protected override void ExecuteDeleteItem(object parameter)
        {
            parameter = parameter ?? SelectedItem;
            if (parameter is TimetableTemplate)
            {
                if (JCMsgBox.ShowYesNo(UIStrings.TxtDeleteConfirm) == MessageBoxResult.Yes)
                {
                    foreach (object item in SelectedItems)
                    {
                        if (item is TimetableTemplate && (item as TimetableTemplate).SystemId == 0)
                        {
                            base.RemoveItem(item);
                            (item as TimetableTemplate).Delete();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Refuses outside admin mode and for system templates; otherwise the base check must pass
        /// and the user needs Delete permission on the activities template feature.
        /// </summary>
        protected override bool CanExecuteDeleteItem(object parameter)
        {
            if (m_Admin == false) return false;

            parameter = parameter ?? SelectedItem;

            TimetableTemplate p = parameter as TimetableTemplate;
            if (p != null && (p as TimetableTemplate).SystemId > 0)
                return false;


            return base.CanExecuteDeleteItem(parameter) && Singleton<PermissionManager>.Instance.HasAccess(OBVATO.Classes.FeatureIds.ActivitiesTemplateFeature, BTFeaturePermission.Actions.Delete, Context);
        }

        /// <summary>
        /// SystemId 0 gives the normal label and any other value gives the system label; a
        /// non-template gives an empty string.
        /// </summary>
        public string GetTemplateType(object parameter)
        {
            if (parameter is TimetableTemplate)
            {
                if ((parameter as TimetableTemplate).SystemId == 0)
                    return UIStrings.TemplateTypeNormal;
                else
                    return UIStrings.TemplateSystem;
            }
            return string.Empty;
        }

        /// <summary>
        /// DataContext is set to this model so the binding paths resolve to this model's
        /// ReminderStateChange, ToggleActiveButtonToolTip and ToggleActiveInactiveIconStyle, and
        /// the button updates whenever those are notified.
        /// </summary>
        private FrameworkElement GetToggleActiveButton()
        {
            Button button = new Button();
            var commandBinding = new Binding("ReminderStateChange");
            button.SetBinding(Button.CommandProperty, commandBinding);
            var tooltipBinding = new Binding("ToggleActiveButtonToolTip");
            button.SetBinding(Button.ToolTipProperty, tooltipBinding);
            var styleBinding = new Binding("ToggleActiveInactiveIconStyle");
            button.SetBinding(Button.StyleProperty, styleBinding);
            button.DataContext = this;
            return button;
        }

        public ICommand AddTimeTableTemplateCommand
        {
            get
            {
                if (m_AddTimeTableTemplate == null)
                {
                    // Built once; it can execute only with Write permission on the activities
                    // template feature.
                    m_AddTimeTableTemplate = new NamedRelayCommand("Add Event Template", ExecuteAddTimeTableTemplateCommand, CanExecuteAddTimeTableTemplateCommand, OBVATO.Classes.FeatureIds.None);
                }
                return m_AddTimeTableTemplate;
            }
        }

        private void ExecuteAddTimeTableTemplateCommand(object parameter)
        {
            // Opens the editor on a new, empty template with no list collection attached.
            JCTimetableModel timeTable = new JCTimetableModel(new TimetableTemplate(), null, m_Admin);
            timeTable.ContainerManager.CanCloseParentWindow = true;
            timeTable.ShowDialog();
            timeTable.Data = null;
        }

        private bool CanExecuteAddTimeTableTemplateCommand(object parameter)
        {
            return Singleton<PermissionManager>.Instance.HasAccess(OBVATO.Classes.FeatureIds.ActivitiesTemplateFeature, BTFeaturePermission.Actions.Write, Context);
        }

        public ICommand ReminderStateChange
        {
            get
            {
                if (m_ReminderStateChange == null)
                {
                    m_ReminderStateChange = new NamedRelayCommand("Reminder Desactivate", ExecuteReminderStateChange, CanExecuteReminderStateChange, OBVATO.Classes.FeatureIds.None);
                }
                return m_ReminderStateChange;
            }
        }

        /// <summary>
        /// Applies the direction chosen by CanExecuteReminderStateChange to every selected normal
        /// template; system templates are skipped. Example: if the first selected item is active,
        /// IsActive is false, so active normal templates become inactive and inactive ones stay
        /// untouched.
        /// </summary>
        private void ExecuteReminderStateChange(object parameter)
        {
            if (SelectedItems != null)
            {
                foreach (TimetableTemplate item in SelectedItems)
                {
                    bool isItemChange = false;

                    if ((item as TimetableTemplate).SystemId == 0)
                    {
                        if (IsActive)
                        {
                            if ((item as TimetableTemplate).IsActive == false)
                            {
                                (item as TimetableTemplate).IsActive = true;
                                isItemChange = true;
                            }
                        }
                        else
                        {
                            if ((item as TimetableTemplate).IsActive)
                            {
                                (item as TimetableTemplate).IsActive = false;
                                isItemChange = true;
                            }
                        }

                        // Only templates whose flag actually changed are saved.
                        if (isItemChange)
                        {
                            // Saves through a fresh instance loaded by Id with only the flag
                            // copied, so other unsaved edits on the list's instance are not
                            // written.
                            var timetableTemplate = Singleton<TimetableTemplateCreator>.Instance.Create(item.Id, Context);
                            timetableTemplate.IsActive = item.IsActive;
                            timetableTemplate.Save();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Has a side effect: it sets IsActive from the first selected item and raises the
        /// notifications that restyle the toggle button, then checks Modify permission.
        /// </summary>
        private bool CanExecuteReminderStateChange(object parameter)
        {
            if (m_Admin == false)
            {
                return false;
            }

            if (SelectedItems != null && SelectedItems.Any())
            {  
                TimetableTemplate selected = SelectedItems.First() as TimetableTemplate;
                // An active or system first item makes the next toggle a deactivate; an inactive
                // normal item makes it an activate.
                if (selected.IsActive || selected.SystemId > 0)
                {
                    IsActive = false;
                }
                else
                {
                    IsActive = true;
                }
                NotifyPropertyChanged(nameof(IsActive));
                NotifyPropertyChanged(nameof(ToggleActiveButtonToolTip));
                NotifyPropertyChanged(nameof(ToggleActiveInactiveIconStyle));
                return Singleton<PermissionManager>.Instance.HasAccess(OBVATO.Classes.FeatureIds.ActivitiesTemplateFeature, BTFeaturePermission.Actions.Modify, Context);
            }

            return false;
        }

        public ICommand CloneTemplateCommand
        {
            get
            {
                if (m_CloneTemplate == null)
                {
                    m_CloneTemplate = new NamedRelayCommand("Clone Event Template", ExecuteCloneTemplateCommand, CanExecuteCloneTemplateCommand, OBVATO.Classes.FeatureIds.None);
                }
                return m_CloneTemplate;
            }
        }

        /// <summary>
        /// The clone is edited in non-admin mode and joins the list only when the editor dialog
        /// returns true.
        /// </summary>
        private void ExecuteCloneTemplateCommand(object parameter)
        {
            TimetableTemplate selectedTemplate = SelectedItem as TimetableTemplate;
            if (selectedTemplate != null)
            {
                TimetableTemplate template = selectedTemplate.Clone();
                JCTimetableModel viewModel = new JCTimetableModel(template, null, false);
                viewModel.ContainerManager.CanCloseParentWindow = true;
                if (viewModel.ShowDialog())
                    AddItem(template);
            }
        }

        /// <summary>
        /// Needs a selected template and Write permission on the activities template feature.
        /// </summary>
        private bool CanExecuteCloneTemplateCommand(object parameter)
        {
            if (SelectedItem != null)
            {
                TimetableTemplate item = (TimetableTemplate)SelectedItem;
                if (SelectedItem is TimetableTemplate)
                {
                    return Singleton<PermissionManager>.Instance.HasAccess(OBVATO.Classes.FeatureIds.ActivitiesTemplateFeature, BTFeaturePermission.Actions.Write, Context);
                }
            }

            return false;
        }

        public ICommand UpdateSysTemplatesCmd
        {
            get
            {
                if (m_UpdateSysTemplatesCmd == null)
                {
                    m_UpdateSysTemplatesCmd = new NamedRelayCommand(BUIStrings.UpdateSysTemplatesCmd, ExecuteUpdateSysTemplatesCmd, CanExecuteUpdateSysTemplatesCmd, OBVATO.Classes.FeatureIds.None);
                }
                return m_UpdateSysTemplatesCmd;
            }
        }

        /// <summary>
        /// Steps: a license check, user confirmation, the server's library list, a download into a
        /// temporary folder, an import of the zips, a reload of the whole list and a report of the
        /// updated library names.
        /// </summary>
        private void ExecuteUpdateSysTemplatesCmd(object parameter)
        {
            if (!(LicensingRights.IsAllowed("JECS", false, Context)).Successful)
            {
                JCMsgBox.ShowError(BUIStrings.Txt_CSExpired);
                return;
            }

            if (JCMsgBox.ShowYesNo(BUIStrings.MsgAskForUpdateTemplates, MessageBoxYesNoAction.UpdateTemplates, "", MessageBoxImage.Question) != MessageBoxResult.Yes)
            {
                return;
            }

            Tuple<TemplateInfo, string>[] filesInfos = GetTemplateUpdates();
            // The null-conditional makes urls null exactly when filesInfos is null, so either
            // check catches a missing list.
            string[] urls = filesInfos?.Select(x => x.Item2).ToArray();
            if (urls == null || filesInfos == null)
            {
                // No update made available from server.
                JCMsgBox.ShowError(LicensingStrings.ErrFailedToUpdateTemplates);
                return;
            }

            try
            {
                string destinationFolder = FileHelper.CreateTempFolder();
                JCDownloadManager dowDialog = new JCDownloadManager(null, true);
                var Result = dowDialog.Download(urls, destinationFolder);   // destinationFolder will be deleted when finished

                if (Result == false)
                {
                    JCMsgBox.ShowError(LicensingStrings.ErrFailedToDownloadTemplates);
                    return;
                }

                // After a successful import the whole collection is replaced with a freshly loaded
                // one so that new or updated system templates appear, and the custom filters are
                // cleared.
                if (BTLicensing.ImportTimetableTemplateFiles(Directory.EnumerateFiles(destinationFolder, "*.zip").ToList(), Context, true) == true)
                {
                    TimetableTemplateCollection collec = new TimetableTemplateCollection();
                    collec.Load();
                    Collection = collec;

                    ClearCustomFilters();

                    // Library names are joined one per line, e.g. libraries A and B produce "A", a
                    // newline, then "B" inside the format string.
                    string[] res = filesInfos.Select(lib => lib.Item1.Name).ToArray();
                    string message = string.Format(LicensingStrings.TxtLibraryUpdatedFiles, string.Join(Environment.NewLine, res));
                    JCMsgBox.ShowInfo(message);
                }
                else
                {
                    JCMsgBox.ShowError(LicensingStrings.ErrFailedToUpdateTemplates);
                }

                // Reached after both a successful and a failed import.
                Directory.Delete(destinationFolder, true); 
            }
            catch
            {
                // Any exception thrown during download or import is reported with the same generic
                // update error.
                JCMsgBox.ShowError(LicensingStrings.ErrFailedToUpdateTemplates);
            }
        }

        /// <summary>
        /// The template libraries the server offers (name and version, download address); null
        /// when it offers none. A derived list of other templates asks for its own library.
        /// </summary>
        protected virtual Tuple<TemplateInfo, string>[] GetTemplateUpdates()
        {
            Tuple<TemplateInfo, string>[] filesInfos;
            // The call's return value only signals success: when it is non-null the out array is
            // returned, otherwise null.
            return BTLicensing.GetTimetableTemplateLibraryURL(Context, out filesInfos) != null ? filesInfos : null;
        }

        private bool CanExecuteUpdateSysTemplatesCmd(object parameter)
        {
            // Same Modify permission that the drop target and the toggle command require.
            return Singleton<PermissionManager>.Instance.HasAccess(OBVATO.Classes.FeatureIds.ActivitiesTemplateFeature, BTFeaturePermission.Actions.Modify, Context);
        }

        private void CheckForLocalUpdates()
        {
            // An empty path or a missing folder skips the import; the true argument matches the
            // server import.
            var localPath = JCPathHelper.GetJcSrvPathFromContext(Context, JCPathHelper.c_ActivityTemplateTmp);
            if (string.IsNullOrEmpty(localPath) == false && Directory.Exists(localPath))
                BTLicensing.ImportTimetableTemplateFiles(Directory.EnumerateFiles(localPath, "*.zip").ToList(), Context, true);
        }

        /// <summary>
        /// Dropping is allowed only with Modify permission when the control is built; pivot_Drop
        /// checks the permission again when a drop happens.
        /// </summary>
        protected override FrameworkElement GetDefaultControl()
        {
            var row = base.GetDefaultControl();
            row.AllowDrop = Singleton<PermissionManager>.Instance.HasAccess(OBVATO.Classes.FeatureIds.ActivitiesTemplateFeature, BTFeaturePermission.Actions.Modify, Context);
            row.Drop += pivot_Drop;

            return row;
        }

        /// <summary>
        /// Accepts plain file paths or file-descriptor data; the latter is written to temporary
        /// files by OutlookDataObject and marks isOutlookDrop, which becomes the import's third
        /// argument.
        /// </summary>
        private void pivot_Drop(object sender, DragEventArgs e)
        {
            if (Singleton<PermissionManager>.Instance.HasAccess(OBVATO.Classes.FeatureIds.ActivitiesTemplateFeature, BTFeaturePermission.Actions.Modify, Context) == false)
                return;

            bool isOutlookDrop = false;
            var filesPath = new List<string>();
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                foreach (var item in (String[])e.Data.GetData(DataFormats.FileDrop))
                {
                    filesPath.Add(item);
                }
            }
            else if (e.Data.GetDataPresent("FileGroupDescriptor") || e.Data.GetDataPresent("FileGroupDescriptorW"))
            {
                try
                {
                    isOutlookDrop = true;
                    var data = new OutlookDataObject(e.Data);
                    foreach (var item in data.PasteToTempPath())
                    {
                        filesPath.Add(item.Item2);
                    }
                }
                catch { } //Catch if DLL not present on computer
            }
            // Runs even when no files were gathered, e.g. for an unsupported drop format or a
            // failed descriptor paste.
            BTLicensing.ImportTimetableTemplateFiles(filesPath, Context, isOutlookDrop);
        }
    }

    /// <summary>
    /// One-way: false maps to the disabled icon style and true maps to the check mark style.
    /// </summary>
    public class JCIsActiveConverter : JCBaseConverter
    {
        public JCIsActiveConverter()
        {
        }

        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return ((bool)value == false) ? (Singleton<JCCoreResource>.Instance.Dictionary["DisabledIcon"] as Style) : Singleton<JCCoreResource>.Instance.Dictionary["CheckMarkIcon"] as Style;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException("Cannot convert back!");
        }
    }

    /// <summary>
    /// One-way: a positive SystemId maps to the system label, and zero or a negative value maps to
    /// the normal label.
    /// </summary>
    public class JCIsSystemConverter : JCBaseConverter
    {
        public JCIsSystemConverter()
        {
        }

        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return ((int)value > 0) ? UIStrings.TemplateSystem : UIStrings.TemplateTypeNormal;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException("Cannot convert back!");
        }
    }
}
