/*
 * Code-behind whose constructor only runs InitializeComponent to build the control's XAML layout,
 * with no further logic.
 */
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using OBVATO.Core.UI;

namespace OBVATO.Licensing.UI
{
    /// <summary>
    /// Interaction logic for JCWhatsNewControl.xaml
    /// </summary>
    public partial class JCWhatsNewControl : JCCoreControl
    {
        public JCWhatsNewControl()
        {
            InitializeComponent();
        }
    }
}
