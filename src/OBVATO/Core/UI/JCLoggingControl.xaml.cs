/*
 * Code-behind whose constructor loads the XAML-defined content of this JCCoreControl-derived
 * control.
 */
namespace OBVATO.Core.UI
{
    public partial class JCLoggingControl : JCCoreControl
    {
        public JCLoggingControl()
        {
            this.InitializeComponent();
        }
    }
}
