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
        MatterCustomData
    }
}
