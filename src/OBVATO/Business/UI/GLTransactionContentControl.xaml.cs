/*
 * Puts keyboard focus on the trade date field when the control loads, but only if its data context
 * is a GLTransactionEditView whose model is new. Existing transactions load without any focus
 * change.
 */
using Infragistics.Collections;
using Infragistics.Controls.Grids;
using OBVATO.Business.Model;
using OBVATO.Core.DataCollection;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Security.UI;
using OBVATO.Core.Security.UI.DataSourceProvider.Implementations;
using OBVATO.Core.Security.UI.DataSourceProvider.Implementations.GroupLevel2;
using OBVATO.Core.UI;
using OBVATO.Core.UI.Query;
using OBVATO.Core.UI.Security.DataSourceProvider.MenuItems;
using OBVATO.Utilities;
using Microsoft.Win32;
using System.Security.AccessControl;
using System.Windows;
using System.Windows.Controls;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// Control d'un sommaire financier d'UN dossier
    /// </summary>
    public partial class GLTransactionContentControl : JCCoreControl
    {
        #region Constructor
        /// <summary>
        /// Contructeur
        /// </summary>
        public GLTransactionContentControl()
        {
            InitializeComponent();
            this.Loaded += GLTransactionControl_Loaded;
        }

        /// <summary>
        /// On charge le control
        /// </summary>
        private void GLTransactionControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The type test also fails when the data context is null, so a missing or different
            // data context skips focusing instead of reaching the Model access.
            if (this.DataContext != null
            && this.DataContext is GLTransactionEditView
            && (this.DataContext as GLTransactionEditView).Model.IsNew)
            {
                TradeDate.Focus();
            }
        }
        #endregion
    }
}
