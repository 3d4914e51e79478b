using System.Windows;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// Login control Web
    /// </summary>
    public partial class WebMFAControl
    {
        #region Constructor

        /// <summary>
        /// Default constructor
        /// </summary>
        public WebMFAControl()
        {
            InitializeComponent();
        }

        #endregion

        /// <summary>
        /// Runs when the code box enters the visual tree, so the cursor lands there without a click
        /// and the user can type the code at once.
        /// </summary>
        private void txtOTP_Loaded(object sender, RoutedEventArgs e)
        {
            txtOTP.Focus();
        }
    }
}
