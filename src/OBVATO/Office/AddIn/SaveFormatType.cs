namespace OBVATO.Office.Addin
{
    /// <summary>
    /// What a save of the add-ins uploads (AddinWebSession.SaveFormat, kept in the document's
    /// "JCSaveFormat" property): the document alone, the document and its PDF, or the PDF alone.
    /// </summary>
    public enum SaveFormatType
    {
        Normal = 0,
        WordAndPdf = 1,
        OnlyPdf = 2
    }
}
