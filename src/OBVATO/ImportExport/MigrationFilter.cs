namespace OBVATO.ImportExport
{
    /// <summary>
    /// Which matters a migration takes (labels: ImportExportStrings.MigrationFilter*).
    /// </summary>
    public enum MigrationFilter
    {
        None = 0,
        All = 1,
        FromResponsibleEmployee = 2,
        FromList = 3
    }
}
