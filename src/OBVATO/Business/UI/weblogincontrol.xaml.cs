/*
 * Code-behind for a web login control that, once loaded, puts keyboard focus on the password box
 * when a user name is already known and on the user box otherwise.
 */
using System.Windows;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// Login control Web
    /// </summary>
    public partial class WebLoginControl
    {
        #region Constructor

        /// <summary>
        /// Default constructor
        /// </summary>
        public WebLoginControl()
        {
            InitializeComponent();
        }

        #endregion

        private void JCCoreControl_Loaded(object sender, RoutedEventArgs e)
        { 
            string userName = txtUser.Text;
            // An empty user box falls back to the UserName of a WebLoginView data context, so a
            // name held only in the view still skips straight to the password.
            if (string.IsNullOrEmpty(userName) && DataContext is WebLoginView)
            {
                userName = ((WebLoginView)DataContext).UserName;
            }
            if (!string.IsNullOrEmpty(userName))
            {
                txtPwd.Focus();
                return;
            }
            txtUser.Focus();
        }
    }
}
