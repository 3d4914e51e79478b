namespace OBVATO.SYRANOR
{
    /// <summary>
    /// A document sent with the articles of incorporation: its kind and the file that holds it.
    /// </summary>
    public class JCCRACAnnexe
    {
        public SYRANORAnnexe AnnexeType { get; set; }

        /// <summary>
        /// Path of the PDF file of the annexe.
        /// </summary>
        public string File { get; set; }
    }
}
