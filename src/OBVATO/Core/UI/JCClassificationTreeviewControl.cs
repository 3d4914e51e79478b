/*
 * TreeView that copies its selected item into a JCClassificationDefCollectionModel data context
 * and lets a Ctrl+click clear the selection of the clicked item.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;


namespace OBVATO.Core.UI
{
    public class JCClassificationTreeviewControl : TreeView
    {
        public JCClassificationTreeviewControl()
        {
        }


        protected override void OnSelectedItemChanged(RoutedPropertyChangedEventArgs<object> e)
        {


            base.OnSelectedItemChanged(e);

            // With any other data context type, the selection is not passed on anywhere.
            JCClassificationDefCollectionModel tmvmodel = this.DataContext as JCClassificationDefCollectionModel;
            if (tmvmodel != null)
            {
                tmvmodel.SelectedItem = this.SelectedItem as ITreeviewItemModel;
            }
        }




        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {


            base.OnPreviewMouseDown(e);

            if ((Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)))
            {
                TreeViewItem tvi = e.OriginalSource as TreeViewItem;
                if (tvi == null)
                {
                    // Clicks usually land on an element inside the item's template, so the code
                    // walks up the visual tree to the TreeViewItem that contains it.
                    tvi = (e.OriginalSource as DependencyObject).GetVisualParent<TreeViewItem>();
                }
                if (tvi != null)
                {
                    tvi.IsSelected = false;
                    // Marking the event handled stops the normal click handling from selecting the
                    // item again right after it was cleared.
                    e.Handled = true;
                }

            }
        }


    }
}
