/*
 * Drives a list editor around a JCCollectionView and one selected business object model. The
 * constructor fills the left toolbar with a search box and search button and the right toolbar
 * with an add drop-down and a delete button, all bound to properties and commands of this same
 * instance. Typing in the search box sets Filter, which pushes the text to the collection model
 * and auto-selects a single remaining match. Property changes of the selected object arrive in
 * OnDataPropertyChanged, which removes deleted records and refreshes the view once a record is
 * clean again. Subclasses plug in through the virtual Execute/CanExecute methods, UpdateSelection,
 * InitCollectionView and GetGroupIsExpanded.
 */
using OBVATO.AddOns;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Core.UI.Interfaces;
using OBVATO.Utilities;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace OBVATO.Core.UI
{
    public class JCEditItemsBaseModel : JCCoreView, IJCToolbarMenu
    {
        #region Data Binding Interface

        /// <summary>
        /// The collection model is required, since its Context is read before the body runs;
        /// businessModel may be null.
        /// </summary>
        public JCEditItemsBaseModel(JCCollectionView collectionModel, IJCBusinessObjectModel businessModel)
            : base(collectionModel.Context)
        {
            Title = "";
            SelectedItem = businessModel;
            if (SelectedItem != null)
            {
                SelectedItem.PropertyChanged += new PropertyChangedEventHandler(DataPropertyChanged);
            }
            CollectionModel = collectionModel;
            // The toolbar controls set their DataContext to this instance, so their bindings
            // resolve against the commands and properties declared below.
            RightToolbarItems.Add(new JCStandardToolbarItemModel(GetAddCommandButton(), null));
            // Button styles come from the shared JCCoreResource dictionary; a missing key gives a
            // null style through the as-cast.
            RightToolbarItems.Add(new JCStandardToolbarItemModel(Singleton<JCCoreResource>.Instance.Dictionary["DeleteButton"] as System.Windows.Style, DeleteCommand, UIStrings.ToolTipDelete));
            LeftToolbarItems.Add(new JCStandardToolbarItemModel(GetTextBoxSearchControl(), null));
            LeftToolbarItems.Add(new JCStandardToolbarItemModel(Singleton<JCCoreResource>.Instance.Dictionary["SearchButton"] as System.Windows.Style, ShowCommand, UIStrings.ToolTipSearch));
        }

        private string m_Filter;
        public string Filter
        {
            get
            {
                return m_Filter;
            }
            set
            {
                // Assigning the same text again does nothing, so the collection model is only
                // re-filtered on real changes.
                if (m_Filter != value)
                {
                    m_Filter = value;
                    NotifyPropertyChanged("Filter");
                    CollectionModel.Filter = m_Filter;
                    // CollectionModel.CollectionView is cast to ListCollectionView here; when the
                    // filter leaves exactly one visible item, that item becomes Selection, so
                    // typing enough of a name picks the record without a click.
                    if ((CollectionModel.CollectionView as System.Windows.Data.ListCollectionView).Count == 1)
                        Selection = (CollectionModel.CollectionView as System.Windows.Data.ListCollectionView).GetItemAt(0);
                }
            }
        }

        private JCCollectionView m_CollectionModel;
        /// <summary>
        /// Replacing the collection model drops the cached view so the next read of CollectionView
        /// builds a new one over the new collection; Collection and CollectionView are announced as
        /// changed too.
        /// </summary>
        public JCCollectionView CollectionModel
        {
            get
            {
                return m_CollectionModel;
            }
            set
            {
                if (m_CollectionModel != value)
                {
                    m_CollectionModel = value;
                    m_CollectionView = null;
                    NotifyPropertyChanged("CollectionModel");
                    NotifyPropertyChanged("Collection");
                    NotifyPropertyChanged("CollectionView");
                }
            }
        }

        /// <summary>
        /// Reads through CollectionModel on every access, so it always reflects the current
        /// collection model.
        /// </summary>
        public IList Collection
        {
            get
            {
                return CollectionModel.Collection;
            }
        }

        private System.ComponentModel.ICollectionView m_CollectionView;
        /// <summary>
        /// This view is built lazily over Collection and cached in m_CollectionView; it is separate
        /// from CollectionModel.CollectionView, which Filter acts on. InitCollectionView runs once
        /// for each view built.
        /// </summary>
        public System.ComponentModel.ICollectionView CollectionView
        {
            get
            {
                if (m_CollectionView == null)
                {
                    System.Windows.Data.ListCollectionView view = new System.Windows.Data.ListCollectionView(Collection);
                    m_CollectionView = view;
                    InitCollectionView(m_CollectionView);
                }
                return m_CollectionView;
            }
        }

        private IJCBusinessObjectModel m_SelectedItem;
        public IJCBusinessObjectModel SelectedItem
        {
            get
            {
                return m_SelectedItem;
            }
            set
            {
                if (m_SelectedItem != value)
                {
                    // The old object is unsubscribed before being replaced, so edits to a
                    // previously selected record no longer reach OnDataPropertyChanged.
                    if (m_SelectedItem != null)
                    {
                        m_SelectedItem.PropertyChanged -= new PropertyChangedEventHandler(DataPropertyChanged);
                    }
                    m_SelectedItem = value;
                    if (m_SelectedItem != null)
                    {
                        m_SelectedItem.PropertyChanged += new PropertyChangedEventHandler(DataPropertyChanged);
                    }
                    NotifyPropertyChanged("SelectedItem");
                }
            }
        }

        /// <summary>
        /// Handles property names such as "Data.IsDeleted" and "Data.IsDirty" reported for the
        /// selected object, then always passes the name on to the base class.
        /// </summary>
        public override void OnDataPropertyChanged(string propertyName)
        {
            if (SelectedItem != null && SelectedItem.BusinessObjectData != null)
            {
                // When the selected record becomes flagged as deleted, it is removed from the list
                // through RemoveCurrent.
                if (propertyName == "Data.IsDeleted" && SelectedItem.BusinessObjectData.IsDeleted)
                {
                    BusinessObject selected =SelectedItem.BusinessObjectData;
                    RemoveCurrent(selected,Collection);
                    // SelectedItem is cleared only while its data is still the removed object; if
                    // an override of RemoveCurrent has moved the selection to another record, that
                    // selection is kept.
                    if (selected == SelectedItem.BusinessObjectData)
                        SelectedItem = null;
                }
                // Once the record is no longer dirty, this class's view is refreshed so its
                // sorting and grouping see the edited values.
                if (propertyName == "Data.IsDirty" && !SelectedItem.BusinessObjectData.IsDirty)
                {
                    CollectionView.Refresh();
                }
            }
            if (propertyName == "Data")
            {
                BusinessObject newbo = m_SelectedItem.BusinessObjectData;
            }

            base.OnDataPropertyChanged(propertyName);
        }
        #endregion

        // -------------------------------------------------- Workflow methods -----------------------------------------
        #region Workflow methods 
        #region core data properties
        private object m_Selection;
        /// <summary>
        /// Holds the item picked from the list or the search window, which can differ from
        /// SelectedItem; every real change notifies first and then calls UpdateSelection.
        /// </summary>
        public object Selection
        {
            get
            {
                return m_Selection;
            }
            set
            {
                if (m_Selection != value)
                {
                    m_Selection = value;
                    NotifyPropertyChanged("Selection");
                    UpdateSelection();
                }
            }
        }

        private ObservableCollection<NamedRelayCommand> m_ExtraNewCommands = null;
        /// <summary>
        /// Feeds the drop-down list of the add button; it stays null until a subclass or caller
        /// assigns a collection.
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

        #endregion

        /// <summary>
        /// Hook run after each change of Selection; the base does nothing.
        /// </summary>
        protected virtual void UpdateSelection()
        {
        }

        /// <summary>
        /// Hook for configuring a newly built view, for example sorting or grouping; the base
        /// leaves it unchanged.
        /// </summary>
        protected virtual void InitCollectionView(ICollectionView view)
        {
        }

        /// <summary>
        /// The base reports every group as expanded.
        /// </summary>
        public virtual bool GetGroupIsExpanded(string groupname)
        {
            return true;
        }

        #endregion

        // -------------------------------------------------- Workflow commands ----------------------------------------
        #region Workflow commands
        #region Command CreateNewCommand
        RelayCommand m_CreateNewCommand = null;
        /// <summary>
        /// Built on first access and reused afterwards; the add drop-down binds to it. The bool
        /// returned by ExecuteCreateNew is discarded by the lambda.
        /// </summary>
        public ICommand CreateNewCommand
        {
            get
            {
                if (m_CreateNewCommand == null)
                {
                    m_CreateNewCommand = new RelayCommand(x => { ExecuteCreateNew(x); }, x => { return CanExecuteCreateNew(x); });
                }
                return m_CreateNewCommand;
            }
        }

        /// <summary>
        /// The base creates nothing and reports success.
        /// </summary>
        protected virtual bool ExecuteCreateNew(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Creating is blocked while the selected record has unsaved changes; an empty selection or
        /// a selection without data allows it. CanExecuteShow applies the same rule.
        /// </summary>
        protected virtual bool CanExecuteCreateNew(object parameter)
        {
            return (SelectedItem == null || SelectedItem.BusinessObjectData == null || !SelectedItem.BusinessObjectData.IsDirty);
        }

        #endregion

        #region Command DeleteCommand
        RelayCommand m_DeleteCommand = null;
        public ICommand DeleteCommand
        {
            get
            {
                if (m_DeleteCommand == null)
                {
                    m_DeleteCommand = new RelayCommand(x => { ExecuteDelete(x); }, x => { return CanExecuteDelete(x); });
                }
                return m_DeleteCommand;
            }
        }

        /// <summary>
        /// Expects SelectedItem and its data to be non-null, which CanExecuteDelete ensures when
        /// the method is invoked through DeleteCommand.
        /// </summary>
        protected virtual bool ExecuteDelete(object parameter)
        {
            bool result = false;
            // A record that was never saved is only flagged IsDeleted, with no confirmation. If
            // the object reports that change, OnDataPropertyChanged then removes it from the list.
            if (SelectedItem.BusinessObjectData.IsNew)
            {
                SelectedItem.BusinessObjectData.IsDeleted = true;
                result = true;
            }
            else
            {
                // Stored records are deleted only after the user confirms; declining leaves result
                // false.
                if (JCMsgBox.ShowYesNo(UIStrings.TxtDeleteConfirm, MessageBoxYesNoAction.Delete) == MessageBoxResult.Yes)
                {
                    Status status = SelectedItem.BusinessObjectData.Delete();
                    // Returns true only for Status.ErrNone; any other status is shown to the user
                    // as text through CoreStringsHelper.
                    result = (status == Status.ErrNone);
                    if (status != Status.ErrNone)
                        JCMsgBox.ShowError(string.Format(UIStrings.ErrDeleteStatus, CoreStringsHelper.GetStatusString(status)));
                }
            }
            return result;
        }

        protected virtual bool CanExecuteDelete(object parameter)
        {
            return (SelectedItem != null && SelectedItem.BusinessObjectData != null);
        }

        /// <summary>
        /// Called from OnDataPropertyChanged with the deleted business object; subclasses can
        /// override how it leaves the list.
        /// </summary>
        protected virtual bool RemoveCurrent(object current, IList collection)
        {
            Collection.Remove(current);
            return true;
        }

        #endregion

        #region Command ShowCommand
        RelayCommand m_ShowCommand = null;
        public ICommand ShowCommand
        {
            get
            {
                if (m_ShowCommand == null)
                {
                    m_ShowCommand = new RelayCommand(x => { ExecuteShow(x); }, x => { return CanExecuteShow(x); });
                }
                return m_ShowCommand;
            }
        }

        /// <summary>
        /// Opens the collection model's search window, owned by this view's window when ControlView
        /// is a Window, inside a fresh JCEmptyWindow that carries this model's title.
        /// </summary>
        protected virtual bool ExecuteShow(object parameter)
        {
            object b = CollectionModel.Find<object>(ControlView as Window,
                                   new JCEmptyWindow() { Title = Title });
            // The Filter setter only pushes text that differs from the current value, so the
            // collection model's filter is also cleared directly. This makes sure it is empty even
            // when Filter already was.
            this.Filter = "";
            CollectionModel.Filter = "";
            // A null result, as when the search window returns nothing, leaves the current
            // Selection unchanged.
            if (b != null)
                Selection = b;
            return true;
        }

        protected virtual bool CanExecuteShow(object parameter)
        {
            return (SelectedItem == null || SelectedItem.BusinessObjectData == null || !SelectedItem.BusinessObjectData.IsDirty);
        }

        #endregion
        #endregion


        #region IJCToolbarMenu Members

        private ObservableCollection<IJCExecutableItem> m_LeftToolbarItems;
        /// <summary>
        /// Created on first access; the constructor fills both toolbars through these getters.
        /// </summary>
        public ObservableCollection<IJCExecutableItem> LeftToolbarItems
        {
            get
            {
                if (m_LeftToolbarItems == null)
                {
                    m_LeftToolbarItems = new ObservableCollection<IJCExecutableItem>();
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
                }
                return m_RightToolbarItems;
            }
        }
        #endregion


        #region UI methods

        /// <summary>
        /// Builds the search box shown in the left toolbar.
        /// </summary>
        FrameworkElement GetTextBoxSearchControl()
        {
            TextBox textBox = new TextBox();

            // Updating on every keystroke makes filtering live rather than waiting for focus loss.
            Binding textBinding = new Binding("Filter");
            textBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            textBox.SetBinding(TextBox.TextProperty, textBinding);

            // The inverse converter disables the box while the selected record is dirty, so the
            // list cannot be re-filtered over unsaved edits.
            Binding enabledBinding = new Binding("SelectedItem.Data.IsDirty");
            enabledBinding.Converter = new JCInverseBooleanConverter();
            textBox.SetBinding(TextBox.IsEnabledProperty, enabledBinding);

            // Pressing Enter in the box runs ShowCommand and opens the search window.
            KeyBinding keyBindingshow = new KeyBinding();
            BindingOperations.SetBinding(keyBindingshow, KeyBinding.CommandProperty, new Binding("ShowCommand"));
            keyBindingshow.Key = System.Windows.Input.Key.Return;
            textBox.InputBindings.Add(keyBindingshow);

            textBox.Width = 100;
            textBox.VerticalAlignment = VerticalAlignment.Stretch;
            textBox.VerticalContentAlignment = VerticalAlignment.Center;
            textBox.DataContext = this;
            // Focus moves into the box as soon as it loads, so the user can type a filter right
            // away.
            textBox.Loaded += delegate(object x, RoutedEventArgs y) { (x as TextBox).Focus(); };

            return textBox;
        }

        /// <summary>
        /// Builds the add drop-down: its main button runs CreateNewCommand and its list shows
        /// ExtraNewCommands, with styles and background taken from the shared resource dictionary.
        /// </summary>
        FrameworkElement GetAddCommandButton()
        {
            JCDropDownButton dropDownButton = new JCDropDownButton();
            Binding commandBinding = new Binding("CreateNewCommand");
            dropDownButton.SetBinding(JCDropDownButton.CommandProperty, commandBinding);
            Binding commandListBinding = new Binding("ExtraNewCommands");
            dropDownButton.SetBinding(JCDropDownButton.CommandListProperty, commandListBinding);
            dropDownButton.SetValue(FrameworkElement.ToolTipProperty, UIStrings.ToolTipAddRecord);
            dropDownButton.SetValue(JCDropDownButton.ButtonStyleProperty, Singleton<JCCoreResource>.Instance.Dictionary["AddButton"] as System.Windows.Style);
            dropDownButton.SetValue(JCDropDownButton.DropButtonStyleProperty, Singleton<JCCoreResource>.Instance.Dictionary["DropDownButton"] as System.Windows.Style);
            dropDownButton.SetValue(Control.BackgroundProperty, Singleton<JCCoreResource>.Instance.Dictionary["ToolbarBackground"] as System.Windows.Media.Brush);
            dropDownButton.SetValue(Control.BorderThicknessProperty, new Thickness(0));
            dropDownButton.DataContext = this;
            return dropDownButton;
        }
        #endregion
    }
}
