/*
 * Builds the control's XAML-defined content in the constructor, then hooks its own Loaded event to
 * a handler that WPF runs when the control enters a visual tree.
 */
using OBVATO.Core.UI;
using System.Windows;
using System.Windows.Controls;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// Logique d'interaction pour JCActivityDefinitionPreviewControl.xaml
    /// </summary>
    public partial class JCActivityDefinitionPreviewControl : JCCoreControl
    {
        public JCActivityDefinitionPreviewControl()
        {
            InitializeComponent();
            // Attached in the constructor so it is in place before the first load; WPF can raise
            // Loaded again if the control is removed and re-added.
            this.Loaded += new RoutedEventHandler(this.JCActivityDefinitionPreviewControl_Loaded);
        }

        private void JCActivityDefinitionPreviewControl_Loaded(object sender, RoutedEventArgs e)
        {

        }
    }
}
