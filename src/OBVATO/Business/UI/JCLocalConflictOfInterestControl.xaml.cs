/*
 * Builds the control from markup, focuses FirstFocus after loading, and lets callers refocus it
 * with the caret after the existing text.
 */
using OBVATO.Core.UI;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace OBVATO.Business.UI
{
  public partial class JCLocalConflictOfInterestControl : JCCoreControl
  {
    public JCLocalConflictOfInterestControl()
    {
      InitializeComponent();
      this.Loaded += JCConflictOfInterestControl_Loaded;
    }

    private void JCConflictOfInterestControl_Loaded(object sender, RoutedEventArgs e)
    {
      // Focus is queued on the dispatcher so it runs after the current Loaded handling completes.
      Dispatcher.BeginInvoke(new System.Action(() =>
      {
        FirstFocus.Focus();
      }));
    }

    public void FocusSearchInput()
    {
      FirstFocus.Focus();
      FirstFocus.SelectionStart = FirstFocus.Text.Length;
    }
  }
}
