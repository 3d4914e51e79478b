/*
 * Code-behind that only loads its markup-defined content in the constructor and adds no members to
 * JCCoreControl.
 */
using System.Windows;
using System.Windows.Controls;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;
using OBVATO.Core.Managers.Buffer;

namespace OBVATO.Core.UI
{
    /// <summary>
    /// Interaction logic for JCMultiTaskListControl.xaml
    /// </summary>
    public partial class JCMultiTaskListControl : JCCoreControl
    {

        public JCMultiTaskListControl()
        {
            InitializeComponent();
        }
    }
}
