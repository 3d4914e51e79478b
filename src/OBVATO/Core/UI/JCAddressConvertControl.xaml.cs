/*
 * Code-behind whose only behavior is the InitializeComponent call in the constructor, so all of
 * this control's layout, bindings and element wiring are defined in its XAML.
 */
using System.Windows;
using System.Windows.Controls;

using OBVATO.Core.Manager;
using OBVATO.Core.Managers;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.UI
{
    /// <summary>
    /// Interaction logic for JCAddressConvertControl.xaml
    /// </summary>
    public partial class JCAddressConvertControl : JCCoreControl
    {
        #region Constructors
        public JCAddressConvertControl()
        {
            InitializeComponent();
        }

        #endregion
    }
}
