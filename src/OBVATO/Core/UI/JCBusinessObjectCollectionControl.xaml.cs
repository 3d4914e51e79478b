/*
 * Builds and runs an editable WPF DataGrid for a collection of business objects, with its columns
 * generated in code from column definitions. When the DataContext becomes a JCCollectionView, the
 * control registers itself on the view and rebuilds its columns. For each definition it makes a
 * template column from a display factory and, where editing is allowed, an editing factory, and
 * binds each cell to a property of the row item. Event handlers then drive focus and inline
 * editing, hand edits to an external StartEdit callback, reorder rankable items by drag and drop,
 * and show command buttons only on the row under the mouse.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Extensions;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Resources;
using System.Windows.Markup;
using OBVATO.Classes;
using OBVATO.Classes.Constants;
using OBVATO.Core.DataObjects.Extensions;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

namespace OBVATO.Core.UI
{
    /// <summary>
    /// Logique d'interaction pour JCBusinessObjectCollectionControl.xaml
    /// </summary>
    public partial class JCBusinessObjectCollectionControl : JCCoreControl
    {
        #region Constants
        /// <summary>
        /// Margin for editing controls and command buttons; display text blocks use 5 and some
        /// editors use 3 instead.
        /// </summary>
        private const double c_defaultMargin = 0;
        /// <summary>
        /// Height and width of the command buttons that CreateCommandCell puts in each row.
        /// </summary>
        private const double c_defaultHeightButton = 18;
        private const double c_defaultWidthButton = 18;
        #endregion

        #region Fields

        /// <summary>
        /// Row item under the drop point, stored by DataGrid_Drop and read once DoDragDrop returns
        /// in DataGrid_MouseMove, then cleared after the move.
        /// </summary>
        private IRankableObject m_targetItem;
        /// <summary>
        /// Position recorded on PreviewMouseDown; HasMouseMoveEnoughToDrag compares later positions
        /// against it.
        /// </summary>
        private Point m_lastDownPoint;
        /// <summary>
        /// Compared against the drop row in DataGrid_Drop, so a drop onto that row is refused.
        /// </summary>
        private DataGridRow m_initialRow;
        /// <summary>
        /// Set just before a GotFocus-driven BeginEdit, so DataGridBeginningEdit cancels the edit
        /// without calling StartEdit; it is cleared at the end of every BeginningEdit.
        /// </summary>
        private bool m_BeginEditFromGotFocus = false;
        /// <summary>
        /// Row whose command buttons are currently shown; the mouse-move handler hides its buttons
        /// when another row takes its place, and MouseLeave resets it to null.
        /// </summary>
        private DataGridRow previousRow = null;
        #endregion

        #region DependencyProperties

        /// <summary>
        /// The default is the DataGrid style from the shared core resource dictionary, read once
        /// when the type's static fields are initialized.
        /// </summary>
        public static readonly DependencyProperty DataGridStyleProperty =
            DependencyProperty.RegisterAttached("DataGridStyle", typeof(Style),
            typeof(JCBusinessObjectCollectionControl), new PropertyMetadata((JCCoreResource.Instance.Dictionary[typeof(DataGrid)] as Style)));

        public static void SetDataGridStyle(UIElement element, Style value)
        {
            element.SetValue(DataGridStyleProperty, value);
        }

        public static Style GetDataGridStyle(UIElement element)
        {
            return (Style)element.GetValue(DataGridStyleProperty);
        }

        public Style DataGridStyle
        {
            get { return (Style)GetValue(DataGridStyleProperty); }
            set { SetValue(DataGridStyleProperty, value); }
        }

        /// <summary>
        /// The default cell style comes from the core dictionary. SetColumns gives it to every
        /// column that can be edited, while fully read-only columns get the "UneditableCell" style
        /// instead.
        /// </summary>
        public static readonly DependencyProperty CellStyleProperty =
            DependencyProperty.RegisterAttached("CellStyle", typeof(Style),
            typeof(JCBusinessObjectCollectionControl), new PropertyMetadata((JCCoreResource.Instance.Dictionary[typeof(DataGridCell)] as Style)));

        public static void SetCellStyle(UIElement element, Style value)
        {
            element.SetValue(CellStyleProperty, value);
        }

        public static Style GetCellStyle(UIElement element)
        {
            return (Style)element.GetValue(CellStyleProperty);
        }

        public Style CellStyle
        {
            get { return (Style)GetValue(CellStyleProperty); }
            set { SetValue(CellStyleProperty, value); }
        }

        /// <summary>
        /// Text for the add-item action; it defaults to empty.
        /// </summary>
        public static readonly DependencyProperty AddItemTextProperty =
            DependencyProperty.RegisterAttached("AddItemText", typeof(string),
            typeof(JCBusinessObjectCollectionControl), new PropertyMetadata(string.Empty));

        public static void SetAddItemText(UIElement element, string value)
        {
            element.SetValue(AddItemTextProperty, value);
        }

        public static string GetAddItemText(UIElement element)
        {
            return (string)element.GetValue(AddItemTextProperty);
        }

        public string AddItemText
        {
            get { return (string)GetValue(AddItemTextProperty); }
            set { SetValue(AddItemTextProperty, value); }
        }

        /// <summary>
        /// Visibility of the title area; it defaults to Visible.
        /// </summary>
        public static readonly DependencyProperty TitleVisibilityProperty =
            DependencyProperty.RegisterAttached("TitleVisibility", typeof(Visibility),
            typeof(JCBusinessObjectCollectionControl), new PropertyMetadata(Visibility.Visible));

        public static void SetTitleVisibility(UIElement element, Visibility value)
        {
            element.SetValue(TitleVisibilityProperty, value);
        }

        public static Visibility GetTitleVisibility(UIElement element)
        {
            return (Visibility)element.GetValue(TitleVisibilityProperty);
        }

        public Visibility TitleVisibility
        {
            get { return (Visibility)GetValue(TitleVisibilityProperty); }
            set { SetValue(TitleVisibilityProperty, value); }
        }

        /// <summary>
        /// Visibility of the toolbar; it defaults to Visible.
        /// </summary>
        public static readonly DependencyProperty ToolbarVisibilityProperty =
            DependencyProperty.RegisterAttached("ToolbarVisibility", typeof(Visibility),
            typeof(JCBusinessObjectCollectionControl), new PropertyMetadata(Visibility.Visible));

        public static void SetToolbarVisibility(UIElement element, Visibility value)
        {
            element.SetValue(ToolbarVisibilityProperty, value);
        }

        public static Visibility GetToolbarVisibility(UIElement element)
        {
            return (Visibility)element.GetValue(ToolbarVisibilityProperty);
        }

        public Visibility ToolbarVisibility
        {
            get { return (Visibility)GetValue(ToolbarVisibilityProperty); }
            set { SetValue(ToolbarVisibilityProperty, value); }
        }

        /// <summary>
        /// Its default comes from DefaultStyle below, which is evaluated while the static fields
        /// are initialized.
        /// </summary>
        public static readonly DependencyProperty TitleStyleProperty =
            DependencyProperty.RegisterAttached("TitleStyle", typeof(Style),
            typeof(JCBusinessObjectCollectionControl), new PropertyMetadata((DefaultStyle)));

        public static void SetTitleStyle(UIElement element, Style value)
        {
            element.SetValue(TitleStyleProperty, value);
        }

        public static Style GetTitleStyle(UIElement element)
        {
            return (Style)element.GetValue(TitleStyleProperty);
        }

        public Style TitleStyle
        {
            get { return (Style)GetValue(TitleStyleProperty); }
            set { SetValue(TitleStyleProperty, value); }
        }

        private static Style DefaultStyle
        {
            // Looks up the "TextBoxTitleLevel3" style in the shared control dictionary; the `as`
            // cast yields null if that entry is not a Style.
            get { return (JCCoreControl.ResourceDictionary["TextBoxTitleLevel3"] as Style); }
        }

        /// <summary>
        /// A bool despite its name. OnIsReadOnlyPropertyChanged sets it to the opposite of
        /// IsReadOnly, which overwrites any value set by hand.
        /// </summary>
        public static readonly DependencyProperty AddItemVisibilityProperty =
            DependencyProperty.RegisterAttached("AddItemVisibility", typeof(bool),
            typeof(JCBusinessObjectCollectionControl), new PropertyMetadata(true));

        /// <summary>
        /// The attached setter takes a Visibility; the property is registered as bool, so it
        /// stores whether the value is Visible.
        /// </summary>
        public static void SetAddItemVisibility(UIElement element, Visibility value)
        {
            element.SetValue(AddItemVisibilityProperty, value == Visibility.Visible);
        }

        public static bool GetAddItemVisibility(UIElement element)
        {
            return (bool)element.GetValue(AddItemVisibilityProperty);
        }

        public bool AddItemVisibility
        {
            get { return (bool)GetValue(AddItemVisibilityProperty); }
            set { SetValue(AddItemVisibilityProperty, value); }
        }


        /// <summary>
        /// Only a boxed true hides the add action; false, null or any non-bool value shows it
        /// again.
        /// </summary>
        protected override void OnIsReadOnlyPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != null && e.NewValue is bool && ((bool)e.NewValue))
            {
                AddItemVisibility = false;
            }
            else
            {
                AddItemVisibility = true;
            }

        }
        #endregion

        #region Constructors
        /// <summary>
        /// The template must be loaded first, because m_dataGrid comes from InitializeComponent.
        /// BeginningEdit is hooked in code so that columns with a StartEdit callback can divert
        /// editing.
        /// </summary>
        public JCBusinessObjectCollectionControl()
        {
            InitializeComponent();
            DataContextChanged += JCBusinessObjectCollectionControl_DataContextChanged;
            m_dataGrid.BeginningEdit += DataGridBeginningEdit;
        }
        #endregion

        #region Methods

        #region Controls creation
        /// <summary>
        /// Rebuilds all columns in the order of the given list. CreateColumn returns null for an
        /// unhandled type, and GetCommandTemplate returns null when the control is read-only; those
        /// columns are skipped. A column that is read-only but has a StartEdit callback keeps the
        /// normal cell style, because edits for it go through DataGridBeginningEdit.
        /// </summary>
        public void SetColumns(List<JCColumnDefinition> columnDefinitions)
        {
            m_dataGrid.Columns.Clear();

            for (int i = 0; i < columnDefinitions.Count; i++)
            {
                DataGridColumn dataGridColumn = CreateColumn(columnDefinitions[i]);
                if (dataGridColumn != null)
                {
                    if (columnDefinitions[i].IsReadOnly && columnDefinitions[i].StartEdit == null)
                    {
                        dataGridColumn.CellStyle =
                             JCCoreResource.Instance.Dictionary["UneditableCell"] as Style;
                    }
                    else
                    {
                        dataGridColumn.CellStyle = CellStyle;
                    }

                    m_dataGrid.Columns.Add(dataGridColumn);
                }
            }
            // Applies the grid's template right after the columns are replaced.
            m_dataGrid.ApplyTemplate();
        }

        private void DataGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Hooked to PreviewMouseDown, so the start point is recorded even when a cell handles
            // the click itself.
            m_lastDownPoint = e.GetPosition(m_dataGrid);
        }

        /// <summary>
        /// Starts a drag only while the left button is down, the pointer has moved past the system
        /// drag threshold, a row is selected and the grid has at least two items.
        /// </summary>
        private void DataGrid_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                Point currentPosition = e.GetPosition(m_dataGrid);
                var isDraging = HasMouseMoveEnoughToDrag(currentPosition);
                if (!isDraging)
                    return;
                object currentObj = m_dataGrid.SelectedItem;
                if (currentObj != null && m_dataGrid.Items.Count > 1)
                {
                    DataGridRow draggedRow =
                        (DataGridRow)m_dataGrid.ItemContainerGenerator.ContainerFromItem(currentObj);

                    if (draggedRow != null)
                    {
                        // DoDragDrop blocks until the drop is done, and DataGrid_Drop runs during
                        // it. So when it returns Move, m_targetItem already holds the target row
                        // item.
                        if (DragDrop.DoDragDrop(draggedRow, currentObj,
                                DragDropEffects.Move) == DragDropEffects.Move)
                        {
                            if (m_targetItem != null)
                            {
                                IRankableObject source = (IRankableObject)currentObj;
                                IRankableObject target = m_targetItem as IRankableObject;

                                // Precondition: the DataContext is a JCCollectionView whose
                                // Collection is an IRankableBusinessObjectCollection; the casts
                                // rely on it. Example: for items A, B, C with A dragged onto C,
                                // sourceIndex is 0 and targetIndex is 2, so Move(A, 0, 2) is
                                // called. A drop on the item's own index moves nothing.
                                JCCollectionView jcCollection =
                                    DataContext as JCCollectionView;
                                int sourceIndex =
                                    jcCollection.Collection.IndexOf(source);
                                int targetIndex =
                                    jcCollection.Collection.IndexOf(target);
                                if (sourceIndex != targetIndex)
                                {
                                    ((IRankableBusinessObjectCollection)jcCollection.Collection)
                                        .Move(source, sourceIndex, targetIndex);
                                }
                                m_targetItem = null;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The move counts as a drag when either axis exceeds its own system threshold. Example:
        /// with a threshold of 4 on both axes, going from (10,10) to (13,15) starts a drag because
        /// dY is 5, but going to (13,13) does not.
        /// </summary>
        private bool HasMouseMoveEnoughToDrag(Point currentPosition)
        {
            Vector diff = currentPosition - m_lastDownPoint;
            if (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance ||
            Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Shared by DragEnter, DragOver and DragLeave. The effect becomes None when the pointer is
        /// not over a row, or is over the row of the selected item being dragged. Otherwise the
        /// effect passed in is left as it is.
        /// </summary>
        private void DataGrid_CheckTarget(object sender,
                                          DragEventArgs e)
        {
            DataGridRow targetRow =
               (e.OriginalSource as UIElement).GetVisualParent<DataGridRow>();
            if (targetRow == null || targetRow.DataContext == m_dataGrid.SelectedItem)
                e.Effects = DragDropEffects.None;
            e.Handled = true;
        }

        private void DataGrid_Drop(object sender,
                                   DragEventArgs e)
        {
            // Effects starts as None, so any drop that fails the check below reports no move and
            // DataGrid_MouseMove then leaves the collection untouched.
            e.Effects = DragDropEffects.None;
            e.Handled = true;

            // Verify that this is a valid drop and then store the drop target
            DataGridRow targetRow = (e.OriginalSource as UIElement).GetVisualParent<DataGridRow>();

            if (targetRow != null && targetRow != m_initialRow)
            {
                // If the row item is not an IRankableObject, m_targetItem becomes null and the
                // Move is skipped even though the effect is Move.
                m_targetItem = targetRow.DataContext as IRankableObject;
                e.Effects = DragDropEffects.Move;
            }
            else
            {
                e.Effects = DragDropEffects.None;
            }
        }

        /// <summary>
        /// Maps each definition type to a template builder. A type with no case returns null, which
        /// SetColumns drops. Most of these builders expect columnDef to be the matching subclass,
        /// such as JCDecimalColumnDefinition or JCListColumnDefinition.
        /// </summary>
        private DataGridColumn CreateColumn(JCColumnDefinition columnDef)
        {
            JCDataGridTemplateColumn column = null;
            switch (columnDef.Type)
            {
                case JCColumnDefinition.ColumnType.Text:
                    column = GetTextTemplate(columnDef);
                    break;
                case JCColumnDefinition.ColumnType.Date:
                    column = GetDateTemplate(columnDef);
                    break;
                case JCColumnDefinition.ColumnType.Bool:
                    column = GetBooleanTemplate(columnDef);
                    break;
                case JCColumnDefinition.ColumnType.Integer:
                    column = GetIntegerTemplate(columnDef);
                    break;
                case JCColumnDefinition.ColumnType.Decimal:
                    column = GetDecimalTemplate(columnDef);
                    break;
                case JCColumnDefinition.ColumnType.StringList:
                    column = GetStringListTemplate(columnDef);
                    break;
                case JCColumnDefinition.ColumnType.Command:
                    column = GetCommandTemplate(columnDef);
                    break;
                case JCColumnDefinition.ColumnType.IdNumberDesc:
                    column = GetIdNumberDescTemplate(columnDef);
                    break;
                case JCColumnDefinition.ColumnType.Array:
                    column = GetArrayTemplate(columnDef);
                    break;
                case JCColumnDefinition.ColumnType.List:
                    column = GetListTemplate(columnDef);
                    break;
                case JCColumnDefinition.ColumnType.Enum:
                    column = GetEnumTemplate(columnDef);
                    break;
                case JCColumnDefinition.ColumnType.Phone:
                    column = GetPhoneTemplate(columnDef);
                    break;
            }
            return column;
        }

        private JCDataGridTemplateColumn GetStringListTemplate(JCColumnDefinition columnDef)
        {
            return GetDataGridTemplateColumn(columnDef,
                                           CreateTextBlockCell(columnDef),
                                           CreateStringListCell(columnDef));
        }

        private JCDataGridTemplateColumn GetIdNumberDescTemplate(JCColumnDefinition columnDef)
        {
            return GetDataGridTemplateColumn(columnDef,
                                           CreateTextBlockCell(columnDef),
                                           CreateIdNumberDescCell(columnDef));
        }

        private JCDataGridTemplateColumn GetTextTemplate(JCColumnDefinition columnDef)
        {
            return GetDataGridTemplateColumn(columnDef,
                                           CreateTextBlockCell(columnDef),
                                           CreateTextBoxCell(columnDef));
        }

        private JCDataGridTemplateColumn GetDateTemplate(JCColumnDefinition columnDef)
        {
            return GetDataGridTemplateColumn(columnDef,
                                           CreateTextBlockCell(columnDef),
                                           CreateDateCell(columnDef));
        }

        /// <summary>
        /// Both templates are check boxes. The display one is disabled and bound one-way, and the
        /// editing one is enabled and bound two-way.
        /// </summary>
        private JCDataGridTemplateColumn GetBooleanTemplate(JCColumnDefinition columnDef)
        {
            return GetDataGridTemplateColumn(columnDef,
                                           CreateCheckBoxCell(columnDef, false),
                                           CreateCheckBoxCell(columnDef, true));
        }

        private JCDataGridTemplateColumn GetIntegerTemplate(JCColumnDefinition columnDef)
        {
            return GetDataGridTemplateColumn(columnDef,
                                           CreateTextBlockCell(columnDef),
                                           CreateIntegerBoxCell(columnDef));
        }

        private JCDataGridTemplateColumn GetDecimalTemplate(JCColumnDefinition columnDef)
        {
            // Decimal cells pass their own StringFormat to the display text, so it overrides the
            // format set by CreateBinding.
            return GetDataGridTemplateColumn(columnDef,
                                           CreateTextBlockCell(columnDef, (columnDef as JCDecimalColumnDefinition).StringFormat),
                                           CreateDecimalBoxCell(columnDef));
        }

        /// <summary>
        /// Array cells have a display template only and no column-visibility binding, so they can
        /// never be edited inline.
        /// </summary>
        private JCDataGridTemplateColumn GetArrayTemplate(JCColumnDefinition columnDef)
        {
            DataTemplate templateView = new DataTemplate();
            templateView.VisualTree = CreateArrayCell(columnDef);
            return new JCDataGridTemplateColumn(columnDef)
            {
                CellTemplate = templateView,
                CellEditingTemplate = null
            };
        }

        private JCDataGridTemplateColumn GetListTemplate(JCColumnDefinition columnDef)
        {
            return GetDataGridTemplateColumn(columnDef,
                                           CreateTextBlockCell(columnDef),
                                           CreateComboBoxCell(columnDef));
        }

        private JCDataGridTemplateColumn GetEnumTemplate(JCColumnDefinition columnDef)
        {
            return GetDataGridTemplateColumn(columnDef,
                                           CreateTextBlockCell(columnDef),
                                           CreateEnumComboBoxCell(columnDef));
        }

        private JCDataGridTemplateColumn GetPhoneTemplate(JCColumnDefinition columnDef)
        {
            return GetDataGridTemplateColumn(columnDef,
                                           CreateTextBlockCell(columnDef),
                                           CreatePhoneNumberControlCell(columnDef));
        }

        /// <summary>
        /// Command columns are left out completely when the control is read-only. Otherwise the
        /// button sits in the display template, so it works without entering edit mode, and the
        /// column has a fixed width.
        /// </summary>
        private JCDataGridTemplateColumn GetCommandTemplate(JCColumnDefinition columnDef)
        {
            if (IsReadOnly)
                return null;
            DataTemplate templateView = new DataTemplate();
            templateView.VisualTree = CreateCommandCell(columnDef);

            JCDataGridTemplateColumn column = new JCDataGridTemplateColumn(columnDef);
            column.CellTemplate = templateView;
            column.CellEditingTemplate = null;
            if (!string.IsNullOrEmpty(columnDef.ColumnVisibilityBinding))
            {
                Binding newVisibility = new Binding(columnDef.ColumnVisibilityBinding);
                newVisibility.Converter = columnDef.VisibilityConverter;
                // The visibility is bound against the control's DataContext as it is when the
                // column is built, so a later DataContext change does not rebind it.
                newVisibility.Source = this.DataContext;
                BindingOperations.SetBinding(column, DataGridColumn.VisibilityProperty, newVisibility);
            }
            column.CanUserResize = false;
            return column;
        }

        /// <summary>
        /// An editing template is made only if the control is not read-only and the column is
        /// either editable or has a StartEdit callback. A null CellEditingTemplate also keeps
        /// GridSelectionChanged from choosing that column.
        /// </summary>
        private JCDataGridTemplateColumn GetDataGridTemplateColumn(JCColumnDefinition columnDef,
                                                                   FrameworkElementFactory cellVisual,
                                                                   FrameworkElementFactory cellEditingVisual)
        {
            DataTemplate templateView = new DataTemplate();
            templateView.VisualTree = cellVisual;

            DataTemplate templateEdit = null;
            if (!IsReadOnly)
            {
                if (!columnDef.IsReadOnly || columnDef.StartEdit != null)
                {
                    templateEdit = new DataTemplate();
                    templateEdit.VisualTree = cellEditingVisual;
                }
            }
            JCDataGridTemplateColumn column = new JCDataGridTemplateColumn(columnDef);
            column.CellTemplate = templateView;
            column.CellEditingTemplate = templateEdit;
            if (!string.IsNullOrEmpty(columnDef.ColumnVisibilityBinding))
            {
                Binding newVisibility = new Binding(columnDef.ColumnVisibilityBinding);
                newVisibility.Converter = columnDef.VisibilityConverter;
                newVisibility.Source = this.DataContext;
                BindingOperations.SetBinding(column, DataGridColumn.VisibilityProperty, newVisibility);
            }
            return column;
        }

        /// <summary>
        /// Display cell. Text is bound only when BindingName is not empty, but the same one-way
        /// binding always drives the automatic tooltip. Long text is cut with an ellipsis, and a
        /// caller's stringFormat replaces the column's own format.
        /// </summary>
        private FrameworkElementFactory CreateTextBlockCell(JCColumnDefinition columnDef, string stringFormat = "")
        {
            Binding binding = CreateBinding(columnDef, false, true, stringFormat);
            FrameworkElementFactory factory = new FrameworkElementFactory(typeof(TextBlock));
            if (columnDef.BindingName != string.Empty)
            {
                factory.SetBinding(TextBlock.TextProperty, binding);
            }
            if (columnDef.FontFamily != null)
            {
                factory.SetValue(TextBlock.FontFamilyProperty, columnDef.FontFamily);
            }
            if (columnDef.Foreground != null)
            {
                factory.SetValue(TextBlock.ForegroundProperty, columnDef.Foreground);
            }
            factory.SetValue(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis);
            factory.SetBinding(TextBlockExtension.AutoTooltipProperty, binding);

            factory.SetValue(TextBlock.MarginProperty, new Thickness(5));
            factory.SetValue(TextBlock.HorizontalAlignmentProperty, columnDef.HorizontalAlignment);
            factory.SetValue(TextBlock.VerticalAlignmentProperty, columnDef.VerticalAlignment);

            return factory;
        }

        /// <summary>
        /// The items are the fixed Items list when one is given. Otherwise the path in
        /// ItemsSourceBindingName is bound against the row item. The selection is bound two-way
        /// through SelectedItem.
        /// </summary>
        private FrameworkElementFactory CreateComboBoxCell(JCColumnDefinition columnDef)
        {
            Binding binding = CreateBinding(columnDef, true, true);

            JCListColumnDefinition list = columnDef as JCListColumnDefinition;
            FrameworkElementFactory factory = new FrameworkElementFactory(typeof(ComboBox));
            if (list.Items == null)
            {
                factory.SetBinding(ComboBox.ItemsSourceProperty,
                   new Binding(list.ItemsSourceBindingName));
            }
            else
            {
                factory.SetValue(ComboBox.ItemsSourceProperty, list.Items);
            }
            factory.SetBinding(ComboBox.SelectedItemProperty, binding);
            factory.SetValue(ComboBox.MarginProperty, new Thickness(c_defaultMargin));
            factory.SetValue(ComboBox.StyleProperty, FindResource(typeof(ComboBox)));
            factory.SetValue(ComboBox.VerticalAlignmentProperty, columnDef.VerticalAlignment);

            return factory;
        }

        /// <summary>
        /// The converter is left off the value binding and handed to the combo box as EnumConverter
        /// instead. EnumType takes precedence over EnumList, and if neither is set, no items source
        /// is assigned here.
        /// </summary>
        private FrameworkElementFactory CreateEnumComboBoxCell(JCColumnDefinition columnDef)
        {
            Binding binding = CreateBinding(columnDef, true, false);

            JCEnumColumnDefinition list = columnDef as JCEnumColumnDefinition;
            FrameworkElementFactory factory = new FrameworkElementFactory(typeof(JCEnumComboBox));
            if (list.EnumType != null)
            {
                factory.SetValue(JCEnumComboBox.EnumTypeProperty, list.EnumType);
            }
            else if (!string.IsNullOrEmpty(list.EnumList))
            {
                Binding itemsSourceBinding = new Binding(list.EnumList);
                factory.SetBinding(ComboBox.ItemsSourceProperty, itemsSourceBinding);
            }
            factory.SetValue(JCEnumComboBox.EnumConverterProperty, columnDef.Converter);
            factory.SetBinding(ComboBox.SelectedValueProperty, binding);
            factory.SetValue(ComboBox.MarginProperty, new Thickness(c_defaultMargin));
            factory.SetValue(ComboBox.VerticalAlignmentProperty, columnDef.VerticalAlignment);
            return factory;
        }
        private FrameworkElementFactory CreatePhoneNumberControlCell(JCColumnDefinition columnDef)
        {
            // The raw value is bound without the column converter. The phone control receives
            // ConverterParameter as its Context, which is null if the parameter is not a Context.
            Binding binding = CreateBinding(columnDef, true, false);

            FrameworkElementFactory factory = new FrameworkElementFactory(typeof(JCPhoneNumberControl));
            factory.SetBinding(JCPhoneNumberControl.PhoneNumberProperty,
                                binding);
            factory.SetValue(JCPhoneNumberControl.ContextProperty, columnDef.ConverterParameter as Context);
            factory.SetValue(JCPhoneNumberControl.MarginProperty, new Thickness(c_defaultMargin));
            factory.SetValue(JCPhoneNumberControl.VerticalAlignmentProperty, columnDef.VerticalAlignment);

            return factory;
        }

        private FrameworkElementFactory CreateTextBoxCell(JCColumnDefinition columnDef)
        {
            // Two-way with the column converter. Like most editors here, it writes to the source
            // when focus leaves (LostFocus).
            Binding binding = CreateBinding(columnDef, true, true);
            FrameworkElementFactory factory = new FrameworkElementFactory(typeof(TextBox));
            factory.SetBinding(TextBox.TextProperty, binding);
            factory.SetValue(TextBox.MarginProperty, new Thickness(c_defaultMargin));
            factory.SetValue(TextBox.StyleProperty, FindResource(typeof(TextBox)));
            factory.SetValue(TextBox.VerticalAlignmentProperty, columnDef.VerticalAlignment);
            return factory;
        }

        private FrameworkElementFactory CreateIntegerBoxCell(JCColumnDefinition columnDef)
        {
            // The binding is two-way only for editable columns. A read-only column with a
            // StartEdit callback still gets this editor, but bound one-way. Minimum and Maximum
            // are set only when the definition provides them.
            Binding binding = CreateBinding(columnDef, !columnDef.IsReadOnly, true);

            FrameworkElementFactory factory = new FrameworkElementFactory(typeof(JCIntegerBox));
            factory.SetBinding(JCIntegerBox.ValueProperty,
                                    binding);

            if (((JCIntegerColumnDefinition)columnDef).MinValue != null)
                factory.SetValue(JCIntegerBox.MinimumProperty,
                            ((JCIntegerColumnDefinition)columnDef).MinValue.Value);
            if (((JCIntegerColumnDefinition)columnDef).MaxValue != null)
                factory.SetValue(JCIntegerBox.MaximumProperty,
                                ((JCIntegerColumnDefinition)columnDef).MaxValue.Value);

            factory.SetValue(JCIntegerBox.MarginProperty, new Thickness(c_defaultMargin));
            factory.SetValue(JCIntegerBox.StyleProperty, FindResource(typeof(JCIntegerBox)));
            factory.SetValue(JCIntegerBox.VerticalAlignmentProperty, columnDef.VerticalAlignment);

            return factory;
        }
        private FrameworkElementFactory CreateDecimalBoxCell(JCColumnDefinition columnDef)
        {
            Binding binding = CreateBinding(columnDef, !columnDef.IsReadOnly, true);

            FrameworkElementFactory factory = new FrameworkElementFactory(typeof(JCDecimalBox));
            factory.SetBinding(JCDecimalBox.ValueProperty,
                                    binding);

            if (((JCDecimalColumnDefinition)columnDef).MinValue != null)
                factory.SetValue(JCDecimalBox.MinimumProperty,
                            ((JCDecimalColumnDefinition)columnDef).MinValue.Value);
            if (((JCDecimalColumnDefinition)columnDef).MaxValue != null)
                factory.SetValue(JCDecimalBox.MaximumProperty,
                                ((JCDecimalColumnDefinition)columnDef).MaxValue.Value);

            // The format expression is passed to the box only when the column defines one.
            if (!String.IsNullOrEmpty(columnDef.StringFormat))
                factory.SetValue(JCDecimalBox.FormatExpressionProperty, columnDef.StringFormat);

            factory.SetValue(JCDecimalBox.MarginProperty, new Thickness(c_defaultMargin));
            factory.SetValue(JCDecimalBox.StyleProperty, FindResource(typeof(JCDecimalBox)));
            factory.SetValue(JCDecimalBox.VerticalAlignmentProperty, columnDef.VerticalAlignment);
            return factory;
        }

        private FrameworkElementFactory CreateStringListCell(JCColumnDefinition columnDef)
        {
            Binding binding = CreateBinding(columnDef, true, true);
            // BindingListName is a path on the row item that supplies the list name per row. When
            // it is empty, the fixed ListName of the definition is used for every row.
            string listName = ((JCStringListColumnDefinition)columnDef).BindingListName;

            // Visibility is bound to the same value path through JCVisibilityFallbackConverter. If
            // the path cannot be resolved, the box is Collapsed.
            Binding visibility = new Binding(columnDef.BindingName)
            {
                Converter = new JCVisibilityFallbackConverter(),
                FallbackValue = System.Windows.Visibility.Collapsed
            };


            FrameworkElementFactory factory = new FrameworkElementFactory(typeof(JCStringListBox));
            factory.SetBinding(JCStringListBox.SelectedValueProperty,
                               binding);

            if (!string.IsNullOrEmpty(listName))
            {
                Binding bindingList = new Binding(listName);
                factory.SetBinding(JCStringListBox.StringListNameProperty,
                                   bindingList);
            }
            else
            {
                factory.SetValue(JCStringListBox.StringListNameProperty,
                                 ((JCStringListColumnDefinition)columnDef).ListName);
            }
            if (columnDef.FontFamily != null)
            {
                factory.SetValue(JCStringListBox.FontFamilyProperty,
                                 columnDef.FontFamily);
            }
            if (columnDef.Foreground != null)
            {
                factory.SetValue(JCStringListBox.ForegroundProperty,
                                 columnDef.Foreground);
            }
            factory.SetBinding(JCStringListBox.VisibilityProperty,
                                  visibility);
            factory.SetValue(JCStringListBox.HorizontalContentAlignmentProperty, columnDef.HorizontalAlignment);
            factory.SetValue(JCStringListBox.VerticalAlignmentProperty, columnDef.VerticalAlignment);
            return factory;
        }


        /// <summary>
        /// The selected item is bound two-way with the converter. Descriptors and AssociatedType
        /// come from the definition, which must be a JCIdNumberDescColumnDefinition.
        /// </summary>
        private FrameworkElementFactory CreateIdNumberDescCell(JCColumnDefinition columnDef)
        {
            Binding binding = CreateBinding(columnDef, true, true);
            FrameworkElementFactory factory = new FrameworkElementFactory(typeof(JCIdDescriptorBox));
            factory.SetBinding(JCIdDescriptorBox.SelectedItemProperty,
                               binding);

            if (columnDef.FontFamily != null)
            {
                factory.SetValue(JCIdDescriptorBox.FontFamilyProperty,
                                 columnDef.FontFamily);
            }
            if (columnDef.Foreground != null)
            {
                factory.SetValue(JCIdDescriptorBox.ForegroundProperty,
                                 columnDef.Foreground);
            }
            factory.SetValue(JCIdDescriptorBox.DescriptorsProperty,
                                   ((JCIdNumberDescColumnDefinition)columnDef).Descriptors);
            factory.SetValue(JCIdDescriptorBox.AssociateTypeProperty,
                                    ((JCIdNumberDescColumnDefinition)columnDef).AssociatedType);
            factory.SetValue(JCIdDescriptorBox.MarginProperty, new Thickness(3));
            factory.SetValue(JCIdDescriptorBox.VerticalAlignmentProperty, columnDef.VerticalAlignment);
            return factory;
        }

        /// <summary>
        /// Precondition: ConverterParameter is a Context with ApplicationSettings, and columnDef is
        /// a JCDateColumnDefinition. The output format and culture are read from them, and the date
        /// is bound raw, with no converter.
        /// </summary>
        private FrameworkElementFactory CreateDateCell(JCColumnDefinition columnDef)
        {
            Binding binding = CreateBinding(columnDef, true, false);
            FrameworkElementFactory factory = new FrameworkElementFactory(typeof(JCDateControl));
            factory.SetBinding(JCDateControl.DateProperty, binding);

            factory.SetValue(JCDateControl.OutputFormatProperty,
                    (columnDef.ConverterParameter as Context).ApplicationSettings.DateFormat);

            factory.SetValue(JCDateControl.CultureInfoProperty,
                    (columnDef as JCDateColumnDefinition).DateCultureInfo);
            factory.SetValue(JCDateControl.MarginProperty, new Thickness(3));

            factory.SetValue(JCDateControl.VerticalAlignmentProperty, columnDef.VerticalAlignment);

            return factory;
        }

        private FrameworkElementFactory CreateCheckBoxCell(JCColumnDefinition columnDef, bool isEditMode)
        {
            Binding binding = CreateBinding(columnDef, isEditMode, true);
            // This overrides the LostFocus default from CreateBinding, so a click writes to the
            // source at once.
            binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;

            FrameworkElementFactory factory = new FrameworkElementFactory(typeof(CheckBox));
            factory.SetBinding(CheckBox.IsCheckedProperty,
                                    binding);
            factory.SetValue(CheckBox.MarginProperty, new Thickness(3));
            factory.SetValue(CheckBox.IsEnabledProperty, isEditMode);
            factory.SetValue(CheckBox.StyleProperty, FindResource(typeof(CheckBox)));
            factory.SetValue(CheckBox.HorizontalAlignmentProperty, columnDef.HorizontalAlignment);
            factory.SetValue(CheckBox.VerticalAlignmentProperty, columnDef.VerticalAlignment);

            return factory;
        }

        private FrameworkElementFactory CreateCommandCell(JCColumnDefinition columnDef)
        {
            // The empty path binds the row item itself, so the command receives the row's object
            // as its parameter.
            Binding binding = new Binding("");
            JCCommandColumnDefinition command = columnDef as JCCommandColumnDefinition;
            FrameworkElementFactory factory = new FrameworkElementFactory(typeof(JCButton));
            factory.SetBinding(Button.CommandParameterProperty, binding);
            factory.SetValue(Button.CommandProperty, command.Command);
            // Only a NamedRelayCommand supplies a tooltip name and an icon style key, which is
            // looked up in the core dictionary. Other commands get a plain button.
            if (command.Command is NamedRelayCommand)
            {
                factory.SetValue(Button.ToolTipProperty, ((NamedRelayCommand)command.Command).Name);
                factory.SetValue(Button.StyleProperty,
                    (JCCoreResource.Instance.Dictionary[((NamedRelayCommand)command.Command).IconResourceKey] as Style));
            }
            factory.SetValue(JCButton.HeightProperty, c_defaultHeightButton);
            factory.SetValue(JCButton.WidthProperty, c_defaultWidthButton);
            factory.SetValue(JCButton.BackgroundProperty, Brushes.Transparent);
            factory.SetValue(JCButton.BorderThicknessProperty, new Thickness(0));
            factory.SetValue(JCButton.MarginProperty, new Thickness(c_defaultMargin));
            // Buttons start hidden; m_dataGrid_MouseMove shows them for the row under the mouse.
            factory.SetValue(JCButton.VisibilityProperty, Visibility.Hidden);
            factory.SetValue(JCButton.HorizontalAlignmentProperty, columnDef.HorizontalAlignment);
            factory.SetValue(JCButton.VerticalAlignmentProperty, columnDef.VerticalAlignment);

            return factory;
        }

        private FrameworkElementFactory CreateArrayCell(JCColumnDefinition columnDef)
        {
            Binding binding = CreateBinding(columnDef, false, true);
            FrameworkElementFactory factory = new FrameworkElementFactory(typeof(JCArrayControl));
            factory.SetBinding(JCArrayControl.TextCollectionProperty,
                                    binding);

            factory.SetValue(JCArrayControl.MarginProperty, new Thickness(3));

            factory.SetValue(JCArrayControl.HorizontalAlignmentProperty, columnDef.HorizontalAlignment);
            factory.SetValue(JCArrayControl.VerticalAlignmentProperty, columnDef.VerticalAlignment);

            return factory;
        }

        /// <summary>
        /// Every binding reports target and source updates and validation errors, and writes back
        /// on LostFocus unless a caller changes it. With useConverter false, neither the column
        /// converter nor its StringFormat is used, though a non-empty stringFormat argument still
        /// applies. isEditMode picks TwoWay or OneWay.
        /// </summary>
        private Binding CreateBinding(JCColumnDefinition columnDef,
                                          bool isEditMode,
                                          bool useConverter = true,
                                          string stringFormat = "")
        {
            Binding binding = new Binding(columnDef.BindingName);
            binding.NotifyOnTargetUpdated = true;
            binding.NotifyOnSourceUpdated = true;
            binding.NotifyOnValidationError = true;
            binding.UpdateSourceTrigger = UpdateSourceTrigger.LostFocus;
            if (useConverter)
            {
                binding.Converter = columnDef.Converter;
                binding.ConverterParameter = columnDef.ConverterParameter;
                binding.StringFormat = columnDef.StringFormat;
            }

            if (isEditMode)
            {
                binding.Mode = BindingMode.TwoWay;
            }
            else
            {
                binding.Mode = BindingMode.OneWay;
            }

            if (!string.IsNullOrEmpty(stringFormat))
            {
                binding.StringFormat = stringFormat;
            }
            binding.ValidatesOnDataErrors = columnDef.ValidateOnError;
            return binding;
        }
        #endregion

        #region Event
        /// <summary>
        /// Runs once after ItemAdded selects a new item, and removes itself at the end whether or
        /// not it found a cell. It looks for the first column that is not read-only and has an
        /// editing template, then focuses that cell and starts editing it. Example: for an Array
        /// column followed by an editable Text column, index 1 is chosen and a TextBox is searched
        /// for.
        /// </summary>
        private void GridSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (m_dataGrid.SelectedIndex > -1)
            {
                int rowIndex = m_dataGrid.SelectedIndex;
                int focusableColumnIndex = -1;
                Type controlType = null;
                for (int col = 0; col < m_dataGrid.Columns.Count && focusableColumnIndex == -1; col++)
                {
                    // The casts assume every column came from SetColumns, so each one is a
                    // JCDataGridTemplateColumn.
                    if (!((JCDataGridTemplateColumn)m_dataGrid.Columns[col]).ColumnDefinition.IsReadOnly
                        && ((JCDataGridTemplateColumn)m_dataGrid.Columns[col]).CellEditingTemplate != null)
                    {
                        focusableColumnIndex = col;
                        controlType = ((JCDataGridTemplateColumn)m_dataGrid.Columns[col]).CellEditingTemplate.VisualTree.Type;
                    }
                }
                if (focusableColumnIndex != -1)
                {
                    var currentCell = m_dataGrid.GetCell(rowIndex, focusableColumnIndex);
                    if (currentCell != null)
                    {
                        currentCell.Focus();
                        m_dataGrid.BeginEdit();
                        // The layout is updated after BeginEdit so that the editing template's
                        // control is in the visual tree before the search for it.
                        currentCell.UpdateLayout();
                        Control child = currentCell.GetVisualChild(controlType) as Control;
                        if (child != null)
                        {
                            child.Focus();
                        }
                    }
                }
            }
            m_dataGrid.SelectionChanged -= GridSelectionChanged;
        }

        /// <summary>
        /// Registers the control on the view and rebuilds the columns from the view's definitions
        /// whenever the DataContext is a JCCollectionView.
        /// </summary>
        private void JCCoreControl_DataContextChanged(object sender,
                                                          DependencyPropertyChangedEventArgs e)
        {
            JCCollectionView view = DataContext as JCCollectionView;
            if (view != null)
            {
                view.ControlView = this;
                SetColumns(view.ColumnDefinitions);

            }
        }

        /// <summary>
        /// For a column with a StartEdit callback, the inline edit is always cancelled. When the
        /// edit was not started by GotFocus, the current row is committed first and then StartEdit
        /// receives the row item and the definition. So a click or key opens the external editor,
        /// but a cell merely gaining focus does not.
        /// </summary>
        void DataGridBeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            if (!IsReadOnly)
            {
                var newColumn = e.Column as JCDataGridTemplateColumn;

                if (newColumn != null)
                {
                    if (newColumn.ColumnDefinition != null)
                    {
                        if (newColumn.ColumnDefinition.StartEdit != null)
                        {
                            if (!m_BeginEditFromGotFocus)
                            {
                                if (sender is DataGrid)
                                {
                                    (sender as DataGrid).CommitEdit(DataGridEditingUnit.Row, true);
                                }
                                newColumn.ColumnDefinition.StartEdit(e.Row.Item, newColumn.ColumnDefinition);
                            }
                            e.Cancel = true;
                        }
                    }
                }
            }
            // The flag is cleared on every call, including read-only and non-template cases, so it
            // affects only the edit that GotFocus started.
            m_BeginEditFromGotFocus = false;
        }

        /// <summary>
        /// IsReadOnly is checked at the moment the DataContext changes. Drag handlers are attached
        /// only for views whose items can be moved, and every view gets the ItemAdded handler and
        /// this control as its ControlView.
        /// </summary>
        private void JCBusinessObjectCollectionControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!IsReadOnly)
            {
                JCCollectionView view = DataContext as JCCollectionView;
                if (view != null && view.AreItemsMoveable)
                {
                    m_dataGrid.MouseMove += DataGrid_MouseMove;
                    m_dataGrid.PreviewMouseDown += DataGrid_MouseDown;
                    m_dataGrid.DragEnter += DataGrid_CheckTarget;
                    m_dataGrid.DragLeave += DataGrid_CheckTarget;
                    m_dataGrid.DragOver += DataGrid_CheckTarget;
                    m_dataGrid.Drop += DataGrid_Drop;
                }
                if (view != null)
                {
                    view.ItemAdded += ItemAdded;
                    view.ControlView = this;
                }
            }
        }

        /// <summary>
        /// The layout is updated before the new item is selected so that its row can be generated.
        /// GridSelectionChanged is attached before selecting so it runs for this selection and then
        /// detaches. Nothing happens while the grid is not visible.
        /// </summary>
        private void ItemAdded(object sender, object item)
        {
            if (m_dataGrid.IsVisible)
            {
                m_dataGrid.SelectionChanged += GridSelectionChanged;
                m_dataGrid.UpdateLayout();
                m_dataGrid.SelectedItem = item;
            }
        }

        private void m_dataGrid_PreparingCellForEdit(object sender, DataGridPreparingCellForEditEventArgs e)
        {
            // Finds the cell being prepared. If it has not been realized yet, the grid scrolls it
            // into view and tries again; the code relies on the second lookup succeeding.
            DataGridCellsPresenter presenter = e.Row.GetVisualChild<DataGridCellsPresenter>();
            // The presenter's containers follow the order in Columns, not the display order, so
            // the cell is looked up by the column's index there.
            DataGridCell cell =
                (DataGridCell)presenter.ItemContainerGenerator.
                       ContainerFromIndex(m_dataGrid.Columns.IndexOf(e.Column));
            if (cell == null)
            {
                m_dataGrid.ScrollIntoView(e.Row, e.Column);
                cell = (DataGridCell)presenter.ItemContainerGenerator.
                      ContainerFromIndex(m_dataGrid.Columns.IndexOf(e.Column));
            }
            cell.ApplyTemplate();
            // Focusable is turned off only while the first focusable element is found and is
            // restored right after, so that the cell itself is not counted. The element found then
            // gets keyboard focus.
            cell.Focusable = false;
            FrameworkElement element = new JCVisualTreeHelper(cell).FindFirstFocusableElement() as FrameworkElement;
            cell.Focusable = true;
            if (element != null)
            {
                element.Focus();
            }
        }

        /// <summary>
        /// Sends wheel scrolling to the next ScrollViewer above the sender's parent, and marks the
        /// event handled so the inner viewer does not scroll. Example: at offset 300, a Delta of
        /// +120 moves to offset 180.
        /// </summary>
        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            double sensi = e.Delta;
            var scrollVisual = (sender as ScrollViewer).Parent.GetVisualParent<ScrollViewer>();
            if (scrollVisual != null)
            {
                var vert = scrollVisual.VerticalOffset;
                scrollVisual.ScrollToVerticalOffset(vert - sensi);
            }

            e.Handled = true;
        }

        /// <summary>
        /// The exact type check means only focus landing on a cell itself, not on a control inside
        /// it, brings the root into view and starts an edit. The flag tells DataGridBeginningEdit
        /// not to fire StartEdit for this edit.
        /// </summary>
        private void m_dataGrid_GotFocus(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource.GetType() == typeof(DataGridCell))
            {
                m_Root.BringIntoView();
                m_BeginEditFromGotFocus = true;
                ((DataGrid)sender).BeginEdit(e);
            }
        }

        private void m_dataGrid_MouseMove(object sender, MouseEventArgs e)
        {
            // Walks up from the element under the mouse to its row. Moves outside any row return
            // early and leave the current buttons as they are.
            DependencyObject parent = (DependencyObject)e.OriginalSource;

            parent = parent.GetVisualParent<DataGridRow>();

            if (parent == null)
                return;
            if (parent is DataGridRow)
            {
                DataGridRow row = parent as DataGridRow;
                if (row.IsMouseOver)
                {
                    // Switches the command buttons from the previous row to this one only when the
                    // row changes, so repeated moves within a row do no work.
                    if (previousRow != row)
                    {
                        var currentButtons = row.GetVisualChildren<JCButton>();
                        foreach (var currentButton in currentButtons)
                            currentButton.Visibility = Visibility.Visible;
                        if (previousRow != null)
                        {
                            var previousButtons = previousRow.GetVisualChildren<JCButton>();
                            foreach (var previousButton in previousButtons)
                                previousButton.Visibility = Visibility.Hidden;
                        }
                    }
                }
                // Updated even when IsMouseOver is false for this row.
                previousRow = row;
            }
        }

        /// <summary>
        /// Hides the buttons in every realized row. Rows whose container is null are skipped.
        /// </summary>
        private void m_dataGrid_MouseLeave(object sender, MouseEventArgs e)
        {
            for (int i = 0; i < m_dataGrid.Items.Count; i++)
            {
                DataGridRow row = (DataGridRow)m_dataGrid.ItemContainerGenerator.ContainerFromIndex(i);
                if (row != null)
                {
                    var currentButtons = row.GetVisualChildren<JCButton>();
                    foreach (var currentButton in currentButtons)
                        currentButton.Visibility = Visibility.Hidden;
                }
            }
            previousRow = null;
        }

        private void m_dataGrid_LostFocus(object sender, RoutedEventArgs e)
        {
            DataGrid dataGrid = sender as DataGrid;
            // Commits only when keyboard focus and mouse capture have both left the grid. Focus
            // moving between the grid's own editors, or a drop-down holding capture, does not
            // commit.
            if (!dataGrid.IsKeyboardFocusWithin && !dataGrid.IsMouseCaptureWithin)
                dataGrid.CommitEdit();
        }

        private void m_dataGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            DependencyObject sourceControl = (DependencyObject)e.OriginalSource;

            // Starts from the element that has the key event and climbs to its cell. Keys pressed
            // outside any cell are ignored.
            if (!(sourceControl is DataGridCell))
            {
                sourceControl = sourceControl.GetVisualParent<DataGridCell>();
            }
            if (sourceControl == null)
                return;
            // Return in a cell being edited moves focus to the next element and is marked handled,
            // so the grid does not run its own Return handling. In a cell not being edited, Return
            // starts an edit instead.
            if (e.Key == Key.Return)
            {
                DataGrid dataGrid = sender as DataGrid;
                if ((sourceControl as DataGridCell).IsEditing)
                {
                    UIElement elementFocused = Keyboard.FocusedElement as UIElement;
                    if (elementFocused != null)
                    {
                        elementFocused.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                        e.Handled = true;
                    }
                }
                else
                {
                    dataGrid.BeginEdit(e as RoutedEventArgs);
                }
            }

        }
        #endregion


        #endregion


    }

}
