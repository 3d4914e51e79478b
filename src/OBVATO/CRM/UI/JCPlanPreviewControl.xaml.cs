using System.Windows;
using System.Windows.Controls;
using OBVATO.Core.UI;

namespace OBVATO.CRM.UI
{
    /// <summary>
    /// Interaction logic for JCPlanPreviewControl.xaml
    /// </summary>
    public partial class JCPlanPreviewControl : JCCoreControl
    {
        /// <summary>
        /// Initialize a new instance of <see cref="JCPlanPreviewControl"/>
        /// </summary>
        public JCPlanPreviewControl()
        {
            // Builds the layout defined in XAML. It must run before any named element is used.
            InitializeComponent();
        }
   }
}
