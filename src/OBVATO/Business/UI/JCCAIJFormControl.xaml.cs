using OBVATO.Core.UI;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// Interaction logic for JCCAIJFormControl.xaml
    /// </summary>
    public partial class JCCAIJFormControl : JCCoreControl
    {
        public JCCAIJFormControl()
        {
            InitializeComponent();
            // The list opens on Loaded rather than here, because the dropdown is shown only once
            // the control is in the visual tree.
            this.Loaded += JCCAIJFormControl_Loaded;
        }

        private void JCCAIJFormControl_Loaded(object sender, RoutedEventArgs e)
        {
            if(this.Dropdown!=null && this.Dropdown != null)
            {
                this.Dropdown.IsDropDownOpen= true;
            }
        }

        private void TextBlock_KeyDown(object sender, KeyEventArgs e)
        {
            // Only Enter submits, and the code is read from the box as it
            // stands when the key goes down.
            if(e.Key == Key.Enter && this.DataContext is CAIJFormView && sender is TextBox)
            {
                (this.DataContext as CAIJFormView).Model.CodeArticleSelected = (sender as TextBox).Text;
                (this.DataContext as CAIJFormView).SubmitCommand.Execute(null);
            }
        }
    }
}
