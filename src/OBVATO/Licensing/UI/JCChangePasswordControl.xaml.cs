/*
 * Loads the control's XAML layout and, when its load handler runs, puts keyboard focus on a
 * password box.
 */
using System.Windows;
using System.Windows.Controls;
using OBVATO.Core.UI;

namespace OBVATO.Licensing.UI
{
    /// <summary>
    /// Interaction logic for JCChangePasswordControl.xaml
    /// </summary>
    public partial class JCChangePasswordControl : JCCoreControl
  {
    public JCChangePasswordControl()
    {
      InitializeComponent();
    }

    private void JCCoreControl_Loaded(object sender, RoutedEventArgs e)
    {
      // If txtPwd1 is hidden or collapsed, focus goes to txtPwd2 instead.
      if (txtPwd1.Visibility == Visibility.Visible)
        txtPwd1.Focus();
      else
        txtPwd2.Focus();
    }
  }
}
