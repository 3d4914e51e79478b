namespace OBVATO.ImportExport.DataObjects
{
    /// <summary>
    /// The tables of the import_export schema.
    /// </summary>
    public enum MappingEntity
    {
        IdMapping,
        JaltetroImport
    }
}
