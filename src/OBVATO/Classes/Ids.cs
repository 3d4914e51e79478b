namespace OBVATO.Classes
{
    /// <summary>
    /// System ids by kind, for the callers that name them as Ids.Kind.Name.
    /// </summary>
    public static class Ids
    {
        /// <summary>
        /// The system ids of the matter types (MatterTypeSystemIds): CorporateBook 10, Deleted 24.
        /// </summary>
        public enum SystemMatterTypes
        {
            Corporation = 10,
            DeletedMatter = 24
        }
    }
}
