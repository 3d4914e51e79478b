/*
 * Column definition for icon cells: it passes ColumnType.Icon to the base and is made read-only
 * when constructed. It also holds whether the icon is raster, plus tooltip text or the name of a
 * tooltip binding.
 */
using System;
using System.Windows.Data;

namespace OBVATO.Core.UI
{
  public class JCIconColumnDefinition : JCColumnDefinition
  {
    public JCIconColumnDefinition(String name, String bindingName, IValueConverter converter = null, Boolean isRasterIcon = false)
      : base(name, bindingName, ColumnType.Icon, false, false, converter, null)
    {
      this.IsReadOnly = true;
      this.IsRasterIcon = isRasterIcon;
    }

    public Boolean IsRasterIcon { get; set; }
    public String ToolTipBinding { get; set; }
    public String ToolTip { get; set; }
  }
}
