/*
 * A panel that places its children around an ellipse centred in the panel, one per angular step,
 * starting at OffsetAngle degrees. Children are measured at their natural size. They are then
 * arranged centred on points whose horizontal and vertical radii are the panel's width and height
 * divided by 2.4.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace OBVATO.Core.UI
{
  public class JCRadialPanel : Panel
  {
    public static readonly DependencyProperty OffsetAngleProperty = DependencyProperty.Register("OffsetAngle", typeof(double), typeof(JCRadialPanel), new FrameworkPropertyMetadata(0.0) { AffectsArrange = true });
    /// <summary>
    /// Raising MinNbrSegment above the child count leaves empty slots, so the children cover only
    /// part of the ellipse.
    /// </summary>
    public static readonly DependencyProperty MinNbrSegmentProperty = DependencyProperty.Register("MinNbrSegment", typeof(int), typeof(JCRadialPanel), new FrameworkPropertyMetadata(0) { AffectsArrange = true });

    public double OffsetAngle
    {
      get { return (double)GetValue(OffsetAngleProperty); }
      set { SetValue(OffsetAngleProperty, value); }
    }

    public int MinNbrSegment
    {
      get { return (int)GetValue(MinNbrSegmentProperty); }
      set { SetValue(MinNbrSegmentProperty, value); }
    }

    #region override
    protected override Size MeasureOverride(Size availableSize)
    {
      foreach (UIElement child in Children)
      {
        // Infinite space lets each child report its natural size, which ArrangeOverride then uses
        // unchanged.
        child.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
      }
      return base.MeasureOverride(availableSize);
    }

    protected override Size ArrangeOverride(Size finalSize)
    {
      if (Children.Count == 0)
      {
        return finalSize;
      }
      double angle = OffsetAngle * (Math.PI / 180d);
      // Example: 3 children with MinNbrSegment 6 give a 60-degree step, so they span half the
      // ellipse.
      double step = (360d / Math.Max(Children.Count, MinNbrSegment)) * (Math.PI / 180d);
      double semiwidth = finalSize.Width / 2.4;
      double semiheight = finalSize.Height / 2.4;

      foreach (UIElement child in Children)
      {
        // The sine is negated because screen Y grows downward, so growing angles move
        // counter-clockwise from the right-hand point. Example: width 240, angle 0 and a child 20
        // wide give semiwidth 100 and X = 120 + 100 - 10 = 210.
        Point offset = new Point(Math.Cos(angle) * semiwidth, -Math.Sin(angle) * semiheight);
        Point position = new Point(finalSize.Width / 2f + offset.X - child.DesiredSize.Width / 2f,
          finalSize.Height / 2f + offset.Y - child.DesiredSize.Height / 2f);

        child.Arrange(new Rect(position.X, position.Y, child.DesiredSize.Width, child.DesiredSize.Height));
        angle += step;
      }

      return finalSize;
    }
    #endregion
  }
}
