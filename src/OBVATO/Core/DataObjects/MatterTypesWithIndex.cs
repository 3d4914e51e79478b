namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The matter types whose matters are referenced by an index (BTMatter.DeleteMatter clears or
    /// deletes those references with the matter). An ordinance matter is the minute book of an
    /// indexed actor, as the corporate book matter is in BTHardDeleteMatter.
    /// JaltetroDoc takes the next free matter type id: no matter type of MatterTypeSystemIds has it yet.
    /// </summary>
    public enum MatterTypesWithIndex
    {
        Ordinance = MatterTypeSystemIds.CorporateBook,
        JaltetroDoc = 26,
    }
}
