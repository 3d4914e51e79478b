using OBVATO.Core.UI;
using System.Windows;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// Liste les chèques NSF
    /// </summary>
    public partial class NSFCheckControl : JCCoreControl
    {

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public NSFCheckControl()
        {
            InitializeComponent();
            this.Loaded += NSFCheckControl_Loaded;
        }

        /// <summary>
        /// On load FirstFocus
        /// </summary>
        private void NSFCheckControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Each time the control loads, focus goes to the FirstFocus element so the user can
            // start typing at once.
            FirstFocus.Focus();
        }
        #endregion
    }
}
