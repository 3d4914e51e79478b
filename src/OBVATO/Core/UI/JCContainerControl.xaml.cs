/*
 * Code-behind that only loads its markup-defined content on construction.
 */
using System.Windows;
using System.Windows.Controls;

using OBVATO.Utilities.Logging;

namespace OBVATO.Core.UI
{
    public partial class JCContainerControl : JCCoreControl
    {
        public JCContainerControl()
        {
            InitializeComponent();
        }
      
    }
}
