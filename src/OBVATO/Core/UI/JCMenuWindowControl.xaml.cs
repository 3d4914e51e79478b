/*
 * Control with two tree menus, TopMenu and BottomMenu, and a MenuContent dependency property for
 * hosted content. When loaded and TopMenu has items, it moves keyboard focus into TopMenu.
 * Selecting an item in either tree clears the selection of every realized item in the other tree.
 */
using System.Windows.Controls;

namespace OBVATO.Core.UI
{
    public partial class JCMenuWindowControl : JCCoreControl
    {
        public JCMenuWindowControl()
        {
            InitializeComponent();
            Loaded += JCMenuWindowControl_Loaded;
        }

        void JCMenuWindowControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            if (TopMenu.HasItems)
                TopMenu.MoveFocus(new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.Next));
        }

        public System.Windows.FrameworkElement MenuContent
        {
            get { return (System.Windows.FrameworkElement)GetValue(MenuContentProperty); }
            set { SetValue(MenuContentProperty, value); }
        }

        // Using a DependencyProperty as the backing store for MenuContent.  This enables animation, styling, binding, etc...
        public static readonly System.Windows.DependencyProperty MenuContentProperty =
            System.Windows.DependencyProperty.Register("MenuContent", typeof(System.Windows.FrameworkElement), typeof(JCMenuWindowControl), new System.Windows.UIPropertyMetadata(null));

        private void TreeView_SelectedItemChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<object> e)
        {
            if (sender == TopMenu)
            {
                // The other tree's handler is detached while clearing, because unselecting its
                // items raises SelectedItemChanged. That would run this handler again and clear
                // the selection just made.
                BottomMenu.SelectedItemChanged -= TreeView_SelectedItemChanged;
                ClearTreeViewSelection(BottomMenu);
                BottomMenu.SelectedItemChanged += TreeView_SelectedItemChanged;
            }
            else
            {
                TopMenu.SelectedItemChanged -= TreeView_SelectedItemChanged;
                ClearTreeViewSelection(TopMenu);
                TopMenu.SelectedItemChanged += TreeView_SelectedItemChanged;
            }

        }
        static void ClearTreeViewSelection(TreeView tv)
        {
            if (tv != null)
            {
                ClearTreeViewItemsControlSelection(tv.Items, tv.ItemContainerGenerator);
            }
        }


        /// <summary>
        /// Walks the tree depth-first, clearing children before their parent. Items without a
        /// generated container, such as those under never-expanded branches, are not reached and
        /// keep their selection.
        /// </summary>
        static void ClearTreeViewItemsControlSelection(ItemCollection ic, ItemContainerGenerator icg)
        {
            if (ic != null && icg != null)
            {
                for (int i = 0; i < ic.Count; i++)
                {
                    var tvi = icg.ContainerFromIndex(i) as TreeViewItem;
                    if (tvi != null)
                    {
                        ClearTreeViewItemsControlSelection(tvi.Items, tvi.ItemContainerGenerator);
                        tvi.IsSelected = false;
                    }
                }
            }
        }

    }
}
