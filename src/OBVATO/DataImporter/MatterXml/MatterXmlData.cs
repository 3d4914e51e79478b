namespace OBVATO.DataImporter.MatterXml
{
    /// <summary>
    /// The matter file that MatterXmlImporter reads with JCXmlSerializer: the client, and under it
    /// the matter to open. The element names are the property names.
    /// </summary>
    public class MatterXmlData
    {
        public ClientOmnis client { get; set; }
    }
}
