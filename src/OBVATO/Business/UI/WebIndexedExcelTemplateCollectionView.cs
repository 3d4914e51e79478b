/*
 * Shows Excel templates from the server in a virtualized, filterable list that acts as a picker or
 * as a management screen, depending on CloseOnSelect. As a picker, the toolbar's accept button
 * closes the modal container with true and no edit view appears. For management, a drop-down
 * offers new, import and clone, and each of them sets NewItem. The preview pane then shows one
 * cached edit view, loaded either with the selected template or with NewItem until it is saved;
 * saving clears NewItem and refreshes the list. Deletion discards a pending NewItem or deletes the
 * selected templates on the server.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using OBVATO.Business.UI.ValriRio;
using OBVATO.Classes;
using OBVATO.Core.UI;
using OBVATO.DataContracts;
using OBVATO.Utilities;
using OBVATO.WebApi.Client;
using AlvoBex.Client;
using DataType = OBVATO.Classes.DataType;

namespace OBVATO.Business.UI
{
    public class WebIndexedExcelTemplateCollectionView : WebVirtualizedObjectCollectionView<IndexedExcelTemplateViewModel>
    {
        /// <summary>
        /// Created once by GetEditView and reused for every selection and new item, so its
        /// OnEditExcelTemplate handler is attached only once.
        /// </summary>
        private WebExcelTemplateEditView m_EditView;
        private ValriRioConfigViewModel m_Config;

        private ICommand m_AddItemCommand;
        private ICommand m_DeleteItemCommand;
        private ICommand m_CreateCopyCommand;

        ICommand m_ImportCommand;

        /// <summary>
        /// Entries of the add drop-down; replaced on each toolbar build in management mode and not
        /// set by the picker branch.
        /// </summary>
        private ObservableCollection<NamedRelayCommand> m_ExtraNewCommands;

        /// <summary>
        /// Raised when the cached edit view raises its own OnEditExcelTemplate, just before the
        /// container is closed.
        /// </summary>
        public event EventHandler OnEditExcelTemplate;

        public WebIndexedExcelTemplateCollectionView(AlvoBexClient api, ExcelTemplateListForm listForm, JCContainerManager containerManager = null)
            : base(api, listForm, containerManager)
        {
        }

        public bool ShowDialog()
        {
            JCEmptyWindow popup = new JCEmptyWindow()
            {
                JCIconPath = JCCoreResource.Instance.Dictionary["ExcelIcon"] as Style,
            };
            // Blocks until the modal window closes; the collection is detached afterwards whatever
            // the result, and the result is passed back.
            bool retVal = ContainerManager.ShowModal(popup, GetWindowTitle(), ControlView, this);

            DetachCollection();
            return retVal;
        }

        public ICommand AddItemCommand
        {
            get
            {
                if (m_AddItemCommand == null)
                {
                    m_AddItemCommand = new RelayCommand(ExecuteAddItem, CanExecuteAddItem);
                }
                return m_AddItemCommand;
            }
        }

        public ICommand DeleteItemCommand
        {
            get
            {
                if (m_DeleteItemCommand == null)
                {
                    m_DeleteItemCommand = new RelayCommand(ExecuteDeleteItem, CanExecuteDeleteItem);
                }
                return m_DeleteItemCommand;
            }
        }

        public ICommand ImportCommand
        {
            get
            {
                if (m_ImportCommand == null)
                {
                    m_ImportCommand = new RelayCommand(ExecuteImport, CanExecuteImport);
                }
                return m_ImportCommand;
            }
        }

        public ICommand CreateCopyCommand
        {
            get
            {
                if (m_CreateCopyCommand == null)
                {
                    m_CreateCopyCommand = new RelayCommand(ExecuteCreateCopy, CanExecuteCreateCopy);
                }
                return m_CreateCopyCommand;
            }
        }

        public ObservableCollection<NamedRelayCommand> ExtraNewCommands
        {
            get
            {
                return m_ExtraNewCommands;
            }
            set
            {
                if (m_ExtraNewCommands != value)
                {
                    m_ExtraNewCommands = value;
                    NotifyPropertyChanged(nameof(ExtraNewCommands));
                }
            }
        }

        /// <summary>
        /// Bindings resolve against this view through DataContext: a plain click runs
        /// AddItemCommand, while the drop part lists ExtraNewCommands, whose change notification
        /// lets a rebuilt list reach the button.
        /// </summary>
        private FrameworkElement GetAddCommandButton()
        {

            var menu = new JCDropDownButton();
            menu.SetBinding(JCDropDownButton.CommandProperty, new Binding(nameof(AddItemCommand)));
            menu.SetBinding(JCDropDownButton.CommandListProperty, new Binding(nameof(ExtraNewCommands)));
            menu.SetValue(FrameworkElement.ToolTipProperty, UIStrings.ToolTipAddRecord);
            menu.SetResourceReference(JCDropDownButton.ButtonStyleProperty, "AddButton");
            menu.SetResourceReference(JCDropDownButton.DropButtonStyleProperty, "DropDownButton");
            menu.SetResourceReference(JCDropDownButton.BackgroundProperty, "ToolbarBackground");
            menu.SetValue(JCDropDownButton.BorderThicknessProperty, new Thickness(0));
            menu.DataContext = this;
            return menu;
        }

        protected override System.Collections.IList CreateCollection()
        {
            return new VirtualizedWebIndexedExcelTemplateCollection(API as AlvoBexClient, ExcelTemplateListForm);
        }

        protected override ObservableItemCollection<FilterViewModel> CreateFilters()
        {
            return new ObservableItemCollection<FilterViewModel>(ATList.GetFilters(API, "api/excel-template/filters", ExcelTemplateListForm));
        }

        protected override int GetVirtualObjectId(IndexedExcelTemplateViewModel virtualObject)
        {
            return virtualObject.Id;
        }

        /// <summary>
        /// Opening an item only closes the container with true, and only in picker mode with a
        /// selection; otherwise it does nothing.
        /// </summary>
        protected override void ExecuteOpenItem(object parameter)
        {
            if (CloseOnSelect && SelectedItems.Any())
            {
                ContainerManager.CloseContainer(true);
            }
        }

        protected override void UpdatePreviewControl()
        {
            // The preview pane doubles as the editor, so this runs the NewItem-or-selection choice
            // made in GetEditControl.
            SelectedItemPreviewControl = GetEditControl();
        }

        protected override void BuildColumnDefinitions()
        {
            // Both columns are read-only and sortable; the description column is 300 wide and
            // passed through a flattening converter.
            ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.TxtName, "Data.Name", false, false, null, null) { IsReadOnly = true, IsSortable = true });
            ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.TxtDescription, "Data.Description", false, false, null, null) { Width = 300, IsReadOnly = true, IsSortable = true, Converter = new JCFlattenStringConverter() });
        }

        protected override void BuildToolBar()
        {
            base.BuildToolBar();

            if (CloseOnSelect)
            {
                RightToolbarItems.Add(new JCStandardToolbarItemModel(JCCoreResource.Instance.Dictionary["ToolbarOkIconButton"] as Style, OpenItemCommand, UIStrings.TxtAcceptSelect));
            }
            else
            {
                // A new collection is assigned on each build so the setter raises the change
                // notification the drop-down binds to; its first entry repeats the plain add
                // command.
                ExtraNewCommands = new ObservableCollection<NamedRelayCommand>();
                ExtraNewCommands.Add(new NamedRelayCommand(JDUIStrings.MenuNewTemplate, AddItemCommand));
                ExtraNewCommands.Add(new NamedRelayCommand(JDUIStrings.MenuImportTemplate, ImportCommand));
                ExtraNewCommands.Add(new NamedRelayCommand(JDUIStrings.MenuClone, CreateCopyCommand));

                RightToolbarItems.Add(new JCStandardToolbarItemModel(GetAddCommandButton()));
                RightToolbarItems.Add(new JCStandardToolbarItemModel(JCCoreResource.Instance.Dictionary["DeleteButton"] as Style,
                    DeleteItemCommand, UIStrings.RemoveItemCommand));
            }

        }

        /// <summary>
        /// Null when ListForm is some other type, and that null is what the collection and the
        /// filters then receive.
        /// </summary>
        private ExcelTemplateListForm ExcelTemplateListForm
        {
            get { return ListForm as ExcelTemplateListForm; }
        }

        private string GetWindowTitle()
        {
            if (CloseOnSelect)
            {
                return JDUIStrings.SelectExcelTemplate;
            }

            return JDUIStrings.TxtManageExcelTemplate;
        }

        private FrameworkElement GetEditControl()
        {
            // A pending NewItem takes priority over the selection; with no NewItem, an existing
            // template is loaded by Id only outside picker mode, and otherwise null leaves the
            // preview empty.
            if (NewItem == null)
            {
                var template = GetSelectedVirtualObject();
                if (template != null && !CloseOnSelect)
                {
                    var editView = GetEditView();
                    editView.LoadData(template.Id);
                    return editView.ControlView;
                }
            }
            else
            {
                // A NewItem that is not an ExcelTemplateViewModel gives no editor and falls
                // through to null.
                var newItem = NewItem as ExcelTemplateViewModel;
                if (newItem != null)
                {
                    var editView = GetEditView();
                    editView.NewData(newItem);
                    // The handler is removed again in onNewDataSaved or when the pending item is
                    // deleted.
                    editView.OnDataSaved += onNewDataSaved;
                    return editView.ControlView;
                }

            }

            return null;
        }

        void onNewDataSaved(object sender, EventArgs e)
        {

            var edit = sender as WebExcelTemplateEditView;
            if (edit != null)
            {
                edit.OnDataSaved -= onNewDataSaved;
            }

            // Clearing NewItem re-enables add, import and clone through their CanExecute checks;
            // UpdateFilter is then called to refresh the list.
            NewItem = null;
            UpdateFilter();
        }

        private WebExcelTemplateEditView GetEditView()
        {
            if (m_EditView == null)
            {
                m_EditView = new WebExcelTemplateEditView(API as AlvoBexClient);
                m_EditView.OnEditExcelTemplate += editView_OnEditExcelTemplate;
            }
            return m_EditView;
        }

        void editView_OnEditExcelTemplate(object sender, EventArgs e)
        {
            if (OnEditExcelTemplate != null)
            {
                OnEditExcelTemplate(this, null);
            }

            // The container closes with true whether or not anyone handled the event; the event is
            // raised with null arguments.
            ContainerManager.CloseContainer(true);
        }

        private bool CanExecuteAddItem(object param)
        {
            // Only one new template can be pending at a time; import and clone share this check.
            return NewItem == null;
        }

        private void ExecuteAddItem(object param)
        {
            NewItem = new ExcelTemplateViewModel()
            {
                DataType = (int)DataType.ExcelTemplate,
            };
        }

        private bool CanExecuteDeleteItem(object param)
        {
            return (SelectedItems != null && SelectedItems.Any()) || NewItem != null;
        }

        private void ExecuteDeleteItem(object param)
        {
            // A pending new item wins over the selection: only it is discarded, and nothing is
            // deleted on the server. If it is not a ContentBaseViewModel, nothing happens at all.
            if (NewItem != null)
            {
                if (NewItem is ContentBaseViewModel)
                {
                    GetEditView().OnDataSaved -= onNewDataSaved;
                    NewItem = null;
                }
            }
            else if (SelectedItems != null && SelectedItems.Any())
            {
                // Each selected id is deleted with its own server call, and the list is refreshed
                // once after the loop.
                foreach (int id in GetSelectedIds())
                {
                    ATExcelTemplate.DeleteTemplate(API as AlvoBexClient, id);
                }

                UpdateFilter();
            }
        }

        private void ExecuteCreateCopy(object param)
        {
            if (SelectedItem != null)
            {
                int id = GetSelectedId();
                // The full template is fetched from the server by the selected id and copied; a
                // null result leaves NewItem unchanged.
                ExcelTemplateViewModel template = ATExcelTemplate.GetTemplate(API as AlvoBexClient, id);
                if (template != null)
                {
                    ExcelTemplateViewModel copy = template.Copy();
                    // The copy's name is formatted through the TxtCopyOf string, with the original
                    // name as its argument.
                    copy.Name = string.Format(UIStrings.TxtCopyOf, copy.Name);
                    NewItem = copy;
                }
            }
        }

        private bool CanExecuteCreateCopy(object param)
        {
            return SelectedItem != null && CanExecuteAddItem(param);
        }
        private void ExecuteImport(object param)
        {
            var dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.Multiselect = true;
            dlg.Title = JDUIStrings.MenuImportTemplate;
            dlg.Filter = JDUIStrings.ImportTemplateXLTFilter;

            // Multiple selection is allowed, but only FileName, the first selected file, is read,
            // so each import builds one template. For a path ending in Budget.xltx, the new
            // template is named Budget.
            if (dlg.ShowDialog() == true)
            {
                string fileName = dlg.FileName;

                ExcelTemplateViewModel newVm = new ExcelTemplateViewModel();
                newVm.Name = Path.GetFileNameWithoutExtension(fileName);
                newVm.FilePath = fileName;
                newVm.DataType = (int)DataType.ExcelTemplate;
                NewItem = newVm;
            }
        }

        private bool CanExecuteImport(object param)
        {
            return CanExecuteAddItem(param);
        }
    }
}
