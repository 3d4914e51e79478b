/*
 * Floats a single JCDrawerHandle beside an element in that element's adorner layer. The
 * constructor builds the handle from the given direction and title and registers it as the
 * adorner's only visual child. Layout then places it on the left or right edge. The side is fixed
 * when the adorner is constructed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Controls.Primitives;

namespace OBVATO.Core.UI
{
    public class JCDrawerHandleAdorner : Adorner
    {
        /// <summary>
        /// Owns the handle as a child visual. WPF finds it only through VisualChildrenCount and
        /// GetVisualChild, so without these overrides the handle would not render or receive
        /// clicks.
        /// </summary>
        private VisualCollection visualChildren;
        private JCDrawerHandle drawerHandle;
        /// <summary>
        /// Copy of the constructor's direction. ArrangeOverride reads this copy, so changing
        /// drawerHandle.Direction later does not move the handle.
        /// </summary>
        private ExpandDirection m_Direction;

        public JCDrawerHandleAdorner(UIElement adornedElement, ExpandDirection direction, string drawerContentTitle)
            : base(adornedElement)
        {
            visualChildren = new VisualCollection(this);

            drawerHandle = new JCDrawerHandle
            {
                Direction = direction,
                DrawerContentTitle = drawerContentTitle
            };

            m_Direction = direction;
            visualChildren.Add(drawerHandle);
        }

        protected override int VisualChildrenCount
        {
            get
            {
                return visualChildren.Count;
            }
        }

        protected override Visual GetVisualChild(int index)
        {
            return visualChildren[index];
        }

        /// <summary>
        /// Builds a rectangle 24 units wide and as tall as the handle's desired height. Its top
        /// edge sits at the vertical middle of the adorned element. For a 200x100 element and a
        /// desired height of 60, Left gives (-24,50)-(0,110) and Right gives (200,50)-(224,110).
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            Rect adornedElementRect = new Rect(AdornedElement.RenderSize);

            Point drawerHandleLocation = new Point();
            Point drawerHandleLocationMax = new Point();

            // Up and Down match neither branch, so both points stay at (0,0) and the handle is
            // arranged with zero size at the origin.
            if (m_Direction == ExpandDirection.Left)
            {
                drawerHandleLocation = new Point(adornedElementRect.Left - 24, adornedElementRect.Height / 2);
                drawerHandleLocationMax = new Point(drawerHandleLocation.X + 24, drawerHandleLocation.Y + drawerHandle.DesiredSize.Height);
            }
            else if (m_Direction == ExpandDirection.Right)
            {
                drawerHandleLocation = new Point(adornedElementRect.Left + adornedElementRect.Width, adornedElementRect.Height / 2);
                drawerHandleLocationMax = new Point(drawerHandleLocation.X + 24, drawerHandleLocation.Y + drawerHandle.DesiredSize.Height);
            }

            drawerHandle.Arrange(new Rect(drawerHandleLocation, drawerHandleLocationMax));

            // The adorner keeps the size offered by the layer. The handle may sit outside it, just
            // past the element's edge.
            return finalSize;
        }
    }
}
