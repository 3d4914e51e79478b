/*
 * Code-behind that builds this JCSearchControl-derived control's visual content from its XAML at
 * construction.
 */
namespace OBVATO.Core.UI
{
    public partial class JCSimpleSearchControl : JCSearchControl
    {
        public JCSimpleSearchControl()
        {
            this.InitializeComponent();
        }
    }
}
