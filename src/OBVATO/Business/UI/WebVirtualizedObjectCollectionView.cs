/*
 * Base for list views whose rows come from a virtualized web collection of T. It creates the
 * collection and its filters, keeps ListForm (the search text plus the filter forms of filters
 * that have values) in step with them, and resolves selected rows to T objects or integer ids.
 * Initialization builds the column definitions and the collection, then DoInitialize fills
 * ListForm, loads from index 0 and queues a RealCount update. Filter edits, clearing and the
 * active/inactive/all toggle queue work on throttlers that run under m_TaskSync, raise IsLoading
 * while working and end with OnCollectionRefreshed.
 */
using OBVATO.Core;
using OBVATO.Core.Conflict;
using OBVATO.Core.GoogleCalendar;
using OBVATO.Core.UI;
using OBVATO.Core.UI.DataMining;
using OBVATO.Core.UI.DataMining.Interfaces;
using OBVATO.Core.UI.DataMining.Model;
using OBVATO.WebApi.Client;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime;
using System.Windows.Input;
using OBVATO.Utilities;
using System.Windows;
using OBVATO.Core.UI.Controls;
using System.Windows.Data;
using AlvoBex.Client;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// T is the data contract type held by each virtual list item; derived views supply the
    /// collection, the filters and how an id is read from a T.
    /// </summary>
    public abstract class WebVirtualizedObjectCollectionView<T> : WebVirtualCollectionView
        where T : class
    {
        /// <summary>
        /// Backing field for RealCount, written only by the queued work in OnCollectionRefreshed.
        /// </summary>
        private long m_RealCount;
        /// <summary>
        /// Lazily created in the AcceptSelectionCommand getter.
        /// </summary>
        private ICommand m_AcceptSelectionCommand;
        private ICommand m_ToggleFilterActiveCommand;
        /// <summary>
        /// Built once, on first access, with three entries: active, inactive and all.
        /// </summary>
        private ObservableCollection<NamedRelayCommand> m_ToggleFilterActiveCommands;
        /// <summary>
        /// Queues the RealCount update started by OnCollectionRefreshed; built from the base
        /// class's cancellation token source.
        /// </summary>
        protected JCThrottler m_OnCollectionRefreshedThrottler;

    #region Methods - Builder
        public WebVirtualizedObjectCollectionView(WebAPIClient api, ListForm listForm, JCContainerManager containerManager = null)
            : base(api, containerManager)
        {
            // ListForm is assigned before anything else, since DoInitialize and the filter updates
            // write Filter and Filters into it.
            this.ListForm = listForm;
            // throttlers
            m_OnCollectionRefreshedThrottler = new JCThrottler(1, TimeSpan.FromSeconds(1), true, m_CancellationToken.Token);
        }
    #endregion

    #region Methods - Abstract
        /// <summary>
        /// Creates the underlying collection. Must be indepent of the "T" type.
        /// </summary>
        /// <returns>Newly created empty filterable collection.</returns>
        protected abstract IList CreateCollection();
        /// <summary>
        /// Creates all the available filters for the collections. Only the Filters with values will apply.
        /// </summary>
        /// <returns>Newly created observable collection of filterViewModels.</returns>
        protected abstract ObservableItemCollection<FilterViewModel> CreateFilters();
        /// <summary>
        /// Read from a loaded item's Data; GetSelectedId and GetSelectedIds return these values.
        /// </summary>
        protected abstract int GetVirtualObjectId(T virtualObject);
    #endregion

    #region Methods - Virtual
        #region Initialization
        /// <summary>
        /// The callback runs on the worker task after the lock is released, not on the
        /// continuation, and it is skipped entirely when the collection is not a
        /// VirtualizedDatacontractCollection&lt;T&gt;.
        /// </summary>
        public void InitializeAsync(Action onInitialiseCompleted = null)
        {
            BuildColumnDefinitions();
            Collection = CreateCollection();
            // Captured in a local so the task works on the collection created here, even if
            // Collection is replaced before the task runs.
            var virtualizedObjects = VirtualizedObjects;
            if (virtualizedObjects == null) return;

            JCUIDispatcher.ContinueWithUI(
                JCUIDispatcher.ExecuteTask(
                    () =>
                    {
                        // Holding m_TaskSync keeps initialization from running at the same time as
                        // the queued filter, clear and count work, which take the same lock.
                        lock (m_TaskSync)
                        {
                            // Increment counter when we are initializing the data.
                            IsLoading++;
                            DoInitialize(virtualizedObjects, SelectedFilters, Filter);
                            // Decrement once done.
                            IsLoading--;
                        }

                        // Execute the callback if any.
                        if (onInitialiseCompleted != null)
                            onInitialiseCompleted();
                    }), () =>
                    {
                        // Once loading is finished, WPF's CommandManager is asked to re-evaluate
                        // CanExecute, because commands such as the filter toggle depend on
                        // IsLoading.
                        CommandManager.InvalidateRequerySuggested();
                    }, false);
        }

        /// <summary>
        /// Synchronous counterpart of InitializeAsync: same steps on the calling thread, with no
        /// IsLoading change, no lock and no callback.
        /// </summary>
        public void Initialize()
        {
            BuildColumnDefinitions();
            Collection = CreateCollection();
            if (VirtualizedObjects == null) return;

            DoInitialize(VirtualizedObjects, SelectedFilters, Filter);
        }

        /// <summary>
        /// Fills ListForm with the search text and the filter forms, then loads from index 0; the
        /// ListForm values are set before that first Load call.
        /// </summary>
        protected virtual void DoInitialize(VirtualizedDatacontractCollection<T> virtualizedObjects, string selectedFilters, string searchString)
        {
            ListForm.Filter = searchString;

            var filters = CreateFilters(); // attention: this method is required to work without the collection nor the column definitions.
            // selectedFilters is the string form of earlier selections; it is applied to the new
            // filters before their forms are copied into ListForm.
            SetSelectedFilters(selectedFilters, filters);
            CustomFilters = filters;
            // Only filters for which HasValues() is true reach ListForm, so filters without values
            // do not restrict the query.
            ListForm.Filters = filters.Where(x => x.HasValues()).Select(x => x.GetFilterForm()).ToList();

            virtualizedObjects.Load(0);
            // Queues a RealCount update; it runs later on the throttler, not inside this call.
            OnCollectionRefreshed();
        }

        /// <summary>
        /// Returns 0 when nothing is selected, the selection is not an IVirtualListItem, or its
        /// Data is null or not a T.
        /// </summary>
        public int GetSelectedId()
        {
            var selectedObjectId = default(int);
            if (SelectedItem != null && SelectedItem is IVirtualListItem)
            {
                var selectedItem = ((IVirtualListItem)SelectedItem);
                // The item is loaded on demand, so this call may fetch the row before the id can
                // be read.
                if (!selectedItem.IsLoaded)
                    selectedItem.Load();

                if (selectedItem.Data != null && selectedItem.Data is T)
                    selectedObjectId = GetVirtualObjectId((T)selectedItem.Data);
            }

            return selectedObjectId;
        }

        /// <summary>
        /// Every entry of SelectedItems must be an IVirtualListItem, because the foreach casts each
        /// one; entries whose Data is null or not a T are left out, and the result is empty when
        /// SelectedItems is null.
        /// </summary>
        public int[] GetSelectedIds()
        {
            List<int> selectedObjectIds = new List<int>();
            if (SelectedItems != null)
            {
                foreach (IVirtualListItem selectedItem in SelectedItems)
                {
                    if (!selectedItem.IsLoaded)
                        selectedItem.Load();

                    if (selectedItem.Data != null && selectedItem.Data is T)
                        selectedObjectIds.Add(GetVirtualObjectId((T)selectedItem.Data));
                }
            }
            return selectedObjectIds.ToArray();
        }

        /// <summary>
        /// Loads the selected row if needed and returns its T, or null when there is no usable
        /// selection.
        /// </summary>
        public T GetSelectedVirtualObject()
        {
            if (SelectedItem != null && SelectedItem is IVirtualListItem)
            {
                var selectedItem = ((IVirtualListItem)SelectedItem);
                if (!selectedItem.IsLoaded)
                    selectedItem.Load();

                if (selectedItem.Data != null && selectedItem.Data is T)
                    return (T)selectedItem.Data;
            }

            return default(T);
        }

        /// <summary>
        /// Same rules as GetSelectedIds, but returns the loaded T objects in selection order
        /// instead of their ids.
        /// </summary>
        public IEnumerable<T> GetSelectedVirtualObjects()
        {
            var virtualObjects = new List<T>();
            if (SelectedItems != null)
            {
                foreach (IVirtualListItem selectedItem in SelectedItems)
                {
                    if (!selectedItem.IsLoaded)
                        selectedItem.Load();

                    if (selectedItem.Data != null && selectedItem.Data is T)
                        virtualObjects.Add((T)selectedItem.Data);
                }
            }
            return virtualObjects;
        }

        /// <summary>
        /// Sets up the view as a picker: opening an item accepts the selection, so OpenItemCommand
        /// is set before Initialize builds the view.
        /// </summary>
        public void InitializeFind()
        {
            OpenItemCommand = AcceptSelectionCommand;
            Initialize();

            CloseOnSelect = true;
            RightToolbarItems.Clear();
            // The right toolbar is cleared and left with just the OK button, which runs
            // AcceptSelectionCommand.
            RightToolbarItems.Insert(0, new JCStandardToolbarItemModel(JCCoreResource.Instance.Dictionary["ToolbarOkIconButton"] as Style, AcceptSelectionCommand, UIStrings.TxtAcceptSelect));
            LeftToolbarItems.Clear();
            // The left toolbar gets only the reset-filters button, which runs ClearFiltersCommand.
            LeftToolbarItems.Add(new JCStandardToolbarItemModel(JCCoreResource.Instance.Dictionary["RefreshButton"] as Style, ClearFiltersCommand, UIStrings.ResetFilters));
        }
        #endregion

        /// <summary>
        /// True only when filters and a collection exist and no queued or initializing step has
        /// IsLoading raised.
        /// </summary>
        protected override bool CanUncheckFilters()
        {
            return CustomFilters != null && Collection != null && IsLoading == 0;
        }

        /// <summary>
        /// An item can be opened only once its row is loaded; the parameter is ignored.
        /// </summary>
        protected override bool CanExecuteOpenItem(object paramter)
        {
            return SelectedItem != null && SelectedItem.IsLoaded;
        }
        
        /// <summary>
        /// Rebuilds the filter set from CreateFilters while carrying over the current selections
        /// through their string form. It does nothing when CustomFilters or Collection is still
        /// null.
        /// </summary>
        protected internal override void UpdateFilter()
        {
            // commandThrottler
            m_UpdateFilterThrottler.Queue(() =>
                {
                    lock (m_TaskSync)
                    {
                        // Increment counter when we are initializing the data.
                        if (CustomFilters != null && Collection != null)
                        {
                            IsLoading++;

                            // The ListForm changes and Refresh happen inside DeferRefresh on the
                            // collection.
                            using (VirtualizedObjects.DeferRefresh())
                            {
                                ListForm.Filter = Filter;
                                // The selections are read from the old filters before
                                // CustomFilters is replaced; with the order reversed, the new,
                                // empty filters would be read and the selections lost.
                                var filterString = GetSelectedFilters(this.CustomFilters);
                                CustomFilters = CreateFilters();
                                SetSelectedFilters(filterString, CustomFilters);
                                ListForm.Filters = CustomFilters.Where(x => x.HasValues()).Select(x => x.GetFilterForm()).ToList();
                                VirtualizedObjects.Refresh();
                            }

                            OnCollectionRefreshed();
                            // Decrement once done.
                            IsLoading--;
                        }
                    }
                }, null);
        }

        /// <summary>
        /// The parameter is ignored; toggling is allowed only while IsLoading is zero.
        /// </summary>
        private bool CanExecuteToggleFilterActiveCommand(string p)
        {
            return IsLoading == 0;
        }

        /// <summary>
        /// Unlike UpdateFilter, keeps the current CustomFilters objects and only copies their forms
        /// into ListForm again before refreshing.
        /// </summary>
        protected override void UpdateCustomFilters()
        {
            // commandThrottler
            m_UpdateCustomFiltersThrottler.Queue(() =>
            {
                lock (m_TaskSync)
                {
                    if (VirtualizedObjects != null)
                    {
                        // Increment counter when we are initializing the data.
                        IsLoading++;

                        ListForm.Filters = CustomFilters.Where(x => x.HasValues()).Select(x => x.GetFilterForm()).ToList();
                        VirtualizedObjects.Refresh();

                        OnCollectionRefreshed();
                        // Decrement once done.
                        IsLoading--;
                    }
                }
            }, null);
        }
    #endregion

    #region Members

        /// <summary>
        /// Null whenever Collection is not a VirtualizedDatacontractCollection&lt;T&gt;, including
        /// before CreateCollection has run.
        /// </summary>
        protected VirtualizedDatacontractCollection<T> VirtualizedObjects
        {
            get { return Collection as VirtualizedDatacontractCollection<T>; }
        }
        public ListForm ListForm { get; set; }
        /// <summary>
        /// String form of the filter selections, applied by DoInitialize through
        /// SetSelectedFilters.
        /// </summary>
        public string SelectedFilters { get; set; }

        /// <summary>
        /// Count reported by the collection's GetRealCount, set only from OnCollectionRefreshed;
        /// listeners are notified only when the value changes.
        /// </summary>
        public long RealCount
        {
            get { return m_RealCount; }
            set
            {
                if (m_RealCount != value)
                {
                    m_RealCount = value;
                    NotifyPropertyChanged("RealCount");
                }
            }
        }

    #endregion

    #region Methods - Nested
        /// <summary>
        /// Clears the search text and cleans every custom filter inside one DeferRefresh, then
        /// queues a count update. It uses CustomFilters and VirtualizedObjects directly;
        /// CanUncheckFilters tests that filters and a collection exist.
        /// </summary>
        protected override void UncheckFilters()
        {
            m_UncheckFiltersThrottler.Queue(() =>
                {
                    lock (m_TaskSync)
                    {
                        // Increment counter when we are initializing the data.
                        IsLoading++;

                        using (VirtualizedObjects.DeferRefresh())
                        {
                            // Filter is set only when it is not already empty, so an empty search
                            // text is not reassigned.
                            if (!string.IsNullOrEmpty(Filter))
                                Filter = string.Empty;

                            foreach (var filter in CustomFilters)
                                filter.Clean();
                        }

                        OnCollectionRefreshed();
                        // Decrement once done.
                        IsLoading--;
                    }
                }, null);
        }

        /// <summary>
        /// Throttled, so a burst of refreshes is coalesced by m_OnCollectionRefreshedThrottler
        /// before RealCount is read again.
        /// </summary>
        protected virtual void OnCollectionRefreshed()
        {
            // throttle commands
            m_OnCollectionRefreshedThrottler.Queue(() =>
            {
                lock (m_TaskSync)
                {
                    // IsLoading stays raised during GetRealCount, so IsLoading-bound controls and
                    // the filter commands' CanExecute checks see a load in progress.
                    IsLoading++;
                    if (VirtualizedObjects != null)
                    {
                        RealCount = VirtualizedObjects.GetRealCount();
                    }
                    IsLoading--;
                }
            }, null);
        }
    #endregion
    #region Commands
        /// <summary>
        /// The AcceptSelection command of this instance of the WebVirtualizedObjectCollectionView.
        /// </summary>
        public ICommand AcceptSelectionCommand
        {
            get
            {
                if (m_AcceptSelectionCommand == null)
                    m_AcceptSelectionCommand = new NamedRelayCommand("", ExecuteAcceptSelectionCommand, CanExecuteAcceptSelectionCommand);

                return m_AcceptSelectionCommand;
            }
        }

        /// <summary>
        /// Executes the AcceptSelection command of this instance of the WebVirtualizedObjectCollectionView.
        /// </summary>
        /// <param name="parameter">The command parameter.</param>
        private void ExecuteAcceptSelectionCommand(object parameter)
        {
            // Closes the hosting container with true; the selection itself is read afterwards
            // through the GetSelected methods.
            ContainerManager.CloseContainer(true);
        }

        /// <summary>
        /// Determines whether the AcceptSelection command can be executed.
        /// </summary>
        /// <param name="parameter">The command parameter.</param>
        /// <returns>true, if the command can be executed in the given circumstances; false, otherwise.</returns>
        private bool CanExecuteAcceptSelectionCommand(object parameter)
        {
            // Enabled as soon as at least one item is selected, loaded or not.
            return SelectedItems.Any();
        }
        #endregion

        #region Support methods
        /// <summary>
        /// Called with a null view type, so each execution cycles Active to Inactive to All and
        /// back to Active.
        /// </summary>
        public ICommand ToggleFilterActiveCommand
        {
            get
            {
                if (m_ToggleFilterActiveCommand == null)
                {
                    m_ToggleFilterActiveCommand = new RelayCommand(x => ExecuteToggleFilterActiveCommand(null), x => CanExecuteToggleFilterActiveCommand(null));
                }

                return m_ToggleFilterActiveCommand;
            }
        }

        /// <summary>
        /// Drop-down entries that each set one view type directly instead of cycling; all share the
        /// same IsLoading check.
        /// </summary>
        public ObservableCollection<NamedRelayCommand> ToggleFilterActiveCommands
        {
            get
            {
                if (m_ToggleFilterActiveCommands == null)
                {
                    m_ToggleFilterActiveCommands = new ObservableCollection<NamedRelayCommand>();
                    m_ToggleFilterActiveCommands.Add(new NamedRelayCommand(UIStrings.FilterActive, x => ExecuteToggleFilterActiveCommand(ActiveViewType.Active), x => CanExecuteToggleFilterActiveCommand(null)));
                    m_ToggleFilterActiveCommands.Add(new NamedRelayCommand(UIStrings.FilterInactive, x => ExecuteToggleFilterActiveCommand(ActiveViewType.Inactive), x => CanExecuteToggleFilterActiveCommand(null)));
                    m_ToggleFilterActiveCommands.Add(new NamedRelayCommand(UIStrings.FilterAll, x => ExecuteToggleFilterActiveCommand(ActiveViewType.All), x => CanExecuteToggleFilterActiveCommand(null)));
                }

                return m_ToggleFilterActiveCommands;
            }
        }


        /// <summary>
        /// Any view type other than Active or Inactive uses the All button style.
        /// </summary>
        public Style ToggleFilterActiveStyle
        {
            get
            {
                switch (ActiveViewType)
                {
                    case ActiveViewType.Active:
                        return JCCoreResource.Instance.Dictionary["FilterActiveButton"] as Style;

                    case ActiveViewType.Inactive:
                        return JCCoreResource.Instance.Dictionary["FilterInactiveButton"] as Style;

                    default:
                        return JCCoreResource.Instance.Dictionary["FilterAllButton"] as Style;
                }
            }
        }

        /// <summary>
        /// Same mapping as ToggleFilterActiveStyle, using the matching UI strings.
        /// </summary>
        public string ToggleFilterActiveToolTip
        {
            get
            {
                switch (ActiveViewType)
                {
                    case AlvoBex.Client.ActiveViewType.Active:
                        return UIStrings.FilterActive;

                    case AlvoBex.Client.ActiveViewType.Inactive:
                        return UIStrings.FilterInactive;

                    default:
                        return UIStrings.FilterAll;
                }
            }
        }

        /// <summary>
        /// Starts at All, so no active/inactive restriction is selected until the user toggles.
        /// </summary>
        private ActiveViewType m_ActiveViewType = ActiveViewType.All;
        public ActiveViewType ActiveViewType
        {
            get
            {
                return m_ActiveViewType;
            }
            set
            {
                if (m_ActiveViewType != value)
                {
                    m_ActiveViewType = value;
                    // Style and tooltip are derived from this value, so their change notifications
                    // are raised here too, keeping the bound button in step.
                    NotifyPropertyChanged("ActiveViewType");
                    NotifyPropertyChanged("ToggleFilterActiveStyle");
                    NotifyPropertyChanged("ToggleFilterActiveToolTip");
                }
            }
        }

        /// <summary>
        /// Collapsed by default; a derived view must set it to Visible for the toggle button to
        /// show.
        /// </summary>
        private Visibility m_ToggleFilterActiveVisible = Visibility.Collapsed;
        public Visibility ToggleFilterActiveVisible
        {
            get
            {
                return m_ToggleFilterActiveVisible;
            }
            set
            {
                if (m_ToggleFilterActiveVisible != value)
                {
                    m_ToggleFilterActiveVisible = value;
                    NotifyPropertyChanged("ToggleFilterActiveVisible");
                }
            }
        }

        /// <summary>
        /// Builds the toggle button in code, with every binding resolved against this view through
        /// DataContext; IsEnabled follows IsLoading through JCNullOrEmptyConverter.
        /// </summary>
        protected FrameworkElement GetFilterActiveCommandButton()
        {
            var btnToggle = new JCDropDownButton();
            var cmdBinding = new Binding("ToggleFilterActiveCommand");
            btnToggle.SetBinding(JCDropDownButton.CommandProperty, cmdBinding);

            var cmdListBinding = new Binding("ToggleFilterActiveCommands");
            btnToggle.SetBinding(JCDropDownButton.CommandListProperty, cmdListBinding);

            Binding toolTipBinding = new Binding("ToggleFilterActiveToolTip");
            btnToggle.SetBinding(JCDropDownButton.ToolTipProperty, toolTipBinding);

            var styleBinding = new Binding("ToggleFilterActiveStyle");
            btnToggle.SetBinding(JCDropDownButton.ButtonStyleProperty, styleBinding);

            var visibilityBinding = new Binding("ToggleFilterActiveVisible");
            btnToggle.SetBinding(JCDropDownButton.VisibilityProperty, visibilityBinding);

            var enableBinding = new Binding("IsLoading");
            enableBinding.Converter = new JCNullOrEmptyConverter();
            btnToggle.SetBinding(JCDropDownButton.IsEnabledProperty, enableBinding);

            btnToggle.SetValue(JCDropDownButton.DropButtonStyleProperty, JCCoreResource.Instance.Dictionary["DropDownButton"] as Style);
            btnToggle.BorderThickness = new Thickness(0);
            btnToggle.DataContext = this;
            return btnToggle;
        }

        /// <summary>
        /// Hook that runs after ActiveViewType has changed and before UpdateFilter queues the
        /// rebuild, so an override can adjust state the new filters depend on.
        /// </summary>
        protected virtual void DoToggleFilterActive()
        {
        }

        /// <summary>
        /// A value sets the view type directly; null advances the cycle. In both cases the filters
        /// are rebuilt, e.g. null while on Inactive moves to All and then calls UpdateFilter.
        /// </summary>
        private void ExecuteToggleFilterActiveCommand(ActiveViewType? viewType)
        {
            if (viewType.HasValue)
                ActiveViewType = viewType.Value;
            else
            {
                switch (ActiveViewType)
                {
                    case AlvoBex.Client.ActiveViewType.Active:
                        ActiveViewType = AlvoBex.Client.ActiveViewType.Inactive;
                        break;
                    case AlvoBex.Client.ActiveViewType.Inactive:
                        ActiveViewType = AlvoBex.Client.ActiveViewType.All;
                        break;
                    default:
                        ActiveViewType = AlvoBex.Client.ActiveViewType.Active;
                        break;
                }
            }
            DoToggleFilterActive();
            // UpdateFilter has no effect until filters and a collection exist.
            UpdateFilter();
        }

        #endregion
    }
}
