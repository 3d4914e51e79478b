namespace OBVATO.DataImporter.MatterXml
{
    /// <summary>
    /// The court file numbers of the matter; the first one becomes the court number.
    /// </summary>
    public class CourtFilesOmnis
    {
        public string matter_court_file1 { get; set; }
    }
}
