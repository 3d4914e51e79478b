namespace OBVATO.ImportExport.DataObjects
{
    /// <summary>
    /// The tables of the import_export schema.
    /// </summary>
    public enum MappingEntity
    {
        IdMapping,
        JaltetroImport,

        // Other names callers give the same tables (BTEntity: the id mappings, and the
        // mapping of the imported files to their documents).
        ClassId = IdMapping,
        JaltetroIdMapping = JaltetroImport,
    }
}
