/*
 * Draws a row of footers under a WPF DataGrid, one per column. Each JCDataGridColumnFooter takes
 * its width from its Column's ActualWidth. JCDataGridColumnFootersPanel places the footers side by
 * side in column display order, shifted by the horizontal offset of a ScrollViewer above the
 * panel. Once loaded, the panel finds the DataGrid and ScrollViewer and lays itself out again
 * whenever columns are reordered or the view scrolls.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace OBVATO.Core.UI
{
    public class JCDataGridColumnFooter : ContentControl
    {
        public DataGridColumn Column
        {
            get { return (DataGridColumn)GetValue(ColumnProperty); }
            set { SetValue(ColumnProperty, value); }
        }

        /// <summary>
        /// These flags make a change of Column measure the footer again and measure and arrange its
        /// parent panel again.
        /// </summary>
        public static readonly DependencyProperty ColumnProperty =
          DependencyProperty.Register("Column", typeof(DataGridColumn), typeof(JCDataGridColumnFooter),
              new FrameworkPropertyMetadata(null,
                  FrameworkPropertyMetadataOptions.AffectsMeasure | 
                  FrameworkPropertyMetadataOptions.AffectsParentMeasure | 
                  FrameworkPropertyMetadataOptions.AffectsParentArrange));

        /// <summary>
        /// Measures the content normally, then replaces the width with the column's ActualWidth, so
        /// the footer is as wide as its column whatever width the content needs.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            var finalSize = base.MeasureOverride(constraint);
            var matchingColumn = Column;
            if (matchingColumn != null)
            {
                finalSize.Width = matchingColumn.ActualWidth;
            }
            return finalSize;
        }
    }

    public class JCDataGridColumnFootersPanel : Panel
    {
        private DataGrid m_DataGrid;

        private ScrollViewer m_ScrollViewer;

        public JCDataGridColumnFootersPanel()
        {
            Loaded += JCDataGridColumnFootersPanel_Loaded;
        }

        /// <summary>
        /// These subscriptions keep the footers in step with the grid; if either ancestor is not
        /// found, the matching updates never happen.
        /// </summary>
        private void JCDataGridColumnFootersPanel_Loaded(object sender, RoutedEventArgs e)
        {
            m_DataGrid = this.GetVisualParent<DataGrid>();
            if(m_DataGrid != null)
            {
                m_DataGrid.ColumnDisplayIndexChanged += m_DataGrid_ColumnDisplayIndexChanged;
            }

            m_ScrollViewer = this.GetVisualParent<ScrollViewer>();
            if(m_ScrollViewer != null)
            {
                m_ScrollViewer.ScrollChanged += m_ScrollViewer_ScrollChanged;
            }
        }

        private void m_ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            InvalidateMeasure();
            InvalidateArrange();
        }

        private void m_DataGrid_ColumnDisplayIndexChanged(object sender, DataGridColumnEventArgs e)
        {
            InvalidateMeasure();
            InvalidateArrange();
        }

        /// <summary>
        /// Each footer is measured at its column's width with unlimited height; the desired size is
        /// the sum of the widths and the largest height, so footers 100 and 50 wide and 20 and 24
        /// high give 150 by 24. The full available size is returned unless either dimension of it
        /// is infinite.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            var desiredSize = new Size(0, 0);
            foreach (UIElement child in InternalChildren)
            {
                var footer = child as JCDataGridColumnFooter;
                var matchingColumn = footer.Column;
                if (matchingColumn != null)
                {
                    var constraint = new Size(matchingColumn.ActualWidth, double.PositiveInfinity);
                    child.Measure(constraint);
                }
                else
                {
                    child.Measure(availableSize);
                }
                desiredSize.Height = Math.Max(desiredSize.Height, child.DesiredSize.Height);
                desiredSize.Width += child.DesiredSize.Width;
            }

            if (double.IsInfinity(availableSize.Height) || double.IsInfinity(availableSize.Width))
            {
                return desiredSize;
            }

            return availableSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            if(Children == null || Children.Count == 0)
            {
                return finalSize;
            }

            // Starting at the negative scroll offset makes the footers move with the grid's
            // scrolled columns.
            var left = m_ScrollViewer != null ? -m_ScrollViewer.HorizontalOffset : 0;

            // Footers without a Column sort as display index 0; children that are not footers are
            // not arranged.
            var orderedChildren = InternalChildren.OfType<JCDataGridColumnFooter>()
                .OrderBy(x => x.Column != null ? x.Column.DisplayIndex : 0);
            
            // Example: an offset of 30 and displayed columns 100 and 50 wide put the footers at x
            // = -30 and x = 70.
            foreach (UIElement child in orderedChildren)
            {
                var childRect = new Rect(left, 0, child.DesiredSize.Width, child.DesiredSize.Height);
                child.Arrange(childRect);
                left += child.DesiredSize.Width;
            }
            return finalSize;
        }
    }
}
