/*
 * Lays out data grid column footers: each item is wrapped in a new footer container unless it
 * already is one, and drawing is clipped to the control's own size.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace OBVATO.Core.UI
{
    public class JCDataGridColumnFootersPresenter : ItemsControl
    {

        #region Constructors

        public JCDataGridColumnFootersPresenter()
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Uses the rendered size, not the layout slot passed in; the frozen geometry can no longer
        /// change.
        /// </summary>
        protected override Geometry GetLayoutClip(Size layoutSlotSize)
        {
            var rectangleGeometry = new RectangleGeometry(new Rect(this.RenderSize));

            rectangleGeometry.Freeze();

            return rectangleGeometry;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new JCDataGridColumnFooter();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return (item is JCDataGridColumnFooter);
        }

        #endregion

    }
}
