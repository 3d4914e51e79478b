using System.Windows;
using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
  /// <summary>
  /// Interaction in GLStatementTemplateControl.xaml.
  /// </summary>
  public partial class GLStatementTemplateControl : JCCoreControl
  {
    /// <summary>
    /// Constructor.
    /// </summary>
    public GLStatementTemplateControl()
    {
      // InitializeComponent must run first, because it creates FirstFocus from the XAML, which the
      // Loaded handler then uses.
      InitializeComponent();

      // Focus is set on Loaded rather than here, because the control is not yet in a visual tree
      // and cannot take keyboard focus.
      Loaded += GLFinancialTemplateControl_Loaded;
    }

    #region Event handlers

    /// <summary>
    /// Load window.
    /// </summary>
    /// <param name="sender">Sender.</param>
    /// <param name="e">Event args.</param>
    private void GLFinancialTemplateControl_Loaded(object sender, RoutedEventArgs e)
    {
      // Loaded can fire again after the control is re-attached, so focus returns here each time.
      FirstFocus.Focus();
    }
    #endregion Event handlers
  }
}
