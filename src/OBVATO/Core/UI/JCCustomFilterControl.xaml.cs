/*
 * Code-behind for a filter control. When the control loads, its "Label" JCLabeledContent is
 * expanded only if the bound JCFilter has five or fewer items. A toggle button handler scrolls a
 * newly checked button into view.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace OBVATO.Core.UI
{
    /// <summary>
    /// Logique d'interaction pour JCCustomFilterControl.xaml
    /// </summary>
    public partial class JCCustomFilterControl : JCCoreControl
    {
        public JCCustomFilterControl():base()
        {
            // The handler runs only when Loaded fires, after InitializeComponent has created the
            // named elements it looks up.
            this.Loaded += new RoutedEventHandler(JCMultiFilterControl_Loaded);
            InitializeComponent();
        }

        private void ToggleButton_Checked(object sender, RoutedEventArgs e)
        {
            var button = sender as System.Windows.Controls.Primitives.ToggleButton;

            if (button != null)
            {
                // IsChecked is nullable for three-state buttons, and only an explicit true
                // scrolls.
                if (button.IsChecked.HasValue)
                {
                    if (button.IsChecked.Value) {
                        button.BringIntoView();
                    }
                    
                }
            }
        }

        void JCMultiFilterControl_Loaded(object sender, RoutedEventArgs e)
        {
            // A filter with 5 items starts expanded and one with 6 starts collapsed. If "Label" is
            // missing or DataContext is not a JCFilter, IsExpanded is left as it is.
            if ((this.FindName("Label")) != null && (this.FindName("Label")) is  JCLabeledContent &&
                this.DataContext is JCFilter )
            {
                ((this.FindName("Label")) as JCLabeledContent).IsExpanded = (this.DataContext as JCFilter).Items.Count() <= 5;
            }
        }
    }
}
