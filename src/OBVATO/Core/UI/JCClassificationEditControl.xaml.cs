/*
 * Code-behind for a classification edit control: once it is loaded, keyboard focus moves to its
 * filter text box with all its text selected.
 */
using OBVATO.Core.DataObjects;
using System.Windows;
using System.Windows.Controls;

namespace OBVATO.Core.UI
{
    /// <summary>
    /// Logique d'interaction pour JCClassificationEditControl.xaml
    /// </summary>
    public partial class JCClassificationEditControl : JCCoreControl
    {
        public JCClassificationEditControl()
        {
            this.InitializeComponent();
            this.Loaded += JCClassificationEditControl_Loaded;
        }

        private void JCClassificationEditControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Selecting after focusing lets the first keystroke replace any filter text already
            // there.
            PART_FilterTxt.Focus();
            PART_FilterTxt.SelectAll();
        }       
    }
}
