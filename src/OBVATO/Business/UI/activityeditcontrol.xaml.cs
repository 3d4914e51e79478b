/*
 * Code-behind for an edit control that, once it has loaded, moves keyboard focus to the element
 * named FirstFocus in its markup.
 */
using System.Windows;
using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// Interaction logic for ActivityEditControl.xaml
    /// </summary>
    public partial class ActivityEditControl : JCCoreControl
    {
        public ActivityEditControl()
        {
            InitializeComponent();

            Loaded += JCActivityControl_Loaded;
        }

        private void JCActivityControl_Loaded(object sender, RoutedEventArgs e)
        {
            FirstFocus.Focus();
        }
    }
}
