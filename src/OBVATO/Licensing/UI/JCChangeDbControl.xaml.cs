/*
 * Code-behind whose constructor only loads the control's XAML layout, adding no behaviour beyond
 * JCCoreControl.
 */
using System.Windows.Controls;
using OBVATO.Core.UI;

namespace OBVATO.Licensing.UI
{
    /// <summary>
    /// Interaction logic for JCChangeDbControl.xaml
    /// </summary>
    public partial class JCChangeDbControl : JCCoreControl
    {
        public JCChangeDbControl()
        {
            InitializeComponent();
        }
    }
}
