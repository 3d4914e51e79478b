/*
 * Code-behind that adds nothing to JCCoreControl beyond loading its XAML-defined content on
 * construction.
 */
using System.Windows;
using System.Windows.Controls;
using OBVATO.Classes.Progress;
using System.Web;

namespace OBVATO.Core.UI
{
    public partial class JCAdvancedProgressControl : JCCoreControl
    {
        public JCAdvancedProgressControl()
        {
            InitializeComponent();
        }

    }
}
