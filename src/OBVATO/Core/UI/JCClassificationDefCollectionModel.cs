/*
 * Builds and drives a tree of classification definitions and their nested classification items for
 * a management window. CreateRoots loads the definitions whose system id is not the minute-book
 * section, or is null, and wraps each in a JCClassificationDefModel that builds its own child
 * nodes; it then reapplies the filters. CreateRootsAsync runs that load on a worker task while
 * IsComputingFilter is raised. The add and delete commands act on SelectedItem and update both the
 * business-object collections and the tree-model children, and each command is gated by a
 * permission check. Toolbar collections are built on first read and bind back to this model's
 * commands.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using OBVATO.Classes;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Utilities;

namespace OBVATO.Core.UI
{
    /// <summary>
    /// Represents the model of a collection of classification definitions.
    /// </summary>
    public class JCClassificationDefCollectionModel : JCTreeviewModel, IJCToolbarMenu
    {
        #region Member variables

        /// <summary>
        /// Preview editors are cached and reused across selections; SelectedItemPreviewControl
        /// creates each on first need and only swaps its DataContext afterwards.
        /// </summary>
        JCClassificationItemControl m_ItemControl;
        JCClassificationDefControl m_DefControl;
        /// <summary>
        /// Filled on first read of LeftToolbarItems and RightToolbarItems respectively.
        /// </summary>
        ObservableCollection<IJCExecutableItem> m_LeftToolbarItems;
        ObservableCollection<IJCExecutableItem> m_RightToolbarItems;
        /// <summary>
        /// Entries of the add button's dropdown list; assigned when RightToolbarItems is first
        /// read, before the button that binds to them is built.
        /// </summary>
        ObservableCollection<NamedRelayCommand> m_ExtraNewCommands;
        #endregion

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public JCClassificationDefCollectionModel()
        {
            ModelUniqueTag = "JCClassificationDefCollectionModel";

            // Filter keyed by GetIsActive: each node maps to the localized yes or no text, and
            // other node types map to null.
            JCDelegateFilter classificationActiveFilter = new JCDelegateFilter(UIStrings.ClassificationItemActive, GetIsActive);
            classificationActiveFilter.ExcludeEmptyItem = true;
            CustomFilters.Add(classificationActiveFilter);

            // Filter keyed by GetDefinitionName, so an item reports the same value as its
            // definition and both fall under one filter entry.
            JCDelegateFilter classificationDefFilter = new JCDelegateFilter("Definitions", GetDefinitionName);
            classificationDefFilter.ExcludeEmptyItem = true;
            CustomFilters.Add(classificationDefFilter);
            // Roots are ordered by definition name; the property path resolves against
            // JCClassificationDefModel.Data.
            RootsView.SortDescriptions.Clear();
            RootsView.SortDescriptions.Add(new SortDescription("Data.Name.Value", ListSortDirection.Ascending));
        }

        /// <summary>
        /// Create the roots
        /// </summary>
        public async void CreateRootsAsync()
        {
            // IsComputingFilter stays raised for the whole load; the code after the await resumes
            // on the caller's synchronization context, so when started from the UI thread the flag
            // reset and requery also run there.
            IsComputingFilter = true;
            // CreateRoots runs on a thread-pool task; the Children collections it fills are
            // created through the UI dispatcher inside JCClassificationDefModel.
            await Task.Factory.StartNew(() => CreateRoots());
            IsComputingFilter = false;
            // Forces command CanExecute handlers to be re-evaluated, since the rebuilt tree
            // changes what can be added or deleted.
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Create the Roots
        /// </summary>
        public void CreateRoots()
        {
            // Cleared first, so calling this again rebuilds the tree instead of appending
            // duplicate definitions.
            Roots.Clear();

            Context context = Singleton<Contexts>.Instance.CurrentContext;

            // Reloads the localized string lists for item values and definition names so the names
            // shown below match the current store.
            Singleton<LocalizableStringManager>.Instance.GetStringList("classification_item_value", context).Refresh();
            Singleton<LocalizableStringManager>.Instance.GetStringList("classification_def_name", context).Refresh();

            ClassificationDefCollection classDefs = new ClassificationDefCollection(context);
            // Inner group: system id differs from the minute-book section OR system id is null,
            // with the null case added explicitly so definitions without a system id are kept too.
            Criteria crits1 = new Criteria();
            crits1.Add(new Criterion(ListEntity.CLASSIFICATION_DEF, ClassificationDefAttributes.SystemId, ClassificationSystemIds.MinuteBookSection, Criterion.Operators.NotEquals),
                Criteria.LogicalOperartors.Or);
            crits1.Add(new Criterion(ListEntity.CLASSIFICATION_DEF, ClassificationDefAttributes.SystemId, null, Criterion.Operators.IsNull),
                Criteria.LogicalOperartors.Or);
            Criteria mainCriteria = new Criteria();
            // The inner group is nested inside an outer criteria object joined with And.
            mainCriteria.Add(crits1, Criteria.LogicalOperartors.And);
            classDefs.Load(mainCriteria, 0, 0);

            foreach (ClassificationDef classificationDef in classDefs)
            {
                // Set before the model is built, so CreateChildren reads the definition's full
                // item list.
                classificationDef.LoadAllItems = true;
                JCClassificationDefModel classDefmodel = new JCClassificationDefModel(classificationDef);
               
                // Root must be assigned before CreateChildren, because each child node copies Root
                // from its parent while it is built.
                classDefmodel.Root = this;
                classDefmodel.CreateChildren();
                Roots.Add(classDefmodel);
            }
            // Filters are reapplied once, after every root is in place.
            UpdateFilters();
        }

        /// <summary>
        /// Show the dialog non modal.
        /// </summary>
        public void ShowDialog()
        {
            JCEmptyWindow window = new JCEmptyWindow();
            window.JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["ClassificationsIcon"] as Style;
            // Returns at once; ControlView is the content and this model is passed along with it.
            ContainerManager.ShowNonModal(window, UIStrings.ClassificationManagement, ControlView, this);
        }

        /// <summary>
        /// Show the dialog modal.
        /// </summary>
        public bool ShowModal()
        {
            JCEmptyWindow window = new JCEmptyWindow();
            window.JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["ClassificationsIcon"] as Style;
            // Same window setup as ShowDialog, but blocks and returns the container's result.
            return ContainerManager.ShowModal(window, UIStrings.ClassificationManagement, ControlView, this);
        } 
        #endregion

        #region Properties

        /// <summary>
        /// Additional commands for the create dropdown button.
        /// </summary>
        public ObservableCollection<NamedRelayCommand> ExtraNewCommands
        {
            get
            {
                return m_ExtraNewCommands;
            }

            set
            {
                // Skips the change notification when the same collection is assigned again.
                if (m_ExtraNewCommands != value)
                {
                    m_ExtraNewCommands = value;
                    NotifyPropertyChanged("ExtraNewCommands");
                }
            }
        }

        /// <summary>
        /// The control to edit the selected item.
        /// </summary>
        public override System.Windows.FrameworkElement SelectedItemPreviewControl
        {
            get
            {
                // Chooses the editor by node type; for example, selecting an item node reuses the
                // cached item control with that node as DataContext, while any other selection or
                // no selection yields null.
                if (SelectedItem != null)
                {
                    if (SelectedItem is JCClassificationModel)
                    {
                        m_ItemControl = (m_ItemControl == null) ? new JCClassificationItemControl() : m_ItemControl;
                        m_ItemControl.DataContext = SelectedItem;
                        m_SelectedItemPreviewControl = m_ItemControl;
                        // A new node still carries its placeholder name, so the whole text is
                        // selected and typing replaces it.
                        if ((SelectedItem as JCClassificationModel).Data.IsNew)
                        {
                            m_ItemControl.Name.SelectAllText();
                        }
                    }
                    else if (SelectedItem is JCClassificationDefModel)
                    {
                        m_DefControl = (m_DefControl == null) ? new JCClassificationDefControl() : m_DefControl;
                        m_DefControl.DataContext = SelectedItem;
                        m_SelectedItemPreviewControl = m_DefControl;
                        if ((SelectedItem as JCClassificationDefModel).Data.IsNew)
                        {
                            m_DefControl.Name.SelectAllText();
                        }
                    }
                    else
                    {
                        m_SelectedItemPreviewControl = null;
                    }
                }
                else
                {
                    m_SelectedItemPreviewControl = null;
                }
                return m_SelectedItemPreviewControl;
            }
        }
        #endregion
        #region filter
        /// <summary>
        /// Checks if the classification is active (not deprecated)
        /// </summary>
        /// <param name="data">classification</param>
        /// <returns></returns>
        bool FilterActiveClassifications(object data)
        {
            // ShowFilterActive null lets every node pass; true keeps only active nodes and false
            // only inactive ones. Nodes of other types always pass.
            if (data is JCClassificationModel)
            {
                if (ShowFilterActive.HasValue)
                {
                    if (ShowFilterActive.Value)
                    {
                        return (data as JCClassificationModel).IsActive;
                    }
                    else
                    {
                        return !(data as JCClassificationModel).IsActive;
                    }
                }
            }
            else if (data is JCClassificationDefModel)
            {
                if (ShowFilterActive.HasValue)
                {
                    if (ShowFilterActive.Value)
                    {
                        return (data as JCClassificationDefModel).IsActive;
                    }
                    else
                    {
                        return !(data as JCClassificationDefModel).IsActive;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// gets the definition name of a classification item or the name of a definition
        /// </summary>
        /// <param name="item">the classification def or the item</param>
        /// <returns></returns>
        string GetDefinitionName(object item)
        {
            // An item returns its definition's name rather than its own, so selecting a definition
            // in this filter keeps that definition together with all of its items.
            if (item is JCClassificationModel)
            {
                return (item as JCClassificationModel).Data.Definition.Name.Value;
            }
            if (item is JCClassificationDefModel)
            {
                return (item as JCClassificationDefModel).Data.Name.Value;
            }
            return null;
        }
        /// <summary>
        /// gets the active state of a classification item or of a classification def
        /// </summary>
        /// <param name="item">a classification def or a classification item</param>
        /// <returns></returns>
        string GetIsActive(object item)
        {
            // Items use Data.IsActive directly, while definitions are active when not deprecated;
            // both are mapped to the yes or no button text for display in the filter.
            if (item is JCClassificationModel)
            {
                if (!(item as JCClassificationModel).Data.IsActive)
                {
                    return UIStrings.BtnNo;
                }
                else
                {
                    return UIStrings.BtnYes;
                }
            }
            if (item is JCClassificationDefModel)
            {
                if ((item as JCClassificationDefModel).Data.IsDeprecated)
                {
                    return UIStrings.BtnNo;
                }
                else
                {
                    return UIStrings.BtnYes;
                }
            }
            return null;
        }
        #endregion
        #region ToolbarItems
        /// <summary>
        /// creates the add Button in the right tool bar. 
        /// </summary>
        /// <returns></returns>
        FrameworkElement GetAddCommandButton()
        {
            // The main part of the button binds to AddItemCommand and the dropdown part to
            // ExtraNewCommands; setting DataContext to this model is what lets both bindings
            // resolve.
            JCDropDownButton button = new JCDropDownButton();

            Binding binding1 = new Binding("AddItemCommand");
            button.SetBinding(JCDropDownButton.CommandProperty, binding1);

            Binding binding2 = new Binding("ExtraNewCommands");
            button.SetBinding(JCDropDownButton.CommandListProperty, binding2);

            button.SetValue(FrameworkElement.ToolTipProperty, UIStrings.CmdNewClassificationItem);
            button.SetResourceReference(JCDropDownButton.ButtonStyleProperty, "AddButton");
            button.SetResourceReference(JCDropDownButton.DropButtonStyleProperty, "DropDownButton");
            button.SetResourceReference(Control.BackgroundProperty, "ToolbarBackground");
            button.SetValue(Control.BorderThicknessProperty, new Thickness(0));
            button.DataContext = this;

            return button;
        }
        #endregion
        #region Create

        protected override void ExecuteAddItemCommand(object parameter)
        {
            // A null or "Item" parameter adds a child under the selection; "Definition" adds a new
            // root definition; any other value does nothing.
            if (parameter == null || parameter.ToString() == "Item")
            {
                if (SelectedItem != null)
                {
                    // A selected definition gets a direct item; a selected item gets a sub-item.
                    // Neither is created unless the selected node is editable.
                    if (SelectedItem is JCClassificationDefModel && (SelectedItem as JCClassificationDefModel).Data.IsEditable)
                    {
                        CreateItemFromDef(SelectedItem as JCClassificationDefModel);
                        return;
                    }
                    else if (SelectedItem is JCClassificationModel && (SelectedItem as JCClassificationModel).IsEditable)
                    {
                        CreateItemFromItem(SelectedItem as JCClassificationModel);
                        return;
                    }
                }
            }
            else if (parameter.ToString() == "Definition")
            {
                CreateDef();
            }
        }

        void CreateItemFromDef(JCClassificationDefModel defModel)
        {
            // Expanded so the new child is visible as soon as it is added.
            defModel.IsExpanded = true;

            ClassificationItem classificationItem = new ClassificationItem(Context);
            classificationItem.Definition = defModel.Data;

            JCClassificationModel newModel = new JCClassificationModel(classificationItem);
            newModel.Root = this;
            newModel.IsSelected = true;
            newModel.NameIsFocused = true;
            newModel.Parent = defModel;

            defModel.Data.Items.Tracker.Stop();
            // The data collection and the tree children are updated together so the two stay
            // parallel; ExecuteDeleteItemCommand removes from both in the same way.
            defModel.Data.Items.Add(classificationItem);
            defModel.Children.Add(newModel);

            // Selected first, then given a placeholder built from the parent's display name
            // through the HierarchicalNewChildItem format.
            SelectedItem = newModel;
            newModel.StringValue = String.Format(UIStrings.HierarchicalNewChildItem, defModel.StringValue);
        }
        void CreateItemFromItem(JCClassificationModel model)
        {
            model.IsExpanded = true;

            ClassificationItem classificationItem = new ClassificationItem(Context);
            // A sub-item shares its parent item's definition, and its data Parent links it into
            // the item hierarchy.
            classificationItem.Definition = model.Data.Definition;
            classificationItem.Parent = model.Data;

            JCClassificationModel newModel = new JCClassificationModel(classificationItem);
            newModel.Root = this;
            newModel.Parent = model;
            newModel.IsSelected = true;
            newModel.NameIsFocused = true;

            model.Data.Children.Tracker.Stop();
            model.Data.Children.Add(classificationItem);
            model.Children.Add(newModel);

            SelectedItem = newModel;
            newModel.StringValue = String.Format(UIStrings.HierarchicalNewChildItem, model.StringValue);
        }
        void CreateDef()
        {
            // New definitions are editable from the start. The user then picks object classes in a
            // link dialog; if the dialog returns false the definition is still created, just
            // without links.
            ClassificationDef newDef = new ClassificationDef(Context);
            newDef.IsEditable = true;

            // The dialog works on a copy of the shared class-id list.
            ObservableCollection<Tuple<string, int>> availableClassIds = new ObservableCollection<Tuple<string, int>>();
            foreach (Tuple<string, int> classIdItem in JCClassificationDefLinkCollectionModel.classIds)
            {
                availableClassIds.Add(classIdItem);
            }

            JCAvailableLinkCollectionModel jcLinks = new JCAvailableLinkCollectionModel(availableClassIds);
            if (jcLinks.ShowDialog())
            {
                foreach (Tuple<string, int> link in jcLinks.SelectedItems)
                {
                    ClassificationDefLink defLink = new ClassificationDefLink(null);
                    // Item2 of each chosen tuple is the object class id stored on the link.
                    defLink.ObjectClassId = link.Item2;
                    defLink.Definition = newDef;
                    newDef.DefLinks.Add(defLink);
                }
            }
            // The new root is labelled HierarchicalNewRootItem, focused for renaming and selected.
            JCClassificationDefModel newModel = new JCClassificationDefModel(newDef) { Root = this, StringValue = UIStrings.HierarchicalNewRootItem, NameIsFocused = true,IsSelected = true };
            Roots.Add(newModel);
            SelectedItem = newModel;
        }

        /// <summary>
        /// The permission check comes first; after that the branching mirrors
        /// ExecuteAddItemCommand, except that "Definition" is always allowed once permission is
        /// granted.
        /// </summary>
        protected override bool CanExecuteAddItemCommand(object parameter)
        {
            // check permission
            if (!Singleton<OBVATO.Core.BusinessTools.PermissionManager>.Instance.HasAccess(-210, 3, Context))
            {
                return false;
            }
            if (parameter == null || parameter.ToString() == "Item")
            {
                if (SelectedItem != null)
                {
                    if (SelectedItem is JCClassificationDefModel && (SelectedItem as JCClassificationDefModel).Data.IsEditable)
                    {
                        return true;
                    }
                    else if (SelectedItem is JCClassificationModel && (SelectedItem as JCClassificationModel).IsEditable)
                    {
                        return true;
                    }
                }
            }
            else if (parameter.ToString() == "Definition")
            {
                return true;
            }
            return false;
        }
        #endregion

        #region Delete
        /// <summary>
        /// An unsaved node is removed from the tree without a prompt or store call; a saved one
        /// goes through DeleteData and leaves the tree only if that succeeds.
        /// </summary>
        protected override void ExecuteDeleteItemCommand(object parameter)
        {
            bool removed = true;
            JCClassificationDefModel defModel = SelectedItem as JCClassificationDefModel;
            if (defModel != null && defModel.Data.IsEditable)
            {
                if (!defModel.Data.IsNew)
                {
                    removed = DeleteData(defModel.Data);
                }
                if (removed)
                {
                    Roots.Remove(defModel);
                }
            }
            JCClassificationModel model = SelectedItem as JCClassificationModel;
            // An item's deletion depends on whether its definition is editable, not on any flag of
            // its own.
            if (model != null && model.Data.Definition.IsEditable)
            {
                if (!model.Data.IsNew)
                {
                    removed = DeleteData(model.Data);
                }
                if (removed)
                {
                    // The data is detached from whichever collection the parent node's type owns:
                    // Items for a definition, Children for an item. The node is then removed from
                    // the tree.
                    if (model.Parent is JCClassificationDefModel)
                    {
                        (model.Parent as JCClassificationDefModel).Data.Items.Remove(model.Data);
                    }
                    else if (model.Parent is JCClassificationModel)
                    {
                        (model.Parent as JCClassificationModel).Data.Children.Remove(model.Data);
                    }
                    model.Parent.Children.Remove(model);
                }
            }
        }
        bool DeleteData(BusinessObject data)
        {
            // Returns true only when the user confirms and Delete reports OK; a refused
            // confirmation returns false quietly, while a failed delete shows the status text in
            // an error box.
            if (JCMsgBox.ShowYesNo(UIStrings.TxtDeleteConfirm, MessageBoxYesNoAction.Delete, "", MessageBoxImage.Question)
                  == MessageBoxResult.Yes)
            {
                Status status = data.Delete();
                if (status == Status.OK)
                {
                    return true;
                }
                JCMsgBox.ShowError(String.Format(UIStrings.ErrDeleteStatus, CoreStringsHelper.GetStatusString(status)));
            }
            return false;
        }



        /// <summary>
        /// Besides permission and editability, only objects whose SystemId is 0 can be deleted
        /// through this command.
        /// </summary>
        protected override bool CanExecuteDeleteItemCommand(object parameter)
        {
            // check permission
            if (!Singleton<OBVATO.Core.BusinessTools.PermissionManager>.Instance.HasAccess(-210, 4, Context))
            {
                return false;
            }
            JCClassificationDefModel defModel = SelectedItem as JCClassificationDefModel;
            if (defModel != null && defModel.Data.IsEditable && defModel.Data.SystemId == 0)
            {
                return true;
            }
            JCClassificationModel model = SelectedItem as JCClassificationModel;
            if (model != null && model.Data.Definition.IsEditable && model.Data.SystemId == 0)
            {
                return true;
            }
            return false;
        }

        #endregion

        #region Toolbar

        #region Buttons

        public ObservableCollection<IJCExecutableItem> LeftToolbarItems
        {
            get
            {
                // Built once; it holds a single reset button bound to ClearFiltersCommand.
                if (m_LeftToolbarItems == null)
                {
                    m_LeftToolbarItems = new ObservableCollection<IJCExecutableItem>();
                    m_LeftToolbarItems.Add(new
                        JCStandardToolbarItemModel(Singleton<JCCoreResource>.Instance.Dictionary["RefreshButton"] as Style, ClearFiltersCommand, UIStrings.ResetFilters, null));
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
                    // The field is assigned before the getter reads RightToolbarItems again below,
                    // so those nested reads return this collection.
                    m_RightToolbarItems = new ObservableCollection<IJCExecutableItem>();
                    // Both dropdown entries fix their parameter, so they reuse the Item and
                    // Definition branches of the add command's execute and can-execute logic.
                    ExtraNewCommands = new ObservableCollection<NamedRelayCommand>();
                    ExtraNewCommands.Add(new NamedRelayCommand(UIStrings.CmdNewClassificationItem,
                          new System.Action<object>(x => ExecuteAddItemCommand("Item")),
                          new Predicate<object>(x => CanExecuteAddItemCommand("Item")), 0, 1));
                    ExtraNewCommands.Add(new NamedRelayCommand( UIStrings.CmdNewClassificationDef,
                          new System.Action<object>(x => ExecuteAddItemCommand("Definition")),
                          new Predicate<object>(x => CanExecuteAddItemCommand("Definition")),0,1));

                    // The add dropdown goes first and the delete button after it.
                    RightToolbarItems.Insert(0, new JCStandardToolbarItemModel(GetAddCommandButton(), null));

                    RightToolbarItems.Add(new JCStandardToolbarItemModel(Singleton<JCCoreResource>.Instance.Dictionary["DeleteButton"] as Style, DeleteItemCommand, UIStrings.ToolTipDelete, null));
                }
                return m_RightToolbarItems;
            }
        }

        #endregion
        #endregion
    }
}
