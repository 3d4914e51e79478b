/*
 * Adorner that shows a drag-guide bar over the adorned element. Its only visual child is a
 * JCDragGuideControl. SetCaretPositionAndSize shapes the guide as a 5-unit bar as tall as the
 * target item (vertical) or as wide (horizontal). It stores the item's top-left, in
 * adorned-element coordinates, in AdornerRect and requests a new arrange; ArrangeOverride then
 * places the guide at that rect.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace OBVATO.Core.UI
{
    public class JCDragGuideAdorner : Adorner
    {
        /// <summary>
        /// Owned by this adorner; VisualChildrenCount and GetVisualChild expose it so the guide is
        /// part of the visual tree.
        /// </summary>
        private VisualCollection visualChildren;
        private JCDragGuideControl dragGuide;
        private Rect AdornerRect;

        private Point m_MousePosition;
        private FrameworkElement m_ItemElement;

        public JCDragGuideAdorner(UIElement adornedElement, Orientation orientation)
            : base(adornedElement)
        {
            AdornerRect = new Rect();

            visualChildren = new VisualCollection(this);

            dragGuide = new JCDragGuideControl() { Orientation = orientation };
            visualChildren.Add(dragGuide);
        }

        public void SetCaretPositionAndSize(Point mousePosition, FrameworkElement itemElementTo)
        {
            this.m_MousePosition = mousePosition;
            this.m_ItemElement = itemElementTo;

            Point mouse = this.m_MousePosition;

            // With no target item the stored rect is left unchanged, so the guide stays where it
            // was last placed.
            if (this.m_ItemElement == null)
                return;

            Rect rectItemElement = new Rect(this.AdornedElement.RenderSize);

            // Item origin in the adorned element's coordinates; an item placed at offset (120, 40)
            // inside it gives X 120 and Y 40.
            Point itemPostion = m_ItemElement.TranslatePoint(new Point(0, 0), AdornedElement);

            //Transofrm carret height
            if (this.dragGuide.Orientation == Orientation.Vertical)
            {
                this.dragGuide.Height = this.m_ItemElement.ActualHeight;
                this.dragGuide.Width = 5;
            }
            else
            {
                dragGuide.Width = this.m_ItemElement.ActualWidth;
                dragGuide.Height = 5;
            }

            this.AdornerRect.Width = dragGuide.Width;
            this.AdornerRect.Height = dragGuide.Height;
            this.AdornerRect.X = itemPostion.X;
            this.AdornerRect.Y = itemPostion.Y;
            // Makes layout call ArrangeOverride, which moves the guide to the new AdornerRect.
            this.InvalidateArrange();
        }

        protected override int VisualChildrenCount
        {
            get { return visualChildren.Count; }
        }

        protected override Visual GetVisualChild(int index)
        {
            return visualChildren[index];
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            dragGuide.Arrange(AdornerRect);
            return finalSize;
        }
    }
}
