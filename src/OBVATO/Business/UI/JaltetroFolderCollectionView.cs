/*
 * A WPF tree view model for managing folders. It loads top-level folders with criteria that
 * compare the Record and Image attributes with Equals against null, then builds each folder's
 * child views recursively. It offers toolbar commands to add subfolders or roots, delete, save and
 * cancel, each gated by a permission level on one feature. CreateRootsAsync fills the tree on a
 * background task and then refreshes the filters. A preview control is created lazily and reused
 * to focus its text box after a folder is created.
 */
using OBVATO.Business.Model;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.UI;
using OBVATO.Core.UI.Model.Filters;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using OBVATO.Core;
using OBVATO.Classes;

namespace OBVATO.Business.UI
{
    public class JaltetroFolderCollectionView : JCTreeviewModel, IJCToolbarMenu
    {
        /// <summary>
        /// Roots are not loaded here; CreateRootsAsync fills them. Classification filters are
        /// registered before any data exists.
        /// </summary>
        public JaltetroFolderCollectionView(Context context)
        {
            Context = context;
            BuildCustomFilters();
            // Sorts the top-level view by each item's Folder.Name property path, ascending.
            RootsView.SortDescriptions.Add(new System.ComponentModel.SortDescription("Folder.Name", System.ComponentModel.ListSortDirection.Ascending));
        }

        public bool ShowDialog()
        {
            JCEmptyWindow window = new JCEmptyWindow()
            {
                JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["FolderDirectoriesIcon"] as Style
            };

            // Shows this model modally inside the empty window, with the default control as
            // content, and returns the dialog's result.
            return ContainerManager.ShowModal(window, BUIStrings.JaltetroFolderManager, ControlView, this);
        }

        public async void CreateRootsAsync()
        {
            // The flag stays set for the whole background load, and the command requery runs only
            // after it clears, so button states are re-evaluated against the finished tree.
            IsComputingFilter = true;
            await Task.Factory.StartNew(() => { CreateRoots(); });
            IsComputingFilter = false;
            CommandManager.InvalidateRequerySuggested();
        }

        private void CreateRoots()
        {
            // Clearing first means a repeated call rebuilds the tree instead of appending
            // duplicate roots.
            Roots.Clear();
            JaltetroFolderCollection jaltetroFolderCollection = new JaltetroFolderCollection(Context);
            Criteria criteria = new Criteria();
            criteria.Add(new Criterion(JaltetroEntity.JaltetroFolder, JaltetroFolderAttributes.Record, null, Criterion.Operators.Equals, null));
            criteria.Add(new Criterion(JaltetroEntity.JaltetroFolder, JaltetroFolderAttributes.Image, null, Criterion.Operators.Equals, null));
            // Only folders matching both null criteria become roots, and each root's subtree is
            // built before the next root is added.
            jaltetroFolderCollection.Load(criteria);
            foreach (var folder in jaltetroFolderCollection)
            {
                JaltetroFolderView folderModel = new JaltetroFolderView(folder);
                Roots.Add(folderModel);
                CreateChildren(folderModel);
            }
            // Filters are updated once, after the whole tree exists, so they see every node.
            UpdateFilters();
        }

        private void CreateChildren(JaltetroFolderView item)
        {

            // The children are cast to JaltetroFolderCollection, and change tracking on that
            // collection is stopped before its views are built.
            JaltetroFolderCollection collection = item.Folder.Children as JaltetroFolderCollection;
            collection.Tracker.Stop();
            // Clearing makes a rebuild of an existing node replace its children rather than add to
            // them.
            item.Children.Clear();
            foreach (var folder in collection)
            {
                // A failure while building one child skips that child and its whole subtree, and
                // the loop continues with its siblings. A view is added to its parent only after
                // its own subtree is complete.
                try
                {
                    JaltetroFolderView jaltetroFolderModel = new JaltetroFolderView(folder, item);
                    jaltetroFolderModel.Root = this;
                    CreateChildren(jaltetroFolderModel);
                    item.Children.Add(jaltetroFolderModel);
                }
                catch
                { }
            }
        }

        /// <summary>
        /// Stays null until the RightToolbarItems getter first runs. The add drop-down button binds
        /// to it by name.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<NamedRelayCommand> ExtraNewCommands { get; set; }

        public override FrameworkElement SelectedItemPreviewControl
        {
            get
            {
                // Created once and kept, because FocusPreview reads this field to find the name
                // text box.
                if (m_SelectedItemPreviewControl == null)
                {
                    m_SelectedItemPreviewControl = new JaltetroFolderPreviewControl() { DataContext = this };
                }
                return m_SelectedItemPreviewControl;
            }
        }

        public bool IsModeConsultationOnly
        {
            get
            {
                // Returns true when the user lacks level 1 access on the folder manager feature.
                return !Singleton<PermissionManager>.Instance.HasAccess(FeatureIds.DocumentDirManagerFeature, 1, Context);
            }
        }

        #region IJCToolbarMenu Members

        private ObservableCollection<IJCExecutableItem> m_LeftToolbarItems;
        public ObservableCollection<IJCExecutableItem> LeftToolbarItems
        {
            get
            {
                if (m_LeftToolbarItems == null)
                {
                    m_LeftToolbarItems = new ObservableCollection<IJCExecutableItem>();
                    // Pairs the refresh button style with ClearFiltersCommand.
                    m_LeftToolbarItems.Add(new JCStandardToolbarItemModel(Singleton<JCCoreResource>.Instance.Dictionary["RefreshButton"] as Style, ClearFiltersCommand, OBVATO.Core.UI.UIStrings.ResetFilters));
                }
                return m_LeftToolbarItems;
            }
        }

        private ObservableCollection<IJCExecutableItem> m_RightToolbarItems;
        public ObservableCollection<IJCExecutableItem> RightToolbarItems
        {
            get
            {
                if (m_RightToolbarItems == null)
                {
                    m_RightToolbarItems = new ObservableCollection<IJCExecutableItem>();

                    // The two entries pass "Item" and "Root" to the add command, which
                    // ExecuteAddItemCommand uses to choose between a subfolder and a root.
                    ExtraNewCommands = new ObservableCollection<NamedRelayCommand>();
                    ExtraNewCommands.Add(new NamedRelayCommand(BUIStrings.JaltetroFolderNewSubfolder, x => ExecuteAddItemCommand("Item"), x => CanExecuteAddItemCommand("Item"), 0, 1));
                    ExtraNewCommands.Add(new NamedRelayCommand(BUIStrings.JaltetroFolderNewRoot, x => ExecuteAddItemCommand("Root"), x => CanExecuteAddItemCommand("Root"), 0, 1));
                    // The drop-down button carries its own command bindings, so no separate
                    // command is passed here.
                    RightToolbarItems.Add(new JCStandardToolbarItemModel(GetAddCommandButton(), null));

                    RightToolbarItems.Add(new JCStandardToolbarItemModel(Singleton<JCCoreResource>.Instance.Dictionary["DeleteButton"] as Style, DeleteItemCommand, OBVATO.Core.UI.UIStrings.ToolTipDelete));
                }
                return m_RightToolbarItems;
            }
        }

        protected override FrameworkElement GetDefaultControl()
        {
            return new JaltetroFolderCollectionControl() { DataContext = this };
        }

        protected override bool CanExecuteAddItemCommand(object parameter)
        {
            // Adding needs level 3 access, plus either no selection or a selected folder view with
            // no unsaved changes. A selected item of any other type disables adding.
            return Singleton<PermissionManager>.Instance.HasAccess(FeatureIds.DocumentDirManagerFeature, 3, Context) && ((SelectedItem == null)
                || (SelectedItem is JaltetroFolderView
                && !(SelectedItem as JaltetroFolderView).IsDirty));
        }

        protected override void ExecuteAddItemCommand(object parameter)
        {
            // With a selection and a parameter of null or "Item", a subfolder is created. For
            // example, "Root" with a selection, or any parameter with no selection, creates a root
            // instead.
            if (SelectedItem != null && (parameter == null || parameter.ToString()=="Item"))
            {
                CreateItem(SelectedItem as JaltetroFolderView);
            }
            else
            {
                CreateRoot();
            }
        }

        private void CreateRoot()
        {
            // The folder is not saved here; the Save command persists it, and Cancel removes it
            // while it is still new.
            JaltetroFolder newFolder = new JaltetroFolder(Context) { Name = BUIStrings.JaltetroFolderNewRoot };
            JaltetroFolderView item = new JaltetroFolderView(newFolder) { Root = this, IsSelected = true };
            Roots.Add(item);
            SelectedItem = item;
            FocusPreview();
        }

        private void CreateItem(JaltetroFolderView jaltetroFolderModel)
        {
            JaltetroFolderCollection collection = jaltetroFolderModel.Folder.Children as JaltetroFolderCollection;
            JaltetroFolder newFolder = new JaltetroFolder(Context) { Parent = jaltetroFolderModel.Folder, Name = BUIStrings.JaltetroFolderNewSubfolder };
            JaltetroFolderView item = new JaltetroFolderView(newFolder) { Parent = jaltetroFolderModel, Root = this, IsSelected = true };
            // Tracking is stopped before the add, and the business collection and the view's
            // children are both updated so they stay in step.
            collection.Tracker.Stop();
            collection.Add(newFolder);
            jaltetroFolderModel.Children.Add(item);
            // The parent is expanded so the new child is visible and selected.
            jaltetroFolderModel.IsExpanded = true;
            SelectedItem = item;
            FocusPreview();
        }

        private void FocusPreview()
        {
            // Does nothing if the preview control has not been created yet.
            JaltetroFolderPreviewControl previewControl = m_SelectedItemPreviewControl as JaltetroFolderPreviewControl;
            if (previewControl != null)
            {
                // Focuses the first TextBox in the preview and selects its text, so typing
                // replaces the default name.
                var child = previewControl.GetVisualChild<System.Windows.Controls.TextBox>();
                if (child != null)
                {
                    child.Focus();
                    child.SelectAll();
                }
            }
        }

        protected override void ExecuteDeleteItemCommand(object parameter)
        {
            // Starts as true so a folder that has never been saved is removed without a
            // confirmation or a store call.
            Boolean success = true;
            JaltetroFolderView selectedItem = SelectedItem as JaltetroFolderView;
            // The parent is captured before removal, because it decides which collection the item
            // leaves.
            JaltetroFolderView parent = selectedItem != null ? selectedItem.Parent as JaltetroFolderView : null;
            if (selectedItem != null)
            {
                if (!selectedItem.Folder.IsNew)
                {
                    // DeleteData asks the user to confirm and returns false on No or on a failed
                    // delete, which leaves the tree unchanged.
                    success = DeleteData(selectedItem.Folder);
                }
                if (success)
                {
                    if (parent != null)
                    {
                        // A child is removed from both the parent folder's business children and
                        // the parent view. A root is removed only from Roots.
                        parent.Folder.Children.Remove(selectedItem.Folder);
                        parent.Children.Remove(selectedItem);
                    }
                    else
                    {
                        Roots.Remove(selectedItem);
                    }
                }
            }
        }

        protected override bool CanExecuteDeleteItemCommand(object parameter)
        {
            // Adds a level 2 access check to the base condition.
            return base.CanExecuteDeleteItemCommand(parameter) && Singleton<PermissionManager>.Instance.HasAccess(FeatureIds.DocumentDirManagerFeature, 2, Context);
        }

        public ICommand SaveCommand
        {
            get
            {
                // Each read returns a new RelayCommand over the same methods.
                return new RelayCommand(x => ExecuteSaveCommand(), x => CanExecuteSaveCancelCommands());
            }
        }

        private void ExecuteSaveCommand()
        {
            // Saves only the selected folder, not the whole tree.
            if (SelectedItem != null && SelectedItem is JaltetroFolderView)
            {
                (SelectedItem as JaltetroFolderView).Folder.Save();
            }
        }

        public ICommand CancelCommand
        {
            get
            {
                return new RelayCommand(x => ExecuteCancelCommand(), x => CanExecuteSaveCancelCommands());
            }
        }

        private void ExecuteCancelCommand()
        {
            if ((SelectedItem != null) && (SelectedItem is JaltetroFolderView))
            {
                JaltetroFolderView selectedItem = SelectedItem as JaltetroFolderView;
                // An already stored folder is reloaded through Refresh. A new folder is removed
                // from the tree instead.
                if (!selectedItem.Folder.IsNew)
                {
                    selectedItem.Refresh();
                }
                else
                {
                    JaltetroFolderView parent = selectedItem.Parent as JaltetroFolderView;
                    if (parent != null)
                    {
                        parent.Children.Remove(selectedItem);
                    }
                    else
                    {
                        Roots.Remove(selectedItem);
                    }
                }
            }
        }

        private bool CanExecuteSaveCancelCommands()
        {
            // Save and Cancel both need a selected folder view with unsaved changes and level 1
            // access.
            return (SelectedItem != null) && (SelectedItem is JaltetroFolderView) && Singleton<PermissionManager>.Instance.HasAccess(FeatureIds.DocumentDirManagerFeature, 1, Context) && (SelectedItem as JaltetroFolderView).IsDirty;
        }

        private void BuildCustomFilters()
        {
            foreach (var classification in BTClassification.GetClassificationDef(Context, new Type[] { typeof(JaltetroFolder) }))
            {
                // One filter is added per classification defined for JaltetroFolder. The selector
                // returns the folder's Id, or 0 when the view has no folder.
                CustomFilters.Add(new JCClassificationFilter(classification, x => x.CastTo<JaltetroFolderView>().Folder == null ? 0 : x.CastTo<JaltetroFolderView>().Folder.Id, new Type[] { typeof(JaltetroFolder) }));
            }
        }

        private FrameworkElement GetAddCommandButton()
        {
            JCDropDownButton buttonAdd = new JCDropDownButton();
            // These bindings resolve against this model, through the DataContext set below.
            buttonAdd.SetBinding(JCDropDownButton.CommandProperty, new System.Windows.Data.Binding("AddItemCommand"));
            buttonAdd.SetBinding(JCDropDownButton.CommandListProperty, new System.Windows.Data.Binding("ExtraNewCommands"));
            buttonAdd.SetValue(FrameworkElement.ToolTipProperty, OBVATO.Core.UI.UIStrings.CmdNewClassificationItem);
            buttonAdd.SetResourceReference(JCDropDownButton.ButtonStyleProperty, "AddButton");
            buttonAdd.SetResourceReference(JCDropDownButton.DropButtonStyleProperty, "DropDownButton");
            buttonAdd.SetResourceReference(System.Windows.Controls.Control.BackgroundProperty, "ToolbarBackground");
            buttonAdd.SetValue(System.Windows.Controls.Control.BorderThicknessProperty, new Thickness(0));
            buttonAdd.DataContext = this;
            return buttonAdd;
        }

        private Boolean DeleteData(BusinessObject data)
        {
            // Only a Yes answer reaches Delete. A status of Ok returns true, while any other
            // status shows an error message and falls through to false.
            if (JCMsgBox.ShowYesNo(OBVATO.Core.UI.UIStrings.TxtDeleteConfirm, MessageBoxYesNoAction.None, "", MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                Status status = data.Delete();
                if (status != Status.Ok)
                {
                    JCMsgBox.ShowError(String.Format(OBVATO.Core.UI.UIStrings.ErrDeleteStatus, CoreStringsHelper.GetStatusString(status)));
                }
                else
                {
                    return true;
                }
            }
            return false;
        }
        #endregion
    }
}
