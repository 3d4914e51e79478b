/*
 * Code-behind for a login view. On load it fills the password box from the bound view's model and
 * focuses the first field; it also resizes the embedded browser to fit its page.
 */
using System.Windows;
using System.Windows.Controls;

namespace OBVATO.Business.UI
{
    public partial class JCSoquijLoginControl
    {
        public JCSoquijLoginControl()
        {
            InitializeComponent();
            Loaded += JCSoquijLoginControl_loaded;
        }

        private void JCSoquijLoginControl_loaded(object sender, RoutedEventArgs e)
        {
            if (DataContext is SoquijLoginView)
            {
                // PasswordBox.Password is not a dependency property and cannot be data-bound, so
                // it is copied from the model by hand.
                txtPwd.Password = ((SoquijLoginView)DataContext).LoginModel.Password;
            }
            if (FirstFocus != null)
            {
                FirstFocus.Focus();
            }
        }

        private void WebBrowser_OnLoadCompleted(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            if (WebBrowser != null)
            {
                // Reads the page body's scrollHeight through late binding on the HTML document and
                // adds 20, so a 480-unit-tall page makes the browser 500 tall.
                WebBrowser.Height = (int)((dynamic)WebBrowser.Document).body.scrollHeight + 20;
            }
        }
    }
}
