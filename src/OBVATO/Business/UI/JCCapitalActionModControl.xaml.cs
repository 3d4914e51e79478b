/*
 * Builds the control from its markup and, once it is loaded and can take keyboard focus, moves
 * focus to the element named FirstFocus.
 */
using OBVATO.Core.UI;
using System.Windows;

namespace OBVATO.Business.UI
{
  public partial class JCCapitalActionModControl : JCCoreControl
  {
    public JCCapitalActionModControl()
    {
      InitializeComponent();
      this.Loaded += JCShareEmissionControl_Loaded;
    }
    private void JCShareEmissionControl_Loaded(object sender, RoutedEventArgs e)
    {
      FirstFocus.Focus();
    }
  }
}
