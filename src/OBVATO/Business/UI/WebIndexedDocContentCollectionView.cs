/*
 * Presents a server-backed, virtualized list of document content items (blocks, texts, papers,
 * templates, emails, chains). Users can preview, add, import, copy or delete items, or pick one
 * when CloseOnSelect is set. DoInitialize reads the current user's rights before the base class
 * loads the list, and a user without read rights gets an error and the container closes. A pending
 * unsaved item is held in NewItem. While NewItem is set, adding and copying are disabled, and the
 * preview shows that item's form. Saving the item clears NewItem and reloads the list. Each
 * content type has one cached edit view, and its edit and fuse events close the container with a
 * true result.
 */
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Utilities;
using OBVATO.WebApi.Client;
using JCBusinessClientUI.Strings;
using AlvoBex.Client;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace OBVATO.Business.UI
{
    public class WebIndexedDocContentCollectionView : WebVirtualizedObjectCollectionView<IndexedDocContentViewModel>
    {
        /// <summary>
        /// Holds one edit view per content type, created by GetEditView on first use and reused
        /// after that, so its edit and fuse handlers are attached only once.
        /// </summary>
        private Dictionary<ContentType, ValriRio.WebDocBaseEditView> m_EditViews = new Dictionary<ContentType, ValriRio.WebDocBaseEditView>();
        /// <summary>
        /// Recomputed in NotifyPropertyChanged whenever SelectedItem or NewItem changes;
        /// CanExecuteCreateCopy only reads this cached value.
        /// </summary>
        private bool m_CanExecuteCreateCopy;
        /// <summary>
        /// Set in DoInitialize only when the user may read, and passed to every edit view that
        /// CreateEditView builds.
        /// </summary>
        private ValriRioConfigViewModel m_Config;
        private ICommand m_AddItemCommand;
        private ICommand m_DeleteItemCommand;
        private ICommand m_ImportCommand;
        private ICommand m_CreateCopyCommand;
        private ObservableCollection<NamedRelayCommand> m_ExtraNewCommands;
        /// <summary>
        /// These rights stay false until DoInitialize sets them. They make the preview read-only
        /// and gate the add, import and delete commands.
        /// </summary>
        private bool m_CanRead;
        private bool m_CanEdit;
        private bool m_CanAdd;
        private bool m_CanDelete;

        /// <summary>
        /// Raised with null event args just before the container closes because an edit view
        /// reported OnEditWebDoc.
        /// </summary>
        public event EventHandler OnEditWebDoc;

        public WebIndexedDocContentCollectionView(AlvoBexClient api, DocContentListForm listForm, JCContainerManager containerManager = null)
            : base(api, listForm, containerManager)
        {
            // The list starts in the active view; DoToggleFilterActive copies
            // the chosen view type into the list form for later queries.
            ActiveViewType = ActiveViewType.Active;
        }

        /// <summary>
        /// DetachCollection runs after the modal window returns, whatever the result, and the
        /// method returns ShowModal's result unchanged.
        /// </summary>
        public bool ShowDialog()
        {
            JCEmptyWindow window = new JCEmptyWindow();
            window.JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["ValriRioumentIcon"] as Style;
            bool retVal = ContainerManager.ShowModal(window, GetWindowTitle(), ControlView, this);
            DetachCollection();
            return retVal;
        }

        #region Commands
        /// <summary>
        /// Each command is created once on first access and cached, so bindings and toolbar items
        /// share the same instance.
        /// </summary>
        public ICommand AddItemCommand
        {
            get
            {
                if (m_AddItemCommand == null)
                {
                    // The parameter is passed straight through; ExecuteAddItem builds an item only
                    // when the parameter is a ContentType.
                    m_AddItemCommand = new RelayCommand(param => this.ExecuteAddItem(param), param => this.CanExecuteAddItem(param));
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
                    m_DeleteItemCommand = new RelayCommand(param => this.ExecuteDeleteItem(param), param => this.CanExecuteDeleteItem(param));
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
                    m_ImportCommand = new RelayCommand(param => this.ExecuteImport(param), param => this.CanExecuteImport(param));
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
                    m_CreateCopyCommand = new RelayCommand(param => this.ExecuteCreateCopy(param), param => this.CanExecuteCreateCopy(param));
                }
                return m_CreateCopyCommand;
            }
        }
        #endregion
        /// <summary>
        /// Filled only by BuildToolBar outside select mode; the add drop-down binds its menu list
        /// to this property by name.
        /// </summary>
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
                    NotifyPropertyChanged("ExtraNewCommands");
                }
            }
        }
        #region Abstract methods
        protected override void DoInitialize(VirtualizedDatacontractCollection<IndexedDocContentViewModel> virtualizedObjects, string selectedFilters, string searchString)
        {
            // Rights are read before anything else, so the config load and the base list load run
            // only for a user with read rights.
            var alvoBex = API as AlvoBexClient;
            CurrentUserInfoViewModel userInfo = alvoBex.CurrentUserInfo;
            if (userInfo != null && userInfo.Rights != null)
            {
                RightsViewModel rights = userInfo.Rights;
                // Each right needs its section present and the CRUD flag set; when user info
                // or rights are missing, all four stay false and the screen closes as not allowed.
                m_CanRead = rights.ReadRights != null && rights.ReadRights.ValriRioFeatureRights.HasFlag(ValriRioFeatureRights.ValriRioCRUDFeature);
                m_CanEdit = rights.WriteRights != null && rights.WriteRights.ValriRioFeatureRights.HasFlag(ValriRioFeatureRights.ValriRioCRUDFeature);
                m_CanAdd = rights.AddRights != null && rights.AddRights.ValriRioFeatureRights.HasFlag(ValriRioFeatureRights.ValriRioCRUDFeature);
                m_CanDelete = rights.DeleteRights != null && rights.DeleteRights.ValriRioFeatureRights.HasFlag(ValriRioFeatureRights.ValriRioCRUDFeature);
            }
            if (m_CanRead)
            {
                m_Config = ATDocGenerator.GetConfig(alvoBex);
                base.DoInitialize(virtualizedObjects, selectedFilters, searchString);
            }
            else
            {
                // The error box and the close with a false result are both queued through
                // JCUIDispatcher.ExecuteUI, in that order.
                JCUIDispatcher.ExecuteUI(() =>
                {
                    JCMsgBox.ShowError(CoreStringsHelper.GetStatusString(Status.NotAllow), UIStrings.ErrorCaption, null);
                    ContainerManager.CloseContainer(false);
                });
            }
        }

        protected override IList CreateCollection()
        {
            // The collection gets the same list form object that DoToggleFilterActive writes the
            // view type into.
            return new VirtualizedWebIndexedDocContentCollection(API as AlvoBexClient, DocContentListForm);
        }

        protected override ObservableItemCollection<FilterViewModel> CreateFilters()
        {
            // Filter choices come from the api/templates/filters endpoint, requested with the
            // current list form.
            return new ObservableItemCollection<FilterViewModel>(ATList.GetFilters(API, "api/templates/filters", DocContentListForm));
        }

        /// <summary>
        /// The view model's Id is the key that GetSelectedId and GetSelectedIds return for
        /// deletion, copying and preview loading.
        /// </summary>
        protected override int GetVirtualObjectId(IndexedDocContentViewModel virtualObject)
        {
            return virtualObject.Id;
        }

        /// <summary>
        /// Acts only in select mode and only when something is selected; it closes with a true
        /// result and leaves the selection in place for the caller. Otherwise opening does nothing.
        /// </summary>
        protected override void ExecuteOpenItem(object parameter)
        {
            if (CloseOnSelect && SelectedItems.Any())
            {
                ContainerManager.CloseContainer(true);
            }
        }

        /// <summary>
        /// The preview is the edit form for a pending NewItem, the selected item's edit view
        /// outside select mode, or null.
        /// </summary>
        protected override void UpdatePreviewControl()
        {
            SelectedItemPreviewControl = GetEditControl();
        }

        protected override void BuildColumnDefinitions()
        {
            // Columns bind to Data.* paths on each row and are all read-only and sortable.
            ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.TxtName, "Data.Name")
            {
                IsReadOnly = true,
                IsSortable = true
            });
            // Description is given a fixed width of 300 and passed through
            // JCFlattenStringConverter; the type column goes through JCEnumConverter.
            ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.TxtDescription, "Data.Description")
            {
                Width = 300,
                IsReadOnly = true,
                IsSortable = true,
                Converter = new JCFlattenStringConverter()
            });
            ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.TxtType, "Data.ElemType")
            {
                IsReadOnly = true,
                IsSortable = true,
                Converter = new JCEnumConverter()
            });
        }

        protected override void BuildToolBar()
        {
            base.BuildToolBar();

            // The active/inactive toggle is always added; UpdateShowFilterActiveButton decides
            // whether it is visible.
            LeftToolbarItems.Add(new JCStandardToolbarItemModel(GetFilterActiveCommandButton(), null));
            // Select mode gets only an OK button wired to OpenItemCommand. Manage mode gets the
            // add drop-down and the delete button.
            if (CloseOnSelect)
            {
                RightToolbarItems.Add(new JCStandardToolbarItemModel(Singleton<JCCoreResource>.Instance.Dictionary["ToolbarOkIconButton"] as Style, OpenItemCommand, UIStrings.TxtAcceptSelect));
            }
            else
            {
                // Each entry passes a fixed ContentType, so ExecuteAddItem always receives a type
                // from here. Group has no entry, although CreateEditView supports it. Import and
                // copy reuse the cached commands.
                ExtraNewCommands = new ObservableCollection<NamedRelayCommand>();
                ExtraNewCommands.Add(new NamedRelayCommand(JDUIStrings.MenuNewBloc, (x) => ExecuteAddItem(ContentType.Doc), (x) => CanExecuteAddItem(ContentType.Doc)));
                ExtraNewCommands.Add(new NamedRelayCommand(JDUIStrings.MenuNewText, (x) => ExecuteAddItem(ContentType.Text), (x) => CanExecuteAddItem(ContentType.Text)));
                ExtraNewCommands.Add(new NamedRelayCommand(JDUIStrings.MenuNewPaper, (x) => ExecuteAddItem(ContentType.Paper), (x) => CanExecuteAddItem(ContentType.Paper)));
                ExtraNewCommands.Add(new NamedRelayCommand(JDUIStrings.MenuNewTemplate, (x) => ExecuteAddItem(ContentType.Template), (x) => CanExecuteAddItem(ContentType.Template)));
                ExtraNewCommands.Add(new NamedRelayCommand(JDUIStrings.MenuNewEmail, (x) => ExecuteAddItem(ContentType.Email), (x) => CanExecuteAddItem(ContentType.Email)));
                ExtraNewCommands.Add(new NamedRelayCommand(JDUIStrings.MenuNewChain, (x) => ExecuteAddItem(ContentType.Chain), (x) => CanExecuteAddItem(ContentType.Chain)));
                ExtraNewCommands.Add(new NamedRelayCommand(JDUIStrings.MenuImportTemplate, this.ImportCommand));
                ExtraNewCommands.Add(new NamedRelayCommand(JDUIStrings.MenuClone, this.CreateCopyCommand));
                RightToolbarItems.Add(new JCStandardToolbarItemModel(GetAddCommandButton(), null));
                RightToolbarItems.Add(new JCStandardToolbarItemModel(Singleton<JCCoreResource>.Instance.Dictionary["DeleteButton"] as Style, DeleteItemCommand, UIStrings.RemoveItemCommand));
            }
        }

        protected override void DoToggleFilterActive()
        {
            // The view type is only copied onto the list form here, and later list queries read it
            // from there.
            DocContentListForm.ActiveViewType = ActiveViewType;
        }

        protected override void OnCollectionRefreshed()
        {
            // The work is throttled and runs under m_TaskSync. IsLoading is raised around the
            // real-count read and the extra count request that UpdateShowFilterActiveButton sends.
            m_OnCollectionRefreshedThrottler.Queue(() =>
            {
                lock (m_TaskSync)
                {
                    IsLoading++;
                    if (VirtualizedObjects != null)
                    {
                        RealCount = VirtualizedObjects.GetRealCount();
                    }
                    UpdateShowFilterActiveButton();
                    IsLoading--;
                }
            });
        }

        public override void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            if (propertyName == "SelectedItem" || propertyName == "NewItem")
            {
                var selectedTemplate = GetSelectedVirtualObject();
                // Example: a selected Text item with no pending NewItem gives true. After
                // ExecuteAddItem sets NewItem, or when a Chain is selected, it gives false.
                m_CanExecuteCreateCopy = NewItem == null && selectedTemplate != null && selectedTemplate.ElemType != ContentType.Chain;
            }
            base.NotifyPropertyChanged(propertyName);
        }

        #endregion

        private void UpdateShowFilterActiveButton()
        {
            // Counts the whole list (active and inactive) with no text or column filters, so the
            // toggle button shows only when that wider view has any templates at all.
            JObject obj = JObject.FromObject(DocContentListForm);
            // Only the JObject copy is changed, so the list form itself keeps its view type and
            // filters.
            obj["activeViewType"] = ActiveViewType.All.ToString();
            obj["filter"] = null;
            obj["filters"] = null;
            var count = ATList.GetListCount(API, "api/templates/list", obj);
            if (count > 0)
            {
                ToggleFilterActiveVisible = Visibility.Visible;
            }
            else
            {
                ToggleFilterActiveVisible = Visibility.Collapsed;
            }
        }

        private DocContentListForm DocContentListForm
        {
            get
            {
                // Evaluates to null when ListForm is not a DocContentListForm.
                return this.ListForm as DocContentListForm;
            }
        }

        private string GetWindowTitle()
        {
            if (CloseOnSelect)
            {
                return BUIStrings.SelectDocContent;
            }
            return JDUIStrings.TxtManageTemplate;
        }

        private FrameworkElement GetEditControl()
        {
            FrameworkElement control = null;
            // A pending new item takes precedence over the selection in the preview.
            if (NewItem == null)
            {
                var selectedTemplate = GetSelectedVirtualObject();
                if (selectedTemplate != null && !CloseOnSelect)
                {
                    var editView = GetEditView(selectedTemplate.ElemType);
                    // The cached view is reloaded from the server by Id every time the selection
                    // changes, and it is read-only without the edit right.
                    editView.ReadOnly = !m_CanEdit;
                    editView.LoadData(selectedTemplate.Id);
                    control = editView.ControlView;
                }
            }
            else
            {
                // A NewItem that is not a ContentBaseViewModel leaves the preview empty.
                ContentBaseViewModel newTemplate = NewItem as ContentBaseViewModel;
                if (newTemplate != null)
                {
                    var editView = GetEditView(newTemplate.ElemType);
                    editView.NewData(newTemplate);
                    // This subscription is removed either in onNewDataSaved after a save, or in
                    // ExecuteDeleteItem when the pending item is discarded.
                    editView.OnDataSaved += onNewDataSaved;
                    control = editView.ControlView;
                }
            }
            return control;
        }

        /// <summary>
        /// Unhooks itself from the saving view, clears NewItem (which re-enables add and copy), and
        /// reloads the list through UpdateFilter.
        /// </summary>
        private void onNewDataSaved(object sender, EventArgs e)
        {
            var editView = sender as ValriRio.WebDocBaseEditView;
            if (editView != null)
            {
                editView.OnDataSaved -= onNewDataSaved;
            }
            this.NewItem = null;
            UpdateFilter();
        }

        /// <summary>
        /// The key is the content type, so items of the same type share one view and its loaded
        /// data.
        /// </summary>
        private ValriRio.WebDocBaseEditView GetEditView(ContentType type)
        {
            ValriRio.WebDocBaseEditView editView = null;
            if (!m_EditViews.TryGetValue(type, out editView))
            {
                editView = CreateEditView(type);
                editView.OnEditWebDoc += editView_OnEditWebDoc;
                editView.OnFuseWebDoc += editView_OnFuseWebDoc;
                m_EditViews[type] = editView;
            }
            return editView;
        }

        /// <summary>
        /// Fuse closes the container with a true result without raising OnEditWebDoc.
        /// </summary>
        private void editView_OnFuseWebDoc(object sender, EventArgs e)
        {
            this.ContainerManager.CloseContainer(true);
        }

        /// <summary>
        /// Subscribers to OnEditWebDoc run before the container closes.
        /// </summary>
        private void editView_OnEditWebDoc(object sender, EventArgs e)
        {
            if (OnEditWebDoc != null)
                OnEditWebDoc(this, null);

            this.ContainerManager.CloseContainer(true);
        }

        /// <summary>
        /// Every view receives the client and the config loaded in DoInitialize; any type not
        /// listed here yields null.
        /// </summary>
        private ValriRio.WebDocBaseEditView CreateEditView(ContentType type)
        {
            var alvoBex = API as AlvoBexClient;
            switch (type)
            {
                case ContentType.Chain:
                    return new ValriRio.WebDocChainEditView(alvoBex, m_Config);
                case ContentType.Doc:
                    return new ValriRio.WebDocDocEditView(alvoBex, m_Config);
                case ContentType.Email:
                    return new ValriRio.WebDocEmailEditView(alvoBex, m_Config);
                case ContentType.Group:
                    return new ValriRio.WebDocGroupEditView(alvoBex, m_Config);
                case ContentType.Paper:
                    return new ValriRio.WebDocPaperEditView(alvoBex, m_Config);
                case ContentType.Template:
                    return new ValriRio.WebDocTemplateEditView(alvoBex, m_Config);
                case ContentType.Text:
                    return new ValriRio.WebDocTextEditView(alvoBex, m_Config);
                default:
                    return null;
            }
        }

        private bool CanExecuteAddItem(object param)
        {
            // Only one pending new item is allowed at a time.
            return m_CanAdd && NewItem == null;
        }

        private void ExecuteAddItem(object param)
        {
            // A parameter that is not a ContentType, such as the drop-down's main button passing
            // null, gives a null type. NewItem then becomes null and any pending item is dropped.
            ContentType? type = param as ContentType?;
            ContentBaseViewModel template = null;
            if (type != null)
            {
                template = ContentBaseViewModel.Create(type.Value);
                template.Name = JDUIStrings.TxtContentDefaultName;
            }
            NewItem = template;
        }

        private bool CanExecuteDeleteItem(object param)
        {
            // Enabled with the delete right and either a selection or a pending new item.
            return m_CanDelete && ((SelectedItems != null && SelectedItems.Any()) || NewItem != null);
        }

        private void ExecuteDeleteItem(object param)
        {
            // A pending item is discarded locally without a server call. Only when none is pending
            // are the selected items deleted, one server call per id, followed by a list reload.
            if (NewItem != null)
            {
                ContentBaseViewModel contentBase = NewItem as ContentBaseViewModel;
                if (contentBase != null)
                {
                    var editView = GetEditView(contentBase.ElemType);
                    editView.OnDataSaved -= onNewDataSaved;
                    NewItem = null;
                }
            }
            else if (SelectedItems != null && SelectedItems.Any())
            {
                var selectedIds = GetSelectedIds();
                foreach (int id in selectedIds)
                {
                    ATDocGenerator.DeleteTemplate(API as AlvoBexClient, id);
                }
                UpdateFilter();
            }
        }

        private void ExecuteImport(object param)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Multiselect = true;
            dlg.Title = JDUIStrings.MenuImportTemplate;
            dlg.Filter = JDUIStrings.ImportTemplateFilter;
            if (dlg.ShowDialog() == true)
            {
                string fileName = dlg.FileName;
                ContentTemplateViewModel template = new ContentTemplateViewModel();
                // The name comes from the file name without its extension, for example Offer.docx
                // becomes Offer; the full path is kept on the template.
                template.Name = Path.GetFileNameWithoutExtension(fileName);
                template.IsUserImported = true;
                template.Path = fileName;
                this.NewItem = template;
            }
        }

        private bool CanExecuteImport(object param)
        {
            return m_CanAdd;
        }

        /// <summary>
        /// The full template is fetched by the selected id and copied. The copy is renamed with the
        /// TxtCopyOf format and becomes NewItem, so it is edited and saved like any new item.
        /// Nothing happens when the fetch returns null.
        /// </summary>
        private void ExecuteCreateCopy(object param)
        {
            if (SelectedItem != null)
            {
                int templateId = GetSelectedId();
                var template = ATDocGenerator.GetTemplate(API as AlvoBexClient, templateId);
                if (template != null)
                {
                    var newTemplate = template.Copy();
                    newTemplate.Name = string.Format(UIStrings.TxtCopyOf, newTemplate.Name);
                    this.NewItem = newTemplate;
                }
            }
        }

        private bool CanExecuteCreateCopy(object param)
        {
            return m_CanExecuteCreateCopy;
        }

        private FrameworkElement GetAddCommandButton()
        {
            JCDropDownButton dropDownButton = new JCDropDownButton();
            // The main button binds to AddItemCommand, which carries no content type. The
            // drop-down list binds to ExtraNewCommands, and both bindings resolve because
            // DataContext is set to this view.
            Binding bindingCommand = new Binding("AddItemCommand");
            dropDownButton.SetBinding(JCDropDownButton.CommandProperty, bindingCommand);
            Binding bindingExtracommands = new Binding("ExtraNewCommands");
            dropDownButton.SetBinding(JCDropDownButton.CommandListProperty, bindingExtracommands);
            dropDownButton.SetValue(FrameworkElement.ToolTipProperty, UIStrings.ToolTipAddRecord);
            dropDownButton.SetResourceReference(JCDropDownButton.ButtonStyleProperty, "AddButton");
            dropDownButton.SetResourceReference(JCDropDownButton.DropButtonStyleProperty, "DropDownButton");
            dropDownButton.SetResourceReference(System.Windows.Controls.Control.BackgroundProperty, "ToolbarBackground");
            dropDownButton.SetValue(System.Windows.Controls.Control.BorderThicknessProperty, new Thickness(0));
            dropDownButton.DataContext = this;
            return dropDownButton;
        }
    }
}
