/*
 * Code-behind whose constructor builds the visual tree declared in the companion XAML for this
 * JCCoreControl-derived control.
 */
using System.Windows;
using System.Windows.Controls;

namespace OBVATO.Core.UI
{
    public partial class JCTemplateTilesControl : JCCoreControl
    {
        public JCTemplateTilesControl()
        {
            this.InitializeComponent();
        }
    }
}
