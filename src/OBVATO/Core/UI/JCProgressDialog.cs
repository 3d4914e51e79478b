/*
 * A JCDialog whose content is a new JCProgressControl and whose close command is driven by a
 * JCProgressModel in the DataContext. The model's CanCancel decides whether closing is allowed,
 * and its OnCancelAction runs before the base close logic.
 */
using OBVATO.Core.UI;
using System.Windows;
using System.Windows.Controls;

namespace OBVATO.Core.UI
{
  public class JCProgressDialog : JCDialog
  {

    public JCProgressDialog()
      : this(null)
    {
    }

    public JCProgressDialog(Window owner)
      : base(owner, 350, 150)
    {
      InitializeComponent();
     
      this.Content = new JCProgressControl();
    }

    #region event
    protected override void OnCanCloseWindow(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
    {
      // With no DataContext, CanExecute is left untouched here.
      if (this.DataContext != null)
      {
        e.CanExecute = (this.DataContext as JCProgressModel).CanCancel;
      }
    }

    protected override void OnCloseWindow(object target, System.Windows.Input.ExecutedRoutedEventArgs e)
    {
      // The cancel action runs first, so it executes before the base close logic does.
      if(this.DataContext != null && (this.DataContext as JCProgressModel).OnCancelAction!=null)
      {
         (this.DataContext as JCProgressModel).OnCancelAction();
      }
      base.OnCloseWindow(target, e);
    }

    #endregion
  }
}
