/*
 * Builds a WPF DataGrid whose columns and footer cells are generated in code from a list of column
 * definitions, and keeps it in step with a collection model found in its DataContext. Assigning
 * ColumnDefinitions runs SetColumns, which sends each definition through CreateColumn to one of
 * the template builders and pairs the result with a footer from CreateFooter. When the DataContext
 * is an ICollectionModel, its add, remove, filter and selection events drive row animations,
 * scrolling, selection and focus, while sorting and column reordering ask the model to save its
 * pivot settings. Double-click and Enter hand the selected item to ItemFoundCommand, and the
 * select-all command binding and ToggleSelectAllCheck share one toggle flag.
 */
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

using OBVATO.Utilities;

namespace OBVATO.Core.UI
{
    /// <summary>
    /// Grid state is held in the Columns collection and the parallel Footers collection; in this
    /// class both are only changed together, by SetColumns.
    /// </summary>
    public class JCPivotDataGrid : DataGrid
    {
        /// <summary>
        /// Margin used for footer text, decimal cells, highlight cells and icons.
        /// </summary>
        private const int DEFAULT_MARGIN = 5;
        /// <summary>
        /// Margin used for plain text cells and array tiles.
        /// </summary>
        private const int TEXTBLOCK_MARGIN = 7;

        /// <summary>
        /// Created on first use by the Log property.
        /// </summary>
        private Logger m_logger;
        /// <summary>
        /// Direction of the next select-all toggle: true means the next call without a bool
        /// parameter selects everything. ExecuteToggleSelectAll flips it after every run, so this
        /// starting value makes the first such call select all.
        /// </summary>
        private bool m_SelectedAll = true;

        public JCPivotDataGrid()
            : base()
        {
            // Each grid gets its own collection here, because a collection given as the dependency
            // property's default value would be shared by every instance.
            Footers = new ObservableCollection<object>();

            // Sorting goes through gridSorting so columns with a sort converter get a custom
            // comparer.
            Sorting += gridSorting;
            DataContextChanged += Data_DataContextChanged;
            Loaded += Data_Loaded;

            // Reordering columns asks the model to persist the new pivot layout.
            ColumnReordered += JCPivotDataGrid_ColumnReordered;

            // The routed SelectAll command (Ctrl+A) goes to the grid's own handler, which replaces
            // the default select-all and keeps the toggle flag in step.
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.SelectAll, CommandBindingExecuteSelectAll));
        }

        ~JCPivotDataGrid()
        {
        }

        #region Dependency Properties

        /// <summary>
        /// Runs whenever a new ColumnDefinitions value is assigned; the grid then rebuilds all
        /// columns from a list made from it. Assigning null leaves the current columns and footers
        /// in place. Adding or removing items inside the same collection object does not run this,
        /// because the property value itself does not change.
        /// </summary>
        private static void OnColumnDefinitionsChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            var target = d as JCPivotDataGrid;
            if (target != null)
            {
                if (target.ColumnDefinitions != null)
                {
                    target.SetColumns(target.ColumnDefinitions.ToList<JCColumnDefinition>());
                }
            }
        }

        /// <summary>
        /// Source of the generated columns; see OnColumnDefinitionsChanged for when a rebuild
        /// happens.
        /// </summary>
        public IEnumerable<JCColumnDefinition> ColumnDefinitions
        {
            get { return (IEnumerable<JCColumnDefinition>)GetValue(ColumnDefinitionsProperty); }
            set { SetValue(ColumnDefinitionsProperty, value); }
        }

        public static readonly DependencyProperty ColumnDefinitionsProperty =
            DependencyProperty.Register("ColumnDefinitions", typeof(IEnumerable<JCColumnDefinition>),
            typeof(JCPivotDataGrid),
            new UIPropertyMetadata(null, OnColumnDefinitionsChanged));

        /// <summary>
        /// Defaults to Collapsed, so footers stay hidden until a binding or setter shows them.
        /// </summary>
        public Visibility FootersVisibility
        {
            get { return (Visibility)GetValue(FootersVisibilityProperty); }
            set { SetValue(FootersVisibilityProperty, value); }
        }

        public static readonly DependencyProperty FootersVisibilityProperty =
            DependencyProperty.Register("FootersVisibility", typeof(Visibility),
            typeof(JCPivotDataGrid),
            new UIPropertyMetadata(Visibility.Collapsed));

        /// <summary>
        /// Holds one footer per generated column, in the same order as Columns; SetColumns clears
        /// and refills it.
        /// </summary>
        public ObservableCollection<object> Footers
        {
            get { return (ObservableCollection<object>)GetValue(FootersProperty); }
            set { SetValue(FootersProperty, value); }
        }

        public static readonly DependencyProperty FootersProperty =
            DependencyProperty.Register("Footers", typeof(ObservableCollection<object>),
            typeof(JCPivotDataGrid),
            new UIPropertyMetadata());



        /// <summary>
        /// Receives the selected item when a row is double-clicked or Enter is pressed, provided
        /// CanExecute returns true for it.
        /// </summary>
        public ICommand ItemFoundCommand
        {
            get { return (ICommand)GetValue(ItemFoundCommandProperty); }
            set { SetValue(ItemFoundCommandProperty, value); }
        }

        public static readonly DependencyProperty ItemFoundCommandProperty =
            DependencyProperty.Register("ItemFoundCommand", typeof(ICommand),
            typeof(JCPivotDataGrid),
            new UIPropertyMetadata(null));



        /// <summary>
        /// Set to the grid's SelectedItems list on every selection change, so a binding can read
        /// the current multi-selection.
        /// </summary>
        public IList SelectedItemsList
        {
            get { return (IList)GetValue(SelectedItemsListProperty); }
            set { SetValue(SelectedItemsListProperty, value); }
        }

        public static readonly DependencyProperty SelectedItemsListProperty =
            DependencyProperty.Register("SelectedItemsList", typeof(IList),
            typeof(JCPivotDataGrid),
            new PropertyMetadata(null));

        #endregion

        #region Event Handlers

        /// <summary>
        /// Moves model event subscriptions from the old DataContext to the new one; without
        /// unhooking, an old model would keep driving this grid's scrolling, selection and
        /// animations. A DataContext that is not an ICollectionModel is simply ignored.
        /// </summary>
        private void Data_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ICollectionModel model = null;

            //Clean up
            if (e.OldValue != null)
            {
                model = e.OldValue as ICollectionModel;
                if (model != null)
                {
                    model.ItemAdded -= ItemAdded;
                    model.ItemRemoved -= ItemRemoved;
                    model.FilterChanged -= FilterChanged;
                    model.ItemsSelectionChanged -= ItemsSelectionChanged;
                }
            }

            //Hook up events
            if (e.NewValue != null)
            {
                model = e.NewValue as ICollectionModel;
                if (model != null)
                {
                    model.ItemAdded += ItemAdded;
                    model.ItemRemoved += ItemRemoved;
                    model.FilterChanged += FilterChanged;
                    model.ItemsSelectionChanged += ItemsSelectionChanged;
                }
            }
        }

        /// <summary>
        /// Mirrors a selection made by the model into the grid, then brings the first selected item
        /// into view. Nothing happens while the grid is not visible.
        /// </summary>
        private void ItemsSelectionChanged(object sender, object[] items)
        {
            if (IsVisible)
            {
                SetSelectedItems(items);
                // An empty array clears the grid's selection and stops here, since there is no row
                // to scroll to.
                if (items.Length == 0)
                    return;

                // Forces a layout pass so row containers for the current items exist before they
                // are looked up.
                UpdateLayout();

                if (items != null && items.Length > 0)
                {
                    // With row virtualization an off-screen row has no container, so the item is
                    // scrolled into view and the lookup is tried a second time.
                    var container = ItemContainerGenerator.ContainerFromItem(items[0]) as DataGridRow;
                    if (container == null)
                    {
                        ScrollIntoView(items[0]);
                        container = ItemContainerGenerator.ContainerFromItem(items[0]) as DataGridRow;
                    }

                    if (container != null)
                        container.BringIntoView();
                }
            }
        }

        /// <summary>
        /// Replaces the whole selection inside one begin/end batch so selection handling runs once
        /// rather than per item. If a batch is already open the call does nothing.
        /// </summary>
        private void SetSelectedItems(IEnumerable selectedItems)
        {
            if (!IsUpdatingSelectedItems)
            {
                BeginUpdateSelectedItems();
                SelectedItems.Clear();
                foreach (var item in selectedItems)
                    SelectedItems.Add(item);
                EndUpdateSelectedItems();
            }
        }

        /// <summary>
        /// Runs when the model reports a new item: realizes and scrolls to its row, awaits the
        /// grow-and-fade-in animation, and only then selects the item and focuses its first cell.
        /// Nothing happens while the grid is hidden, and nothing after the lookup if no row
        /// container could be obtained.
        /// </summary>
        private async void ItemAdded(object sender, object item)
        {
            if (IsVisible)
            {
                UpdateLayout();

                var container = ItemContainerGenerator.ContainerFromItem(item) as DataGridRow;
                if (container == null)
                {
                    ScrollIntoView(item);
                    container = ItemContainerGenerator.ContainerFromItem(item) as DataGridRow;
                }

                if (container != null)
                {
                    //Scroll DataGridRow to BringIntoView
                    container.BringIntoView();

                    //Animate DataGridRow
                    await GetAddedItemStoryBoard(container).BeginAsync();

                    //Bring item into selection
                    SelectedItem = item;

                    //Focus on 1st cell for proper keyboard navigation
                    var cell = GetCell(this, container, 0);
                    // Focusing a cell rather than just the row lets arrow-key navigation start
                    // from column 0.
                    if (cell != null)
                        cell.Focus();
                }
            }
        }

        /// <summary>
        /// Plays the shrink-and-fade-out animation on the removed item's row. A row without a
        /// container, such as one scrolled out of a virtualized view, is not animated and the task
        /// finishes at once. The item itself is not removed from any collection here.
        /// </summary>
        private async Task ItemRemoved(object sender, object item)
        {
            var container = ItemContainerGenerator.ContainerFromItem(item) as DataGridRow;
            if (container != null)
            {
                //Animate DataGridRow
                await GetRemovedItemStoryBoard(container).BeginAsync();
            }
        }

        /// <summary>
        /// After a filter change the selected row may have moved or scrolled away, so it is
        /// scrolled back into view.
        /// </summary>
        private void FilterChanged(object sender, EventArgs e)
        {
            if (SelectedItem != null)
            {
                ScrollIntoView(SelectedItem);
            }
        }

        #endregion

        private void JCPivotDataGrid_ColumnReordered(object sender, DataGridColumnEventArgs e)
        {
            if (DataContext is ICollectionModel)
                ((ICollectionModel)DataContext).SavePivotSettings();
        }

        /// <summary>
        /// A JCDataGridTemplateColumn whose definition has a SortConverter is sorted by a
        /// ComparerWithConverter set as CustomSort on the items' default view, instead of by the
        /// DataGrid's own sort. Every other column falls through to the default sort. In both cases
        /// the model saves its pivot settings afterwards.
        /// </summary>
        private void gridSorting(object sender, DataGridSortingEventArgs e)
        {
            var dgTemplateColumn = e.Column as JCDataGridTemplateColumn;
            if (dgTemplateColumn != null)
            {
                var dataGrid = (DataGrid)sender;

                IValueConverter converter = null;
                if (dgTemplateColumn.ColumnDefinition.SortConverter != null)
                    converter = dgTemplateColumn.ColumnDefinition.SortConverter;

                if (converter != null)
                {
                    // Marking the event handled stops the built-in sort from also running. The
                    // toggle below turns a column with no direction yet, or Descending, into
                    // Ascending, and Ascending into Descending; the cast expects the ItemsSource's
                    // default view to be a ListCollectionView.
                    e.Handled = true;

                    //Toggle the sorting direction
                    e.Column.SortDirection = e.Column.SortDirection == ListSortDirection.Ascending
                        ? ListSortDirection.Descending : ListSortDirection.Ascending;

                    ((ListCollectionView)CollectionViewSource.GetDefaultView(dataGrid.ItemsSource))
                        .CustomSort = new ComparerWithConverter(converter, e.Column.SortDirection.Value,
                            dgTemplateColumn.SortMemberPath, true);
                }
            }

            // Runs for every sort, custom or default, so the chosen sort is kept with the pivot
            // settings.
            if (DataContext is ICollectionModel)
                ((ICollectionModel)DataContext).SavePivotSettings();
        }

        /// <summary>
        /// Gives keyboard focus to the first cell of the selected row, realizing the row first if
        /// virtualization has not created it yet. Called through the dispatcher from Data_Loaded.
        /// </summary>
        private void FocusSelectedItem()
        {
            //Focus on selected row for proper keyboard navigation
            if (SelectedItem != null)
            {
                // Forces a layout pass so the row container can be found before falling back to
                // ScrollIntoView.
                UpdateLayout();

                var container = ItemContainerGenerator.ContainerFromItem(SelectedItem) as DataGridRow;
                if (container == null)
                {
                    ScrollIntoView(SelectedItem);
                    container = ItemContainerGenerator.ContainerFromItem(SelectedItem) as DataGridRow;
                }

                if (container != null)
                {
                    var cell = GetCell(this, container, 0);
                    if (cell != null)
                        cell.Focus();
                }
            }
        }

        /// <summary>
        /// Returns the cell at a column index inside a row container, or null when the row is null
        /// or its cells presenter cannot be found even after applying the row template. A cell not
        /// yet created by column virtualization is scrolled into view and looked up once more.
        /// </summary>
        public static DataGridCell GetCell(DataGrid dataGrid, DataGridRow rowContainer, int column)
        {
            if (rowContainer != null)
            {
                DataGridCellsPresenter presenter = rowContainer.GetVisualChild<DataGridCellsPresenter>();
                if (presenter == null)
                {
                    // A row whose template has not been applied has no visual children yet;
                    // applying it builds the cells presenter.
                    rowContainer.ApplyTemplate();
                    presenter = rowContainer.GetVisualChild<DataGridCellsPresenter>();
                }
                if (presenter != null)
                {
                    // The index counts the presenter's generated cells, which are produced from
                    // the grid's Columns collection.
                    DataGridCell cell = presenter.ItemContainerGenerator.ContainerFromIndex(column) as DataGridCell;
                    if (cell == null)
                    {
                        dataGrid.ScrollIntoView(rowContainer, dataGrid.Columns[column]);
                        cell = presenter.ItemContainerGenerator.ContainerFromIndex(column) as DataGridCell;
                    }
                    return cell;
                }
            }
            return null;
        }

        /// <summary>
        /// Rebuilds columns and footers from scratch, so any column added to Columns by other means
        /// is dropped.
        /// </summary>
        public void SetColumns(List<JCColumnDefinition> columnDefinitions)
        {
            Columns.Clear();
            Footers.Clear();

            // Definition order becomes column order; each footer is added right after its column,
            // so Footers[i] belongs to Columns[i].
            foreach (var colDef in columnDefinitions)
            {
                var column = CreateColumn(colDef);
                if (column != null)
                {
                    Columns.Add(column);

                    var footer = CreateFooter(colDef, column);
                    if (footer != null)
                        Footers.Add(footer);
                }
            }

            //This will auto-adjust the columns for the datasource,
            //helps when the number/size of columns changes.
            ApplyTemplate();
        }

        /// <summary>
        /// Picks a column kind from the definition, then applies the width, header, sorting and
        /// read-only settings shared by every kind. The tests run in order, so a
        /// JCHighlightTextColumnDefinition whose Type is Search, Bool, Decimal or Array gets that
        /// kind instead, while one whose Type is Icon still gets a highlight column.
        /// </summary>
        private DataGridColumn CreateColumn(JCColumnDefinition columnDef)
        {
            DataGridColumn newCol = null;

            if (columnDef.Type == JCColumnDefinition.ColumnType.Search)
            {
                newCol = GetTextTemplate(columnDef);

                // Search columns are built like plain text columns but are not shown.
                newCol.Visibility = Visibility.Hidden;
            }
            else if (columnDef.Type == JCColumnDefinition.ColumnType.Bool)
            {
                newCol = new DataGridCheckBoxColumn();
            }
            else if (columnDef.Type == JCColumnDefinition.ColumnType.Decimal)
            {
                newCol = GetDecimalTemplate(columnDef);
            }
            else if (columnDef.Type == JCColumnDefinition.ColumnType.Array)
            {
                newCol = GetTextArrayTemplate(columnDef);
            }
            else if (columnDef is JCHighlightTextColumnDefinition)
            {
                newCol = GetHighlightTextTemplate(columnDef);
            }
            else if (columnDef.Type == JCColumnDefinition.ColumnType.Icon)
            {
                newCol = GetIconTemplate(columnDef);
            }
            else
            {
                newCol = GetTextTemplate(columnDef);
            }

            // Width rules: null gives Auto sizing, 0 gives one share of the remaining space (1*),
            // and any other value is a fixed pixel width; for example Width 120 gives a 120-pixel
            // column.
            if (columnDef.Width != null)
            {
                if (columnDef.Width == 0)
                {
                    newCol.Width = new DataGridLength(1, DataGridLengthUnitType.Star);
                }
                else
                {
                    newCol.Width = new DataGridLength(columnDef.Width.Value);
                }
            }
            else
            {
                newCol.Width = new DataGridLength(1, DataGridLengthUnitType.Auto);
            }

            if (columnDef.MinWidth != null)
            {
                newCol.MinWidth = columnDef.MinWidth.Value;
            }

            if (columnDef.MaxWidth != null)
            {
                newCol.MaxWidth = columnDef.MaxWidth.Value;
            }

            newCol.Header = columnDef.Name;
            // The header style comes from the shared core resource dictionary; if the entry is not
            // a Style the cast yields null and the header uses the default style.
            newCol.HeaderStyle = Singleton<JCCoreResource>.Instance.Dictionary["PivotHeaderStyle"] as Style;
            newCol.CanUserSort = columnDef.IsSortable;
            // Sorting uses SortPathMember when it is set and the bound property otherwise, so a
            // column showing a converted value can still sort on a different property.
            newCol.SortMemberPath = string.IsNullOrEmpty(columnDef.SortPathMember) ? columnDef.BindingName : columnDef.SortPathMember;
            newCol.IsReadOnly = columnDef.IsReadOnly;

            // Of the kinds built here, the check-box column takes its binding at this point, while
            // the builder methods place their bindings inside cell templates. PropertyChanged
            // means a click on the check box is written to the source at once.
            if (newCol is DataGridBoundColumn)
            {
                ((DataGridBoundColumn)newCol).Binding = new Binding(columnDef.BindingName)
                {
                    Converter = columnDef.Converter,
                    ConverterParameter = columnDef.ConverterParameter,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                };
            }

            return newCol;
        }

        /// <summary>
        /// Builds the footer for one column. Without a FooterBindingName the footer is still
        /// created, just with no content or template, which keeps Footers lined up with Columns.
        /// </summary>
        private JCDataGridColumnFooter CreateFooter(JCColumnDefinition columnDefinition, DataGridColumn column)
        {
            var footer = new JCDataGridColumnFooter();
            footer.Column = column;

            if (!string.IsNullOrEmpty(columnDefinition.FooterBindingName))
            {
                // The footer path is resolved against the grid's DataContext rather than a row
                // item, because that object becomes the footer's content below.
                var footerBinding = new Binding(columnDefinition.FooterBindingName)
                {
                    Converter = columnDefinition.FooterConverter,
                    ConverterParameter = columnDefinition.FooterConverterParameter
                };
                footerBinding.Mode = System.Windows.Data.BindingMode.OneWay;
                if (!string.IsNullOrEmpty(columnDefinition.FooterStringFormat))
                {
                    footerBinding.StringFormat = columnDefinition.FooterStringFormat;
                }

                var factory = new FrameworkElementFactory(typeof(TextBlock));
                factory.SetBinding(TextBlock.TextProperty, footerBinding);
                factory.SetBinding(TextBlockExtension.AutoTooltipProperty, footerBinding);
                factory.SetValue(TextBlock.BackgroundProperty, null);
                factory.SetValue(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis);
                factory.SetValue(TextBlock.MarginProperty, new Thickness(DEFAULT_MARGIN));
                factory.SetValue(TextBlock.VerticalAlignmentProperty, VerticalAlignment.Center);
                factory.SetValue(TextBlock.HorizontalAlignmentProperty, columnDefinition.HorizontalAlignment);
                factory.SetValue(TextBlock.VerticalAlignmentProperty, columnDefinition.VerticalAlignment);
                factory.SetValue(TextBlock.FontWeightProperty, FontWeights.Bold);

                DataTemplate cellTemplate = new DataTemplate();
                cellTemplate.VisualTree = factory;

                footer.ContentTemplate = cellTemplate;
                // DataContext is read once when the footer is built; a later DataContext change
                // does not update this content until SetColumns runs again.
                footer.Content = DataContext;
            }

            return footer;
        }

        /// <summary>
        /// Default cell: a trimmed TextBlock bound one way to the definition's property, an auto
        /// tooltip fed by the same binding, optional foreground colouring, and a trigger that
        /// switches to the lighter foreground while the cell is selected.
        /// </summary>
        private JCDataGridTemplateColumn GetTextTemplate(JCColumnDefinition columnDef)
        {
            var templateColumn = new JCDataGridTemplateColumn(columnDef);

            var binding = new Binding(columnDef.BindingName)
            {
                Converter = columnDef.Converter,
                ConverterParameter = columnDef.ConverterParameter
            };

            binding.Mode = System.Windows.Data.BindingMode.OneWay;
            if (!string.IsNullOrEmpty(columnDef.StringFormat))
            {
                binding.StringFormat = columnDef.StringFormat;
            }

            var factory = new FrameworkElementFactory(typeof(TextBlock));
            factory.SetBinding(TextBlock.TextProperty, binding);
            factory.SetValue(TextBlock.BackgroundProperty, null);
            factory.SetValue(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis);
            factory.SetBinding(TextBlockExtension.AutoTooltipProperty, binding);
            factory.SetValue(TextBlock.MarginProperty, new Thickness(TEXTBLOCK_MARGIN));
            factory.SetValue(TextBlock.VerticalAlignmentProperty, VerticalAlignment.Center);
            factory.SetValue(TextBlock.HorizontalAlignmentProperty, columnDef.HorizontalAlignment);
            factory.SetValue(TextBlock.VerticalAlignmentProperty, columnDef.VerticalAlignment);

            // A fixed Foreground wins; a foreground binding is used only when both its property
            // name and converter are given, otherwise the TextBlock keeps its inherited colour.
            if (columnDef.Foreground != null)
            {
                factory.SetValue(TextBlock.ForegroundProperty, columnDef.Foreground);
            }
            else if (columnDef.ForegroundBindingName != null && columnDef.ForegroundConverter != null)
            {
                Binding foregroundBinding = new Binding(columnDef.ForegroundBindingName)
                {
                    Converter = columnDef.ForegroundConverter,
                    ConverterParameter = columnDef.ForegroundConverterParameter
                };

                foregroundBinding.Mode = System.Windows.Data.BindingMode.OneWay;
                if (!string.IsNullOrEmpty(columnDef.StringFormat))
                {
                    foregroundBinding.StringFormat = columnDef.StringFormat;
                }

                factory.SetBinding(TextBlock.ForegroundProperty, foregroundBinding);
            }

            // Naming the element lets the selection trigger's Setter reach it by target name.
            factory.Name = "pivot_text";

            var t = new DataTemplate();
            t.VisualTree = factory;

            var dt = new DataTrigger();
            // Binds to IsSelected of the nearest DataGridCell above the cell content, so the text
            // lightens while its own cell is selected.
            dt.Binding = new Binding("IsSelected") { RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(DataGridCell), DataGridColumnParentLevel) };
            dt.Value = true;
            dt.Setters.Add(new Setter(TextBlock.ForegroundProperty, Singleton<JCCoreResource>.Instance.Dictionary["LighterForeground"], "pivot_text"));
            t.Triggers.Add(dt);

            templateColumn.CellTemplate = t;
            templateColumn.CellEditingTemplate = null;

            return templateColumn;
        }

        /// <summary>
        /// Same layout as GetTextTemplate but with the smaller margin and no named element or
        /// selection trigger, so the text colour does not change when the cell is selected.
        /// </summary>
        private JCDataGridTemplateColumn GetDecimalTemplate(JCColumnDefinition columnDef)
        {
            var templateColumn = new JCDataGridTemplateColumn(columnDef);

            // Stays null when the definition has no converter, so the bound value is shown as is
            // or through StringFormat.
            IValueConverter factoryConverter = null;
            if (columnDef.Converter != null)
                factoryConverter = columnDef.Converter;

            var binding = new Binding(columnDef.BindingName)
            {
                Converter = factoryConverter,
                ConverterParameter = columnDef.ConverterParameter
            };
            binding.Mode = System.Windows.Data.BindingMode.OneWay;
            if (!string.IsNullOrEmpty(columnDef.StringFormat))
            {
                binding.StringFormat = columnDef.StringFormat;
            }

            var factory = new FrameworkElementFactory(typeof(TextBlock));
            factory.SetBinding(TextBlock.TextProperty, binding);
            factory.SetValue(TextBlock.BackgroundProperty, null);
            factory.SetValue(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis);
            factory.SetBinding(TextBlockExtension.AutoTooltipProperty, binding);
            factory.SetValue(TextBlock.MarginProperty, new Thickness(DEFAULT_MARGIN));
            factory.SetValue(TextBlock.VerticalAlignmentProperty, VerticalAlignment.Center);
            factory.SetValue(TextBlock.HorizontalAlignmentProperty, columnDef.HorizontalAlignment);
            factory.SetValue(TextBlock.VerticalAlignmentProperty, columnDef.VerticalAlignment);


            if (columnDef.Foreground != null)
            {
                factory.SetValue(TextBlock.ForegroundProperty, columnDef.Foreground);
            }
            else if (columnDef.ForegroundBindingName != null && columnDef.ForegroundConverter != null)
            {
                Binding foregroundBinding = new Binding(columnDef.ForegroundBindingName)
                {
                    Converter = columnDef.ForegroundConverter,
                    ConverterParameter = columnDef.ForegroundConverterParameter
                };

                foregroundBinding.Mode = System.Windows.Data.BindingMode.OneWay;
                if (!string.IsNullOrEmpty(columnDef.StringFormat))
                {
                    foregroundBinding.StringFormat = columnDef.StringFormat;
                }

                factory.SetBinding(TextBlock.ForegroundProperty, foregroundBinding);
            }

            var t = new DataTemplate();
            t.VisualTree = factory;

            templateColumn.CellTemplate = t;
            templateColumn.CellEditingTemplate = null;

            return templateColumn;
        }

        /// <summary>
        /// Builds a JCHighlightTextBlock cell that marks matches of the definition's SearchString,
        /// ignoring case, on a light-grey background. Text goes through JCFlattenStringConverter
        /// unless the definition supplies its own converter.
        /// </summary>
        private JCDataGridTemplateColumn GetHighlightTextTemplate(JCColumnDefinition columnDef)
        {
            var templateColumn = new JCDataGridTemplateColumn(columnDef);

            IValueConverter factoryConverter = new JCFlattenStringConverter();
            if (columnDef.Converter != null)
                factoryConverter = columnDef.Converter;

            var binding = new Binding(columnDef.BindingName)
            {
                Converter = factoryConverter,
                ConverterParameter = columnDef.ConverterParameter
            };
            binding.Mode = System.Windows.Data.BindingMode.OneWay;
            // The tooltip binds the same property without any converter.
            var tooltipBinding = new Binding(columnDef.BindingName);
            tooltipBinding.Mode = System.Windows.Data.BindingMode.OneWay;

            var factory = new FrameworkElementFactory(typeof(JCHighlightTextBlock));
            factory.SetBinding(JCHighlightTextBlock.TextProperty, binding);
            // CreateColumn calls this only for a JCHighlightTextColumnDefinition, so the cast
            // holds. The search string is set as a fixed value, not bound, so a later change takes
            // effect only when the columns are rebuilt.
            factory.SetValue(JCHighlightTextBlock.SearchTextProperty, ((JCHighlightTextColumnDefinition)columnDef).SearchString);
            factory.SetValue(JCHighlightTextBlock.IsHighlightProperty, true);
            factory.SetValue(JCHighlightTextBlock.IsMatchCaseProperty, false);
            factory.SetValue(JCHighlightTextBlock.HighlightBackgroundProperty, Brushes.LightGray);
            factory.SetValue(JCHighlightTextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis);
            factory.SetBinding(TextBlockExtension.AutoTooltipProperty, tooltipBinding);
            factory.SetValue(JCHighlightTextBlock.MarginProperty, new Thickness(DEFAULT_MARGIN));
            factory.SetValue(JCHighlightTextBlock.HorizontalAlignmentProperty, columnDef.HorizontalAlignment);
            factory.SetValue(JCHighlightTextBlock.VerticalAlignmentProperty, columnDef.VerticalAlignment);

            var t = new DataTemplate();
            t.VisualTree = factory;

            templateColumn.CellTemplate = t;
            templateColumn.CellEditingTemplate = null;

            return templateColumn;
        }

        /// <summary>
        /// Shows a collection-valued property as a JCMenuTile whose items come from the bound
        /// value.
        /// </summary>
        private JCDataGridTemplateColumn GetTextArrayTemplate(JCColumnDefinition columnDef)
        {
            var templateColumn = new JCDataGridTemplateColumn(columnDef);

            var binding = new Binding(columnDef.BindingName)
            {
                Converter = columnDef.Converter,
                ConverterParameter = columnDef.ConverterParameter
            };

            binding.Mode = System.Windows.Data.BindingMode.OneWay;

            var factory = new FrameworkElementFactory(typeof(JCMenuTile));
            factory.SetBinding(JCMenuTile.ItemsSourceProperty, binding);
            // FindResource searches the grid's resource lookup and throws if "PivotMenuTile"
            // cannot be found there.
            factory.SetValue(JCMenuTile.StyleProperty, FindResource("PivotMenuTile"));
            factory.SetValue(JCMenuTile.MarginProperty, new Thickness(TEXTBLOCK_MARGIN));
            factory.SetValue(JCMenuTile.HorizontalAlignmentProperty, columnDef.HorizontalAlignment);
            factory.SetValue(JCMenuTile.VerticalAlignmentProperty, columnDef.VerticalAlignment);

            var t = new DataTemplate();
            t.VisualTree = factory;

            templateColumn.CellTemplate = t;
            templateColumn.CellEditingTemplate = null;

            return templateColumn;
        }

        /// <summary>
        /// Builds a fixed-size icon cell, raster or vector, with an optional tooltip and optional
        /// bound column visibility; the column gets a 28-pixel minimum width and cannot be resized.
        /// The definition is used as a JCIconColumnDefinition for the tooltip and raster settings.
        /// </summary>
        private JCDataGridTemplateColumn GetIconTemplate(JCColumnDefinition columnDef)
        {
            var templateColumn = new JCDataGridTemplateColumn(columnDef);

            var binding = new Binding(columnDef.BindingName);
            binding.Mode = System.Windows.Data.BindingMode.OneWay;
            binding.Converter = columnDef.Converter;

            var t = new DataTemplate();
            var iconDef = columnDef as JCIconColumnDefinition;

            //Support for a ToolTip (can be a fixed string or a binding to another property)
            Binding tooltipBinding = null;
            // A bound tooltip takes precedence over the fixed ToolTip string.
            if (!string.IsNullOrEmpty(iconDef.ToolTipBinding))
            {
                tooltipBinding = new Binding(iconDef.ToolTipBinding);
                binding.Mode = System.Windows.Data.BindingMode.OneWay;
            }

            // Raster icons show the bound value as an Image source.
            if (iconDef.IsRasterIcon)
            {
                /* Raster Icon */
                var factory = new FrameworkElementFactory(typeof(Image));
                factory.SetBinding(Image.SourceProperty, binding);
                // A resource reference, unlike a one-time lookup, follows later changes to
                // SmallerIconSize.
                factory.SetResourceReference(WidthProperty, "SmallerIconSize");
                factory.SetResourceReference(HeightProperty, "SmallerIconSize");
                factory.SetValue(MarginProperty, new Thickness(DEFAULT_MARGIN));
                factory.SetValue(HorizontalAlignmentProperty, columnDef.HorizontalAlignment);
                factory.SetValue(VerticalAlignmentProperty, columnDef.VerticalAlignment);

                if (tooltipBinding != null)
                {
                    factory.SetBinding(ToolTipProperty, tooltipBinding);
                }
                else if (!string.IsNullOrEmpty(iconDef.ToolTip))
                {
                    factory.SetValue(ToolTipProperty, iconDef.ToolTip);
                }

                t.VisualTree = factory;
            }
            else
            {
                /* Vector Icon */
                var factory = new FrameworkElementFactory(typeof(JCIcon));
                // For vector icons the bound value is applied as the JCIcon's Style, so the
                // property or its converter must yield a Style.
                factory.SetBinding(JCIcon.StyleProperty, binding);
                factory.SetResourceReference(WidthProperty, "SmallerIconSize");
                factory.SetResourceReference(HeightProperty, "SmallerIconSize");
                factory.SetValue(MarginProperty, new Thickness(DEFAULT_MARGIN));
                factory.SetValue(HorizontalAlignmentProperty, columnDef.HorizontalAlignment);
                factory.SetValue(VerticalAlignmentProperty, columnDef.VerticalAlignment);

                if (tooltipBinding != null)
                {
                    factory.SetBinding(ToolTipProperty, tooltipBinding);
                }
                else if (!string.IsNullOrEmpty(iconDef.ToolTip))
                {
                    factory.SetValue(ToolTipProperty, iconDef.ToolTip);
                }

                // Naming the icon lets the selection trigger set its Foreground; raster icons get
                // no such trigger.
                factory.Name = "pivot_icon";

                t.VisualTree = factory;

                var dt = new DataTrigger();
                dt.Binding = new Binding("IsSelected") { RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(DataGridCell), DataGridColumnParentLevel) };
                dt.Value = true;
                dt.Setters.Add(new Setter(ForegroundProperty, Singleton<JCCoreResource>.Instance.Dictionary["LighterForeground"], "pivot_icon"));
                t.Triggers.Add(dt);
            }

            // Binds the column's visibility to a property of the grid's DataContext, taken when
            // the column is built, through VisibilityConverter, so a model property can show or
            // hide the whole icon column.
            if (!string.IsNullOrEmpty(columnDef.ColumnVisibilityBinding))
            {
                var visibilityBinding = new Binding(columnDef.ColumnVisibilityBinding);
                visibilityBinding.Converter = columnDef.VisibilityConverter;
                visibilityBinding.Source = DataContext;
                BindingOperations.SetBinding(templateColumn, DataGridColumn.VisibilityProperty, visibilityBinding);
            }

            templateColumn.MinWidth = 28;
            templateColumn.CellTemplate = t;
            templateColumn.CellEditingTemplate = null;
            templateColumn.CanUserResize = false;

            return templateColumn;
        }

        /// <summary>
        /// Focus is deferred through the dispatcher so it runs after the loading work already
        /// queued and the rows can be generated.
        /// </summary>
        private void Data_Loaded(object sender, RoutedEventArgs e)
        {
            //Shift focus to selected item
            Dispatcher.BeginInvoke((Action)(() =>
            {
                FocusSelectedItem();
            }));
        }

        #region Commands
        /// <summary>
        /// Returns a new RelayCommand on each read; its parameter is passed straight through, so a
        /// bool chooses the direction and any other value follows the toggle flag.
        /// </summary>
        public ICommand ToggleSelectAllCheck
        {
            get
            {
                return new RelayCommand((x) =>
                {
                    ExecuteToggleSelectAll(x);
                });
            }
        }

        /// <summary>
        /// Ctrl+A always requests select-all. The event is marked handled even when multi-selection
        /// is off, so the shortcut then does nothing.
        /// </summary>
        private void CommandBindingExecuteSelectAll(object sender, ExecutedRoutedEventArgs e)
        {
            if (CanSelectMultipleItems)
                ExecuteToggleSelectAll(true);

            e.Handled = true;
        }

        /// <summary>
        /// A bool parameter sets the direction; otherwise the stored flag decides, and the flag is
        /// flipped afterwards. Starting from true: a call with null selects all and leaves false, a
        /// second null call unselects all and leaves true, and a call with true selects all and
        /// leaves false.
        /// </summary>
        private void ExecuteToggleSelectAll(object parameter)
        {
            if (!CanSelectMultipleItems) return;

            if (parameter is bool)
            {
                m_SelectedAll = (bool)parameter;
            }

            if (m_SelectedAll)
            {
                SelectAll();
                // Only the first item is tested, so with row virtualization every item is expected
                // to implement IVirtualListItem; the items' own IsSelected flags are then set as
                // well as the grid selection.
                if (EnableRowVirtualization && !Items.IsEmpty && Items.GetItemAt(0) is IVirtualListItem)
                {
                    foreach (var item in Items)
                        ((IVirtualListItem)item).IsSelected = true;
                }
            }
            else
            {
                UnselectAll();
                if (EnableRowVirtualization && !Items.IsEmpty && Items.GetItemAt(0) is IVirtualListItem)
                {
                    foreach (var item in Items)
                        ((IVirtualListItem)item).IsSelected = false;
                }
            }

            m_SelectedAll = !m_SelectedAll;
        }
        #endregion

        /// <summary>
        /// Walks up from the clicked element to its DataGridRow, makes that row's item the selected
        /// item, and passes it to ItemFoundCommand. A click that is not inside a row leaves the
        /// selection unchanged.
        /// </summary>
        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            // Fire ItemFoundCommand when user double clicks on a record

            var fe = e.OriginalSource as FrameworkElement;
            if (fe != null && !(fe is DataGridRow))
            {
                fe = fe.GetVisualParent<DataGridRow>();
            }
            if (fe != null)
            {
                // The row is resolved to its data item, which becomes SelectedItem before the
                // command runs.
                SelectedItem = ItemContainerGenerator.ItemFromContainer(fe);
                // If there is a Selected Item then Fire ItemFoundCommand
                if (SelectedItem != null && ItemFoundCommand != null && ItemFoundCommand.CanExecute(SelectedItem))
                {
                    ItemFoundCommand.Execute(SelectedItem);
                    e.Handled = true;
                }
            }
            // Base handling runs even when the command handled the click.
            base.OnMouseDoubleClick(e);
        }

        /// <summary>
        /// Enter with a selected item runs ItemFoundCommand when CanExecute allows it; base key
        /// handling still runs afterwards.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Fire ItemFoundCommand when users hits Enter key
            if (e.Key == Key.Return && SelectedItem != null && ItemFoundCommand != null
                && ItemFoundCommand.CanExecute(SelectedItem))
            {
                ItemFoundCommand.Execute(SelectedItem);
                e.Handled = true;
            }
            base.OnKeyDown(e);
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            // Hands the grid's live SelectedItems list to the bindable property before base
            // selection handling.
            SelectedItemsList = SelectedItems;
            base.OnSelectionChanged(e);
        }

        /// <summary>
        /// Removal animation: over 0.3 seconds the element's vertical scale and opacity both go
        /// from 1 to 0. Scaling the LayoutTransform rather than a render transform shrinks the
        /// row's layout height, so rows below move up as it closes.
        /// </summary>
        private Storyboard GetRemovedItemStoryBoard(FrameworkElement element)
        {
            // The property path animates ScaleY of a ScaleTransform, so an existing one is reused
            // and otherwise one is installed first.
            ScaleTransform Scale = element.LayoutTransform as ScaleTransform;
            if (Scale == null)
            {
                Scale = new ScaleTransform();
                element.LayoutTransform = Scale;
            }

            var storyBoard = new Storyboard();
            var shrinkAnimation = new DoubleAnimation(0, TimeSpan.FromSeconds(0.3)) { From = 1 };
            var fadeAnimation = new DoubleAnimation(0, TimeSpan.FromSeconds(0.3)) { From = 1 };

            Storyboard.SetTarget(shrinkAnimation, element);
            Storyboard.SetTargetProperty(shrinkAnimation, new PropertyPath("(FrameworkElement.LayoutTransform).(ScaleTransform.ScaleY)"));

            Storyboard.SetTarget(fadeAnimation, element);
            Storyboard.SetTargetProperty(fadeAnimation, new PropertyPath("(FrameworkElement.Opacity)"));

            storyBoard.Children.Add(shrinkAnimation);
            storyBoard.Children.Add(fadeAnimation);

            return storyBoard;
        }

        /// <summary>
        /// Mirror of the removal animation: vertical scale and opacity both go from 0 to 1 over 0.3
        /// seconds, so the new row grows open from zero height.
        /// </summary>
        private Storyboard GetAddedItemStoryBoard(FrameworkElement element)
        {
            ScaleTransform Scale = element.LayoutTransform as ScaleTransform;
            if (Scale == null)
            {
                Scale = new ScaleTransform();
                element.LayoutTransform = Scale;
            }

            var storyBoard = new Storyboard();
            var scaleAnimation = new DoubleAnimation(1, TimeSpan.FromSeconds(0.3)) { From = 0 };
            var fadeAnimation = new DoubleAnimation(1, TimeSpan.FromSeconds(0.3)) { From = 0 };

            Storyboard.SetTarget(scaleAnimation, element);
            Storyboard.SetTargetProperty(scaleAnimation, new PropertyPath("(FrameworkElement.LayoutTransform).(ScaleTransform.ScaleY)"));

            Storyboard.SetTarget(fadeAnimation, element);
            Storyboard.SetTargetProperty(fadeAnimation, new PropertyPath("(FrameworkElement.Opacity)"));

            storyBoard.Children.Add(scaleAnimation);
            storyBoard.Children.Add(fadeAnimation);

            return storyBoard;
        }

        #region Logging
        /// <summary>
        /// Logger is fetched once on first access and cached in m_logger.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("JCPivotDataGrid");

                return m_logger;
            }
        }
        #endregion

        private const int DataGridColumnParentLevel = 1;        // Number of ancestors to walk UP from current DataGridColumn to find the owning cell
        /// <summary>
        /// Runs as each row container is prepared; for an IVirtualListItem it starts LoadAsync
        /// without awaiting it, so item loading begins as rows are realized and does not block row
        /// preparation.
        /// </summary>
        protected override void PrepareContainerForItemOverride(System.Windows.DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            if (item is IVirtualListItem)
                ((IVirtualListItem)item).LoadAsync();
        }
    }
}
