namespace OBVATO.ValriRio.Pdf
{
    /// <summary>
    /// A PDF file taken whole into a merged PDF. A section part (a section title page) opens a
    /// new top-level bookmark; the parts after it may name it as their parent ("Section\Doc").
    /// </summary>
    public class PdfMergeFile : PdfMergePart
    {
        public PdfMergeFile(string fileName, PdfMergeSide side, string bookmark = null, bool isSection = false)
            : base(side, bookmark)
        {
            FileName = fileName;
            IsSection = isSection;
        }

        public string FileName { get; private set; }

        public bool IsSection { get; private set; }
    }
}
