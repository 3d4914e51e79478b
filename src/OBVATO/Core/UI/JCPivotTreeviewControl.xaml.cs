/*
 * Code-behind for a pivot tree view control; its constructor only loads the XAML markup through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace OBVATO.Core.UI
{
    /// <summary>
    /// Interaction logic for JCPivotTreeviewControl.xaml
    /// </summary>
    public partial class JCPivotTreeviewControl : JCCoreControl
    {
        public JCPivotTreeviewControl() {
            InitializeComponent();
        }
    }
}
