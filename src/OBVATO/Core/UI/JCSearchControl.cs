/*
 * Search box control. On load it focuses the TextBox returned by GetVisualChild. On Return it runs
 * SearchCommand when the DataContext is a JCSearchModel.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using OBVATO.Utilities;

namespace OBVATO.Core.UI
{
    public class JCSearchControl : JCCoreControl
    {
        public JCSearchControl()
        {
            // Attached to the bubbling KeyDown event, so a child that handles Return first keeps
            // the search from running.
            this.KeyDown += new KeyEventHandler(JCSearchControl_PreviewKeyDown);
            this.Loaded += new RoutedEventHandler(JCSearchControl_Loaded);
        }

        void JCSearchControl_Loaded(object sender, RoutedEventArgs e)
        {
            TextBox textbox = this.GetVisualChild<TextBox>();
            
            if(textbox != null)            
                textbox.Focus();
        }

        void JCSearchControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Any other DataContext makes Return do nothing here.
            if (e.Key == Key.Return && DataContext is JCSearchModel)
                (DataContext as JCSearchModel).SearchCommand.Execute(null);
        }
    }
}
