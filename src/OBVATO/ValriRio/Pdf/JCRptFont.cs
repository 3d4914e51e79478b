using System.Drawing;
using System.Xml.Serialization;

namespace OBVATO.ValriRio.Pdf
{
    /// <summary>
    /// A font of a layout: name (Cambria when empty), size in points, style and colour.
    /// </summary>
    public class JCRptFont
    {
        public string Name { get; set; }

        public double Size { get; set; } = 10;

        public FontStyle? Style { get; set; }

        public RptColor FontColor { get; set; } = new RptColor();

        /// <summary>
        /// An HTML colour (#RRGGBB or a colour name); black when empty.
        /// </summary>
        public class RptColor
        {
            [XmlText]
            public string Value { get; set; }

            public Color ToColor()
            {
                return string.IsNullOrEmpty(Value) ? Color.Black : ColorTranslator.FromHtml(Value);
            }
        }
    }
}
