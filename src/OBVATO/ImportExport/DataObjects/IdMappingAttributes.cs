namespace OBVATO.ImportExport.DataObjects
{
    /// <summary>
    /// The columns of an id mapping: the program's object (class id, id) and the object of the
    /// outside source it came from (its class, its id, the source's name).
    /// </summary>
    public enum IdMappingAttributes
    {
        ObjectClassId,
        ObjectId,
        ExternalClassId,
        ExternalId,
        ExternalName,

        // Other names callers give the same columns (BTEntity).
        ClassId = ObjectClassId,
        MappingString = ExternalId,
    }
}
