/*
 * Tile measured in 50-unit cells. WidthSpan and HeightSpan, both 1 by default, are multiplied by
 * CELL_DIMENSION and reduced by the margins to set Width and Height. The sizes are recomputed when
 * either span changes and on each SizeChanged.
 */
using System.Windows;
using System.Windows.Controls;
using OBVATO.Utilities;

namespace OBVATO.Core.UI
{
    public class JCTileControl : JCCoreControl
    {
        /// <summary>
        /// Also the cell size JCTileGridControl uses, so a tile's desired size divides into whole
        /// grid cells.
        /// </summary>
        public const int CELL_DIMENSION = 50;
         
        public JCTileControl()
        {
            // Keeps the tile out of keyboard tab navigation.
            IsTabStop = false;
            SizeChanged += new SizeChangedEventHandler(JCTileControl_SizeChanged);
        }

        void JCTileControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            updateSize();
        }

        //Properties
        private static void HeightSpanChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) { (d as JCTileControl).updateSize(); }
        private static void WidthSpanChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) { (d as JCTileControl).updateSize(); }

        public static readonly DependencyProperty HeightSpanProperty = 
            DependencyProperty.Register("HeightSpan", typeof(int), typeof(JCTileControl), new UIPropertyMetadata(1, HeightSpanChanged));
        public static readonly DependencyProperty WidthSpanProperty = 
            DependencyProperty.Register("WidthSpan", typeof(int), typeof(JCTileControl), new UIPropertyMetadata(1, WidthSpanChanged));

        public int HeightSpan
        {
            get { return (int)GetValue(HeightSpanProperty); }
            set { SetValue(HeightSpanProperty, value); }
        }

        public int WidthSpan
        {
            get { return (int)GetValue(WidthSpanProperty); }
            set { SetValue(WidthSpanProperty, value); }
        }

        private void updateSize()
        {
            // Detaching and reattaching leaves exactly one SizeChanged subscription after each
            // update.
            SizeChanged -= new SizeChangedEventHandler(JCTileControl_SizeChanged);
            // WidthSpan 2 with margins 5 and 5 gives 100 - 10 = 90, so width plus margins spans
            // exactly two cells.
            this.Width = WidthSpan * CELL_DIMENSION - (Margin.Left + Margin.Right);
            this.Height = HeightSpan * CELL_DIMENSION - (Margin.Bottom + Margin.Top);
            SizeChanged += new SizeChangedEventHandler(JCTileControl_SizeChanged);
        }
    }
}
