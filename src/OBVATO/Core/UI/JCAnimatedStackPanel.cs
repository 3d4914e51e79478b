/*
 * A StackPanel subclass that adds no members or behavior of its own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace OBVATO.Core.UI
{
  public class JCAnimatedStackPanel : StackPanel
  {
    public JCAnimatedStackPanel()
      : base()
    {

    }
  }
}
