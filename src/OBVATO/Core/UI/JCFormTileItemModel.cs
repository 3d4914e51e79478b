/*
 * Tile model whose open or closed state sets the tile's size. Setting TileOpened to a new value
 * calls ResizeTile, which gives a JCTileControl a 6-by-6 span when open and a 3-by-3 span when
 * closed. If the tile control is a JCCoreControl at construction, focus leaving that control
 * closes the tile. In this class TileControl and DoCommand return null and ignore assignments, so
 * the resizing and focus handling take effect only in a subclass that overrides TileControl.
 */
using System.Windows.Input;

namespace OBVATO.Core.UI
{
  public class JCFormTileItemModel : JCTileItemModel
  {
    OBVATO.Core.DataObjects.Context m_Context;
    public JCFormTileItemModel(OBVATO.Core.DataObjects.Context context)
    {
      m_Context = context;
      // TileControl is read inside this constructor, so a subclass override runs before that
      // subclass's own constructor body has run.
      if (TileControl is JCCoreControl)
      {
        (TileControl as JCCoreControl).LostKeyboardFocus += new System.Windows.Input.KeyboardFocusChangedEventHandler(JCMovableTileItemModel_LostKeyboardFocus);
      }
    }

    void JCMovableTileItemModel_LostKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
    {
      // Focus moving between elements inside the tile keeps it open; only focus leaving the whole
      // control closes it.
      if (!(TileControl as JCCoreControl).IsKeyboardFocusWithin)
      {
        TileOpened = false;
      }
    }

    private bool m_TileOpened;
    public bool TileOpened
    {
      get
      {
        return m_TileOpened;
      }
      set
      {
        // The resize runs only when the value really changes, but the notification is raised on
        // every set, even when the value is the same.
        if (m_TileOpened != value)
        {
          m_TileOpened = value;
          ResizeTile();
        }
        NotifyPropertyChanged("TileOpened");
      }
    }

    public override System.Windows.FrameworkElement TileControl
    {
      get
      {
        return null;
      }
      set
      {
      }
    }

    public override System.Windows.Input.ICommand DoCommand
    {
      get
      {
        return null;
      }
      set
      {
      }
    }

    protected virtual void ResizeTile()
    {
      if (TileControl is JCTileControl)
      {
        if (TileOpened)
          EnlargeTile();
        else
          DecreaseTile();
      }
    }

    protected virtual void EnlargeTile()
    {
      if (TileControl is JCTileControl)
      {
        (TileControl as JCTileControl).HeightSpan = 6;
        (TileControl as JCTileControl).WidthSpan = 6;
      }
    }

    protected virtual void DecreaseTile()
    {
      if (TileControl is JCTileControl)
      {
        (TileControl as JCTileControl).HeightSpan = 3;
        (TileControl as JCTileControl).WidthSpan = 3;
      }
    }

    public OBVATO.Core.DataObjects.Context Context { get { return m_Context; } }
  }
}
