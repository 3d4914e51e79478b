// Stand-in for the DynamicPDF Merger classes that the program calls (ceTe.DynamicPDF, not served): a merge
// document appends the pages of existing PDF files and draws them to a new file; with FormOutput.Flatten the
// form fields' values become fixed page content.
using System.Collections.Generic;
using System.IO;
using iTextSharp.text.pdf;

namespace ceTe.DynamicPDF.Forms
{
    public enum FormOutput
    {
        Retain,
        Flatten,
    }

    public class FormOptions
    {
        public FormOutput Output { get; set; } = FormOutput.Retain;
    }
}

namespace ceTe.DynamicPDF.Merger
{
    using ceTe.DynamicPDF.Forms;

    /// <summary>An existing PDF file to merge.</summary>
    public class PdfDocument
    {
        public PdfDocument(string filePath)
        {
            FilePath = filePath;
        }

        public string FilePath { get; private set; }
    }

    public class MergeDocument
    {
        private readonly List<PdfDocument> m_Documents = new List<PdfDocument>();

        public FormOptions Form { get; } = new FormOptions();

        public void Append(PdfDocument document)
        {
            m_Documents.Add(document);
        }

        /// <summary>Writes every appended page, in order, to the file.</summary>
        public void Draw(string filePath)
        {
            using (var output = new FileStream(filePath, FileMode.Create, FileAccess.Write))
            {
                var document = new iTextSharp.text.Document();
                var copy = new PdfCopy(document, output);
                document.Open();
                foreach (var source in m_Documents)
                {
                    var reader = new PdfReader(Flattened(source.FilePath));
                    for (int n = 1; n <= reader.NumberOfPages; n++)
                        copy.AddPage(copy.GetImportedPage(reader, n));
                    copy.FreeReader(reader);
                    reader.Close();
                }
                document.Close();
            }
        }

        private byte[] Flattened(string filePath)
        {
            byte[] pdf = File.ReadAllBytes(filePath);
            if (Form.Output != FormOutput.Flatten)
                return pdf;
            var reader = new PdfReader(pdf);
            using (var memory = new MemoryStream())
            {
                var stamper = new PdfStamper(reader, memory) { FormFlattening = true };
                stamper.Close();
                reader.Close();
                return memory.ToArray();
            }
        }
    }
}
