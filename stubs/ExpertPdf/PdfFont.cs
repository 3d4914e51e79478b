// Stand-in for ExpertPdf.PdfCreator.PdfFont and the document's font list (ExpertPdf, not served). A font is
// one of the PDF standard fonts (Helvetica, Times, Courier, with bold and italic) chosen from the family
// name, so no font file is needed; text is written in the Windows-1252 encoding.
using System.Collections.ObjectModel;
using System.Drawing;
using iTextSharp.text.pdf;

namespace ExpertPdf.PdfCreator
{
    public class PdfFont
    {
        private BaseFont m_BaseFont;

        internal PdfFont(string baseFontName, float size)
        {
            BaseFontName = baseFontName;
            Size = size;
        }

        public float Size { get; set; }

        internal string BaseFontName { get; private set; }

        internal BaseFont BaseFont
        {
            get { return m_BaseFont ?? (m_BaseFont = BaseFont.CreateFont(BaseFontName, BaseFont.CP1252, false)); }
        }

        /// <summary>Line height: 1.2 times the size.</summary>
        internal float Leading
        {
            get { return Size * 1.2f; }
        }

        internal float Width(string text)
        {
            return BaseFont.GetWidthPoint(text, Size);
        }

        internal static PdfFont FromSystemFont(Font font)
        {
            string family = font.FontFamily.Name.ToLowerInvariant();
            bool bold = font.Bold, italic = font.Italic;
            string name;
            if (family.Contains("times") || family.Contains("cambria") || family.Contains("georgia") || family.Contains("garamond"))
                name = bold ? (italic ? BaseFont.TIMES_BOLDITALIC : BaseFont.TIMES_BOLD) : (italic ? BaseFont.TIMES_ITALIC : BaseFont.TIMES_ROMAN);
            else if (family.Contains("courier") || family.Contains("mono") || family.Contains("consolas"))
                name = bold ? (italic ? BaseFont.COURIER_BOLDOBLIQUE : BaseFont.COURIER_BOLD) : (italic ? BaseFont.COURIER_OBLIQUE : BaseFont.COURIER);
            else
                name = bold ? (italic ? BaseFont.HELVETICA_BOLDOBLIQUE : BaseFont.HELVETICA_BOLD) : (italic ? BaseFont.HELVETICA_OBLIQUE : BaseFont.HELVETICA);
            return new PdfFont(name, font.SizeInPoints);
        }

        internal static PdfFont FromStandard(StdFontBaseFamily family)
        {
            switch (family)
            {
                case StdFontBaseFamily.Courier: return new PdfFont(BaseFont.COURIER, 10);
                case StdFontBaseFamily.CourierBold: return new PdfFont(BaseFont.COURIER_BOLD, 10);
                case StdFontBaseFamily.HelveticaBold: return new PdfFont(BaseFont.HELVETICA_BOLD, 10);
                case StdFontBaseFamily.TimesRoman: return new PdfFont(BaseFont.TIMES_ROMAN, 10);
                case StdFontBaseFamily.TimesBold: return new PdfFont(BaseFont.TIMES_BOLD, 10);
                default: return new PdfFont(BaseFont.HELVETICA, 10);
            }
        }
    }

    public class PdfFontCollection : Collection<PdfFont>
    {
        public PdfFont Add(Font font)
        {
            var result = PdfFont.FromSystemFont(font);
            Add(result);
            return result;
        }
    }
}
