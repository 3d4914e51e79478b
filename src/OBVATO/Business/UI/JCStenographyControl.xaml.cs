/*
 * Code-behind for a control that moves keyboard focus to its FirstFocus element once loaded.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Core.UI;
using System.Windows;
using System.Windows.Controls;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// Logique d'interaction pour JCStenographyControl.xaml
    /// </summary>
    public partial class JCStenographyControl : JCCoreControl
    {
        public JCStenographyControl()
        {
            InitializeComponent();
            // Focus is set in Loaded because in WPF an element is not focusable until it is part
            // of a loaded visual tree.
            this.Loaded += JCStenographyControl_Loaded;
        }

        private void JCStenographyControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.FirstFocus.Focus();
        }
    }
}
