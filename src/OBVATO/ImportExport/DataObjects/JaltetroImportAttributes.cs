namespace OBVATO.ImportExport.DataObjects
{
    /// <summary>
    /// The columns of a file or folder node to import: the file itself, the document it became,
    /// the object it is filed under, its mapping state and its extra data (JSON).
    /// </summary>
    public enum JaltetroImportAttributes
    {
        Name,
        FullName,
        IsDirectory,
        Size,
        FileCreated,
        FileModified,
        JaltetroDocId,
        ObjectClassId,
        ObjectId,
        MappingState,
        Ignored,
        Data
    }
}
