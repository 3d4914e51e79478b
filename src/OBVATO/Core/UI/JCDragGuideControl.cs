/*
 * Control used as the drag guide. JCDragGuideAdorner sets its Orientation when creating it and, by
 * that value, sizes it as a vertical or horizontal bar 5 units thick.
 */
using System.Windows;
using System.Windows.Controls;

namespace OBVATO.Core.UI
{
    public class JCDragGuideControl : JCCoreControl
    {
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(Orientation), typeof(JCDragGuideControl));
        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }
    }
}
