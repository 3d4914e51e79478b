using System.Windows;
using System.Xml.Serialization;

namespace OBVATO.ValriRio.Pdf
{
    /// <summary>
    /// A text box of a layout: its text (fields in braces), its box in inches, its font (index in
    /// the layout's fonts), alignments, transparency (0: opaque as drawn) and rotation in degrees.
    /// </summary>
    public class JCRptCell
    {
        public JCRptCell()
        {
        }

        /// <summary>
        /// A copy of the cell moved by the offset.
        /// </summary>
        public JCRptCell(JCRptCell cell, JCRptNextPos offset)
        {
            Text = cell.Text;
            Box = new RptBox { X = cell.Box.X + offset.X, Y = cell.Box.Y + offset.Y, W = cell.Box.W, H = cell.Box.H };
            FontId = cell.FontId;
            HAlignement = cell.HAlignement;
            VAlignement = cell.VAlignement;
            Transparency = cell.Transparency;
            Rotate = cell.Rotate;
        }

        public string Text { get; set; } = "";

        public RptBox Box { get; set; } = new RptBox();

        public int FontId { get; set; }

        public TextAlignment HAlignement { get; set; } = TextAlignment.Left;

        public VerticalAlignment VAlignement { get; set; } = VerticalAlignment.Top;

        public int Transparency { get; set; }

        public double Rotate { get; set; }

        public class RptBox
        {
            [XmlAttribute]
            public double X { get; set; }

            [XmlAttribute]
            public double Y { get; set; }

            [XmlAttribute]
            public double W { get; set; }

            [XmlAttribute]
            public double H { get; set; }
        }
    }
}
