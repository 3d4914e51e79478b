namespace OBVATO.ValriRio.Pdf
{
    /// <summary>
    /// The page a part of a merged PDF must start on.
    /// </summary>
    public enum PdfMergeSide
    {
        /// <summary>The next page, whatever its side.</summary>
        Any = 0,
        /// <summary>A right-hand (odd) page: a blank page is put before it when needed.</summary>
        Right = 1,
        /// <summary>A left-hand (even) page.</summary>
        Left = 2,
        /// <summary>The cover, put first by its caller: it starts on a right-hand page like Right.</summary>
        FirstPage = 3
    }

    /// <summary>
    /// One part of a merged PDF (see PdfHelper.MergePdfs): the side it starts on and the
    /// bookmark that points at its first page. A bookmark written "Section\Document" is put under
    /// the bookmark "Section".
    /// </summary>
    public abstract class PdfMergePart
    {
        protected PdfMergePart(PdfMergeSide side, string bookmark)
        {
            Side = side;
            Bookmark = bookmark;
        }

        public PdfMergeSide Side { get; private set; }

        /// <summary>
        /// Null or empty for no bookmark.
        /// </summary>
        public string Bookmark { get; private set; }
    }
}
