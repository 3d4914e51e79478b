using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using OBVATO.Core.DataObjects;
using OBVATO.Core.ViewModels;
using System.Windows.Shapes;
using System.Threading.Tasks;
using System.Windows.Media.Animation;
namespace OBVATO.Core.UI
{

    /// <summary>
    /// DataGrid with a view model IEnumerable.
    /// With this, we can drag and drop items to change their order.
    /// </summary>
    public class JCBusinessObjectDatagrid : DataGrid
    {
        #region properties

        /// <summary>
        /// Default margin of a cell.
        /// </summary>
        private const double c_defaultMargin = 3;

        /// <summary>
        /// Default height of a command button
        /// </summary>
        private const double c_defaultHeightButton = 18;

        /// <summary>
        /// Default width of a command button
        /// </summary>
        private const double c_defaultWidthButton = 18;

        public static readonly DependencyProperty AddItemTextProperty =
            DependencyProperty.RegisterAttached("AddItemText", typeof(string), typeof(JCBusinessObjectDatagrid), new PropertyMetadata(UIStrings.ToolTipAdd));

        public static readonly DependencyProperty AddItemVisibilityProperty =
            DependencyProperty.RegisterAttached("AddItemVisibility", typeof(bool), typeof(JCBusinessObjectDatagrid), new PropertyMetadata(true));

        /// <summary>
        /// Popup control use to drag & drop
        /// </summary>
        private Popup m_DragPopup;

        /// <summary>
        /// Point for popup offset.
        /// </summary>
        private Point m_PopupOffset;

        /// <summary>
        /// instance variable that reference item target during
        /// drag & drop to know where to put the dragged item
        /// </summary>
        private IRankableObject m_targetItem;

        /// <summary>
        /// Point for the last mouse down.
        /// </summary>
        private Point m_lastDownPoint;

        /// <summary>
        /// instance variable to indicate that the call of edit command
        /// was because we got focus and because we wont a new line to 
        /// edit, do not show add new line button
        /// </summary>
        private bool m_BeginEditFromGotFocus;

        /// <summary>
        /// Last row whose buttons were shown
        /// </summary>
        private DataGridRow previousRow;
        #endregion properties

        public string AddItemText
        {
            get { return (string)GetValue(AddItemTextProperty); }
            set { SetValue(AddItemTextProperty, value); }
        }

        public bool AddItemVisibility
        {
            get { return (bool)GetValue(AddItemVisibilityProperty); }
            set { SetValue(AddItemVisibilityProperty, value); }
        }

        public static void SetAddItemText(UIElement element, string value)
        {
            element.SetValue(AddItemTextProperty, value);
        }
        public static string GetAddItemText(UIElement element)
        {
            return (string)element.GetValue(AddItemTextProperty);
        }

        public static void SetAddItemVisibility(UIElement element, Visibility value)
        {
            element.SetValue(AddItemVisibilityProperty, value == Visibility.Visible);
        }
        public static bool GetAddItemVisibility(UIElement element)
        {
            return (bool)element.GetValue(AddItemVisibilityProperty);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public JCBusinessObjectDatagrid()
        {
            DataContextChanged += JCBusinessObjectCollectionControl_DataContextChanged;
            BeginningEdit += DataGridBeginningEdit;
            CellEditEnding += JCBusinessObjectDatagrid_CellEditEnding;
            PreparingCellForEdit += m_dataGrid_PreparingCellForEdit;
            AddHandler(Control.GotFocusEvent, new RoutedEventHandler(m_dataGrid_GotFocus));
            AddHandler(PreviewKeyDownEvent, new KeyEventHandler(m_dataGrid_PreviewKeyDown));
            MouseMove += m_dataGrid_MouseMove;
            MouseLeave += m_dataGrid_MouseLeave;
            Loaded += JCBusinessObjectDatagrid_Loaded;
            // The grid itself is no tab stop, so Tab moves between cells and editors rather than
            // stopping on the grid.
            IsTabStop = false;
            m_DragPopup = new JCPopup();
            m_DragPopup.PlacementTarget = this;
            m_DragPopup.Placement = System.Windows.Controls.Primitives.PlacementMode.Relative;
            // StaysOpen keeps the popup open during the drag; it is closed explicitly when
            // DoDragDrop returns.
            m_DragPopup.StaysOpen = true;
            m_DragPopup.AllowsTransparency = true;
            // The popup ignores hit testing and drops so the drag events reach the rows underneath
            // it.
            m_DragPopup.IsHitTestVisible = false;            
            m_DragPopup.AllowDrop = false;
        }

        private void JCBusinessObjectDatagrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            var contentPresenter = e.EditingElement as ContentPresenter;
            if(contentPresenter != null)
            {
                // A cell edit whose element shows a BusinessObject that reports itself invalid is
                // cancelled, keeping the cell in edit mode; other editing elements are not
                // checked.
                if(contentPresenter.Content != null && contentPresenter.Content is BusinessObject)
                {
                    if(!((BusinessObject)contentPresenter.Content).IsValid())
                    {
                        e.Cancel = true;
                    }
                }
            }
        }

        /// <summary>
        /// set or update the dataGrid control columns
        /// </summary>
        /// <param name="columnDefinitions">columns definitions</param>
        public void SetColumns(List<JCColumnDefinition> columnDefinitions)
        {
            // Columns are fully replaced on every call, so definitions are not merged with the
            // previous set.
            Columns.Clear();
            for (int i = 0; i < columnDefinitions.Count; i++)
            {
                DataGridColumn column = CreateColumn(columnDefinitions[i]);

                // if there is a column to create
                if (column != null)
                {
                    // A read-only column with no StartEdit gets the uneditable style; one with
                    // StartEdit keeps the normal style because it can still be edited through its
                    // external editor.
                    if (columnDefinitions[i].IsReadOnly && columnDefinitions[i].StartEdit == null)
                    {
                        column.CellStyle = Singleton<JCCoreResource>.Instance.Dictionary["UneditableCell"] as Style;
                    }
                    else
                    {
                        column.CellStyle = CellStyle;
                    }
                    // add the columnm to the end of the dataGrid column collection
                    Columns.Add(column);
                }
            }

            //aplly the template with new column and all dependant stuff
            this.ApplyTemplate();
        }

        #region drag & drop

        /// <summary>
        /// get the point of the mouse down over the dataGrid
        /// we need this to create a popup after the user start
        /// draging an item and as long as the user doing action we need to
        /// keep the relative offset between the mouse position (in Y) and
        /// the position of the popup
        /// </summary>
        private void DataGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Remember the drag start point for later.
            m_lastDownPoint = e.GetPosition(this);
            // A press may land on the row itself or on an element inside it, so the row is also
            // looked up from the visual parents.
            DataGridRow draggedRow = e.OriginalSource as DataGridRow;
            if (draggedRow == null)
            {
                draggedRow = (e.OriginalSource as DependencyObject).GetVisualParent<DataGridRow>();
            }

            if (draggedRow != null)
            {
                // The press position within the row is kept so the ghost can be drawn at the same
                // relative height while dragging; a press outside any row keeps the previous
                // offset.
                m_PopupOffset = e.GetPosition(draggedRow);
            }
        }

        /// <summary>
        /// When we are moving the mouse over the datagrid in the middle of a drag n drop
        /// action, we move the popup that "objectify" the business object that
        /// user is draging
        /// </summary>
        private void DataGrid_MouseMove(object sender, MouseEventArgs e)
        {
            if ((e.LeftButton == MouseButtonState.Pressed))
            {
                Point currentPosition = e.GetPosition(this);                

                // Only drag when user moved the mouse by a reasonable amount vertically.
                if (!HasMouseMoveEnoughToDrag(currentPosition))
                    return;
                // The row edit is cancelled before dragging, so uncommitted cell values are
                // dropped rather than moved with the item.
                CancelEdit(DataGridEditingUnit.Row);
                // Get the dragged Item
                object dragedItem = SelectedItem;

                // Has the user selected an element
                if (dragedItem != null && Items.Count > 1)
                {
                    DataGridRow draggedRow = (DataGridRow)ItemContainerGenerator.ContainerFromItem(dragedItem);

                    if (draggedRow != null)
                    {
                        // The popup size includes the row margins so the ghost image covers the
                        // same area the row takes in the layout.
                        m_DragPopup.Width = draggedRow.ActualWidth + draggedRow.Margin.Left + draggedRow.Margin.Right;
                        m_DragPopup.Height = draggedRow.ActualHeight + draggedRow.Margin.Top + draggedRow.Margin.Bottom;
                        m_DragPopup.Child = CreateVisualCopy(draggedRow, m_DragPopup.Height, m_DragPopup.Width);
                        // Subtracting the press offset within the row keeps the ghost under the
                        // cursor at the same point it was grabbed, e.g. row grabbed 10 px from its
                        // top with the cursor at Y=130 puts the popup at 120.
                        m_DragPopup.VerticalOffset = currentPosition.Y - m_PopupOffset.Y;
                        m_DragPopup.IsOpen = true;
                        // DoDragDrop blocks until the drop ends; the popup is closed only after it
                        // returns, whatever the result.
                        if (DragDrop.DoDragDrop(draggedRow, dragedItem, DragDropEffects.Move) == DragDropEffects.Move)
                        {
                            if (m_targetItem != null)
                            {
                                IRankableObject myDragedObject = (IRankableObject)dragedItem;
                                IRankableObject myDraggingOnObject = (IRankableObject)m_targetItem;
                                JCCollectionView DataContext = this.DataContext as JCCollectionView;
                                // Both indexes come from the underlying Collection, not the view,
                                // so SwitchItems moves by the positions the collection itself
                                // uses.
                                int oldIndex = DataContext.Collection.IndexOf(myDragedObject);
                                int newIndex = DataContext.Collection.IndexOf(myDraggingOnObject);
                                // Dropping an item on itself is skipped so no animation plays for
                                // a move that changes nothing.
                                if (oldIndex != newIndex)
                                {
                                    SwitchItems(DataContext.Collection as IRankableBusinessObjectCollection, myDragedObject, oldIndex, newIndex);
                                }
                                // The target is cleared after use, so a later drag that ends
                                // outside any row does not reuse a stale target.
                                m_targetItem = null;
                            }
                        }
                        m_DragPopup.IsOpen = false;
                        m_DragPopup.Child = null;
                    }
                }
            }
        }

        /// <summary>
        /// Create a visual copy of our popup content
        /// because we can not show a visual object 
        /// more than about another object when it comes to float
        /// </summary>
        private FrameworkElement CreateVisualCopy(FrameworkElement visual, double height, double width)
        {
            VisualBrush brush = new VisualBrush(visual);
            // No stretching and top-left alignment keep the copy at the row's real size and
            // position inside the rectangle.
            brush.Stretch = Stretch.None;
            brush.TileMode = TileMode.None;
            brush.AlignmentX = AlignmentX.Left;
            brush.AlignmentY = AlignmentY.Top;

            Rectangle copy = new Rectangle();
            copy.Height = height;
            copy.Width = width;
            copy.Fill = brush;
            // Half opacity keeps the rows under the ghost visible while dragging.
            copy.Opacity = 0.5;

            return copy;
        }

        /// <summary>
        /// Switch the two element after a drag & drop to change order
        /// </summary>
        /// <param name="collection">collection holding the items</param>
        /// <param name="selection">moved item</param>
        /// <param name="oldIndex">index of the moved item</param>
        /// <param name="newIndex">index target</param>
        private async void SwitchItems(IRankableBusinessObjectCollection collection, IRankableObject selection, int oldIndex, int newIndex)
        {
            DataGridRow oldRow = (DataGridRow)ItemContainerGenerator.ContainerFromIndex(oldIndex);
            if (oldRow != null)
            {
                Storyboard item1Storyboard = GetRemovedItemStoryBoard(oldRow);
                // The old row shrinks fully before the move; once moved, index oldIndex may point
                // at a different row.
                await item1Storyboard.BeginAsync();
            }
            // remove old item and insert it into the container
            if (collection != null)
            {
                // The move runs even when the animated row was not generated; with a null
                // collection only the animations run and the order does not change.
                collection.Move(selection, oldIndex, newIndex);
            }
            // The layout pass creates the container at newIndex after the move, so the grow
            // animation has a row to target.
            UpdateLayout();
            // Update position animation
            DataGridRow newRow = (DataGridRow)ItemContainerGenerator.ContainerFromIndex(newIndex);
            if (newRow != null)
            {
                Storyboard item1Storyboard = GetAddedItemStoryBoard(newRow);

                item1Storyboard.Begin();
            }
        }


        /// <summary>
        /// Is mouse move far enough to start draging ?
        /// </summary>
        /// <param name="currentPosition">current position of the mouse</param>
        /// <returns>result of verification</returns>
        private bool HasMouseMoveEnoughToDrag(Point currentPosition)
        {
            Vector diff = currentPosition - m_lastDownPoint;
            // Only vertical travel counts because rows are reordered vertically; horizontal
            // movement alone never starts a drag. The threshold is the system drag distance.
            if (Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Some verification during drag enter or 
        /// drag leave
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">drag event</param>
        private void DataGrid_CheckTarget(object sender, DragEventArgs e)
        {
            DataGridRow row = (e.OriginalSource as UIElement).GetVisualParent<DataGridRow>();

            // Entering or leaving a row whose data is the selected item, or an area outside any
            // row, is marked as not allowed; the event is marked handled in every case.
            if (row == null || row.DataContext == SelectedItem)
            {
                e.Effects = DragDropEffects.None;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Make sure the popup follow the drag
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">drag event</param>
        private void DataGrid_DragOver(object sender, DragEventArgs e)
        {
            // MouseDevice.GetPosition(this) is too slow, so use this :
            Point currentPosition = e.GetPosition(this);
            // The offset is clamped between 0 and ActualHeight minus the popup height, so the
            // ghost never leaves the grid; e.g. grid 300, popup 30, cursor 310, press offset 10
            // gives min(max(300,0),270)=270.
            m_DragPopup.VerticalOffset = Math.Min(Math.Max(currentPosition.Y - m_PopupOffset.Y, 0), this.ActualHeight - m_DragPopup.Height);
            DataGridRow targetRow = (e.OriginalSource as UIElement).GetVisualParent<DataGridRow>();

            // Dropping outside a row or on the dragged row itself is shown as not allowed.
            if (targetRow == null || targetRow.DataContext == SelectedItem)
            {
                e.Effects = DragDropEffects.None;
            }

            e.Handled = true;
        }

        /// <summary>
        /// update Item that will be use to to the new swap
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">drop event</param>
        private void DataGrid_Drop(object sender, DragEventArgs e)
        {
            // this deactive the graphic that show the item where it will be place....
            e.Effects = DragDropEffects.None;
            e.Handled = true;

            DataGridRow targetRow = (e.OriginalSource as UIElement).GetVisualParent<DataGridRow>();

            if (targetRow != null)
            {
                // Only a row whose data is IRankableObject becomes a target; any other DataContext
                // leaves m_targetItem null and the move is skipped even though Move is reported.
                m_targetItem = targetRow.DataContext as IRankableObject;
                e.Effects = DragDropEffects.Move;
            }
            else
            {
                e.Effects = DragDropEffects.None;
            }
        }
        #endregion drag & drop

        #region methods
        /// <summary>
        /// Create a column for a DataGrid
        /// </summary>
        /// <param name="columnDef">Column definition</param>
        /// <returns></returns>
        private DataGridColumn CreateColumn(JCColumnDefinition columnDef)
        {
            JCDataGridTemplateColumn result = null;

            switch (columnDef.Type)
            {
                case JCColumnDefinition.ColumnType.Text:
                    result = GetTextTemplate(columnDef);
                    break;
                case JCColumnDefinition.ColumnType.Date:
                    result = GetDateTemplate(columnDef);
                    break;
                case JCColumnDefinition.ColumnType.Bool:
                    result = GetBooleanTemplate(columnDef);
                    break;
                case JCColumnDefinition.ColumnType.Integer:
                    result = GetIntegerTemplate(columnDef);
                    break;
                case JCColumnDefinition.ColumnType.Decimal:
                    result = GetDecimalTemplate(columnDef);
                    break;
                case JCColumnDefinition.ColumnType.StringList:
                    result = GetStringListTemplate(columnDef);
                    break;
                case JCColumnDefinition.ColumnType.Command:
                    result = GetCommandTemplate(columnDef);
                    break;
                case JCColumnDefinition.ColumnType.IdNumberDesc:
                    result = GetIdNumberDescTemplate(columnDef);
                    break;
                case JCColumnDefinition.ColumnType.Array:
                    result = GetArrayTemplate(columnDef);
                    break;
                case JCColumnDefinition.ColumnType.List:
                    result = GetListTemplate(columnDef);
                    break;
                case JCColumnDefinition.ColumnType.Enum:
                    result = GetEnumTemplate(columnDef);
                    break;
                case JCColumnDefinition.ColumnType.Phone:
                    result = GetPhoneTemplate(columnDef);
                    break;
            }
            return result;
        }

        /// <summary>
        /// Create a StringList column
        /// </summary>
        /// <param name="columnDef">Column definition</param>
        /// <returns></returns>
        private JCDataGridTemplateColumn GetStringListTemplate(JCColumnDefinition columnDef)
        {
            return GetDataGridTemplateColumn(columnDef, CreateTextBlockCell(columnDef), CreateStringListCell(columnDef));
        }

        /// <summary>
        /// Create a IdDescriptor column
        /// </summary>
        /// <param name="columnDef">Column definition</param>
        /// <returns></returns>
        private JCDataGridTemplateColumn GetIdNumberDescTemplate(JCColumnDefinition columnDef)
        {
            return GetDataGridTemplateColumn(columnDef, CreateTextBlockCell(columnDef), CreateIdNumberDescCell(columnDef));
        }

        /// <summary>
        /// Create a text column
        /// </summary>
        /// <param name="columnDef">Column definition</param>
        /// <returns></returns>
        private JCDataGridTemplateColumn GetTextTemplate(JCColumnDefinition columnDef)
        {
            return GetDataGridTemplateColumn(columnDef, CreateTextBlockCell(columnDef), CreateTextBoxCell(columnDef));
        }

        /// <summary>
        /// Create a date column
        /// </summary>
        /// <param name="columnDef">Column definition</param>
        /// <returns></returns>
        private JCDataGridTemplateColumn GetDateTemplate(JCColumnDefinition columnDef)
        {
            return GetDataGridTemplateColumn(columnDef,
                CreateTextBlockCell(columnDef),
                CreateDateCell(columnDef));
        }

        /// <summary>
        /// Create a boolean column (checked / unchecked)
        /// </summary>
        /// <param name="columnDef">Column definition</param>
        /// <returns></returns>
        private JCDataGridTemplateColumn GetBooleanTemplate(JCColumnDefinition columnDef)
        {
            return GetDataGridTemplateColumn(columnDef, CreateCheckBoxCell(columnDef, false), CreateCheckBoxCell(columnDef, true));
        }
        /// <summary>
        /// Create an Integer column
        /// </summary>
        /// <param name="columnDef">Column definition</param>
        /// <returns></returns>
        private JCDataGridTemplateColumn GetIntegerTemplate(JCColumnDefinition columnDef)
        {
            return GetDataGridTemplateColumn(columnDef, CreateTextBlockCell(columnDef), CreateIntegerBoxCell(columnDef));
        }

        /// <summary>
        /// Create an Decimal column
        /// </summary>
        /// <param name="columnDef">Column definition</param>
        /// <returns></returns>
        private JCDataGridTemplateColumn GetDecimalTemplate(JCColumnDefinition columnDef)
        {
            // The cast assumes a Decimal column is defined with JCDecimalColumnDefinition; its
            // StringFormat overrides the one set by the converter step.
            return GetDataGridTemplateColumn(columnDef, CreateTextBlockCell(columnDef, (columnDef as JCDecimalColumnDefinition).StringFormat), CreateDecimalBoxCell(columnDef));
        }

        /// <summary>
        /// Create an Array column
        /// </summary>
        /// <param name="columnDef">Column definition</param>
        /// <returns></returns>
        private JCDataGridTemplateColumn GetArrayTemplate(JCColumnDefinition columnDef)
        {
            DataTemplate template = new DataTemplate();
            template.VisualTree = CreateArrayCell(columnDef);
            // Array columns have no editing template, so they are always display only.
            return new JCDataGridTemplateColumn(columnDef)
            {
                CellTemplate = template,
                CellEditingTemplate = null
            };
        }

        /// <summary>
        /// Create a List column
        /// </summary>
        /// <param name="columnDef">Column definition</param>
        /// <returns></returns>
        private JCDataGridTemplateColumn GetListTemplate(JCColumnDefinition columnDef)
        {
            return GetDataGridTemplateColumn(columnDef, CreateTextBlockCell(columnDef), CreateComboBoxCell(columnDef));
        }

        /// <summary>
        /// Create a Enum column
        /// </summary>
        /// <param name="columnDef">Column definition</param>
        /// <returns></returns>
        private JCDataGridTemplateColumn GetEnumTemplate(JCColumnDefinition columnDef)
        {
            return GetDataGridTemplateColumn(columnDef, CreateTextBlockCell(columnDef), CreateEnumComboBoxCell(columnDef));
        }

        /// <summary>
        /// Create a Phone number column
        /// </summary>
        /// <param name="columnDef">Column definition</param>
        /// <returns></returns>
        private JCDataGridTemplateColumn GetPhoneTemplate(JCColumnDefinition columnDef)
        {
            return GetDataGridTemplateColumn(columnDef, CreateTextBlockCell(columnDef), CreatePhoneNumberControlCell(columnDef));
        }

        /// <summary>
        /// Create a command column
        /// </summary>
        /// <param name="columnDef">Column definition</param>
        /// <returns></returns>
        private JCDataGridTemplateColumn GetCommandTemplate(JCColumnDefinition columnDef)
        {
            // Command columns are dropped entirely on a read-only grid; callers must accept a null
            // column.
            if (IsReadOnly)
            {
                //We do not put button when the control is read only
                return null;
            }
            DataTemplate template = new DataTemplate();
            template.VisualTree = CreateCommandCell(columnDef);
            JCDataGridTemplateColumn column = new JCDataGridTemplateColumn(columnDef)
            {
                CellTemplate = template,
                CellEditingTemplate = null,
            };

            if (!string.IsNullOrEmpty(columnDef.ColumnVisibilityBinding))
            {
                Binding bindingVisibility = new Binding(columnDef.ColumnVisibilityBinding);
                bindingVisibility.Converter = columnDef.VisibilityConverter;
                // The visibility binding reads from the current DataContext at creation time;
                // columns are rebuilt on each DataContext change so they pick up the new source.
                bindingVisibility.Source = this.DataContext;
                BindingOperations.SetBinding(column, DataGridColumn.VisibilityProperty, bindingVisibility);
            }
            // Command columns hold fixed-size buttons, so resizing is disabled.
            column.CanUserResize = false;
            return column;
        }

        /// <summary>
        /// Create All the different Template Colum and put it together in the DataGrid column
        /// </summary>
        /// <param name="columnDef">Column definition</param>
        /// <param name="cellVisual">Normal cell</param>
        /// <param name="cellEditingVisual">cell for edit</param>
        /// <returns></returns>
        private JCDataGridTemplateColumn GetDataGridTemplateColumn(JCColumnDefinition columnDef, FrameworkElementFactory cellVisual, FrameworkElementFactory cellEditingVisual)
        {
            DataTemplate template = new DataTemplate();
            template.VisualTree = cellVisual;
            DataTemplate editingTemplate = null;

            // An editing template exists only when both grid and column allow editing, or the
            // column has StartEdit; with no template a cell cannot enter edit mode.
            if (!IsReadOnly)
            {
                if (!columnDef.IsReadOnly || columnDef.StartEdit != null)
                {
                    editingTemplate = new DataTemplate();
                    editingTemplate.VisualTree = cellEditingVisual;
                }
            }
            JCDataGridTemplateColumn column = new JCDataGridTemplateColumn(columnDef)
            {
                CellTemplate = template,
                CellEditingTemplate = editingTemplate
            };

            if (!string.IsNullOrEmpty(columnDef.ColumnVisibilityBinding))
            {
                Binding bindingVisibility = new Binding(columnDef.ColumnVisibilityBinding);
                bindingVisibility.Converter = columnDef.VisibilityConverter;
                bindingVisibility.Source = this.DataContext;
                BindingOperations.SetBinding(column, DataGridColumn.VisibilityProperty, bindingVisibility);
            }

            return column;
        }

        /// <summary>
        /// Create TextBlockCell of a datagrid column
        /// </summary>
        /// <param name="columnDef">column definition</param>
        /// <param name="stringFormat">specific display format</param>
        /// <returns></returns>
        private FrameworkElementFactory CreateTextBlockCell(JCColumnDefinition columnDef, string stringFormat = "")
        {
            Binding binding = CreateBinding(columnDef, false, true, stringFormat);

            FrameworkElementFactory cell = new FrameworkElementFactory(typeof(TextBlock));
            // An empty BindingName, as used by command columns, leaves Text unbound; the auto
            // tooltip below is still bound.
            if (columnDef.BindingName != string.Empty)// the case for command
            {
                cell.SetBinding(TextBlock.TextProperty, binding);
            }
            if (columnDef.FontFamily != null)
            {
                cell.SetValue(TextBlock.FontFamilyProperty, columnDef.FontFamily);
            }
            if (columnDef.Foreground != null)
            {
                cell.SetValue(TextBlock.ForegroundProperty, columnDef.Foreground);
            }
            cell.SetValue(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis);
            // The same binding feeds the tooltip, so a trimmed value can still be read in full.
            cell.SetBinding(TextBlockExtension.AutoTooltipProperty, binding);
            cell.SetValue(TextBlock.MarginProperty, new Thickness(9));
            cell.SetValue(FrameworkElement.HorizontalAlignmentProperty, columnDef.HorizontalAlignment);
            cell.SetValue(FrameworkElement.VerticalAlignmentProperty, columnDef.VerticalAlignment);
            return cell;
        }

        /// <summary>
        /// Create ComboBox element of special column 
        /// </summary>
        /// <param name="columnDef">column definition</param>
        /// <returns>ComboBox instance</returns>
        private FrameworkElementFactory CreateComboBoxCell(JCColumnDefinition columnDef)
        {
            Binding binding = CreateBinding(columnDef, true);
            JCListColumnDefinition columnDefInherited = columnDef as JCListColumnDefinition;

            FrameworkElementFactory cell = new FrameworkElementFactory(typeof(ComboBox));
            // Fixed Items take priority; otherwise ItemsSource is bound by name against the row
            // item.
            if (columnDefInherited.Items == null)
            {
                cell.SetBinding(ComboBox.ItemsSourceProperty, new Binding(columnDefInherited.ItemsSourceBindingName));
            }
            else
            {
                cell.SetValue(ComboBox.ItemsSourceProperty, columnDefInherited.Items);
            }
            cell.SetBinding(ComboBox.SelectedItemProperty, binding);
            cell.SetValue(ComboBox.MarginProperty, new Thickness(c_defaultMargin));
            cell.SetValue(ComboBox.StyleProperty, FindResource(typeof(ComboBox)));
            cell.SetValue(FrameworkElement.VerticalAlignmentProperty, columnDef.VerticalAlignment);
            return cell;
        }

        /// <summary>
        /// Create ComboBox element of special column 
        /// </summary>
        /// <param name="columnDef">column definition</param>
        /// <returns>ComboBox instance</returns>
        private FrameworkElementFactory CreateEnumComboBoxCell(JCColumnDefinition columnDef)
        {
            // The converter is not applied to the value binding; it is passed to the combo box
            // through EnumConverterProperty instead.
            Binding binding = CreateBinding(columnDef, true, false);
            JCEnumColumnDefinition columnDefInherited = columnDef as JCEnumColumnDefinition;

            FrameworkElementFactory cell = new FrameworkElementFactory(typeof(JCEnumComboBox));
            // A fixed EnumType wins over a bound EnumList; with neither set the combo box gets no
            // items source here.
            if (columnDefInherited.EnumType != null)
            {
                cell.SetValue(JCEnumComboBox.EnumTypeProperty, columnDefInherited.EnumType);
            }
            else if (!String.IsNullOrEmpty(columnDefInherited.EnumList))
            {
                Binding ItemsSourceListBinding = new Binding(columnDefInherited.EnumList);
                cell.SetBinding(ComboBox.ItemsSourceProperty, ItemsSourceListBinding);
            }
            cell.SetValue(JCEnumComboBox.EnumConverterProperty, columnDef.Converter);
            cell.SetBinding(ComboBox.SelectedValueProperty, binding);
            cell.SetValue(ComboBox.MarginProperty, new Thickness(c_defaultMargin));
            cell.SetValue(FrameworkElement.VerticalAlignmentProperty, columnDef.VerticalAlignment);
            return cell;
        }

        /// <summary>
        /// Create JCPhoneNumberControl element of special column 
        /// </summary>
        /// <param name="columnDef">column definition</param>
        /// <returns>JCPhoneNumberControl instance</returns>
        private FrameworkElementFactory CreatePhoneNumberControlCell(JCColumnDefinition columnDef)
        {
            Binding binding = CreateBinding(columnDef, true, false);

            FrameworkElementFactory cell = new FrameworkElementFactory(typeof(JCPhoneNumberControl));
            cell.SetBinding(JCPhoneNumberControl.PhoneNumberProperty, binding);
            // The cast assumes ConverterParameter holds a Context for phone columns.
            cell.SetValue(JCPhoneNumberControl.ContextProperty, (Context)columnDef.ConverterParameter);
            cell.SetValue(FrameworkElement.MarginProperty, new Thickness(c_defaultMargin));
            cell.SetValue(FrameworkElement.VerticalAlignmentProperty, columnDef.VerticalAlignment);
            return cell;
        }

        /// <summary>
        /// Create TextBoxCell of a datagrid column
        /// </summary>
        /// <param name="columnDef">column definition</param>
        /// <returns></returns>
        private FrameworkElementFactory CreateTextBoxCell(JCColumnDefinition columnDef)
        {
            Binding binding = CreateBinding(columnDef, true);

            FrameworkElementFactory cell = new FrameworkElementFactory(typeof(TextBox));
            cell.SetBinding(TextBox.TextProperty, binding);
            cell.SetValue(TextBox.MarginProperty, new Thickness(c_defaultMargin));
            cell.SetValue(TextBox.StyleProperty, FindResource(typeof(TextBox)));
            cell.SetValue(FrameworkElement.VerticalAlignmentProperty, columnDef.VerticalAlignment);
            return cell;
        }

        /// <summary>
        /// Create IntegerBoxCell of a datagrid column
        /// </summary>
        /// <param name="columnDef">column definition</param>
        /// <returns></returns>
        private FrameworkElementFactory CreateIntegerBoxCell(JCColumnDefinition columnDef)
        {
            // The binding is two-way only when the column is not read-only, so a column edited
            // through StartEdit does not write back through this editor.
            Binding binding = CreateBinding(columnDef, !columnDef.IsReadOnly);

            FrameworkElementFactory cell = new FrameworkElementFactory(typeof(JCIntegerBox));
            cell.SetBinding(JCIntegerBox.ValueProperty, binding);
            if ((columnDef as JCIntegerColumnDefinition).MinValue != null)
            {
                // Limits are set only when given, leaving the control defaults otherwise.
                cell.SetValue(JCIntegerBox.MinimumProperty, (int)(columnDef as JCIntegerColumnDefinition).MinValue);
            }
            if ((columnDef as JCIntegerColumnDefinition).MaxValue != null)
            {
                cell.SetValue(JCIntegerBox.MaximumProperty, (int)(columnDef as JCIntegerColumnDefinition).MaxValue);
            }
            cell.SetValue(JCIntegerBox.MarginProperty, new Thickness(c_defaultMargin));
            cell.SetValue(JCIntegerBox.StyleProperty, FindResource(typeof(JCIntegerBox)));
            cell.SetValue(FrameworkElement.VerticalAlignmentProperty, columnDef.VerticalAlignment);
            return cell;
        }

        /// <summary>
        /// Create DecimalBoxCell of a datagrid column
        /// </summary>
        /// <param name="columnDef">column definition</param>
        /// <returns></returns>
        private FrameworkElementFactory CreateDecimalBoxCell(JCColumnDefinition columnDef)
        {
            Binding binding = CreateBinding(columnDef, !columnDef.IsReadOnly);

            FrameworkElementFactory cell = new FrameworkElementFactory(typeof(JCDecimalBox));
            cell.SetBinding(JCDecimalBox.ValueProperty, binding);
            if ((columnDef as JCDecimalColumnDefinition).MinValue != null)
            {
                cell.SetValue(JCDecimalBox.MinimumProperty, (decimal)(columnDef as JCDecimalColumnDefinition).MinValue);
            }
            if ((columnDef as JCDecimalColumnDefinition).MaxValue != null)
            {
                cell.SetValue(JCDecimalBox.MaximumProperty, (decimal)(columnDef as JCDecimalColumnDefinition).MaxValue);
            }
            if (!string.IsNullOrEmpty(columnDef.StringFormat))
            {
                cell.SetValue(JCDecimalBox.FormatExpressionProperty, columnDef.StringFormat);
            }
            cell.SetValue(JCDecimalBox.MarginProperty, new Thickness(c_defaultMargin));
            cell.SetValue(JCDecimalBox.StyleProperty, FindResource(typeof(JCDecimalBox)));
            cell.SetValue(FrameworkElement.VerticalAlignmentProperty, columnDef.VerticalAlignment);
            return cell;
        }

        /// <summary>
        /// Create StringListCell of a datagrid column
        /// </summary>
        /// <param name="columnDef">column definition</param>
        /// <returns></returns>
        private FrameworkElementFactory CreateStringListCell(JCColumnDefinition columnDef)
        {
            Binding binding = CreateBinding(columnDef, true);
            string listName = (columnDef as JCStringListColumnDefinition).BindingListName;

            // allow to show/hide JCStringList control using "gone" fallback value binding
            Binding bindingVisibility = new Binding(columnDef.BindingName);
            bindingVisibility.Converter = new JCVisibilityFallbackConverter();
            bindingVisibility.FallbackValue = Visibility.Collapsed;

            FrameworkElementFactory cell = new FrameworkElementFactory(typeof(JCStringListBox));
            cell.SetBinding(ComboBox.SelectedValueProperty, binding);
            // A bound list name wins over the fixed ListName.
            if (!string.IsNullOrEmpty(listName))
            {
                var binding1 = new Binding(listName);
                cell.SetBinding(JCStringListBox.StringListNameProperty, binding1);
            }
            else
            {
                cell.SetValue(JCStringListBox.StringListNameProperty, (columnDef as JCStringListColumnDefinition).ListName);
            }
            if (columnDef.FontFamily != null)
            {
                cell.SetValue(JCStringListBox.FontFamilyProperty, columnDef.FontFamily);
            }
            if (columnDef.Foreground != null)
            {
                cell.SetValue(JCStringListBox.ForegroundProperty, columnDef.Foreground);
            }
            cell.SetValue(ComboBox.MarginProperty, new Thickness(c_defaultMargin));
            cell.SetBinding(JCStringListBox.VisibilityProperty, bindingVisibility);
            cell.SetValue(JCStringListBox.HorizontalContentAlignmentProperty, columnDef.HorizontalAlignment);
            cell.SetValue(FrameworkElement.VerticalAlignmentProperty, columnDef.VerticalAlignment);
            return cell;
        }

        /// <summary>
        /// Create IdNumberDescCell of a datagrid column
        /// </summary>
        /// <param name="columnDef">column definition</param>
        /// <returns></returns>
        private FrameworkElementFactory CreateIdNumberDescCell(JCColumnDefinition columnDef)
        {
            Binding binding = CreateBinding(columnDef, true);

            FrameworkElementFactory cell = new FrameworkElementFactory(typeof(JCIdDescriptorBox));
            cell.SetBinding(JCIdDescriptorBox.SelectedItemProperty, binding);
            if (columnDef.FontFamily != null)
            {
                cell.SetValue(JCIdDescriptorBox.FontFamilyProperty, columnDef.FontFamily);
            }
            if (columnDef.Foreground != null)
            {
                cell.SetValue(JCIdDescriptorBox.ForegroundProperty, columnDef.Foreground);
            }
            cell.SetValue(JCIdDescriptorBox.DescriptorsProperty, (columnDef as JCIdNumberDescColumnDefinition).Descriptors);
            cell.SetValue(JCIdDescriptorBox.AssociateTypeProperty, (columnDef as JCIdNumberDescColumnDefinition).AssociatedType);
            cell.SetValue(JCIdDescriptorBox.MarginProperty, new Thickness(c_defaultMargin));
            cell.SetValue(FrameworkElement.VerticalAlignmentProperty, columnDef.VerticalAlignment);
            return cell;
        }

        /// <summary>
        /// Create DateCell of a datagrid column
        /// </summary>
        /// <param name="columnDef">column definition</param>
        /// <returns></returns>
        private FrameworkElementFactory CreateDateCell(JCColumnDefinition columnDef)
        {
            Binding binding = CreateBinding(columnDef, true, false);

            FrameworkElementFactory cell = new FrameworkElementFactory(typeof(JCDateControl));
            cell.SetBinding(JCDateControl.DateProperty, binding);
            // The date format comes from the Context carried in ConverterParameter; a Date column
            // without one fails here.
            cell.SetValue(JCDateControl.OutputFormatProperty, (columnDef.ConverterParameter as Context).ApplicationSettings.DateFormat);
            cell.SetValue(JCDateControl.CultureInfoProperty, (columnDef as JCDateColumnDefinition).DateCultureInfo);
            cell.SetValue(JCDateControl.MarginProperty, new Thickness(c_defaultMargin));
            cell.SetValue(FrameworkElement.VerticalAlignmentProperty, columnDef.VerticalAlignment);
            return cell;
        }

        /// <summary>
        /// Create CheckBoxCell of a datagrid column
        /// </summary>
        /// <param name="columnDef">column definition</param>
        /// <param name="isEditMode">true if editing cell</param>
        /// <returns></returns>
        private FrameworkElementFactory CreateCheckBoxCell(JCColumnDefinition columnDef, bool isEditMode)
        {
            Binding binding = CreateBinding(columnDef, isEditMode);
            // Check boxes write back on every change rather than on lost focus, so a toggle is
            // applied at once.
            binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;

            FrameworkElementFactory cell = new FrameworkElementFactory(typeof(CheckBox));
            cell.SetBinding(CheckBox.IsCheckedProperty, binding);
            cell.SetValue(CheckBox.MarginProperty, new Thickness(c_defaultMargin));
            // The display template uses a disabled check box, so only the editing template can
            // change the value.
            cell.SetValue(CheckBox.IsEnabledProperty, isEditMode);
            cell.SetValue(CheckBox.StyleProperty, FindResource(typeof(CheckBox)));
            cell.SetValue(CheckBox.HorizontalAlignmentProperty, columnDef.HorizontalAlignment);
            cell.SetValue(FrameworkElement.VerticalAlignmentProperty, columnDef.VerticalAlignment);
            return cell;
        }

        /// <summary>
        /// Create Command of a datagrid column
        /// </summary>
        /// <param name="columnDef">column definition</param>
        /// <returns></returns>
        private FrameworkElementFactory CreateCommandCell(JCColumnDefinition columnDef)
        {
            // An empty path binds the parameter to the whole row item, so the command receives the
            // row it was clicked on.
            Binding binding = new Binding("");
            JCCommandColumnDefinition columnDefInherited = columnDef as JCCommandColumnDefinition;

            FrameworkElementFactory cell = new FrameworkElementFactory(typeof(JCButton));
            cell.SetBinding(JCButton.CommandParameterProperty, binding);
            cell.SetValue(JCButton.CommandProperty, columnDefInherited.Command);
            if (columnDefInherited.Command is NamedRelayCommand)
            {
                cell.SetValue(JCButton.ToolTipProperty, (columnDefInherited.Command as NamedRelayCommand).Name);
                // The icon style is looked up by the command's resource key; other command types
                // keep the default button look.
                cell.SetValue(JCButton.StyleProperty, Singleton<JCCoreResource>.Instance.Dictionary[((NamedRelayCommand)columnDefInherited.Command).IconResourceKey] as Style);
            }
            cell.SetValue(JCButton.HeightProperty, c_defaultHeightButton);
            cell.SetValue(JCButton.WidthProperty, c_defaultWidthButton);
            cell.SetValue(JCButton.BackgroundProperty, Brushes.Transparent);
            cell.SetValue(JCButton.BorderThicknessProperty, new Thickness(0));
            cell.SetValue(JCButton.MarginProperty, new Thickness(c_defaultMargin));
            // Buttons start hidden and are shown only for the row under the mouse.
            cell.SetValue(JCButton.VisibilityProperty, Visibility.Hidden);
            cell.SetValue(JCButton.HorizontalAlignmentProperty, columnDef.HorizontalAlignment);
            cell.SetValue(FrameworkElement.VerticalAlignmentProperty, columnDef.VerticalAlignment);
            return cell;
        }

        /// <summary>
        /// Create ArrayCell of a datagrid column
        /// </summary>
        /// <param name="columnDef">column definition</param>
        /// <returns></returns>
        private FrameworkElementFactory CreateArrayCell(JCColumnDefinition columnDef)
        {
            Binding binding = CreateBinding(columnDef, false);

            FrameworkElementFactory cell = new FrameworkElementFactory(typeof(JCArrayControl));
            cell.SetBinding(JCArrayControl.TextCollectionProperty, binding);
            cell.SetValue(JCArrayControl.MarginProperty, new Thickness(c_defaultMargin));
            cell.SetValue(JCArrayControl.HorizontalAlignmentProperty, columnDef.HorizontalAlignment);
            cell.SetValue(FrameworkElement.VerticalAlignmentProperty, columnDef.VerticalAlignment);
            return cell;
        }

        /// <summary>
        /// create common binding concept for all cell
        /// </summary>
        /// <param name="columnDef">column definition</param>
        /// <param name="isEditMode">is wer editing cell ?</param>
        /// <param name="useConverter">= true, true if datagrid item use a converter ( if value needed to be converted for display )</param>
        /// <param name="stringFormat">is string display specific ( decimal / integer / date  )</param>
        /// <returns></returns>
        private Binding CreateBinding(JCColumnDefinition columnDef, bool isEditMode, bool useConverter = true, string stringFormat = "")
        {
            Binding binding = new Binding(columnDef.BindingName);
            binding.NotifyOnTargetUpdated = true;
            binding.NotifyOnSourceUpdated = true;
            binding.NotifyOnValidationError = true;
            // Values are written back on lost focus by default; callers may override this, as the
            // check box does.
            binding.UpdateSourceTrigger = UpdateSourceTrigger.LostFocus;

            if (useConverter)
            {
                binding.Converter = columnDef.Converter;
                binding.ConverterParameter = columnDef.ConverterParameter;
                // With useConverter false neither converter nor column StringFormat is applied;
                // only an explicit stringFormat argument is used.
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

            // An explicit format argument overrides the column's StringFormat.
            if (!string.IsNullOrEmpty(stringFormat))
            {
                binding.StringFormat = stringFormat;
            }

            // Validate on edit mode
            if (isEditMode)
            {
                // Only editable bindings check data errors, so display cells never show validation
                // errors.
                binding.ValidatesOnDataErrors = true;
            }

            return binding;
        }

        #endregion methods

        #region events

        /// <summary>
        /// Usefull to create empty row / line when we need one and want the focus
        /// to be at the beginning of the edition of new line
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">event</param>
        private void GridSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.SelectedIndex > -1)
            {
                int rowNumber = this.SelectedIndex;
                int firstEditableColumn = -1;
                Type editingTemplateType = null;
                // The search stops at the first column that has both an editable definition and an
                // editing template; when none matches, firstEditableColumn stays -1 and no edit
                // starts.
                for (int i = 0; i < Columns.Count && firstEditableColumn == -1; i++)
                {
                    // Every column is cast to JCDataGridTemplateColumn, which holds because
                    // SetColumns only adds columns built by CreateColumn.
                    if (!((JCDataGridTemplateColumn)Columns[i]).ColumnDefinition.IsReadOnly && ((JCDataGridTemplateColumn)Columns[i]).CellEditingTemplate != null)
                    {
                        firstEditableColumn = i;
                        editingTemplateType = ((JCDataGridTemplateColumn)Columns[i]).CellEditingTemplate.VisualTree.Type;
                    }
                }

                if (firstEditableColumn != -1)
                {
                    DataGridCell cell = this.GetCell(rowNumber, firstEditableColumn);
                    if (cell != null)
                    {
                        cell.Focus();
                        // BeginEdit must run before UpdateLayout, so the editing template is
                        // instantiated and the control of editingTemplateType can be found inside
                        // the cell.
                        this.BeginEdit();
                        cell.UpdateLayout();

                        Control control = cell.GetVisualChild(editingTemplateType) as Control;
                        if (control != null)
                        {
                            control.Focus();
                        }
                    }
                }
            }
            // The handler removes itself after one run, so only the first selection change after
            // ItemAdded moves focus into the new row; later clicks leave editing alone.
            SelectionChanged -= GridSelectionChanged;
        }

        /// <summary>
        /// when editing from a column definition
        /// it is usefull when we want to show an empty window
        /// and then need to edit from outside the datagrid
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">event</param>
        private void DataGridBeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            if (!IsReadOnly)
            {
                JCDataGridTemplateColumn templateColumn = e.Column as JCDataGridTemplateColumn;

                if (templateColumn != null && templateColumn.ColumnDefinition != null && templateColumn.ColumnDefinition.StartEdit != null)
                {
                    if (!m_BeginEditFromGotFocus)
                    {
                        // The pending row edit is committed first, so the external editor started
                        // by StartEdit works on committed values.
                        if (sender is DataGrid)
                        {
                            (sender as DataGrid).CommitEdit(DataGridEditingUnit.Row, true);
                        }
                        templateColumn.ColumnDefinition.StartEdit(e.Row.Item, templateColumn.ColumnDefinition);
                    }
                    // Cancelled whenever StartEdit is set, including the GotFocus case: such
                    // columns are never edited in place, because their CellEditingTemplate is only
                    // a placeholder.
                    e.Cancel = true;
                }
            }
            // The flag is cleared on every BeginningEdit, handled or not, so it covers only the
            // one edit started from GotFocus.
            m_BeginEditFromGotFocus = false;
        }

        /// <summary>
        /// Is Context change ( The datagrid check if context is same or different
        /// from current ) and then reset datagrid it need to be reseted
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">event</param>
        private void JCBusinessObjectCollectionControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            JCCollectionView collectionViewModel = null;

            if (e.OldValue != null)
            {
                collectionViewModel = e.OldValue as JCCollectionView;
                if (collectionViewModel != null)
                {
                    // Handlers on the previous view are removed so it no longer animates rows of
                    // this grid.
                    collectionViewModel.ItemAdded -= ItemAdded;
                    collectionViewModel.ItemRemoved -= ItemRemoved;
                }
            }

            if (e.NewValue != null)
            {
                collectionViewModel = e.NewValue as JCCollectionView;
                // Drag handlers are attached only for moveable collections in an editable grid.
                // They are never detached, so a later DataContext change to a moveable view adds
                // them again.
                if (collectionViewModel != null && collectionViewModel.AreItemsMoveable && IsReadOnly == false)
                {
                    PreviewMouseMove += DataGrid_MouseMove;
                    PreviewMouseDown += DataGrid_MouseDown;
                    PreviewDragEnter += DataGrid_CheckTarget;
                    PreviewDragLeave += DataGrid_CheckTarget;
                    PreviewDragOver += DataGrid_DragOver;
                    PreviewDrop += DataGrid_Drop;
                }

                if (collectionViewModel != null)
                {
                    collectionViewModel.ItemAdded += ItemAdded;
                    collectionViewModel.ItemRemoved += ItemRemoved;
                    // The view is given this grid and the columns are rebuilt, so every new
                    // DataContext brings its own column definitions.
                    collectionViewModel.ControlView = this;
                    SetColumns(collectionViewModel.ColumnDefinitions);
                }
            }
        }

        /// <summary>
        /// Refresh when an item is added/inserted during the life
        /// of the control
        /// </summary>
        /// <param name="sender">sender (collection view)</param>
        /// <param name="item">new item</param>
        private async void ItemAdded(object sender, object item)
        {
            // we want to do this only if the control is visible
            if (IsVisible)
            {
                // after getting our new line, I want to have the editing cell ready
                // so i add an event handler
                // the edit cell will be on the first editable cell finded
                SelectionChanged += GridSelectionChanged;
                // The layout pass generates the row container for the new item; without it
                // ContainerFromItem can return null and the row would not be animated.
                UpdateLayout();
                DataGridRow dr = ItemContainerGenerator.ContainerFromItem(item) as DataGridRow;
                    
                // Update position animation
                if (dr != null)
                {
                    Storyboard item1Storyboard = GetAddedItemStoryBoard(dr);
                    // The selection is set only after the grow animation finishes, so edit focus
                    // lands on a row already at full height.
                    await item1Storyboard.BeginAsync();
                }

                SelectedItem = item;
            }
        }


        /// <summary>
        /// Item was removed from collection view, apply removing animation
        /// </summary>
        /// <param name="sender">sender (collection view)</param>
        /// <param name="item">ex item</param>
        private async Task ItemRemoved(object sender, object item)
        {
            DataGridRow dr = ItemContainerGenerator.ContainerFromItem(item) as DataGridRow;
            
            if(dr != null)
            {
                Storyboard itemStoryboard = GetRemovedItemStoryBoard(dr);
                await itemStoryboard.BeginAsync();
            }            
        }

        /// <summary>
        /// When the grid prepare a cell , we add focus to it
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">event</param>
        private void m_dataGrid_PreparingCellForEdit(object sender, DataGridPreparingCellForEditEventArgs e)
        {
            DataGridCellsPresenter cellsPresenter = e.Row.GetVisualChild<DataGridCellsPresenter>();            
            // Cells are looked up by the column's index in the Columns collection, the order the
            // cells presenter generates them in, so the lookup also holds once the user has
            // reordered columns.
            DataGridCell cell = cellsPresenter.ItemContainerGenerator.ContainerFromIndex(Columns.IndexOf(e.Column)) as DataGridCell;
            if(cell == null)
            {
                // A virtualized cell may not exist until its column is scrolled into view, so the
                // lookup is done again after the scroll; the next line assumes the second lookup
                // finds a cell.
                ScrollIntoView(e.Row, e.Column);
                cell = cellsPresenter.ItemContainerGenerator.ContainerFromIndex(Columns.IndexOf(e.Column)) as DataGridCell;
            }
            cell.ApplyTemplate();
            // Focusable is switched off only while searching so the cell itself is not returned as
            // the first focusable element; it is restored right after, so the cell can still take
            // focus when it is not editing.
            cell.Focusable = false;
            FrameworkElement element = new JCVisualTreeHelper(cell).FindFirstFocusableElement() as FrameworkElement;
            cell.Focusable = true;
            if (element != null)
            {
                element.Focus();
            }
        }

        /// <summary>
        /// Problem when tab stop and .net prepare cell for edit
        /// we force here to go on clicked cell and edit it
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">event</param>
        private void m_dataGrid_GotFocus(object sender, RoutedEventArgs e)
        {
            // The type must be exactly DataGridCell; focus landing on an editor inside a cell, or
            // on a subclass, does not restart editing.
            if (e.OriginalSource.GetType() == typeof(DataGridCell))
            {
                BringIntoView();
                // The flag tells DataGridBeginningEdit that this edit comes from focus rather than
                // a user action, so a column with StartEdit is not opened in its external editor
                // just because a cell was tabbed into.
                m_BeginEditFromGotFocus = true;
                (sender as DataGrid).BeginEdit(e);
            }
        }

        /// <summary>
        /// Usefull to have a chance to scroll up and down when mouse is over datagrid
        /// and is scrolling
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">event</param>
        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            double scrollMouseWheelDelta = e.Delta;
            // The scroll viewer above the grid's own one is scrolled, so the wheel scrolls the
            // surrounding page; the event is always handled, so the inner viewer never scrolls by
            // wheel.
            ScrollViewer currentDataGridScrollViewer = (sender as ScrollViewer).Parent.GetVisualParent<ScrollViewer>();

            if (currentDataGridScrollViewer != null)
            {
                // The wheel delta is subtracted directly from the offset, e.g. one notch of 120 at
                // offset 200 moves to 80.
                double newVerticalPos = currentDataGridScrollViewer.VerticalOffset - scrollMouseWheelDelta;

                currentDataGridScrollViewer.ScrollToVerticalOffset(newVerticalPos);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Show buttons of the row when mouse pass over it, else
        /// hide them
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">event</param>
        private void m_dataGrid_MouseMove(object sender, MouseEventArgs e)
        {
            DependencyObject dep = (DependencyObject)e.OriginalSource;
            dep = dep.GetVisualParent<DataGridRow>();
            if (dep == null)
            {
                return;
            }

            if (dep is DataGridRow)
            {
                DataGridRow row = dep as DataGridRow;

                // Buttons change only when the mouse enters a different row; moving within the
                // same row does nothing.
                if (row.IsMouseOver && previousRow != row)
                {
                    foreach (JCButton button in row.GetVisualChildren<JCButton>())
                    {
                        button.Visibility = Visibility.Visible;
                    }

                    if (previousRow != null)
                    {
                        foreach (JCButton button in previousRow.GetVisualChildren<JCButton>())
                        {
                            button.Visibility = Visibility.Hidden;
                        }
                    }
                }
                // The row is remembered even when unchanged, so the next different row knows which
                // buttons to hide.
                previousRow = row;
            }
        }

        /// <summary>
        /// Make Invisible all button of datagrid row
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">event</param>
        private void m_dataGrid_MouseLeave(object sender, MouseEventArgs e)
        {
            // Every generated row is hidden, not just the last one, so no buttons stay visible
            // once the mouse leaves the grid; virtualized rows with no container are skipped.
            for (int i = 0; i < Items.Count; i++)
            {
                DataGridRow row = (DataGridRow)ItemContainerGenerator.ContainerFromIndex(i);
                if (row != null)
                {
                    foreach (JCButton button in row.GetVisualChildren<JCButton>())
                    {
                        button.Visibility = Visibility.Hidden;
                    }
                }
            }
            // Clearing the last row makes the next row entered show its buttons again.
            previousRow = null;
        }

        /// <summary>
        /// When user press return key we mean for him to go to next enable
        /// editing cell / button
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">event</param>
        private void m_dataGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            DependencyObject dep = (DependencyObject)e.OriginalSource;

            if (!(dep is DataGridCell))
            {
                dep = dep.GetVisualParent<DataGridCell>();
            }

            if (dep == null)
            {
                return;
            }

            // Return inside an editing cell moves focus to the next element instead of committing;
            // outside edit mode it starts editing the current cell.
            if (e.Key == Key.Return)
            {
                DataGrid d = sender as DataGrid;

                if ((dep as DataGridCell).IsEditing)
                {
                    UIElement focusedElement = Keyboard.FocusedElement as UIElement;

                    if (focusedElement != null)
                    {
                        focusedElement.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                        e.Handled = true;
                        return;
                    }
                }
                else
                {
                    d.BeginEdit(e);
                }
            }
        }

        /// <summary>
        /// Make sure the context is apply
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">event</param>
        private void JCBusinessObjectDatagrid_Loaded(object sender, RoutedEventArgs e)
        {
            // The template is applied before searching so the inner ScrollViewer exists to attach
            // to.
            this.ApplyTemplate();

            // Add event handler for scroll
            ScrollViewer scrollViewer = this.GetVisualChild<ScrollViewer>();
            if (scrollViewer != null)
            {
                scrollViewer.PreviewMouseWheel += ScrollViewer_PreviewMouseWheel;
            }
        }

        /// <summary>
        /// Create a StoryBoard to remove an item to the collection
        /// </summary>
        /// <param name="element">Element to remove</param>
        /// <returns>the StoryBoard</returns>
        private Storyboard GetRemovedItemStoryBoard(FrameworkElement element)
        {
            // An existing ScaleTransform is reused; any other LayoutTransform is replaced by a new
            // one so ScaleY can be animated.
            ScaleTransform scaleTransform = element.LayoutTransform as ScaleTransform;
            if(scaleTransform == null)
            {
                scaleTransform = new ScaleTransform();
                element.LayoutTransform = scaleTransform;
            }                       

            Storyboard itemStoryboard = new Storyboard();
            // Shrinking stops at 0.1 rather than 0, and the added storyboard starts at 0.1, so the
            // two animations mirror each other.
            DoubleAnimation downAnimation = new DoubleAnimation(0.1, TimeSpan.FromSeconds(0.3)) { From = 1.0 };
            DoubleAnimation opacityAnimation = new DoubleAnimation(0.1, TimeSpan.FromSeconds(0.3)) { From = 1.0 };

            Storyboard.SetTarget(downAnimation, element);
            // A layout transform is animated rather than a render transform so the rows below move
            // up as the row shrinks.
            Storyboard.SetTargetProperty(downAnimation, new PropertyPath("(FrameworkElement.LayoutTransform).(ScaleTransform.ScaleY)"));
            Storyboard.SetTarget(opacityAnimation, element);
            Storyboard.SetTargetProperty(opacityAnimation, new PropertyPath("(FrameworkElement.Opacity)"));

            itemStoryboard.Children.Add(downAnimation);
            itemStoryboard.Children.Add(opacityAnimation);

            return itemStoryboard;
        }

        /// <summary>
        /// Create a StoryBoard to add an item to the collection
        /// </summary>
        /// <param name="element">Element to add</param>
        /// <returns>the StoryBoard</returns>
        private Storyboard GetAddedItemStoryBoard(FrameworkElement element)
        {
            ScaleTransform scaleTransform = element.LayoutTransform as ScaleTransform;
            if (scaleTransform == null)
            {
                scaleTransform = new ScaleTransform();
                element.LayoutTransform = scaleTransform;
            }

            Storyboard itemStoryboard = new Storyboard();
            DoubleAnimation downAnimation = new DoubleAnimation(1.0, TimeSpan.FromSeconds(0.3)) { From = 0.1 };
            DoubleAnimation opacityAnimation = new DoubleAnimation(1.0, TimeSpan.FromSeconds(0.3)) { From = 0.1 };

            Storyboard.SetTarget(downAnimation, element);
            Storyboard.SetTargetProperty(downAnimation, new PropertyPath("(FrameworkElement.LayoutTransform).(ScaleTransform.ScaleY)"));
            Storyboard.SetTarget(opacityAnimation, element);
            Storyboard.SetTargetProperty(opacityAnimation, new PropertyPath("(FrameworkElement.Opacity)"));

            itemStoryboard.Children.Add(downAnimation);
            itemStoryboard.Children.Add(opacityAnimation);

            return itemStoryboard;
        }
        #endregion
    }
}
