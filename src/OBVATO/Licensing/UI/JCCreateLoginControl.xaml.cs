/*
 * Loads the control's XAML layout, and its load handler unconditionally places keyboard focus on
 * the first password box, txtPwd1.
 */
using System.Windows;
using System.Windows.Controls;
using OBVATO.Core.UI;

namespace OBVATO.Licensing.UI
{
    /// <summary>
    /// Interaction logic for JCCreateLoginControl.xaml
    /// </summary>
    public partial class JCCreateLoginControl : JCCoreControl
  {
    public JCCreateLoginControl()
    {
      InitializeComponent();
    }

    private void JCCoreControl_Loaded(object sender, RoutedEventArgs e)
    {
      txtPwd1.Focus();
    }
  }
}
