using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace OBVATO.ValriRio.Pdf
{
    /// <summary>
    /// A PDF page layout read from XML: the fonts, the PDF page that each page is drawn on, the
    /// fixed cells of the page, the record slots filled one record each, and the page number cell.
    /// Sizes and positions are in inches from the top left corner of the page.
    /// <code>
    /// &lt;JCRptContent&gt;
    ///   &lt;Config&gt;&lt;BoxVisible&gt;false&lt;/BoxVisible&gt;&lt;NotesFontId&gt;1&lt;/NotesFontId&gt;
    ///     &lt;Fonts&gt;&lt;Font&gt;&lt;Name&gt;Cambria&lt;/Name&gt;&lt;Size&gt;10&lt;/Size&gt;&lt;FontColor&gt;#000000&lt;/FontColor&gt;&lt;/Font&gt;&lt;/Fonts&gt;
    ///   &lt;/Config&gt;
    ///   &lt;Page&gt;&lt;PageTemplate&gt;page.pdf&lt;/PageTemplate&gt;
    ///     &lt;PageCells&gt;&lt;Cell&gt;&lt;Text&gt;{MAT_Number}&lt;/Text&gt;&lt;Box X="1" Y="1" W="3" H="0.3" /&gt;&lt;/Cell&gt;&lt;/PageCells&gt;
    ///     &lt;Records&gt;&lt;Record&gt;&lt;RecordCells&gt;&lt;Cell&gt;...&lt;/Cell&gt;&lt;/RecordCells&gt;&lt;/Record&gt;&lt;/Records&gt;
    ///     &lt;Numbering&gt;&lt;Text&gt;{PAGE}/{PAGECOUNT}&lt;/Text&gt;...&lt;/Numbering&gt;
    ///   &lt;/Page&gt;
    /// &lt;/JCRptContent&gt;
    /// </code>
    /// </summary>
    [XmlRoot("JCRptContent")]
    public class JCRptContent
    {
        public RptConfig Config { get; set; } = new RptConfig();

        public RptPage Page { get; set; } = new RptPage();

        /// <summary>
        /// Reads a layout file. With resolvePaths, a relative page template path is taken from the
        /// folder of the layout file.
        /// </summary>
        public static JCRptContent LoadXml(string fileName, bool resolvePaths)
        {
            JCRptContent content;
            using (var stream = File.OpenRead(fileName))
            {
                content = (JCRptContent)new XmlSerializer(typeof(JCRptContent)).Deserialize(stream);
            }
            if (content.Config == null)
                content.Config = new RptConfig();
            if (content.Page == null)
                content.Page = new RptPage();

            string template = content.Page.PageTemplate;
            if (resolvePaths && !string.IsNullOrEmpty(template) && !Path.IsPathRooted(template))
            {
                content.Page.PageTemplate = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(fileName)), template);
            }
            return content;
        }

        public class RptConfig
        {
            /// <summary>
            /// Outlines every cell in red, to check a layout.
            /// </summary>
            public bool BoxVisible { get; set; }

            /// <summary>
            /// The font (index in Fonts) of the notes of a share report.
            /// </summary>
            public int? NotesFontId { get; set; }

            [XmlArrayItem("Font")]
            public List<JCRptFont> Fonts { get; set; } = new List<JCRptFont>();
        }

        public class RptPage
        {
            /// <summary>
            /// The PDF file whose first page is the background of each page.
            /// </summary>
            public string PageTemplate { get; set; }

            [XmlArrayItem("Cell")]
            public List<JCRptCell> PageCells { get; set; } = new List<JCRptCell>();

            [XmlArrayItem("Record")]
            public List<JCRptRecord> Records { get; set; } = new List<JCRptRecord>();

            /// <summary>
            /// The page number cell: {PAGE} and {PAGECOUNT} in its text; none when absent.
            /// </summary>
            public JCRptCell Numbering { get; set; }
        }
    }
}
