/*
 * Makes the folder multi-edit control put keyboard focus on its FirstFocus element, if one is set,
 * once it has loaded.
 */
using System.Windows;
using System.Windows.Controls;
using OBVATO.Core.UI;
using OBVATO.Core.UI.ViewModel;

namespace OBVATO.Business.UI
{
    public partial class JaltetroDocMultiEditFolderControl : JCCoreControl
    {
        public JaltetroDocMultiEditFolderControl()
        {
            InitializeComponent();
            // Focus is set in Loaded rather than here because an element not yet shown cannot take
            // focus.
            Loaded += ActivityStatusInputControl_loaded;
        }

        private void ActivityStatusInputControl_loaded(object sender, RoutedEventArgs e)
        {
            //on focus le premier champ.
            if (FirstFocus != null)
                FirstFocus.Focus();
        }
    }
}
