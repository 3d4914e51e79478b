namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The names the matter copy (OBVATO.ImportExport.MatterImporter) gives to system ids of matter types
    /// (ClassificationSystemIds.MatterTypes items): the ids of MatterTypeSystemIds.
    /// </summary>
    public static class SystemClassificationItemIds
    {
        /// <summary>
        /// A supplier's matter: its number depends on the supplier's.
        /// </summary>
        public const int SupplierMatter = MatterTypeSystemIds.Supplier;

        /// <summary>
        /// A matter of the firm itself, whose number depends on no client's: the employee's matter.
        /// </summary>
        public const int InternalMatter = MatterTypeSystemIds.Employee;
    }
}
