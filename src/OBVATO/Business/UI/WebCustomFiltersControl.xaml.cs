/*
 * Code-behind for a JCCoreControl view whose constructor only loads its XAML-defined layout.
 */
using System.Windows.Controls;

using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
    public partial class WebCustomFiltersControl : JCCoreControl
    {
        public WebCustomFiltersControl()
        {
            InitializeComponent();
        }
    }
}
