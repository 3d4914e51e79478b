namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Implicit numbering: reordering the members changes the entity values, so append new ones at
    /// the end.
    /// </summary>
    public enum IndexedDataEntity
    {
        Actor,
        ShareTransaction,
        ShareCategory,
        Matter,
        Activity,
        Planning,
        MatterActor,
        SubLedgerTransaction,
        GLTransaction,
        Client,
        Supplier,
        CorporationInfo,
        ExternalOutlay,
        Chat,
        Timesheet,
        MatterCustomData,

        // Other names callers give the same entities (the indexed matters, actors, activities and
        // sub-ledger transactions).
        IndexedMatter = Matter,
        IntervenorView = Matter,
        IndexDimAndClassHierarchyFlat = Matter,
        IndexedActor = Actor,
        Name = Actor,
        InvoicedActivity = Activity,
        SUBLEDGERTRANS = SubLedgerTransaction,
    }
}
