namespace OBVATO.ImportExport.DataObjects
{
    /// <summary>
    /// Whether an imported file or folder node has been mapped to its destination yet.
    /// </summary>
    public enum MappingStateEnum
    {
        NotMapped = 0,
        Mapped = 1
    }
}
