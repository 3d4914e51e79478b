/*
 * Code-behind for a list of intervenors. It flips the adverse-party flag on a row, sends
 * reference-number button clicks to the bound IntervenorCollectionView, and can move keyboard
 * focus to the first row's role combo box. That focus works through state the two members share:
 * FocusClientRoleComboBox only sets a flag, and the Loaded handler reads it. So the request must
 * come before the control loads to take effect.
 */
using System;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

using OBVATO.Core.UI;
using OBVATO.Business.Model;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// Interaction logic for JCIntervenorCollectionControl.xaml
    /// </summary>
    public partial class JCIntervenorCollectionControl : JCCoreControl
    {
        /// <summary>
        /// Set by FocusClientRoleComboBox and never cleared here, so every later Loaded event
        /// repeats the focus attempt.
        /// </summary>
        private bool _clientRoleFocus;

        public JCIntervenorCollectionControl()
        {
            InitializeComponent();

            this.Loaded += JCIntervenorCollectionControl_Loaded;
        }

        void JCIntervenorCollectionControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (_clientRoleFocus)
            {
                // Deferred to ApplicationIdle so layout and item container generation have run
                // first. Earlier, ContainerFromItem can still return null for the first item, and
                // the handler would give up without focusing anything.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    var intervenorCollection = this.DataContext as IntervenorCollectionView;
                    if (intervenorCollection == null)
                    {
                        return;
                    }

                    var itemsControl = intervenorCollection.ControlView as JCBusinessObjectItemsControl;
                    if (itemsControl == null)
                    {
                        return;
                    }

                    // Only the first item is considered, and an empty list means nothing gets
                    // focus.
                    if (itemsControl.Items.Count > 0)
                    {
                        var item = itemsControl.Items.GetItemAt(0);
                        var childControl = itemsControl.ItemContainerGenerator.ContainerFromItem(item) as JCBusinessObjectContainerControl;
                        if (childControl == null)
                        {
                            return;
                        }
                        // Searches the first row's visual tree and focuses the first
                        // JCFilteredComboBox that GetVisualChildren returns.
                        var roleCombo = childControl.GetVisualChildren<JCFilteredComboBox>();
                        if (roleCombo.Count > 0)
                        {
                            roleCombo.First().Focus();
                        }
                    }
                }), DispatcherPriority.ApplicationIdle);
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The clicked toggle carries the row view as its DataContext, and rows bound to
            // anything else are ignored.
            var roleView = (sender as System.Windows.Controls.Primitives.ToggleButton).DataContext as IntervenorCollectionItemView;

            if (roleView != null)
            {
                // A value of true is cleared and any other value becomes true, so repeated clicks
                // alternate the flag.
                if (roleView.Model.PartieAdverse == true)
                {
                    roleView.Model.PartieAdverse = false;
                }
                else
                {
                    roleView.Model.PartieAdverse = true;
                }
            }
        }

        private void ReferenceNumberBTN_Click(object sender, RoutedEventArgs e)
        {
            var intervenorControl = this.DataContext as IntervenorCollectionView;
            if (intervenorControl != null)
            {
                // The button's DataContext picks which ShowReferenceNumber overload runs. A
                // relation item model is checked first, then a collection row view, and any other
                // DataContext does nothing.
                if (sender != null && sender is Button && (sender as Button).DataContext != null)
                {
                    if ((sender as Button).DataContext is IntervenorRelationCollectionItemModel)
                    {
                        var model = (sender as Button).DataContext as IntervenorRelationCollectionItemModel;
                        var refControl = this.DataContext as IntervenorCollectionView;
                        refControl.ShowReferenceNumber(model);
                    }
                    else if ((sender as Button).DataContext != null && (sender as Button).DataContext is IntervenorCollectionItemView)
                    {
                        var model = (sender as Button).DataContext as IntervenorCollectionItemView;
                        var refControl = this.DataContext as IntervenorCollectionView;
                        refControl.ShowReferenceNumber(model);
                    }
                }
            }
        }

        /// <summary>
        /// Only records the request, and nothing is focused until the next Loaded event.
        /// </summary>
        public void FocusClientRoleComboBox()
        {
            _clientRoleFocus = true;
        }
    }
}
