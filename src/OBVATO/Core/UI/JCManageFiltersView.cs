/*
 * Modal dialog model for choosing which filters of a FilterCollection are selected. The
 * constructor turns every filter into a JCManageFitlerItemView row. Rows are ticked when their key
 * is in the saved selection or, when no selection has been saved, in the collection's defaults.
 * The constructor also sorts and groups the collection's default view. The list's Changed event
 * sets IsDirty, which enables Save and Cancel. Save writes the keys of the ticked rows through
 * SaveFilters and closes the dialog with true on success, while Cancel closes it with false.
 */
using System;
using System.ComponentModel;
using System.Linq;
using OBVATO.Core.UI.Controls;
using OBVATO.Utilities;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using OBVATO.Core.Filter;

namespace OBVATO.Core.UI
{
    public class JCManageFiltersView : JCCoreView
    {
        /// <summary>
        /// The flag starts false, so both commands stay disabled until the row list reports a
        /// change.
        /// </summary>
        private bool m_IsDirty = false;
        private ObservableItemCollection<JCManageFitlerItemView> m_FilterItems;
        private System.Windows.Input.ICommand m_SaveCommand;
        private System.Windows.Input.ICommand m_CancelCommand;
        /// <summary>
        /// Kept so that Save can write the new selection back to the same collection.
        /// </summary>
        private Core.Filter.FilterCollection m_Filters;

        public JCManageFiltersView(Core.Filter.FilterCollection filters)
            : base(null, null)
        {
            m_Filters = filters;
            System.Collections.Generic.IEnumerable<Core.Filter.IFilter> all = filters.GetAllFilters(false);

            FilterCollectionSettings settings = filters.GetFilterSetting();
            // The set gives fast key lookup per row. This first instance is replaced in both
            // branches below.
            System.Collections.Generic.HashSet<string> currentFilters = new System.Collections.Generic.HashSet<string>();
            ObservableItemCollection<JCManageFitlerItemView> items = new ObservableItemCollection<JCManageFitlerItemView>();
            // Defaults apply only when the settings or their SelectedFilters list are null. A
            // saved empty list is kept, so in that case no row starts ticked.
            if(settings == null || settings.SelectedFilters == null)
            {
                currentFilters = new System.Collections.Generic.HashSet<string>(filters.GetDefaultFilters(false).Select(x => x.Key));
            }
            else
            {
                currentFilters = new System.Collections.Generic.HashSet<string>(settings.SelectedFilters);
            }
            foreach(Core.Filter.IFilter filter in all)
            {
                // Checked is set in the initializer, before the Changed handler is attached, so
                // building the rows does not mark the view dirty.
                items.Add(new JCManageFitlerItemView() { Key = filter.Key, Name = filter.Name, GroupKey = filter.GroupKey, GroupName = filter.GroupName, Checked = currentFilters.Contains(filter.Key) });
            }

            items.Changed += new EventHandler(selectedFilterKeys_Changed);

            // The default view is the one an ItemsControl bound to this collection displays, so
            // the sorting and grouping set here appear in the dialog.
            ICollectionView view = CollectionViewSource.GetDefaultView(items);
            // Sort descriptions apply in the order they are added: first by GroupName, then by
            // Name within equal group names. Grouping uses GroupKey, so groups follow the
            // group-name order.
            view.SortDescriptions.Add(new System.ComponentModel.SortDescription("GroupName", System.ComponentModel.ListSortDirection.Ascending));
            view.GroupDescriptions.Add(new PropertyGroupDescription("GroupKey"));
            view.SortDescriptions.Add(new System.ComponentModel.SortDescription("Name", System.ComponentModel.ListSortDirection.Ascending));

            m_FilterItems = items;
        }

        public bool ShowDialog()
        {
            Title = UIStrings.FiltersManagement;
            JCEmptyWindow dialog = new JCEmptyWindow()
            {
                JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["SettingsIcon"] as Style,
                Height = 600,
                Width = 400,
                WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen
            };
            // The close permission is set before showing the dialog. The bool that ShowModal
            // returns is passed back to the caller as it is.
            ContainerManager.CanCloseParentWindow = true;
            return ContainerManager.ShowModal(dialog, Title, ControlView, this);
        }

        /// <summary>
        /// Gets a value indicating whether this instance has unsaved changes.
        /// </summary>
        public bool IsDirty
        {
            get
            {
                return m_IsDirty;
            }
            set
            {
                if(m_IsDirty != value)
                {
                    m_IsDirty = value;
                    NotifyPropertyChanged("IsDirty");
                }
            }
        }

        #region Binding

        /// <summary>
        /// Gets or sets the FilterItems.
        /// </summary>
        public ObservableItemCollection<JCManageFitlerItemView> FilterItems
        {
            get
            {
                return m_FilterItems;
            }
            set
            {
                if(m_FilterItems != value)
                {
                    m_FilterItems = value;
                    NotifyPropertyChanged("FilterItems");
                }
            }
        }

        #endregion
        protected override System.Windows.FrameworkElement GetDefaultControl()
        {
            // The control takes this view as its DataContext so it can bind FilterItems,
            // SaveCommand and CancelCommand.
            return new JCManageFiltersControl() { DataContext = this };
        }

        private void selectedFilterKeys_Changed(object sender, EventArgs e)
        {
            // Nothing in this class sets IsDirty back to false, so after the first change both
            // commands remain enabled.
            IsDirty = true;
        }

        #region Commands

        /// <summary>
        /// Gets the save command.
        /// </summary>
        public ICommand SaveCommand
        {
            get
            {
                if(m_SaveCommand == null)
                {
                    // Created on first access and then reused. Whether it can execute is decided
                    // by IsDirty.
                    m_SaveCommand = new NamedRelayCommand("", new Action<object>(ExecuteSaveCommand), new Predicate<object>(CanExecuteSaveCommand));
                }

                return m_SaveCommand;
            }
        }
        /// <summary>
        /// Executes the save command.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        private void ExecuteSaveCommand(object parameter)
        {
            Core.DataObjects.Status status = Core.DataObjects.Status.Ok;
            // Only the keys of ticked rows are stored, in a new settings object that replaces the
            // whole saved selection.
            status = m_Filters.SaveFilters(new FilterCollectionSettings() { SelectedFilters = FilterItems.Where(x => x.Checked).Select(x => x.Key).ToList() });
            if(status == Core.DataObjects.Status.Ok)
            {
                ContainerManager.CanCloseParentWindow = true;
                ContainerManager.CloseContainer(true);
            }
            else
            {
                // On failure the dialog stays open and shows the status text, so the user can
                // retry or cancel.
                JCMsgBox.ShowError(CoreStringsHelper.GetStatusString(status), UIStrings.ErrorCaption);
            }
        }

        /// <summary>
        /// Determines whether this instance [can execute save command] the specified parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns>
        ///   <c>true</c> if this instance [can execute save command] the specified parameter; otherwise, <c>false</c>.
        /// </returns>
        private bool CanExecuteSaveCommand(object parameter)
        {
            return IsDirty;
        }

        /// <summary>
        /// Gets the cancel command.
        /// </summary>
        public ICommand CancelCommand
        {
            get
            {
                if(m_CancelCommand == null)
                {
                    m_CancelCommand = new NamedRelayCommand("", new Action<object>(ExecuteCancelCommand), new Predicate<object>(CanExecuteCancelCommand));
                }

                return m_CancelCommand;
            }
        }

        /// <summary>
        /// Executes the cancel command.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        private void ExecuteCancelCommand(object parameter)
        {
            ContainerManager.CanCloseParentWindow = true;
            ContainerManager.CloseContainer(false);
        }

        /// <summary>
        /// Determines whether this instance [can execute cancel command] the specified parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns>
        ///   <c>true</c> if this instance [can execute cancel command] the specified parameter; otherwise, <c>false</c>.
        /// </returns>
        private bool CanExecuteCancelCommand(object parameter)
        {
            // Cancel is gated on IsDirty like Save, so it is disabled until the list changes.
            return IsDirty;
        }

        #endregion
    }
}
