/*
 * When the load handler runs, focuses the password box if a user name is already known, otherwise
 * the user name box.
 */
using System.Windows;
using System.Windows.Controls;
using OBVATO.Core.UI;

namespace OBVATO.Licensing.UI
{
    /// <summary>
    /// Interaction logic for JCCoreLoginControl.xaml
    /// </summary>
    public partial class JCCoreLoginControl : JCCoreControl
    {
        public JCCoreLoginControl()
        {
            InitializeComponent();
        }

        private void JCCoreControl_Loaded(object sender, RoutedEventArgs e)
        {
            string username = txtUser.Text;
            // If the text box is empty, fall back to UserName when the DataContext is a
            // JCCoreLoginModel.
            if (string.IsNullOrEmpty(username))
            {
                if (this.DataContext is JCCoreLoginModel)
                    username = ((JCCoreLoginModel)this.DataContext).UserName;
            }

            // Example: txtUser is empty but the model's UserName is non-empty, so focus goes to
            // txtPwd.
            if (!string.IsNullOrEmpty(username))
                txtPwd.Focus();
            else
                txtUser.Focus();
        }
    }
}
