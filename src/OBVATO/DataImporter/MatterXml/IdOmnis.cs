namespace OBVATO.DataImporter.MatterXml
{
    /// <summary>
    /// The id of a person in the system that wrote the file: key names that system, value is the
    /// id there (BTIdMapping keeps the actor of each pair).
    /// </summary>
    public class IdOmnis
    {
        public string key { get; set; }
        public string value { get; set; }
    }
}
