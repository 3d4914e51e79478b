/*
 * Code-behind for the product preview that keeps the bound JCProductModel's CurrentData in step
 * with the list's selection and focus. It also puts a data grid cell into edit mode as soon as the
 * cell gets focus.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using OBVATO.Core.CRM.DataObjects;
using OBVATO.Core.UI;

namespace OBVATO.CRM.UI
{
    /// <summary>
    /// Interaction logic for JCProductPreviewControl.xaml
    /// </summary>
    public partial class JCProductPreviewControl : JCCoreControl
    {
        public JCProductPreviewControl()
            : base()
        {
            InitializeComponent();
        }

        /// <summary>
        /// This is null whenever the DataContext is not a JCProductModel, and each handler then
        /// does nothing.
        /// </summary>
        private JCProductModel TypedModel
        {
            get
            {
                return DataContext as JCProductModel;
            }
        }
        /// <summary>
        /// Selecting the item when keyboard focus enters it means that tabbing to an entry also
        /// selects it.
        /// </summary>
        protected void SelectCurrentItem(object sender, KeyboardFocusChangedEventArgs e)
        {
            ListBoxItem item = (ListBoxItem)sender;
            item.IsSelected = true;
        }

        private void lbItems_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (TypedModel != null)
            {
                // A change with no added items, such as a cleared selection, sets CurrentData to
                // null. Otherwise only the first added item is used.
                if (e.AddedItems.Count > 0)
                    TypedModel.CurrentData = e.AddedItems[0] as ProductItem;
                else
                    TypedModel.CurrentData = null;
            }
        }


        private void lbItems_GotFocus(object sender, RoutedEventArgs e)
        {
            if (TypedModel != null)
            {
                ProductItem currentItem = TypedModel.CurrentData;
                // When the current item has a parent, its parent's current position is cleared,
                // and CurrentData goes back to the current item of the top-level product list.
                if (currentItem != null && currentItem.ParentRef != null)
                {
                    currentItem.ParentRef.ProductItems.CurrentView.MoveCurrentTo(null);
                    TypedModel.CurrentData = TypedModel.Data.ProductItems.CurrentItem;
                }
            }
        }

        private void DataGrid_GotFocus(object sender, RoutedEventArgs e)
        {
            // The exact type comparison reacts only when the cell itself takes focus, not when a
            // control inside it does.
            if (e.OriginalSource.GetType() == typeof(DataGridCell))
            {
                DataGrid grid = (DataGrid)sender;
                // Edit mode starts before the search for a Control, so the control that
                // GetVisualChild finds is the cell's editing control, which then gets focus.
                grid.BeginEdit(e);
                Control control = (e.OriginalSource as DataGridCell).GetVisualChild<Control>();
                if (control != null)
                {
                    control.Focus();
                }
            }
        }

    }
}
