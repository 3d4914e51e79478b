namespace OBVATO.Core.UI
{
  using System.Windows;
  using System.Windows.Input;
  using OBVATO.Core.DataObjects;

  /// <summary>
  /// Placeholder tile model for the home page.
  /// </summary>
  public class JCMockCModel : IJCTileItem, IJCExecutableItem
  {
    /// <summary>
    /// Initializes a new instance of the JCMockCModel class.
    /// </summary>
    /// <param name="context">Data source's context.</param>
    public JCMockCModel(Context context)
    {
    }

    /// <summary>
    /// Each get builds a new control bound to this model; assignments are ignored.
    /// </summary>
    public FrameworkElement TileControl
    {
      get
      {
        return new JCMockCTileControl { DataContext = this };
      }

      set
      {
      }
    }

    /// <summary>
    /// Left unset by this class; callers assign it.
    /// </summary>
    public ICommand DoCommand { get; set; }
  }
}
