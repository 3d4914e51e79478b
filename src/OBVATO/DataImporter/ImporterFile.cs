namespace OBVATO.DataImporter
{
    /// <summary>
    /// A file that an external importer offers to import (IExternalImporter.ListFiles, for the
    /// importers whose CanListFiles is true).
    /// </summary>
    public class ImporterFile
    {
    }
}
